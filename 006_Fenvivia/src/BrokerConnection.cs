/*
 * Holds one broker connection's settings as a tab-joined string and provides the abstract base
 * that broker API layers build on. Subclasses implement the query, send, cancel and reconnect
 * hooks. The base tracks the connection state, raising ConnectionStateChanged with the previous
 * state, and keeps the bound accounts and the working, finished and outside order lists. The usual
 * order is ConnectToBroker, then SetConnectionReady, then SetAccReady, which binds the accounts
 * and starts a query round. In that round QueryOrders snapshots the working orders, and subclasses
 * move a request counter through AdjQueryingRequestsCount. When the counter reaches zero,
 * OnQueryEnd drops the orders still in the snapshot and raises QueryEnd, while CheckTimeJob fires
 * scheduled jobs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia{
    /// <summary>
    /// 通訊參數。
    /// </summary>
    public class BrokerConnectionParam{
        /// <summary>
        /// Fields are joined and split on this tab, so no field value may contain one.
        /// </summary>
        private static readonly char PersistentStringSpliter = '\t';
        private bool IsEnabled_;
        private string ApiName_ = string.Empty;
        private string UserID_ = string.Empty;
        private string PassWD_ = string.Empty;
        private string HostParam_ = string.Empty;
        private string OtherParam1_ = string.Empty;
        private string OtherParam2_ = string.Empty;
        /// <summary>
        /// Assigned only here; both constructors write into this instance instead of replacing it,
        /// so it is never null.
        /// </summary>
        private BrokerTimeJobs TimeJobs_ = new BrokerTimeJobs();

        public BrokerConnectionParam(bool isEnabled, string apiName, string userID, string passWD, string hostParam
            , string p1, string p2, string timeJobs) {
            IsEnabled_ = isEnabled;
            ApiName_ = apiName;
            UserID_ = userID;
            PassWD_ = passWD;
            HostParam_ = hostParam;
            OtherParam1_ = p1;
            OtherParam2_ = p2;
            TimeJobs_.PersistentString = timeJobs;
        }
        /// <summary>
        /// If the string has fewer than seven fields or an empty first field, the setter returns
        /// early and the object keeps its defaults: disabled, empty strings and a freshly
        /// constructed BrokerTimeJobs.
        /// </summary>
        public BrokerConnectionParam(string persistentString) {
            PersistentString = persistentString;
        }
        public bool IsEnabled { get { return IsEnabled_; } }
        public string ApiName { get { return ApiName_; } }
        public string UserID { get { return UserID_; } }
        public string PassWD { get { return PassWD_; } }
        public string HostParam { get { return HostParam_; } }
        public string OtherParam1 { get { return OtherParam1_; } }
        public string OtherParam2 { get { return OtherParam2_; } }
        public string TimeJobsDesp { get { return TimeJobs_.ToString(); } }
        public BrokerTimeJobs TimeJobs { get { return TimeJobs_; } }

        public string PersistentString {
            get {
                // Index 0 is the separator, so the output is eight tab-joined fields in the order
                // the setter reads them back: Y or N, API name, user, password, host, the two
                // extra parameters, then the time-job string.
                return string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}"
                    , PersistentStringSpliter, this.IsEnabled_ ? "Y" : "N", this.ApiName_, this.UserID_
                    , this.PassWD_, this.HostParam_, this.OtherParam1_, this.OtherParam2_
                    , TimeJobs_.PersistentString);
            }
            set {
                string[] data = value.Split(PersistentStringSpliter);
                // At least seven fields are needed, and a shorter string is ignored without error.
                // Example: splitting "Y\tA\tu\tp\th:1\tx\ty" yields seven fields, so the first
                // seven values are set and the time jobs are left as they were.
                if (data.Length <= 6)
                    return;
                if (data[0].Length <= 0)
                    return;
                // Only the first character counts, so "Yes" means enabled, while anything else,
                // including a lowercase "y", means disabled.
                this.IsEnabled_ = data[0][0] == 'Y';
                this.ApiName_ = data[1];
                this.UserID_ = data[2];
                this.PassWD_ = data[3];
                this.HostParam_ = data[4];
                this.OtherParam1_ = data[5];
                this.OtherParam2_ = data[6];
                // Without an eighth field, the existing time jobs are kept.
                if (data.Length > 7)
                    TimeJobs_.PersistentString = data[7];
            }
        }
    }//class BrokerConnectionParam
    /// <summary>
    /// Per-broker switches filled in by BrokerConnection.setExSettings. The flag is internal, so
    /// only this assembly can set it, and it starts as false.
    /// </summary>
    public class BokerExternSettings{
        internal bool sorsExitFlag_ = false;

        public bool SorsExitFlag {
            get {
                return sorsExitFlag_;
            }
        }
    }

    /// <summary>
    /// 抽象證券通訊層。
    /// </summary>

    public abstract class BrokerConnection : IDisposable{
        /// <summary>
        /// Hooks each broker API implements. The base calls QueryInventory and QueryOrders once per
        /// bound account and Reconnect from a time job. The send hooks are reached through the
        /// Internal send methods and SendRollOverOrder.
        /// </summary>
        protected abstract void QueryInventory(AccRec accRec);
        protected abstract void QueryOrders(AccRec accRec);
        protected abstract void Reconnect();
        protected abstract bool SendNewBrokerOrder(BrokerOrder border, out string sendResult);
        protected abstract void SendCancelOrder(BrokerOrder border);

        private BrokerConnectionParam Param_;
        private BaseTradingCenter TradingCenter_;
        private BrokerConnectionState ConnectionState_;
        private string ConnectionResult_ = string.Empty;
        private AccRecs AccRecs_ = new AccRecs();
        /// <summary>
        /// Number of outstanding query requests. SetAccReady resets it to zero, and
        /// AdjQueryingRequestsCount never leaves it negative.
        /// </summary>
        private int QueryingRequestsCount_;

        /// <summary>
        /// 本券商API的委託記錄。
        /// </summary>
        protected BrokerApiWorkingOrders WorkingOrders_ = new BrokerApiWorkingOrders();
        protected BrokerApiFinshedOrders FinishedOrders_ = new BrokerApiFinshedOrders();//N天前已刪除的委託。

        protected TDayUnchangeWorkingOrders TDayUnchangeWorkingOrders_ = new TDayUnchangeWorkingOrders();//Query過程中的暫存。
        protected AccTDayOrderKeys AccTDayOrderKeys_ = new AccTDayOrderKeys();//Query過程中的暫存。
        /// <summary>
        /// Set by the Internal send methods and cleared only by SendingOrdersFinished, so it stays
        /// true until the subclass reports that sending is done.
        /// </summary>
        private bool haveSendingOrders = false;
        protected OEMtools oemtool = null;

        protected BokerExternSettings exSetting_ = new BokerExternSettings();
        /// <summary>
        /// Orders kept apart from WorkingOrders_; ClearOrders and ClearForeignOrders prune it by
        /// market group.
        /// </summary>
        protected BrokerApiWorkingOrders OutsideOrders_ = new BrokerApiWorkingOrders();

        public BrokerConnection(BrokerConnectionParam param, BaseTradingCenter tradingCenter) {
            Param_ = param;
            TradingCenter_ = tradingCenter;
            if(TradingCenter_ != null){
                // setExSettings is virtual, so a subclass override runs here, before that
                // subclass's own constructor body.
                setExSettings(TradingCenter_.SpecificBroker);
                // The OEM helper is created only when the trading center is OEM and has OEM info
                // set. Otherwise oemtool stays null and SetAccReady skips the report.
                if (TradingCenter_.IsOEM && TradingCenter_.OEMInfo.IsSetOEMInfo)
                    oemtool = new OEMtools(this,tradingCenter.OEMInfo.key,tradingCenter.OEMInfo.path);
            }
        }
        /// <summary>
        /// Drops every event subscriber and unbinds the accounts owned here; an override that skips
        /// this base call leaves the accounts bound.
        /// </summary>
        public virtual void Dispose() {
            ConnectionStateChanged = null;
            ClearAccRecs();
        }

        private void ClearAccRecs() {
            foreach (var accRec in AccRecs_) {
                // Only accounts still pointing at this connection are unbound, so an account
                // already taken over by another connection is left alone.
                if (accRec.BrokerConnection == this) {
                    accRec.BrokerConnection = null;
                    accRec.OrderCreaters = null;
                }
            }
            AccRecs_.Clear();
        }

        /// <summary>
        /// 將 IP:Port 參數分離(Port可以沒有)。
        /// </summary>
        public bool Host2IpPort(out string ip, out int port) {
            // Splits at the first colon. Example: "host:9000" gives ip "host", port 9000 and true;
            // "host" gives port 0 and false; "host:abc" gives ip "host", port 0 and false.
            string value = Param_.HostParam;
            int idx = value.IndexOf(':');
            if (idx < 0) {
                ip = value; port = 0;
                return false;
            }
            ip = value.Substring(0, idx);
            return int.TryParse(value.Substring(idx + 1), out port);
        }
        /// <summary>
        /// Same split as the overload above, applied to the given string instead of HostParam.
        /// </summary>
        public bool Host2IpPort(string host, out string ip, out int port) {
            int idx = host.IndexOf(':');
            if (idx < 0) {
                ip = host; port = 0;
                return false;
            }
            ip = host.Substring(0, idx);
            return int.TryParse(host.Substring(idx + 1), out port);
        }


        /// <summary>
        /// Announces Connecting before unbinding, so handlers of that change still see the old
        /// accounts. Accounts come back only through SetAccReady, and the base always returns true.
        /// </summary>
        public virtual bool ConnectToBroker(string apiLogPath) {
            this.SetConnectionState(BrokerConnectionState.Connecting, "Connecting...");
            ClearAccRecs();
            return true;
        }
        /// <summary>
        /// Unbinds before reporting Idle, so handlers of that state change already see an empty
        /// account list.
        /// </summary>
        public virtual bool DisconnectToBroker() {
            ClearAccRecs();
            this.SetConnectionState(BrokerConnectionState.Idle, "Disconnected!");
            return true;
        }

        /// <summary>
        /// 連線後執行：設定目前有作用帳號列表。
        /// </summary>
        protected void SetAccReady(AccRecs accRecs) {
            // 移除不再作用中的帳號。
            foreach (var accRec in AccRecs_) {
                // Accounts missing from the new list are unbound only if they still point here;
                // accounts present in both lists keep their binding.
                if (!accRecs.Contains(accRec)) {
                    if (accRec.BrokerConnection == this) {
                        accRec.BrokerConnection = null;
                        accRec.OrderCreaters = null;
                    }
                }
            }
            AccRecs_ = accRecs;
            // Counting restarts here, so requests counted before the account list changed no
            // longer hold back OnQueryEnd.
            QueryingRequestsCount_ = 0;
            // Evaluates as (center set and has an order manager) or (working orders exist), so
            // working orders alone start a query even without a trading center.
            if (TradingCenter_ != null && TradingCenter_.OrderManager != null || HaveWorkingOrders) {
                QueryOrders();
            }
            // When OEM info is set, the new account list is reported before AccReady is announced.
            if (TradingCenter_ != null && TradingCenter_.OEMInfo.IsSetOEMInfo && oemtool != null){
                oemtool.sentOEMInfo(accRecs);
            }
            // AccReady is set last, so IsQueryEnd stays false while the first query round is being
            // issued; the result text is the account list's persistent string.
            this.SetConnectionState(BrokerConnectionState.AccReady, this.AccRecs_.PersistentString);
        }

        /// <summary>
        /// 子類在連線中，但允許連線時呼叫本函式。若目前狀態不是 ConnectionReady(不論是否為 Connecting)，則改變為 ConnectionReady；若已是 ConnectionReady 則無效果。
        /// </summary>
        protected void SetConnectionReady() {
            if(ConnectionState_ != BrokerConnectionState.ConnectionReady)
                this.SetConnectionState(BrokerConnectionState.ConnectionReady, string.Empty);
        }
        protected virtual void SetConnectionState(BrokerConnectionState newState, string result) {
            // The previous state goes to subscribers so they can tell which transition happened;
            // the new state and result text are stored before they run.
            var prevState = ConnectionState_;
            ConnectionState_ = newState;
            ConnectionResult_ = result;
            OnConnectionStateChanged(prevState);
        }
        protected virtual void OnConnectionStateChanged(BrokerConnectionState prevState) {
            if (ConnectionStateChanged != null)
                ConnectionStateChanged(this, prevState);
        }

        public event BrokerConnectionStateChangedEvent ConnectionStateChanged;
        public BrokerConnectionState ConnectionState { get { return ConnectionState_; } }
        public string ConnectionResult { get { return ConnectionResult_; } }

        /// <summary>
        /// 訂閱每次完成查詢後要處理的程序。
        /// 注意：每次查詢後是否有結果都會呼叫。故需要查詢查詢訂閱者是否有結果。
        /// </summary>
        public event System.EventHandler QueryEnd;

        /// <summary>
        /// 是否尚有委託未完成。
        /// </summary>
        public bool HaveWorkingOrders { get { return !WorkingOrders_.IsEmpty; } }
        public bool HaveSendingOrders { get { return haveSendingOrders; } }

        /// <summary>
        /// 查詢每筆帳號的庫存
        /// </summary>
        public void QueryInventory() {
            foreach (var accRec in AccRecs_) {
                QueryInventory(accRec);
            }
        }
        /// <summary>
        /// 非同步方式查詢每筆帳號的委託。查詢完畢後將呼叫OnQueryEnd()
        /// </summary>
        public void QueryOrders() {
            // Each round rebuilds the per-account T-day key lists and the snapshot. Accounts
            // without AccOrders are still queried but add no keys.
            AccTDayOrderKeys_.Clear();
            TDayUnchangeWorkingOrders_.CopyFrom(WorkingOrders_);//除了已刪除的其餘在本次Query過程如果沒有更新過表示已消失 or 成交，將會被覆蓋狀態。
            foreach (var accRec in AccRecs_) {
                if (accRec.AccOrders != null) {
                    AccTDayOrderKeys_.AddAcc(accRec);
                }
                QueryOrders(accRec);
            }
        }

        protected void AdjQueryingRequestsCount(int adj) {
            // Logged only at MoreDetail or above.
            if (this.LogDetailFlag >= LogDetailFlag.MoreDetail)
                this.WriteLogMsg(MessageLevel.Information, "庫存查詢Count:" + adj);
            QueryingRequestsCount_ += adj;
            // The counter is clamped at zero, and any call that leaves it at or below zero ends
            // the round. Example: +2 then -1 gives 1; another -1 gives 0 and calls OnQueryEnd; one
            // more -1 stays at 0 and calls OnQueryEnd again.
            if (QueryingRequestsCount_ <= 0) {
                QueryingRequestsCount_ = 0;
                OnQueryEnd();
            }
        }

        /// <summary>
        /// 取得這次 Query 取得的新資料相異之處。
        /// </summary>
        protected virtual void OnQueryEnd() {
            // Orders still in the snapshot at this point are taken out of WorkingOrders_ and
            // marked T-day changed.
            foreach (var bord in TDayUnchangeWorkingOrders_.BrokerOrders) {
                WorkingOrders_.RemoveBrokerOrder(bord);
                bord.SetTDayChanged();
            }
            AccTDayOrderKeys_.RemoveTDayChanged();

            foreach (var accRec in AccRecs_) {
                // Every bound account is rebooked before QueryEnd is raised, so subscribers run
                // after the rebooking.
                TradingCenter.InventoryForm_.Rebooking(accRec);
            }

            if (QueryEnd != null) {
                QueryEnd(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// True only when no requests are outstanding and the AccReady bit is set in the state,
        /// which is tested as a flag.
        /// </summary>
        public bool IsQueryEnd { get { return QueryingRequestsCount_ <= 0 && (ConnectionState_ & BrokerConnectionState.AccReady) == BrokerConnectionState.AccReady; } }

        //--------
        public void CheckTimeJob(DateTime prv, DateTime now) {
            int cnt = Param_.TimeJobs.Count;
            // Times are packed as HHMMSS integers, so 13:45:30 becomes 134530 and values compare
            // in clock order within one day.
            int prvHHMMss = prv.Hour * 10000 + prv.Minute * 100 + prv.Second;
            int nowHHMMss = now.Hour * 10000 + now.Minute * 100 + now.Second;
            bool isBeyondMidnight = prv.Date < now.Date;
            for (int i = 0; i < cnt; i++) {
                var tmHHMMSS = Param_.TimeJobs.TimeHHMMSS[i];
                bool isMatched;
                // A job fires when its time lies after prv and up to and including now. Same day:
                // with prv 083000 and now 083005, a job at 083003 fires but one at 083000 does
                // not, so back-to-back calls fire each job once. Across midnight: with prv 235958
                // and now 000002, jobs at 235959 and 000001 both fire.
                if (isBeyondMidnight)
                    isMatched = tmHHMMSS <= nowHHMMss || prvHHMMss < tmHHMMSS;
                else
                    isMatched = prvHHMMss < tmHHMMSS && !(tmHHMMSS > nowHHMMss);
                if (isMatched) {
                    // TimeHHMMSS and Jobs are read at the same index, so the two lists must stay
                    // aligned.
                    this.OnTimeJob(tmHHMMSS, Param_.TimeJobs.Jobs[i]);
                }
            }
        }
        protected virtual void OnTimeJob(int hhmmss, BrokerTimeJob job) {
            // Job kinds not listed here are ignored.
            switch (job) {
                case BrokerTimeJob.ClearOrders:
                    this.ClearOrders();
                    break;
                case BrokerTimeJob.ClearForeignOrders:
                    this.ClearForeignOrders();
                    break;
                case BrokerTimeJob.QueryOrders:
                    this.QueryOrders();
                    break;
                case BrokerTimeJob.Reconnect:
                    this.Reconnect();
                    break;
            }
        }
        protected virtual void ClearOrders() { //final all day changed , final order
            // Walks the global account list, not AccRecs_, and marks T-day changed only on
            // accounts bound to this connection that have order records.
            foreach (var accRec in AccRec.AccList) {
                if (accRec.BrokerConnection == this)
                    if (accRec.AccOrders_ != null)
                        accRec.AccOrders_.AllTDayChanged();

            }

            try
            {
                // Marking and removal are separate backward passes over the domestic futures and
                // securities orders. The marking pass is wrapped, so a failure there is logged and
                // removal still runs.
                for (int i = WorkingOrders_.BrokerOrders.Count - 1; i >= 0; i--)
                {
                    string mkt = WorkingOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                    if(mkt == "台灣期貨" || mkt == "台灣證券"){
                        WorkingOrders_.BrokerOrders[i].SetTDayChanged();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLogMsg(MessageLevel.ApWarning, "BrokerOrder Remove Error...:" + e.Message);
            }

            // Going from the last index down keeps the indices still to be visited valid while
            // items are removed.
            for (int i = WorkingOrders_.BrokerOrders.Count - 1; i >= 0; i--)
            {
                string mkt = WorkingOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                if (mkt == "台灣期貨" || mkt == "台灣證券")
                {
                    WorkingOrders_.RemoveBrokerOrder(WorkingOrders_.BrokerOrders[i]);
                }
            }

            try
            {
                // Finished orders are emptied for every market, not only the domestic ones.
                for (int i = FinishedOrders_.BrokerOrders.Count - 1; i >= 0; i--)
                {
                    FinishedOrders_.BrokerOrders.Remove(FinishedOrders_.BrokerOrders[i]);
                }
            }
            catch (Exception e)
            {
                WriteLogMsg(MessageLevel.ApWarning, "FinishedOrders clean Error...:" + e.Message);
            }
      
            TradingCenter_.checkOrders(false, "國內");//在清除時，將原本委託清單內有的委託清掉，用funOrder作為擇一的基礎
            //delete out of market code orders
            TradingCenter_.CleanWashMachineDisableOrders("國內");

            // Outside orders are pruned last, using the same market test.
            for (int i = OutsideOrders_.BrokerOrders.Count - 1; i >= 0; i--)
            {
                string mkt = OutsideOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                if (mkt == "台灣期貨" || mkt == "台灣證券")
                {
                    OutsideOrders_.RemoveBrokerOrder(OutsideOrders_.BrokerOrders[i]);
                }
            }
        }
        /// <summary>
        /// Same steps as ClearOrders, but for every market other than the two domestic ones.
        /// Unlike ClearOrders, it does not empty FinishedOrders_.
        /// </summary>
        protected virtual void ClearForeignOrders() { //final all day changed , final order
            foreach (var accRec in AccRec.AccList) {
                if (accRec.BrokerConnection == this)
                    if (accRec.AccOrders_ != null)
                        accRec.AccOrders_.AllTDayChanged();
            }

            try
            {
                for (int i = WorkingOrders_.BrokerOrders.Count - 1; i >= 0; i--)
                {
                    string mkt = WorkingOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                    // This test is the complement of the one in ClearOrders, so between the two
                    // jobs every market is covered once.
                    if (mkt != "台灣期貨" && mkt != "台灣證券")
                    {
                        WorkingOrders_.BrokerOrders[i].SetTDayChanged();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLogMsg(MessageLevel.ApWarning, "BrokerOrder Remove Error...:" + e.Message);
            }

            for (int i = WorkingOrders_.BrokerOrders.Count - 1; i >= 0; i--)
            {
                string mkt = WorkingOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                if (mkt != "台灣期貨" && mkt != "台灣證券")
                {
                    WorkingOrders_.RemoveBrokerOrder(WorkingOrders_.BrokerOrders[i]);
                }
            }
            TradingCenter_.checkOrders(false, "國外");//在清除時，將原本委託清單內有的委託清掉，用funOrder作為擇一的基礎
            //delete out of market code orders
            TradingCenter_.CleanWashMachineDisableOrders("國外");

            for (int i = OutsideOrders_.BrokerOrders.Count - 1; i >= 0; i--)
            {
                string mkt = OutsideOrders_.BrokerOrders[i].Symbol.SymbolMarket.ToString();
                if (mkt != "台灣期貨" && mkt != "台灣證券")
                {
                    OutsideOrders_.RemoveBrokerOrder(OutsideOrders_.BrokerOrders[i]);
                }
            }

        }
        protected virtual void SendingOrdersFinished() {
            // The flag is cleared before the trading center checks for a pending disconnect.
            haveSendingOrders = false;
            WriteLogMsg(MessageLevel.Information, "SendingOrderFinish");
            TradingCenter.CheckPendingDisconnect();
        }
        public BrokerConnectionParam ConnectionParam { get { return Param_; } }
        public AccRecs AccRecs { get { return AccRecs_; } }
        public BokerExternSettings ExSettings { get {return exSetting_; } }

        /// <summary>
        /// 取得交易中心的參考。
        /// </summary>
        public BaseTradingCenter TradingCenter { get { return TradingCenter_; } }
        /// <summary>
        /// 取得交易中心的共用設定。
        /// </summary>
        public CommonSettings CommonSettings { get { return TradingCenter_ == null ? null : TradingCenter_.CommonSettings; } }
        /// <summary>
        /// Normal when there is no trading center.
        /// </summary>
        public LogDetailFlag LogDetailFlag { get { return TradingCenter_ == null ? LogDetailFlag.Normal : TradingCenter_.CommonSettings.LogDetailFlag; } }
        /// <summary>
        /// 輸出本通訊層相關的操作過程。
        /// </summary>
        public void WriteLogMsg(MessageLevel MessageLevel, string Text) {
            // Messages are prefixed with the API name, as in "[A] SendingOrderFinish", and dropped
            // when there is no trading center.
            if(TradingCenter_ != null)
                TradingCenter_.WriteLogMsg(MessageLevel, string.Format("[{0}] {1}", Param_.ApiName,Text));
        }
        /// <summary>
        /// 通知交易中心自增部位。
        /// </summary>
        public void AddInventory(AccRec accRec, BrokerSymbol symbol, int quantity, bool isResetQty) {
                this.TradingCenter_.AddInventory(accRec, symbol, quantity, isResetQty);
        }
        /// <summary>
        /// 通知交易中心自增部位。
        /// </summary>
        public void AddInventory(AccRec accRec, BrokerSymbol symbol, InventoryKind invKind, int quantity, bool isResetQty) {
                this.TradingCenter_.AddInventory(accRec, symbol, invKind, quantity, isResetQty);
        }
        public void AddInventoryOutsideOrd(AccRec accRec, BrokerSymbol symbol, InventoryKind invKind, int quantity, double amount, bool isResetQty)
        {
            this.TradingCenter_.AddInventoryOutsideOrd(accRec, symbol, invKind, quantity, amount, isResetQty);
        }


        internal bool InternalSendNewBrokerOrder(BrokerOrder border, out string sendResult)
        {
            // The sending flag is set before delegating, so HaveSendingOrders is true even when
            // the subclass fails the send.
            haveSendingOrders = true;
            return SendNewBrokerOrder(border, out sendResult);
        }
        internal void InternalSendCancelOrder(BrokerOrder border) {
            haveSendingOrders = true;
            SendCancelOrder(border);
        }
        
        internal void InternalBrokerOrderDisposed(BrokerOrder border) {
            // Routed through the virtual RemoveBrokerOrder, so a subclass can also drop the order
            // from its own lists.
            this.RemoveBrokerOrder(border);
        }
        /// <summary>
        /// 由子類改寫。
        /// </summary>
        protected virtual void RemoveBrokerOrder(BrokerOrder border) {
            this.WorkingOrders_.RemoveBrokerOrder(border);
        }
        

        /// <summary>
        /// 送轉倉委託。若建立 Broker Order 或委託失敗, 回覆 null, 錯誤訊息在 result。
        /// </summary>
        /// <param name="qtyInventory">倉位量。(通常爲庫存的 LeftQuantity)</param>
        /// <param name="newDeliveryYYYYMM">要轉倉到的合約月份。</param>
        public BrokerOrder SendRollOverOrder(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM, int qtyInventory
            , InventoryRollOverMethod method, AccMarketDesp accMarket, OrderEType exitType, out string result) {
            // OrderCreaters is null after the account is unbound. In that case, or when the
            // creator returns null, result gets the fixed error text. When the send itself fails,
            // result holds whatever the subclass wrote.
            var orderCreaters = accRec.OrderCreaters;
            if (orderCreaters != null) {
                //保險起見，複製一份。
                BrokerSymbol symb = new BrokerSymbol(bsymb);
                BrokerOrder border = orderCreaters.CreateRollOverOrder(owner, accRec, symb, newDeliveryYYYYMM
                    , qtyInventory, method, accMarket, exitType);
                if (border != null) {
                    if (this.SendNewBrokerOrder(border, out result)) {
                        return border;
                    } else
                        return null;
                }
            }
            result = "無法建立轉倉委託";
            return null;
        }


        public virtual void setExSettings(SpecificBrokerEnum broker)
        {
            // Only one broker kind turns on the exit flag; every other kind leaves it false.
            switch (broker)
            {
                case SpecificBrokerEnum.MLKLink:
                    exSetting_.sorsExitFlag_ = true;

                    break;
                default:
                    break;
            }


        }
    }//class BrokerConnection
}//namespace Fenvivia
