/*
 * Hosts the game page in a WPF WebBrowser inside a window with its own title bar, and keeps a
 * separate pay window lined up over the PayBorder area. When a page finishes loading, its query
 * string is parsed and the values are copied into the pay window's user, server and platform
 * fields. Opening the pay window, moving the main window and toggling maximize all go through
 * MoveEmbedPayWindow, which places the overlay. Arrow keys aimed at the browser are swallowed and
 * replaced by synthesized key presses and releases through user32.
 */
namespace Jjsg
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Jjsg.Class;
    using mshtml;

    public partial class GameWindow : Window
    {
        /// <summary>
        /// Passed as dwFlags to keybd_event to send a key release; the key-down calls pass 0
        /// instead.
        /// </summary>
        private const int KEYEVENTF_KEYUP = 2;
        /// <summary>
        /// Set on the first restore from maximized, so the 70% screen size is applied only once and
        /// later restores keep the size WPF remembers.
        /// </summary>
        private bool firstmini;
        /// <summary>
        /// One pay window serves the whole session, so the fields filled in on load are still there
        /// when it is opened later.
        /// </summary>
        private EmbedPayWindow EmbedPayWindow = new EmbedPayWindow();

        public GameWindow()
        {
            this.InitializeComponent();
        }

        private void GameBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // The scrollbar lines after the catch run whether or not the query handling threw.
            HTMLDocument document = (HTMLDocument)this.GameBrowser.Document;
            try
            {
                string url = e.Uri.ToString();
                if (url.IndexOf("05_guid") > 0)
                {
                    Dictionary<string, string> query = ParseQueryString(url);
                    if (query.ContainsKey("05_guid"))
                    {
                        this.EmbedPayWindow.user = query["05_guid"];
                    }
                    if (query.ContainsKey("05_serverid"))
                    {
                        this.EmbedPayWindow.serverid = query["05_serverid"];
                    }
                    if (query.ContainsKey("05_platform"))
                    {
                        this.EmbedPayWindow.platform = query["05_platform"];
                    }
                    else
                    {
                        this.EmbedPayWindow.platform = UserInfo.Platform;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            document.documentElement.style.overflow = "hidden";
            document.body.setAttribute("scroll", "no", 1);
        }

        /// <summary>
        /// Reads the WebBrowser's private ActiveX field and sets Silent on it by late binding. It
        /// returns without effect if the field does not exist or has no value yet. It is called on
        /// every navigation.
        /// </summary>
        public void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            System.Reflection.FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
            {
                return;
            }
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
            {
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        private void Bar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles maximize and a single press drags the window; DragMove needs
            // the left button held, and this handler only runs on a left-button press.
            if (e.ClickCount == 2)
            {
                this.maxmize_Click(sender, e);
            }
            else
            {
                this.DragMove();
            }
        }

        private void GameBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            this.SuppressScriptErrors((WebBrowser)sender, true);
        }

        private void Service_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserInfo.Service_url);
        }

        private void Webpay_Click(object sender, RoutedEventArgs e)
        {
            // The overlay is shown before it is positioned because the startup location only
            // counts at the first Show. MoveEmbedPayWindow then places it on every opening, and
            // the password box is cleared each time.
            this.PayBorder.Visibility = Visibility.Visible;
            this.EmbedPayWindow.Owner = this;
            this.EmbedPayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.EmbedPayWindow.Show();
            this.MoveEmbedPayWindow();
            this.EmbedPayWindow.Update();
            this.EmbedPayWindow.paypassword.Clear();
        }

        /// <summary>
        /// Matches the pay window's size and position to PayBorder. It also swaps the maximize
        /// glyph, which is why every state change calls it.
        /// </summary>
        private void MoveEmbedPayWindow()
        {
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                // A startup location counts only at the first Show, so the pay window is centred on
                // the primary screen, which the maximized borderless window fills.
                this.EmbedPayWindow.Left = (SystemParameters.PrimaryScreenWidth - this.PayBorder.Width) / 2;
                this.EmbedPayWindow.Top = (SystemParameters.PrimaryScreenHeight - this.PayBorder.Height) / 2;
                this.maxicon.Text = "\uE675";
            }
            else
            {
                // For example, window Left 100 and PayBorder left margin 50 put the pay window at
                // Left 150.
                this.EmbedPayWindow.Left = this.GameWindow1.Left + this.PayBorder.Margin.Left;
                this.EmbedPayWindow.Top = this.GameWindow1.Top + this.PayBorder.Margin.Top;
                this.maxicon.Text = "\uE674";
            }
            this.EmbedPayWindow.Width = this.PayBorder.Width;
            this.EmbedPayWindow.Height = this.PayBorder.Height;
        }

        /// <summary>
        /// Keeps the overlay glued to PayBorder while the main window is dragged.
        /// </summary>
        private void GameWindow1_LocationChanged(object sender, EventArgs e)
        {
            this.MoveEmbedPayWindow();
        }

        private void Website_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserInfo.Website);
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            this.GameBrowser.Refresh();
        }

        private void minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void maxmize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
                if (!this.firstmini)
                {
                    // For example, a 1920x1080 primary screen gives a 1344x756 window on the first
                    // restore.
                    this.GameWindow1.Height = SystemParameters.PrimaryScreenHeight * 0.7;
                    this.GameWindow1.Width = SystemParameters.PrimaryScreenWidth * 0.7;
                    this.firstmini = true;
                }
                this.MoveEmbedPayWindow();
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
                this.MoveEmbedPayWindow();
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the game and the pay window untouched.
            if (MessageBox.Show("此操作将会退出游戏，确认退出吗？", UserInfo.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The game page is unloaded before the program shuts down.
                this.GameBrowser.Navigate("about:blank");
                // The pay window is hidden before the application shuts down.
                this.EmbedPayWindow.Hide();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Parses the URL Get/Query parameters and returns a Dictionary collection.
        /// </summary>
        /// <param name="url">The URL to analyze.</param>
        /// <returns>A <see cref="Dictionary{TKey,TValue}"/></returns>
        public static Dictionary<string, string> ParseQueryString(string url)
        {
            // Blank input throws ArgumentNullException, and a relative URL makes the Uri
            // constructor throw. Values keep the percent-encoding that Uri.Query returns, and keys
            // are case-sensitive.
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException("url");
            Uri uri = new Uri(url);
            if (string.IsNullOrWhiteSpace(uri.Query))
                return new Dictionary<string, string>();

            // For "?a=1&b=&a=2&c", the pairs give a→"1", b→"", a→"2" and c→"". Repeated keys are
            // joined, so the result is a="1,2", b="" and c="". A pair like "=x" loses its empty
            // key part and becomes key "x" with an empty value.
            return uri.Query.Substring(1) // remove '?'
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(param => param.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries))
                .GroupBy(part => part[0], part => part.Length > 1 ? part[1] : string.Empty)
                .ToDictionary(group => group.Key, group => string.Join(",", group));
        }
        private void GameBrowser_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held WPF reports Key.System, so the real key is read from SystemKey and
            // arrows are remapped with Alt too.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            /*swf左移动方向键*/
            if (key == Key.Left)
            {
                // Marking the arrow as handled keeps it from the browser, and a substitute key
                // press is injected in its place.
                e.Handled = true;
                keybd_event(0x41, 0, 0, UIntPtr.Zero);
            }
            /*swf右移动方向键*/
            if (key == Key.Right)
            {
                e.Handled = true;
                keybd_event(0x44, 0, 0, UIntPtr.Zero);
            }
            /*swf上移动方向键*/
            if (key == Key.Up)
            {
                e.Handled = true;
                keybd_event(0x57, 0, 0, UIntPtr.Zero);
            }
            /*swf下移动方向键*/
            if (key == Key.Down)
            {
                e.Handled = true;
                keybd_event(0x53, 0, 0, UIntPtr.Zero);
            }

        }
        /// <summary>
        /// Releases the same codes that GameBrowser_PreviewKeyDown pressed; the two tables must
        /// stay in step or a substitute key is left held down.
        /// </summary>
        private void GameBrowser_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            /*swf左移动方向键*/
            if (key == Key.Left)
            {
                e.Handled = true;
                keybd_event(0x41, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            }
            /*swf右移动方向键*/
            if (key == Key.Right)
            {
                e.Handled = true;
                keybd_event(0x44, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            }
            /*swf上移动方向键*/
            if (key == Key.Up)
            {
                e.Handled = true;
                keybd_event(0x57, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            }
            /*swf下移动方向键*/
            if (key == Key.Down)
            {
                e.Handled = true;
                keybd_event(0x53, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            }

        }
        /// <summary>
        /// Declares the user32 call that injects keyboard input at the system level, not just into
        /// this window.
        /// </summary>
        [DllImport("user32", EntryPoint = "keybd_event")]
        static extern void keybd_event(
               byte bVk,  //虚拟键值
               byte bScan,// 一般为0
               uint dwFlags,  //这里是整数类型  0 为按下，2为释放
               UIntPtr dwExtraInfo  //这里是整数类型 一般情况下设成为 0
           );
    }
}
