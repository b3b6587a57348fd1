using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Fenvivia {
    /// <summary>經紀商下單物件
    /// <para>一個 Broker(如 LYTrade、MxTrade...) 有多組【連線】，</para>
    /// <para>每個【連線】有多組【帳號】，</para>
    /// <para>每個【帳號】可以交易多種【商品】(標的)。</para>
    /// </summary>
    public abstract class BrokerOrder {
        /// <summary>取得下單物件序號(不重覆)</summary>
        private static uint BrokerOrderCount = 0u;
        private static uint FetchBrokerOrderSeq() { return ++BrokerOrderCount; }

        private IBrokerOrderOwner Owner_;
        internal BrokerOrderRow Row_;
        private AccRec AccRec_;
        private int TDayYYYYMMDD_;
        private int TTime_;
        private int FDayYYYYMMDD_;
        private int FTime_;
        private string OrderNo_;
        private string OrigOrderKey_;
        private string AmendOrderKey_;
        private string BrokerSymbolKey_;
        private OrderSide Side_;
        protected string StrOrigBS_ = string.Empty;
        protected string StrBSCode1_;
        protected string StrBSCode2_ = string.Empty;
        private double OrigPrice_;
        private double StpLmtPrice_;
        private int OrigQuantity_;
        private OrderEType OrigEType_ = OrderEType.Auto;
        protected OrderPType OrigPType_;
        private BrokerOrderStatus OrderStatus_;
        private BrokerCancelState CancelState_ = BrokerCancelState.NoCancel;
        private BrokerResultCode ResultCode_;
        private string StrResultCode_;
        private string LastMessage_;
        private string StrLastTime_;
        private int OrigBookingQuantity_;
        private InventoryKind InvKind_;
        private int CanceledQuantity_;
        internal int FilledQuantity_;
        internal double FilledAmount_;
        private double ChgNewPri_;
        protected OrderPType ChgNewPtype;
        protected BrokerSymbol Symb_;
        private uint BrokerOrderSeq_;
        private DateTime TimeCreated_;

        /// <summary>取得下單物件序號。</summary>
        public uint BrokerOrderSeq { get { return BrokerOrderSeq_; } }

        /// <summary>取得物件建構時間</summary>
        public DateTime TimeCreated {
            get { return TimeCreated_; }
        }
        //==========================================================
        #region implement BrokerOrder
        /// <summary>分割時：順向 與 反向 的 BrokerOrder 都會呼叫 CreateChgPriOrder()</summary>
        public abstract BrokerOrder CreateChgPriOrder(uint qty, Fenvivia.OrderPType ptype, double newPri);
        /// <summary>還原此種下單物件用的 Restorer 名稱。</summary>
        public abstract string RestorerName { get; }
        #endregion
        //==========================================================
        #region constructor/initializer
        /// <summary>一般主動下單用的初始化。</summary>
        /// <param name="qty">交易數量,正負號代表買賣方式</param>
        private void NormalInitialize(int qty) {
            if (qty > 0) {
                this.Side_ = OrderSide.Buy;
                this.StrOrigBS_ = this.StrBSCode1_ = "B";
                this.OrigQuantity_ = qty;
            }
            else {
                this.Side_ = OrderSide.Sell;
                this.StrOrigBS_ = this.StrBSCode1_ = "S";
                this.OrigQuantity_ = -qty;
            }
            this.BrokerOrderSeq_ = FetchBrokerOrderSeq();
            this.TimeCreated_ = DateTime.Now;
            if (this.AccRec_.AccOrders_ != null)
                this.AccRec_.AccOrders_.AddBrokerOrder(this);
        }

        /// <summary>一般下單使用的建構器。</summary>
        /// <param name="bsymb">下單商品。</param>
        /// <param name="pri">價格。</param>
        /// <param name="qty">交易數量,正負號代表買賣方式</param>
        public BrokerOrder(
            IBrokerOrderOwner owner
            , AccRec accRec
            , BrokerSymbol bsymb
            , double pri
            , int qty
            , OrderEType etype
        ) {
            this.Owner_ = owner;
            this.AccRec_ = accRec;
            this.Symb_ = new BrokerSymbol(bsymb);
            this.BrokerSymbolKey_ = bsymb.SymbolKey;
            this.OrigPrice_ = pri;
            if (owner is Fenvivia.APOrder) {
                this.StpLmtPrice_ = (owner as Fenvivia.APOrder).StopLimitPrice;
            }
            this.NormalInitialize(qty);
            if (bsymb.HasLeg2) {
                switch (bsymb.Side2) {
                    case BrokerSymbolSide2.SameSide:
                        this.StrBSCode2_ = this.StrBSCode1_;
                        break;
                    case BrokerSymbolSide2.SideIsLeg1:
                        this.StrBSCode2_ = this.StrBSCode1_ == "B" ? "S" : "B";
                        break;
                    case BrokerSymbolSide2.SideIsLeg2:
                        this.StrBSCode2_ = this.StrBSCode1_;
                        this.StrBSCode1_ = this.StrBSCode1_ == "B" ? "S" : "B";
                        break;
                }
            }
            this.OrigEType = etype;
        }

        /// <summary>一般下單(市價)使用的建構器。</summary>
        protected BrokerOrder(
            IBrokerOrderOwner owner
            , AccRec accRec
            , BrokerSymbol bsymb
            , int qty
        ) {
            this.Owner_ = owner;
            this.AccRec_ = accRec;
            this.Symb_ = new BrokerSymbol(bsymb);
            this.BrokerSymbolKey_ = bsymb.SymbolKey;
            this.OrigPrice_ = 0;
            this.NormalInitialize(qty);
        }
        /// <summary>一般下單(市價)使用的建構器。</summary>
        protected BrokerOrder(
            IBrokerOrderOwner owner
            , AccRec accRec
            , BrokerSymbol bsymb
            , int qty
            , OrderEType etype
        ) {
            this.Owner_ = owner;
            this.AccRec_ = accRec;
            this.Symb_ = new BrokerSymbol(bsymb);
            this.BrokerSymbolKey_ = bsymb.SymbolKey;
            this.OrigPrice_ = 0;
            this.NormalInitialize(qty);
            this.OrigEType = etype;
        }
        /// <summary>Restore 即將使用的建構式</summary>
        internal BrokerOrder(int tdayYYYYMMDD, string orderKey) {
            this.TDayYYYYMMDD_ = tdayYYYYMMDD;
            this.OrigOrderKey_ = orderKey;
        }
        /// <summary>還原傳送的建構器,由 RestoreBrokerOrder() 回補。</summary>
        protected BrokerOrder(
            IBrokerOrderOwner owner
            , AccRec accRec
            , BrokerSymbol bsymb
            , PersistentSplitter ps
        ) {
            this.Owner_ = owner;
            this.AccRec_ = accRec;
            this.Symb_ = new BrokerSymbol(bsymb);
            this.BrokerSymbolKey_ = bsymb.SymbolKey;
            this.RestoreBrokerOrder(ps);
        }
        #endregion
        //==========================================================
        #region OrderOwner
        /// <summary>設定下單物件群組管理者。</summary>
        public void SetBrokerOrderOwner(IBrokerOrderOwner owner) {
            this.Owner_ = owner;
        }
        /// <summary>取得下單物件群組管理者。</summary>
        public IBrokerOrderOwner BrokerOrderOwner { get { return this.Owner_; } }
        /// <summary>取得下單物件群組管理者設定的，可以當作字串索引的識別碼。</summary>
        public string BrokerOrderOwnerID {
            get {
                if (this.Owner_ != null) return this.Owner_.GetBrokerOrderOwnerID(this);
                return string.Empty;
            }
        }
        /// <summary>取得 日期.委託書編號 格式的字串。</summary>
        /// <param name="isDayOnly">日期顯示是否只顯示日(true=dd,false=yyyyMMdd)</param>
        public string GetTDayBrokerOrderOwnerID(bool isDayOnly) {
            int tday = Fenvivia.Tools.GetDateYYYYMMDD(this.TimeCreated);
            this.TDayYYYYMMDD = tday;
            return string.Format("{0}.{1}"
                , (isDayOnly) ? (tday % 100) : (tday)
                , this.BrokerOrderOwnerID
            );
        }

        /// <summary>
        /// 解析 日期.編號 格式
        /// </summary>
        /// <param name="usrdef">日期.編號 格式(如果日期<100，會依照System.DateTime.Today取得 yyyyMMdd)</param>
        /// <returns>-1：格式錯誤、其他返回yyyyMMdd</returns>
        public static int ParseTDayBrokerOrderOwnerID(string usrdef) {
            if (string.IsNullOrEmpty(usrdef)) return -1;
            int sp = usrdef.IndexOf('.');
            if (sp <= 0) return -1;
            int dayOrYYYYMMDD;
            int.TryParse(usrdef.Substring(0, sp), out dayOrYYYYMMDD); if (dayOrYYYYMMDD < 100) {
                DateTime now = DateTime.Today;
                int tday = Fenvivia.Tools.GetDateYYYYMMDD(now);
                if ((tday % 100) < dayOrYYYYMMDD) tday = Fenvivia.Tools.GetDateYYYYMMDD(now.AddMonths(-1));
                tday = tday - (tday % 100) + dayOrYYYYMMDD;
                return tday;
            }
            return dayOrYYYYMMDD;
        }
        #endregion
        //==========================================================
        #region SetResult
        /// <summary>檢查查送單的回報結果(由 SetResult() 、 SetFilledQty() 使用)。</summary>
        private void SetSubmitted(BrokerResultType resultType) {
            switch (resultType) {
                case BrokerResultType.NewOrderResult:
                    if (this.OrderStatus_ < BrokerOrderStatus.PreSubmitted) {
                        this.OrderStatus_ = BrokerOrderStatus.PreSubmitted;
                    }
                    break;
                case BrokerResultType.NewOrderReport:
                    if (this.OrderStatus_ < BrokerOrderStatus.Submitted) {
                        this.OrderStatus_ = BrokerOrderStatus.Submitted;
                        if (this.Owner_ != null) this.Owner_.BrokerOrderSubmitted(this);
                    }
                    break;
            }
        }

        /// <summary>設定下單失敗，變成已退單。</summary>
        /// <returns>true＝確實設定失敗，false＝不需要變更失敗狀態。</returns>
        private bool SetReject() {
            if (this.OrderStatus_ > BrokerOrderStatus.Submitted) return false;
            this.OrderStatus_ = BrokerOrderStatus.Rejected;
            if (this.Owner_ != null) this.Owner_.BrokerOrderReject(this);
            return true;
        }

        /// <summary>設定成交狀態，此時會觸發 Owner.BrokerOrderFilled()。</summary>
        private void SetFilledQty(int thisFilled, double thisAmount) {
            if (thisFilled <= 0) return;
            this.SetSubmitted(BrokerResultType.NewOrderReport);
            this.OrderStatus_ = (
                this.OrigQuantity_ <= this.CanceledQuantity_ + this.FilledQuantity_
            ) ? BrokerOrderStatus.FullFilled : BrokerOrderStatus.PartFilled;
            if (this.Owner_ != null) this.Owner_.BrokerOrderFilled(this, thisFilled, thisAmount);
            if (this.Row_ != null) this.Row_.OnQtyChanged(this);
        }

        /// <summary>設定刪單狀態，此時會觸發 Owner.BrokerOrderCanceled()。</summary>
        private void SetCanceledQty(int thisCanceled, bool chkFullCanceled) {
            bool chkCanceledForChgPri = (this.CancelState_ & BrokerCancelState.ChgPri) == BrokerCancelState.ChgPri;
            if (chkFullCanceled || this.FilledQuantity_ == 0) {
                //....... 全數被刪 或 完全沒成交 ...... 才需要進行狀態判斷。
                if (this.OrigQuantity_ <= this.CanceledQuantity_ + this.FilledQuantity_) {
                    this.OrderStatus_ = BrokerOrderStatus.Canceled;
                    this.CancelState_ = BrokerCancelState.Canceled;
                }
            }
            if (this.Owner_ != null) {
                if (chkCanceledForChgPri) {
                    this.CancelState_ |= BrokerCancelState.ChgPri;
                    this.Owner_.BrokerOrderCanceledForChgPri(
                        this
                        , thisCanceled
                        , ((this.Owner_ is Fenvivia.APOrder && (this.Owner_ as Fenvivia.APOrder).IsChgByMC)
                            ? (this.ChgNewPtype) : ((this.ChgNewPri_ == double.MinValue)
                                ? Fenvivia.OrderPType.Market : Fenvivia.OrderPType.Limit))
                        , ChgNewPri_
                    );
                }
                else {
                    this.Owner_.BrokerOrderCanceled(this, thisCanceled);
                }
            }
            if (this.Row_ != null && !chkCanceledForChgPri) {
                this.Row_.OnQtyChanged(this);
            }
        }

        /// <summary>設定處理過程中隔日</summary>
        public void SetTDayChanged() {
            if (this.OrderStatus_ == BrokerOrderStatus.TDayChanged) return;
            int cancelQty = (this.OrderStatus_ == BrokerOrderStatus.Rejected) ? (0)
                : (this.OrigQuantity_ - this.CanceledQuantity_ - this.FilledQuantity_);
            this.OrderStatus_ = BrokerOrderStatus.TDayChanged;
            if (this.Owner_ != null) this.Owner_.BrokerTDayChanged(this, cancelQty);
            if (this.Row_ != null) this.Row_.OnTDayChanged(this);
        }

        /// <summary>檢查查送單的回報結果</summary>
        private void CheckResultCode(BrokerResultType resultType) {
            switch (this.ResultCode_) {
                case BrokerResultCode.Success: return;
                case BrokerResultCode.UnknowResult:
                    //.. 在還沒有確認的情況下，要轉成 UnknowNew ..
                    if (this.OrderStatus_ < BrokerOrderStatus.Submitted) {
                        switch (resultType) {
                            case BrokerResultType.NewOrder:
                            case BrokerResultType.NewOrderResult:
                            case BrokerResultType.NewOrderReport:
                                this.OrderStatus_ = BrokerOrderStatus.UnknowNew; break;
                        }
                    }
                    return;
            }
            //............................ 表示該次送單或改單的確定結果 ......
            string strCancelState = string.Empty;
            switch (resultType) {
                case BrokerResultType.NewOrder:
                    //....... 客戶端首次送出委託 ......
                    if (this.OrderStatus_ < BrokerOrderStatus.Submitted) {
                        //<...... 退單。 ......
                        this.SetReject();
                        return;
                    }
                    break;
                //-----------------------------------------------------
                case BrokerResultType.NewOrderResult:
                case BrokerResultType.NewOrderReport:
                    //....... 送出之後，Broker 返回之委託書錯誤碼、訊息 ......
                    if (this.ResultCode_ == BrokerResultCode.UnknowResult) {
                        if (this.OrderStatus_ < BrokerOrderStatus.Submitted) {
                            this.OrderStatus_ = BrokerOrderStatus.UnknowNew;
                        }
                    }
                    else {
                        if (this.OrderStatus_ <= BrokerOrderStatus.Submitted || this.OrderStatus_ == BrokerOrderStatus.Canceled) {
                            this.SetReject();
                            return;
                        }
                    }
                    break;
                //-----------------------------------------------------
                case BrokerResultType.AmendResult:
                    //....... 改單/刪單錯誤碼 ......
                    if (this.CancelState_ >= BrokerCancelState.Sending) {
                        this.CancelState_ = BrokerCancelState.CancelFail;
                    }
                    if (this.OrderStatus_ == BrokerOrderStatus.FullFilled) {
                        return;
                    }
                    //........... 刪單錯誤的回應在此 ...........
                    strCancelState = this.CancelState_.ToString();
                    if (this.ResultCode_ == BrokerResultCode.AmendOrderError) {
                        //....... Amend(Cancel/ChgPri) 過程中單子已退單 ......
                        this.SetReject();
                    }
                    break;
            }
            if (this.Owner_ != null) this.Owner_.BrokerOrderMessage(this
                , MessageLevel.Error
                , string.Format("{0}:{1}/{2}:{3}:{4}"
                    , resultType
                    , this.OrderStatus_
                    , strCancelState
                    , this.StrResultCode_
                    , this.LastMessage_
                )
            );
        }
        //-------------------------------------
        /// <summary>設定送單或改單的送單結果(列舉結果)</summary>
        /// <param name="resultCode">
        /// <para>【成功】無錯誤的送單、改單回報。</para>
        /// <para>【其他】屬於有意義的送單或改單結果回報，此時會依情況更改此筆單子的狀態。</para>
        /// </param>
        /// <param name="lastMessage">當 resultCode 不是 Success 時，會設定 LastMessage_。</param>
        public void SetResult(BrokerResultCode resultCode, string lastMessage, BrokerResultType resultType) {
            this.ResultCode_ = resultCode;
            if (resultCode == BrokerResultCode.Success) {
                this.StrResultCode_ = string.Empty;
                this.SetSubmitted(resultType);
            }
            else {
                //....... 送出後的結果有錯誤 ......
                this.StrResultCode_ = resultCode.ToString();
                this.LastMessage_ = lastMessage.Trim();
                this.CheckResultCode(resultType);
            }
        }

        /// <summary>設定送單或改單的送單結果(string結果)</summary>
        /// <param name="strResultCode">
        /// <para>【空字串】無錯誤的送單、改單回報。</para>
        /// <para>【數值】屬於有意義的送單或改單結果回報，此時會依情況更改此筆單子的狀態。</para>
        /// <para>【其他字串】皆屬於 BrokerResultCode.UnknowStrResultCode 錯誤碼，會依情況更改此筆單子的狀態。</para>
        /// </param>
        /// <param name="lastMessage">當 strResultCode 不是空白時，會設定 LastMessage_。</param>
        /// <param name="resultType">如何解讀 resultCode 需要搭配 resultType 使用</param>
        public void SetResult(string strResultCode, string lastMessage, BrokerResultType resultType) {
            this.StrResultCode_ = strResultCode = strResultCode.Trim();
            if (string.IsNullOrEmpty(strResultCode)) {
                this.ResultCode_ = BrokerResultCode.Success;
                this.SetSubmitted(resultType);
                return;
            }
            this.LastMessage_ = lastMessage.Trim();
            long resultCode;
            if (long.TryParse(strResultCode, out resultCode)) {
                this.ResultCode_ = (BrokerResultCode)resultCode;
                if (this.ResultCode_ == BrokerResultCode.Success) {
                    this.SetSubmitted(resultType);
                    return;
                }
            }
            else {
                this.ResultCode_ = BrokerResultCode.UnknowStrResultCode;
            }
            this.CheckResultCode(resultType);
        }

        /// <summary>設定【不支援的送單】下單物件。</summary>
        /// <param name="brokerConnectionName">Broker 連線名稱，用來設定 LastMessage 說明。</param>
        public string SetUnknowBrokerOrder(string brokerConnectionName) {
            this.SetResult(
                BrokerResultCode.UnknowBrokerOrder
                , string.Format("{0} Not support: {1}", brokerConnectionName, this.GetType().FullName)
                , BrokerResultType.NewOrder
            );
            return this.LastMessage_;
        }
        #endregion
        //==========================================================
        #region Order Unmapped(OrderKey, Match & Summary)
        /// <summary>從未指定委託單取得回報狀態與委託單號。</summary>
        /// <param name="uorder"></param>
        public virtual void AssignFromUnmappedReport(BrokerOrderUnmapped uorder) {
            int prevCanceledQty = this.CanceledQuantity_;
            int prevFilledQty = this.FilledQuantity_;
            double prevFilledAmount = this.FilledAmount_;
            this.OrderNo_ = uorder.OrderNo_;
            if (this.CanceledQuantity_ < uorder.CanceledQuantity_) {
                this.CanceledQuantity_ = uorder.CanceledQuantity_;
            }
            if (this.FilledQuantity_ < uorder.FilledQuantity_) {
                this.FilledQuantity_ = uorder.FilledQuantity_;
                this.FilledAmount_ = uorder.FilledAmount_;
            }
            this.ResultCode_ = uorder.ResultCode_;
            this.StrResultCode_ = uorder.StrResultCode_;
            this.LastMessage_ = uorder.LastMessage_;
            this.StrLastTime_ = uorder.StrLastTime_;
            if (this.OrderStatus_ < BrokerOrderStatus.Submitted
                && uorder.OrderStatus == BrokerOrderStatus.Rejected
                && uorder.FilledQuantity == 0 && uorder.FilledAmount == 0
            ) {
                this.SetReject();
                return;
            }
            else {
                this.SetSubmitted(uorder.OrderStatus < BrokerOrderStatus.Submitted ? BrokerResultType.NewOrderResult : BrokerResultType.NewOrderReport);
                if (this.CanceledQuantity_ > prevCanceledQty) this.SetCanceledQty(this.CanceledQuantity_ - prevCanceledQty, (this.FilledQuantity_ == 0));
                if (this.FilledQuantity_ > prevFilledQty) this.SetFilledQty(this.FilledQuantity_ - prevFilledQty, this.FilledAmount_ - prevFilledAmount);
            }
            this.TDayYYYYMMDD = uorder.TDayYYYYMMDD_;
            this.OrigOrderKey = uorder.OrigOrderKey_;
            this.AmendOrderKey = uorder.AmendOrderKey;
        }

        /// <summary>設定某筆委託的成交回報。</summary>
        /// <param name="matchQuantity">成交數量(摘要回報時為累積成交數量)</param>
        /// <param name="matchMoney">成交金額(摘要回報時為累積成交金額)</param>
        public void SetOrderMatch(int matchQuantity, double matchMoney, MatchRptType matchType) {
            int thisQty; double thisMoney;
            if (matchType == MatchRptType.Single) {//....... 成交明細 ......
                this.FilledQuantity_ += thisQty = matchQuantity;
                this.FilledAmount_ += thisMoney = matchMoney;
            }
            else {//............. 摘要回報  ...........
                thisQty = matchQuantity - this.FilledQuantity_;
                if (thisQty <= 0)
                    return;
                thisMoney = matchMoney - this.FilledAmount_;
                this.FilledQuantity_ = matchQuantity;
                this.FilledAmount_ = matchMoney;
                Debug.Assert(matchType == MatchRptType.Summary);
            }
            this.SetFilledQty(thisQty, thisMoney);
        }
        /// <summary>設定下單物件的總刪單數量。</summary>
        public void SetTotalCanceledQuantity(int totalCanceledQuantity) {
            int thisQty = totalCanceledQuantity - this.CanceledQuantity_;
            if (thisQty <= 0) return;
            this.CanceledQuantity_ = totalCanceledQuantity;
            this.SetCanceledQty(thisQty, true);
        }
        /// <summary>OnOrderMatch 後，檢查是否需要 設定下單物件的 Total成交量(價)。</summary>
        public void SetOrderMatchSummary(string totalMatchQty, string avgMatchPri) {
            int matchQty;
            if (int.TryParse(totalMatchQty, out matchQty)) {
                if (matchQty > this.FilledQuantity_) {
                    double matchPri;
                    if (string.IsNullOrEmpty(avgMatchPri)) {
                        matchPri = 0;
                    }
                    else {
                        double.TryParse(avgMatchPri, out matchPri);
                    }
                    this.SetOrderMatch(matchQty, matchPri * matchQty, MatchRptType.Summary);
                }
            }
        }
        /// <summary>檢查是否需要 設定下單物件的 Total刪單量。</summary>
        public void SetTotalCanceledQuantity(string totalCanceledQuantity) {
            int canceledQty;
            if (int.TryParse(totalCanceledQuantity, out canceledQty)) {
                if (canceledQty > this.CanceledQuantity_) {
                    this.SetTotalCanceledQuantity(canceledQty);
                }
            }
        }

        /// <summary>各家群組管理者的【下單】代號。用於回報時索引下單物件。</summary>
        public string OrigOrderKey { get { return this.OrigOrderKey_; }
            set {
                if (string.IsNullOrEmpty(this.OrigOrderKey_) && !string.IsNullOrEmpty(value)) {
                    this.OrigOrderKey_ = value;
                    this.OrderKeyChanged();
                }
            }
        }
        /// <summary>送單 tday，當隔日查詢委託時，可以知道原先送出的日期(序號日期)。 yyyyMMdd</summary>
        public int TDayYYYYMMDD {
            get {
                return this.TDayYYYYMMDD_;
            }
            set {
                if (this.TDayYYYYMMDD_ <= 0 && value > 0) {
                    this.TDayYYYYMMDD_ = value;
                    this.OrderKeyChanged();
                }
            }
        }
        /// <summary>送單時間，只允許設定一次。</summary>
        public int TTime {
            get { return TTime_; }
            set {
                try {
                    if (TTime_ <= 0 && value > 0) {
                        this.TTime_ = value;
                        this.OrderKeyChanged();
                    }
                } catch { }
            }
        }

        /// <summary>成交 tday，只允許設定一次。(如果為0表示沒有成交)</summary>
        public int FDayYYYYMMDD {
            get { return FDayYYYYMMDD_; }
            set {
                if (FDayYYYYMMDD_ <= 0 && value > 0) {
                    FDayYYYYMMDD_ = value;
                }
            }
        }
        /// <summary>成交時間，只允許設定一次。</summary>
        public int FTime {
            get { return FTime_; }
            set {
                if (FTime_ <= 0 && value > 0) {
                    FTime_ = value;
                }
            }
        }
        public void ChangeOrigOrderKey(string strNewKey) {
            this.OrigOrderKey_ = strNewKey;
            this.OrderKeyChanged();
        }
        /// <summary>OrigOrderKey、TDayYYYYMMDD 或 TTime 有改變都會呼叫此處。用來登錄索引。</summary>
        private void OrderKeyChanged() {
            this.AccRec_.AddBrokerOrder(this);
        }
        /// <summary>改單/刪單用的代號，設定後會送出等待中的刪單或改價。</summary>
        public string AmendOrderKey {
            get { return this.AmendOrderKey_; }
            set {
                if (string.IsNullOrEmpty(this.AmendOrderKey_) && !string.IsNullOrEmpty(value)) {
                    this.AmendOrderKey_ = value;
                    if (this.CancelState_ == BrokerCancelState.WaittingOrderKey) {
                        this.SendCancel();
                    }
                    if ((this.CancelState_ & BrokerCancelState.ChgPri) == BrokerCancelState.ChgPri) {
                        this.CancelState_ = BrokerCancelState.NoCancel;
                        this.ChgPri(this.ChgNewPtype, this.ChgNewPri_);
                    }
                }
            }
        }
        //==========================================================
        /// <summary>內部專用:送單時且須要異動【下單庫存】時使用(檢查Connection、設定狀態、AllocBooking())。</summary>
        internal bool InternalSendNewOrder(InventoryTable invTable, out string sendResult) {
            if (this.OrderStatus_ >= BrokerOrderStatus.PreNewSending) {
                sendResult = "已送過,不可重覆傳送新單!";
                return false;
            }
            BrokerConnection conn = this.BrokerConnection;
            if (conn == null) {
                this.SetResult(BrokerResultCode.NoConnection, sendResult = "無可用連線!", BrokerResultType.NewOrder);
                return false;
            }
            this.OrderStatus_ = BrokerOrderStatus.PreNewSending;
            if (conn.InternalSendNewBrokerOrder(this, out sendResult)) {
                this.OrderStatus_ = BrokerOrderStatus.CurNewSending;
                this.AllocBooking(invTable);
                return true;
            }
            else {
                //。 不支援的送單種類，在 conn.InternalSendNewBrokerOrder 中，送單前 SetUnknowBrokerOrder
                if (this.OrderStatus_ != BrokerOrderStatus.Rejected) {
                    this.SetResult(BrokerResultCode.NewOrderError, sendResult, BrokerResultType.NewOrder);
                }
            }
            return false;
        }

        /// <summary>內部專用:改價或刪單時使用。</summary>
        protected BrokerCancelState SendCancel(bool isForChgPri) {
            //....... 只有未完結的委託才會送出 ......
            switch (this.OrderStatus_) {
                case BrokerOrderStatus.Idle:
                case BrokerOrderStatus.Canceled:
                case BrokerOrderStatus.Rejected:
                case BrokerOrderStatus.FullFilled:
                    return BrokerCancelState.Canceled;
                default:
                    if (this.CancelState_ >= BrokerCancelState.Sending && this.CancelState_ != BrokerCancelState.CancelFail) {
                        return this.CancelState_;
                    }
                    break;
            }
            if (string.IsNullOrEmpty(this.AmendOrderKey_)) {
                //....... 尚未取得改單代號，等待取得後再送出 ......
                this.CancelState_ = BrokerCancelState.WaittingOrderKey;
                return this.CancelState_;
            }
            var conn = this.BrokerConnection;
            if (conn == null) {
                this.Owner_.BrokerOrderMessage(this, MessageLevel.Error
                    , (isForChgPri) ? "ChgPriOrQty: No Connection!" : "Cancel: No Connection!"
                );
                return BrokerCancelState.NoConnection;
            }
            else {
                this.CancelState_ = BrokerCancelState.Sending;
                conn.InternalSendCancelOrder(this);
                if (this.Owner_ != null) this.Owner_.BrokerOrderMessage(this, MessageLevel.Information
                    , ((isForChgPri) ? "ChgPriOrQty: Broker Canceling..." : "Broker Canceling...")
                );
            }
            return this.CancelState_;
        }
        //....... BrokerOrderOwner need call SendCancel, Such that OnOderCanceled() will be received. ......
        public BrokerCancelState SendCancel() { return this.SendCancel(false); }
        /// <summary>改價/改單時使用。</summary>
        public virtual void ChgPri(OrderPType ptype, double newPrice) {
            this.Owner_.BrokerOrderMessage(this, MessageLevel.Information, "改單：" + ptype.ToString() + "_" + newPrice.ToString());
            if (this.CancelState_ != BrokerCancelState.NoCancel) {
                this.Owner_.BrokerOrderMessage(this, MessageLevel.Information, "改單失敗：" + this.CancelState_.ToString());
            }
            else {
                var newSt = this.SendCancel(true);
                if (newSt == BrokerCancelState.Canceled) {
                    //....... 已刪單，不允許改單 ......
                    this.Owner_.BrokerOrderMessage(this, MessageLevel.Information
                        , (this.OrderStatus_ == BrokerOrderStatus.FullFilled)
                            ? "委託已成交" : "委託已刪單"
                    );
                }
                switch (newSt) {
                    case BrokerCancelState.WaittingOrderKey:
                    case BrokerCancelState.Sending:
                        //....... 已經正在刪單 ......
                        this.CancelState_ |= BrokerCancelState.ChgPri;
                        this.ChgNewPri_ = (ptype == OrderPType.Market) ? double.MinValue : newPrice;
                        this.ChgNewPtype = ptype;
                        break;
                    default:
                        //....... 無法刪單或刪單失敗 ...... 
                        break;
                }
            }
        }
        #endregion
        //==========================================================
        #region QueryOrder
#if DEBUG
        public uint LogOrderSeq;
#endif
        /// <summary>委託的下單庫存量(-=BUY/+=SELL/0=None)</summary>
        public int OrigBookingQuantity { get { return OrigBookingQuantity_; } }
        /// <summary>委託的剩餘下單庫存量(-=BUY/+=SELL/0=None)</summary>
        public int LeftBookingQuantity {
            get {
                int leftBookingQty = this.OrigBookingQuantity_;
                if (leftBookingQty == 0) return 0;
                if (this.FilledQuantity > 0) {
                    if (leftBookingQty > 0) {
                        leftBookingQty -= this.FilledQuantity;
                    }
                    else {
                        leftBookingQty += this.FilledQuantity;
                    }
                }
                return leftBookingQty;
            }
        }

        /// <summary>委託的下單庫存計量。</summary>
        /// <param name="invTable">庫存表。</param>
        public void AllocBooking(InventoryTable invTable) {
            if (invTable == null || !Tools.IsETypeExit(this.OrigEType_, this.Side_))
                return;
            this.OrigBookingQuantity_ = (this.Side_ == OrderSide.Buy)
                ? -this.OrigQuantity_ : this.OrigQuantity_;
            invTable.AdjBooking(this, OrigBookingQuantity_);
        }
        /// <summary>釋放委託的剩餘下單庫存。</summary>
        /// <param name="invTable">庫存表。</param>
        public void FreeBooking(InventoryTable invTable) {
            invTable.AdjBooking(this, -this.LeftBookingQuantity);
            this.OrigBookingQuantity_ = 0;
        }
        /// <summary>此筆訂單是否仍持續有效。</summary>
        public bool IsWorkingOrder {
            get {
                switch (this.OrderStatus_) {
                    case BrokerOrderStatus.Canceled:
                    case BrokerOrderStatus.Rejected:
                    case BrokerOrderStatus.FullFilled:
                    case BrokerOrderStatus.TDayChanged:
                        return false;
                }
                return true;
            }
        }
        /// <summary>剩餘委託量，計算方式為 (總委託量-取消量-成交量)。</summary>
        public int LeavesQty {
            get {
                if (this.OrderStatus_ == BrokerOrderStatus.Rejected) return 0;
                int leavesQty = this.OrigQuantity_ - this.CanceledQuantity_ - this.FilledQuantity_;
                if (leavesQty <= 0) return 0;
                return leavesQty;
            }
        }
        /// <summary>委託狀態</summary>
        public BrokerOrderStatus OrderStatus { get { return this.OrderStatus_; } }
        /// <summary>取消狀態</summary>
        public BrokerCancelState CancelState { get { return this.CancelState_; } }

        /// <summary>在結果異常或確定結果之前，需要檢查這是第幾次送出的單子。</summary>
        /// <param name="currentOrderNo">目前的委託編號，用來檢查這是第幾次送出的單子。</param>
        public BrokerResultType GuessCurrentResultType(string currentOrderNo) {
            if (this.OrderStatus_ >= BrokerOrderStatus.Submitted) {
                return BrokerResultType.AmendResult;
            }
            return (string.IsNullOrEmpty(currentOrderNo))
                ? BrokerResultType.NewOrderResult : BrokerResultType.NewOrderReport;
        }
        /// <summary>Leg1 的買賣別,(B=買,S=賣)。</summary>
        public string StrBSCode1 { get { return this.StrBSCode1_; } }
        /// <summary>Leg2 的買賣別,(B=買,S=賣)。</summary>
        public string StrBSCode2 { get { return this.StrBSCode2_; } }
        /// <summary>原始買賣別,(B=買,S=賣)。</summary>
        public string StrOrigBS { get { return this.StrOrigBS_; } }
        /// <summary>原始買賣別,(Buy=買,Sell=賣)。</summary>
        public Fenvivia.OrderSide Side { get { return this.Side_; } }

        /// <summary>委託數量。</summary>
        public int OrigQuantity { get { return this.OrigQuantity_; } }
        /// <summary>委託價格。</summary>
        public double OrigPrice { get { return this.OrigPrice_; } }
        /// <summary>委託止損價格。</summary>
        public double StpLmtPrice { get { return this.StpLmtPrice_; } }
        /// <summary>庫存種類。</summary>
        public InventoryKind InvKind { get { return this.InvKind_; } }
        /// <summary>委託單子屬性</summary>
        public OrderEType OrigEType {
            get { return OrigEType_; }
            protected set {
                OrigEType_ = value;
                switch (value) {
                    case OrderEType.StockGn:
                        this.InvKind_ = InventoryKind.StockGn;
                        break;
                    case OrderEType.StockCr:
                        this.InvKind_ = InventoryKind.StockCr;
                        break;
                    case OrderEType.StockDb:
                        this.InvKind_ = InventoryKind.StockDb;
                        break;
                    case OrderEType.SpcOpen:
                        //. 專屬組合開倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.SpcLongTd : InventoryKind.SpcShortTd;
                        break;
                    case OrderEType.SpcCloseYesterday:
                        //. 專屬組合昨倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.SpcShortYd : InventoryKind.SpcLongYd;
                        break;
                    case OrderEType.SpcCloseToday:
                        //. 專屬組合當倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.SpcShortTd : InventoryKind.SpcLongTd;
                        break;
                    case OrderEType.ArbOpen:
                        //. 套利組合開倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.ArbLongTd : InventoryKind.ArbShortTd;
                        break;
                    case OrderEType.ArbCloseYesterday:
                        //. 套利組合昨倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.ArbShortYd : InventoryKind.ArbLongYd;
                        break;
                    case OrderEType.ArbCloseToday:
                        //. 套利組合當倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.ArbShortTd : InventoryKind.ArbLongTd;
                        break;
                    case OrderEType.HdgOpen:
                        //. 保值組合開倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.HdgLongTd : InventoryKind.HdgShortTd;
                        break;
                    case OrderEType.HdgCloseYesterday:
                        //. 保值組合昨倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.HdgShortYd : InventoryKind.HdgLongYd;
                        break;
                    case OrderEType.HdgCloseToday:
                        //. 保值組合當倉平倉
                        this.InvKind_ = (Side_ == OrderSide.Buy)
                            ? InventoryKind.HdgShortTd : InventoryKind.HdgLongTd;
                        break;
                    default:
                        //. OrderEType.Auto, OrderEType.DayTrade, OrderEType.Entry, OrderEType.Exit, OrderEType.StockInvGn
                        this.InvKind_ = InventoryKind.Net;
                        break;
                }
            }
        }
        /// <summary>委託價格類型</summary>
        public OrderPType OrigPType { get { return OrigPType_; } }

        /// <summary>取消刪除數量。</summary>
        public int CanceledQuantity { get { return this.CanceledQuantity_; } }
        /// <summary>成交總金額。</summary>
        public double FilledAmount { get { return this.FilledAmount_; } }
        /// <summary>成交數量,FilledAmount/FilledQuantity  == 加權成交價。</summary>
        public int FilledQuantity {
            get { return this.FilledQuantity_; }
        }
        /// <summary>計算平均成交價格(成交量>0?FilledAmount/FilledQuantity:0.0)</summary>
        public double AvgFillPrice {
            get {
                if (this.FilledQuantity_ > 0) {
                    return this.FilledAmount_ / this.FilledQuantity_;
                }
                return 0;
            }
        }
        /// <summary>各家群組管理者的【委託單號】。broker回報成交時使用。</summary>
        public string OrderNo {
            get { return this.OrderNo_; }
            set { this.OrderNo_ = value.Trim(); }
        }

        /// <summary>結果碼</summary>
        public BrokerResultCode ResultCode { get { return this.ResultCode_; } }
        /// <summary>最後送單/刪單發生的訊息。</summary>
        public string LastMessage { get { return this.LastMessage_; } }
        /// <summary>最後該筆下單物件的回應時間。</summary>
        public string StrLastTime {
            get { return this.StrLastTime_; }
            set { this.StrLastTime_ = value.Trim(); }
        }
        #endregion
        //==========================================================
        #region AccRec/Symbol/Connection
        /// <summary>下單帳號。</summary>
        public AccRec AccRec { get { return this.AccRec_; } }
        public string BrokerSymbolKey { get { return this.BrokerSymbolKey_; } }
        public BrokerSymbol Symbol { get { return this.Symb_; } }
        /// <summary>目前連線。</summary>
        public BrokerConnection BrokerConnection {
            get {
                if (this.AccRec_ != null)
                    return this.AccRec_.BrokerConnection;
                return null;
            }
        }
        #endregion
        //==========================================================
        #region Persistent
        /// <summary>取得可以 Restore 還原此筆下單的字串。</summary>
        /// <returns></returns>
        public string GetPersistentString() {
            PersistentBuilder sb = new PersistentBuilder();
            sb.Append((int)APOrderPersistentType.BrokerOrder);
            sb.Append(((this.Owner_ == null) ? (string.Empty) : (this.Owner_.GetBrokerOrderOwnerID(this))));
            sb.Append(this.AccRec_.AccKey);
            sb.Append(this.TDayYYYYMMDD_);
            sb.Append(this.OrigOrderKey_);
            sb.Append(this.RestorerName);
            sb.Append(this.BrokerSymbolKey_);
            this.BuildPersistentString(sb);
            return sb.ToString();
        }

        /// <summary>還原下單案件。</summary>
        /// <param name="ps">存檔字串。</param>
        /// <returns></returns>
        public static BrokerOrder RestoreBrokerOrder(PersistentSplitter ps, GetBrokerOrderOwnerHandler GetBrokerOrderOwner) {
            APOrderPersistentType thisType = (APOrderPersistentType)ps.FetchInt(-1);
            if (thisType != APOrderPersistentType.BrokerOrder) return null;
            string ownerId = ps.FetchStr();
            IBrokerOrderOwner owner = GetBrokerOrderOwner.Invoke(ownerId);
            if (owner == null) return null;//. 找不到 Owner
            AccRec accRec = AccRec.FetchAccRec(ps.FetchStr());
            int tday = ps.FetchInt(0);
            string origKey = ps.FetchStr();
            BrokerOrder ret = accRec.TryGetBrokerOrder(tday, origKey);
            if (ret != null) {
                ret.Owner_ = owner;
            }
            else {
                BrokerOrderRestoreHandler proc;
                if (!Restorer_.TryGetValue(ps.FetchStr(), out proc))
                    return null;
                ret = proc.Invoke(owner, accRec, new BrokerSymbol(ps.FetchStr()), ps);
                if (ret != null) {
                    ret.TDayYYYYMMDD = tday;
                    ret.OrigOrderKey = origKey;
                    if (accRec.AccOrders_ != null) {
                        accRec.AccOrders_.AddBrokerOrder(ret);
                    }
                }
            }
            return ret;
        }
        /// <summary>由 GetPersistentString() 呼叫，衍生類別可再加入自己的欄位。</summary>
        public virtual void BuildPersistentString(PersistentBuilder sb) {
            sb.Append(this.TimeCreated_.ToBinary());
            sb.Append((int)(this.OrderStatus_));
            sb.Append(this.StrOrigBS_);
            sb.Append(this.StrBSCode1_);
            sb.Append(this.StrBSCode2_);
            sb.Append(this.OrigPrice_);
            sb.Append(this.StpLmtPrice_);
            sb.Append(this.OrigQuantity_);
            sb.Append((int)(this.OrigEType_));
            sb.Append(this.CanceledQuantity_);
            sb.Append(this.FilledQuantity_);
            sb.Append(this.FilledAmount_);
            sb.Append(this.OrderNo_);
            sb.Append(this.AmendOrderKey_);
            sb.Append((int)((long)this.ResultCode_));
            sb.Append(this.StrResultCode_);
            sb.Append(this.OrigBookingQuantity_);
            sb.Append((int)(this.CancelState_));
            sb.Append(this.StrLastTime_);
            sb.Append(this.LastMessage_);
        }
        /// <summary>由還原用的建構器呼叫，初始化回補下單物件。</summary>
        /// <param name="ps">存檔字串。</param>
        private void RestoreBrokerOrder(PersistentSplitter ps) {
            this.TimeCreated_ = DateTime.FromBinary(ps.FetchLong(0L));
            this.BrokerOrderSeq_ = FetchBrokerOrderSeq();
            this.OrderStatus_ = (BrokerOrderStatus)ps.FetchInt(0);
            this.StrOrigBS_ = ps.FetchStr();
            this.Side_ = (StrOrigBS_ == "B") ? (OrderSide.Buy) : (OrderSide.Sell);
            this.StrBSCode1_ = ps.FetchStr();
            this.StrBSCode2_ = ps.FetchStr();
            double.TryParse(ps.FetchStr(), out this.OrigPrice_);
            double.TryParse(ps.FetchStr(), out this.StpLmtPrice_);
            int.TryParse(ps.FetchStr(), out this.OrigQuantity_);
            this.OrigEType = (OrderEType)ps.FetchInt(0);
            int.TryParse(ps.FetchStr(), out this.CanceledQuantity_);
            int.TryParse(ps.FetchStr(), out this.FilledQuantity_);
            double.TryParse(ps.FetchStr(), out this.FilledAmount_);
            this.OrderNo_ = ps.FetchStr();
            this.AmendOrderKey_ = ps.FetchStr();
            this.ResultCode_ = (BrokerResultCode)ps.FetchInt(0);
            this.StrResultCode_ = ps.FetchStr();
            int.TryParse(ps.FetchStr(), out this.OrigBookingQuantity_);
            this.CancelState_ = (BrokerCancelState)ps.FetchInt(0);
            this.StrLastTime_ = ps.FetchStr();
            this.LastMessage_ = ps.FetchStr();
        }

        /// <summary>恢復資料用的 Handler 登錄清單。</summary>
        private static SortedList<string, BrokerOrderRestoreHandler> Restorer_ = new SortedList<string, BrokerOrderRestoreHandler>();
        /// <summary>註冊還原下單物件用的 Handler。</summary>
        /// <returns></returns>
        public static bool AddRestorer(string restorerName, BrokerOrderRestoreHandler restorer) {
            if (Restorer_.ContainsKey(restorerName)) {
                //. 此種 Restorer 已經存在。
                return false;
            }
            Restorer_.Add(restorerName, restorer);
            return true;
        }
        #endregion
        //==========================================================
        /// <summary>取得成交金額。</summary>
        /// <param name="strMatchQty">成交數量</param>
        /// <param name="strAvgPrice">成交均價。</param>
        /// <param name="matchQuantity">成交數量</param>
        /// <param name="matchAmount">計算方式是 均價*數量</param>
        public static void CalcMatchAmount(string strMatchQty, string strAvgPrice, out int matchQuantity, out double matchAmount) {
            int.TryParse(strMatchQty, out matchQuantity);
            double matchAvg;
            double.TryParse(strAvgPrice, out matchAvg);
            matchAmount = matchAvg * matchQuantity;
        }

    }
}
