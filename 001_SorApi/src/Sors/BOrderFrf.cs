using System;
using Fenvivia;

namespace Sors
{
    public class BOrderFrf : BOrder
    {
        public static string PersistentName = "SorsFrf";
        public override string RestorerName { get { return PersistentName; } }

        string SymbID_;
        string ExchgID_;
        sbyte TIF_char_;
        public sbyte TIF_char { get { return this.TIF_char_; } set { TIF_char_ = value; } }

        public BOrderFrf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM, int qtyInventory, OrderEType etype) :
            base(owner, accRec, bsymb, qtyInventory, etype)
        {
            // The delivery month is not used here, unlike the Taiwan futures order; the order
            // closes the inventory, so it takes the opposite of the original side.
            SetSymbol(bsymb);
            StrBSCode1_ = (StrOrigBS_ == "B") ? "S" : "B";
            PriceType_ = (sbyte)'M';
            StrPrice_ = string.Empty;
            TIF_char_ = (sbyte)'I';
        }
        public BOrderFrf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM, int qtyInventory) :
            base(owner, accRec, bsymb, qtyInventory)
        {
            SetSymbol(bsymb);
            StrBSCode1_ = (StrOrigBS_ == "B") ? "S" : "B";
            PriceType_ = (sbyte)'M';
            StrPrice_ = string.Empty;
            TIF_char_ = (sbyte)'I';
        }
        public BOrderFrf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, int qty, OrderEType etype, SymbolMarketFlags marketFlags)
            : base(owner, accRec, bsymb, pri, qty, etype)
        {
            SetSymbol(bsymb);
            // The stop-limit price and market flags are passed to InitRFPrice along with the
            // price.
            InitRFPrice(ptype, pri, StpLmtPrice, marketFlags);
            TIF_char_ = (ptype == OrderPType.Market) ? (sbyte)'I' : (sbyte)'R';
            ChgNewPtype = ptype;
            OrigPType_ = ptype;
        }

        public BOrderFrf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps) :
            base(owner, accRec, bsymb, ps)
        {
            string tif;
            // The read order must match BuildPersistentString: symbol, exchange, TIF.
            SymbID_ = ps.FetchStr();
            ExchgID_ = ps.FetchStr();
            tif = ps.FetchStr();
            // An empty saved TIF falls back to 'R'.
            TIF_char_ = string.IsNullOrEmpty(tif) ? (sbyte)'R' : (sbyte)tif[0];
        }

        /// <summary>
        /// Takes the symbol key with the exchange cleared, so SymbID_ holds no exchange part, then
        /// puts the exchange back on the shared symbol.
        /// </summary>
        public void SetSymbol(BrokerSymbol bsymb)
        {
            ExchgID_ = bsymb.ExchangeID;
            bsymb.ExchangeID = string.Empty;
            SymbID_ = bsymb.SymbolKey;
            bsymb.ExchangeID = ExchgID_;
        }

        public override void BuildPersistentString(PersistentBuilder sb)
        {
            base.BuildPersistentString(sb);
            sb.Append(SymbID_);
            sb.Append(ExchgID_);
            sb.Append(TIF_char_);
        }

        public override void ChgPri(OrderPType ptype, double newPrice)
        {
            base.ChgPri(ptype, newPrice);
        }
        public override BrokerOrder CreateChgPriOrder(UInt32 qty, OrderPType ptype, double newPri)
        {
            int qtyChg = (StrOrigBS == "B") ? (int)qty : -(int)qty;
            // Market flags are passed as 0 for the new order.
            return new BOrderFrf(BrokerOrderOwner, AccRec, Symbol, ptype, newPri, qtyChg, OrigEType, 0);
        }

        public override unsafe string SendNewOrder(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, true, ESorAccMkt.esorAccFrFut, SymbID_, ExchgID_, TIF_char_);
        }
        public override unsafe string SendCancel(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, false, ESorAccMkt.esorAccFrFut, SymbID_, ExchgID_, TIF_char_);
        }
    }
}
