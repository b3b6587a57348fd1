/*
 * Runs one strategy's order flow for a fixed account setup. The constructor resolves the accounts:
 * a named account group, the trading center's default account, or the account each order carries.
 * Every order passes PreCheckAPOrderRequest and is then built once per account by
 * CreateAPOrderImpl and the abstract CreateBrokerOrder. Orders sit in three lists: working in
 * APOrderList_, disabled in DisabledAPOrders_, and holding in HoldingAPOrders_, which are placed
 * again once the trading center reports ConnectionReady. Broker events go first to the optional
 * TraderHandler_ and then to the trading center, while two timers scan ChgToMarketAPOrders_ to
 * reprice due orders to market or cancel them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia
{
	public abstract partial class APTrader : APOrderOwner, IDisposable
	{
        /// <summary>
        /// Pricing defaults. Symbol keeps its own fields with the same starting values, and
        /// Symbol.CheckOrderPrice only reprices options when buy volatility differs from 100, sell
        /// volatility is above 0 or the rate differs from 2.
        /// </summary>
        protected double PriceMultiple_ = 1;
        protected double dBuyVolatility_ = 100;
        protected double dSellVolatility_ = 0;
        protected double dDividendYield_ = 0;
        protected double dRiskFreeInterestRate_ = 2;
        public bool IsMCSet2MktOrder = true;

		/// <summary>
		/// Set to null by Dispose, which is why the event forwarders test it before use.
		/// </summary>
		internal BaseTradingCenter TradingCenter_;
		/// <summary>
		/// Optional listener; every order event reaches it before the trading center.
		/// </summary>
		private IAPTraderHandler TraderHandler_;

		private string StrategyName_;
		/// <summary>
		/// Accounts each order is built for; CreateAPOrderImpl creates broker orders once per
		/// entry.
		/// </summary>
		internal AccGroup AccGroup_;
		/// <summary>
		/// Set only when the trader resolves to exactly one account with quantity multiplier 1;
		/// FixedAccDesp prefers its text.
		/// </summary>
		internal AccRec SingleAccRec_;
		/// <summary>
		/// Null or empty means no fixed account, and PreCheckAPOrderRequest then requires each
		/// order to name its account; when set, orders must not name one.
		/// </summary>
		private string FixedAccDesp_;

		/// <summary>
		/// Makes a second Dispose call return at once.
		/// </summary>
		private bool IsDisposing_;

		/// <summary>
		/// Fires once a second on the UI thread while enabled and turns itself off when the pending
		/// list is empty.
		/// </summary>
		protected System.Windows.Forms.Timer AutoChgToMarketTimer_ = new System.Windows.Forms.Timer();
        /// <summary>
        /// Created without a due time, so it does not fire until Change is called on it.
        /// </summary>
        protected System.Threading.Timer AutoChgToMarketTimer2_;
		/// <summary>
		/// Orders waiting for their TimeToChgMarket; both timers scan this same list.
		/// </summary>
		protected List<APOrder> ChgToMarketAPOrders_ = new List<APOrder>();

		protected TraderStrategy Strategy_;

		public List<APOrder> TempAPOrders = new List<APOrder>();

        #region 交易條件
        public string SymbolKey_;           //委託商品代碼, 除了指定商品, 特殊保留字有: #Holding, ##SellHolding, ###SellForce
        public string APSymbolID;
        protected double PriceStep_;
        protected SymbolMarket SymbolMarket_;
        #endregion

		#region APTrader 委託回報事件處理

		public abstract APOrder CheckAddDisabledOrder(int apOrderID, ref SNewOrder SOrder, ref string msgReject);
		protected abstract void AfterRemoveDisabledOrder(APOrder apOrder);
        protected abstract bool CreateBrokerOrder(APOrder apOrder, AccQty acc,
			ref SNewOrder SOrder, InventoryTable invTable, ref string result);

		#endregion

		public abstract EMethodCreater EMethodCreater
		{
			get;
		}

		public abstract string GetFixedSymbolDesp(out SymbolMarket symbMarket);


		/// <summary>
		/// Subscribes to connection changes and adds one user to the strategy's count, both undone
		/// in Dispose, then resolves the accounts in one of three ways.
		/// </summary>
		public APTrader(BaseTradingCenter tradingCenter, int apTraderID,
			TraderAdditionalParams additionalParams,
			TraderStrategy strategy,
			TraderStrategyMods mods)
			: base(apTraderID)
		{
			TradingCenter_ = tradingCenter;
			TradingCenter_.ConnectionStateChanged += TradingCenter_ConnectionStateChanged;
			this.Strategy_ = strategy;
			this.StrategyName_ = additionalParams.StrategyName;
			strategy.UsingCount++;
			// BranchID "[" with SubAcNo "]" marks AcNo as the name of an account group; a group of
			// one account with QtyMul 1 is also exposed as SingleAccRec_.
			if (additionalParams.BranchID == "[" && additionalParams.SubAcNo == "]")
			{
				this.AccGroup_ = mods.AccGroupMods.Get(additionalParams.AcNo);
				this.FixedAccDesp_ = "組合帳號:" + additionalParams.AcNo;
				this.SingleAccRec_ = null;
				if (this.AccGroup_ != null && this.AccGroup_.Count == 1 && this.AccGroup_[0].QtyMul == 1)
					this.SingleAccRec_ = this.AccGroup_[0].AccRec;
			}
			else
			{
				this.FixedAccDesp_ = null;
				this.AccGroup_ = new AccGroup();
				// All three fields empty: fall back to the trading center's default account; with
				// none, FixedAccDesp_ stays null so orders must name their account.
				if (string.IsNullOrEmpty(additionalParams.BranchID) && string.IsNullOrEmpty(additionalParams.AcNo)
					&& string.IsNullOrEmpty(additionalParams.SubAcNo))
				{
					if (string.IsNullOrEmpty(tradingCenter.DefAccount))
						this.SingleAccRec_ = null;
					else
					{
						// The default must split on '-' into more than two parts with any of the
						// first three non-empty; e.g. "A-B-C" gives branch A, account B,
						// sub-account C.
						string[] arrayAccInput = tradingCenter.DefAccount.Split(new char[] { '-' });
						if (arrayAccInput.Length > 2 && (!string.IsNullOrEmpty(arrayAccInput[0]) || !string.IsNullOrEmpty(arrayAccInput[1])
							|| !string.IsNullOrEmpty(arrayAccInput[2])))
						{
							this.SingleAccRec_ = AccRec.FetchAccRec(AccMarket.All, arrayAccInput[0], arrayAccInput[1], arrayAccInput[2], string.Empty);
							this.AccGroup_.Add(new AccQty(this.SingleAccRec_, 1, AccMarket.All));
							this.FixedAccDesp_ = this.SingleAccRec_.AccKey;
						}
						else
							this.SingleAccRec_ = null;
					}
				}
				else
				{
					// An explicit account becomes the only group member, with multiplier 1.
					this.SingleAccRec_ = AccRec.FetchAccRec(AccMarket.All, additionalParams.BranchID,
						additionalParams.AcNo, additionalParams.SubAcNo, string.Empty);
					this.AccGroup_.Add(new AccQty(this.SingleAccRec_, 1, AccMarket.All));
					this.FixedAccDesp_ = this.SingleAccRec_.AccKey;
				}
			}

			// The Forms timer is only configured here; it runs once Enabled is set.
			AutoChgToMarketTimer_.Interval = 1000;
			AutoChgToMarketTimer_.Tick += new EventHandler(AutoChgToMarketTimer_Tick);
            AutoChgToMarketTimer2_ = new System.Threading.Timer(AutoChgToMarketTimer2_Tick);
		}

		/// <summary>
		/// The handler is told first, then the trader is unhooked and removed from the trading
		/// center, its strategy count released, and the order lists and Forms timer disposed.
		/// </summary>
		public void Dispose()
		{
            if (IsDisposing_) return;
            IsDisposing_ = true;

			if (this.TraderHandler_ != null)
			{
				this.TraderHandler_.OnAPTraderDispose(this);
			}

			if (TradingCenter_ != null)
			{
				TradingCenter_.ConnectionStateChanged -= TradingCenter_ConnectionStateChanged;
				TradingCenter_.DeleteTrader(this.APTraderID);
				TradingCenter_ = null;
			}

			if (this.Strategy_ != null)
			{
				this.Strategy_.UsingCount--;
				this.Strategy_ = null;
			}

			APOrderList_.Dispose();
			DisabledAPOrders_.Dispose();
			HoldingAPOrders_.Dispose();
			AutoChgToMarketTimer_.Enabled = false;
			AutoChgToMarketTimer_.Dispose();
		}
	
		/// <summary>
		/// Only a ConnectionReady state matters: it releases the held orders.
		/// </summary>
		private void TradingCenter_ConnectionStateChanged(BaseTradingCenter sender, BrokerConnectionState prevState)
		{
			if (sender.ConnectionState == BrokerConnectionState.ConnectionReady)
			{
				this.SendHoldingOrder();
			}
		}

		public BaseTradingCenter TradingCenter
		{
			get { return TradingCenter_; }
		}

		public IAPTraderHandler TraderHandler
		{
			get { return this.TraderHandler_; }
			set { this.TraderHandler_ = value; }
		}

		private void AutoChgToMarketTimer_Tick(object sender, EventArgs e)
		{
            AutoChgToMarketTimerWork();
			if (this.ChgToMarketAPOrders_.Count == 0)
				this.AutoChgToMarketTimer_.Enabled = false;			
		}

        /// <summary>
        /// When the list is empty, Change(1000, -1) schedules one more callback a second later with
        /// no repeat.
        /// </summary>
        private void AutoChgToMarketTimer2_Tick(object sender)
        {
            AutoChgToMarketTimerWork();
            if (this.ChgToMarketAPOrders_.Count == 0)
                this.AutoChgToMarketTimer2_.Change(1000, -1);
        }

        /// <summary>
        /// Scans orders waiting to be switched to market price or cancelled. Every finished entry
        /// is removed; entries still waiting are kept in their order. Example: states
        /// [done, wait, done] remove 2 entries.
        /// </summary>
        private void AutoChgToMarketTimerWork()
        {
            DateTime timeNow = DateTime.Now;
            int removeCount = 0;
            for (int i = 0; i < this.ChgToMarketAPOrders_.Count; ++i)
            {
                APOrder apOrder = this.ChgToMarketAPOrders_[i];
                bool isRemoveOrderToChgMarket;
                // Orders no longer working and not reported as dealt on submission are dropped
                // without any action.
                if (apOrder.IsWorking || apOrder.IsRptDealOnSubmitted)
                {
                    if (timeNow >= apOrder.TimeToChgMarket)
                    {
                        if (TradingCenter_ != null)
                            TradingCenter_.OnOrderMessage(this, apOrder,
                                null, MessageLevel.Information, apOrder.IsCanceledNoFilled ? "Time to cancel order" : "Time to change market price.");
                        // IsCanceledNoFilled picks cancel at the deadline; otherwise the order is
                        // repriced to market.
                        if (apOrder.IsCanceledNoFilled)
                        {
                            //在15:00到15:05期交所委託已經成交了, 不過券商一直沒有回報回來
                            if (apOrder.OrderStatus == APOrderStatus.FullFilled)
                                apOrder.timeToCanceled = true;

                            apOrder.InternalSendCancel();
                            //當委託尚未回報成交, 而逢刪的時間已到, 則進行刪單
                            //必須把留下來的帳也要刪除 IsRptDealOnSubmitted
                            if (Strategy.IsRptDealOnSubmitted)
                            {
                                // For strategies that book fills on submission, a canceled (or
                                // later) order takes each still-working broker order's quantity
                                // back out of inventory by adding -LeavesQty; e.g. 3 lots left
                                // reverse 3.
                                if (apOrder.OrderStatus >= APOrderStatus.Canceled)
                                {
                                    foreach (BrokerOrder brokerOrder in apOrder.BrokerOrders)
                                    {
                                        if (brokerOrder.IsWorkingOrder)
                                        {
                                            TradingCenter_.InventoryForm_.AddMatchQuantity(brokerOrder, -brokerOrder.LeavesQty);
                                        }
                                    }
                                }
                            }                            
                        }
                        else
                        {
							apOrder.ChgPri(OrderPType.Market, 0);
						}

						isRemoveOrderToChgMarket = true;
					}
					else
					{
						// Not yet due: kept for a later tick.
						isRemoveOrderToChgMarket = false;
					}
				}
				else
				{
					isRemoveOrderToChgMarket = true;
                }

                if (isRemoveOrderToChgMarket)
                {
                    // removeCount counts finished entries; kept entries are shifted forward over
                    // them so the tail can be removed at once.
                    ++removeCount;
                }
                else if (removeCount > 0)
                {
                    this.ChgToMarketAPOrders_[i - removeCount] = apOrder;
                }
            }
            if (removeCount > 0)
            {
                // Kept entries now fill the front, so the last removeCount slots are surplus.
                this.ChgToMarketAPOrders_.RemoveRange(this.ChgToMarketAPOrders_.Count - removeCount, removeCount);
            }
        }

		public virtual void CheckBrokerOrderSymbol(SymbolOrderKey osymb, TraderStrategyMods Strategies, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
		{
            // Only a trader on one broker symbol (APTraderSingleSymbolBase) has one to replace.
		}

		public TraderStrategy Strategy
		{
			get { return this.Strategy_; }
		}

		public string StrategyName
		{
			get { return this.StrategyName_; }
		}

		public int QtySplit
		{
            get
            {
                // 0 means no splitting; Symbol.CreateBrokerOrder treats a split of 0 as one broker
                // order for the whole quantity.
                if (Strategy_.IsQtySplit == false) return 0;
                return this.Strategy_.QtySplit;
            }
		}

		public SymbolMarket SymbolMarket
		{
			get { return this.SymbolMarket_; }
			set { this.SymbolMarket_ = value; }
		}

		public double PriceMultiple
		{
			get { return this.PriceMultiple_; }
		}

		public double PriceStep
		{
			get { return this.PriceStep_; }
        }

        //Black-Scholes (BS) model: 市場波動性, 也就是市場預期的波動幅度, 所以一半適用於買方(未來會漲或跌)
        public double BuyVolatility
        {
            get { return this.dBuyVolatility_; }
        }

        //相對論Black-Scholes (BS) model: 市場波動性, 也就是市場預期的波動幅度, 所以一半適用於賣方(未來會下跌)
        public double SellVolatility
        {
            get { return this.dSellVolatility_; }
        }

        //現金股息收益率---提供定存或無風險投資的年化收益
        public double DividendYield
        {
            get { return this.dDividendYield_; }
        }

        //無風險利率=Risk-free interest rate: 為衡量原始投資, 加入其他風險因子, 超出無風險投資收益, 會依商品不同 (約為定存年化收益)
        public double RiskFreeInterestRate
        {
            get { return this.dRiskFreeInterestRate_; }
        }

        public string TacticID { get; set; }//策略 纇石上的唯一ID

        public Boolean isSendTactic { get; set; } //是否推波/跑單

        public string PubTacticMapKey { get; set; } //複製(套用)策略 targetKey


        /// <summary>
        /// Validated like any order but only stored; SendHoldingOrder places it through the trading
        /// center when the connection becomes ready.
        /// </summary>
        internal APOrder AddHoldingOrder(int apOrderID, ref SNewOrder SOrder, ref string msgReject)
		{
			if (this.PreCheckAPOrderRequest(apOrderID, ref SOrder, ref msgReject) == false)
				return null;
			APOrder apOrder = new APOrder(this, apOrderID, ref SOrder, APOrderType.Holding);
			HoldingAPOrders_.Add(apOrder);
			return apOrder;
		}

		/// <summary>
		/// Each held order is placed again from its original request and rejections are reported;
		/// the list is cleared afterwards whether or not placement succeeded.
		/// </summary>
		private void SendHoldingOrder()
		{
			string msgReject;
			foreach (APOrder apOrder in HoldingAPOrders_.APOrders)
			{
				SNewOrder SOrder = apOrder.OrigOrder;
				TradingCenter_.PlaceHoldingOrder(this, apOrder.APOrderID, ref SOrder, out msgReject);
				if (string.IsNullOrEmpty(msgReject) == false)
					this.OnOrderMessage(apOrder, null, MessageLevel.Error, msgReject);
			}
			HoldingAPOrders_.Clear();
		}

		/// <summary>
		/// Same checks as a normal order, but stored as disabled until RemoveDisabledOrder takes it
		/// out.
		/// </summary>
		protected APOrder AddDisabledOrder(int apOrderID, ref SNewOrder SOrder, ref string msgReject)
		{
			if (this.PreCheckAPOrderRequest(apOrderID, ref SOrder, ref msgReject) == false)
				return null;
			APOrder apOrder = new APOrder(this, apOrderID, ref SOrder, APOrderType.Disabled);			
			DisabledAPOrders_.Add(apOrder);
			return apOrder;
		}

		/// <summary>
		/// Returns false for an unknown ID; otherwise the subclass hook runs before the order is
		/// canceled and disposed.
		/// </summary>
		public bool RemoveDisabledOrder(int apOrderID)
		{
			APOrder apOrder;
			if (!DisabledAPOrders_.Remove(apOrderID, out apOrder))
				return false;
			
			this.AfterRemoveDisabledOrder(apOrder);
			apOrder.InternalSendCancel();
			apOrder.Dispose();
			return true;
		}

		#region APOrderOwner 委託回報事件處理

		public override void OnOrderReject(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
		{
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderReject(this, isAPOrderChanged, apOrder, border);
			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderReject(this, isAPOrderChanged, apOrder, border);
		}

		/// <summary>
		/// Besides the two forwards, a message tied to a broker order is also written to the log of
		/// that order's trading center.
		/// </summary>
		public override void OnOrderMessage(APOrder apOrder, BrokerOrder border, MessageLevel messageLevel, string message)
		{
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderMessage(this, apOrder, border, messageLevel, message);

			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderMessage(this, apOrder, border, messageLevel, message);

			if (border != null)
				border.BrokerConnection.TradingCenter.WriteLogMsg(messageLevel, message);
		}

        public override void OnOrderSubmitted(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
		{			
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderSubmitted(this, isAPOrderChanged, apOrder, border);
			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderSubmitted(this, isAPOrderChanged, apOrder, border);
		}

		public override void OnOrderCanceled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisCanceled)
		{			
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderCanceled(this, isAPOrderChanged, apOrder, border, thisCanceled);
			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderCanceled(this, isAPOrderChanged, apOrder, border, thisCanceled);
		}

		public override void OnOrderFilled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisFilled, double thisFilledAmount)
		{			
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderFilled(this, isAPOrderChanged, apOrder, border, thisFilled, thisFilledAmount);
			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderFilled(this, isAPOrderChanged, apOrder, border, thisFilled, thisFilledAmount);
		}

		/// <summary>
		/// A changed order is disposed after both listeners have seen it; RemoveOldAPOrder relies
		/// on this to drop old orders.
		/// </summary>
		public override void OnOrderTDayChanged(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisWorkingQty)
		{			
			if (this.TraderHandler_ != null)
				this.TraderHandler_.OnOrderTDayChanged(this, isAPOrderChanged, apOrder, border, thisWorkingQty);
			if (this.TradingCenter_ != null)
				this.TradingCenter_.OnOrderTDayChanged(this, isAPOrderChanged, apOrder, border, thisWorkingQty);
			
			if (isAPOrderChanged)
			{
				this.DisposeAPOrder(apOrder.APOrderID);
			}
        }
		#endregion

		/// <summary>
		/// Raises LastAPOrderID_ to the largest ID seen, even when the account check then rejects
		/// the request.
		/// </summary>
		protected virtual bool PreCheckAPOrderRequest(int apOrderID, ref SNewOrder SOrder, ref string msgReject)
		{
			if (this.LastAPOrderID_ < apOrderID)
				this.LastAPOrderID_ = apOrderID;
			if (string.IsNullOrEmpty(this.FixedAccDesp_))
			{
				if (SOrder.Acc_ == null)
				{
					msgReject = "此交易必須明訂交易帳號!";
					return false;
				}
				// Without a fixed account the order's own account goes into group slot 0, so later
				// orders reuse that slot with the latest account.
				if (this.AccGroup_.Count <= 0)
					this.AccGroup_.Add(new AccQty(SOrder.Acc_, 1, AccMarket.All));
				else
					this.AccGroup_[0].AccRec = SOrder.Acc_;
			}
			else
			{
				if (SOrder.Acc_ != null)
				{
					msgReject = "此交易不可指定交易帳號!";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A request becomes a working order only if the checks pass, every account's broker orders
		/// are built and CreateNewBrokerOrderEnd reports BrokerOrdersReady; otherwise the result is
		/// null, and an order failing that last step is disposed.
		/// </summary>
		public APOrder CreateAPOrder(int apOrderID, ref SNewOrder SOrder, InventoryTable invTable, ref string msgReject)
		{
			if (this.PreCheckAPOrderRequest(apOrderID, ref SOrder, ref msgReject) == false)
				return null;

			APOrder apOrder = CreateAPOrderImpl(apOrderID, ref SOrder, invTable, ref msgReject);
			if (apOrder == null)
				return null;

			APOrderStatus apOrderStatus = apOrder.CreateNewBrokerOrderEnd(ref msgReject);
			if (apOrderStatus != APOrderStatus.BrokerOrdersReady)
			{
				apOrder.Dispose();
				return null;
			}

			this.APOrderList_.Add(apOrder);
			return apOrder;
		}

		protected virtual APOrder CreateAPOrderImpl(int apOrderID, ref SNewOrder SOrder, InventoryTable invTable, ref string result)
		{
			// A non-empty StopReason_ blocks all new orders and becomes the reject text.
			if (string.IsNullOrEmpty(this.StopReason_) == false)
			{
				result = this.StopReason_;
				return null;
			}

			// Order type: group orders use GroupExact when the strategy groups Exact, else
			// GroupLoose; single-account orders use SingleFilledMatchPrice when fills report the
			// match price, else SingleFilledOrderPrice.
			APOrder apOrder = new APOrder(this, apOrderID, ref SOrder, IsGroupOrder
				? ((Strategy_.GroupOrderType == GroupOrderType.Exact) ? APOrderType.GroupExact : APOrderType.GroupLoose)
				: (Strategy_.IsFilledReportMatchPrice ? APOrderType.SingleFilledMatchPrice : APOrderType.SingleFilledOrderPrice));

			// Each account starts from the order's own stop-limit price, which the symbol scales by
			// its PriceMultiple in place.
			double stopLimitPrice = SOrder.StopLimitPrice_;
			foreach (AccQty acc in this.AccGroup_)
			{
				SOrder.StopLimitPrice_ = apOrder.StopLimitPrice = stopLimitPrice;
				// The first failing account ends the loop with null, and result holds its reason.
				if (CreateBrokerOrder(apOrder, acc, ref SOrder, invTable, ref result) == false)
				{
					return null;
				}
			}

			return apOrder;
		}

		public int PlaceOrder(ref SNewOrder SOrder, out APOrder apOrder, out string msgReject)
		{
			return this.TradingCenter_.PlaceOrder(this, ref SOrder, out apOrder, out msgReject);
		}

		public BrokerCancelState CancelOrder(int apOrderID)
		{
			return this.TradingCenter_.CancelOrder(this, apOrderID);
		}

		/// <summary>
		/// Looks in the working list, then the disabled list, then the holding list; a held order
		/// is only removed and disposed, and apOrder comes back null.
		/// </summary>
		internal BrokerCancelState InternalSendCancel(int apOrderID, out APOrder apOrder)
		{
			if (this.APOrderList_.TryGetValue(apOrderID, out apOrder))
				return apOrder.InternalSendCancel();
			
			if (RemoveDisabledOrder(apOrderID))
                return BrokerCancelState.Canceled;
			
			if (HoldingAPOrders_.Remove(apOrderID, out apOrder))
			{
				apOrder.Dispose();
				apOrder = null;
				return BrokerCancelState.Canceled;
			}
			else
				return BrokerCancelState.NoCancel;
		}

		public virtual string FixedAccDesp
		{
			get
			{
				return this.SingleAccRec_ != null ? this.SingleAccRec_.ToString() : this.FixedAccDesp_;
			}
		}

		public virtual bool IsGroupOrder
		{
			get
			{
				// One account with QtyMul 2 counts as a group order, as do two accounts with
				// QtyMul 1; one account with QtyMul 1 does not.
				return (this.AccGroup_.Count > 1) || (this.AccGroup_.Count == 1 && this.AccGroup_[0].QtyMul > 1);
			}
		}

        /// <summary>
        /// Orders created more than daysAgo days before now (e.g. 3) are gathered first and handled
        /// afterwards, since OnOrderTDayChanged disposes each one and may change the collection
        /// being enumerated.
        /// </summary>
        public void RemoveOldAPOrder(int daysAgo)
        {
            DateTime daysAgoTime = DateTime.Now.AddDays(-daysAgo);
            List<APOrder> removingOrders = new List<APOrder>();
            foreach (APOrder apOrder in this)
            {
                if (apOrder.TimeCreated < daysAgoTime)
                    removingOrders.Add(apOrder);
            }
            foreach (APOrder removePApOrder in removingOrders)
            {
                this.OnOrderTDayChanged(true, removePApOrder, null, 0);
            }
        }   
	}
}
