/*
 * Turns a strategy's order key into a BrokerSymbol and an entry/exit method (EMethod), then turns
 * SNewOrder requests into broker orders for one account per call. Init parses up to two '$'
 * strike-price modules and weekly option keys before the EMethod may rewrite the key, and
 * InitSymbol rebuilds from a plain key. CreateBrokerOrder picks strikes on the shared
 * BrokerSymbol_. It has CheckOrderPrice either reprice an option with the Black–Scholes helper or
 * scale and tick-round the price. It then finds the account's order creator and hands the work to
 * the EMethod. The EMethodArgs overloads split a quantity into broker-order chunks.
 */
using System;

namespace Fenvivia
{
	public partial class APTrader
	{
		/// <summary>
		/// One instance per order symbol; its BrokerSymbol_ serves every order, so strikes set in
		/// CreateBrokerOrder stay on it until the next order sets them.
		/// </summary>
		public class Symbol
		{
			/// <summary>
			/// Optional strike-price module from a '$' suffix of the key; its step goes to Find and
			/// can be shifted per call by the StrikePriceStepAdj overload.
			/// </summary>
			private StrikePriceMod StrikePriceMod1_;
			internal int StrikePriceStep1_;
			private StrikePriceMod StrikePriceMod2_;
			internal int StrikePriceStep2_;
			private SymbolMarket SymbolMarket_;            
			/// <summary>
			/// Mask tested against each account's OrderAccMarket; no shared bit means the account
			/// is skipped.
			/// </summary>
			private AccMarket SymbolAccMarket_;
			private BrokerSymbol BrokerSymbol_;

			private int OrigQuantity_;
			private double PriceStep_;
			private double PriceMultiple_ = 1.0;

			/// <summary>
			/// Percent values: CheckOrderPrice divides each by 100 before pricing, and these
			/// starting values leave option repricing off.
			/// </summary>
			private double dBuyVolatility_ = 100;
			private double dSellVolatility_ = 0;
			private double dDividendYield_ = 0;
			private double dRiskFreeInterestRate_ = 2;

			/// <summary>
			/// Set for weekly TX contracts; makes CheckOrderPrice price options from the trading
			/// center's index price.
			/// </summary>
			private bool bIsUseTwsePrice_;
			                           
			#region construction
			/// <summary>
			/// A negative result from Tools.GetModName means no module and leaves everything as it
			/// is. Otherwise the step comes from the module name's numeric extension; if the named
			/// module is not found or is empty, symbolKey is reset to the full key from osymb and
			/// strikePriceMod keeps its old value.
			/// </summary>
			private static void ParseStrikePriceMod(SymbolOrderKey osymb, TraderStrategyMods mods, ref string symbolKey, ref string modName, ref StrikePriceMod strikePriceMod, ref int strikePriceStep)
			{
				int iRes = Tools.GetModName(ref symbolKey, ref modName, '$');
				if (iRes < 0)
					return;

				strikePriceStep = Tools.GetModExtInt(ref modName);
				StrikePriceMod spMod = mods.StrikePriceMods.Get(modName);
				if (spMod == null || spMod.Count <= 0)
				{
					symbolKey = osymb.SymbolKey;
					return;
				}
				strikePriceMod = spMod;
			}

