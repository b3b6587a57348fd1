using System;
using Fenvivia;

namespace Sors
{
    public class BOrderCnf : BOrder
    {
        public static string PersistentName = "SorsCnf";
        public override string RestorerName { get { return PersistentName; } }

        /// <summary>
        /// Full futures ID from the mainland market loader, saved and restored with the order.
        /// </summary>
        string CnfSymbID_;

        public BOrderCnf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, int qty, OrderEType etype) :
            base(owner, accRec, bsymb, pri, qty, etype)
        {
            CnfSymbID_ = Almedor.PELRATOR.CN.MarketLoader.GetCnFutSymbolIDFull(bsymb);
            InitPrice(ptype, pri);
            ChgNewPtype = ptype;
            OrigPType_ = ptype;
        }

        public BOrderCnf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps) :
            base(owner, accRec, bsymb, ps)
        {
            // Read in the same position BuildPersistentString writes it.
            CnfSymbID_ = ps.FetchStr();
        }
        public override void BuildPersistentString(PersistentBuilder sb)
        {
            base.BuildPersistentString(sb);
            sb.Append(CnfSymbID_);
        }
        public override void ChgPri(OrderPType ptype, double newPrice)
        {
            base.ChgPri(ptype, newPrice);
        }
        public override BrokerOrder CreateChgPriOrder(UInt32 qty, OrderPType ptype, double newPri)
        {
            // A buy keeps a positive quantity and a sell becomes negative.
            int qtyChg = (StrOrigBS == "B") ? (int)qty : -(int)qty;
            return new BOrderCnf(BrokerOrderOwner, AccRec, Symbol, ptype, newPri, qtyChg, OrigEType);
        }

        /// <summary>
        /// Market orders go with TIF 'I' and all other price types 'R'.
        /// </summary>
        public override unsafe string SendNewOrder(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, true, ESorAccMkt.esorAccCnFut, CnfSymbID_, string.Empty, (PriceType_ == (sbyte)'M') ? (sbyte)'I' : (sbyte)'R');
        }
        public override unsafe string SendCancel(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, false, ESorAccMkt.esorAccCnFut, CnfSymbID_, string.Empty, (PriceType_ == (sbyte)'M') ? (sbyte)'I' : (sbyte)'R');
        }
    }
}
