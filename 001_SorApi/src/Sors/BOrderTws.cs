using System;
using Fenvivia;

namespace Sors
{
    public class BOrderTws : BOrder
    {
        public static string PersistentName = "SorsTws";
        public override string RestorerName { get { return PersistentName; } }

        /// <summary>
        /// The price and price type are set through InitPrice.
        /// </summary>
        public BOrderTws(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, int qty, OrderEType etype)
            : base(owner, accRec, bsymb, pri, qty, etype)
        {
            InitPrice(ptype, pri);
        }
        public BOrderTws(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps)
            : base(owner, accRec, bsymb, ps)
        {
        }

        /// <summary>
        /// Adds no fields of its own, so restore reads only what the base wrote.
        /// </summary>
        public override void BuildPersistentString(PersistentBuilder sb)
        {
            base.BuildPersistentString(sb);
        }

        public override void ChgPri(OrderPType ptype, double newPrice)
        {
            base.ChgPri(ptype, newPrice);
        }
        public override BrokerOrder CreateChgPriOrder(UInt32 qty, OrderPType ptype, double newPri)
        {
            // Sell orders carry a negative quantity, e.g. a sell of 5 becomes -5.
            int qtyChg = (StrOrigBS == "B") ? (int)qty : -(int)qty;
            return new BOrderTws(BrokerOrderOwner, AccRec, Symbol, ptype, newPri, qtyChg, OrigEType);
        }

        /// <summary>
        /// Market orders go with TIF 'I' and all other price types 'R'.
        /// </summary>
        public override unsafe string SendNewOrder(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, true, ESorAccMkt.esorAccTwStk, BrokerSymbolKey, string.Empty, (PriceType_ == (sbyte)'M') ? (sbyte)'I' : (sbyte)'R');
        }
        public override unsafe string SendCancel(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, false, ESorAccMkt.esorAccTwStk, BrokerSymbolKey, string.Empty, (PriceType_ == (sbyte)'M') ? (sbyte)'I' : (sbyte)'R');
        }
    }
}
