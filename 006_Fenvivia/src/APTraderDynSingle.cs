/*
 * Manages order entry for a trader bound to one symbol. CheckAddDisabledOrder decides whether an
 * incoming order is parked as disabled. AfterRemoveDisabledOrder records the removed order's
 * original type and stop-limit price. CreateAPOrderImpl reads that record once to turn a Market
 * order, or a washed Limit order, into a Limit order with a price step and a timed follow-up
 * action, then clears it. CreateBrokerOrder scales quantity per account, and APTraderDynSingle
 * re-targets the shared Symbol_ to each order's symbol before the base path runs.
 */
using System;

namespace Fenvivia
{
	public abstract class APTraderSingleSymbolBase : APTrader
	{
		public Symbol Symbol_;

		/// <summary>
		/// Type and price of the last removed disabled order; they steer only the next order
		/// CreateAPOrderImpl builds, which then resets them.
		/// </summary>
		private OrderPType PrevPType_ = OrderPType.Market;
		private double PrevStopLimtitPirce = 0;

		public APTraderSingleSymbolBase( BaseTradingCenter tradingCenter, int apTraderID, TraderAdditionalParams additionalParams, TraderStrategy strategy, TraderStrategyMods mods )
			: base( tradingCenter, apTraderID, additionalParams, strategy, mods )
		{
		}

		public override APOrder CheckAddDisabledOrder( int apOrderID, ref SNewOrder SOrder, ref string msgReject )
		{
			switch ( SOrder.PType_ )
			{
				// A Limit that follows a removed StopLimit is parked unless it carries the wash
				// flag. A washed Limit in that state is never parked, even when limit prices are
				// disabled.
				case OrderPType.Limit:
					if ( PrevPType_ == OrderPType.StopLimit && !SOrder.WashOrderFlag )
						return AddDisabledOrder( apOrderID, ref SOrder, ref msgReject );

					if ( Strategy_.IsLimitPriceDisabled && PrevPType_ != OrderPType.StopLimit )
						return AddDisabledOrder( apOrderID, ref SOrder, ref msgReject );
					return null;

				case OrderPType.Stop:
					// Stop and StopLimit are parked when the strategy disables stop orders or the
					// market has the StopHold flag.
					if ( !Strategy_.IsStopOrderDisabled && (Symbol_.SymbolMarket.Flags & SymbolMarketFlags.StopHold ) != SymbolMarketFlags.StopHold )
						return null;
					return AddDisabledOrder( apOrderID, ref SOrder, ref msgReject );

				case OrderPType.StopLimit:
					if ( !Strategy_.IsStopOrderDisabled && (Symbol_.SymbolMarket.Flags & SymbolMarketFlags.StopHold ) != SymbolMarketFlags.StopHold )
						return null;
					return AddDisabledOrder( apOrderID, ref SOrder, ref msgReject );
			}
			return null;
		}

		protected override void AfterRemoveDisabledOrder( APOrder apOrder )
		{
			PrevPType_ = apOrder.OrigPType;
			if ( PrevPType_ == OrderPType.StopLimit )
				PrevStopLimtitPirce = apOrder.StopLimitPrice;
		}

