/*
 * Sends order, inventory and user-info data to a message server as JSON POST requests. A
 * constructor chooses the server from a registry value, checking each candidate by opening a TCP
 * connection. SendMsg serializes the data and hands it to the thread pool, where sendMsg posts it
 * with WebClient. All outcomes are reported only through MsgNoticeEvent, which can fire on pool
 * threads. A separate asynchronous WebRequest read path accumulates a response in chunks and
 * reports the code of the deserialized Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Win32;
using System.Security.Authentication;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Fenvivia
{
    public class AppMsgSender
    {
        /// <summary>
        /// requrl is static, so the most recently constructed instance sets the base URL used by
        /// every instance.
        /// </summary>
        private static string requrl = string.Empty;

        private string defrequrl = "https://app.msgserver.example/";
        private JsonHelper jsonhelper = new JsonHelper();
        public bool isAllowSending { get; set; }
        private string AppDomainStr = string.Empty;
        /// <summary>
        /// Splits "host:port" at the first colon. Without a colon the whole string becomes ip, port
        /// is 0 and false is returned. Otherwise the result is whether the text after the colon
        /// parses as an int, so "srv:8443" gives "srv", 8443 and true.
        /// </summary>
        public bool Host2IpPort(string host, out string ip, out int port)
        {
            int i = host.IndexOf(':');
            if (i < 0)
            {
                ip = host;
                port = 0;
                return false;
            }
            ip = host.Substring(0, i);
            return int.TryParse(host.Substring(i + 1), out port);
        }
        public AppMsgSender()
        {
            isAllowSending = false;
            requrl = defrequrl;
        }
        /// <summary>
        /// Reads the "AppServer" registry value as '|'-separated entries of the form
        /// "server,protocol". The first entry whose server passes checkServer is used.
        /// </summary>
        public AppMsgSender(string regstr)
            : this()
        {

            isAllowSending = false;
            string sendstr = string.Empty;
            string protype = "1";

            try
            {
                RegistryKey cfgRegKey = Registry.CurrentUser.OpenSubKey(regstr);
                Tools.GetRegistryKeyValue(cfgRegKey, "AppServer", ref sendstr);
                string[] appserver = sendstr.Split('|');
                foreach (var item in appserver)
                {
                    string[] serversetting = item.Split(',');
                    if (checkServer(serversetting[0]))   //確定Server沒問題在設定
                    {
                        AppDomainStr = serversetting[0];
                        protype = serversetting[1];
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing key or an entry without a comma, falls back to
                // the default domain. If the failure came after AppDomainStr was set, that choice
                // is overwritten too.
                AppDomainStr = "app.msgserver.example";
            }
            if (string.IsNullOrEmpty(AppDomainStr))
            {
                AppDomainStr = "app.msgserver.example";
            }
            // Only "0" (http) and "1" (https) change requrl. Any other protocol text leaves the
            // default URL set by the chained constructor.
            switch (protype)
            {
                case "0":      //http
                    requrl = string.Format("http://{0}/", AppDomainStr);
                    break;
                case "1":      //https
                    requrl = string.Format("https://{0}/", AppDomainStr);
                    break;
            }
        }

        /// <summary>
        /// With a port, the server passes only if a TCP connection opens and closes without
        /// throwing. Without a colon, no connection is tried and any non-empty name passes.
        /// </summary>
        private bool checkServer(string server)
        {
            try
            {
                string remoteserver = string.Empty;
                int port = 0;
                if (server.Contains(":"))
                {
                    this.Host2IpPort(server, out remoteserver, out port);
                    var client = new System.Net.Sockets.TcpClient(remoteserver, port);     //是否有Port可以連線
                    client.Close();
                }
                else
                {
                    remoteserver = server;
                }
                if (string.IsNullOrEmpty(remoteserver))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        private void msgEvent(string str)
        {
        }
        public StringBuilder RequestData;
        private static int BufferSize = 1024;
        public Byte[] BufferRead;
        public WebRequest Request;
        public Stream ResponseStream;
        public Decoder StreamDecode = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Ends the asynchronous response and starts reading the body into the state's BufferRead,
        /// at most BufferSize (1024) bytes per read. ReadCallBack continues the loop.
        /// </summary>
        public void GetRequestStreamCallback(IAsyncResult ar)
        {
            try
            {
                RequestState myRequestState = (RequestState)ar.AsyncState;
                WebRequest myWebRequest = myRequestState.Request;
                // End the operation.
                WebResponse streamResponse = myWebRequest.EndGetResponse(ar);
                Stream streamResponseRead = streamResponse.GetResponseStream();
                myRequestState.ResponseStream = streamResponseRead;
                streamResponseRead.BeginRead(myRequestState.BufferRead, 0, BufferSize, ReadCallBack, myRequestState);
            }
            catch (WebException e)
            {
                if (MsgNoticeEvent != null) MsgNoticeEvent("WebExcrption:" + e.Message + e.StackTrace);
            }
            catch (Exception X)
            {
                if (MsgNoticeEvent != null) MsgNoticeEvent("SendExcrption:" + X.Message + X.StackTrace);
            }

        }

        private void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                RequestState myRequestState = (RequestState)asyncResult.AsyncState;
                Stream responseStream = myRequestState.ResponseStream;
                // Read the response into a Stream object.
                int read = responseStream.EndRead(asyncResult);

                // Each chunk is appended as UTF-8 text and another read is issued. A read of 0
                // bytes marks the end of the body.
                if (read > 0)
                {
                    Char[] charBuffer = new Char[BufferSize];
                    int len = myRequestState.StreamDecode.GetChars(myRequestState.BufferRead, 0, read, charBuffer, 0);
                    String str = new String(charBuffer, 0, len);
                    myRequestState.RequestData.Append(Encoding.UTF8.GetString(myRequestState.BufferRead, 0, read));
                    // Continue reading data until
                    // responseStream.EndRead returns 0.
                    responseStream.BeginRead(myRequestState.BufferRead, 0, BufferSize, ReadCallBack, myRequestState);
                }
                else
                {
                    // An empty body skips deserialization. Otherwise the whole text is parsed as a
                    // Result and only its code is reported.
                    if (myRequestState.RequestData.Length > 0)
                    {
                        string res = myRequestState.RequestData.ToString();
                        Result result = JsonHelper.Deserialize<Result>(res);
                        if (MsgNoticeEvent != null) MsgNoticeEvent(string.Format("AppMsg Result:[{0}]", result.code)); 
                    }
                    // Close down the response stream.
                    responseStream.Close();
                }
            }
            catch (Exception ex)
            {
                if (MsgNoticeEvent != null) MsgNoticeEvent(" ReadCallBack Exception:" + ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// The lock on this serializes the logging and queueing steps for one sender, but the HTTP
        /// post happens later on the thread pool. The return value is therefore empty unless
        /// queueing throws; it never carries the server reply.
        /// </summary>
        private string SendMsg<T>(T senddata, string reqStr)
        {
            lock (this)
            {
                string rtn = string.Empty;
                string jsonsenddata = JsonHelper.Serialize<T>(senddata);
                if (MsgNoticeEvent != null) MsgNoticeEvent(string.Format("APP SendMsg:{0}", jsonsenddata));
                string recresult = string.Empty;
                try
                {
                    // Only these three exact types are queued, each tagged with an id used in the
                    // notices. Any other T is serialized and logged but not sent.
                    if (typeof(T) == typeof(AppOrdData))
                        addThreadQueue((senddata as AppOrdData).orderID.ToString(), jsonsenddata, requrl + reqStr);
                    if (typeof(T) == typeof(AppInventories))
                        addThreadQueue("Inventory", jsonsenddata, requrl + reqStr);
                    if (typeof(T) == typeof(List<AppUserInfo>))
                        addThreadQueue("AppUserInfos", jsonsenddata, requrl + reqStr);
                }
                catch (Exception e)
                {
                    rtn = e.Message + "[" + (string.IsNullOrEmpty(recresult) ? string.Empty : recresult) + "]";
                }
                return rtn;
            }
        }

        private void addThreadQueue(string id, string senddata, string reqStr)
        {
            string[] reqdatas = new string[3] { id, senddata, reqStr };
            ThreadPool.QueueUserWorkItem(sendMsg, reqdatas);
        }

        /// <summary>
        /// Accepts a certificate only when the SSL policy check found no errors.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public event AppMsgNoticeEvent MsgNoticeEvent;
        /// <summary>
        /// Runs on a thread-pool thread with reqdatas ordered as id, JSON body and full URL, as
        /// built in addThreadQueue.
        /// </summary>
        private void sendMsg(Object senddatas)
        {
            string[] reqdatas = senddatas as string[];
            try
            {
                if (MsgNoticeEvent != null) MsgNoticeEvent(string.Format("[{0}]APP Threading Sending", reqdatas[0]));
                var webclientmymessage = new System.Net.WebClient();
                // This sets ServicePointManager's protocol for the whole process, limiting it to
                // TLS 1.2 and 1.1 for every later connection.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
                webclientmymessage.Headers.Add("Content-Type", "application/json");
                webclientmymessage.Encoding = Encoding.UTF8;

                // The POST blocks this pool thread until the server replies. The response text
                // goes only to MsgNoticeEvent.
                string responseString = webclientmymessage.UploadString(reqdatas[2], "POST", reqdatas[1]);
                if (MsgNoticeEvent != null) MsgNoticeEvent(string.Format("[{0}]APP Threading Sent Result:{1}", reqdatas[0], responseString));
            }
            catch (Exception e)
            {
                if (MsgNoticeEvent != null) MsgNoticeEvent(string.Format("[{0}]APP Threading  Sending fail:{1}", reqdatas[0], e.Message + "_" + e.StackTrace));
            }
        }
        public string SendOrdMsg(AppOrdData orddata)
        {
            return SendMsg<AppOrdData>(orddata, "api/syncorderdata");
        }
        public string SendInventMsg(AppInventories invdata)
        {
            return SendMsg<AppInventories>(invdata, "api/syncinventory");
        }
        public string SendUserInfoMsg(List<AppUserInfo> appUserinfos)
        {
            return SendMsg<List<AppUserInfo>>(appUserinfos, "api/usersync");
        }
        /// <summary>
        /// Builds a zero-quantity test order for the given user and sends it to the "order" path.
        /// </summary>
        public string sendOrdDemo(string ID)
        {
            AppOrdData data = new AppOrdData();
            data.UserID = ID;
            data.accNo = "Test-" + ID;
            data.orderNo = "0000";
            data.symbol = "TestSymbol";
            // The date becomes an eight-digit yyyyMMdd integer. The time parses as HHmmss, so
            // 09:05:07 gives 90507 because the leading zero is lost.
            data.orderDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            data.sendTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            data.bs = "B";
            data.limitPrice = "0";
            data.stopPrice = "0";
            data.orderQty = 0;
            data.ordstatus = "Sending";
            data.canceledQty = 0;
            data.filledPrice = "0";
            data.filledQty = 0;
            data.eType = "Auto";
            return SendMsg<AppOrdData>(data, "order");
        }
    }
}
