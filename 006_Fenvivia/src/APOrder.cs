/*
 * Tracks one application order that is carried out through one or more broker orders, and adds up
 * their working, submitted, filled, canceled and rejected quantities into a single status. Callers
 * construct it, add broker orders with CreateNewBrokerOrder, close the set with
 * CreateNewBrokerOrderEnd, then call SendNewBrokerOrder. Broker orders report back through the
 * IBrokerOrderOwner callbacks, which update the counters and forward each event to the owning
 * APOrderOwner with a flag saying whether the order as a whole changed. Several gates compare
 * OrderStatus_ with >=, so the declared order of APOrderStatus values decides which steps are
 * still allowed. GetPersistentString and the Restore methods write and read the same field
 * sequence.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
    //-------------------------------------------------- class APOrder
    public sealed class APOrder : IBrokerOrderOwner, IDisposable
    {
        /// <summary>
        /// Stamped with local time at construction; RestoreNewAPOrder puts back the saved value
        /// afterwards.
        /// </summary>
        DateTime TimeCreated_ = DateTime.Now;
        /// <summary>
        /// Starts at DateTime.MaxValue; this class only stores it and exposes it through
        /// TimeToChgMarket.
        /// </summary>
        DateTime TimeToChgMarket_ = DateTime.MaxValue;
        /// <summary>
        /// double.MaxValue serves as the unset marker: fill reports use OrigPrice while it is still
        /// MaxValue, and this price otherwise.
        /// </summary>
        double BfBetterPrice_ = double.MaxValue;

        /// <summary>
        /// Sets StrikePrice to zero on the caller's order through the ref before storing it, and
        /// gives every instance a fresh GUID-based AppOrderKey.
        /// </summary>
        public APOrder(APOrderOwner owner, int apOrderID, ref SNewOrder SOrder, APOrderType orderType)
        {
            SOrder.StrikePrice = 0;
            this.Owner_ = owner;
            this.APOrderID_ = apOrderID;
            this.OrigOrder_ = SOrder;
            this.OrderType_ = orderType;
            this.appOrderkey_ = GetShortGuid(); 
        }
        /// <summary>
        /// Detaches every broker order: its connection, when it has one, is told the broker order
        /// was disposed, and its owner is then set to null. Nothing happens when no broker order
        /// was ever added.
        /// </summary>
        public void Dispose()
        {
            if (this.BrokerOrders_ != null)
            {
                foreach (BrokerOrder border in this.BrokerOrders_)
                {
                    BrokerConnection conn = border.BrokerConnection;
                    if (conn != null)
                        conn.InternalBrokerOrderDisposed(border);
                    border.SetBrokerOrderOwner(null);
                }
            }
        }

        /// <summary>
        /// Called by APOrderOwner.SwapAPOrders when whole order lists move from one owner to
        /// another.
        /// </summary>
        internal void ChangeOwner(APOrderOwner owner)
        {
            this.Owner_ = owner;
        }
        public int APOrderID
        {
            get { return this.APOrderID_; }
            set { this.APOrderID_ = value; }
        }
        public DateTime TimeCreated
        {
            get { return this.TimeCreated_; }
        }
        public APOrderOwner Owner
        {
            get { return this.Owner_; }
        }
        public SNewOrder OrigOrder
        {
            get { return this.OrigOrder_; }
            set { this.OrigOrder_ = value; }
        }
        public APOrderType APOrderType
        {
            get { return this.OrderType_; }
        }
        public OrderSide Side
        {
            get { return this.OrigOrder_.Side_; }
        }
        public string APSymbolID
        {
            get { return this.OrigOrder_.APSymbolID_; }
        }
        public int BrokerOrdersCount
        {
            get { return this.BrokerOrders_ != null ? this.BrokerOrders_.Count : 0; }
        }
        public List<BrokerOrder> BrokerOrders
        {
            get { return this.BrokerOrders_; }
        }
        public int APFilledQuantity
        {
            get { return this.APFilledQuantity_; }
        }
        public double AvgFillPrice
        {
            get { return this.AvgFillPrice_; }
        }
        public double LastFillPrice
        {
            get { return this.LastFillPrice_; }
        }
        public int CanceledQuantity
        {
            get { return this.CanceledQuantity_; }
        }
        public int RejectQuantity
        {
            get { return this.RejectQuantity_; }
        }
        public int WorkQuantity
        {
            get { return this.WorkQuantity_; }
        }
        /// <summary>
        /// Quantity still open at the brokers, e.g. work 10 with 3 filled and 2 canceled leaves 5.
        /// </summary>
        public int WorkLeavesQty
        {
            get { return this.WorkQuantity_ - this.WorkFilledQuantity_ - this.CanceledQuantity_; }
        }
        /// <summary>
        /// A Disabled order counts as working until its status is Canceled, even when it has no
        /// leaves quantity.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return this.WorkLeavesQty > 0
                    || (this.OrderType_ == APOrderType.Disabled && this.OrderStatus_ != APOrderStatus.Canceled)
                    ;
            }
        }
        public int OrigQuantity
        {
            get { return this.OrigOrder_.Quantity_; }
        }
        public double OrigPrice
        {
            get { return this.OrigOrder_.Price_; }
        }
        public OrderPType OrigPType
        {
            get { return this.OrigOrder_.PType_; }
        }
        public OrderEType OrigEType
        {
            get { return this.OrigOrder_.EType_; }
        }
        public APOrderStatus OrderStatus
        {
            get { return this.OrderStatus_; }
        }
        public string LastMessage
        {
            get { return this.LastMessage_; }
        }
        public double BfBetterPrice
        {
            get { return this.BfBetterPrice_; }
            set { this.BfBetterPrice_ = value; }
        }
        public double StopLimitPrice
        {
            get { return this.OrigOrder_.StopLimitPrice_; }
            set { this.OrigOrder_.StopLimitPrice_ = value; }
        }

        /// <summary>
        /// Raised by ChgPri(SNewOrder) and ChgOrder; cleared only when BrokerOrderCanceledForChgPri
        /// counts chgPriBorderCount down to zero.
        /// </summary>
        public bool IsChgByMC
        {
            get { return IsChgByMC_; }
        }
        public bool IsCanceledNoFilled
        {
            get { return IsCanceledNoFilled_; }
            set { IsCanceledNoFilled_ = value; }
        }
        /// <summary>
        /// Only stored by ChgOrder; nothing in this class acts on it.
        /// </summary>
        public int AfterChgQty
        {
            get { return afterChgQty_; }
        }
        public SNewOrder AfterChgSOrder
        {
            get { return afterChgSOrder_; }
        }
        public bool IsEntryTypeBySrc
        {
            get { return this.isEntryTypeBySrc_; }
            set { this.isEntryTypeBySrc_ = value; }
        }
        public string AppOrderKey
        {
            get { return this.appOrderkey_; }
        }

        public bool IsRptDealOnSubmitted
        {
            get { return this.IsRptDealOnSubmitted_; }
            set { this.IsRptDealOnSubmitted_ = value; }
        }
        public bool IsRptSubmittedOnSending
        {
            get { return this.IsRptSubmittedOnSending_; }
            set { this.IsRptSubmittedOnSending_ = value; }
        }
        public DateTime TimeToChgMarket
        {
            get { return this.TimeToChgMarket_; }
            set { this.TimeToChgMarket_ = value; }
        }

        //-------------------------------------------------- 修改委託
        public void ChgPri(OrderPType ptype, double newPrice)
        {
            // Only broker orders with CancelState NoCancel are asked to reprice, and each request
            // is also sent to the owner as an information message. Does nothing while the order
            // has no broker orders.
            if (this.BrokerOrders_ != null)
                foreach (BrokerOrder border in this.BrokerOrders_)
                    if (border.CancelState == BrokerCancelState.NoCancel)
                    {
                        border.ChgPri(ptype, newPrice);
                        Owner.OnOrderMessage(this, border, MessageLevel.Information,
                            string.Format(" border.ChgPri({0},{1})", ptype, newPrice)
                            );
                    }
        }

        /// <summary>
        /// Replaces OrigOrder_ with the new terms and asks each uncanceled broker order to reprice,
        /// counting the requests in chgPriBorderCount. The counter is added to, not reset, and
        /// BrokerOrderCanceledForChgPri counts it back down.
        /// </summary>
        public void ChgPri(SNewOrder sorder) // by MC_Kernel's special logic ...
        {
            IsChgByMC_ = true;
            this.OrigOrder_ = sorder;
            if (this.BrokerOrders_ != null)
                foreach (BrokerOrder border in this.BrokerOrders_)
                    if (border.CancelState == BrokerCancelState.NoCancel)
                    {
                        border.ChgPri(sorder.PType_, sorder.Price_);
                        this.chgPriBorderCount ++;
                    }
        }
        /// <summary>
        /// Only records the requested quantity and terms and raises IsChgByMC_; no broker order is
        /// touched here.
        /// </summary>
        public void ChgOrder(SNewOrder sorder, int chgQty_) // by MC_Kernel's special logic ...
        {
            IsChgByMC_ = true;
            this.afterChgQty_ = chgQty_;
            this.afterChgSOrder_ = sorder;
        }
        
        //-------------------------------------------------- Persistent..
       public static BrokerOrder RestoreBrokerOrder(PersistentSplitter ps, GetBrokerOrderOwnerHandler GetBrokerOrderOwner)
        {
            // The owner lookup resolves the saved owner ID to its APOrder, which gets the broker
            // order appended to its list. WorkQuantity_ is left alone because the APOrder's own
            // saved line already carries the counters.
            BrokerOrder border = BrokerOrder.RestoreBrokerOrder(ps, GetBrokerOrderOwner);
            if (border != null)
            {
                APOrder apOrder = border.BrokerOrderOwner as APOrder;
                if (apOrder != null)
                {
                    if (apOrder.BrokerOrders_ == null)
                        apOrder.BrokerOrders_ = new System.Collections.Generic.List<BrokerOrder>();
                    apOrder.BrokerOrders_.Add(border);
                }
            }
            return border;
        }

        public CreateBrokerOrderResult CreateNewBrokerOrder(
            BrokerOrderCreater creater, AccRec accRec, BrokerSymbol bsymb
            , OrderPType ptype, double pri, int qty, OrderEType etype)
        {
            // Broker orders can be added only before sending starts; from Sending onward nothing
            // is created.
            if (this.OrderStatus_ >= APOrderStatus.Sending) return CreateBrokerOrderResult.NotAllowedNow;

            CreateBrokerOrderResult errCode;
            BrokerOrder border = creater.CreateBrokerOrder(this, accRec, bsymb, ptype, pri, qty, etype, 
                out errCode);
            // On failure the creator's error code goes back to the caller and no counter changes.
            if (border == null) return errCode;

            if (this.BrokerOrders_ == null) this.BrokerOrders_ = new System.Collections.Generic.List<BrokerOrder>();
            this.BrokerOrders_.Add(border);
            // WorkQuantity_ grows by each broker order's own quantity, so split parts add up:
            // orders of 3 and 2 give a work quantity of 5.
            this.WorkQuantity_ += border.OrigQuantity;
            return CreateBrokerOrderResult.Success;
        }
        public APOrderStatus CreateNewBrokerOrderEnd(ref string msgReject)
        {
            // A status at or past Canceled is final and is returned unchanged.
            if (this.OrderStatus_ >= APOrderStatus.Canceled)
                return this.OrderStatus_;

            // With no broker order, or no positive work quantity, the whole original quantity is
            // rejected; the default message is filled in only when the caller passed none.
            if (this.BrokerOrdersCount == 0 || this.WorkQuantity_ <= 0)
            {
                if (string.IsNullOrEmpty(msgReject))
                    msgReject = "帳戶不支援此下單商品??";
                this.RejectQuantity_ = this.OrigQuantity;
                return this.OrderStatus_ = APOrderStatus.Rejected;
            }

            // Otherwise the order is ready for SendNewBrokerOrder.
            return this.OrderStatus_ = APOrderStatus.BrokerOrdersReady;
        }
        public bool SetReject(string msgReject)
        {
            // Refused from Submitted onward. It rejects WorkQuantity_, not OrigQuantity; Load uses
            // this on restored Holding orders.
            if (this.OrderStatus_ >= APOrderStatus.Submitted) return false;

            this.LastMessage_ = msgReject;
            this.RejectQuantity_ = this.WorkQuantity_;
            this.OrderStatus_ = APOrderStatus.Rejected;

            return true;
        }

        public bool SendNewBrokerOrder(InventoryTable invTable, out string msgReject)
        {
            if (this.OrderStatus_ >= APOrderStatus.Submitted)
            {
                msgReject = "委託已處置過,無法傳送!";
                return false;
            }

            // Status becomes Sending before the loop. A reject callback that sets Rejected during
            // the loop makes the check below report failure with the last message.
            this.OrderStatus_ = APOrderStatus.Sending;
            foreach (BrokerOrder border in this.BrokerOrders_)
            {
                // A failed send only leaves its message in LastMessage_; the remaining broker
                // orders are still sent.
                if (border.InternalSendNewOrder(invTable, out msgReject))
                    Owner_.OnOrderMessage(this, border, MessageLevel.Information, "券商委託傳送中...");
                else
                    this.LastMessage_ = msgReject;
            }
            // Only an overall Rejected status counts as failure; one failed broker order among
            // several does not by itself make this return false.
            if (this.OrderStatus_ == APOrderStatus.Rejected)
            {
                msgReject = this.LastMessage_;
                return false;
            }
            msgReject = string.Empty;
            return true;
        }

        internal BrokerCancelState InternalSendCancel()
        {
            // With no broker orders the cancel is done locally: the whole original quantity is
            // canceled and the owner told once. Repeated calls skip the update but still return
            // Canceled.
            if (this.BrokerOrders_ == null)
            {
                if (this.OrderStatus_ != APOrderStatus.Canceled)
                {
                    this.CanceledQuantity_ = this.OrigQuantity;
                    this.OrderStatus_ = APOrderStatus.Canceled;
                    this.LastMessage_ = "Internal Canceled";
                    Owner_.OnOrderCanceled(true, this, null, this.OrigQuantity);
                }
                return BrokerCancelState.Canceled;

            }

            // The states returned by all broker orders are OR-ed together, so result carries every
            // flag any of them set.
            BrokerCancelState result = 0;
            foreach (BrokerOrder border in this.BrokerOrders_)
                result |= border.SendCancel();

            // When nothing is left open (e.g. work 10, filled 7, canceled 3) the order reports
            // Canceled whatever the broker states were.
            return this.WorkQuantity_ > this.WorkFilledQuantity_ + this.CanceledQuantity_
                ? result : BrokerCancelState.Canceled;
        }

        /// <summary>
        /// Returns false without notifying once the status is Canceled or later; otherwise it
        /// notifies the owner with isAPOrderChanged true on every call, repeats included.
        /// </summary>
        private bool SetSubmitted(BrokerOrder border)
        {
            if (this.OrderStatus_ >= APOrderStatus.Canceled /* .Canceled .Failed .Rejected .FullFilled*/)
                return false;

            this.OrderStatus_ = APOrderStatus.Submitted;
            Owner_.OnOrderSubmitted(true, this, border);
            return true;
        }

        string IBrokerOrderOwner.GetBrokerOrderOwnerID(BrokerOrder border)
        {
            // Gives "traderID-orderID", e.g. 12-345, which TryParseBrokerOrderOwnerID splits again
            // when broker orders are reloaded.
            return string.Format("{0}-{1}", Owner_.APTraderID, this.APOrderID_);
        }
        public static bool TryParseBrokerOrderOwnerID(string ownerid, out int apTraderID, out int apOrderID)
        {
            int idx = ownerid.IndexOf('-');
            // A missing dash, or a dash as the first character, yields zero for both IDs.
            if (idx <= 0)
            {
                apTraderID = apOrderID = 0;
                return false;
            }
            return int.TryParse(ownerid.Substring(0, idx), out apTraderID)
                | int.TryParse(ownerid.Substring(idx + 1), out apOrderID);
        }

        void IBrokerOrderOwner.BrokerOrderReject(BrokerOrder border)
        {
            // A rejected broker order moves its whole quantity from work to reject.
            this.RejectQuantity_ += border.OrigQuantity;
            this.WorkQuantity_ -= border.OrigQuantity;

            // isGotoEnd tells the owner whether the APOrder as a whole changed.
            bool isGotoEnd = false;

            // When nothing is left working the order becomes Rejected and reports a change only
            // the first time; a repeat reject on an already rejected order reports none. While
            // other parts still work, a Group order with any reject stops its trader, using the
            // broker order's message as the reason.
            if (this.WorkQuantity_ <= 0)
            {
                if (this.OrderStatus_ == APOrderStatus.Rejected)
                    isGotoEnd = false;
                else
                {
                    isGotoEnd = true;
                    this.OrderStatus_ = APOrderStatus.Rejected;
                }
            }
            else if (this.OrderType_ == APOrderType.Group && this.RejectQuantity_ > 0)
                Owner_.StopTrader(this, LastMessage_ = string.Format("部份委託失敗({0}), 拒絕此Trader後續委託!", border.LastMessage));

            Owner_.OnOrderReject(isGotoEnd, this, border);
        }
        private void CheckRptDealOnSubmitted(BrokerOrder border)
        {
            // Runs only in report-deal-on-submit mode and only while nothing has filled yet.
            if (!this.IsRptDealOnSubmitted_) return;
            if (this.WorkFilledQuantity_ > 0) return;

            // Marks the broker order's time text as an assumed fill, then sets isRptSubmitted so
            // that BrokerOrderFilled accepts this one synthetic fill: the submitted quantity at
            // BfBetterPrice_, or at OrigPrice while that is unset. E.g. 5 submitted at 100 reports
            // 5 filled for 500.
            border.StrLastTime = "--:--:-- 委託成功時虛擬成交(請另外檢查是否成交)"; // Last time...
            this.isRptSubmitted = true;
            ((IBrokerOrderOwner)this).BrokerOrderFilled(border, this.SubmittedQuantity_,
                this.SubmittedQuantity_ * (this.BfBetterPrice_ == double.MaxValue ? this.OrigPrice : this.BfBetterPrice_)
                );
        }
        void IBrokerOrderOwner.BrokerOrderSubmitted(BrokerOrder border)
        {
            // SubmittedQuantity_ accumulates across broker orders. Only when it reaches
            // WorkQuantity_ and SetSubmitted succeeds is the order submitted and the
            // synthetic-fill check run. Otherwise the owner gets a no-change notice, e.g. after
            // the first of two broker orders of 3 and 2 (3 < 5).
            if ((this.SubmittedQuantity_ += border.OrigQuantity) >= this.WorkQuantity_ && this.SetSubmitted(border))
                this.CheckRptDealOnSubmitted(border);
            else
                Owner_.OnOrderSubmitted(false, this, border);
        }
        void IBrokerOrderOwner.BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisFilledAmount)
        {
            // Zero or negative fills are ignored.
            if (thisFilled <= 0)
                return;
            // In report-on-submit mode real fills are dropped until the synthetic fill has been
            // let through, and any fill after the first counted one is dropped, so the synthetic
            // fill stands alone.
            if (this.IsRptDealOnSubmitted_ && !this.isRptSubmitted) // RptDealOnSubmitted.delayre_rpt.
                return;
            if (this.IsRptDealOnSubmitted_ && this.WorkFilledQuantity_ > 0) // raw data might be rptFilled again ...
                return;

            this.WorkFilledQuantity_ += thisFilled;
            this.WorkFilledAmount_ += thisFilledAmount;

            // Covers fills that arrive before any submitted report; it has no effect once the
            // status is final.
            this.SetSubmitted(border);

            // Fills are compared with what remains after cancels: work 10 and canceled 4 means 6
            // fills complete the order.
            bool completed = this.WorkFilledQuantity_ >= this.WorkQuantity_ - this.CanceledQuantity_;
            // Every type that includes the Single flag keeps APFilledQuantity_ equal to the actual
            // fills.
            if ((this.OrderType_ & APOrderType.Single) == APOrderType.Single)
            {
                this.APFilledQuantity_ = this.WorkFilledQuantity_;
                // A plain Single order gets a volume-weighted average. 2 at 100 then 3 at 105
                // gives 515 / 5 = 103, with a last price of 105.
                if (this.OrderType_ == APOrderType.Single)
                {
                    this.AvgFillPrice_ = this.WorkFilledAmount_ / this.WorkFilledQuantity_;
                    this.LastFillPrice_ = thisFilledAmount / thisFilled;
                    // For a market order of an APTrader whose PriceMultiple is not 1, outside
                    // report-on-submit mode, both prices are divided by that multiple.
                    if (this.Owner is APTrader && (this.Owner_ as APTrader).PriceMultiple != 1 && !this.IsRptDealOnSubmitted) // trader's orderRes ..
                        if (this.OrigPType == OrderPType.Market)
                        {
                            this.AvgFillPrice_ /= (this.Owner_ as APTrader).PriceMultiple;
                            this.LastFillPrice_ /= (this.Owner_ as APTrader).PriceMultiple;
                        }
                }
                else
                {
                    // Other Single-flag types report BfBetterPrice_, or OrigPrice, as both prices.
                    // A zero amount is replaced by OrigPrice times the fill before it goes to the
                    // owner.
                    this.AvgFillPrice_ = this.LastFillPrice_ = this.BfBetterPrice_ == double.MaxValue ? this.OrigPrice : this.BfBetterPrice_;
                    if (thisFilledAmount == 0)
                        thisFilledAmount = this.OrigPrice * thisFilled;
                }
                this.OrderStatus_ = completed ? APOrderStatus.FullFilled : APOrderStatus.PartFilled;
            }
            else // AS_Trader
            {
                // Group-style orders always report BfBetterPrice_, or OrigPrice when it is unset.
                this.AvgFillPrice_ = this.LastFillPrice_ = this.BfBetterPrice_ == double.MaxValue ? this.OrigPrice : this.BfBetterPrice_;
                // GroupLoose treats its first fill, even a partial one, as filling the whole
                // original quantity, and reports later fills as no change. Other group types
                // report partial fills as no change until they are completed.
                if (this.OrderType_ == APOrderType.GroupLoose)
                {
                    if (this.APFilledQuantity_ > 0)
                    {
                        Owner_.OnOrderFilled(false, this, border, thisFilled, thisFilledAmount);
                        return;
                    }
                }
                else if (!completed)
                {
                    Owner_.OnOrderFilled(false, this, border, thisFilled, thisFilledAmount);
                    return;
                }
                this.APFilledQuantity_ = this.OrigQuantity;
                this.OrderStatus_ = APOrderStatus.FullFilled;
            }
            Owner_.OnOrderFilled(true, this, border, thisFilled, thisFilledAmount);
        }
        void IBrokerOrderOwner.BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri)
        {
            // Repricing is cancel-and-replace: the canceled quantity is reissued as a new broker
            // order with the new price type and price.
            border = border.CreateChgPriOrder((uint)thisCanceled, ptype, newPri);
            // Message text is the price type name, followed by :price unless the type is Market,
            // and by /stop-limit price for StopLimit.
            string sPri = ptype.ToString();
            if (ptype != OrderPType.Market)
            {
                sPri += string.Format(":{0}", newPri);
                if (ptype == OrderPType.StopLimit)
                    sPri += string.Format("/{0}", this.OrigOrder.StopLimitPrice_);
            }
            // When no replacement can be built, the quantity is handled as an ordinary cancel.
            if (border == null)
            {
                this.Owner_.OnOrderMessage(this, border, MessageLevel.Error,
                    string.Format("ChgPri:Fail: cannot create new broker order(${0}x{1})", sPri, thisCanceled));
                ((IBrokerOrderOwner)this).BrokerOrderCanceled(border, thisCanceled);
            }
            else
            {
                this.Owner_.OnOrderMessage(this, border, MessageLevel.Information,
                    string.Format("ChgPri: sending new...(${0}x{1})", sPri, thisCanceled));

                // SubmittedQuantity_ drops by the replaced quantity, ready for the replacement's
                // own submitted report. WorkQuantity_ stays because the same quantity stays
                // working.
                this.SubmittedQuantity_ -= thisCanceled;
                this.BrokerOrders_.Add(border);

                string msgReject;
                // The replacement is sent without an inventory table, and its reject text is not
                // checked here.
                border.InternalSendNewOrder(null, out msgReject);
            }

            // Each callback counts down one repricing request; at zero or below IsChgByMC_ is
            // cleared.
            this.chgPriBorderCount--;
            if (this.chgPriBorderCount <= 0 && this.IsChgByMC_)
                this.IsChgByMC_ = false;
        }
        void IBrokerOrderOwner.BrokerOrderCanceled(BrokerOrder border, int thisCanceled)
        {
            if (thisCanceled <= 0)
                return;
            // The previous total lets GroupLoose tell its first cancel from later ones.
            int oldCanceledQty = this.CanceledQuantity_;
            this.CanceledQuantity_ += thisCanceled;

            // Once cancels cover everything unfilled (work 10 and filled 4, so cancels reach 6)
            // the order ends Canceled, with the type-specific exceptions below.
            if (this.CanceledQuantity_ >= this.WorkQuantity_ - this.WorkFilledQuantity_)
            {
                switch (this.OrderType_)
                {
                    // A Group order with some fills stops its trader, unless timeToCanceled is
                    // set.
                    case APOrderType.Group:
                        if(this.WorkFilledQuantity_ > 0 && !this.timeToCanceled )
                            Owner_.StopTrader(this, LastMessage_ = "[群組單]部分成交,部分刪單: 拒絕後續委託!");
                        break;
                    // A GroupLoose order with fills reports the cancel as no change and keeps its
                    // status.
                    case APOrderType.GroupLoose:
                        if (this.WorkFilledQuantity_ > 0)
                        {
                            Owner_.OnOrderCanceled(false, this, border, thisCanceled);
                            return;
                        }
                        break;
                }
                this.OrderStatus_ = APOrderStatus.Canceled;
            }
            // Group reports a change only at full cancel when timeToCanceled is not set;
            // GroupLoose only on its first cancel; every other type reports each cancel as a
            // change.
            if (this.OrderType_ == APOrderType.Group)
            {
                if (this.CanceledQuantity_ >= this.WorkQuantity_ - this.WorkFilledQuantity_ && !this.timeToCanceled)
                    Owner_.OnOrderCanceled(true, this, border, thisCanceled);
                else
                    Owner_.OnOrderCanceled(false, this, border, thisCanceled);
            }
            else if (this.OrderType_ == APOrderType.GroupLoose)
            {
                if (oldCanceledQty <= 0)
                    Owner_.OnOrderCanceled(true, this, border, thisCanceled);
                else
                    Owner_.OnOrderCanceled(false, this, border, thisCanceled);
            }
            else
                Owner_.OnOrderCanceled(true, this, border, thisCanceled);
        }

        void IBrokerOrderOwner.BrokerOrderMessage(BrokerOrder border, MessageLevel messageLevel, string message)
        {
            this.Owner_.OnOrderMessage(this, border, messageLevel, message);
        }
        public void SetOrderMessage(MessageLevel messageLevel, string message)
        {
            // The message is kept as LastMessage_ and sent without a broker order.
            this.Owner_.OnOrderMessage(this, null, messageLevel, this.LastMessage_ = message);
        }

        void IBrokerOrderOwner.BrokerTDayChanged(BrokerOrder border, int thisWorkingQty)
        {
            // Quantity still working at a trading-day change leaves WorkQuantity_. If the order is
            // then no longer working it ends as TDayChanged, with work set to zero.
            this.WorkQuantity_ -= thisWorkingQty;
            bool isEnd = this.IsWorking == false;
            if (isEnd)
            {
                this.WorkQuantity_ = 0;
                this.OrderStatus_ = APOrderStatus.TDayChanged;
            }
            // A Group order with fills and some expired quantity stops its trader.
            if (this.OrderType_ == APOrderType.Group && this.WorkFilledQuantity_ > 0 && thisWorkingQty > 0)
                Owner_.StopTrader(this, LastMessage_ = "[群組單]部分成交,部分已過期: 拒絕後續委託!");

            // isEnd tells the owner whether the order ended; APOrderHandler disposes the order in
            // that case.
            Owner_.OnOrderTDayChanged(isEnd, this, border, thisWorkingQty);
        }
        //---
        public string GetPersistentString(APOrderPersistentType ptype)
        {
            // Layout: type, ID and creation time; then the order terms, for FullOrder only; then
            // counters and status unless the type is Holding or Disabled; and LastMessage_ last.
            PersistentBuilder sb = new PersistentBuilder();
            sb.Append((int)ptype);
            sb.Append(this.APOrderID_);
            sb.Append(this.TimeCreated_.ToBinary());

            // Order identity and original terms are written only for the FullOrder record type;
            // RestoreNewAPOrder reads them back in this same order.
            if (ptype == APOrderPersistentType.FullOrder)
            {
                sb.Append((int)this.OrderType_);
                sb.Append(this.OrigOrder_.Acc_ != null ? this.OrigOrder_.Acc_.AccKey : string.Empty);
                sb.Append(this.OrigOrder_.Symbol_ != null ? this.OrigOrder_.Symbol_.GetPersistentString() : string.Empty);
                sb.Append((int)this.OrigOrder_.Side_);
                sb.Append((int)this.OrigOrder_.PType_);
                sb.Append(this.OrigOrder_.Price_);
                sb.Append(this.OrigOrder_.Quantity_);
                sb.Append((int)this.OrigOrder_.EType_);
                sb.Append(this.OrigOrder_.FromEntryAPOrderID_);
                sb.Append(this.isEntryTypeBySrc_.ToString());
            }

            // Holding and Disabled orders save no counters; RestoreAPOrder skips the same fields
            // for those types, so both switches must change together.
            switch (this.OrderType_)
            {
                default:
                    sb.Append(this.WorkQuantity_);
                    sb.Append(this.WorkFilledQuantity_);
                    sb.Append(this.WorkFilledAmount_);
                    sb.Append(this.CanceledQuantity_);
                    sb.Append(this.RejectQuantity_);
                    sb.Append(this.SubmittedQuantity_);
                    sb.Append(this.APFilledQuantity_);
                    sb.Append(this.AvgFillPrice_);
                    sb.Append(this.LastFillPrice_);
                    sb.Append((int)this.OrderStatus_);
                    sb.Append(this.isEntryTypeBySrc_.ToString());
                    break;
                case APOrderType.Holding:
                case APOrderType.Disabled:
                    break;
            }
            sb.Append(this.LastMessage_);
            return sb.ToString();
        }
        /// <summary>
        /// Reads the two leading fields, with -1 when a field is missing. Load uses the type to
        /// tell APOrder lines from BrokerOrder lines.
        /// </summary>
        public static APOrderPersistentType RestoreAPOrder(PersistentSplitter ps, out int apOrderID)
        {
            APOrderPersistentType ptype = (APOrderPersistentType)ps.FetchInt(-1);
            apOrderID = ps.FetchInt(-1);
            return ptype;
        }
        public static APOrder RestoreNewAPOrder(APOrderOwner owner, int apOrderID,
            PersistentSplitter ps)
        {
            // Fields are read in exactly the order GetPersistentString writes them for FullOrder,
            // starting after the type and ID that RestoreAPOrder already took.
            DateTime time = DateTime.FromBinary(ps.FetchLong(0L));
            SNewOrder sorder = new SNewOrder();
            APOrderType ot = (APOrderType)ps.FetchInt(0);
            string psAccKey = ps.FetchStr();
            // An empty account key leaves Acc_ null.
            sorder.Acc_ = string.IsNullOrEmpty(psAccKey) ? null : AccRec.FetchAccRec(psAccKey);
            sorder.Symbol_ = SymbolOrderKey.RestorePersistent(ps.FetchStr());
            sorder.Side_ = (OrderSide)ps.FetchInt(0);
            sorder.PType_ = (OrderPType)ps.FetchInt(0);
            // A field that does not parse leaves 0.
            double.TryParse(ps.FetchStr(), out sorder.Price_);
            int.TryParse(ps.FetchStr(), out sorder.Quantity_);
            sorder.EType_ = (OrderEType)ps.FetchInt(0);
            int.TryParse(ps.FetchStr(), out sorder.FromEntryAPOrderID_);
            // The constructor zeroes StrikePrice and makes a new AppOrderKey; the saved creation
            // time is put back right after.
            APOrder apOrder = new APOrder(owner, apOrderID, ref sorder, ot);
            // This is the first stored copy of the flag; RestoreAPOrder reads the second copy for
            // types that have counters.
            bool.TryParse(ps.FetchStr(), out apOrder.isEntryTypeBySrc_);
            apOrder.TimeCreated_ = time;

            RestoreAPOrder(apOrder, ps);

            return apOrder;
        }
        public static void RestoreAPOrder(APOrder apOrder,
            PersistentSplitter ps)
        {
            // Mirrors the counter block of GetPersistentString; Holding and Disabled orders read
            // only the message.
            switch (apOrder.OrderType_)
            {
                default:
                    int.TryParse(ps.FetchStr(), out apOrder.WorkQuantity_);
                    int.TryParse(ps.FetchStr(), out apOrder.WorkFilledQuantity_);
                    double.TryParse(ps.FetchStr(), out apOrder.WorkFilledAmount_);
                    int.TryParse(ps.FetchStr(), out apOrder.CanceledQuantity_);
                    int.TryParse(ps.FetchStr(), out apOrder.RejectQuantity_);
                    int.TryParse(ps.FetchStr(), out apOrder.SubmittedQuantity_);
                    int.TryParse(ps.FetchStr(), out apOrder.APFilledQuantity_);
                    double.TryParse(ps.FetchStr(), out apOrder.AvgFillPrice_);
                    double.TryParse(ps.FetchStr(), out apOrder.LastFillPrice_);
                    apOrder.OrderStatus_ = (APOrderStatus)ps.FetchInt(0);
                    bool.TryParse(ps.FetchStr(), out apOrder.isEntryTypeBySrc_);
                    break;
                case APOrderType.Holding:
                case APOrderType.Disabled:
                    break;
            }
            apOrder.LastMessage_ = ps.FetchStr();
        }
        private string GetShortGuid()
        {
            // Base-64 of the 16 GUID bytes: 24 characters ending in "==".
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        }
        #region fields
        private APOrderOwner Owner_;
        private APOrderType OrderType_;
        private SNewOrder OrigOrder_; // price record by user view.
        private int APOrderID_;
        /// <summary>
        /// Total of working broker-order quantity; rejects and trading-day changes take their parts
        /// out of it.
        /// </summary>
        private int WorkQuantity_;
        private int WorkFilledQuantity_;
        /// <summary>
        /// Running sum of fill amounts (price times quantity), the numerator of the average fill
        /// price.
        /// </summary>
        private double WorkFilledAmount_;
        private int CanceledQuantity_;
        private int RejectQuantity_;
        /// <summary>
        /// Submitted broker-order quantity; the order counts as submitted once this reaches
        /// WorkQuantity_.
        /// </summary>
        private int SubmittedQuantity_;
        private List<BrokerOrder> BrokerOrders_;
        // --- result ---
        private int APFilledQuantity_;
        private double AvgFillPrice_;
        private double LastFillPrice_;

        private APOrderStatus OrderStatus_;
        private string LastMessage_;

        private bool IsRptDealOnSubmitted_ = false;
        private bool IsRptSubmittedOnSending_ = false;
        /// <summary>
        /// When set, Group cancels neither stop the trader nor report a change of the whole order.
        /// </summary>
        public bool timeToCanceled = false;
        /// <summary>
        /// Repricing requests still awaiting their cancel-and-replace callback.
        /// </summary>
        private int chgPriBorderCount = 0;

        /// <summary>
        /// Lets exactly one synthetic fill through in report-on-submit mode.
        /// </summary>
        public bool isRptSubmitted = false;
        private bool IsChgByMC_ = false;
        private bool IsCanceledNoFilled_ = false;
        private int afterChgQty_ = 0;
        private SNewOrder afterChgSOrder_;
        private string appOrderkey_ = string.Empty;

        private bool isEntryTypeBySrc_ = false;
        #endregion fields
    }//class APOrder
}
