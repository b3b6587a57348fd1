/*
 * Logs a user in to the broker data feed. The user is checked against a remote HTTPS service with
 * a client-certificate signature, and the resulting broker credentials and connection settings are
 * stored in the registry. CheckLogin drives the sequence: SetServer picks the address,
 * certSubjects is built from the user ID, BrokerHttpAuth runs an HttpThreadBroker on its own
 * thread and parses the reply, and updataCheck runs a version check on the components gathered
 * from that reply. Because BrokerHttpAuth reads certSubjects, CheckLogin must run first. The
 * constructor fills the base settings and probes the primary host, switching to a backup host when
 * it cannot connect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MCTP.TallaLio
{
    /// <summary>
    /// Login state shared across calls: certSubjects is set in CheckLogin and read in
    /// BrokerHttpAuth, and componentInfos is filled during authentication and consumed by
    /// updataCheck.
    /// </summary>
    internal class TallaLioBrokerLogin : Fenvivia.BrokerLogin, IDisposable
    {
        private string ComponentName;
        private string[] certSubjects;
        /// <summary>
        /// Uses the domain from BaseImplMCTP when one is configured, otherwise a default host.
        /// Field initializers run before the constructor body, so checTallaLioDomain sees this
        /// value and may replace it with the backup host.
        /// </summary>
        public string TallaLioDomainName_ = BaseImplMCTP.DomainName.Length > 0 ? BaseImplMCTP.DomainName : "multicharts.broker.example";
        private string componentInfos = string.Empty;

        public TallaLioBrokerLogin()
        {
            // Runs first so that the server addresses built below use whichever host was
            // reachable.
            checTallaLioDomain();
            MCNanme = "TallaLio MultiCharts64";
            DefProPath = @"C:\TallaLio\TallaLio MultiCharts64\";
            ProgID = "DataFeed.kwTallaLio64V2.1";
            Fenvivia.BrokerLogin.caption = "示範Multicharts64";
            ComponentName = "TallaLioComponent64.exe";
            CommonRegKey = string.Format(@"Software\TS Support\{0}\TraderServer\TallaLio64", MCNanme);
            Fenvivia.BrokerLogin.BrokerNo = "F014";
            // Loads saved connection parameters from the key just built. CheckLogin later keeps
            // the time-job description of the first entry and replaces the whole list.
            connParams = Fenvivia.BrokerConnectionParams.Load(CommonRegKey);
            MainServerAddress = string.Format("{0}:6003", TallaLioDomainName_);
            SimServerAddress = string.Format("{0}:6003", TallaLioDomainName_);
            OU = "RA-ENTRUST";
            try
            {
                // The log directory is the product's RootDirectory registry value (DefProPath when
                // that value is absent) plus "Log\", and it is written back into the common
                // settings. If any key on the way is missing, logPath is not set here.
                RegistryKey software = Registry.CurrentUser.OpenSubKey("SOFTWARE");
                if (software != null)
                {
                    RegistryKey tsSupport = software.OpenSubKey("TS Support");
                    if (tsSupport != null)
                    {
                        RegistryKey product = tsSupport.OpenSubKey(MCNanme);
                        if (product != null)
                        {
                            string rootDirectory = product.GetValue("RootDirectory", DefProPath).ToString();
                            logPath = rootDirectory + @"Log\";
                            Fenvivia.CommonSettings settings = Fenvivia.CommonSettings.Load(CommonRegKey, logPath);
                            settings.LogPath = logPath;
                            settings.Save(CommonRegKey);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any registry error falls back to a Log folder under the default install path.
                logPath = Path.Combine(DefProPath, "Log");
                WriteToLog("取得log路徑Exception:" + ex.Message);
            }
        }

        public bool checTallaLioDomain()
        {
            try
            {
                // The TcpClient constructor connects synchronously to port 443, so this call
                // blocks until the connection succeeds or fails. Only reachability is tested, and
                // the connection is closed at once.
                System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(TallaLioDomainName_, 443);
                client.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any connection failure, including a name resolution error, switches to the
                // backup host for the rest of this object's life.
                TallaLioDomainName_ = "multicharts2.broker.example";
                WriteToLog(string.Format("主站台異常切換至備援站台:" + ex.Message));
                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing only forces a garbage collection.
                GC.Collect();
            }
        }

        public void SetServer(int serverIndex)
        {
            // Every index sets the same broker name and extra parameter. Index 1 takes
            // SimServerAddress, which the constructor sets to the same host and port as
            // MainServerAddress. Any unknown index falls back to the main address.
            switch (serverIndex)
            {
                case 0:
                    _serverAddress = MainServerAddress;
                    _brokerName = "示範期貨";
                    _otheParam1 = "XMOrd";
                    break;
                case 1:
                    _serverAddress = SimServerAddress;
                    _brokerName = "示範期貨";
                    _otheParam1 = "XMOrd";
                    break;
                default:
                    _serverAddress = MainServerAddress;
                    _brokerName = "示範期貨";
                    _otheParam1 = "XMOrd";
                    break;
            }
        }

        internal override bool BrokerHttpAuth(int code, string name, string password)
        {
            bool result = false;
            // certSubjects holds the user ID and the OU once CheckLogin has run, so the
            // certificate check is reached only after that call.
            if (certSubjects.Length > 0)
            {
                // Start followed by Join runs the request on its own thread while this call waits.
                // The result is read only after Run has set HttpResponse or ErrorMessage.
                HttpThreadBroker broker = new HttpThreadBroker(code, name, password, TallaLioDomainName_, certSubjects);
                Thread thread = new Thread(new ThreadStart(broker.Run));
                thread.Start();
                thread.Join();
                // Run leaves HttpResponse null on certificate or network errors, so IsNullOrEmpty
                // sends both cases to the branch that shows ErrorMessage.
                if (!string.IsNullOrEmpty(broker.HttpResponse))
                {
                    // Only text before the first carriage return is decoded. The decoded reply is
                    // '|'-separated, with "SUCCESS" first and "name@code" second:
                    // "SUCCESS|abc@123|..." gives BrokerAuthName "abc" and LicenseCode "123".
                    string[] lines = broker.HttpResponse.Split('\r');
                    string decoded = get_DCode(name, lines[0]);
                    string[] items = decoded.Split('|');
                    if (items[0].CompareTo("SUCCESS") == 0)
                    {
                        string[] authInfo = items[1].Split('@');
                        BrokerAuthName = authInfo[0];
                        LicenseCode = authInfo[1];
                        int componentCount = 0;
                        // The remaining items are flags of the form key=value, or component
                        // entries. Each flag test reads the single character after the first '='.
                        foreach (string item in items)
                        {
                            // A first-login flag of Y stops the login and returns false.
                            if (item.Contains("first_login_flag") && item[item.IndexOf("=") + 1] == 'Y')
                            {
                                MessageBox.Show("請至修改網頁");
                                WriteToLog("初次登入:" + name);
                                return false;
                            }
                            // A password-change alert offers two choices. Cancel on the tip dialog
                            // postpones the alert by posting the key from the item's second
                            // comma-separated part to the DRMSet endpoint, and the login goes on.
                            // Any other answer asks the user to change the password first and
                            // fails the login.
                            if (item.Contains("changePwdAlert") && item[item.IndexOf("=") + 1] == 'Y')
                            {
                                TallaLioOEMMCTP64.Forms.ChangePasswordTipForm tipForm = new TallaLioOEMMCTP64.Forms.ChangePasswordTipForm();
                                DialogResult tipResult = tipForm.ShowDialog();
                                if (tipResult == DialogResult.Cancel)
                                {
                                    string[] alertParts = item.Split(',');
                                    if (alertParts.Length > 1)
                                    {
                                        string alertKey = alertParts[1];
                                        HttpThreadBroker setBroker = new HttpThreadBroker(TallaLioDomainName_, name, alertKey);
                                        Thread setThread = new Thread(new ThreadStart(setBroker.Run));
                                        setThread.Start();
                                        setThread.Join();
                                        string setResult = string.Empty;
                                        // A non-empty reply that does not contain "error" is
                                        // decoded before logging; otherwise the raw reply is
                                        // logged as is.
                                        if (!string.IsNullOrEmpty(setBroker.HttpResponse) && !setBroker.HttpResponse.Contains("error"))
                                        {
                                            setResult = get_DCode(name, setBroker.HttpResponse);
                                        }
                                        else
                                        {
                                            setResult = setBroker.HttpResponse;
                                        }
                                        WriteToLog(string.Format("密碼延後通知設定結果:" + setResult));
                                    }
                                }
                                else
                                {
                                    DialogResult goResult = MessageBox.Show("請至官網修改密碼後重新登入", Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    if (goResult == DialogResult.OK)
                                    {
                                        Process.Start("https://etrade.broker.example/entcust/Login");
                                    }
                                    return false;
                                }
                            }
                            // Entries for the MC, BK and DF components are joined for updataCheck.
                            // The separator follows only the first two entries, so three entries
                            // give "a|b|c".
                            if (item.Contains("MC,") || item.Contains("BK,") || item.Contains("DF,"))
                            {
                                componentCount++;
                                componentInfos += item;
                                if (componentCount < 3)
                                {
                                    componentInfos += "|";
                                }
                            }
                        }
                        result = true;
                    }
                    else
                    {
                        // A reply other than SUCCESS shows the server's second field as the
                        // reason, or the raw response when there is no second field.
                        BrokerAuthName = string.Empty;
                        string errMsg = "示範登入驗證失敗:" + (items.Length >= 2 ? items[1] : broker.HttpResponse);
                        MessageBox.Show(errMsg, Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        WriteToLog(errMsg);
                        result = false;
                    }
                }
                else
                {
                    BrokerAuthName = string.Empty;
                    string errMsg = "示範登入失敗:" + broker.ErrorMessage;
                    MessageBox.Show(errMsg, Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    WriteToLog(errMsg);
                }
            }
            else
            {
                BrokerAuthName = string.Empty;
                string errMsg = "示範登入失敗:查無憑證檢核條件";
                MessageBox.Show(errMsg, Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                WriteToLog(errMsg);
            }
            return result;
        }

        private bool updataCheck()
        {
            bool result = false;
            // ComponentInfos parses the string collected in BrokerHttpAuth. When it asks for no
            // dialog, the check passes without starting anything.
            Fenvivia.ComponentInfos infos = new Fenvivia.ComponentInfos();
            infos.setComponetInfo(componentInfos);
            if (infos.IsShowDialog)
            {
                try
                {
                    // The component starts only if no process with its file name (without
                    // extension) is running, and spaces are removed from its arguments. The
                    // outcome comes from VerCheckIsPass in either case, and checkUpdata mirrors
                    // the result.
                    Process[] running = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ComponentName));
                    if (running.Length <= 0)
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = ComponentName;
                        startInfo.Arguments = infos.CallArgs.Replace(" ", "");
                        new Process() { StartInfo = startInfo }.Start();
                    }
                    if (!infos.VerCheckIsPass)
                    {
                        result = false;
                        checkUpdata = false;
                    }
                    else
                    {
                        result = true;
                        checkUpdata = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while starting the component or reading the check fails the
                    // version check.
                    MessageBox.Show(ex.Message, Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    WriteToLog("版本檢查Exception:" + ex.Message);
                    result = false;
                }
            }
            else
            {
                result = true;
                checkUpdata = true;
            }
            return result;
        }

        public override bool CheckLogin(int serverIndex, string txtName, string txtPW, out string mcname, out string mcpw)
        {
            bool authOk = false;
            _txtname = txtName;
            _password = txtPW;
            // Records the selected server in application settings; nothing in this method saves
            // them.
            MCTP.TallaLio.Properties.Settings.Default.SeverSelect = serverIndex;
            SetServer(serverIndex);
            // The part before the first '-' is the certificate user ID. An ID of one lowercase
            // letter and nine digits is upper-cased, so "a123456789" becomes "A123456789"; any
            // other form is kept as typed.
            string[] nameParts = _txtname.Split('-');
            Regex idRegex = new Regex(@"^[a-z]\d{9}$", RegexOptions.Compiled);
            string userId = idRegex.IsMatch(nameParts[0]) ? nameParts[0].ToUpper() : nameParts[0];
            // Must be set before BrokerHttpAuth, which builds the certificate filter from these
            // two values.
            certSubjects = new string[] { userId, OU };
            // The first saved entry's time-job description is kept. All saved entries are then
            // dropped, so one new entry can replace them after a successful login.
            if (connParams.Count > 0)
            {
                if (!string.IsNullOrEmpty(connParams[0].TimeJobsDesp))
                {
                    timejob = connParams[0].TimeJobsDesp;
                }
                connParams.RemoveRange(0, connParams.Count);
            }
            authOk = BrokerHttpAuth(serverIndex, _txtname, txtPW);
            if (authOk)
            {
                // Credentials are accepted only when authentication and the component version
                // check both pass.
                if (updataCheck())
                {
                    Result = true;
                    Username = BrokerAuthName;
                    Password = LicenseCode;
                    mcname = BrokerAuthName;
                    mcpw = LicenseCode;
                    if (connParams.Count > 0)
                    {
                        connParams.Remove(connParams[0]);
                    }
                    // The new entry stores the user ID rather than the full typed name, the
                    // password as typed, the chosen server and the kept time-job description.
                    Fenvivia.BrokerConnectionParam param = new Fenvivia.BrokerConnectionParam(Fenvivia.Tools.Object2<bool>(true), Fenvivia.Tools.Object2String(_brokerName), Fenvivia.Tools.Object2String(userId), Fenvivia.Tools.Object2String(txtPW), Fenvivia.Tools.Object2String(_serverAddress), Fenvivia.Tools.Object2String(_otheParam1), Fenvivia.Tools.Object2String(""), Fenvivia.Tools.Object2String(timejob));
                    connParams.Add(param);
                    connParams.Save(CommonRegKey);
                    // Both branches write BrokerAuthName and LicenseCode, because Username and
                    // Password were just set to those values.
                    if (nameParts.Length >= 2)
                    {
                        UpdateLoginInformation(BrokerAuthName, Password);
                    }
                    else
                    {
                        UpdateLoginInformation();
                    }
                    RequestStrategyFromHttp();
                    WriteToLog(_txtname + "登入成功(" + mcname + ")");
                }
                else
                {
                    WriteToLog("程式元件版本過期，請更新");
                    mcname = "";
                    mcpw = "";
                    // After a failed version check, the stored credentials are cleared, and
                    // UpdateLoginInformation writes the empty values over the registry entries.
                    Username = "";
                    Password = "";
                    Result = false;
                    UpdateLoginInformation();
                }
            }
            else
            {
                mcname = "";
                mcpw = "";
                Username = "";
                Password = "";
                Result = false;
                UpdateLoginInformation();
                WriteToLog(_txtname + "登入失敗");
            }
            return Result;
        }

        internal override void UpdateLoginInformation()
        {
            // Writes the current Username and Password, which CheckLogin sets either to the broker
            // credentials or to empty strings.
            UpdateLoginInformation(Username, Password);
        }

        protected override void UpdateLoginInformation(string name, string password)
        {
            try
            {
                // Only the part before the first '-' is stored as the account.
                string[] nameParts = name.Split('-');
                string account = nameParts[0];
                string encryptKey = "<REGISTRY_KEY>";
                // Encoding.Default is the system ANSI code page under .NET Framework, so the
                // stored bytes depend on the machine's locale settings.
                byte[] accountBytes = System.Text.Encoding.Default.GetBytes(account);
                byte[] passwordBytes = System.Text.Encoding.Default.GetBytes(password);
                string subKeyPath = @"TS Support\TallaLio MultiCharts64\DataFeeds\FENVIVIA\";
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey software = currentUser.OpenSubKey("SOFTWARE", true);
                // CreateSubKey opens the key if it exists or creates it. Both values are stored as
                // encrypted binary data, and any registry error is shown in a message box instead
                // of being thrown.
                RegistryKey fenviviaKey = software.CreateSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                fenviviaKey.SetValue("Account", Fenvivia.BrokerLogin.encrypt(accountBytes, encryptKey), RegistryValueKind.Binary);
                fenviviaKey.SetValue("Password", Fenvivia.BrokerLogin.encrypt(passwordBytes, encryptKey), RegistryValueKind.Binary);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Fenvivia.BrokerLogin.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Performs one HTTPS form POST to the broker service. A constructor prepares the endpoint
        /// and body, and Run sends them and fills HttpResponse or ErrorMessage.
        /// </summary>
        public class HttpThreadBroker
        {
            /// <summary>
            /// Builds the request that postpones the password-change alert. ID and key are combined
            /// into one string, encoded by get_SCode and sent as reqdata. No certificate is needed,
            /// so isLoadCert is set true and Run will proceed. An empty domain selects the default
            /// DRMSet address.
            /// </summary>
            public HttpThreadBroker(string domainname, string id, string key)
            {
                tallaLioDomainName = domainname;
                if (!string.IsNullOrEmpty(domainname))
                {
                    tallaLioDomainName = domainname;
                    httpReq = string.Format(@"https://{0}/DC_MCCheck/DRMSet.aspx", domainname);
                }
                else
                {
                    httpReq = this.httpSet;
                }
                string idno = get_SCode(DRM_PWD, string.Format(@"ctype=PD,ID={0},key={1}", id, key));
                isLoadCert = true;
                reqparams = string.Format(@"reqdata={0}", idno);
                HttpResponse = string.Empty;
            }

            /// <summary>
            /// Builds the login request. The name and the MD5 digest of the password are encoded
            /// with get_SCode; the digest uses a key that also contains the name. A signature over
            /// a timestamped logon string is made with the user's client certificate.
            /// </summary>
            public HttpThreadBroker(int code, string name, string password, string domainname, string[] subjects)
            {
                if (!string.IsNullOrEmpty(domainname))
                {
                    tallaLioDomainName = domainname;
                    httpReq = string.Format(@"https://{0}/DC_MCCheck/DRMCheck.aspx", domainname);
                }
                string idno = get_SCode(DRM_PWD, name);
                string key = CalcCTAAuthKey(password);
                string _key = get_SCode(DRM_PWD + name, key);
                string signature = string.Empty;
                string subject = string.Empty;
                UID_ = subjects[0];
                Dictionary<SecuComp.ESecuCompFilterType, string> dictfilter = new Dictionary<SecuComp.ESecuCompFilterType, string>();
                dictfilter.Add(SecuComp.ESecuCompFilterType.UID, UID_);
                if (subjects.Length >= 2)
                    dictfilter.Add(SecuComp.ESecuCompFilterType.OU, subjects[1]);
                // The certificate filter always matches the user ID, and also matches the OU when
                // a second subject is given.
                certCN = SecuComp.SecuComp.BuildFilterString(dictfilter);
                TallaLioSigner = new SecuComp.SecuCompSigner(orgID, orgName);
                // 詢問Client certificate的狀態並提供建議執行動作
                var rtn = TallaLioSigner.QueryCertState(UID_, certCN);
                // Only an existing certificate whose suggested action is None or Renew can be
                // used, and Renew also records a reminder. Any other action leaves isLoadCert at
                // its default false, so Run refuses to send.
                if (rtn.IsCertExist == false)
                {
                    lastErr_ = string.Format(@"{0}憑證不存在", UID_);
                    isLoadCert = false;
                }
                else
                {
                    switch (rtn.SuggestAction)
                    {
                        case "Apply":
                            // 需申請憑證
                            lastErr_ = string.Format(@"{0} SuggestAction:{1},請申請憑證", UID_, rtn.SuggestAction);
                            isLoadCert = false;
                            break;
                        case "Renew":
                            lastErr_ = string.Format(@"{0} SuggestAction:{1},請更新憑證", UID_, rtn.SuggestAction);
                            isLoadCert = true;
                            break;
                        case "None":
                            isLoadCert = true;
                            break;
                    }
                }
                
                if (isLoadCert)
                {
                    // The signed text is "Logon|ID|MC9|time", with the name upper-cased and the
                    // local time written to the second.
                    string stfmt = @"Logon|{0}|{1}|{2}";
                    string ID = name.ToUpper();
                    string channel = "MC9";
                    string tm = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string _orig = string.Format(stfmt, ID, channel, tm);
                    var ret = TallaLioSigner.SignPKCS7(UID_, UID_, _orig, 12);
                    // Signature and subject are URL-encoded, and the subject is then also encoded
                    // by get_SCode. Without a usable certificate both stay empty, but Run does not
                    // send in that case.
                    signature = HttpUtility.UrlEncode(ret.Signature);
                    subject = HttpUtility.UrlEncode(ret.Subject);

                }
                reqparams = string.Format(@"idno={0}&key={1}&ver={2}&subject={3}&signdata={4}", idno, _key, this.ver, get_SCode(DRM_PWD + name, subject), signature);
                HttpResponse = string.Empty;
            }

            /// <summary>
            /// Both strings become UTF-8 bytes and are combined by BrokerLogin.XorEncrypt. The
            /// result is Base64 text, four characters for every three bytes, rounded up.
            /// </summary>
            private string get_SCode(string key, string value)
            {
                string rtnString = string.Empty;
                byte[] code = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] srcValues = System.Text.Encoding.UTF8.GetBytes(value);
                byte[] c = Fenvivia.BrokerLogin.XorEncrypt(code, srcValues);
                rtnString = Convert.ToBase64String(c);
                return rtnString;
            }

            /// <summary>
            /// Takes the MD5 of the password's Encoding.Default bytes and writes each of the 16
            /// bytes as two lowercase hex digits, giving 32 characters; byte 0x0A becomes "0a".
            /// </summary>
            private string CalcCTAAuthKey(string pwd)
            {
                System.Security.Cryptography.MD5CryptoServiceProvider t = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] hasthResult = t.ComputeHash(System.Text.Encoding.Default.GetBytes(pwd));
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (byte b in hasthResult)
                {
                    sb.AppendFormat("{0:x2}", b);
                }
                return sb.ToString();
            }

            public void Run()
            {
                // A request whose certificate failed to load is not sent. The error text carries
                // the reason recorded by the constructor.
                if (!isLoadCert)
                {
                    ErrorMessage = "用戶憑證載入失敗!" + lastErr_;
                    HttpResponse = null;
                    return;
                }
                // Demands accept and connect permission for the service host before connecting.
                WebPermission permission = new WebPermission();
                // 允許訪問站台
                permission.AddPermission(NetworkAccess.Accept, string.Format("https://{0}/", tallaLioDomainName));

                // 允許連線對外站台
                permission.AddPermission(NetworkAccess.Connect, string.Format("https://{0}/", tallaLioDomainName));

                // 請求這些權限
                permission.Demand();

                try
                {
                    // This property is process-wide, so TLS 1.2 also applies to every later
                    // ServicePointManager-based request in the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(httpReq);
                    //wq設置以POST的方式訪問
                    req.Method = "post";
                    req.ContentType = "application/x-www-form-urlencoded";
                    var str = reqparams;
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
                    using (var stream = req.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    {
                        // The response's ContentEncoding value names the text decoding; UTF-8 is
                        // used when it is empty.
                        string encoding = resp.ContentEncoding;
                        if (encoding == null || encoding.Length < 1)
                        {
                            encoding = "utf-8"; //默認編碼
                        }
                        StreamReader reader = new StreamReader(resp.GetResponseStream(),
                            System.Text.Encoding.GetEncoding(encoding));
                        string respHTML = reader.ReadToEnd();
                        HttpResponse = respHTML;
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the exchange sets ErrorMessage and nulls HttpResponse, which
                    // BrokerHttpAuth treats as a failed login.
                    ErrorMessage = "連線示範網路錯誤Exception:" + ex.Message.ToString();
                    HttpResponse = null;


                }
            }

            private string tallaLioDomainName = "multicharts.broker.example";
            /// <summary>
            /// Defaults to false. The constructors set it to allow or block Run.
            /// </summary>
            public bool isLoadCert;
            /// <summary>
            /// Sent as the ver form field of the login request.
            /// </summary>
            private string ver = "MC9x64";
            private SecuComp.SecuCompSigner TallaLioSigner;
            private string UID_;
            private string certCN;
            
            private string httpReq = "https://multicharts.broker.example/DC_MCCheck/DRMCheck.aspx";
            private string httpCheck = "https://multicharts.broker.example/DC_MCCheck/DRMCheck.aspx";
            private string httpSet = "https://multicharts.broker.example/DC_MCCheck/DRMSet.aspx";
            private string reqparams = string.Empty;
            /// <summary>
            /// Key for get_SCode. The login constructor appends the user name to it when encoding
            /// the key and subject fields.
            /// </summary>
            private string DRM_PWD = "<DRM_PWD>";
            public string HttpResponse = string.Empty;
            public string ErrorMessage = string.Empty;
            private string orgName = "ENTRUST";
            /// <summary>
            /// Organisation ID and name passed to the certificate signer.
            /// </summary>
            private string orgID = "<ORG_ID>";
            private string lastErr_ = string.Empty;
        }
    }
}
