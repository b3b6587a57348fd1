/*
 * Places orders on a fixed group of symbols instead of one, split into a buy-side list of legs and
 * a sell-side list of legs that the constructor builds. For each order, CreateAPOrderImpl decides
 * which list holds the entry legs and which the exit legs, then forces the order to market. The
 * broker-order override then sends the exit legs before the entry legs, each through
 * Symbol.CreateBrokerOrder. CurSymbolEntry_ and CurSymbolExit_ are set by CreateAPOrderImpl and
 * read later by CreateBrokerOrder, so for a given order CreateAPOrderImpl must run before
 * CreateBrokerOrder. When the strategy enables OPMaster, GetOPPrice refreshes the exit price and
 * strike steps before each order.
 */
using System.Collections.Generic;

namespace Fenvivia
{
    public class APTraderGroupSymbol : APTrader
    {
        public APTraderGroupSymbol(BaseTradingCenter tradingCenter, int apTraderID, string symbolGroupName //
            , SymbolGroup symbolGroup, TraderAdditionalParams additionalParams, TraderStrategy strategy, TraderStrategyMods mods //
            , InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM, out string errmsg)
            : base(tradingCenter, apTraderID, additionalParams, strategy, mods)
        {
            this.SymbolGroupName_ = "組合商品:" + symbolGroupName;

            this.SymbolGroupID_ = symbolGroupName;
            // If the buy legs fail, errmsg is set and SymbolSell_ stays null, so the caller must
            // check errmsg before using this trader.
            this.SymbolBuy_ = APTraderGroupSymbol.CreateSymbols(symbolGroup.SymbolBuy, mods, deliveryMods, forceRollOverHHMM, out errmsg);
            if (string.IsNullOrEmpty(errmsg))
            {
                this.SymbolSell_ = APTraderGroupSymbol.CreateSymbols(symbolGroup.SymbolSell, mods, deliveryMods, forceRollOverHHMM, out errmsg);
            }
        }

        private string SymbolGroupName_;
        private List<APTrader.Symbol> SymbolBuy_;
        private List<APTrader.Symbol> SymbolSell_;
        private double ExitPrice_ = 0;
        private int EntryStrikePriceStep_;
        private int ExitStrikePriceStep_;

        private string SymbolGroupID_;
        private List<APTrader.Symbol> CurSymbolEntry_;
        private List<APTrader.Symbol> CurSymbolExit_;

        /// <summary>
        /// Builds one Symbol per record and stops at the first leg whose BrokerSymbol could not be
        /// resolved, returning null with a message, so a group is built whole or not at all. An
        /// empty recs gives an empty list and a null errmsg.
        /// </summary>
        private static List<APTrader.Symbol> CreateSymbols(SymbolOrderQtys recs, TraderStrategyMods mods //
            , InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM, out string errmsg)
        {
            List<APTrader.Symbol> rList = new List<Symbol>();

            foreach (SymbolOrderQty rec in recs)
            {
                APTrader.Symbol symbol = new APTrader.Symbol(rec, mods, deliveryMods, forceRollOverHHMM);
                if (symbol.BrokerSymbol == null)
                {
                    errmsg = string.Format("無法建立商品: {0}, {1}", rec.SymbolKey, rec.SymbolMarket);
                    return null;
                }
                rList.Add(symbol);
            }
            errmsg = null;
            return rList;
        }

        /// <summary>
        /// Only two cases are parked through AddDisabledOrder: limit orders while limit prices are
        /// disabled, and stop or stop-limit orders while stop orders are disabled. Every other case
        /// returns null.
        /// </summary>
        public override APOrder CheckAddDisabledOrder(int apOrderID, ref SNewOrder SOrder, ref string msgReject)
        {
            switch (SOrder.PType_)
            {
                case OrderPType.Limit:
                    if (this.Strategy_.IsLimitPriceDisabled == false)
                    {
                        return null;
                    }
                    break;

                case OrderPType.Stop:
                case OrderPType.StopLimit:
                    if (this.Strategy_.IsStopOrderDisabled == false)
                    {
                        return null;
                    }
                    break;

                default:
                    return null;
            }

            return this.AddDisabledOrder(apOrderID, ref SOrder, ref msgReject);
        }

        protected override void AfterRemoveDisabledOrder(APOrder apOrder)
        {

        }

