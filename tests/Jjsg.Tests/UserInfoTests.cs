/*
 * Tests UserInfo's posting and downloading against a local HTTP listener on a free loopback port.
 * Each test starts a Portal with a fixed status and body, points UserInfo's static address at it,
 * then checks the answer and what the Portal recorded. The addresses are static, so each test sets
 * its own before calling.
 */
namespace Jjsg.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Jjsg.Class;
    using Xunit;

    public class UserInfoTests
    {
        private static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

        [Fact]
        public void HttpPostSendsGb2312JsonAndReturnsTheAnswer()
        {
            using (Portal portal = new Portal(200, Encoding.UTF8.GetBytes("{\"msg\":\"充值成功\"}")))
            {
                UserInfo.Get_Url = portal.Url;
                string body = "{\"user\":\"玩家\"}";

                Assert.Equal("{\"msg\":\"充值成功\"}", UserInfo.HttpPost(UserInfo.Get_Url, body));
                Assert.Equal("application/json", portal.ContentType);
                // Comparing bytes, not text, checks the encoding: the same body as UTF-8 would not
                // match here.
                Assert.Equal(Gb2312.GetBytes(body), portal.Body);
            }
        }

        [Fact]
        public void HttpPostGivesZeroForAnErrorStatusAndTheMessageWhenNothingListens()
        {
            using (Portal portal = new Portal(500, Encoding.UTF8.GetBytes("error")))
            {
                UserInfo.Get_Url = portal.Url;
                // A 500 status still yields "0", not the body the server sent.
                Assert.Equal("0", UserInfo.HttpPost(UserInfo.Get_Url, "{}"));
            }

            // FreePort releases its port at once, so nothing listens here and the connection
            // fails; HttpPost then returns a non-empty message rather than "0".
            UserInfo.Get_Url = "http://127.0.0.1:" + FreePort() + "/";
            string answer = UserInfo.HttpPost(UserInfo.Get_Url, "{}");
            Assert.NotEqual("0", answer);
            Assert.False(string.IsNullOrEmpty(answer));
        }

        [Fact]
        public void DownloadExeSavesUExeInTheFolder()
        {
            string folder = NewFolder();
            byte[] exe = { 0x4D, 0x5A, 0x90, 0x00 };
            using (Portal portal = new Portal(200, exe))
            {
                UserInfo.Down_url = portal.Url + "u.exe";
                // The address ends in u.exe, and the file is expected under that name in the
                // folder.
                Assert.True(UserInfo.DownloadExe(UserInfo.Down_url, folder));
            }
            Assert.Equal(exe, File.ReadAllBytes(Path.Combine(folder, "u.exe")));
        }

        [Fact]
        public void DownloadExeFailsForAMissingFolderOrAFailedDownload()
        {
            string folder = NewFolder();
            using (Portal portal = new Portal(500, new byte[0]))
            {
                UserInfo.Down_url = portal.Url + "u.exe";
                // A folder that doesn't exist gives false, and so does a 500 status into a folder
                // that does exist.
                Assert.False(UserInfo.DownloadExe(UserInfo.Down_url, Path.Combine(folder, "missing")));
                Assert.False(UserInfo.DownloadExe(UserInfo.Down_url, folder));
            }
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port; stopping the probe frees it for the
            // caller.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The game portal's stand-in: answers every request with one status and body, and keeps
        // the last request's body and content type.
        private sealed class Portal : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Field initializers run before the constructor, so Url is set when it is added as a
            /// prefix; HttpListener needs the prefix to end in a slash.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
            public byte[] Body;
            public string ContentType;

            public Portal(int status, byte[] answer)
            {
                this.listener.Prefixes.Add(this.Url);
                this.listener.Start();
                Task.Run(() =>
                {
                    while (this.listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            // GetContext blocks until a request arrives; Dispose closes the
                            // listener, which makes it throw and ends the task.
                            context = this.listener.GetContext();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        MemoryStream body = new MemoryStream();
                        context.Request.InputStream.CopyTo(body);
                        // These are stored before the response is sent, so once HttpPost returns,
                        // the test reads this request's values.
                        this.Body = body.ToArray();
                        this.ContentType = context.Request.ContentType;
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                this.listener.Close();
            }
        }
    }
}