			/// <summary>
			/// Copies pricing inputs from osymb, with dividend yield forced to 0; an empty key
			/// returns a null BrokerSymbol and creates no EMethod, so CreateBrokerOrder later
			/// rejects with its no-method message.
			/// </summary>
			private BrokerSymbol Init(SymbolOrderKey osymb, TraderStrategyMods mods,
				InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
			{
				SymbolMarket_ = osymb.SymbolMarket;
				SymbolAccMarket_ = osymb.SymbolMarket.AccMarket;
				PriceMultiple_ = osymb.PriceMultiple;
				PriceStep_ = osymb.PriceStep;
                dBuyVolatility_ = osymb.BuyVolatility;
                dSellVolatility_ = osymb.SellVolatility;
                dDividendYield_ = 0;
                dRiskFreeInterestRate_ = osymb.RiskFreeInterestRate;

				if (string.IsNullOrEmpty(osymb.SymbolKey))
				{
					return null;
				}

				string symbIDWithStrategyMod = osymb.SymbolKey;
				string modName = string.Empty;
				// Parsed twice so a key can carry two modules; the second parse works on the key
				// as the first left it.
				ParseStrikePriceMod(osymb, mods, ref symbIDWithStrategyMod, ref modName, 
					ref this.StrikePriceMod1_, ref this.StrikePriceStep1_);
				ParseStrikePriceMod(osymb, mods, ref symbIDWithStrategyMod, ref modName, 
					ref this.StrikePriceMod2_, ref this.StrikePriceStep2_);

                // Only weekly option keys whose first two characters are TX switch to index
                // pricing.
                if (Tools.ParseWeekOptionContract(ref symbIDWithStrategyMod))
                {
                    switch (symbIDWithStrategyMod.Substring(0, 2))
                    {
                        case "TX":
                            bIsUseTwsePrice_ = true;
                            break;
                    }
                }

				this.EMethodCreater_ = osymb.EMethodCreater;
                // CreateEMethod takes the key by reference, so the BrokerSymbol is built from the
                // key as that call leaves it.
                this.EMethod_ = osymb.CreateEMethod(ref symbIDWithStrategyMod, deliveryMods, forceRollOverHHMM);
				return new BrokerSymbol(symbIDWithStrategyMod) { SymbolMarket = SymbolMarket_ };
			}

			public Symbol(SymbolOrderKey osymb, TraderStrategyMods mods, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
			{
				OrigQuantity_ = 0;
				this.BrokerSymbol_ = Init(osymb, mods, deliveryMods, forceRollOverHHMM);
			}

			/// <summary>
			/// Same as the key constructor, but also records the requested quantity.
			/// </summary>
			public Symbol(SymbolOrderQty orec, TraderStrategyMods mods, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
			{
				OrigQuantity_ = orec.Quantity;
				this.BrokerSymbol_ = Init(orec, mods, deliveryMods, forceRollOverHHMM);
			}

			/// <summary>
			/// Leaves everything unset except an all-markets mask, so every account passes the mask
			/// check; InitSymbol has to run before orders are built.
			/// </summary>
			public Symbol()
			{
				this.SymbolAccMarket_ = AccMarket.All;
			}
			#endregion			

			/// <summary>
			/// Rebuilds the EMethod and BrokerSymbol from a new key without strike modules,
			/// delivery modules or roll-over time, preferring the stored EMethodCreater; pricing
			/// fields and the account-market mask are left unchanged.
			/// </summary>
			public void InitSymbol(SymbolOrderKey osymb)
			{
				string symbolKey = osymb.SymbolKey;
				if (this.EMethodCreater_ != null)
					this.EMethod_ = this.EMethodCreater_.CreateEMethod(ref symbolKey, null, 0);
				else
					this.EMethod_ = osymb.CreateEMethod(ref symbolKey, null, 0);
				BrokerSymbol_ = new BrokerSymbol(symbolKey);
				this.SymbolMarket_ = osymb.SymbolMarket;
			}

			public SymbolMarket SymbolMarket
			{
				get { return this.SymbolMarket_; }
			}

			public BrokerSymbol BrokerSymbol
			{
				get { return this.BrokerSymbol_; }
			}

            private EMethodCreater EMethodCreater_;
            private EMethod EMethod_;

            public EMethodCreater EMethodCreater
            {
                get { return this.EMethodCreater_; }
                set
                {
                    // Null is ignored, so a stored creator cannot be cleared.
                    if (value == null) return;
                    this.EMethodCreater_ = value;
                }
            }

            public int OrigQuantity
            {
                get { return this.OrigQuantity_; }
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

			public override string ToString()
			{
				return this.BrokerSymbol_.ToString();
			}


            /// <summary>
            /// 依輸入的合約, 價格, 方向來判斷最小跳動單位
            /// </summary>
            /// <param name="strSymbol"></param>
            /// <param name="strPrice"></param>
            /// <param name="sideBS"></param>
            /// <returns></returns>
            public double CheckOptionTickPrice(string strSymbol, string strPrice, OrderSide sideBS)
            {
                double dInputPrice = double.Parse(strPrice);

                double dTickPirce = 0.0;

                if (strSymbol.Contains("TXO") || strSymbol.Contains("TX1") || strSymbol.Contains("TX2") || strSymbol.Contains("TX4") || strSymbol.Contains("TX5"))
                {
                    if (dInputPrice < 10)
                    {
                        dTickPirce = 0.1;
                    }
                    else if (10.0 <= dInputPrice && dInputPrice < 50.0)
                    {
                        dTickPirce = 0.5;
                    }
                    else if (50.0 <= dInputPrice && dInputPrice < 500.0)
                    {
                        dTickPirce = 1;
                    }
                    else if (500.0 <= dInputPrice && dInputPrice < 1000.0)
                    {
                        dTickPirce = 5;
                    }
                    else
                    {
                        dTickPirce = 10;
                    }
                }
                else if (strSymbol.Contains("TEO"))
                {
                    if (dInputPrice < 0.5)
                    {
                        dTickPirce = 0.005;
                    }
                    else if (0.5 <= dInputPrice && dInputPrice < 2.5)
                    {
                        dTickPirce = 0.025;
                    }
                    else if (2.5 <= dInputPrice && dInputPrice < 25.0)
                    {
                        dTickPirce = 0.05;
                    }
                    else if (25.0 <= dInputPrice && dInputPrice < 50.0)
                    {
                        dTickPirce = 0.25;
                    }
                    else
                    {
                        dTickPirce = 0.5;
                    }
                }
                else if (strSymbol.Contains("TFO"))
                {
                    if (dInputPrice < 2)
                    {
                        dTickPirce = 0.02;
                    }
                    else if (2 <= dInputPrice && dInputPrice < 10)
                    {
                        dTickPirce = 0.1;
                    }
                    else if (10.0 <= dInputPrice && dInputPrice < 100.0)
                    {
                        dTickPirce = 0.2;
                    }
                    else if (100.0 <= dInputPrice && dInputPrice < 200.0)
                    {
                        dTickPirce = 1;
                    }
                    else
                    {
                        dTickPirce = 2;
                    }
                }
                else if (strSymbol.Contains("XIO"))
                {
                    if (dInputPrice < 20)
                    {
                        dTickPirce = 0.2;
                    }
                    else if (20 <= dInputPrice && dInputPrice < 100)
                    {
                        dTickPirce = 1;
                    }
                    else if (100.0 <= dInputPrice && dInputPrice < 1000.0)
                    {
                        dTickPirce = 2;
                    }
                    else if (1000.0 <= dInputPrice && dInputPrice < 2000.0)
                    {
                        dTickPirce = 10;
                    }
                    else
                    {
                        dTickPirce = 20;
                    }
                }
                else if (strSymbol.Contains("GTO"))
                {
                    if (dInputPrice < 0.5)
                    {
                        dTickPirce = 0.005;
                    }
                    else if (0.5 <= dInputPrice && dInputPrice < 2.5)
                    {
                        dTickPirce = 0.025;
                    }
                    else if (2.5 <= dInputPrice && dInputPrice < 25.0)
                    {
                        dTickPirce = 0.05;
                    }
                    else if (25.0 <= dInputPrice && dInputPrice < 50.0)
                    {
                        dTickPirce = 0.25;
                    }
                    else
                    {
                        dTickPirce = 0.5;
                    }
                }
                else
                {
                    // Default ladder. Prices from 150 below 1000 get tick 1, and every price
                    // from 1000 up gets tick 5.
                    if (dInputPrice < 5)
                    {
                        dTickPirce = 0.01;
                    }
                    else if (5.0 <= dInputPrice && dInputPrice < 15.0)
                    {
                        dTickPirce = 0.05;
                    }
                    else if (15.0 <= dInputPrice && dInputPrice < 50.0)
                    {
                        dTickPirce = 0.1;
                    }
                    else if (50.0 <= dInputPrice && dInputPrice < 150.0)
                    {
                        dTickPirce = 0.5;
                    }
                    else if (150.0 <= dInputPrice && dInputPrice < 1000.0)
                    {
                        dTickPirce = 1;
                    }
                    else
                    {
                        dTickPirce = 5;
                    }
                }

                //依輸入的合約, 價格, 方向來判斷最小跳動單位
                dInputPrice = (double)((decimal)dInputPrice - ((decimal)dInputPrice % (decimal)dTickPirce));
                if (sideBS == OrderSide.Buy) dInputPrice += dTickPirce;
                else dInputPrice -= dTickPirce;

                // A result of 0 or below falls back to one tick: TXO at 0.05 selling cuts to 0,
                // minus 0.1 is -0.1, so 0.1 is returned.
                if (dInputPrice > 0) return dInputPrice;
                else return dTickPirce;
            }


			#region CreateBrokerOrder
			/// <summary>
			/// Shifts both strike steps by StrikePriceStepAdj for one call and restores them
			/// afterwards; e.g. steps 1 and -1 with adjustment 2 search with 3 and 1.
			/// </summary>
			public bool CreateBrokerOrder(int qtySplit, APOrder apOrder, AccQty acc, ref SNewOrder SOrder, InventoryTable invTable, ref string result, int StrikePriceStepAdj)
			{
				int stpStep1 = StrikePriceStep1_;
				int stpStep2 = StrikePriceStep2_;
				StrikePriceStep1_ += StrikePriceStepAdj;
				StrikePriceStep2_ += StrikePriceStepAdj;

				bool isSuccess = CreateBrokerOrder(qtySplit, apOrder, acc, ref SOrder, invTable, ref result);

				StrikePriceStep1_ = stpStep1;
				StrikePriceStep2_ = stpStep2;

				return isSuccess;
			}

			/// <summary>
			/// Order of work: pick strike prices, adjust SOrder prices, skip accounts on other
			/// markets, find the account's order creator, then pass this Symbol and the args to the
			/// EMethod.
			/// </summary>
			public bool CreateBrokerOrder(int qtySplit, APOrder apOrder, AccQty acc, ref SNewOrder SOrder, InventoryTable invTable, ref string result)
			{
				if (this.EMethod_ == null)
				{
					result = "找不到進出方式模組";
					return false;
				}

				double orderOptionPrice;
				// Strikes are searched around SOrder.StrikePrice when it is set, otherwise around
				// the order's original price.
				if (SOrder.StrikePrice != 0)
					orderOptionPrice = SOrder.StrikePrice;
				else
					orderOptionPrice = apOrder.OrigPrice;
				
				if (StrikePriceMod1_ != null)
				{
					double optPrice = orderOptionPrice; 
					// Find moves optPrice by reference to the chosen strike; failure rejects the
					// order, quoting the trigger price.
					if (StrikePriceMod1_.Find(ref optPrice, this.StrikePriceStep1_) == false)
					{
						result = string.Format("觸發價={0},找不到正確履約價", SOrder.Price_);
						return false;
					}

					// The strike goes onto the shared BrokerSymbol_ with the module's multiplier;
					// false means the symbol is not an option.
					if (BrokerSymbol_.SetStrikePrice1(optPrice, this.StrikePriceMod1_.Mul) == false)
					{
						result = "不是選擇權商品, 不可設定履約價!";
						return false;
					}
				}

				if (StrikePriceMod2_ != null)
				{
					double optPrice = orderOptionPrice;
					if (StrikePriceMod2_.Find(ref optPrice, this.StrikePriceStep2_) == false)
					{
						result = string.Format("觸發價={0},找不到正確履約價(2)", SOrder.Price_);
						return false;
					}
					if (BrokerSymbol_.SetStrikePrice2(optPrice, this.StrikePriceMod2_.Mul) == false)
					{
						result = "不是選擇權商品, 不可設定履約價(2)!";
						return false;
					}
				}

				CheckOrderPrice(apOrder, ref SOrder);

				// Returns true with nothing created, so an account that cannot trade this market
				// does not fail the whole APOrder; SOrder prices have already been adjusted by
				// this point.
				if ((acc.OrderAccMarket & SymbolAccMarket_) == 0) //Account Not Support
					return true;


				AccRec acRec = acc.AccRec;
				BrokerOrderCreaters orderCreaters = acRec.OrderCreaters;
				if (orderCreaters == null)
				{
					result = "找不到帳戶(或沒連線): " + acRec.ToString();
					return false;
				}

				BrokerOrderCreater orderCreater = orderCreaters.GetOrderCreater(this.SymbolMarket_);
				if (orderCreater == null)
				{
					result = string.Format("[{0}] 無法委託 [{1}]: {2}", acRec.ToString(), SymbolMarket_, BrokerSymbol_.ToString());
					return false;
				}

				EMethodArgs args = new EMethodArgs(qtySplit, apOrder, acRec, ref SOrder, invTable, orderCreater);
				// On failure the EMethod's text in args.Result becomes the reject reason.
				if (this.EMethod_.CreateBrokerOrder(this, args))
				{
					// Price_ is set back to orderOptionPrice, so the next call on the same SOrder
					// (CreateAPOrderImpl loops its accounts over one SOrder) starts from that
					// value and not from the adjusted one.
					SOrder.Price_ = orderOptionPrice;
					return true;
				}
				result = args.Result;
				return false;
			}

			/// <summary>
			/// Two exclusive paths: option repricing with the Black–Scholes helper, or multiplier
			/// scaling followed by tick rounding.
			/// </summary>
			private void CheckOrderPrice(APOrder apOrder, ref SNewOrder SOrder)
			{
                //價格複查
                if (this.dBuyVolatility_ != 100 || this.dSellVolatility_ > 0 || this.dRiskFreeInterestRate_ != 2)
                {
                    if (this.dBuyVolatility_ >= 0 && this.dSellVolatility_ >= 0 && this.dRiskFreeInterestRate_ >= 0 && this.BrokerSymbol_.IntStrikePrice1 > 0)
                    {
                        if ((this.BrokerSymbol_.Kind1 == BrokerSymbolKind.Call || this.BrokerSymbol_.Kind1 == BrokerSymbolKind.Put))
                        {
                            if (apOrder.Owner is APTrader)
                            {
                                // Weekly TX contracts and keys with TX1, TX2, TX4 or TX5 take the
                                // trading center's market price as the underlying when it is
                                // positive; otherwise SOrder.Price_ stays the underlying.
                                if (bIsUseTwsePrice_ || this.BrokerSymbol_.SymbolID.Contains("TX1") || this.BrokerSymbol_.SymbolID.Contains("TX2")
                                    || this.BrokerSymbol_.SymbolID.Contains("TX4") || this.BrokerSymbol_.SymbolID.Contains("TX5"))
                                {
                                    double twsePrice = ((APTrader)apOrder.Owner).TradingCenter_.getSymbolMarketPrice("TAISE", "TWSE");
                                    if (twsePrice > 0)
                                    {
                                        SOrder.Price_ = twsePrice;
                                    }
                                }
                            }

                            int optionMaturityWeek = Tools.OptionMaturityWeek(this.BrokerSymbol_.SymbolID);
                            // DeliveryYYYYMM1 splits into year (value / 100) and month (value %
                            // 100) for the time-to-maturity rate.
                            double overDayMaturity = Tools.OptionOverMaturityDayRate(this.BrokerSymbol_.DeliveryYYYYMM1 / 100, this.BrokerSymbol_.DeliveryYYYYMM1 % 100, optionMaturityWeek);
                            // The underlying price is scaled by PriceMultiple_.
                            double orderCost = SOrder.Price_ * PriceMultiple_;
                            // Percent inputs become fractions: a rate of 2 gives 0.02, a
                            // volatility of 100 gives 1.0.
                            double riskFreeRate = this.dRiskFreeInterestRate_ / 100;
                            double buyVolatility = this.dBuyVolatility_ / 100;
                            double sellVolatility = this.dSellVolatility_ / 100;
                            double dividendYield = this.dDividendYield_ / 100;

                            string stdPrice = string.Empty;
                            // Buys use the buy volatility and sells the sell volatility, and Kind1
                            // picks call or put pricing; the model price, as text with three
                            // decimals, is moved one tick toward the side by CheckOptionTickPrice.
                            if (SOrder.Side_ == OrderSide.Buy)
                            {
                                if (this.BrokerSymbol_.Kind1 == BrokerSymbolKind.Call)
                                {
                                    stdPrice = Tools.BS_Price(true, orderCost, this.BrokerSymbol_.IntStrikePrice1, riskFreeRate, overDayMaturity, buyVolatility, dividendYield, Tools.PriceModel_BS).ToString("0.000");
                                }
                                else
                                {
                                    stdPrice = Tools.BS_Price(false, orderCost, this.BrokerSymbol_.IntStrikePrice1, riskFreeRate, overDayMaturity, buyVolatility, dividendYield, Tools.PriceModel_BS).ToString("0.000");
                                }
                            }
                            else
                            {
                                if (this.BrokerSymbol_.Kind1 == BrokerSymbolKind.Call)
                                {
                                    stdPrice = Tools.BS_Price(true, orderCost, this.BrokerSymbol_.IntStrikePrice1, riskFreeRate, overDayMaturity, sellVolatility, dividendYield, Tools.PriceModel_BS).ToString("0.000");
                                }
                                else
                                {
                                    stdPrice = Tools.BS_Price(false, orderCost, this.BrokerSymbol_.IntStrikePrice1, riskFreeRate, overDayMaturity, sellVolatility, dividendYield, Tools.PriceModel_BS).ToString("0.000"); ;
                                }
                            }

                            SOrder.Price_ = CheckOptionTickPrice(this.BrokerSymbol_.SymbolID, stdPrice, SOrder.Side_);
                            // Returns before scaling, so on this path StopLimitPrice_ and
                            // apOrder.StopLimitPrice keep their values.
                            return;
                        }
                    }
                }

                // Default path: prices are scaled here, e.g. 25.5 with PriceMultiple 2 becomes 51.
                SOrder.Price_ = SOrder.Price_ * this.PriceMultiple_;
                SOrder.StopLimitPrice_ = SOrder.StopLimitPrice_ * PriceMultiple;
                if (apOrder != null)
                {
                    apOrder.StopLimitPrice *= PriceMultiple;
                }

				if (BrokerSymbol_.Kind1 == BrokerSymbolKind.Stock)
				{
                    // Stocks round through the TWS tick helper; if it is not ready, the scaled
                    // price is sent unrounded.
                    ITickHelper tickHelper = TickHelperFactory.Create(TickMarket.TWS);
                    if (false == tickHelper.IsReady)
                    {
                        return;
                    }
                    // Market, stop and limit orders adjust Price_, and stop-limit orders adjust
                    // only StopLimitPrice_. CheckPrice aligns to a valid tick, then AddTick moves
                    // (int)PriceStep ticks up for buys and down for sells; the cast drops
                    // fractions, so 1.7 moves one tick.
                    switch (SOrder.PType_)
					{
						case OrderPType.Market:
						case OrderPType.Stop:
						case OrderPType.Limit:
                            SOrder.Price_ = tickHelper.CheckPrice(SOrder.Price_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy);
                            SOrder.Price_ = tickHelper.AddTick(SOrder.Price_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy
                                ? (int)SOrder.PriceStep : -((int)SOrder.PriceStep));
							break;
						case OrderPType.StopLimit:
                            SOrder.StopLimitPrice_ = tickHelper.CheckPrice(SOrder.StopLimitPrice_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy);
                            SOrder.StopLimitPrice_ = tickHelper.AddTick(SOrder.StopLimitPrice_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy
                                ? (int)SOrder.PriceStep : -((int)SOrder.PriceStep));
							break;
					}
				}
				else
				{
					double dPriceMake = 0;
                    // Other symbols use the TWF tick helper, with the same not-ready early return.
                    ITickHelper tickHelper = TickHelperFactory.Create(TickMarket.TWF);
                    if (false == tickHelper.IsReady)
                    {
                        return;
                    }
                    switch (SOrder.PType_)
					{
						case OrderPType.Market:
						case OrderPType.Stop:
						case OrderPType.Limit:
                            dPriceMake = SOrder.Price_;
                            SOrder.Price_ = tickHelper.CheckPrice(SOrder.Price_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy);
                            SOrder.Price_ = tickHelper.AddTick(SOrder.Price_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy
                                ? (int)SOrder.PriceStep : -((int)SOrder.PriceStep));
                            // If rounding and ticking left the price where it started and
                            // PriceStep is non-zero, PriceStep is added as a plain amount: a buy
                            // at 100 with PriceStep 2 becomes 102, a sell 98.
                            if (SOrder.Price_ == dPriceMake && SOrder.PriceStep != 0)
                            {
                                if (SOrder.Side_ == OrderSide.Buy) SOrder.Price_ = SOrder.Price_ + SOrder.PriceStep;
                                else SOrder.Price_ = SOrder.Price_ - SOrder.PriceStep;
                            }
                            break;
						case OrderPType.StopLimit:
                            dPriceMake = SOrder.StopLimitPrice_;
                            SOrder.StopLimitPrice_ = tickHelper.CheckPrice(SOrder.StopLimitPrice_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy);
                            SOrder.StopLimitPrice_ = tickHelper.AddTick(SOrder.StopLimitPrice_, BrokerSymbol_.SymbolID, SOrder.Side_ == OrderSide.Buy
                                ? (int)SOrder.PriceStep : -((int)SOrder.PriceStep));

                            // Same unchanged-price rule for the stop-limit price.
                            if (SOrder.StopLimitPrice_ == dPriceMake && SOrder.PriceStep != 0)
                            {
                                if (SOrder.Side_ == OrderSide.Buy) SOrder.StopLimitPrice_ = SOrder.StopLimitPrice_ + SOrder.PriceStep;
                                else SOrder.StopLimitPrice_ = SOrder.StopLimitPrice_ - SOrder.PriceStep;
                            }
							break;
					}
				}
			}

			/// <summary>
			/// Splits the args' remaining quantity on this Symbol's own BrokerSymbol.
			/// </summary>
			public bool CreateBrokerOrder(EMethodArgs args, OrderEType etype)
			{
				return CreateBrokerOrder(args, this.BrokerSymbol_, args.QtyLeft, args.QtySplit, etype);
			}

			public bool CreateBrokerOrder(EMethodArgs args,
				BrokerSymbol brokerSymbol, int qtyLeft, int qtySplit, OrderEType etype)
			{
				// qtySplit 0 sends the whole quantity at once. A positive split caps each chunk
				// (25 with split 10 gives 10, 10, 5), and a negative one does the same for
				// negative quantities (-25 with -10 gives -10, -10, -5). With opposite signs the
				// whole quantity goes in one chunk.
				while (qtyLeft != 0)
				{
					int qty = qtyLeft;
					if (qtySplit != 0)
					{
						if (qtySplit > 0)
						{
							if (qty > qtySplit)
								qty = qtySplit;
						}
						else
						{
							if (qty < qtySplit)
								qty = qtySplit;
						}
					}
					qtyLeft -= qty;

					// Each chunk uses the order's price type and the already adjusted
					// SOrder.Price_.
					CreateBrokerOrderResult result = args.APOrder.CreateNewBrokerOrder(
                        args.BrokerOrderCreater, args.AccRec, brokerSymbol,
						args.SOrder.PType_, args.SOrder.Price_, qty, etype);

					// An account-market error ends the split as a success and leaves the remaining
					// chunks unsent; any result other than these two goes on to the next chunk.
					if (result == CreateBrokerOrderResult.AccMarketError)
						return true;
					if (result == CreateBrokerOrderResult.SymbolNotSupport)
					{
						args.Result = string.Format("{0}/{1}/{2}: Symbol not support!",
							args.AccRec, args.BrokerOrderCreater, brokerSymbol);
						return false;
					}
				}
				return true;
			}

			#endregion
		}
	}
}
