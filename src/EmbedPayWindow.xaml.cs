namespace Jjsg
{
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using Jjsg.Class;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class EmbedPayWindow : Window
    {
        // Set by GameWindow from the game page's address.
        public string user;
        public string serverid;
        public string platform;

        public EmbedPayWindow()
        {
            this.InitializeComponent();
        }

        public void Update()
        {
            JObject json = Parse(UserInfo.HttpPost(UserInfo.Get_Url, JsonConvert.SerializeObject(this.PostData())));
            if (json == null)
            {
                this.account.Text = "账户信息读取失败";
                return;
            }
            UserInfo.username = json.Value<string>("username");
            UserInfo.rolename = json.Value<string>("rolename");
            UserInfo.Ratio = json.Value<int>("ratio");
            this.account.Text = "账号：" + UserInfo.username + "\n角色：" + UserInfo.rolename
                + "\n余额：" + json.Value<string>("balance") + "\n比例：" + UserInfo.Ratio;
        }

        private void pay_Click(object sender, RoutedEventArgs e)
        {
            if (this.amount.Text.Length == 0 || this.paypassword.Password.Length == 0)
            {
                MessageBox.Show("请输入充值金额和支付密码", UserInfo.Title);
                return;
            }
            Hashtable data = this.PostData();
            data.Add("money", this.amount.Text);
            data.Add("password", this.paypassword.Password);
            JObject json = Parse(UserInfo.HttpPost(UserInfo.MoneyUrl, JsonConvert.SerializeObject(data)));
            MessageBox.Show(json == null ? "充值失败" : json.Value<string>("msg"), UserInfo.Title);
            // The balance changes with a pay, so the account is read again.
            this.Update();
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Only hidden: GameWindow shows the same window again, and a closed one can't be shown.
            this.Hide();
        }

        // Alt+F4 hides it as well; the program's shutdown ignores the cancel and closes it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        private Hashtable PostData()
        {
            Hashtable data = UserInfo.GetHashTable();
            data.Add("user", this.user);
            data.Add("serverid", this.serverid);
            data.Add("platform", this.platform);
            return data;
        }

        // HttpPost answers "0" or an error message when the portal can't be read; neither is an object.
        private static JObject Parse(string answer)
        {
            try
            {
                return JObject.Parse(answer);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
