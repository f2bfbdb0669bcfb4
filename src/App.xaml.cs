namespace Jjsg
{
    using System.Windows;
    using Jjsg.Class;

    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            GameWindow gameWindow = new GameWindow();
            // GameWindow makes its pay window first, which would stay open unseen: closing the game
            // window, by Alt+F4 too, ends the program.
            this.MainWindow = gameWindow;
            this.ShutdownMode = ShutdownMode.OnMainWindowClose;
            gameWindow.Show();
            // The game address is the first argument; without one the official site is opened.
            gameWindow.GameBrowser.Navigate(e.Args.Length > 0 ? e.Args[0] : UserInfo.Website);
        }
    }
}
