/*
 * Holds the signed-in player's identity values and a fixed set of service endpoint strings in one
 * static class, plus helpers that call those endpoints. All state is static and process-wide, so
 * any code that sets sid, uid or the other properties changes them for every caller. HttpPost
 * sends a string body and reports failures through its return value instead of throwing.
 * DownloadExe saves a remote file into a folder that already exists. GetHashTable builds a
 * parameter table carrying the game id.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections;

namespace Jjsg.Class
{
    public static class UserInfo
    {
        //玩家ID
        public static String sid { get; set; }
        public static String uid { get; set; }
        public static String xuid { get; set; }
        public static String username { get; set; }
        public static String rolename { get; set; }
        public static Int32 Ratio { get; set; }



        #region 申请更新接口
        //游戏ID
        public static string gid = "44";
        //游戏标题
        public static String Title = "示例游戏《街机三国》";
        //游戏平台
        public static String Platform = "jjsg";
        //游戏版本
        public static String Version = "1.3.2.9";
        //微端检测网址
        public static String PostUrl = "http://www.gameportal.example/micro/checkMicroVersion";
        //更新地址
        public static String Down_url = "https://updates.gameportal.example/update/jjsg/u.exe";
        //官方网站
        public static String Website = "http://jjsg.gameportal.example";
        //客户端下载
        public static String Client_url = Website + "/index/client";
        //充值链接
        public static String Pay_url = "http://www.gameportal.example/pay/index?gid=" + gid;
        //福利链接
        public static String Welfare_url = "http://www.gameportal.example/welfare/index/gid/" + gid;
        //QQ链接
        public static String Service_url = "http://wpa.qq.com/msgrd?v=3&uin=123456789&site=qq&menu=yes";
        //修改密码
        public static String Dbpassword_res_url = "http://www.gameportal.example/User/db_pass";

        //生成充值二维码链接
        public static string QrcodeUrl = "http://www.gameportal.example/pay/micropay";
        //查询订单状态
        public static string MoneyUrl = "http://www.gameportal.example/pay/micro_begin_pay";
        //查询账户额度
        public static string Get_Url = "http://www.gameportal.example/micro/getMicroUserInfo";
        #endregion




        #region
        /// <summary>
        /// Builds a new table on each call with a single "gid" entry, so a caller can add its own
        /// keys without affecting other callers.
        /// </summary>
        public static Hashtable GetHashTable()
        {
            return new Hashtable
            {
                { "gid",gid },
            };
        }
        //POST请求调用     
        public static string HttpPost(string Url, string postDataStr)
        {
            // This outer catch covers building the request and writing the body, and returns the
            // exception message as the result, so a caller cannot tell error text apart from a
            // real response body.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/json";
                // The length is counted in gb2312 bytes to match the writer below; counting
                // characters would be wrong for Chinese text, for example two Chinese characters
                // take four gb2312 bytes.
                request.ContentLength = Encoding.GetEncoding("gb2312").GetByteCount(postDataStr);
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.GetEncoding("gb2312"));
                writer.Write(postDataStr);
                // Closing the writer flushes the body and ends the request stream, which has to
                // happen before GetResponse is called.
                writer.Close();
                try
                {
                    // GetResponse throws on HTTP error statuses, so any failure while fetching or
                    // reading the response gives "0". The reply is decoded as UTF-8, although the
                    // request body was sent as gb2312.
                    var response = (HttpWebResponse)request.GetResponse();
                    var responseStream = response.GetResponseStream();
                    var reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8"));
                    var responseString = reader.ReadToEnd();
                    reader.Close();
                    responseStream.Close();
                    return responseString;
                }
                catch
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns false without creating anything if the target folder is missing or the download
        /// throws; otherwise the file is saved as u.exe and replaces any file already there.
        /// </summary>
        public static bool DownloadExe(String exeUrl, string targetDirPath)
        {
            //新建或覆盖要下载到的本地文件
            string fileName = Path.Combine(targetDirPath, "u.exe");
            if (!Directory.Exists(targetDirPath))
            {
                return false;
            }
            try
            {
                WebClient client = new WebClient();
                //下载文件
                client.DownloadFile(new Uri(exeUrl), fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