		protected override APOrder CreateAPOrderImpl( int apOrderID, ref SNewOrder SOrder, InventoryTable invTable, ref string result )
		{
			MktBetterAfter mktAfterAction = MktBetterAfter.DoNothing;
			int afterSecs = 0;
			double bfBetterPrice = double.MaxValue;

			// Only Market orders, or Limit orders washed after a removed StopLimit, can be
			// converted here.
			if ( SOrder.PType_ == OrderPType.Market ||
				 SOrder.PType_ == OrderPType.Limit && PrevPType_ == OrderPType.StopLimit && SOrder.WashOrderFlag )
			{
				double step = 0;
				bool isBetter = false;

				switch ( PrevPType_ )
				{
					case OrderPType.Market:
						if ( !Strategy_.IsMkt2LimitBetter || SOrder.Price_ == 0 )
							break;

						step = Strategy_.Mkt2LimitBetterStep;
						mktAfterAction = Strategy_.Mkt2LimitBetterAfter;

						afterSecs = Strategy_.Mkt2LimitBetterAfterSecs;
						isBetter = true;
						break;

					case OrderPType.Limit:
					case OrderPType.Stop:
						// Without IsMCSet2MktOrder, a previous Limit or Stop is handled exactly
						// like a previous Market.
						if ( !IsMCSet2MktOrder )
							goto case OrderPType.Market;
						if ( !Strategy_.IsMkt2LimitBetter || SOrder.Price_ == 0 )
							break;

						step = Strategy_.Mkt2LimitBetterStep;
						mktAfterAction = Strategy_.Mkt2LimitBetterAfter;

						afterSecs = Strategy_.Mkt2LimitBetterAfterSecs;
						isBetter = true;
						break;

					case OrderPType.StopLimit:
						if ( !IsMCSet2MktOrder )
							goto case OrderPType.Market;

						// After a StopLimit, the remembered stop-limit price becomes the limit
						// price, with no step and no timed action; afterSecs is still filled in.
						step = 0;
						mktAfterAction = MktBetterAfter.DoNothing;
						afterSecs = Strategy_.Mkt2LimitBetterAfterSecs;
						SOrder.Price_ = PrevStopLimtitPirce;
						isBetter = true;
						break;
				}

				if ( isBetter )
				{
					// bfBetterPrice keeps the price the order was converted at, or double.MaxValue
					// when no conversion happened.
					bfBetterPrice = SOrder.Price_;
					SOrder.PriceStep = step;
					SOrder.PType_ = OrderPType.Limit;
				}
			}
			else if ( SOrder.PType_ == OrderPType.Stop && ( Symbol_.SymbolMarket.Flags & SymbolMarketFlags.StopLimit ) == SymbolMarketFlags.StopLimit )
			{
				// Sets the stop-limit price one symbol price step beyond the trigger. For example,
				// at 100 with step 0.5, a Buy gets 100.5 and a Sell gets 99.5.
				SOrder.StopLimitPrice_ = SOrder.Side_ == OrderSide.Buy ? SOrder.Price_ + Symbol_.PriceStep : SOrder.Price_ - Symbol_.PriceStep;
			}

			// Cleared before the base call, so the remembered state is used up even if order
			// creation fails.
			PrevPType_ = OrderPType.Market;
			PrevStopLimtitPirce = 0;

			APOrder apOrder = base.CreateAPOrderImpl( apOrderID, ref SOrder, invTable, ref result );
			if ( apOrder == null )
				return null;

			switch ( mktAfterAction )
			{
				case MktBetterAfter.ChgPriToMarket:
					apOrder.IsCanceledNoFilled = false;
					// Sets the deadline for the timed action, e.g. created at 10:00:00 with
					// afterSecs 5 gives 10:00:05. The order joins ChgToMarketAPOrders_, and the
					// layout chooses which timer polls that list.
					apOrder.TimeToChgMarket = apOrder.TimeCreated.AddSeconds( afterSecs );
					ChgToMarketAPOrders_.Add( apOrder );

					if ( TradingCenter.Layout == LayoutType.Almedor || TradingCenter.Layout == LayoutType.CTA )
						AutoChgToMarketTimer2_.Change( 0, 1000 );
					else
                        AutoChgToMarketTimer_.Enabled = true;
					break;
				case MktBetterAfter.CancelOrder:
					apOrder.IsCanceledNoFilled = true;
					AutoChgToMarketTimer_.Enabled = true;
					apOrder.TimeToChgMarket = apOrder.TimeCreated.AddSeconds( afterSecs );
					ChgToMarketAPOrders_.Add( apOrder );

					if ( TradingCenter.Layout == LayoutType.Almedor || TradingCenter.Layout == LayoutType.CTA )
						AutoChgToMarketTimer2_.Change( 0, 1000 );
					else
						AutoChgToMarketTimer_.Enabled = true;
					break;
				case MktBetterAfter.RptDealOnSubmitted:
					break;
			}

			// PType_ is already Limit for a converted order, so the Market test only matches
			// market orders left unconverted.
			if ( ( Strategy.IsRptDealOnSubmitted && mktAfterAction != MktBetterAfter.DoNothing ) ||
				 ( Strategy.IsRptDealOnSubmitted && SOrder.PType_ == OrderPType.Market ) )
			{
				apOrder.IsRptDealOnSubmitted = true;
				apOrder.IsRptSubmittedOnSending = true;
			}

			apOrder.BfBetterPrice = bfBetterPrice;

			return apOrder;
		}

