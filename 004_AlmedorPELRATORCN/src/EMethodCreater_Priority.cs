using Strategy = global::Fenvivia;

namespace Almedor.PELRATOR.CN
{
    class EMethodCreater_Priority : Strategy.EMethodCreater_ClearInv
    {
        public EMethodCreater_Priority(string name, Strategy.InventoryKind invKind)
            : base(name, invKind)
        {
        }

        public override Strategy.EMethod CreateEMethod(ref string symbolKey, Strategy.InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            Strategy.EMethodCreater.CheckSymbolKey(
                ref symbolKey,
                deliveryMods,
                forceRollOverHHMM);

            return new EMethod(this.InvKind_);
        }

        class EMethod : Strategy.EMethodCreater_ClearInv.EMethod
        {
            public EMethod(Strategy.InventoryKind invKind)
                : base(invKind)
            {
            }

            public override bool CreateBrokerOrder(Strategy.APTrader.Symbol apt, Strategy.EMethodArgs args)
            {
                bool isBuy = (args.SOrder.Side_ == Strategy.OrderSide.Buy);
                Strategy.InventoryKind sinvKind, sinvKind2;
                Strategy.OrderEType etype, etype2, etypeIfFail;
                switch (this.InvKind_)
                {
                case Strategy.InventoryKind.EodBuy:
                case Strategy.InventoryKind.EodSell:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.EodSell;
                        sinvKind2 = Strategy.InventoryKind.TodaySell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.EodBuy;
                        sinvKind2 = Strategy.InventoryKind.TodayBuy;
                    }
                    etype = Strategy.OrderEType.Close_Eod;
                    etype2 = Strategy.OrderEType.Close_Today;
                    etypeIfFail = Strategy.OrderEType.Close;
                    break;
                case Strategy.InventoryKind.RoundHedgeTodayBuy:
                case Strategy.InventoryKind.RoundHedgeTodaySell:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.RoundHedgeTodaySell;
                        sinvKind2 = Strategy.InventoryKind.RoundHedgeEodSell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.RoundHedgeTodayBuy;
                        sinvKind2 = Strategy.InventoryKind.RoundHedgeEodBuy;
                    }
                    etype = Strategy.OrderEType.RoundHedgeClose_Today;
                    etype2 = Strategy.OrderEType.RoundHedgeClose_Eod;
                    etypeIfFail = Strategy.OrderEType.RoundHedgeClose;
                    break;
                case Strategy.InventoryKind.RoundHedgeEodBuy:
                case Strategy.InventoryKind.RoundHedgeEodSell:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.RoundHedgeEodSell;
                        sinvKind2 = Strategy.InventoryKind.RoundHedgeTodaySell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.RoundHedgeEodBuy;
                        sinvKind2 = Strategy.InventoryKind.RoundHedgeTodayBuy;
                    }
                    etype = Strategy.OrderEType.RoundHedgeClose_Eod;
                    etype2 = Strategy.OrderEType.RoundHedgeClose_Today;
                    etypeIfFail = Strategy.OrderEType.RoundHedgeClose;
                    break;
                case Strategy.InventoryKind.HedgeTodayBuy:
                case Strategy.InventoryKind.HedgeTodaySell:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.HedgeTodaySell;
                        sinvKind2 = Strategy.InventoryKind.HedgeEodSell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.HedgeTodayBuy;
                        sinvKind2 = Strategy.InventoryKind.HedgeEodBuy;
                    }
                    etype = Strategy.OrderEType.HedgeClose_Today;
                    etype2 = Strategy.OrderEType.HedgeClose_Eod;
                    etypeIfFail = Strategy.OrderEType.HedgeClose;
                    break;
                case Strategy.InventoryKind.HedgeEodBuy:
                case Strategy.InventoryKind.HedgeEodSell:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.HedgeEodSell;
                        sinvKind2 = Strategy.InventoryKind.HedgeTodaySell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.HedgeEodBuy;
                        sinvKind2 = Strategy.InventoryKind.HedgeTodayBuy;
                    }
                    etype = Strategy.OrderEType.HedgeClose_Eod;
                    etype2 = Strategy.OrderEType.HedgeClose_Today;
                    etypeIfFail = Strategy.OrderEType.HedgeClose;
                    break;
                case Strategy.InventoryKind.TodayBuy:
                case Strategy.InventoryKind.TodaySell:
                default:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.TodaySell;
                        sinvKind2 = Strategy.InventoryKind.EodSell;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.TodayBuy;
                        sinvKind2 = Strategy.InventoryKind.EodBuy;
                    }
                    etype = Strategy.OrderEType.Close_Today;
                    etype2 = Strategy.OrderEType.Close_Eod;
                    etypeIfFail = Strategy.OrderEType.Close;
                    break;
                }

                if (!CreateBrokerOrder_InvKind(apt, args, sinvKind, etype))
                    return false;

                if (!CreateBrokerOrder_InvKind(apt, args, sinvKind2, etype2))
                    return false;

                return apt.CreateBrokerOrder(args, etypeIfFail);
            }
        }
    }
}