        protected override APOrder CreateAPOrderImpl(int apOrderID, ref SNewOrder SOrder, InventoryTable invTable, ref string result)
        {
            // Legs come only from the group, so an order that names its own symbol is rejected.
            if (SOrder.Symbol_ != null)
            {
                result = "組合商品交易,下單時不可再指定商品!";
                return null;
            }

            if (this.Strategy_.OPMasterEnable)
            {
                this.GetOPPrice();
            }

            if (SOrder.EType_ == OrderEType.Entry)
            {
                // An entry quantity of 1 only opens a position. A quantity of 2 also closes the
                // opposite side first. Example: Entry, Buy, quantity 2 sets exit to SymbolSell_
                // and entry to SymbolBuy_.
                switch (SOrder.Quantity_)
                {
                    case 1:
                        this.CurSymbolExit_ = null;
                        break;
                    case 2:
                        this.CurSymbolExit_ = (SOrder.Side_ == OrderSide.Buy ? this.SymbolSell_ : this.SymbolBuy_);
                        break;
                    default:
                        result = "組合商品,進場單,數量僅可為 1 或 2";
                        return null;
                }
                this.CurSymbolEntry_ = (SOrder.Side_ == OrderSide.Buy ? this.SymbolBuy_ : this.SymbolSell_);
                // The side is rewritten because the real direction of each leg comes from which
                // list is chosen. An entry is always seen as a buy from here on.
                SOrder.Side_ = OrderSide.Buy;
            }
            else
            {
                if (SOrder.Quantity_ != 1)
                {
                    result = "組合商品,出場單,數量僅可為 1";
                    return null;
                }

                this.CurSymbolEntry_ = null;
                this.CurSymbolExit_ = (SOrder.Side_ == OrderSide.Buy ? this.SymbolSell_ : this.SymbolBuy_);
                // An exit is always passed on as a sell, for the same reason. For a buy exit, the
                // sell-side legs are the ones closed.
                SOrder.Side_ = OrderSide.Sell;
            }

            // The base class always receives a market order. The type of each leg is settled later
            // in CreateBrokerOrder.
            SOrder.PType_ = OrderPType.Market;
            return base.CreateAPOrderImpl(apOrderID, ref SOrder, invTable, ref result);
        }

        protected bool CreateBrokerOrder(List<APTrader.Symbol> symbols, APOrder apOrder, AccQty acc //
            , ref SNewOrder SOrder, InventoryTable invTable, ref string result)
        {
            // Price, stop-limit price and type are saved because each leg overwrites SOrder; they
            // are restored after the loop and on failure.
            double orderPrice = SOrder.Price_;
            // Each leg overwrites price, stop-limit price and type in SOrder, so these are saved
            // here and restored after the loop and on failure.
            double orderStopLimitPrice = SOrder.StopLimitPrice_;
            OrderPType orderPType = SOrder.PType_;

            string logMsg = string.Empty;

            foreach (APTrader.Symbol smb in symbols)
            {
                // Each leg's quantity is its own quantity times the account multiplier, e.g. 2 × 3
                // = 6. Quantity_ is not restored afterwards.
                SOrder.Quantity_ = smb.OrigQuantity * acc.QtyMul;
                SOrder.Price_ = orderPrice;
                SOrder.StopLimitPrice_ = apOrder.StopLimitPrice = orderStopLimitPrice;

                // A leg whose volatility or interest settings differ from these values is sent as
                // a limit order, and its log line adds days to maturity. Any other leg keeps the
                // saved order type.
                if (smb.BuyVolatility != 100 || smb.SellVolatility > 0 || smb.RiskFreeInterestRate != 2)
                {
                    SOrder.PType_ = OrderPType.Limit;

                    // DeliveryYYYYMM1 is split into year and month, e.g. 202406 gives 2024 and 6.
                    int daysToMaturity = Tools.OptionOverMaturityDay(smb.BrokerSymbol.DeliveryYYYYMM1 / 100, smb.BrokerSymbol.DeliveryYYYYMM1 % 100, Tools.OptionMaturityWeek(smb.BrokerSymbol.ToString()));

                    logMsg = string.Format("組合商品：{0}，價格倍數：{1}倍，支援停止限價商品讓價(外)：{2}，買進波動率：{3}%，賣出波動率：{4}%，無風險利率：{5}%，到期天數：{6}天", smb.BrokerSymbol, smb.PriceMultiple
                        , smb.PriceStep, smb.BuyVolatility, smb.SellVolatility, smb.RiskFreeInterestRate, daysToMaturity);
                }
                else
                {
                    SOrder.PType_ = orderPType;

                    logMsg = string.Format("組合商品：{0}，價格倍數：{1}倍，支援停止限價商品讓價(外)：{2}", smb.BrokerSymbol, smb.PriceMultiple, smb.PriceStep);
                }

                ((apOrder.Owner as APTrader).TradingCenter).WriteLogMsg(MessageLevel.Information, logMsg);

                int iPriceStep = 0;
                // This compares list references, so only the list stored in CurSymbolExit_ uses
                // the exit strike step.
                if (symbols == CurSymbolExit_)
                {
                    iPriceStep = ExitStrikePriceStep_;
                }
                else
                {
                    iPriceStep = EntryStrikePriceStep_;
                }
                // A failed leg stops the loop at once. Legs already sent are not undone here.
                if (smb.CreateBrokerOrder(this.QtySplit, apOrder, acc, ref SOrder, invTable, ref result, iPriceStep) == false)
                {
                    SOrder.Price_ = orderPrice;
                    SOrder.StopLimitPrice_ = orderStopLimitPrice;
                    SOrder.PType_ = orderPType;
                    return false;
                }
            }
            SOrder.Price_ = orderPrice;
            SOrder.StopLimitPrice_ = orderStopLimitPrice;
            SOrder.PType_ = orderPType;
            return true;
        }

