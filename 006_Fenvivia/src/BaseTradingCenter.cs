/*
 * Runs a tray-resident trading bridge. It keeps the broker connection state, creates traders keyed
 * by integer IDs, and routes each new order down one of three paths: disabled (kept but not sent),
 * holding (queued while connecting) or live send. It turns broker callbacks for reject, submit,
 * cancel and fill into log lines, inventory updates, alarm checks, order-manager notices and
 * outgoing notifications. Settings, strategies and account lists live under one registry subkey of
 * the current user. Derived classes supply the broker-specific connect, disconnect, parameter form
 * and sending check. Expected order of use: construct, optionally call SetOrderManager and
 * SetSpecificLayout, then Initialize, then create traders (the first one triggers Connect), then
 * Uninitialize.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Ionic.Zip;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Win32;


namespace Fenvivia
{

    [ComVisible(true)]
    public abstract class BaseTradingCenter
    {

        /// <summary>
        /// The tray icon's Icon and Text are the reference copies: Icon and AppCaption return them,
        /// SetOrderManager copies the icon to the order manager, and SetSpecificLayout derives the
        /// form captions from the tray text.
        /// </summary>
        private NotifyIcon NIcon_ = new NotifyIcon();

        protected CommonSettings CommonSettings_;
    
        /// <summary>
        /// Static, so every instance shares one order-ID sequence. It holds the last ID handed out.
        /// The constructor seeds it from the saved LastOrderID, CreateTraderImpl raises it to each
        /// new trader's LastAPOrderID, FetchAPOrderID increments it, and Uninitialize writes it
        /// back to settings.
        /// </summary>
        private static int APNewOrderID_ = 0;

        /// <summary>
        /// Treated as a bit set: the code tests Connecting, Error and AccReady with '&amp;'. Only
        /// changes made through SetConnectionState raise ConnectionStateChanged. The direct writes
        /// in ToDisconnect, RetryConnect, SetConnectFail, the reconnect tick and Uninitialize do
        /// not notify listeners.
        /// </summary>
        private BrokerConnectionState ConnectionState_ = BrokerConnectionState.Idle;

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER. Common settings, strategies, the encrypted account list
        /// and the strategy profile are all loaded from and saved to this key.
        /// </summary>
        private string CommonRegKey_;

        private CommonSettingsForm CommonSettingsForm_;

        protected AccRecs AccRecs_ = new AccRecs();

        protected TraderStrategyMods Strategies_ = new TraderStrategyMods();

        private TradeStrategyForm TradeStrategyForm_ = new TradeStrategyForm();

        /// <summary>
        /// Kept so NIconMenu_Opening can find the disconnect item each time the menu opens. It is
        /// the one item that item check matches, because the other form-opening items carry a Tag.
        /// </summary>
        private ToolStripMenuItem MIDisconnect_;

        private LogForm LogForm_;

        internal InventoryForm InventoryForm_;

        private LogUploadDlg LogUploadDlg_;

        private NotifySender NotifySender_;

        /// <summary>
        /// Traders keyed by trader ID. Its count decides when Connect runs (first trader added),
        /// whether Disconnect is allowed (zero traders), and whether the reconnect tick drops an
        /// idle connection.
        /// </summary>
        private APTraderList APTraderList_ = new APTraderList();

        private NewSymbolDlg NewSymbolDlg_ = new NewSymbolDlg();

        /// <summary>
        /// One-shot timer: RetryConnect arms it, and the Tick handler disables it before doing
        /// anything, so each RetryConnect call produces at most one reconnect attempt.
        /// </summary>
        private Timer ReconnTimer_ = new Timer();

        private AlarmSettingDlg AlarmSettingDlg_;

        /// <summary>
        /// Set by OnOrderReject to the ID of the order just rejected. PlaceOrderImpl compares it
        /// after a failed send to tell whether the reject has already been reported through
        /// OnOrderReject.
        /// </summary>
        private int LastRejectAPOrderID_ = 0;

        protected CheckOrdersDlg checkOrdersDlg_;

        private LayoutType layout_ = LayoutType.None;

        private OrderManager OrderManager_;

        protected OEMInfo OEMInfo_ = new OEMInfo();

        protected bool isOEM = false;

        protected string DefAccount_ = string.Empty;

        /// <summary>
        /// Created without a parent. The constructor forces its handle so Invoke and BeginInvoke on
        /// it marshal work to the constructing thread, as CheckPendingDisconnect and LogUploadClick
        /// do.
        /// </summary>
        protected Control InvokerControl = new Control();

        private SpecificBrokerEnum specificbroker_ = SpecificBrokerEnum.NULL;

        protected string ArkLogonID_ = string.Empty;

        public string BrokerID = string.Empty;

        public AppMsgSender appMsgSender = null;

        private bool IsProfessional_ = false;

        private string OrigCaption_;

        /// <summary>
        /// Expected authorization reply: AuthReadCallback accepts a server reply equal to this
        /// value or to the key computed from the built-in OEM password.
        /// </summary>
        private string AuthKey_ = string.Empty;

        /// <summary>
        /// Host used for the version and health URLs. checkDomain may replace it with the fallback
        /// host when the primary cannot be reached or does not answer "OK".
        /// </summary>
        public string DomainName = "www.tradehub.example";

        protected BackgroundWorker datafeedBW_ = new BackgroundWorker();

        protected bool dataFeedThredWorking = true;

        protected object datatFeedLock = new object();

        /// <summary>
        /// Maps each strategy-side symbol to one resolved order symbol key, rebuilt by
        /// GetSymbolMaps. When several strategies map the same symbol, the last one processed wins.
        /// </summary>
        protected SortedDictionary<string, string> StrategySymbolMaps = new SortedDictionary<string, string>();

        /// <summary>
        /// Maps each strategy-side symbol to every distinct non-group order symbol key any strategy
        /// gives it, filled through AddApSymbolToSymbolKeyMap.
        /// </summary>
        protected SortedDictionary<string, List<string>> ApSymbolToSymbolKeysMaps = new SortedDictionary<string, List<string>>();

        /// <summary>
        /// Filled by GetSymbolMaps with the symbol key of a later mapping whenever a strategy-side
        /// symbol is seen a second time. Cleared at the start of every rebuild.
        /// </summary>
        protected List<string> removeSubscribeSymbol = new List<string>();

        /// <summary>
        /// Builds the forms, the tray menu, the app message sender and the data-feed worker. Order
        /// matters: settings must load before the log form receives them, the log form must exist
        /// before NotifySender wraps it, and the dialogs that take 'this' are built after
        /// CommonSettings_ is set.
        /// </summary>
        public BaseTradingCenter(string commonRegKey, string defaultLogPath, string logPreFileName, Icon icon, string caption, Boolean checkWebVer)
        {
            this.OrigCaption_ = caption;

            this.NIcon_.Icon = icon;

            //;組件
            this.CommonSettingsForm_ = new CommonSettingsForm();
            // The assignment inside the call stores the registry key in CommonRegKey_ before
            // CommonSettings.Load reads from it.
            this.CommonSettings_ = CommonSettings.Load(this.CommonRegKey_ = commonRegKey, defaultLogPath);

            // Starts disabled; only RetryConnect turns it on.
            this.ReconnTimer_.Enabled = false;
            this.ReconnTimer_.Tick += new EventHandler(this.ReconnTimer_Tick);

            // Every other form's caption and the log output depend on this form, so it is created
            // before the NotifySender and the dialogs.
            this.LogForm_ = new LogForm(logPreFileName);
            this.LogForm_.SetCommonSettings(this.CommonSettings_);

            this.NotifySender_ = new NotifySender(this.LogForm_);

            this.checkOrdersDlg_ = new CheckOrdersDlg(this);
            this.AlarmSettingDlg_ = new AlarmSettingDlg(this);
            this.InventoryForm_ = new InventoryForm(this);

            this.CommonSettingsForm_.Icon = icon;
            this.LogForm_.Icon = icon;

            this.NewSymbolDlg_.Icon = icon;
            this.TradeStrategyForm_.Icon = icon;
            this.InventoryForm_.Icon = icon;
            this.AlarmSettingDlg_.Icon = icon;

            this.checkOrdersDlg_.Icon = icon;
            checkOrdersDlg_.Text = caption;

            //;右鍵的 Menu
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            // Menu indexes matter. They are 0 connection parameters, 1 strategy settings, 2
            // separator, 3 disconnect, 4 common settings, 5 log viewer, 6 inventory, 7 alarm, 8
            // log upload. SetSpecificLayout removes items by these positions for the CTA layout.
            contextMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("連線參數設定...", Resource.ConnParams, new EventHandler(this.ShowConnParamsFormClick)),
                new ToolStripMenuItem("委託參數設定...", Resource.StrategySettings, new EventHandler(this.ShowStrategySettingsFormClick)),
                new ToolStripSeparator(),
                this.MIDisconnect_ = new ToolStripMenuItem("切斷交易連線", Resource.Disconnect, new EventHandler(this.DisconnectClick)),

                //;一般參數設定...
                new ToolStripMenuItem("一般參數設定...", Resource.CommonSettings, new EventHandler(this.ShowCommonSettingsFormClick)) { Tag = this.CommonSettingsForm_ },

                //;Log 檢視器...
                new ToolStripMenuItem("Log 檢視器...", Resource.LogViewer, new EventHandler(this.ShowLogFormClick)) { Tag = this.LogForm_ },

                //;庫存部位 及 轉倉...
                new ToolStripMenuItem("庫存部位 及 轉倉...", Resource.InventoryRollOver, new EventHandler(this.ShowInventoryFormClick)) { Tag = this.InventoryForm_ },

                //;警示狀態 及 設定...
                new ToolStripMenuItem("警示狀態 及 設定...", Resource.AlarmSetting, new EventHandler(this.ShowAlarmSettingDlgClick)) { Tag = this.AlarmSettingDlg_ },

                new ToolStripMenuItem("Log上傳", Resource.LogViewer, new EventHandler(this.LogUploadClick)),
            });

            // The Opening handler re-evaluates the disconnect item each time the menu is shown,
            // rather than tracking every state change.
            this.NIcon_.ContextMenuStrip = contextMenuStrip;
            contextMenuStrip.Opening += new CancelEventHandler(this.NIconMenu_Opening);

            //下單訊息
            this.appMsgSender = new AppMsgSender(commonRegKey);
            // Notices from the sender are written to the log only at detailed log level; see
            // appMsgSender_MsgNoticeEvent.
            this.appMsgSender.MsgNoticeEvent += new AppMsgNoticeEvent(this.appMsgSender_MsgNoticeEvent);

            //檢查網域狀態
            checkDomain();

            // CheckWebVer has an empty body here, so the flag currently changes nothing in this
            // class.
            if (checkWebVer) { CheckWebVer(); }

            // Cancellation is allowed on the worker. The DoWork handler only logs and calls the
            // overridable dataFeedSubscribe hook.
            this.datafeedBW_.WorkerSupportsCancellation = true;
            this.datafeedBW_.DoWork += new DoWorkEventHandler(this.datafeedBW__DoWork);
            this.datafeedBW_.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.datafeedBW__RunWorkerCompleted);

            // Forces the window handle to exist now, on this thread, so later Invoke or
            // BeginInvoke calls from other threads have a target.
            this.InvokerControl.CreateControl();
            
            InitTickHelper();

            // Takes the saved ID when the shared counter is still zero or lags behind it. Example:
            // counter 0 and saved LastOrderID 500 give 500, so the first FetchAPOrderID returns
            // 501.
            if (APNewOrderID_ == 0 || CommonSettings_.LastOrderID > APNewOrderID_) APNewOrderID_ = CommonSettings_.LastOrderID;

            GC.KeepAlive(this.datafeedBW_);
        }


        /// <summary>
        /// Appends an order-manager item after the log-upload item, at index 9, so the fixed
        /// indexes used by the CTA layout stay valid whichever of the two calls runs first. The
        /// form in Tag marks it as a form-opening item.
        /// </summary>
        protected void SetOrderManager(OrderManager ordmgr)
        {
            this.OrderManager_ = ordmgr;
            ToolStripMenuItem tsmiOM = new ToolStripMenuItem("委託管理...", Resource.OrderManager, new EventHandler(ShowOrderManagerClick));
            NIcon_.ContextMenuStrip.Items.Add(tsmiOM);
            this.OrderManager_.Icon = this.NIcon_.Icon;
            tsmiOM.Tag = this.OrderManager_;
        }

        public LayoutType Layout
        {
            get { return layout_; }
        }

        public SpecificBrokerEnum SpecificBroker
        {
            get { return specificbroker_; }
        }

        public string DefAccount
        {
            get { return DefAccount_; }
        }

        public bool IsOEM
        {
            get { return isOEM; }
        }

        #region 下單訊息
        public string ArkLogonID
        {
            get { return ArkLogonID_; }
        }

        public bool IsSendAppMsg
        {
            get { return CommonSettings_.IsSendAppMsg; }
        }

        public string SendAppID
        {
            get { return CommonSettings_.AppID; }
        }

        /// <summary>
        /// Query URL ending in an empty UserID parameter, so a user ID is expected to be appended
        /// to it.
        /// </summary>
        private string httpUrl
        {
            get
            {
                return string.Format("http://{0}/multichartsdata/default.aspx?QueryType=3&UserID=", this.DomainName);
            }
        }

        /// <summary>
        /// Health-check URL. checkDomain expects the body to read "OK" after trimming and
        /// upper-casing.
        /// </summary>
        private string httpTest
        {
            get
            {
                return string.Format("http://{0}/DRMManager/http/MCExecute.aspx?akvr=YOUR_ACCESS_KEY", this.DomainName);
            }
        }

        /// <summary>
        /// Empty in this class; the constructor calls it only when checkWebVer is true.
        /// </summary>
        protected void CheckWebVer()
        {
        }
        #endregion



        /// <summary>
        /// Picks a reachable host. It first tries a TCP connect on port 80 and switches to the
        /// fallback host if that throws. It then GETs the health URL and returns true only when the
        /// body reads "OK". On a wrong body or an exception while still on the primary host, it
        /// switches to the fallback and calls itself once. The second call starts on the fallback
        /// host, so it cannot recurse again and ends in true or false.
        /// </summary>
        public bool checkDomain()
        {
            try
            {
                // Only reachability matters here; the client is closed right away.
                TcpClient k = new TcpClient(this.DomainName, 80);
                k.Close();
            }
            catch
            {
                this.DomainName = "mirror.tradehub.example";
            }

            try
            {
                HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(this.httpTest);
                HttpWebResponse myRsp = (HttpWebResponse)myReq.GetResponse();

                System.IO.Stream st = myRsp.GetResponseStream();
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                System.IO.StreamReader sr = new System.IO.StreamReader(st, enc);
                string str = sr.ReadToEnd();

                // Case and surrounding whitespace are ignored, so " ok\r\n" also counts as
                // success.
                if (str.Trim().ToUpper() == "OK")
                {
                    return true;
                }

                //再換另一個網域檢查
                if (this.DomainName == "www.tradehub.example")
                {
                    this.DomainName = "mirror.tradehub.example";
                    return checkDomain();
                }

                // Already on the fallback host and the body was not "OK", so there is nowhere else
                // to try.
                return false;
            }
            catch
            {
                //再換另一個網域檢查
                if (this.DomainName == "www.tradehub.example")
                {
                    this.DomainName = "mirror.tradehub.example";
                    return checkDomain();
                }
            }

            // Reached when the HTTP probe throws on the fallback host.
            return false;

        }


        /// <summary>
        /// Returns the MD5 of the password wrapped in a fixed prefix and suffix, as 32 lowercase
        /// hex characters. Encoding.Default is the system ANSI code page, so a password with
        /// non-ASCII characters can hash differently on machines with different code pages.
        /// </summary>
        private static string CalcAuthKey(string pwd)
        {
            MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            byte[] data = m.ComputeHash(Encoding.Default.GetBytes("Ka" + pwd + "Wy"));
            StringBuilder s = new StringBuilder();       
            foreach (byte d in data)
            {
                s.AppendFormat("{0:x2}", d);
            }
            return s.ToString();
        }

        /// <summary>
        /// Same MD5-to-lowercase-hex scheme as CalcAuthKey, but over the bare password without the
        /// fixed prefix and suffix.
        /// </summary>
        private static string CalcCTAAuthKey(string pwd)
        {
            MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            byte[] data = m.ComputeHash(Encoding.Default.GetBytes(pwd));
            StringBuilder s = new StringBuilder();
            foreach (byte d in data)
            {
                s.AppendFormat("{0:x2}", d);
            }
            return s.ToString();
        }

        /// <summary>
        /// Completion callback for an asynchronous web request. The request object must be passed
        /// as the AsyncState. The body is read and compared on the log form's UI thread. A reply
        /// matching AuthKey_ or the OEM key switches to professional mode; anything else, or any
        /// exception, leaves the public-edition caption.
        /// </summary>
        private void AuthReadCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                WebRequest webRequest = asynchronousResult.AsyncState as WebRequest;
                WebResponse response = webRequest.EndGetResponse(asynchronousResult);
                StreamReader sr = new StreamReader(response.GetResponseStream());
                // Marshals to the log form's thread because SetProfessional and SetAppCaption
                // change form captions.
                LogForm_.Invoke(new MethodInvoker(delegate
                {
                    string s = sr.ReadToEnd();
                    if (s == AuthKey_ || s == CalcAuthKey("OEM_AUTH_PASSWORD"))
                    {
                        SetProfessional();
                    }
                    else
                    {
                        SetAppCaption(OrigCaption_ + "[大眾版]");
                    }
                }));
            }
            catch (Exception ex)
            {
                WriteLogMsg(MessageLevel.Error, string.Format("認證異常,無法提供專業版服務: {0}", ex.Message));
                SetAppCaption(OrigCaption_ + "[大眾版]");
            }
        }

        /// <summary>
        /// Gives every form the same base caption plus its own suffix, so edition tags added by
        /// SetProfessional and UnSetProfessional appear on all of them at once.
        /// </summary>
        protected virtual void SetAppCaption(string caption)
        {
            NIcon_.Text = caption;
            LogForm_.Text = caption + " / Log 檢視器";
            InventoryForm_.Text = caption + " / 庫存部位";
            TradeStrategyForm_.Text = caption + " / 委託參數設定";
            CommonSettingsForm_.Text = caption + " / 一般參數設定";
            AlarmSettingDlg_.Text = caption + " / 警示狀態及設定";
        }

        /// <summary>
        /// The IsProfessional_ flag set here lifts the public-edition limits in CreateTraderImpl
        /// (no special symbol keys, no account groups) and picks the default strategy in
        /// StrategyLog.
        /// </summary>
        protected virtual void SetProfessional()
        {
            IsProfessional_ = true;
            SetAppCaption(OrigCaption_ + "[專業版]");
        }

        protected virtual void UnSetProfessional()
        {
            IsProfessional_ = false;
            SetAppCaption(OrigCaption_ + "[大眾版]");
        }

        protected void SetSpecificBroker(SpecificBrokerEnum broker)
        {
            specificbroker_ = broker;
        }

        /// <summary>
        /// Applies a broker-specific layout. OEM layouts strip the edition tags from the captions
        /// and set isOEM. Almedor only changes the strategy form. CTA removes three menu items and
        /// changes the strategy form. None and unknown values change nothing except the stored
        /// layout.
        /// </summary>
        protected void SetSpecificLayout(LayoutType layout)
        {
            layout_ = layout;

            switch (layout)
            {
                case LayoutType.CapitalOEM:
                case LayoutType.YuantaOEM:
                case LayoutType.DahChangOEM:
                case LayoutType.JihSunOEM:
                case LayoutType.ConcordOEM:
                case LayoutType.TallaLioOEM:
                case LayoutType.PSOEM:
                    this.TradeStrategyForm_.DoOEMLayout(layout);

                    #region OEM基本訊息更新
                    // Both tags are removed from the tray text first, so the form captions
                    // assigned below are copies of the bare tray text without their per-form
                    // suffixes. Example: a tray text of "Name[professional tag]" leaves every form
                    // captioned "Name".
                    NIcon_.Text = NIcon_.Text.Replace("[專業版]", "");
                    NIcon_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    LogForm_.Text = NIcon_.Text.Replace("[專業版]", "");
                    LogForm_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    InventoryForm_.Text = NIcon_.Text.Replace("[專業版]", "");
                    InventoryForm_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    TradeStrategyForm_.Text = NIcon_.Text.Replace("[專業版]", "");
                    TradeStrategyForm_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    CommonSettingsForm_.Text = NIcon_.Text.Replace("[專業版]", "");
                    CommonSettingsForm_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    AlarmSettingDlg_.Text = NIcon_.Text.Replace("[專業版]", "");
                    AlarmSettingDlg_.Text = NIcon_.Text.Replace("[大眾版]", "");
                    #endregion
                    // isOEM selects the layout-aware overload of the common-settings form and is
                    // passed on to the log-upload dialog.
                    this.isOEM = true;
                    break;
                case LayoutType.Almedor:
                    this.TradeStrategyForm_.DoOEMLayout(layout);
                    break;
                case LayoutType.CTA:
                    //移除三項功能選單
                    NIcon_.ContextMenuStrip.Items.RemoveAt(7);  //AlarmSettingDlg_
                    NIcon_.ContextMenuStrip.Items.RemoveAt(6);  //InventoryForm_
                    NIcon_.ContextMenuStrip.Items.RemoveAt(1);  //TradeStrategyForm_
                    this.TradeStrategyForm_.DoOEMLayout(layout);
                    break;
                case LayoutType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Only records the values and marks them as set; the code that reads OEMInfo_ decides how
        /// they are used.
        /// </summary>
        protected void setOEMInfo(string key, string path)
        {
            this.OEMInfo_.IsSetOEMInfo = true;
            this.OEMInfo_.key = key;    //MC設定解密的密碼
            this.OEMInfo_.path = path;  //MC設定路徑
        }

        /// <summary>
        /// Enables the disconnect item only while the Connecting bit is set. The loop touches no
        /// other item, because only MIDisconnect_ matches both the null-Tag test and the identity
        /// test.
        /// </summary>
        private void NIconMenu_Opening(object sender, CancelEventArgs e)
        {
            bool connecting = ((ConnectionState_ & BrokerConnectionState.Connecting) == BrokerConnectionState.Connecting);
            foreach (ToolStripItem tsi in NIcon_.ContextMenuStrip.Items)
                if (tsi.Tag == null && tsi == MIDisconnect_) MIDisconnect_.Enabled = connecting;
        }

        /// <summary>
        /// The log is flushed first so the settings form works with up-to-date log files. On OK,
        /// the new settings go to the log form, are saved to the registry (a non-empty error string
        /// is logged), and OnCommonSettingsChanged runs.
        /// </summary>
        private void ShowCommonSettingsFormClick(object sender, EventArgs e)
        {
            this.LogForm_.logFlush();
            // OEM and CTA builds use the overload that receives the layout and the OEM flag; every
            // other layout uses the plain one.
            if (this.isOEM || this.Layout == LayoutType.CTA)
            {
                if (CommonSettingsForm_.Execute(CommonSettings_, this.Layout, this.isOEM))
                {
                    LogForm_.SetCommonSettings(CommonSettings_);
                    WriteErrLogMsg(CommonSettings_.Save(CommonRegKey_));
                    this.OnCommonSettingsChanged();
                }
            }
            else
            {
                if (CommonSettingsForm_.Execute(CommonSettings_))
                {
                    LogForm_.SetCommonSettings(CommonSettings_);
                    WriteErrLogMsg(CommonSettings_.Save(CommonRegKey_));
                    this.OnCommonSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Hook for derived classes, called only after the settings have been accepted and saved.
        /// </summary>
        protected virtual void OnCommonSettingsChanged()
        {
        }

        /// <summary>
        /// Refuses to open while any trader exists and the connection is up, so running strategies
        /// do not see their parameters change underneath them.
        /// </summary>
        private void ShowStrategySettingsFormClick(object sender, EventArgs e)
        {
            if (APTraderCount > 0 && this.IsConnected)
            {
                MessageBox.Show("為了避免修改參數, 影響 [執行中的策略], 所以您必須:\n[結束正在執行的策略] 或 [手動切斷連線]", NIcon_.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            if (TradeStrategyForm_.Execute(CommonRegKey_, this))
            {
                // After saving, the strategies are reloaded from the registry so the in-memory set
                // matches what was stored, and the alarm dialog is given the new list.
                WriteErrLogMsg(TradeStrategyForm_.Strategies.Save(CommonRegKey_));
                Strategies_.Load(CommonRegKey_);
                AlarmSettingDlg_.UpdateOrderMods(Strategies_.Strategies);
            }
        }

        private void ShowLogFormClick(object sender, EventArgs e)
        {
            Tools.ShowPopupForm(LogForm_);
        }

        private void ShowOrderManagerClick(object sender, System.EventArgs e)
        {
            Tools.ShowPopupForm(this.OrderManager_);
        }

        private void ShowInventoryFormClick(object sender, EventArgs e)
        {
            Tools.ShowPopupForm(InventoryForm_);
        }

        private void ShowAlarmSettingDlgClick(object sender, EventArgs e)
        {
            Tools.ShowPopupForm(AlarmSettingDlg_);
        }

        /// <summary>
        /// Overridable confirmation; returns true only when the user answers Yes.
        /// </summary>
        protected virtual bool OnDisconnectClickQuery()
        {
            return MessageBox.Show("您確定要中斷交易連線嗎?", NIcon_.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        protected virtual void OnAfterDisconnectClick()
        {
            this.ToDisconnect();
            this.WriteLogMsg(MessageLevel.ConnectBroken, "DisconnectClick() 使用者手動斷線!");
        }

        /// <summary>
        /// checkOrders runs before the confirmation, so its cancel dialog and any cancels it sends
        /// happen even if the user then declines to disconnect.
        /// </summary>
        private void DisconnectClick(object sender, EventArgs e)
        {
            this.checkOrders();

            if (OnDisconnectClickQuery())
            {
                OnAfterDisconnectClick();
            }

        }

        /// <summary>
        /// Creates the upload dialog on first use or after it was disposed, and shows it only when
        /// it is not already visible.
        /// </summary>
        private void UldRun()
        {
            if (LogUploadDlg_ == null || LogUploadDlg_.IsDisposed)
            {
                LogUploadDlg_ = new LogUploadDlg(CommonSettings_, this.layout_, this.OrigCaption_, this.isOEM);
                LogUploadDlg_.Icon = this.Icon;
            }
            if (!LogUploadDlg_.Visible)
            {
                string salerMail = string.Empty; //營業員                  
                // The salesperson mail is read from an encrypted registry value only for the
                // default layout. For other layouts, or when the read fails (logged at Information
                // level), an empty string is passed.
                if (this.layout_ == LayoutType.None)
                {
                    try
                    {
                        string str = string.Empty;
                        RegistryKey keyW = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(CommonRegKey_);
                        if (Tools.GetRegistryKeyEncryptString(keyW, "SalerMail", "af4ef32", ref str))
                        {
                            salerMail = str;
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLogMsg(MessageLevel.Information, "查詢營業員失敗:" + ex.Message);
                    }
                }
                LogUploadDlg_.Excute(salerMail);
            }
        }

        /// <summary>
        /// Flushes the log before the upload, then runs the dialog on the invoker control's thread
        /// so the dialog is created there.
        /// </summary>
        private void LogUploadClick(object sender, EventArgs e)
        {
            this.LogForm_.logFlush();
            this.InvokerControl.Invoke(new MethodInvoker(this.UldRun));
        }

        /// <summary>
        /// Breaks the broker connection when the Connecting bit is set, storing Idle on success and
        /// Error on failure. With the Error bit and no Connecting bit it reports success without
        /// calling the broker. Otherwise it returns whether the state is Idle.
        /// </summary>
        protected bool ToDisconnect()
        {
            if ((ConnectionState_ & BrokerConnectionState.Connecting) == BrokerConnectionState.Connecting)
            {
                ConnectionState_ = DisconnectToBroker() ? BrokerConnectionState.Idle : BrokerConnectionState.Error;
            }
            else
            {
                if ((ConnectionState_ & BrokerConnectionState.Error) == BrokerConnectionState.Error) return true;
            }
            return (ConnectionState_ == BrokerConnectionState.Idle);
        }

        /// <summary>
        /// Runs the deferred disconnect. It does nothing unless the state is PendingDisconnect and
        /// no traders remain. It also waits while chkSendingOrders reports that orders are still
        /// going out. Otherwise it queues the disconnect on the invoker control's thread and
        /// returns false; the result shows up in the log and in ConnectionState.
        /// </summary>
        public bool CheckPendingDisconnect()
        {
            if (ConnectionState_ != BrokerConnectionState.PendingDisconnect || APTraderCount > 0) return false;
            if (ConnectionState_ == BrokerConnectionState.PendingDisconnect)
            {
                if (chkSendingOrders()) return false;
                // BeginInvoke does not wait, so the state change happens later on the invoker
                // thread, without going through SetConnectionState or raising its event.
                this.InvokerControl.BeginInvoke(new MethodInvoker(delegate
                {
                    ConnectionState_ = DisconnectToBroker() ? BrokerConnectionState.Idle : BrokerConnectionState.Error;
                    if (ConnectionState_ == BrokerConnectionState.Idle)
                    {
                        WriteLogMsg(MessageLevel.Information, "(T)訊息已送完,切斷連線!");
                    }
                    else
                    {
                        WriteLogMsg(MessageLevel.Information, string.Format("(T)切斷連線連線失敗，{0}", ConnectionState_.ToString()));
                        return;
                    }
                }));
                return false;
            }
            else
            {
                if (ToDisconnect())
                {
                    WriteLogMsg(MessageLevel.Information, "訊息已送完,切斷連線!");
                    return true;
                }
                else
                {
                    WriteLogMsg(MessageLevel.Information, string.Format("切斷連線連線失敗，{0}", ConnectionState_.ToString()));
                    return false;
                }
            }


        }

        /// <summary>
        /// Stores the account list in encrypted form in the registry; registry errors are ignored.
        /// A null AccList saves the current AccRecs string and leaves AccRecs untouched. A non-null
        /// AccList rebuilds AccRecs with the given creaters. Either way the state becomes AccReady,
        /// which raises ConnectionStateChanged.
        /// </summary>
        protected void SetAccReady(string AccList, BrokerOrderCreaters creaters)
        {
            try
            {
                RegistryKey keyW = Microsoft.Win32.Registry.CurrentUser;
                keyW = keyW.CreateSubKey(this.CommonRegKey_);
                if (keyW != null)
                {
                    Tools.SetRegistryKeyEncryptString(keyW, "AccList", AccList == null ? this.AccRecs_.PersistentString : AccList);
                    keyW.Close();
                }
            }
            catch
            {

            }

            if (AccList == null)
            {
                WriteLogMsg(MessageLevel.Information, "SetAccReady() 連線成功!");
            }
            else
            {
                this.AccRecs_.SetPersistentString(AccList, creaters);
                WriteLogMsg(MessageLevel.Information, "SetAccReady() 連線成功: " + AccList);
            }
            SetConnectionState(BrokerConnectionState.AccReady);
        }

        #region 以 Lock 的方式實作 TradingCenterStateChangedEvent 事件

        /// <summary>
        /// Backing delegate for the event, with add and remove written by hand below.
        /// </summary>
        private TradingCenterStateChangedEvent ConnectionStateChanged_OnLock;

        public event TradingCenterStateChangedEvent ConnectionStateChanged
        {
            // Synchronized on an instance accessor locks on 'this', the same monitor
            // FetchAPOrderID uses, so subscribing and unsubscribing do not interleave with each
            // other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ConnectionStateChanged_OnLock += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ConnectionStateChanged_OnLock -= value;
            }
        }
        #endregion

        /// <summary>
        /// Same-state calls return at once, so listeners never get a change event with identical
        /// old and new states. Listeners receive the previous state; the new one is in
        /// ConnectionState.
        /// </summary>
        protected virtual void SetConnectionState(BrokerConnectionState newState)
        {
            if (ConnectionState_ == newState) return;
            BrokerConnectionState oldState = ConnectionState_;
            ConnectionState_ = newState;
            if (newState == BrokerConnectionState.ConnectionReady)
            {
                WriteLogMsg(MessageLevel.ConnectMessage, "ConnectionReady! 可以下單了!");
            }
            else
            {
                WriteLogMsg(MessageLevel.Information, string.Format("ConnectionState: {0}", newState));
            }
            if (ConnectionStateChanged_OnLock != null)
            {
                ConnectionStateChanged_OnLock(this, oldState);
            }
        }

        /// <summary>
        /// The failure is logged as a warning when accounts had already been loaded (AccReady bit
        /// set) and as an error otherwise. The state is set straight to Error, so no change event
        /// fires.
        /// </summary>
        protected virtual void SetConnectFail(string errmsg)
        {
            MessageLevel ml = (((ConnectionState_ & BrokerConnectionState.AccReady) == BrokerConnectionState.AccReady) ? MessageLevel.ApWarning : MessageLevel.Error);
            ConnectionState_ = BrokerConnectionState.Error;
            this.WriteLogMsg(ml, "SetConnectFail() 連線失敗: " + errmsg);
        }

        /// <summary>
        /// Waits 'interval' seconds before the next attempt; zero or a negative value becomes 1 ms.
        /// Example: 5 gives 5000 ms, 0 gives 1 ms, which fires on the next timer message.
        /// </summary>
        protected void RetryConnect(string info, int interval)
        {
            ConnectionState_ = BrokerConnectionState.RetryWaitting;
            WriteLogMsg(MessageLevel.ConnectRetrying, info);
            ReconnTimer_.Interval = interval <= 0 ? 1 : interval * 1000;
            ReconnTimer_.Enabled = true;
        }

        /// <summary>
        /// Disables the timer first so each arming gives one attempt. In RetryWaitting it moves to
        /// RetryConnecting and reconnects with reloadParams false. If instead the Connecting bit is
        /// set and no trader remains, it drops the unused connection.
        /// </summary>
        private void ReconnTimer_Tick(object sender, EventArgs e)
        {
            ReconnTimer_.Enabled = false;
            if (ConnectionState_ == BrokerConnectionState.RetryWaitting)
            {
                ConnectionState_ = BrokerConnectionState.RetryConnecting;
                WriteLogMsg(MessageLevel.ApWarning, "Reconnecting 重新連線中...");
                ConnectToBroker(false);
                return;
            }

            if ((ConnectionState_ & BrokerConnectionState.Connecting) == BrokerConnectionState.Connecting)
            {
                if (APTraderCount <= 0)
                {
                    WriteLogMsg(MessageLevel.ApMessage, "ToDisconnect() 切斷無用的連線!");
                    ToDisconnect();
                }
            }
        }

        /// <summary>
        /// Shortcut that records the quantity as the Net inventory kind.
        /// </summary>
        public virtual void AddInventory(AccRec accRec, BrokerSymbol bsymb, int quantity, bool isResetQty)
        {
            InventoryForm_.AddInventory(accRec, bsymb, InventoryKind.Net, quantity, isResetQty);
        }

        public virtual void AddInventory(AccRec accRec, BrokerSymbol bsymb, InventoryKind invKind, int quantity, bool isResetQty)
        {
            InventoryForm_.AddInventory(accRec, bsymb, invKind, quantity, isResetQty);
        }

        /// <summary>
        /// The base version ignores 'amount' and records only the quantity; derived classes can
        /// override it to use the amount.
        /// </summary>
        public virtual void AddInventoryOutsideOrd(AccRec accRec, BrokerSymbol bsymb, InventoryKind invKind, int quantity, double amount, bool isResetQty)
        {
            this.AddInventory(accRec, bsymb, invKind, quantity, isResetQty);
        }

        /// <summary>
        /// Empty hook for a symbol change of held inventory.
        /// </summary>
        public virtual void InventoryChange(AccRec accRec, BrokerSymbol oldbsym, BrokerSymbol newbsym, int quantity)
        {

        }

        protected abstract void ShowConnParamsFormClick(object sender, EventArgs e);

        protected abstract bool IsNeedReconn
        {
            get;
        }

        /// <summary>
        /// Should return true while orders are still being sent. CheckPendingDisconnect defers the
        /// disconnect as long as it does.
        /// </summary>
        protected abstract bool chkSendingOrders();

        /// <summary>
        /// reloadParams is true from Connect and false from the reconnect timer.
        /// </summary>
        protected abstract void ConnectToBroker(bool reloadParams);

        /// <summary>
        /// Returns whether the disconnect succeeded; callers map true to Idle and false to Error.
        /// </summary>
        protected abstract bool DisconnectToBroker();

        public abstract void QueryInventory();

        /// <summary>
        /// Pre-disconnect check over every market, with the confirmation dialog shown.
        /// </summary>
        public bool checkOrders()
        {
            return this.checkOrders(true, "All"); //切斷連線前檢查
        }

        /// <summary>
        /// Does nothing and returns true unless IsChkOrderBfDisconn is set. Otherwise it collects
        /// each trader's open orders: list orders not Idle, Canceled, FullFilled or Rejected, plus
        /// every disabled and holding order. It logs the count and, when allowed, cancels those in
        /// the requested market scope. It returns false only when the dialog declines.
        /// </summary>
        public virtual bool checkOrders(bool isShowDlg, string strMarket)
        {
            if (CommonSettings_.IsChkOrderBfDisconn)
            {
                List<APTrader> traderlist = new List<APTrader>(); traderlist.Clear();
                int _listcount = 0;
                StringBuilder _listMsg = new StringBuilder();
                foreach (KeyValuePair<int, APTrader> kvp in this.APTraderList_)
                {
                    // TempAPOrders is rebuilt on every call, so it only holds this call's
                    // candidates.
                    kvp.Value.TempAPOrders.Clear();

                    bool hasOrdersToCancel = false;
                    foreach (KeyValuePair<int, APOrder> kvpapo in kvp.Value.APOrderList_)
                    {
                        switch (kvpapo.Value.OrderStatus)
                        {
                            case APOrderStatus.Idle:
                            case APOrderStatus.Canceled:
                            case APOrderStatus.FullFilled:
                            case APOrderStatus.Rejected:
                                continue;
                        }
                        _listcount += 1;
                        kvp.Value.TempAPOrders.Add(kvpapo.Value);
                        hasOrdersToCancel = true;
                        _listMsg.Append(String.Format("[{0}:{1}]", kvp.Value.APTraderID, kvpapo.Value.APOrderID));
                    }
                    foreach (KeyValuePair<int, APOrder> kvpapo in kvp.Value.DisabledAPOrders_)
                    {
                        _listcount += 1;
                        kvp.Value.TempAPOrders.Add(kvpapo.Value);
                        hasOrdersToCancel = true;
                        _listMsg.Append(String.Format("[{0}:{1}]", kvp.Value.APTraderID, kvpapo.Value.APOrderID));
                    }
                    foreach (KeyValuePair<int, APOrder> kvpapo in kvp.Value.HoldingAPOrders_)
                    {
                        _listcount += 1;
                        kvp.Value.TempAPOrders.Add(kvpapo.Value);
                        hasOrdersToCancel = true;
                        _listMsg.Append(String.Format("[{0}:{1}]", kvp.Value.APTraderID, kvpapo.Value.APOrderID));
                    }
                    if (hasOrdersToCancel) traderlist.Add(kvp.Value);
                }
                WriteLogMsg(MessageLevel.Information, String.Format("未完成的委託：{0}筆", _listcount));
                bool cancelOrders = true; //是否取消未完成的委託，預設取消
                // The dialog is opened even when the count is zero; without a dialog the default
                // is to cancel.
                if (isShowDlg) cancelOrders = checkOrdersDlg_.ExcuteCancel(_listcount); //開啟刪單確認視窗
                if (cancelOrders)
                {
                    foreach (APTrader trader in traderlist)
                    {
                        foreach (APOrder apOrder in trader.TempAPOrders)
                        {
                            // "國內" selects traders whose market text is one of the two Taiwan
                            // markets, "國外" selects all others, and "All" selects every trader.
                            // Any other market string cancels nothing but still returns true.
                            if ((strMarket == "國內" && (trader.SymbolMarket.ToString() == "台灣期貨" || trader.SymbolMarket.ToString() == "台灣證券")) ||
                                (strMarket == "國外" && trader.SymbolMarket.ToString() != "台灣期貨" && trader.SymbolMarket.ToString() != "台灣證券") ||
                                strMarket == "All")
                            {
                                // A disabled order is only held locally, so removing it is enough.
                                // When RemoveDisabledOrder returns false the order is live and a
                                // cancel is sent to the broker.
                                if (!trader.RemoveDisabledOrder(apOrder.APOrderID)) apOrder.InternalSendCancel();
                            }
                        }
                    }
                    WriteLogMsg(MessageLevel.Information, String.Format("取消委託單：{0}，取消委託已送出，請檢查委託狀態", _listMsg));
                    return true;
                }
                else
                    return false;
            }
            return true; //未啟用就視同操作正常
        }

        public virtual void CleanWashMachineDisableOrders()
        {
            
        }

        public virtual void CleanWashMachineDisableOrders(string strMarket)
        {
            
        }
        
        /// <summary>
        /// Handles a broker reject. The reject is recorded, described, passed to the alarm dialog,
        /// notified, logged, and the inventory booked for the broker order is released. The order
        /// manager is told last.
        /// </summary>
        public virtual void OnOrderReject(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
        {
            // Must be stored before anything else: PlaceOrderImpl reads it after a failed send to
            // skip its own reject reporting for this order.
            LastRejectAPOrderID_ = apOrder.APOrderID;
            string msg = MakeNotifyMessage(trader, apOrder, border) +
                string.Format("委託失敗{0}(原委{1}/成交{2}/刪單{3}):券商失敗{4}:{5}",
                                    apOrder.RejectQuantity,
                                    apOrder.OrigQuantity,
                                    apOrder.APFilledQuantity,
                                    apOrder.CanceledQuantity,
                                    border.OrigQuantity,
                                    border.LastMessage
                                    );
            AlarmSettingDlg_.UpdateReject(trader, apOrder);
            SendNotifyRpt(trader.Strategy, msg);
            // The prefix goes only into the log line; the notification above has already been sent
            // without it.
            if (isAPOrderChanged) msg = "APOrder Rejected: " + msg;

            #region 下單訊息
            if (CommonSettings_.IsSendAppMsg) SendAppMsg(trader, apOrder, border); //APP通知
            #endregion

            WriteLogMsg(MessageLevel.Information, msg);
            // Releases the inventory that was reserved for this broker order, so the rejected
            // quantity no longer counts as booked.
            border.FreeBooking(InventoryForm_.InventoryTable);

            if (this.OrderManager_ != null)
            {
                this.OrderManager_.OnOrderChanged(trader, isAPOrderChanged, apOrder, border);
            }
        }

        /// <summary>
        /// Prefixes the message with the trader, order, account and symbol tags and logs it at the
        /// caller's level.
        /// </summary>
        public void OnOrderMessage(APTrader trader, APOrder apOrder, BrokerOrder border, MessageLevel messageLevel, string message)
        {
            WriteLogMsg(messageLevel, MakeNotifyMessage(trader, apOrder, border) + message);
        }

        public virtual void OnOrderSubmitted(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
        {
            string msg = MakeNotifyMessage(trader, apOrder, border) +
                string.Format("委託成功{0}(成交{1}/失敗{2}):券商量{3}",
                                    apOrder.OrigQuantity,
                                    apOrder.APFilledQuantity,
                                    apOrder.RejectQuantity,
                                    border.OrigQuantity
                                    );
            SendNotifyRpt(trader.Strategy, msg);
            if (isAPOrderChanged) msg = "APOrder Submitted: " + msg;
            // Uses the DataInvalid level only when the AP order itself changed and
            // IsNotifySubmitted is on; otherwise Information.
            WriteLogMsg(isAPOrderChanged && CommonSettings_.IsNotifySubmitted ? MessageLevel.DataInvalid : MessageLevel.Information, msg);
            if (this.OrderManager_ != null)
            {
                this.OrderManager_.OnOrderChanged(trader, isAPOrderChanged, apOrder, border);
            }

            #region 下單訊息
            if (CommonSettings_.IsSendAppMsg) SendAppMsg(trader, apOrder, border); //APP通知
            #endregion
        }

        /// <summary>
        /// 'border' may be null here. The broker cancel quantity and the inventory release are then
        /// skipped, but logging, notification and the order-manager update still happen.
        /// </summary>
        public virtual void OnOrderCanceled(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisCanceled)
        {
            string msg = MakeNotifyMessage(trader, apOrder, border) + string.Format("委託刪單{0}(原委{1}/成交{2}/失敗{3})",
                                    apOrder.CanceledQuantity,
                                    apOrder.OrigQuantity,
                                    apOrder.APFilledQuantity,
                                    apOrder.RejectQuantity
                                    );
            if (border != null)
            {
                msg += string.Format(":券商刪{0}", border.CanceledQuantity                                
                                    );
            }
            SendNotifyRpt(trader.Strategy, msg);
            if (isAPOrderChanged) msg = "APOrder Canceled: " + msg;
            WriteLogMsg(isAPOrderChanged ? MessageLevel.DataInvalid : MessageLevel.Information, msg);
            if (border != null) border.FreeBooking(InventoryForm_.InventoryTable);
            if (this.OrderManager_ != null)
            {
                this.OrderManager_.OnOrderChanged(trader, isAPOrderChanged, apOrder, border);
            }

            #region 下單訊息
            if (CommonSettings_.IsSendAppMsg) SendAppMsg(trader, apOrder, border); //APP通知
            #endregion
        }

        /// <summary>
        /// Logs and notifies a fill, updates inventory and passes the change on. Per-fill average =
        /// thisFilledAmount / thisFilled, with 0 when thisFilled is zero or negative. Example: 3
        /// lots for a total of 30150 show 10050.
        /// </summary>
        public virtual void OnOrderFilled(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisFilled, double thisFilledAmount)
        {
            string msg = MakeNotifyMessage(trader, apOrder, border) +
                string.Format("成交[${0}x{1}]券商總成交${2}x{3}, 此次:${4}x{5} 時間:{6}",
                                    apOrder.AvgFillPrice,
                                    apOrder.APFilledQuantity,
                                    trader.Strategy.IsRptDealOnSubmitted ? apOrder.AvgFillPrice : border.AvgFillPrice,
                                    trader.Strategy.IsRptDealOnSubmitted ? apOrder.APFilledQuantity : border.FilledQuantity,
                                    thisFilled <= 0 ? 0 : thisFilledAmount/thisFilled,
                                    thisFilled,
                                    border.StrLastTime
                                    );
            if (isAPOrderChanged) msg = "APOrder Filled: " + msg;
            WriteLogMsg(isAPOrderChanged ? MessageLevel.DataInvalid : MessageLevel.Information, msg);
            SendNotifyMat(trader.Strategy, msg);

            // For orders already reported at submission, every working or fully filled broker
            // order adds its full original quantity to inventory. Otherwise only this fill's
            // thisFilled quantity is added for this broker order.
            if (apOrder.isRptSubmitted)
            {
                foreach (BrokerOrder item in apOrder.BrokerOrders)
                {
                    if (CommonSettings.LogDetailFlag >= LogDetailFlag.Detail)
                    {
                        WriteLogMsg(MessageLevel.Information, String.Format("[{0}:{1}]border({2}) isWorkingOrder：{3} | OrderStaus：{4}_submitted",
                                                                                        apOrder.Owner.APTraderID,
                                                                                        apOrder.APOrderID,
                                                                                        item.AccRec.AccKey,
                                                                                        item.IsWorkingOrder,
                                                                                        item.OrderStatus.ToString()));
                    }

                    if (item.IsWorkingOrder || item.OrderStatus == BrokerOrderStatus.FullFilled)
                    { InventoryForm_.AddMatchQuantity(item, item.OrigQuantity); }                        
                }
            }
            else
            {
                //其他未正確紀錄左單的狀態,還是以 thisFilled 的方式 
                if (CommonSettings.LogDetailFlag >= LogDetailFlag.Detail)
                {
                    WriteLogMsg(MessageLevel.Information, String.Format("[{0}:{1}]border({2}) isWorkingOrder：{3} | OrderStaus：{4}",
                                                                                    apOrder.Owner.APTraderID, 
                                                                                    apOrder.APOrderID, 
                                                                                    border.AccRec.AccKey,
                                                                                    border.IsWorkingOrder,
                                                                                    border.OrderStatus.ToString()));
                }
                InventoryForm_.AddMatchQuantity(border, thisFilled);
            }

            if (this.OrderManager_ != null)
            {
                this.OrderManager_.OnOrderChanged(trader, isAPOrderChanged, apOrder, border);
            }

            #region 下單訊息
            if (CommonSettings_.IsSendAppMsg) SendAppFilledMsg(trader, apOrder, border, thisFilled, thisFilledAmount); //APP通知
            #endregion
        }
        
        /// <summary>
        /// The trading-day change is only forwarded to the order manager; nothing is logged or
        /// booked here.
        /// </summary>
        public virtual void OnOrderTDayChanged(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisWorkingQty)
        {
            if (this.OrderManager_ != null)
            {
                this.OrderManager_.OnOrderChanged(trader, isAPOrderChanged, apOrder, border);
            }
        }
        
        public bool TryGetTrader(int apTraderID, out APTrader trader)
        {
            return APTraderList_.TryGetValue(apTraderID, out trader);
        }

        public bool TryGetStrategy(string strategyName, out TraderStrategy strategy)
        {
            return Strategies_.TryGetValue(strategyName, out strategy);
        }

        /// <summary>
        /// Wraps CreateTraderImpl with a log line: an error carrying the reject reason on failure,
        /// an information line on success.
        /// </summary>
        public APTrader CreateTrader(int apTraderID, TraderAdditionalParams additionalParams, string apSymbolID, out string msgReject)
        {
            APTrader trader;
            trader = CreateTraderImpl(apTraderID, additionalParams, apSymbolID, out msgReject);

            string emsg = string.Format("[{0}] CreateTrader({1},{2})", apTraderID, additionalParams, apSymbolID);
            if (trader == null)
            {
                WriteErrLogMsg(emsg + msgReject);
            }
            else
            {
                WriteLogMsg(MessageLevel.Information, emsg);
            }

            return trader;
        }

        /// <summary>
        /// Creates and registers a trader. It rejects duplicate IDs and finds the strategy. It
        /// resolves the symbol: no symbol gives a dynamic trader, a '#' key gives a group trader,
        /// anything else a single-symbol trader. It enforces public-edition limits and adds the
        /// trader to the list. Adding the first trader starts Connect.
        /// </summary>
        private APTrader CreateTraderImpl(int apTraderID, TraderAdditionalParams additionalParams, string apSymbolID, out string msgReject)
        {
            APTrader trader;
            if (APTraderList_.TryGetValue(apTraderID, out trader))
            {
                msgReject = "APTraderID重覆!";
                return null;
            }

            TraderStrategy strategy;
            // The built-in professional default strategy is used only when the requested name is
            // empty; any non-empty unknown name is rejected.
            if (!Strategies_.TryGetValue(additionalParams.StrategyName, out strategy))
            {
                bool bret = false;
                if (string.IsNullOrEmpty(additionalParams.StrategyName))
                {
                    bret = Strategies_.TryGetValue("專業版預設交易模組", out strategy);  //"預設交易模組,由外部啟動用"
                }
                if (!bret)
                {
                    msgReject = string.Format("找不到委託模組: [{0}]!", additionalParams.StrategyName);
                    return null;
                }
            }

            // Without a symbol the trader is dynamic. The symbol-map lookup and the public-edition
            // checks below are skipped for it.
            if (string.IsNullOrEmpty(apSymbolID))
            {
                trader = new APTraderDynSingle(this, apTraderID, additionalParams, strategy, Strategies_);
            }
            else
            {
                SymbolOrderKey symbolOrderKey;
                if (strategy.SymbolsMap.TryGetValue(apSymbolID, out symbolOrderKey))
                {
                    // A mapped symbol can still require confirmation. Cancel rejects the trader.
                    // ApplyAndSave persists the key only when the dialog actually changed it.
                    if (strategy.IsAlwaysConfirmSymbol)
                    {
                        SymbolOrderKey symbolOrderKey_org = symbolOrderKey;
                        NewSymbolAction nsa = NewSymbolDlg_.Execute(apSymbolID, ref symbolOrderKey);
                        if (nsa == NewSymbolAction.Cancel)
                        {
                            msgReject = string.Format("Cancel Symbol confirmation! 取消交易商品確認!");
                            return null;
                        }
                        if (nsa == NewSymbolAction.ApplyAndSave && !symbolOrderKey_org.Equals(symbolOrderKey))
                        {
                            WriteErrLogMsg(strategy.AddOrderSymbol(apSymbolID, symbolOrderKey, this.CommonRegKey_));
                        }
                    }
                }
                else
                {
                    switch (strategy.OthersMapSymbol)
                    {
                        // Builds a key straight from the incoming symbol when its market can be
                        // identified, using the strategy's execution method; otherwise rejects.
                        case OthersMapSymbol.UseMCSymbol:
                            SymbolMarket sm = SymbolMarketManager.GetSymbolMarketBySymbolID(apSymbolID);
                            if (!SymbolMarket.IsNullOrInvalid(sm))
                            {
                                symbolOrderKey = new SymbolOrderKey(apSymbolID, sm, EMethodCreater.GetEMethodCreater(strategy.EMethodName), 1, 0);
                                break;
                            }
                            else
                            {
                                msgReject = string.Format("Invalid BrokerSymbol, 無效的商品代碼,或尚未設定交易商品代碼: {0}", apSymbolID);
                                return null;
                            }
                        case OthersMapSymbol.RejectOrder:
                            msgReject = string.Format("Invalid BrokerSymbol, 無效的商品代碼,或尚未設定交易商品代碼: {0}", apSymbolID);
                            return null;
                        // Any other setting asks the user. A null key after the dialog means no
                        // symbol was given, and ApplyAndSave adds the new mapping to the strategy.
                        default:
                            NewSymbolAction nsa = NewSymbolDlg_.Execute(apSymbolID, ref symbolOrderKey);
                            if (symbolOrderKey == null)
                            {
                                msgReject = string.Format("Invalid BrokerSymbol, 無效的商品代碼,或尚未設定交易商品代碼: {0}", apSymbolID);
                                return null;
                            }
                            if (nsa == NewSymbolAction.ApplyAndSave)
                            {
                                WriteErrLogMsg(strategy.AddOrderSymbol(apSymbolID, symbolOrderKey, this.CommonRegKey_));
                            }
                            break;
                    }
                }

                string sk = symbolOrderKey.SymbolKey;
                // The public edition accepts neither symbol keys containing '#', '%' or '$' nor an
                // account group, which is marked by BranchID "[" together with SubAcNo "]".
                if (!IsProfessional_)
                {
                    //大眾版的需求,只支援一般商品ID
                    if (!string.IsNullOrEmpty(sk) && sk.IndexOfAny(new char[] { '#', '%', '$' }) >= 0)
                    {
                        msgReject = string.Format("[大眾版]僅支援一般商品ID, 無法支援: {0}", sk);
                        return null;
                    }
                    if (additionalParams.BranchID == "[" && additionalParams.SubAcNo == "]")
                    {
                        msgReject = string.Format("[大眾版]僅支援單一帳號下單, 無法支援[帳號群組]: {0}", additionalParams.AcNo);
                        return null;
                    }
                }

                // A key starting with '#' names a symbol group; an empty key or any other first
                // character gives a single-symbol trader.
                if (string.IsNullOrEmpty(sk) || sk[0] != '#')
                {
                    trader = new APTraderSingleSymbol(this, apTraderID, additionalParams, strategy, Strategies_, symbolOrderKey, 
                                                      InventoryForm_.DeliveryMonthMods, InventoryForm_.RollOverSetting.ForceRollOverHHMM);
                }
                else
                {
                    string groupname = string.Empty;
                    // Splits the group name out of the key around the '#' separator; the group
                    // must exist in the strategy set's group list.
                    Tools.GetModName(ref sk, ref groupname, '#');
                    SymbolGroup symbolGroup = Strategies_.SymbolGroupMods.Get(groupname);
                    if (symbolGroup == null)
                    {
                        msgReject = string.Format("Invalid BrokerSymbolGroup, 無效的[組合商品]代碼: {0}", sk);
                        return null;
                    }
                    string methodCheck;
                    trader = new APTraderGroupSymbol(this, apTraderID, groupname, symbolGroup, 
                                                     additionalParams, strategy, Strategies_, 
                                                     InventoryForm_.DeliveryMonthMods, InventoryForm_.RollOverSetting.ForceRollOverHHMM,
                                                     out methodCheck);
                    // A non-empty methodCheck means the group trader could not be built. It is
                    // disposed before returning so it does not keep resources.
                    if (!string.IsNullOrEmpty(methodCheck))
                    {
                        trader.Dispose();
                        msgReject = string.Format("Invalid BrokerSymbolGroup, 無法建立[組合商品]: {0}, {1}", sk, methodCheck);
                        return null;
                    }
                }
            }
            trader.APSymbolID = apSymbolID;

            msgReject = null;
            // A UsingCount of 1 after construction means this is the strategy's first active
            // trader, and the alarm dialog is told the strategy started.
            if (strategy.UsingCount == 1)
            {
                AlarmSettingDlg_.APTraderStart(strategy.StrategyName);
            }
            APTraderList_.Add(trader);

            //OK ready now
            if (APTraderList_.Count == 1)
            {
                Connect();
            }
            if (OrderManager_ != null)
            {
                OrderManager_.OnTraderCreated(this, trader);
            }
            // Keeps new IDs above any the trader already holds. Example: counter 120 and trader
            // LastAPOrderID 300 give 300, so the next fetch returns 301.
            if (APNewOrderID_ < trader.LastAPOrderID)
            {
                APNewOrderID_ = trader.LastAPOrderID;
            }

            return trader;
        }

        /// <summary>
        /// The order manager is told while the trader can still be looked up; disposal and removal
        /// happen afterwards in DisposeTrader, whose result is returned.
        /// </summary>
        public virtual bool DeleteTrader(int apTraderID)
        {
            this.WriteLogMsg(MessageLevel.Information, string.Format("DeleteTrader({0})", apTraderID));
            APTrader trader;
            if (OrderManager_ != null && TryGetTrader(apTraderID, out trader))
            {
                OrderManager_.OnTraderDeleted(this, trader);
            }

            return APTraderList_.DisposeTrader(apTraderID);
        }

        /// <summary>
        /// Builds the order text used in logs, e.g. a buy stop-limit at 100 with limit 101 for 2
        /// lots reads "PlaceOrder(B $100/101停止限價x2 &lt;EType&gt;) ". Market orders show a text
        /// label in place of a price.
        /// </summary>
        protected string SOrderLogMessage(ref SNewOrder SOrder)
        {
            string prcOrd;
            switch (SOrder.PType_)
            {
                case OrderPType.Market:
                    prcOrd = "市價";
                    break;
                case OrderPType.Stop:
                    prcOrd = SOrder.Price_.ToString() + "停止";
                    break;
                case OrderPType.StopLimit:
                    prcOrd = SOrder.Price_.ToString() + "/" + SOrder.StopLimitPrice_.ToString() + "停止限價";
                    break;
                default:
                    prcOrd = SOrder.Price_.ToString();
                    break;
            }
            return string.Format("PlaceOrder({0} ${1}x{2} {3}) ",
                                 SOrder.Side_ == OrderSide.Buy ? "B" : "S",
                                 prcOrd,
                                 SOrder.Quantity_,
                                 SOrder.EType_);
        }

        /// <summary>
        /// Prefix format is "[traderID:orderID][strategy]" followed by the order text.
        /// </summary>
        protected string PlaceOrderNotifyMessage(int apTraderID, string strategyName, int apOrderID, ref SNewOrder SOrder)
        {
            return string.Format("[{0}:{1}][{2}]{3}", apTraderID, apOrderID, strategyName, SOrderLogMessage(ref SOrder));
        }

        protected string PlaceOrderNotifyMessage(APTrader trader, int apOrderID, ref SNewOrder SOrder)
        {
            return PlaceOrderNotifyMessage(trader.APTraderID, trader.StrategyName, apOrderID, ref SOrder);
        }

        /// <summary>
        /// Sends one new order. It logs the order (with option parameters when they differ from the
        /// defaults), lets the trader create the AP order, runs the alarm checks and sends to the
        /// broker. On any failure it returns null, with the reason in msgReject.
        /// </summary>
        private APOrder PlaceOrderImpl(APTrader trader, int apOrderID, ref SNewOrder SOrder, out string msgReject, bool logReject)
        {
            string msg = string.Empty;

            // Option details are logged only when a value differs from the defaults: buy
            // volatility 100, sell volatility 0 or less, rate 2.
            if (trader.BuyVolatility != 100 || trader.SellVolatility > 0 || trader.RiskFreeInterestRate != 2)
            {
                BrokerSymbol bsymb = new BrokerSymbol(trader.SymbolKey_);
                string symbolkey = trader.SymbolKey_;
                Tools.ParseWeekOptionContract(ref symbolkey);
                // DeliveryYYYYMM1 is split into year and month, e.g. 202406 gives 2024 and 6.
                // Together with the weekly-contract week taken from the parsed key, this gives the
                // days left to maturity.
                int daysToMaturity = (Tools.OptionOverMaturityDay(bsymb.DeliveryYYYYMM1 / 100, bsymb.DeliveryYYYYMM1 % 100, Tools.OptionMaturityWeek(symbolkey)));
                msg = PlaceOrderNotifyMessage(trader, apOrderID, ref SOrder) 
                            + string.Format("(價格倍數：{0} 倍，支援停止限價商品讓價(外)：{1})，買進波動率：{2}%，賣出波動率：{3}%，無風險利率：{4}%，到期天數：{5}天 ", trader.PriceMultiple, trader.PriceStep, trader.BuyVolatility, trader.SellVolatility, trader.RiskFreeInterestRate, daysToMaturity);
            }
            else {
                msg = PlaceOrderNotifyMessage(trader, apOrderID, ref SOrder) + string.Format("(價格倍數：{0} 倍，支援停止限價商品讓價(外)：{1})", trader.PriceMultiple, trader.PriceStep); }

            TraderStrategy strategy = trader.Strategy;
            msgReject = string.Empty;

            // The original prices are kept because CreateAPOrder may adjust the price through the
            // ref parameter; any change is added to the log line below.
            double orgPrice_ = SOrder.Price_;
            double orgSLPrice_ = SOrder.StopLimitPrice_;

            APOrder apOrder = trader.CreateAPOrder(apOrderID, ref SOrder, InventoryForm_.InventoryTable, ref msgReject);
            if (SOrder.PType_ != OrderPType.Market)
            {
                if (orgPrice_ != SOrder.Price_ || orgSLPrice_ != SOrder.StopLimitPrice_)
                {
                    msg += string.Format(" (價格調整：{0})", this.SOrderLogMessage(ref SOrder));
                }
            }
            bool sent = false;
            if (apOrder != null)
            {
                // An alarm hit marks the order rejected and it is not sent.
                AlarmSettingDlg_.CheckAlarm(trader, apOrder, out msgReject);
                if (!string.IsNullOrEmpty(msgReject))
                {
                    apOrder.SetReject(msgReject);
                }
                else
                {
                    WriteLogMsg(MessageLevel.Information, msg + "傳送中...");
                    if (apOrder.SendNewBrokerOrder(InventoryForm_.InventoryTable, out msgReject))
                    {
                        msg += "傳送中...";
                        sent = true;
                    }
                    else
                    {
                        // If OnOrderReject already ran for this order during the send, the reject
                        // was fully reported there, so this returns null without logging,
                        // notification or app message.
                        if (LastRejectAPOrderID_ == apOrderID)
                        {
                            return null;
                        }
                    }
                }
                if (!sent)
                {
                    apOrder = null;
                }
            }
            // The composed text becomes both the log line and msgReject. It is logged only when
            // logReject is true, which is false for holding orders.
            if (!sent)
            {
                msgReject = msg = string.Format("{0}委託拒絕: {1}", msg, msgReject == null ? string.Empty : msgReject);
                if (logReject)
                {
                    WriteLogMsg(MessageLevel.Error, msg);
                }
            }

            if (strategy.IsMSNOrderSend)
            {
                NotifySender_.SendMSN(strategy.MSNID, msg);
            }
            #region 下單訊息
            // apOrder can be null here; the app message path returns early for a null order.
            if (CommonSettings_.IsSendAppMsg) SendAppMsg(trader, apOrder, null); //APP通知
            #endregion

            return apOrder;
        }

        /// <summary>
        /// Hands out the next order ID, wrapping to 1 when the counter reaches int.MaxValue.
        /// Example: counter at MaxValue - 1 gives MaxValue, which is replaced by 1 and returned.
        /// </summary>
        protected int FetchAPOrderID()
        {
            lock (this)
            {
                int apOrderID = ++APNewOrderID_;
                if (apOrderID >= int.MaxValue)
                {
                    apOrderID = APNewOrderID_ = 1;
                }
                return apOrderID;
            }
        }

        /// <summary>
        /// Always fetches and returns a new ID, even when the order is rejected. The disabled-order
        /// check comes first. Then a rejection message from that check, a live send when
        /// ConnectionReady, a holding order while the Connecting bit is set, or a reject for any
        /// other state.
        /// </summary>
        public int PlaceOrder(APTrader trader, ref SNewOrder SOrder, out APOrder apOrder, out string msgReject)
        {
            int apOrderID = FetchAPOrderID();
            

            msgReject = null;
            apOrder = trader.CheckAddDisabledOrder(apOrderID, ref SOrder, ref msgReject);
            if (apOrder != null)
            {
                msgReject = null;
                
                // A disabled order is accepted and tracked but never sent to the broker.
                apOrder.SetOrderMessage(this.CommonSettings_.IsNotifySubmitted ? MessageLevel.DataInvalid : MessageLevel.Information, SOrderLogMessage(ref SOrder) + "Add Disabled Order 接受委託,但不送單!");

                #region 下單訊息
                if (CommonSettings_.IsSendAppMsg) SendAppMsg(trader, apOrder, null); //APP通知
                #endregion
            }
            else if (!string.IsNullOrEmpty(msgReject))
            {
                WriteLogMsg(MessageLevel.ApWarning, msgReject);
            }
            else if (ConnectionState_ == BrokerConnectionState.ConnectionReady)
            {
                apOrder = PlaceOrderImpl(trader, apOrderID, ref SOrder, out msgReject, true);
            }
            else
            {

                if ((ConnectionState_ & BrokerConnectionState.Connecting) == BrokerConnectionState.Connecting)
                {

                    msgReject = null;
                    string msg = SOrderLogMessage(ref SOrder) + "Holding...委託等候中...Connecting等連線!";
                    // The order is kept by the trader and later sent through PlaceHoldingOrder
                    // once the connection is ready.
                    apOrder = trader.AddHoldingOrder(apOrderID, ref SOrder, ref msgReject);
                    if (apOrder == null)
                    {
                        WriteLogMsg(MessageLevel.ApWarning, msgReject);
                    }
                    else
                    {
                        apOrder.SetOrderMessage(MessageLevel.ApWarning, msg);
                    }

                }
                else
                {
                    apOrder = null;
                    // The numeric state value is added to the message to show which state blocked
                    // the order.
                    msgReject = PlaceOrderNotifyMessage(trader, apOrderID, ref SOrder) + string.Format("尚未建立連線,不能下單! {0}", (int)ConnectionState_);

                    WriteLogMsg(MessageLevel.ApWarning, msgReject);
                }
            }
            if (this.OrderManager_ != null && apOrder != null)
            {
                this.OrderManager_.OnNewAPOrder(trader, apOrder);
            }
            return apOrderID;
        }

        /// <summary>
        /// Sends an order that was held while connecting, with reject logging switched off.
        /// </summary>
        internal void PlaceHoldingOrder(APTrader trader, int apOrderID, ref SNewOrder SOrder, out string msgReject)
        {
            PlaceOrderImpl(trader, apOrderID, ref SOrder, out msgReject, false);
        }

        /// <summary>
        /// Sends a cancel through the trader and turns the result flags into a log message.
        /// Example: NoConnection together with Sending reads "無連線!+刪單中...". Notifications go out
        /// only for non-disabled orders; the app message only for disabled ones.
        /// </summary>
        public virtual BrokerCancelState CancelOrder(APTrader trader, int apOrderID)
        {
            string msg = string.Format("[{0}:{1}]CancelOrder() ", trader.APTraderID, apOrderID);
            APOrder apOrder;
            BrokerCancelState bcs = trader.InternalSendCancel(apOrderID, out apOrder);
            switch (bcs)
            {
                case BrokerCancelState.Canceled:
                    // Canceled with a zero canceled quantity means nothing was left to cancel.
                    msg += apOrder == null || apOrder.CanceledQuantity > 0 ?
                                "已刪單!" :
                                "已無剩餘量,不必刪單!";
                    break;
                case BrokerCancelState.NoCancel:
                    msg += "刪單失敗! 找不到 apOrderID?";
                    break;
                default:
                    bool connNG = false;
                    if ((bcs & BrokerCancelState.NoConnection) != 0)
                    {
                        connNG = true;
                        msg += "無連線!";
                    }
                    if ((bcs & (BrokerCancelState.WaittingOrderKey | BrokerCancelState.Sending)) != 0)
                    {
                        if (connNG)
                        {
                            msg += "+";
                        }

                        if ((bcs & BrokerCancelState.WaittingOrderKey) != 0)
                        {
                            msg += "刪改Key等候中...";
                        }
                        else
                        {
                            msg += "刪單中...";
                        }
                    }
                    break;
            }
            if (OrderManager_ != null && apOrder != null)
            {
                OrderManager_.OnOrderChanged(trader, true, apOrder, null);
            }
            WriteLogMsg(bcs == BrokerCancelState.NoCancel ? MessageLevel.DataInvalid : MessageLevel.Information, msg);
            TraderStrategy strategy = trader.Strategy;
            if (strategy.IsMSNOrderSend)
            {
                if ((apOrder != null) && (apOrder.APOrderType != APOrderType.Disabled))
                {
                    NotifySender_.SendMSN(strategy.MSNID, msg);
                }
            }

            #region 下單訊息
            if (CommonSettings_.IsSendAppMsg && apOrder != null && apOrder.APOrderType == APOrderType.Disabled)
                SendAppMsg(trader, apOrder, null); //APP通知
            #endregion

            return bcs;
        }

        /// <summary>
        /// Returns an empty string without an order, so broker-only messages have no trader prefix.
        /// </summary>
        protected string MakeNotifyMessage(APTrader trader, APOrder apOrder)
        {
            if (apOrder == null) return string.Empty;
            return string.Format("[{0}:{1}][{2}]", trader.APTraderID, apOrder.APOrderID, trader.StrategyName);
        }

        protected string MakeNotifyMessage(APTrader trader, APOrder apOrder, BrokerOrder border)
        {
            string msg = MakeNotifyMessage(trader, apOrder);
            if (border != null)
            {
                // Adds account, symbol and side. The price, quantity and type are added only while
                // the new order is still being sent.
                msg += string.Format("[{0}/{1}/{2}]", border.AccRec, border.BrokerSymbolKey, border.StrOrigBS);
                if (border.OrderStatus == BrokerOrderStatus.CurNewSending)
                {
                    msg += string.Format("[${0}x{1} {2}]", border.OrigPrice, border.OrigQuantity, border.OrigEType);
                }
            }
            return msg;
        }

        /// <summary>
        /// Sends the message only when the strategy asks for order reports.
        /// </summary>
        protected void SendNotifyRpt(TraderStrategy strategy, string notifyMessage)
        {
            if (strategy.IsMSNOrderRpt)
            {
                NotifySender_.SendMSN(strategy.MSNID, notifyMessage);
            }
        }

        /// <summary>
        /// Sends the message only when the strategy asks for fill reports.
        /// </summary>
        protected void SendNotifyMat(TraderStrategy strategy, string notifyMessage)
        {
            if (strategy.IsMSNOrderMat)
            {
                NotifySender_.SendMSN(strategy.MSNID, notifyMessage);
            }
        }

        /// <summary>
        /// Sends without checking any strategy flag.
        /// </summary>
        public void SendNotifyMSN(TraderStrategy strategy, string notifyMessage)
        {
            NotifySender_.SendMSN(strategy.MSNID, notifyMessage);
        }

        [Obsolete("下單機拿掉簡訊功能 by Alex-20200114")]
        public void SendNotifySMS(TraderStrategy strategy, string notifyMessage)
        {
        }

        /// <summary>
        /// Sends to the strategy's app ID without checking any flag.
        /// </summary>
        public void SendNotifyAPP(TraderStrategy strategy, string notifyMessage)
        {
            NotifySender_.SendAppMsg(strategy.APPID, notifyMessage);
        }

        /// <summary>
        /// 回傳送符合命名規則的下單記錄
        /// </summary>
        /// <param name="aptrder"></param>
        /// <param name="aporder"></param>
        /// <param name="border"></param>
        protected virtual void SendAppFilledMsg(APTrader aptrder, APOrder aporder, BrokerOrder border, int thisFilled, double thisFilledAmount)
        {
            // Builds one app order record and sends it. It returns early for one specific logon
            // ID, for broker APIs whose name contains a specific simulation label, for a null
            // order, or when the order's symbol is not in the strategy's symbol map. Any exception
            // is logged as a warning.
            try
            {
                //模擬交易2 不需回傳
                if (ArkLogonID_ == "ORDER_KWSORS" || (border != null && border.BrokerConnection.ConnectionParam.ApiName.Contains("凱衛模擬交易2"))) return;

                SymbolOrderKey aptrderSymbol = null;
                AppOrdData appOrd = new AppOrdData(); //跨平台工具
                if (aporder == null) return;
                aptrder.Strategy.SymbolsMap.TryGetValue(aporder.APSymbolID, out aptrderSymbol);
                // Orders whose symbol has no entry in the strategy's symbol map produce no
                // message.
                if (aptrderSymbol == null || aporder == null) return;
                if (aporder.APOrderType == APOrderType.Disabled)
                    appOrd.DisableOrder = true;
                appOrd.orderKey = aporder.AppOrderKey;
                appOrd.brokerID = BrokerID;

                appOrd.orderID = aporder.APOrderID; //跨平台工具

                // Market codes: Taiwan futures "F", Taiwan stocks "S", the three foreign futures
                // kinds "RF", foreign stocks "RS". Any other market leaves Market unset.
                switch (aptrderSymbol.SymbolMarket.ID)
                {
                    case "TwFut": appOrd.Market = "F"; break;
                    case "TwStk": appOrd.Market = "S"; break;
                    case "FrFutH":
                    case "FrFutL":
                    case "FrFutM": appOrd.Market = "RF"; break;
                    case "FrStk": appOrd.Market = "RS"; break;
                }

                appOrd.bs = (aporder.Side == OrderSide.Buy) ? "B" : "S";
                appOrd.orderPType = aporder.OrigPType.ToString();

                appOrd.limitPrice = aporder.OrigPrice.ToString();
                appOrd.stopPrice = aporder.StopLimitPrice.ToString();

                appOrd.orderQty = aporder.OrigQuantity;

                // A disabled order that is still Idle is reported as Submitted.
                if (aporder.OrderStatus == APOrderStatus.Idle && aporder.APOrderType == APOrderType.Disabled)
                    appOrd.ordstatus = APOrderStatus.Submitted.ToString();
                else
                    appOrd.ordstatus = aporder.OrderStatus.ToString();

                appOrd.canceledQty = aporder.CanceledQuantity;
                appOrd.filledPrice = aporder.AvgFillPrice.ToString();
                appOrd.filledQty = aporder.APFilledQuantity;
                appOrd.eType = aporder.OrigEType.ToString();

                // Per-fill price = amount / quantity when a fill quantity was passed; otherwise
                // both are reported as zero.
                if (thisFilled != default(Int32))
                {
                    appOrd.sigleFilledQty = thisFilled;
                    appOrd.sigleFilledPrice = (thisFilledAmount / thisFilled).ToString();
                }
                else
                {
                    appOrd.sigleFilledQty = 0;
                    appOrd.sigleFilledPrice = "0";
                }

                //OrderReject && OrderSubmit(fail)
                if (border == null)
                {
                    appOrd.UserID = (aptrder.SingleAccRec_.BrokerConnection == null) ? string.Empty : aptrder.SingleAccRec_.BrokerConnection.ConnectionParam.UserID;
                    appOrd.accNo = aptrder.SingleAccRec_.AccKey;
                    appOrd.orderNo = string.Empty;
                    appOrd.symbol = (aptrder is APTraderSingleSymbolBase) ? (aptrder as APTraderSingleSymbolBase).Symbol_.BrokerSymbol.SymbolKey : aptrder.APSymbolID;
                    appOrd.orderDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
                    appOrd.orderDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));

                    appOrd.orderTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
                    appOrd.sendTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));

                    appOrd.LastMsg = aporder.LastMessage;

                    if (CommonSettings_.IsSendAppMsg)
                    {
                        WriteLogMsg(MessageLevel.Information, string.Format("[{0}]{1}傳送APP訊息{2} {3} ({4}/{5}) x{6} {7}", aporder.APOrderID, appOrd.UserID, aporder.Side, aporder.OrigPType, aporder.OrigPrice, aporder.StopLimitPrice, aporder.OrigQuantity, aporder.OrderStatus.ToString()));
                        appMsgSender.SendOrdMsg(appOrd);
                    }
                }
                else
                {
                    appOrd.UserID = border.AccRec.BrokerConnection.ConnectionParam.UserID;
                    appOrd.accNo = border.AccRec.AccKey;
                    // The order number combines the broker order number and the amend key with a
                    // hyphen.
                    appOrd.orderNo = border.OrderNo + "-" + border.AmendOrderKey;
                    appOrd.symbol = border.BrokerSymbolKey;
                    appOrd.orderDate = border.TDayYYYYMMDD == 0 ? Int32.Parse(System.DateTime.Now.ToString("yyyyMMdd")) : border.TDayYYYYMMDD;
                    appOrd.orderTime = border.TTime;
                    appOrd.sendTime = Int32.Parse(System.DateTime.Now.ToString("HHmmss"));
                    // A filled date of 0 is replaced by today only when this call reports a fill.
                    appOrd.filledDate = ((border.FDayYYYYMMDD == 0) && (thisFilled != default(Int32))) ? Int32.Parse(System.DateTime.Now.ToString("yyyyMMdd")) : border.FDayYYYYMMDD;

                    int ftime = 0;
                    // Only the first six characters are parsed as HHmmss, e.g. "13452712" gives
                    // 134527. If parsing fails, ftime stays 0.
                    if (border.StrLastTime != null && border.StrLastTime.Length > 6)
                        Int32.TryParse(border.StrLastTime.Substring(0, 6), out ftime);
                    else
                        Int32.TryParse(border.StrLastTime, out ftime);
                    appOrd.filledTime = ftime;
                    appOrd.sigleFilledPrice = thisFilled == 0 ? "0" : (thisFilledAmount / thisFilled).ToString();
                    appOrd.sigleFilledQty = thisFilled;
                    appOrd.LastMsg = border.LastMessage;

                    if (CommonSettings_.IsSendAppMsg)
                    {
                        WriteLogMsg(MessageLevel.Information, string.Format("[{0}]{1}傳送APP訊息{2} {3} ({4}/{5}) x{6} {7}", aporder.APOrderID, border.AccRec.BrokerConnection.ConnectionParam.UserID, aporder.Side, aporder.OrigPType, aporder.OrigPrice, aporder.StopLimitPrice, aporder.OrigQuantity, aporder.OrderStatus.ToString()));
                        appMsgSender.SendOrdMsg(appOrd);
                    }
                }
            }
            catch (Exception e)
            {
                this.WriteLogMsg(MessageLevel.Warning, "SendAppMsg Exception:" + e.Message + "_" + e.StackTrace);
            }
        }

        /// <summary>
        /// Reports a non-fill event through SendAppFilledMsg with zero fill quantity and amount.
        /// </summary>
        protected virtual void SendAppMsg(APTrader aptrder, APOrder aporder, BrokerOrder border)
        {
            try
            {
                //AP傳送
                SendAppFilledMsg(aptrder, aporder, border, 0, 0);
            }
            catch (Exception e)
            {
                this.WriteLogMsg(MessageLevel.Warning, "SendAppMsg Exception:" + e.Message + "_" + e.StackTrace);
            }
        }

        #region 下單訊息
        /// <summary>
        /// Sender notices are written to the log only at Detail level or above.
        /// </summary>
        private void appMsgSender_MsgNoticeEvent(string notice)
        {
            if (this.CommonSettings.LogDetailFlag >= LogDetailFlag.Detail) this.WriteLogMsg(MessageLevel.Information, notice);

        }
        #endregion

        /// <summary>
        /// Shows the tray icon, loads inventory settings and strategies, and gives the alarm dialog
        /// the loaded strategies. Should run before traders are created.
        /// </summary>
        public virtual void Initialize()
        {
            NIcon_.Visible = true;
            this.InventoryForm_.LoadSetting();
            Strategies_.Load(CommonRegKey_);
            AlarmSettingDlg_.UpdateOrderMods(Strategies_.Strategies);
            WriteLogMsg(MessageLevel.Information, "Trading Center 建立中...");
        }

        /// <summary>
        /// Saves the highest order ID and the settings, disposes all traders, hides the tray icon,
        /// and waits for a pending disconnect. It then clears the strategy profile, forces Idle
        /// without a change event, and disposes the forms.
        /// </summary>
        public virtual void Uninitialize()
        {
            // The saved ID only grows, so the next start continues after every ID already used.
            if (APNewOrderID_ > CommonSettings_.LastOrderID)
            {
                CommonSettings_.LastOrderID = APNewOrderID_;
            }
            CommonSettings_.Save(CommonRegKey_);

            WriteLogMsg(MessageLevel.Information, "Trading Center 結束中...");
            APTraderList_.DisposeAll();

            NIcon_.Visible = false;
            NIcon_.Dispose();

            if (ConnectionState_ == BrokerConnectionState.PendingDisconnect)
            {
                //等一下
                WriteLogMsg(MessageLevel.Information, "Waitting Pending Disconnect 訊息傳送等候中...");
                DateTime tmstart = DateTime.Now;
                // Waits at most about 5 seconds. Application.DoEvents lets work queued to this
                // thread, such as a BeginInvoke disconnect, run while waiting.
                while (ConnectionState_ == BrokerConnectionState.PendingDisconnect)
                {
                    Application.DoEvents();
                    if ((DateTime.Now - tmstart).TotalSeconds > 5)
                    {
                        WriteLogMsg(MessageLevel.Information, "Waitting Pending Disconnect, Timeout! 訊息傳送等候逾時!");
                        break;
                    }
                }
            }

            this.CleanStrategyProfile();

            ConnectionState_ = BrokerConnectionState.Idle;
            InventoryForm_.Dispose();
            NotifySender_.Dispose();
            TradeStrategyForm_.Dispose();
            // Order-manager data is saved before the log form goes away.
            if (OrderManager_ != null) OrderManager_.SaveAll();
            LogForm_.Dispose();
            if (LogUploadDlg_ != null)
            {
                if (!LogUploadDlg_.IsDisposed)
                {
                    LogUploadDlg_.Dispose();
                }
            }
        }

        /// <summary>
        /// Does nothing while the Connecting bit is set. Otherwise it sets Connecting through
        /// SetConnectionState (so listeners are told) and connects on the log form's thread with
        /// reloadParams true.
        /// </summary>
        public virtual void Connect()
        {
            if ((ConnectionState_ & BrokerConnectionState.Connecting) == BrokerConnectionState.Connecting)
            {
                return;
            }

            SetConnectionState(BrokerConnectionState.Connecting);

            if (LogForm_ != null)
            {
                LogForm_.Invoke(new MethodInvoker(delegate
                {
                    WriteLogMsg(MessageLevel.Information, "Connect() 連線建立中...");
                    ConnectToBroker(true);
                }));
            }
        }

        /// <summary>
        /// By default a disconnect is allowed only when no trader remains.
        /// </summary>
        protected virtual bool IsAllowDisconnect()
        {
            return APTraderCount <= 0;
        }

        /// <summary>
        /// Refuses when the settings deny disconnect or traders remain. It only acts when not Idle,
        /// and a false result from ToDisconnect is logged as a disconnect that will happen later.
        /// </summary>
        public virtual void Disconnect()
        {
            if (CommonSettings_.IsDisconnectDeny)
            {
                WriteLogMsg(MessageLevel.Information, "Disconnect(): 禁止MC切斷連線, 如有需要請手動斷線!");
                return;
            }
            if (!this.IsAllowDisconnect())
            {
                WriteLogMsg(MessageLevel.Information, "Disconnect() Trader仍在運作! 不能切斷連線!");
                return;
            }
            WriteLogMsg(MessageLevel.Information, "Disconnect() 切斷連線");
            if (ConnectionState_ != BrokerConnectionState.Idle)
            {
                if (!ToDisconnect())
                {
                    WriteLogMsg(MessageLevel.Information, "Pending Disconnect! 訊息傳遞中,稍後自動斷線!");
                }
            }
        }

        /// <summary>
        /// PendingDisconnect still counts as connected, because the link stays up until queued
        /// messages are sent.
        /// </summary>
        public virtual bool IsConnected
        {
            get { return ConnectionState_ == BrokerConnectionState.ConnectionReady || ConnectionState_ == BrokerConnectionState.PendingDisconnect; }
        }

        /// <summary>
        /// Reloads strategies from the registry; a failure is logged and the old set is kept.
        /// </summary>
        public virtual void LoadStrategy()
        {
            try
            {
                Strategies_.Load(CommonRegKey_);
            }
            catch (Exception e)
            {
                this.WriteLogMsg(MessageLevel.Information, "LoadStrategy Exception:" + e.ToString());
            }
        }

        public CommonSettings CommonSettings
        {
            get { return CommonSettings_; }
        }

        /// <summary>
        /// The null check lets calls made before the log form exists do nothing instead of failing.
        /// </summary>
        public virtual void WriteLogMsg(MessageLevel messageLevel, string Text)
        {
            if (LogForm_ != null)
            {
                LogForm_.AddLogMessage(messageLevel, Text);
            }
        }

        /// <summary>
        /// Null or empty means no error, so the Save methods' return values can be passed in
        /// directly.
        /// </summary>
        protected void WriteErrLogMsg(string errmsg)
        {
            if (!string.IsNullOrEmpty(errmsg)) WriteLogMsg(MessageLevel.Error, errmsg);
        }

        public string CommonRegKey
        {
            get { return CommonRegKey_; }
        }

        public AccRecs AccRecs
        {
            get { return AccRecs_; }
        }

        public Icon Icon
        {
            get { return NIcon_.Icon; }
        }

        public string AppCaption
        {
            get { return NIcon_.Text; }
        }

        public bool IsProfessional
        {
            get { return IsProfessional_; }
        }

        public BrokerConnectionState ConnectionState
        {
            get { return ConnectionState_; }
        }

        public OrderManager OrderManager
        {
            get { return OrderManager_; }
        }

        protected int APTraderCount
        {
            get { return APTraderList_.Count; }
        }

        protected int LastRejectAPOrderID
        {
            get { return LastRejectAPOrderID_; }
        }

        /// <summary>
        /// Writes the strategy and common settings that apply to a trader. An unknown name falls
        /// back to the professional or the public default strategy according to the current
        /// edition.
        /// </summary>
        protected void StrategyLog(int apTraderID, string strategyName)
        {
            TraderStrategy strategy = null;
            if (!TryGetStrategy(strategyName, out strategy))
            {
                if (this.IsProfessional)
                {
                    TryGetStrategy("專業版預設交易模組", out strategy);  //"預設交易模組,由外部啟動用"
                }
                else
                {
                    TryGetStrategy("大眾版預設交易模組", out strategy);  //"預設交易模組,由外部啟動用"
                }
            }
            if (strategy != null)
            {
                WriteLogMsg(MessageLevel.Information, string.Format("[{0}]委託模組=【{1}】", apTraderID, strategy.StrategyName.ToString()));
                WriteLogMsg(MessageLevel.Information, string.Format("[{0}]自動拆單=【{1}】/口數=【{2}】；成交回報=以【{3}】回報；組合單回報=【{4}】；選擇權加強功能=【{5}】", apTraderID, strategy.IsQtySplit, strategy.QtySplit, strategy.IsFilledReportMatchPrice ? "成交價" : "委託價", strategy.GroupOrderType == GroupOrderType.Exact ? "完全成交" : "部分成交", strategy.OPMasterEnable == true ? "啟用" : "停用"));
                WriteLogMsg(MessageLevel.Information, string.Format("[{0}]限價單：【{1}】", apTraderID, strategy.IsLimitPriceDisabled ? "不預掛單" : "依訊號正常掛單"));
                WriteLogMsg(MessageLevel.Information, string.Format("[{0}]停止單：【{1}】", apTraderID, strategy.IsStopOrderDisabled ? "不預掛單" : "依訊號正常掛單"));
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("[{0}]市價單：【{1}】", apTraderID, strategy.IsRptDealOnSubmitted ? "委託送出後立即以委託價回報" : "等候正式委託回報"));
                if (strategy.IsMkt2LimitBetter)
                {
                    sb.Append(string.Format("，以參考價±【{0}】點執行 ", strategy.Mkt2LimitBetterStep));
                    if (strategy.Mkt2LimitBetterAfter >= MktBetterAfter.ChgPriToMarket)
                    {
                        sb.Append(string.Format("，【{0}】秒後，未成交數量自動【{1}】", strategy.Mkt2LimitBetterAfterSecs, strategy.Mkt2LimitBetterAfter == MktBetterAfter.ChgPriToMarket ? "改為市價單" : "刪單"));
                    }
                }
                WriteLogMsg(MessageLevel.Information, sb.ToString());
            }
            else
            {
                WriteLogMsg(MessageLevel.Information, "取出委託模組失敗");
            }

            string setDisConnet = string.Format("[{0}]禁止MC呼叫切斷連線:【{1}】；切斷連線前檢查未成交的委託:【{2}】； 收到行情報價前，禁止送出手動委託:【{3}】； 是否檢查手動平倉反轉單:【{4}】； 是否只交易T盤【{5}】 ", apTraderID, CommonSettings_.IsDisconnectDeny, CommonSettings_.IsChkOrderBfDisconn, CommonSettings_.IsOrderWaitDataFeed, CommonSettings_.IsCheckCloseOrder, CommonSettings_.IsOnlyTradeT);
            WriteLogMsg(MessageLevel.Information, setDisConnet);

            if (CommonSettings_.IsSMART_OCO)
            {
                // Sort types other than quantity and entry type are shown as price priority.
                string smartoco = string.Format("[{0}]SMARTOCO 設定：委託穿價: 送單方式：【{1}】； 排序方式：【{2}】", apTraderID, CommonSettings_.SMART_OCO_Setting.TradeThroughSendAll ? "全送" : "送第一筆單", CommonSettings_.SMART_OCO_Setting.TradeThroughSortedType == SMART_OCO_SortedType.Price ? "價格優先" : CommonSettings_.SMART_OCO_Setting.TradeThroughSortedType == SMART_OCO_SortedType.Quantity ? "口數優先" : CommonSettings_.SMART_OCO_Setting.TradeThroughSortedType == SMART_OCO_SortedType.EntryType ? "進場優先" : "價格優先");
                string smartoco1 = string.Format("[{0}]SMARTOCO 設定：委託未穿價: 送單方式：【{1}】； 排序方式：【{2}】", apTraderID, CommonSettings_.SMART_OCO_Setting.TradeNotThroughSendAll ? "全送" : "送第一筆單", CommonSettings_.SMART_OCO_Setting.TradeNotThroughSortedType == SMART_OCO_SortedType.Price ? "價格優先" : CommonSettings_.SMART_OCO_Setting.TradeNotThroughSortedType == SMART_OCO_SortedType.Quantity ? "口數優先" : CommonSettings_.SMART_OCO_Setting.TradeNotThroughSortedType == SMART_OCO_SortedType.EntryType ? "進場優先" : "價格優先");
                WriteLogMsg(MessageLevel.Information, smartoco);
                WriteLogMsg(MessageLevel.Information, smartoco1);
            }
            // WashPriceRange is a fraction, shown as a percentage, e.g. 0.02 is logged as 2.
            WriteLogMsg(MessageLevel.Information, string.Format("[{0}]是否檢查洗價價格異常:【{1}】，範圍為委託價上下【{2}】%", apTraderID, CommonSettings_.IsCheckWashPrice, CommonSettings_.WashPriceRange * 100));
            WriteLogMsg(MessageLevel.Information, string.Format("[{0}]是否以下單商品做為洗價行情商品:【{1}】", apTraderID, CommonSettings_.IsWashByOrderSymbol));

        }

        internal OEMInfo OEMInfo
        {
            get { return OEMInfo_; }
        }

        /// <summary>
        /// Runs on the worker thread and calls the overridable subscription hook, which is empty in
        /// this class.
        /// </summary>
        protected virtual void datafeedBW__DoWork(object sender, DoWorkEventArgs e)
        {
            WriteLogMsg(MessageLevel.Information, "DataFeedBW 啟動");
            this.dataFeedSubscribe();
        }

        protected virtual void datafeedBW__RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WriteLogMsg(MessageLevel.Information, "DataFeedBW 停止");
        }

        protected virtual void dataFeedSubscribe()
        {
        }

        protected virtual void SubscribeSymbol(string Exchange, string symbolName)
        {
        }

        protected virtual void UnSubscribeSymbol(string Exchange, string symbolName)
        {
        }

        public virtual double getSymbolMarketPrice(string Exchange, string SymbolName) { return 0; }

        public virtual void DataFeedThreadAbort() { }

        public virtual void DataFeedThreadStart() { }

        public virtual bool ChkForWM(int MCOrderID) { return true; }

        /// <summary>
        /// Rebuilds all three symbol maps from the loaded strategies. '%' keys are first resolved
        /// to a concrete contract using the rollover settings, then normalised through
        /// BrokerSymbol. The public default strategy is left out of StrategySymbolMaps but still
        /// goes into ApSymbolToSymbolKeysMaps.
        /// </summary>
        public virtual void GetSymbolMaps()
        {            
            StrategySymbolMaps.Clear();
            ApSymbolToSymbolKeysMaps.Clear();
            removeSubscribeSymbol.Clear();
            WriteLogMsg(MessageLevel.Information, "GetSymbolMaps");
            foreach (TraderStrategy ts in Strategies_.Strategies)
            {
                foreach (KeyValuePair<string, SymbolOrderKey> sKeyValuepair in ts.SymbolsMap)
                {
                    string symbolName = sKeyValuepair.Value.SymbolKey;
                    if (sKeyValuepair.Value.SymbolKey.Contains("%"))
                    {
                        EMethodCreater.CheckSymbolKey(ref symbolName, InventoryForm_.DeliveryMonthMods, InventoryForm_.RollOverSetting.ForceRollOverHHMM);
                        symbolName = new BrokerSymbol(symbolName).SymbolKey;
                    }
                    if (!ts.StrategyName.Contains("大眾版預設交易模組"))
                    {
                        // On a repeated strategy-side symbol, the later key replaces the earlier
                        // one, and the later key is recorded in removeSubscribeSymbol without
                        // duplicates.
                        if (!StrategySymbolMaps.ContainsKey(sKeyValuepair.Key))
                        {
                            StrategySymbolMaps.Add(sKeyValuepair.Key, symbolName);
                        }
                        else
                        {
                            StrategySymbolMaps.Remove(sKeyValuepair.Key);
                            if (!removeSubscribeSymbol.Contains(symbolName)) removeSubscribeSymbol.Add(symbolName);
                            StrategySymbolMaps.Add(sKeyValuepair.Key, symbolName);
                        }
                    }
                    WriteLogMsg(MessageLevel.Information, String.Format("策略模組:{0}, 主圖商品:{1},下單商品:{2}", ts.StrategyName, sKeyValuepair.Key, symbolName));
                    AddApSymbolToSymbolKeyMap(sKeyValuepair.Key, symbolName);
                }
            }
        }

        /// <summary>
        /// Adds symbolkey under apSymbol and returns true only when it was new. Empty values and
        /// group keys starting with '#' are refused and return false.
        /// </summary>
        protected bool AddApSymbolToSymbolKeyMap(string apSymbol, string symbolkey)
        {
            //不支援的格式
            if (!String.IsNullOrEmpty(apSymbol) && !String.IsNullOrEmpty(symbolkey) && symbolkey[0] != '#' )
            {
                List<string> syms;
                if (!ApSymbolToSymbolKeysMaps.TryGetValue(apSymbol, out syms)) 
                {
                    syms = new List<string>();
                    ApSymbolToSymbolKeysMaps.Add(apSymbol, syms);
                }
                if ( !syms.Contains(symbolkey) ) 
                {
                    syms.Add(symbolkey);
                    return true;
                }
            }
            return false;
        }

        public virtual void checkRolloverSymbol()
        {
        }

        /// <summary>
        /// Clears the stored strategy profile by writing an empty string; any failure is logged at
        /// Information level.
        /// </summary>
        protected virtual void CleanStrategyProfile()
        {
            try
            {
                RegistryKey keyW = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.CommonRegKey_);

                if (keyW != null)
                {
                    keyW.SetValue("strategyProfile", "");
                }
                keyW.Close();
            }
            catch (Exception ex)
            { WriteLogMsg(MessageLevel.Information, "清除StrategyProfile Exception" + ex.ToString()); }
        }

        /// <summary>
        /// The base version sets all outputs to zero and returns true.
        /// </summary>
        public virtual bool GetGroupOPPrice(string GroupSymbolID, ref double ExitPrice, ref int EntryStep, ref int ExitrStep, ref int ExitPosition)
        {
            WriteLogMsg(MessageLevel.Information, "TC_GetGroupOPPrice");
            EntryStep = 0;
            ExitrStep = 0;
            ExitPrice = 0;
            ExitPosition = 0;
            return true;
        }

        public virtual string DoGlobalVariableValue(string strIndexMode, string strIndexType, string strIndex, string strAction, string strValue)
        {
            return "";
        }

        public virtual string DoGlobalVariableValue(string strIndexMode, string strIndexType, string strIndex, string strAction)
        {
            return "";
        }

        /// <summary>
        /// Static, so all instances share the same table. QuerySymbolPriceScale reads it; the base
        /// AddSymbolPriceScale leaves it unchanged.
        /// </summary>
        protected static SortedList<string, string> SymbolPriceScaleGroups = new SortedList<string, string>();

        /// <summary>
        /// Requests tick helpers for the TWS and TWF markets. OnTickHelperReady logs whether each
        /// one is ready.
        /// </summary>
        private void InitTickHelper()
        {
            TickHelperFactory.Create(TickMarket.TWS, OnTickHelperReady);
            TickHelperFactory.Create(TickMarket.TWF, OnTickHelperReady);
        }

        private void OnTickHelperReady(ITickHelper helper)
        {
            if (helper.IsReady) {
                WriteLogMsg(MessageLevel.Information, string.Format("TickHelper [{0}] Ready!", helper.GetType().Name));
            }
            else {
                WriteLogMsg(MessageLevel.Warning, string.Format("TickHelper [{0}] not Ready!, LastMessage={1}", helper.GetType().Name, helper.LastMessage));
            }
        }

        /// <summary>
        /// 檢查交易商品是否已經換約
        /// </summary>
        public void CheckTraderSymbolChange()
        {
            
            // Rechecks each trader's broker symbol against the rollover settings. Traders whose
            // APSymbolID has no entry in their strategy's symbol map are skipped.
            foreach(KeyValuePair<int, APTrader> kvpair in this.APTraderList_)
            {
                TraderStrategy strategy = kvpair.Value.Strategy;
                SymbolOrderKey sokey;
                if (strategy.SymbolsMap.TryGetValue(kvpair.Value.APSymbolID, out sokey))
                {
                    kvpair.Value.CheckBrokerOrderSymbol(sokey, Strategies_, 
                                                            InventoryForm_.DeliveryMonthMods, 
                                                            InventoryForm_.RollOverSetting.ForceRollOverHHMM);
                }                
            }

        }

        /// <summary>
        /// Returns the MD5 of the string's ANSI bytes in Base64, always 24 characters for the
        /// 16-byte hash.
        /// </summary>
        public string makeSecureStr(string orgstring)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create(); //實例化一個md5對像

            // 加密後是一個位元組類型的陣列，這裡要轉換成字串
            byte[] md5byte = md5.ComputeHash(Encoding.Default.GetBytes(orgstring));

            string afterString = System.Convert.ToBase64String(md5byte);

            return afterString;
        }

        public virtual void AddSymbolPriceScale(string symbol, object range)  { }

        /// <summary>
        /// Looks up the price-scale entry for a symbol; returns false, with R null, when there is
        /// none.
        /// </summary>
        public static Boolean QuerySymbolPriceScale(string symbol, out string R)
        {            
            return SymbolPriceScaleGroups.TryGetValue(symbol, out R);      
        }
    }
}
