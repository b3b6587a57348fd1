/*
 * Builds execution methods that close existing positions in a fixed bucket order. A creator is
 * built with an inventory kind, and CreateEMethod passes that kind to each nested EMethod it
 * returns. For each order, the EMethod picks the opposite-side inventory in the same category
 * (Spc, Arb or Hdg). It tries the preferred Td or Yd bucket first, then the other bucket, and
 * finally sends an Exit order to the broker.
 */
using Strategy = global::Fenvivia;

namespace Almedor.PELRATOR.CN
{
    class EMethodCreater_Priority : Strategy.EMethodCreater_ClearInv
    {
        /// <summary>
        /// The name is the label registered with EMethodCreater, and invKind selects both the
        /// category and which bucket is closed first. The loader only passes Long kinds, but the
        /// Short kinds map to the same branches.
        /// </summary>
        public EMethodCreater_Priority(string name, Strategy.InventoryKind invKind)
            : base(name, invKind)
        {
        }

        /// <summary>
        /// symbolKey goes by reference to the base CheckSymbolKey before the method is made, so any
        /// change it makes reaches the caller. deliveryMods and forceRollOverHHMM serve that check
        /// only. The returned EMethod carries just the inventory kind.
        /// </summary>
        public override Strategy.EMethod CreateEMethod(ref string symbolKey, Strategy.InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            Strategy.EMethodCreater.CheckSymbolKey(
                ref symbolKey,
                deliveryMods,
                forceRollOverHHMM);

            return new EMethod(this.InvKind_);
        }

        /// <summary>
        /// Per-order executor that reads the creator's kind through the base class's InvKind_.
        /// </summary>
        class EMethod : Strategy.EMethodCreater_ClearInv.EMethod
        {
            public EMethod(Strategy.InventoryKind invKind)
                : base(invKind)
            {
            }

            public override bool CreateBrokerOrder(Strategy.APTrader.Symbol apt, Strategy.EMethodArgs args)
            {
                // A buy draws on Short inventory and a sell on Long inventory, so the side picks
                // the Short or Long pair in every branch below.
                bool isBuy = (args.SOrder.Side_ == Strategy.OrderSide.Buy);
                Strategy.InventoryKind sinvKind, sinvKind2;
                Strategy.OrderEType etype, etype2, etypeIfFail;
                // Each case pair takes its first bucket from the Td or Yd half of InvKind_ and its
                // second from the other half; Long and Short of one bucket behave alike. For
                // example, ArbLongYd with a sell gives ArbLongYd with ArbCloseYesterday first,
                // then ArbLongTd with ArbCloseToday.
                switch (this.InvKind_)
                {
                case Strategy.InventoryKind.SpcLongYd:
                case Strategy.InventoryKind.SpcShortYd:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.SpcShortYd;
                        sinvKind2 = Strategy.InventoryKind.SpcShortTd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.SpcLongYd;
                        sinvKind2 = Strategy.InventoryKind.SpcLongTd;
                    }
                    etype = Strategy.OrderEType.SpcCloseYesterday;
                    etype2 = Strategy.OrderEType.SpcCloseToday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                case Strategy.InventoryKind.ArbLongTd:
                case Strategy.InventoryKind.ArbShortTd:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.ArbShortTd;
                        sinvKind2 = Strategy.InventoryKind.ArbShortYd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.ArbLongTd;
                        sinvKind2 = Strategy.InventoryKind.ArbLongYd;
                    }
                    etype = Strategy.OrderEType.ArbCloseToday;
                    etype2 = Strategy.OrderEType.ArbCloseYesterday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                case Strategy.InventoryKind.ArbLongYd:
                case Strategy.InventoryKind.ArbShortYd:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.ArbShortYd;
                        sinvKind2 = Strategy.InventoryKind.ArbShortTd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.ArbLongYd;
                        sinvKind2 = Strategy.InventoryKind.ArbLongTd;
                    }
                    etype = Strategy.OrderEType.ArbCloseYesterday;
                    etype2 = Strategy.OrderEType.ArbCloseToday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                case Strategy.InventoryKind.HdgLongTd:
                case Strategy.InventoryKind.HdgShortTd:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.HdgShortTd;
                        sinvKind2 = Strategy.InventoryKind.HdgShortYd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.HdgLongTd;
                        sinvKind2 = Strategy.InventoryKind.HdgLongYd;
                    }
                    etype = Strategy.OrderEType.HdgCloseToday;
                    etype2 = Strategy.OrderEType.HdgCloseYesterday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                case Strategy.InventoryKind.HdgLongYd:
                case Strategy.InventoryKind.HdgShortYd:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.HdgShortYd;
                        sinvKind2 = Strategy.InventoryKind.HdgShortTd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.HdgLongYd;
                        sinvKind2 = Strategy.InventoryKind.HdgLongTd;
                    }
                    etype = Strategy.OrderEType.HdgCloseYesterday;
                    etype2 = Strategy.OrderEType.HdgCloseToday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                case Strategy.InventoryKind.SpcLongTd:
                case Strategy.InventoryKind.SpcShortTd:
                // Any kind not listed shares the Spc Td branch, so it closes today's speculative
                // bucket first.
                default:
                    if (isBuy)
                    {
                        sinvKind = Strategy.InventoryKind.SpcShortTd;
                        sinvKind2 = Strategy.InventoryKind.SpcShortYd;
                    }
                    else
                    {
                        sinvKind = Strategy.InventoryKind.SpcLongTd;
                        sinvKind2 = Strategy.InventoryKind.SpcLongYd;
                    }
                    etype = Strategy.OrderEType.SpcCloseToday;
                    etype2 = Strategy.OrderEType.SpcCloseYesterday;
                    etypeIfFail = Strategy.OrderEType.Exit;
                    break;
                }

                // The buckets are tried strictly in order. A false result from either step returns
                // false at once, and the Exit order is never placed.
                if (!CreateBrokerOrder_InvKind(apt, args, sinvKind, etype))
                    return false;

                if (!CreateBrokerOrder_InvKind(apt, args, sinvKind2, etype2))
                    return false;

                // Reached only when both bucket steps succeed. The last broker order uses
                // etypeIfFail, which is Exit in every branch.
                return apt.CreateBrokerOrder(args, etypeIfFail);
            }
        }
    }
}
