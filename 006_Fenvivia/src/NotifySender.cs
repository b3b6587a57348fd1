/*
 * Queues outgoing SMS and MSN notifications as HTTP GET URLs and sends them one at a time on a
 * background thread. Each response is reported to a LogForm and to an optional callback. The
 * constructor starts the worker and blocks until the worker has marked itself Running. Dispose
 * switches the state to Disposing and waits for the loop to exit. The send methods build a URL,
 * tag it with an increasing ID, and append it under a lock to the shared pending list, which the
 * worker drains from the front.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Net;
using System.Collections.Generic;

namespace Fenvivia
{
    internal class NotifySender : IDisposable
    {
        public delegate void WriteLogMessage(string msg);

        private LogForm LogForm_;
        private Thread Thread_;
        /// <summary>
        /// One event serves as a handshake in both directions: the worker sets it once at startup
        /// and again when its loop has ended.
        /// </summary>
        private ManualResetEvent ThrEvent_ = new ManualResetEvent(false);
        private List<PendingMessage> PendingMessages_ = new List<PendingMessage>();
        private int NotifyID_;
        private State State_;
        public WriteLogMessage WriteLogMessage_;

        public NotifySender(LogForm logForm)
        {
            LogForm_ = logForm;
            Thread_ = new Thread(ThreadRun);
            Thread_.Start();
            // The wait ensures State_ is Running before the constructor returns. Without it, an
            // immediate Dispose could see Idle and skip the shutdown wait.
            ThrEvent_.WaitOne();
        }

        public void Dispose()
        {
            if (State_ == State.Running)
            {
                // The event is reset before the state changes, so the wait below blocks until the
                // Set at the end of ThreadRun, not the earlier startup signal.
                ThrEvent_.Reset();
                State_ = State.Disposing;
                ThrEvent_.WaitOne();
            }
        }

        private void ThreadRun()
        {
            State_ = State.Running;
            ThrEvent_.Set();
            PendingMessage msg;
            // The worker polls every 100 ms while the queue is empty. After it takes a message,
            // sleepTime drops to 0, so the next queued message is sent without delay.
            int sleepTime = 100;

            while (State_ == State.Running)
            {
                if (sleepTime > 0)
                    System.Threading.Thread.Sleep(sleepTime);

                lock (PendingMessages_)
                {
                    if (PendingMessages_.Count <= 0)
                    {
                        sleepTime = 100;
                        continue;
                    }
                    // Messages are taken from the front of the list, so they go out in the order
                    // they were queued.
                    msg = PendingMessages_[0];
                    PendingMessages_.RemoveAt(0);
                }
                sleepTime = 0;

                string result;
                try
                {
                    WebRequest request = WebRequest.Create(msg.URL);
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader sr = (msg.CodePage > 0)
                        ? new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(msg.CodePage))
                        : new StreamReader(response.GetResponseStream()))
                    {
                        result = sr.ReadToEnd(); //讀取實際傳回的訊息
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including an error status that GetResponse throws as a
                    // WebException, becomes the logged result instead of stopping the loop.
                    result = ex.Message;
                }
                // If the response contains the keyword anywhere, only the keyword is logged.
                // Otherwise the full response text or error message is logged.
                if (!string.IsNullOrEmpty(msg.SuccessKeyword))
                {
                    if (result.IndexOf(msg.SuccessKeyword) >= 0)
                        result = msg.SuccessKeyword;
                }

                if (LogForm_ != null)
                    LogForm_.BeginInvoke(new WriteLogMessage(AddLogMessage), new object[] { msg.ID + result });
                
                if (WriteLogMessage_ != null)
                    WriteLogMessage_(msg.ID + result);
            }

            ThrEvent_.Set();
        }

        private void AddLogMessage(string result)
        {
            LogForm_.AddLogMessage(MessageLevel.Information, result);
        }

        public void SendSMS(string pID, string pPW, string pPhone, string pMessage)
        {
            StringBuilder builder = new StringBuilder();
            // Spaces are removed from the phone string. Several numbers are sent comma-separated,
            // as the parameter comment says.
            string phone = pPhone.Replace(" ", "");
            builder.Append("http://www.smsgo.com.tw/sms_gw/sendsms.asp?");
            builder.Append("username=" + pID); // 帳號
            builder.Append("&password=" + pPW); //密碼
            builder.Append("&dstaddr=" + phone); //收話號碼	多個電話中間要用逗號分開
            builder.Append("&encoding=BIG5"); //編碼	UTF8/BIG5/BINARY/UNICODE
            // The body is URL-encoded with code page 950, which matches the encoding=BIG5
            // parameter.
            builder.Append("&smbody=" + System.Web.HttpUtility.UrlEncode(pMessage, Encoding.GetEncoding(950))); //簡訊內容	
            // SMS and MSN share one counter, so IDs increase across both kinds. The third send
            // overall gives a prefix such as "[3 SMS]: ".
            string msgID = string.Format("[{0} SMS]: ", ++NotifyID_);
            lock (PendingMessages_)
            {
                // An empty success keyword means the whole response is logged.
                PendingMessages_.Add(new PendingMessage(msgID, builder.ToString(), 950, string.Empty));
            }
            if (LogForm_ != null)
                LogForm_.AddLogMessage(MessageLevel.Information, msgID + pMessage);
        }

        /// <summary>
        /// Each byte is XORed with every key byte in turn, which equals one XOR with all key bytes
        /// combined. Each result byte is written as two lowercase hex digits, so a 10-byte input
        /// gives 20 characters. Encoding.Default depends on the system code page.
        /// </summary>
        private static string td_encrypt(string src, string key)
        {
            byte[] msgBytes = Encoding.Default.GetBytes(src);
            byte[] keyBytes = Encoding.Default.GetBytes(key);
            int msgLen = msgBytes.GetLength(0);
            int keyLen = keyBytes.GetLength(0);
            string msgTarget = string.Empty;

            for (int y = 0; y < msgLen; y++)
            {
                for (int x = 0; x < keyLen; x++)
                {
                    msgBytes[y] = (byte)(msgBytes[y] ^ keyBytes[x]);
                }
                msgTarget += string.Format("{0:x2}", msgBytes[y]); //== 0x%02x
            }
            return msgTarget;
        }
        public bool SendMSN(string pID, string pMessage)
        {
            if (string.IsNullOrEmpty(pID))
                return false;

            // The payload is an invariant-format timestamp, then the ID and the message separated
            // by "||" and CRLF, before it is encoded.
            string encode = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                + "||" + pID + "||\r\n" + pMessage + "\r\n";
            encode = td_encrypt(encode, "957");
            StringBuilder builder = new StringBuilder();
            builder.Append("http://msn-gateway.example/msn/msn_send.php?");
            builder.Append("from=fenvivia" + "&tdb5=" + encode);
            string msgID = string.Format("[{0} MSN]: ", ++NotifyID_);
            lock (PendingMessages_)
            {
                // Code page -1 selects the reader's default decoding. The fixed success keyword
                // shortens the log line when it appears in the reply.
                PendingMessages_.Add(new PendingMessage(msgID, builder.ToString(), -1, "傳送成功"));
            }
            if (LogForm_ != null)
                LogForm_.AddLogMessage(MessageLevel.Information, msgID + pMessage);
            return true;
        }

        public bool SendAppMsg(string appID, string message)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                WriteLogMessage_(string.Format("App發訊Exception {0}", e.Message));
                return false;
            }
        }

        /// <summary>
        /// A queued request: the log prefix, the complete URL, the response code page (0 or less
        /// for default), and the optional keyword that marks success.
        /// </summary>
        private struct PendingMessage
        {
            public string ID;
            public string URL;
            public int CodePage;
            public string SuccessKeyword;

            public PendingMessage(string id, string url, int codepage, string successKeyword)
            {
                ID = id;
                URL = url;
                CodePage = codepage;
                SuccessKeyword = successKeyword;
            }
        }

        /// <summary>
        /// Idle is the default value before the worker starts. Only Running and Disposing are
        /// assigned by the code here.
        /// </summary>
        private enum State
        {
            Idle,
            Running,
            Disposing,
            Disposed
        }
    }
}