        protected override bool CreateBrokerOrder(APOrder apOrder, AccQty acc //
            , ref SNewOrder SOrder, InventoryTable invTable, ref string result)
        {
            // StrikePrice is reset to 0 on every call, and strikePriceTemp keeps that 0 for the
            // entry legs.
            double strikePriceTemp = SOrder.StrikePrice = 0;

            if (CurSymbolEntry_ == null)
            {
                // Exit legs use the OP exit price when GetOPPrice found one. Otherwise they use 0.
                SOrder.StrikePrice = ExitPrice_ != 0 ? ExitPrice_ : strikePriceTemp;
                return CreateBrokerOrder(this.CurSymbolExit_, apOrder, acc, ref SOrder, invTable, ref result);
            }
            else if (CurSymbolExit_ != null)
            {
                // In a reversal, the exit legs are sold first and the entry legs bought second. If
                // the exit fails, the entry is skipped.
                SOrder.Side_ = OrderSide.Sell;
                SOrder.StrikePrice = ExitPrice_ != 0 ? ExitPrice_ : strikePriceTemp;
                if (CreateBrokerOrder(this.CurSymbolExit_, apOrder, acc, ref SOrder, invTable, ref result) == false)
                {
                    return false;
                }
                SOrder.Side_ = OrderSide.Buy;
                SOrder.StrikePrice = strikePriceTemp;
            }
            return CreateBrokerOrder(this.CurSymbolEntry_, apOrder, acc, ref SOrder, invTable, ref result);
        }

        public override bool IsGroupOrder
        {
            get { return true; }
        }

        /// <summary>
        /// The legs can belong to different markets, so no single market is returned.
        /// </summary>
        public override string GetFixedSymbolDesp(out SymbolMarket symbMarket)
        {
            symbMarket = null;
            return this.SymbolGroupName_;
        }

        public override EMethodCreater EMethodCreater
        {
            get { return null; }
        }

        /// <summary>
        /// If the lookup fails, all three values are reset to 0 so figures from an earlier order
        /// are not reused.
        /// </summary>
        private void GetOPPrice()
        {
            double dOPPrice = 0.0;
            int iEntry = 0;
            int iExit = 0;
            int iVolatility = 0;
            if (TradingCenter_.GetGroupOPPrice(SymbolGroupID_, ref dOPPrice, ref iEntry, ref iExit, ref iVolatility))
            {
                ExitPrice_ = dOPPrice;
                EntryStrikePriceStep_ = iEntry;
                ExitStrikePriceStep_ = iExit;
            }
            else
            {
                ExitPrice_ = 0;
                EntryStrikePriceStep_ = 0;
                ExitStrikePriceStep_ = 0;
            }
        }
    }
}