		protected override bool CreateBrokerOrder( APOrder apOrder, AccQty acc, ref SNewOrder SOrder, InventoryTable invTable, ref string result )
		{
			int qty = SOrder.Quantity_;
			// Sends the quantity multiplied by the account's QtyMul, e.g. 2 × 3 = 6. It is then
			// restored so the ref SOrder keeps its unscaled quantity.
			SOrder.Quantity_ = SOrder.Quantity_ * acc.QtyMul;

			bool ret = Symbol_.CreateBrokerOrder( QtySplit, apOrder, acc, ref SOrder, invTable, ref result );

			SOrder.Quantity_ = qty;
			return ret;
		}

		public override void CheckBrokerOrderSymbol( SymbolOrderKey osymb, TraderStrategyMods Strategies, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM )
		{
			Symbol osymb2 = new Symbol( osymb, Strategies, deliveryMods, forceRollOverHHMM );
			// Symbol_ is replaced only when the broker symbol text differs.
			if ( Symbol_.BrokerSymbol.ToString() != osymb2.BrokerSymbol.ToString() )
				Symbol_ = osymb2;
		}
	}

	public class APTraderDynSingle : APTraderSingleSymbolBase
	{
		public APTraderDynSingle( BaseTradingCenter tradingCenter, int apTraderID, TraderAdditionalParams additionalParams, TraderStrategy strategy, TraderStrategyMods mods )
			: base( tradingCenter, apTraderID, additionalParams, strategy, mods )
		{
			// Starts with an empty Symbol that CreateAPOrderImpl re-initialises for each order.
			Symbol_ = new Symbol();
		}

		public override string GetFixedSymbolDesp( out SymbolMarket symbMarket )
		{
			symbMarket = null;
			return null;
		}

		public override EMethodCreater EMethodCreater
		{
			get
			{
				return Symbol_.EMethodCreater;
            }
		}

		/// <summary>
		/// Orders without a symbol are rejected with a message in result. The symbol's own
		/// EMethodCreater is used when SymbolsMap has it, otherwise the strategy's named one is
		/// used. It is set before InitSymbol and the shared base path.
		/// </summary>
		protected override APOrder CreateAPOrderImpl( int apOrderID, ref SNewOrder SOrder, InventoryTable invTable, ref string result )
		{
			if ( SOrder.Symbol_ == null )
			{
				result = "此交易必須明訂交易商品!";
				return null;
			}

			SymbolOrderKey symbOrderKey;
			if ( Strategy_.SymbolsMap.TryGetValue( SOrder.Symbol_.SymbolKey, out symbOrderKey ) )
				Symbol_.EMethodCreater = symbOrderKey.EMethodCreater;
			else
				Symbol_.EMethodCreater = Fenvivia.EMethodCreater.GetEMethodCreater( Strategy_.EMethodName );

			Symbol_.InitSymbol( SOrder.Symbol_ );

			return base.CreateAPOrderImpl( apOrderID, ref SOrder, invTable, ref result );
		}
	}
}
