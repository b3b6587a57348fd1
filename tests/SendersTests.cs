using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Ionic.Zip;
using Xunit;

// The stand-ins (stubs/MailSink, pyftpdlib, stubs/HttpReceiver) are reached by the host names the
// code names: .ci/run writes "127.0.0.1 smtp.gmail.com hq1.vendor-portal.example msn-gateway.example"
// into /etc/hosts (README). They bind ports 21/587/80, so the tests run as root as .ci/run does.
public class SendersTests
{
    const string RegKey = @"Software\FenviviaTests\Senders";

    static Process Start(string args, string dir = null)
    {
        // Output is redirected so the test can read the line each child prints once it is ready;
        // the working directory defaults to the temp path.
        return Process.Start(new ProcessStartInfo("/usr/bin/python3", args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir ?? Path.GetTempPath() });
    }

    static string Stub(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
    }

    // Log上傳 as the tray menu runs it: LogUploadDlg -> MailSender zips the logs, ShowMailDlg
    // previews, 傳送 uploads the zip by FTP and mails the report to the layout's recipients.
    [Fact]
    public void LogUpload_FtpGetsTheLogsZip_MailGoesToTheLayoutsRecipients()
    {
        // A fresh directory per run, so a zip left from an earlier run cannot meet the single-file
        // check below.
        string tmp = Path.Combine(Path.GetTempPath(), "logupload_" + Guid.NewGuid().ToString("N"));
        string logDir = Path.Combine(tmp, "Log"), ftpDir = Path.Combine(tmp, "ftp", "array1", "ProductLogs"), mailDir = Path.Combine(tmp, "mail");
        Directory.CreateDirectory(logDir);
        Directory.CreateDirectory(ftpDir);
        File.WriteAllText(Path.Combine(logDir, "Fenvivia_20261213.log"), "今天的 log");
        // The FTP root holds array1/ProductLogs, where the upload is expected; -w lets clients
        // write.
        var ftp = Start("-m pyftpdlib -i 127.0.0.1 -p 21 -w -d " + Path.Combine(tmp, "ftp") + " -u FTP_USER_PLACEHOLDER -P FTP_PASSWORD_PLACEHOLDER");
        var smtp = Start(Stub("smtp_sink.py") + " --dir " + mailDir);
        try
        {
            // The sink's first output line carries its certificate's SHA-1 as the second word.
            string sha1 = smtp.StandardOutput.ReadLine().Split(' ')[1];
            // Pins the sink's certificate so the TLS handshake to it passes; this is process-wide,
            // so finally resets it.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) => cert.GetCertHashString() == sha1;
            var cs = CommonSettings.Load(@"Software\FenviviaTests\Senders", logDir);
            // The dialogs run on their own thread, with its message loop pumped below.
            var t = new Thread(() =>
            {
                var dlg = new LogUploadDlg(cs, LayoutType.CapitalOEM, "Fenvivia", false);
                // The dialogs open modally and block this thread, so a timer on the same loop
                // answers them.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f.GetType().Name.Contains("MessageBox")) f.Close(); // 無 MultiCharts Log 的提示
                        else if (f is ShowMailDlg) ((Button)f.Controls.Find("button1", true)[0]).PerformClick(); // 傳送
                        else if (f == dlg && f.Controls["edName"].Text == "")
                        {
                            // Filling edName makes later ticks skip this branch, so 送出 is clicked
                            // only once.
                            f.Controls["edName"].Text = "王小明";
                            f.Controls["edTel"].Text = "0912345678";
                            f.Controls["edMail"].Text = "ming@client.example";
                            f.Controls["edDiscript"].Text = "下單沒有回報";
                            // Posted rather than clicked here, so the modal preview opens after
                            // Tick returns.
                            f.BeginInvoke((MethodInvoker)((Button)f.Controls["btnSend"]).PerformClick); // 不在 Tick 裡開對話框
                        }
                    }
                };
                timer.Start();
                // The second entry is not an address; the RCPT assertion below expects it left
                // out.
                dlg.Excute("sales@broker-a.example;not-a-mail");
                // Up to 30 s (300 × 100 ms), until the zip is in place, the FTP upload window has
                // closed and a mail file exists.
                for (int i = 0; i < 300 && !(Directory.GetFiles(ftpDir).Length > 0 && !Application.OpenForms.OfType<FtpUploadLogDlg>().Any() && Directory.Exists(mailDir) && Directory.GetFiles(mailDir).Length > 0); i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                timer.Stop();
            });
            // WinForms windows need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Bounds the whole upload and mail flow at 60 s.
            Assert.True(t.Join(60000));

            string zip = Directory.GetFiles(ftpDir).Single();
            // Only the "-name-" part is checked: the last dash-separated token is read back from
            // the file name itself.
            Assert.EndsWith("-王小明-" + Path.GetFileNameWithoutExtension(zip).Split('-').Last() + ".zip", zip);
            using (var outer = ZipFile.Read(zip))
            {
                // The logs sit in an inner password-protected zip named *_Order.zip.
                var order = outer.Entries.Single(z => z.FileName.EndsWith("_Order.zip"));
                var inner = new MemoryStream();
                order.ExtractWithPassword(inner, "<ZIP_PASSWORD_BROKER_A>");
                // Rewound, else ZipFile.Read would start at the end of what was just written.
                inner.Position = 0;
                using (var logs = ZipFile.Read(inner))
                    Assert.Contains("Log/Fenvivia_20261213.log", logs.EntryFileNames);
            }
            smtp.Kill();
            smtp.WaitForExit(); // else the finally block kills it again before Mono sees it gone
            // The sink writes exactly one MAIL line for the single message.
            string line = smtp.StandardOutput.ReadToEnd().Split('\n').Single(l => l.StartsWith("MAIL"));
            Assert.Contains("RCPT support@broker-a.example,agent@broker-a.example,sales@broker-a.example,service@support-mail.example SUBJECT 甲商期貨-其他問題-王小明-", line);
        }
        finally
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            if (!smtp.HasExited) smtp.Kill();
            ftp.Kill();
            // Removes the keys that CommonSettings.Load may create; false means no error if they
            // are absent.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenviviaTests", false);
            Directory.Delete(tmp, true);
        }
    }

    // The trading center as Program.Main makes it: its AppMsgSender takes the app server from the
    // registry value AppServer, and an order report (as SendAppMsg fills it) is posted as JSON.
    [Fact]
    public void AppMessage_OrderJsonReachesTheAppServerNamedInTheRegistry()
    {
        // Port 0 lets the receiver take a free port, which it prints as its first line.
        var http = Start(Stub("http_receiver.py") + " --port 0");
        try
        {
            string port = http.StandardOutput.ReadLine().Trim();
            var cs = CommonSettings.Load(RegKey, Path.GetTempPath());
            cs.IsSendAppMsg = true;
            cs.Save(RegKey);
            // Written after Save, so the center built next reads both the flag and this server.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegKey).SetValue("AppServer", "127.0.0.1:" + port + ",0");
            var tc = new BrokerConnectionsTradingCenter(RegKey, Path.GetTempPath(), "Fenvivia", System.Drawing.SystemIcons.Application, "Fenvivia", false);
            // The center must pick up the saved flag, or SendOrdMsg would not reach the receiver.
            Assert.True(tc.IsSendAppMsg);
            tc.appMsgSender.SendOrdMsg(new AppOrdData { UserID = "demo", accNo = "F001-1234567", orderID = 7, orderNo = "A0001-", Market = "F", symbol = "TXF", bs = "B", orderPType = "Limit", limitPrice = "17000", stopPrice = "0", orderQty = 2, ordstatus = "Submitted", eType = "ROD", orderDate = 20261213 });
            // The receiver prints one line for the request; the wait is capped at 20 s.
            var read = http.StandardOutput.ReadLineAsync();
            Assert.True(read.Wait(20000));
            string line = read.Result;
            Assert.StartsWith("POST 127.0.0.1:" + port + " /api/syncorderdata {", line);
            // Fields are checked one by one, so the order of keys in the JSON does not matter.
            foreach (string field in new[] { "\"UserID\": \"demo\"", "\"accNo\": \"F001-1234567\"", "\"orderID\": 7", "\"symbol\": \"TXF\"", "\"bs\": \"B\"", "\"limitPrice\": \"17000\"", "\"orderQty\": 2", "\"ordstatus\": \"Submitted\"", "\"orderDate\": 20261213" })
                Assert.Contains(field, line);
        }
        finally
        {
            http.Kill();
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenviviaTests", false);
        }
    }

    // A notice to the strategy's MSN account (as SendNotifyRpt sends on 委託成功) goes to the MSN
    // gateway msn-gateway.example, encoded as NotifySender does; the stand-in decodes it.
    [Fact]
    public void Notify_SubmittedNoticeReachesTheMsnGateway()
    {
        // Port 80, since the gateway is reached by host name on the default HTTP port.
        var http = Start(Stub("http_receiver.py") + " --port 80");
        try
        {
            // Skips the ready line so the next read is the request.
            http.StandardOutput.ReadLine();
            var tc = new BrokerConnectionsTradingCenter(RegKey, Path.GetTempPath(), "Fenvivia", System.Drawing.SystemIcons.Application, "Fenvivia", false);
            tc.SendNotifyMSN(new TraderStrategy { MSNID = "trader@msn.example" }, "[1:7][策略A]委託成功2(成交0/失敗0):券商量2");
            var read = http.StandardOutput.ReadLineAsync();
            Assert.True(read.Wait(20000));
            string line = read.Result;
            Assert.StartsWith("GET msn-gateway.example /msn/msn_send.php {\"from\": \"fenvivia\", \"tdb5\": \"", line);
            // The account sits between || and the message is framed by CRLF, escaped as \r\n in
            // the JSON the receiver prints.
            Assert.Contains("||trader@msn.example||\\r\\n[1:7][策略A]委託成功2(成交0/失敗0):券商量2\\r\\n", line);
        }
        finally
        {
            http.Kill();
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenviviaTests", false);
        }
    }
}
