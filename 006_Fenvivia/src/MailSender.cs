/*
 * Gathers recent log files from several folders, packs them into zip archives in a temp folder,
 * starts an FTP upload of a combined archive on a worker thread, and emails a problem report
 * asynchronously over SMTP while a progress dialog shows the state. setMailSender must run first:
 * it fills the recipients and zip password through setReceiver, builds the subject and body
 * through setMailContent, derives the three per-report archive paths from a random mail ID, and
 * creates the sending dialog. zipFile then writes the order, main-program and quote archives to
 * those paths, and sendMail bundles whichever of them exist into one archive named after the
 * subject. SendCompletedCallback and sendCancel share mailState_ so a user cancel and the SMTP
 * outcome meet in one state shown in the dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.Win32;
using System.Configuration;
using Ionic.Zip;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.Threading;
using System.Collections;

namespace Fenvivia
{
    /// <summary>
    /// 壓縮轉發檔案
    /// </summary>
    public class MailSender
    {
        private static SortedList<string, LogUploadDlg> UpLoadList = new SortedList<string, LogUploadDlg>();
        /// <summary>
        /// Owning dialog; its tcLayout picks layout-specific branches in zipFile, and callUploadDlg
        /// shows it modally.
        /// </summary>
        private LogUploadDlg parentLogUplg_ = null;
        /// <summary>
        /// Created only inside sendMail, so sendCancel may be called only after sendMail has run.
        /// </summary>
        private SmtpClient client=null;
        /// <summary>
        /// Created in setMailSender and used by sendMail and SendCompletedCallback, so
        /// setMailSender has to come before either of them.
        /// </summary>
        private SendingLogDlg sld = null;
        private FtpUploadLogDlg dlgFtpUploadLog_ = null;
        public string name;
        public string telNumber;
        public string mailAddress;
        public string Salesperson;

        /// <summary>
        /// Finds the first address-like run inside free text, case-insensitively; setReceiver uses
        /// it to pull addresses out of the salesperson field.
        /// </summary>
        private Regex mailRegex = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.IgnoreCase); //用于查找符合条件的内容
        public string problemDiscript;
        public string mailSubject;
        public string mailID;
        /// <summary>
        /// Holds an enunCategoy value as a plain int; problemCategory turns it back into the enum
        /// name, and Enum.GetName gives null for a number that matches no member, which then shows
        /// as empty text in the subject and body.
        /// </summary>
        internal int iCategoy = (int)enunCategoy.其他問題;
        string problemCategory { get { return Enum.GetName(typeof(enunCategoy), iCategoy); } }
        public StringBuilder mailContent = new StringBuilder();
        public enuMailState mailState_ = enuMailState.None;
        /// <summary>
        /// Folder named "temp" under the system temp path, ending in a separator so file names can
        /// be appended by plain concatenation.
        /// </summary>
        string zipPath = Path.Combine(Path.GetTempPath(), "temp") + Path.DirectorySeparatorChar; //c:\temp\ 只在 Windows 有
        /// <summary>
        /// These three archive paths are filled in setMailSender from mailID; zipFile writes them
        /// and sendMail checks which exist.
        /// </summary>
        private string MCzip;
        private string QMzip;
        private string Orderzip;
        private Control mInvoker = new Control();
        public LayoutType BrokerLayout = LayoutType.None;
        /// <summary>
        /// Replaced in sendMail by a name built from mailSubject before it is handed to the upload
        /// dialog.
        /// </summary>
        private string strZipLogName_ = "Test-12345678.zip";
        public string ServicerName, OrderComponentName;
        /// <summary>
        /// Selects which broker log folders zipFile collects and which component name setReceiver
        /// puts into the subject.
        /// </summary>
        MCTPList MCTPName = MCTPList.None;
        internal CommonSettings commonsetting_ = null;
        public bool isOEM = false;//是否為OEM
        public Icon icon;
        public bool IsUploadScreen;
        /// <summary>
        /// 標題BAR上的文字
        /// </summary>
        public string frmTitle = "MultiCharts";
        /// <summary>
        /// Stays empty unless setReceiver assigns one for the layout; sendMail applies it only to
        /// the combined archive, not to the three inner archives.
        /// </summary>
        private string ZipPassword_ = string.Empty;

        /// <summary>
        /// 初始化變數
        /// </summary>
        public MailSender(LogUploadDlg parentLogUplg)
        {
            parentLogUplg_ = parentLogUplg;
            // CreateControl forces the hidden control's window handle to exist on the thread that
            // builds this object.
            mInvoker.CreateControl();
        }

        /// <summary>
        /// 設定Sender參數
        /// </summary>
        /// <param name="name">寄件人姓名</param>
        /// <param name="tel">寄件人電話</param>
        /// <param name="mail">寄件人信箱</param>
        /// <param name="salesperson">營業員</param>
        /// <param name="categoy">問題分類（使用enum enunCategoy）</param>
        /// <param name="discript">問題描述</param>
        /// <param name="layout">服務商還是券商</param>
        /// <param name="cs">log路徑設定檔</param>
        /// <param name="title">標題BAR上的文字</param>
        public void setMailSender(string name, string tel, string mail, string salesperson, int categoy, string discript, LayoutType layout, CommonSettings cs, string title, MCTPList mctpName, Icon ic, bool isoem)
        {
            this.name = name;
            this.telNumber = tel;
            this.mailAddress = mail;
            this.Salesperson = salesperson;
            this.iCategoy = categoy;
            this.BrokerLayout = layout;
            this.problemDiscript = discript;
            // Pads the random number to at least eight digits, e.g. 12345 becomes "00012345"; a
            // larger value such as 1234567890 keeps all ten digits.
            mailID = string.Format("{0:00000000}", randNum());
            frmTitle = title;
            commonsetting_ = cs;
            MCTPName = mctpName;
            this.isOEM = isoem;
            // setReceiver runs after MCTPName and BrokerLayout are set because its switches read
            // both, and before setMailContent because the subject uses the OrderComponentName it
            // assigns.
            setReceiver();
            setMailContent();
            icon = ic;

            // For mail ID 00012345 this gives <temp>\temp\00012345_MC.zip, so each report gets its
            // own set of archives.
            MCzip = zipPath + mailID + "_MC.zip";
            QMzip = zipPath + mailID + "_QM.zip";
            Orderzip = zipPath + mailID + "_Order.zip";

            sld = new SendingLogDlg(this, frmTitle);

            sld.Icon = ic;

           // The folder must exist before zipFile and sendMail open FileStreams inside it.
           if(!Directory.Exists(zipPath))
           {
                Directory.CreateDirectory(zipPath);
           }

        }

        /// <summary>
        /// 寄出FTP檔案路徑etc.
        /// </summary>
        /// <returns>上傳信件結果</returns>
        public bool sendMail()
        {
            bool result = true;
            try
            {
                #region 壓縮OrderLog
                try
                {
                    // The combined archive takes the mail subject as its file name, so it carries
                    // the component, category, customer name and mail ID.
                    strZipLogName_ = string.Format("{0}{1}.zip", zipPath, mailSubject);
                    using (System.IO.FileStream savedWorkspaceZipStream = new System.IO.FileStream(strZipLogName_, System.IO.FileMode.OpenOrCreate))
                    {
                        // Encoding.Default stores entry names in the system code page so non-ASCII
                        // file names survive.
                        using (ZipFile zipObject = new ZipFile(Encoding.Default))
                        {
                            // Both branches of the conditional yield ZipPassword_, so the archive
                            // password is whatever setReceiver chose, or empty.
                            zipObject.Password = ZipPassword_ == string.Empty ? string.Empty : ZipPassword_;

                            List<string> zipFiles = new List<string>();

                            // Only the archives zipFile actually produced are bundled, in the
                            // order Order, MC, QM.
                            if (File.Exists(Orderzip))
                            {
                                zipFiles.Add(Orderzip);
                            }
                            if (File.Exists(MCzip))
                            {
                                zipFiles.Add(MCzip);
                            }
                            if (File.Exists(QMzip))
                            {
                                zipFiles.Add(QMzip);
                            }
                            if (zipFiles.Count > 0)
                            {
                                foreach (string path in zipFiles)
                                {
                                    // Every inner archive lands in a "Log" folder of the combined
                                    // archive.
                                    zipObject.AddFile(path, "Log");
                                }
                                // Saved only when at least one inner archive exists; with none,
                                // the message box is shown and the upload below still starts with
                                // whatever the stream left on disk.
                                zipObject.Save(savedWorkspaceZipStream);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("沒有可以上傳的Log檔", frmTitle);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A zipping failure only shows a message; the upload and the email still
                    // proceed.
                    System.Windows.Forms.MessageBox.Show("Log檔壓縮Exception:" + e.Message, frmTitle);
                }
                #endregion
                          
                // The upload dialog is shown first, then its UploadFile runs on a separate thread;
                // SetFileName is called before Start so the thread sees the archive path.
                dlgFtpUploadLog_ = new FtpUploadLogDlg();
                Tools.ShowPopupForm(dlgFtpUploadLog_);
                Thread FtpThread = new Thread(dlgFtpUploadLog_.UploadFile);
                dlgFtpUploadLog_.SetFileName(strZipLogName_);
                FtpThread.Start();
              
                //傳送者信箱
                MailAddress MailFrom = new MailAddress("logs@support-mail.example", "FENVIVIA");

                /*MailMessage*/ 
                MailMessage MailMsg = new MailMessage();
                MailMsg.From = MailFrom;//寄件人
                // Recipient lists come from setReceiver; if the layout matched no case they are
                // empty.
                foreach (MailAddress remailAddress in mailTo)
                {
                    MailMsg.To.Add(remailAddress);
                }
                foreach (MailAddress remailAddress in cc)
                {
                    MailMsg.CC.Add(remailAddress);
                }
                // Replies go to the customer's own address; MailAddress throws on an empty or
                // malformed address, which lands in the outer catch and returns false even though
                // the upload thread has already started.
                MailAddress mailReply = new MailAddress(mailAddress, name);

                // Blind copies are attached only for non-None layouts; for Almedor and CTA the bcc
                // list is empty anyway.
                if (BrokerLayout != LayoutType.None)
                {
                    foreach (MailAddress remailAddress in bcc)
                    {
                        MailMsg.Bcc.Add(remailAddress);
                    }
                }
                

                /*信件主題*/
                MailMsg.Subject = mailSubject;
                /*信件內容*/
                MailMsg.Body = mailContent.ToString();
                /*信件回覆*/
                MailMsg.ReplyTo = mailReply;

                string SmtpServer = ConfigurationManager.AppSettings["SmtpServer"];
                /*SmtpClient使用固定主機smtp.gmail.com，上面讀取的SmtpServer未使用*/
                client = new SmtpClient("smtp.gmail.com");
                client.UseDefaultCredentials  = false;
                // With port 587 and EnableSsl, SmtpClient upgrades the plain connection with
                // STARTTLS.
                client.EnableSsl = true;
                NetworkCredential SMTPUserInfo = new NetworkCredential("logs@support-mail.example", "<SMTP_PASSWORD>");
                client.Port = 587;


                /*異步傳送時的事件處理程式。E參數裡面有傳回值*/
                client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);

                /*指定SMPT伺服器如何傳送郵件*/
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                CredentialCache cache = new CredentialCache();
                // The same credential is registered under the "login" mechanism for this host and
                // port; the next line adds the "smtp" key.
                cache.Add(client.Host, client.Port, "login", SMTPUserInfo);
                cache.Add(client.Host, client.Port, "smtp", SMTPUserInfo); //Mono 的 SmtpClient 以 "smtp" 取帳密
                client.Credentials = cache;
                // mailID travels as the user state and comes back in
                // AsyncCompletedEventArgs.UserState.
                string userState = mailID;
                // SendAsync returns at once, so a true result from sendMail means the message was
                // queued, not delivered; delivery is reported through SendCompletedCallback.
                client.SendAsync(MailMsg, userState);
                // The state is set after SendAsync has accepted the message, so the dialog shows
                // Sending only when queueing succeeded.
                mailState_ = enuMailState.Sending;
                sld.setState(mailState_);
                sld.BringToFront();
                sld.Show();
            }
            catch (Exception e)
            {
                // Any exception in building or queueing the message puts the dialog into Error,
                // shows the text and makes sendMail return false.
                sld.setState(enuMailState.Error);
                MessageBox.Show(string.Format("郵件傳送失敗:\n{0}", e.Message), frmTitle);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// -1 means the bitness is unknown and the registry is not read by GetStartupPath; 1 picks
        /// the 64-bit key name, any other value the 32-bit one.
        /// </summary>
        public int iVersion_ = -1;//0 x32 1 x64
        /// <summary>
        /// Returns the RootDirectory value from the per-user registry key for the chosen bitness,
        /// and falls back to the passed path when iVersion_ is -1, the key is missing or the value
        /// is empty.
        /// </summary>
        public string GetStartupPath(string strStartupPath)
        {
            string strLocalUserAppDataPath = "";
            RegistryKey rk=null;
            if (iVersion_ != -1)
            {
                if (iVersion_ == 1)
                    strLocalUserAppDataPath = "SOFTWARE\\TS Support\\MultiCharts64";
                else
                    strLocalUserAppDataPath = "SOFTWARE\\TS Support\\MultiCharts";

                rk = Registry.CurrentUser.OpenSubKey(strLocalUserAppDataPath);
                if (rk == null)
                    return strStartupPath;
                // GetValue with a default of "" yields "" when the value name is absent, which
                // takes the fallback branch.
                string strRootDirectory = rk.GetValue("RootDirectory", "").ToString();
                if (strRootDirectory == "")
                {

                    return strStartupPath;
                }
                else
                {
                    return strRootDirectory;
                }
            }
            else
            {
                return strStartupPath;
            }                   
        }

        /// <summary>
        /// A path that already contains the vendor folder name is returned as is; otherwise one is
        /// built from the prefix of LocalUserAppDataPath up to "Local\", the vendor folder, the
        /// program name and its product version, and "" is returned whenever a step cannot be
        /// completed.
        /// </summary>
        public string GetAppLocalPath(string strLocalUserAppDataPath)
        {
            if (!strLocalUserAppDataPath.Contains("TS Support"))
            {
                int iCount = Application.LocalUserAppDataPath.IndexOf("Local\\");
                if (iCount < 0)
                    return "";

                string strTem = Application.LocalUserAppDataPath.Substring(0, iCount);
                
                string strReginKeyName = "";
                string strAssemblyName = "";
                // Unlike GetStartupPath, this runs even when iVersion_ is -1, which then selects
                // the 32-bit names.
                if (iVersion_ == 1)
                {
                    strAssemblyName = "MultiCharts64";
                    strReginKeyName = "SOFTWARE\\TS Support\\MultiCharts64";
                }
                else
                {
                    strAssemblyName = "MultiCharts";
                    strReginKeyName = "SOFTWARE\\TS Support\\MultiCharts";
                }
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(strReginKeyName);
                if (rk == null)
                {
                    return "";
                }
                string strRootDirectory = rk.GetValue("RootDirectory", "").ToString();
                if (strRootDirectory == "")
                {
                    return "";
                }

                string strDllFile = string.Format("{0}\\{1}.exe",strRootDirectory, strAssemblyName);

                // The executable must exist because its file version becomes the last folder of
                // the path.
                if (!File.Exists(strDllFile))
                {
                    return "";
                }

                string strVersion = FileVersionInfo.GetVersionInfo(strDllFile).ProductVersion;

                return string.Format("{0}Local\\{1}\\{2}\\{3}\\", strTem, "TS Support", strAssemblyName, strVersion);

            }else
                return strLocalUserAppDataPath;
        }

        /// <summary>
        /// 壓縮所有檔案
        /// </summary>
        public void zipFile()
        {
             // When GetAppLocalPath returns "", Path.Combine yields just "Logs", which is resolved
             // against the current directory when AddDirectory reads it.
             string MC = Path.Combine(GetAppLocalPath(Application.LocalUserAppDataPath.ToString()), "Logs");
             string QM = Path.Combine(Path.GetTempPath(), "TS Support\\Logs\\TSSupplier");
             string BaseImp = @"C:\BaseImp";
            // Creating the folder first keeps the GetFiles call below from throwing on a fresh
            // install.
            Directory.CreateDirectory(commonsetting_.LogPath);
            string[] orderFiles = Directory.GetFiles(commonsetting_.LogPath, "*.log", SearchOption.AllDirectories);
            // Files in the first list go under "Log" (or Log\Login or a per-date APLog folder) in
            // the order archive, and files in the second list under "APIDefaul".
            List<string> orderFilesInThree = new List<string>();
            List<string> orderFilesInThree2 = new List<string>();
            orderFilesInThree = getFilesInThreeDays(orderFiles);
            // The fixed import folder is optional, and any error while reading it is swallowed so
            // the rest of the collection continues.
            if (Directory.Exists(BaseImp))
            {
                try
                {
                    string[] BaseFiles = Directory.GetFiles(BaseImp);
                    List<string> BaseInThree = getFilesInThreeDays(BaseFiles);
                    foreach (string f in BaseInThree)
                        orderFilesInThree.Add(f);
                }
                catch { }
            }


            
            // The CF family and None read the "Log" folder under the program root; for CFSGXMCTP
            // only files whose path contains SGXClientAPI are kept.
            if (MCTPName == MCTPList.CFMCTP || MCTPName == MCTPList.CFSpeedyMCTP || MCTPName == MCTPList.None || MCTPName == MCTPList.CFSGXMCTP)
            {
                string path = "";
                path = Path.Combine(GetStartupPath(Application.StartupPath), "Log");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string[] cfLogs = Directory.GetFiles(path);
                List<string> cfLogsInThree = new List<string>();
                cfLogsInThree = getFilesInThreeDays(cfLogs);
                foreach (string file in cfLogsInThree)
                {
                    // Contains compares full path strings exactly, so a file already collected
                    // from LogPath is not added twice only when both lists spell the path the same
                    // way.
                    if (!orderFilesInThree.Contains(file))
                    {
                        if (MCTPName == MCTPList.CFSGXMCTP)
                        {
                            if (file.Contains("SGXClientAPI"))
                            {
                                orderFilesInThree.Add(file);
                            }
                        }
                        else
                        {
                            orderFilesInThree.Add(file);
                        }
                    }
                }

            }
            else if (MCTPName == MCTPList.MivelioMCTP)
            {
                try
                {
                    // LogPath is concatenated without a separator, so it needs a trailing one; a
                    // missing folder makes GetFiles throw, and the empty catch just skips these
                    // logs.
                    string orderPath = this.commonsetting_.LogPath + @"Order\LOG\";
                    string[] OrderFiles = Directory.GetFiles(orderPath);
                    if (OrderFiles.Length > 0)
                    {
                        List<string> OrderInThree = getFilesInThreeDays(OrderFiles);
                        foreach (string f in OrderInThree)
                            orderFilesInThree.Add(f);
                    }
                }
                catch { }
            }
            else if (MCTPName == MCTPList.YuantaMCTP || MCTPName == MCTPList.YFMCTP)
            {
                // The broker API writes its logs into the Windows system folder, so only the top
                // level there is searched by file pattern.
                string sys32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                //錯誤訊息
                string[] YuantaApiLog = Directory.GetFiles(sys32Path, "YuantaApiLog*.log", SearchOption.TopDirectoryOnly);
                if (YuantaApiLog.Length > 0)
                {
                    List<string> YuantaApiLogInThree = getFilesInThreeDays(YuantaApiLog);
                    foreach (string f in YuantaApiLogInThree)
                        orderFilesInThree.Add(f);
                }
                // YFMCTP adds its own order log folder on top of the shared API logs, skipping
                // paths already collected.
                if (MCTPName == MCTPList.YFMCTP)
                {
                    string YFMCTPLogPath = @"C:\YFMCTP\LOG\YTMCORD";
                    if (Directory.Exists(YFMCTPLogPath))
                    {
                        string[] YuantaApiOrderLog = Directory.GetFiles(YFMCTPLogPath, "YuantaMultiChartsLog*.log", SearchOption.TopDirectoryOnly);
                        if (YuantaApiOrderLog.Length > 0)
                        {
                            List<string> YuantaApiOrderLogLogInThree = getFilesInThreeDays(YuantaApiOrderLog);
                            foreach (string f in YuantaApiOrderLogLogInThree)
                            {
                                if (!orderFilesInThree.Contains(f))
                                    orderFilesInThree.Add(f);
                            }
                        }
                    }
                }
            }
            else if (MCTPName == MCTPList.CathayMCTP)
            {
                string sys32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string[] CathayApiLog = Directory.GetFiles(sys32Path, "CathayApiLog.*.log", SearchOption.TopDirectoryOnly);
                if (CathayApiLog.Length > 0)
                {
                    List<string> CathayApiLogInThree = getFilesInThreeDays(CathayApiLog);
                    foreach (string f in CathayApiLogInThree)
                        orderFilesInThree.Add(f);
                }
            }
            else if (MCTPName == MCTPList.IBTSMCTP)
            {
                string sys32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string[] IBTSOrdApiLog = Directory.GetFiles(sys32Path, "IBTSOrdApiLog.*.log", SearchOption.TopDirectoryOnly);
                if (IBTSOrdApiLog.Length > 0)
                {
                    List<string> IBTSOrdApiLogInThree = getFilesInThreeDays(IBTSOrdApiLog);
                    foreach (string f in IBTSOrdApiLogInThree)
                        orderFilesInThree.Add(f);
                }
            }
            else if (MCTPName == MCTPList.XFutureMCTP||MCTPName==MCTPList.LansaBexMCTP)
            {
                // For these two components a process whose startup path lacks "64" is treated as
                // 32-bit and uses the syswow64 folder when that folder holds APLog.
                string sys32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string StartPath = Application.StartupPath;
                if (!StartPath.Contains("64"))
                {
                    //是x32
                    string syswow64 = Path.GetDirectoryName(sys32Path) + @"\syswow64";
                    if (Directory.Exists(syswow64))
                    {
                        if (Directory.Exists(Path.Combine(syswow64, "APLog")))
                        {
                            sys32Path = syswow64;
                        }
                    }
                }

                string APLogPath ="";
                   
                APLogPath = Path.Combine(sys32Path, "APLog");
                // Creating APLog when absent lets GetDirectories return an empty array instead of
                // throwing.
                if (!Directory.Exists(APLogPath))
                {
                    Directory.CreateDirectory(APLogPath);
                }


                string[] APLogDirectory = Directory.GetDirectories(APLogPath);
                ArrayList sDir = new ArrayList();
                string tempDirName = "";
                foreach (string tmpDir in APLogDirectory)
                {
                    tempDirName = Path.GetFileNameWithoutExtension(tmpDir);
                    // Each subfolder name must be an eight-digit yyyyMMdd date; any other name
                    // makes ParseExact throw, and no catch in zipFile handles it.
                    DateTime dt = DateTime.ParseExact(tempDirName, "yyyyMMdd", null, DateTimeStyles.AllowWhiteSpaces);
                    // The age runs from midnight of the folder's date to now, e.g. a folder dated
                    // three days back gives about 3.5 at midday and is kept, while four days back
                    // gives 4.5 and is dropped; future dates give negative ages and are dropped.
                    TimeSpan tp = DateTime.Now - dt;
                    double days = tp.TotalDays;
                    if (days >=0 && days < 4)
                        sDir.Add(tempDirName);
                }
                
                foreach (string tempFolder in sDir)
                {
                    // Files inside a kept date folder are filtered again by their own last-write
                    // date.
                    string[] APLog = Directory.GetFiles(APLogPath + "\\" + tempFolder);
                    List<string> OrderLog = getFilesInThreeDays(APLog);
                    foreach (string OL in OrderLog)
                    {
                        if (!orderFilesInThree.Contains(OL))
                            orderFilesInThree.Add(OL);
                    }
                }//foreach

                // This folder is read for both XFutureMCTP and LansaBexMCTP whenever it exists.
                string LansaBexTCPA=@"c:\SYSTEX\SGTPJSAPI\log\";
                if (Directory.Exists(LansaBexTCPA))
                {
                    string[] TCPALogs = Directory.GetFiles(LansaBexTCPA, "*.*", SearchOption.TopDirectoryOnly);
                    if (TCPALogs.Length > 0)
                    {
                        List<string> tcpaLogsInThree = getFilesInThreeDays(TCPALogs);
                        foreach (string file in tcpaLogsInThree)
                        {
                            if (!orderFilesInThree.Contains(file))
                                orderFilesInThree.Add(file);
                        }
                    }
                }
            }

            else if (MCTPName == MCTPList.KGIMCTP)
            {
                string path = Path.Combine(GetStartupPath(Application.StartupPath), "logs");
                // A missing logs folder becomes an empty array so GetFiles is not called on it;
                // text logs are searched in all subfolders.
                string[] evtavikLogs = Directory.Exists(path) ? Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories) : new string[0];
                List<string> evtavikLogsInThree = new List<string>();
                evtavikLogsInThree = getFilesInThreeDays(evtavikLogs);
                // The length test is on the unfiltered array; the filtered files go to the second
                // list and end up under "APIDefaul".
                if (evtavikLogs.Length > 0)
                {
                    foreach (string file in evtavikLogsInThree)
                        if (!orderFilesInThree.Contains(file))
                            orderFilesInThree2.Add(file);
                }
                
            }
            else if (parentLogUplg_.tcLayout == LayoutType.Almedor)
            {
                string[] kggLogs = Directory.GetFiles(GetStartupPath(Application.StartupPath), "MultiOrder.*.log", SearchOption.TopDirectoryOnly);
                List<string> kggLogsInThree = getFilesInThreeDays(kggLogs);
                foreach (string file in kggLogsInThree)
                {
                    orderFilesInThree.Add(file);
                }
            }
            else if (MCTPName == MCTPList.CHMCTP)
            {
                // Any failure reading this logs folder is swallowed, so a missing folder simply
                // adds nothing.
                try
                {
                    string Path1 = Path.Combine(GetStartupPath(Application.StartupPath), "logs");
                    string[] LogFiles1 = Directory.GetFiles(Path1);
                    if (LogFiles1.Length > 0)
                    {
                        List<string> LogFilesInThree1 = getFilesInThreeDays(LogFiles1);
                        foreach (string f in LogFilesInThree1)
                            orderFilesInThree2.Add(f);
                    }
                }
                catch { }
            }
            else if (MCTPName == MCTPList.RHCTPMCTP)
            {
                // The first fixed folder goes to the "Log" list and the recursive order folder to
                // the "APIDefaul" list.
                string RHPath = @"C:\MC-CTP\Logs";
                string[] RHLogFiles = Directory.Exists(RHPath) ? Directory.GetFiles(RHPath) : new string[0];
                if (RHLogFiles.Length > 0)
                {
                    List<string> RHLogFilesInThree = getFilesInThreeDays(RHLogFiles);
                    foreach (string f in RHLogFilesInThree)
                        orderFilesInThree.Add(f);
                }

                string RHPath2 = @"C:\RHCTPMCTP\Log\Order\";
                string[] RHLogFiles2 = Directory.Exists(RHPath2) ? Directory.GetFiles(RHPath2, "*.*", SearchOption.AllDirectories) : new string[0];
                if (RHLogFiles2.Length > 0)
                {
                    List<string> RHLogFilesInThree2 = getFilesInThreeDays(RHLogFiles2);
                    foreach (string f in RHLogFilesInThree2)
                    {
                        if (!orderFilesInThree.Contains(f))
                            orderFilesInThree2.Add(f);
                    }
                }
            }
            else if (MCTPName == MCTPList.CTA)
            {
                // Plain concatenation adds "\log" to the program root; all subfolders are searched
                // and results go to the second list.
                string path = GetStartupPath(Application.StartupPath) + "\\log";
                if (Directory.Exists(path))
                {
                    string[] ctaLog = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                    if (ctaLog.Length > 0)
                    {
                        List<string> ctaLogInThree = getFilesInThreeDays(ctaLog);
                        foreach (string file in ctaLogInThree)
                        {
                            if (!orderFilesInThree.Contains(file))
                                orderFilesInThree2.Add(file);
                        }
                    }
                }
            }
            else if (MCTPName == MCTPList.ConcordMCTP)
            {
            }
            else if (MCTPName == MCTPList.HNMCTP)
            {
                // Order logs are read recursively when the folder exists and placed in the second
                // list.
                string HNPath = @"C:\HNMCTP\Log\Order\";
                if (Directory.Exists(HNPath))
                {
                    string[] HNLogFiles1 = Directory.GetFiles(HNPath, "*.*", SearchOption.AllDirectories);
                    if (HNLogFiles1.Length > 0)
                    {
                        List<string> HNLogFilesInThree1 = getFilesInThreeDays(HNLogFiles1);
                        foreach (string f in HNLogFilesInThree1)
                        {
                            if (!orderFilesInThree.Contains(f))
                                orderFilesInThree2.Add(f);
                        }
                    }
                }
            }
            try
            {
                // The order archive is written even when both lists are empty, giving an archive
                // with no entries that sendMail still bundles.
                using (System.IO.FileStream savedWorkspaceZipStream = new System.IO.FileStream(Orderzip, System.IO.FileMode.OpenOrCreate))
                {
                    using (ZipFile zipObject = new ZipFile(Encoding.Default))
                    {
                        foreach (string path in orderFilesInThree)
                        {
                            // For these two components, APLog files are filed under Log\<date
                            // folder>, since the parent folder's name is the yyyyMMdd date, and
                            // other files under plain Log.
                            if (MCTPName == MCTPList.XFutureMCTP||MCTPName==MCTPList.LansaBexMCTP)
                            {
                                if (path.Contains("APLog"))
                                    zipObject.AddFile(path, "Log\\" + Path.GetFileNameWithoutExtension(Path.GetDirectoryName(path)));
                                else
                                    zipObject.AddFile(path, "Log");
                            }
                            else
                            {
                                // The case-sensitive "login" test looks at the whole path, so a
                                // folder name containing it also sends the file to Log\Login.
                                if (path.Contains("login"))//登入LOG
                                {
                                    zipObject.AddFile(path, "Log\\Login");
                                }
                                else
                                {
                                    zipObject.AddFile(path, "Log");
                                }
                            }
                        }

                        foreach (string path in orderFilesInThree2)
                        {
                            // The archive folder is APIDefaul joined with the tail of the path
                            // from the first case-sensitive "Log" onward; paths without "Log" go
                            // straight into APIDefaul.
                            if (path.Contains("Log"))
                            {
                                string newpath = path.Substring(path.IndexOf("Log"));
                                zipObject.AddFile(path, Path.Combine("APIDefaul", newpath));
                            }
                            else
                            {
                                zipObject.AddFile(path, "APIDefaul");
                            }
                        }
                        zipObject.Save(savedWorkspaceZipStream);
                    }
                }
            }
            catch (Exception e)
            {
                // On failure only a message is shown; sendMail later includes the order archive
                // only if the file exists.
                System.Windows.Forms.MessageBox.Show("OrderLog檔壓縮Exception:" + e.Message, frmTitle);
            }
            #region 壓縮
            // The main-program and quote archives are skipped for the Almedor and CTA layouts of
            // the owning dialog, so sendMail then bundles only the order archive.
            if (parentLogUplg_.tcLayout != LayoutType.Almedor && parentLogUplg_.tcLayout != LayoutType.CTA)
            {
                try
                {
                    using (System.IO.FileStream savedWorkspaceZipStream = new System.IO.FileStream(MCzip, System.IO.FileMode.OpenOrCreate))
                    {
                        using (ZipFile zipObject = new ZipFile(Encoding.Default))
                        {
                            // AddDirectory takes the whole Logs tree recursively; if the folder is
                            // missing it throws, the catch below shows a message, and the OEM
                            // extras are skipped as well.
                            zipObject.AddDirectory(MC, "MC");

                            //OEM的上傳檔案路徑
                            if (isOEM)
                            {
                                // OEM builds also pack the prepared zip files from the last few
                                // days, placed in an "MCZipFiles" folder.
                                string MCLogZipPath = Path.Combine(GetAppLocalPath(Application.LocalUserAppDataPath.ToString()), "MCLogZip");
                                if (System.IO.Directory.Exists(MCLogZipPath))
                                {
                                    string[] MCLogZipFiles = System.IO.Directory.GetFiles(MCLogZipPath, "*.zip", SearchOption.TopDirectoryOnly);
                                    List<string> MCLogZipFiles3Days = new List<string>();
                                    MCLogZipFiles3Days = getFilesInThreeDays(MCLogZipFiles);
                                    zipObject.AddFiles(MCLogZipFiles3Days, "MCZipFiles");
                                }
                            }
                            // The archive comment records local creation time in the general
                            // date-time format.
                            zipObject.Comment = "This zip was created at " + System.DateTime.Now.ToString("G");
                            zipObject.Save(savedWorkspaceZipStream);

                        }
                    }
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show("Multichart主程式Log檔壓縮Exception:" + e.Message, frmTitle);
                }
                try
                {
                    using (System.IO.FileStream zipWorkspaceZipStream = new System.IO.FileStream(QMzip, System.IO.FileMode.OpenOrCreate))
                    {
                        using (ZipFile zipObject = new ZipFile(Encoding.Default))
                        {
                            // The quote log tree under the temp folder is packed whole, with no
                            // date filter.
                            zipObject.AddDirectory(QM, "QM");
                            zipObject.Comment = "This zip was created at " + System.DateTime.Now.ToString("G");
                            zipObject.Save(zipWorkspaceZipStream);
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show("行情Log檔壓縮Exception:" + e.Message, frmTitle);
                }
            }
            #endregion
        }

        /// <summary>
        /// 取三日內Log檔
        /// </summary>
        /// <param name="temp">原本路徑下所有Log檔案</param>
        /// <returns></returns>
        private List<string> getFilesInThreeDays(string[] temp)
        {
            // Compares calendar dates only, so the time of day does not matter: a file last
            // written three calendar days ago gives 3 and is kept, four days ago gives 4 and is
            // dropped, so today plus the previous three days pass.
            DateTime nowtime = DateTime.Now;
            List<string> result = new List<string>();
            int modifyTime = 0;
            foreach (string file in temp)
            {
                // For a path that no longer exists, GetLastWriteTime returns a date in 1601, which
                // gives a large age and drops the file; future-dated files give a negative age and
                // are dropped too.
                modifyTime = (nowtime.Date - File.GetLastWriteTime(file).Date).Days;
                if (modifyTime >= 0 && modifyTime < 4)
                    result.Add(file);
            }
            return result;
        }

        /// <summary>
        /// 叫出<see cref="LogUploadDlg"/>的Dialog
        /// </summary>
        public void callUploadDlg()
        {
            // Shows the owning dialog modally, blocking the caller until it closes.
            parentLogUplg_.ShowDialog();
        }

        /// <summary>
        /// 判斷傳送信件狀態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Get the unique identifier for this asynchronous operation.
            string token = (string)e.UserState;

            // A cancel requested through sendCancel wins over any result the client reports, then
            // an error wins over success.
            if (e.Cancelled || mailState_ == enuMailState.Cancel) //Mono 取消後回報的是完成
            {
                mailState_ = enuMailState.Cancel;
            }
            else if (e.Error != null)
            {
                mailState_ = enuMailState.Error;
            }
            else
            {
                mailState_ = enuMailState.Susses;
            }
            // The dialog is updated through BeginInvoke so the change runs on the dialog's own
            // thread; the dialog's handle exists because sendMail showed it.
            MethodInvoker m = new MethodInvoker(delegate()
            {
                if (e.Error != null)
                {
                    // With an error, the full exception text is passed so the dialog can show it.
                    sld.setState(mailState_, e.Error.ToString());
                }
                else
                {
                    sld.setState(mailState_);
                }
            }
            );
            sld.BeginInvoke(m);
        }

        /// <summary>
        /// 顧客用信箱
        /// </summary>
        public MailAddressCollection mailTo, cc, bcc;

        /// <summary>
        /// 依照券商添加收件人
        /// </summary>
        private void setReceiver()
        {
            // Fresh collections on every call keep recipients from an earlier setup from piling
            // up.
            mailTo = new MailAddressCollection();
            cc = new MailAddressCollection();
            bcc = new MailAddressCollection();
            mailTo.Clear();
            cc.Clear();
            bcc.Clear();
            // The layout chooses the servicer and component names, the recipients and the zip
            // password; a layout with no case leaves the To list empty, and SmtpClient then
            // refuses the message, which sendMail reports as an error.
            switch (this.BrokerLayout)
            {
                // These two layouts share one support mailbox and take the component name from
                // MCTPName; an MCTPName with no case falls to the generic retail component name.
                case LayoutType.Almedor:
                case LayoutType.None:
                    this.ServicerName = "示範資訊";

                    //for OEM表單Win7相容，新增OEM下單器名稱
                    switch (MCTPName)
                    {
                        case MCTPList.CFMCTP:
                            this.OrderComponentName = "甲商零售";
                            break;
                        case MCTPList.CFSGXMCTP:
                            this.OrderComponentName = "甲商SGX零售";
                            break;
                        case MCTPList.CFSpeedyMCTP:
                            OrderComponentName = "甲商Speedy零售";
                            break;
                        case MCTPList.YuantaMCTP:
                            OrderComponentName = "乙商零售";
                            break;
                        case MCTPList.PMFSpeedyMCTP:
                            OrderComponentName = "丙商零售";
                            break;
                        case MCTPList.DCMCTP:
                            OrderComponentName = "丁商零售";
                            break;
                        case MCTPList.MivelioMCTP:
                            OrderComponentName = "戊商零售";
                            break;
                        case MCTPList.CHMCTP:
                            OrderComponentName = "己商零售";
                            break;
                        case MCTPList.MLHTSMCTP:
                            OrderComponentName = "庚商HTS零售";
                            break;
                        case MCTPList.CathayMCTP:
                            OrderComponentName = "辛商零售";
                            break;
                        case MCTPList.IBTSMCTP:
                            OrderComponentName = "壬商零售";
                            break;
                        case MCTPList.XFutureMCTP:
                            OrderComponentName = "癸商零售";
                            break;
                        case MCTPList.TCMCTP:
                            OrderComponentName = "子商零售";
                            break;
                        case MCTPList.SorsMCTP:
                            OrderComponentName = "庚商零售";
                            break;
                        case MCTPList.KGIMCTP:
                            OrderComponentName = "丑商零售";
                            break;
                        case MCTPList.RHCTPMCTP:
                            OrderComponentName = "寅商零售";
                            break;
                        case MCTPList.SPMCTP:
                            OrderComponentName = "卯商零售";
                            break;
                        case MCTPList.PSMCTP:
                            OrderComponentName = "辰商零售";
                            break;
                        case MCTPList.MCTPMG:
                            OrderComponentName = "巳商零售";
                            break;
                        case MCTPList.HNMCTP:
                            OrderComponentName = "午商零售";
                            break;
                        case MCTPList.DollarPit:
                            OrderComponentName = "DollarPit";
                            break;
                         default:
                            OrderComponentName = "MC零售版元件";
                            break;
                    }
                    this.mailTo.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    // Stored for sendMail, which sets it on the combined archive.
                    ZipPassword_ = "<ZIP_PASSWORD>";
                    break;
                case LayoutType.CapitalOEM:
                    this.ServicerName = "甲商期貨";
                    this.OrderComponentName = "甲商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-a.example", "甲商期貨"));
                    this.mailTo.Add(new MailAddress("agent@broker-a.example", "甲商期貨"));
                    if (!string.IsNullOrEmpty(this.Salesperson))
                    {
                      string[] splSalesperson = this.Salesperson.Split(';');

                      for(int i = 0; i < splSalesperson.Length; i++)
                      {
                        if (!string.IsNullOrEmpty(splSalesperson[i]) && mailRegex.IsMatch(splSalesperson[i]))
                        {
                          this.cc.Add(new MailAddress(mailRegex.Match(splSalesperson[i]).Value, "營業員"));
                        }
                      }
                    }
                    // The blind copy to the support mailbox is sent because this layout is not
                    // None.
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_A>";
                    break;
                case LayoutType.YuantaOEM:
                    this.ServicerName = "乙商期貨";
                    this.OrderComponentName = "乙商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-b.example", "乙商期貨"));
                    this.mailTo.Add(new MailAddress("contact@broker-b.example", "乙商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_B>";
                    break;
                case LayoutType.RenraRexOEM:
                    this.ServicerName = "丁商期貨";
                    this.OrderComponentName = "丁商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-d.example", "丁商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_D>";
                    break;
                case LayoutType.LansaBexOEM:
                    this.ServicerName = "癸商期貨";
                    this.OrderComponentName = "癸商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-j.example", "癸商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_J>";
                    break;
                case LayoutType.ConcordOEM:
                    this.ServicerName = "己商期貨";
                    this.OrderComponentName = "己商期貨";
                    this.mailTo.Add(new MailAddress("agent@broker-f.example", "己商期貨"));
                    this.mailTo.Add(new MailAddress("support@broker-f.example", "己商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_F>";
                    break;
                case LayoutType.TallaLioOEM:
                    this.ServicerName = "午商期貨";
                    this.OrderComponentName = "午商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-h.example", "午商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_H>";
                    break;
                case LayoutType.PSOEM:
                    this.ServicerName = "辰商期貨";
                    this.OrderComponentName = "辰商期貨";
                    this.mailTo.Add(new MailAddress("support@broker-u.example", "辰商期貨"));
                    this.bcc.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD_BROKER_U>";
                    break;
                // Unlike the broker layouts, CTA adds no blind copy.
                case LayoutType.CTA:
                    this.ServicerName = "示範資訊";
                    this.OrderComponentName = "myCTA零售";
                    this.mailTo.Add(new MailAddress("service@support-mail.example", "示範資訊"));
                    ZipPassword_ = "<ZIP_PASSWORD>";
                    break;
                // Leaves names, recipients and password unset.
                default:
                    break;
            }
        }

        /// <summary>
        /// 設定信件標題與內容
        /// </summary>
        private void setMailContent()
        {
            // Clearing first keeps a repeated setup from appending the body twice.
            mailContent.Remove(0, mailContent.Length);
            // With component 甲商零售 and mail ID 00012345 this gives "甲商零售-其他問題-<name>-00012345";
            // sendMail also uses it as the combined archive's file name.
            mailSubject = string.Format("{0}-{1}-{2}-{3}", OrderComponentName, problemCategory, name, mailID);
            mailContent.Append("客戶名稱:" + name + "\n");
            mailContent.Append("連絡電話:" + telNumber + "\n");
            mailContent.Append("e-mail:" + mailAddress + "\n");
            mailContent.Append("營業員：" + Salesperson + "\n");
            // The OS version is added so the support side sees the customer's platform.
            mailContent.Append("作業系統:" + System.Environment.OSVersion.ToString() + "\n");
            mailContent.Append("問題類型:" + problemCategory + "\n");
            mailContent.Append("問題描述:\n");
            // The description is appended last with no trailing newline.
            mailContent.Append(problemDiscript);
        }

        /// <summary>
        /// 亂數取得MailID用
        /// </summary>
        /// <returns></returns>
        private int randNum()
        {
            // Casting Ticks to int keeps its low 32 bits and the sum wraps on overflow in the
            // default unchecked context; a null telNumber throws here, so setMailSender must
            // receive a telephone string.
            int iSeed = (int)DateTime.Now.Ticks + iCategoy + telNumber.GetHashCode();
            Random rRand = new Random(iSeed);
            // Next returns a value from 0 up to Int32.MaxValue - 1.
            return rRand.Next();
        }

        /// <summary>
        /// Marks the state as Cancel before asking the client to stop, so SendCompletedCallback
        /// reports a cancel even when the runtime reports the send as finished.
        /// </summary>
        internal void sendCancel()
        {
            mailState_ = enuMailState.Cancel;
            client.SendAsyncCancel();
        }
    }
}
