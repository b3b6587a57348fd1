using System;
using Fenvivia;

namespace Sors
{
    public class BOrderTwf : BOrder
    {
        public static string PersistentName = "SorsTwf";
        public override string RestorerName { get { return PersistentName; } }

        string TwfSymbID_;
        sbyte TIF_char_;

        public BOrderTwf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM, int qtyInventory, OrderEType etype) :
            base(owner, accRec, bsymb, qtyInventory, etype)
        {
            // With a new delivery month this becomes a spread of the form "symbol/code".
            TwfSymbID_ = Almedor.PELRATOR.TW.MarketLoader.GetTwFutSymbolIDFull(bsymb);
            // Leg 1 closes the inventory, so it takes the opposite of the original side; for the
            // spread, leg 2 keeps the original side, e.g. an original "B" gives leg 1 "S" and leg 2 "B".
            StrBSCode1_ = (StrOrigBS_ == "B") ? "S" : "B";
            if (newDeliveryYYYYMM != 0)
            {
                TwfSymbID_ += "/" + Almedor.PELRATOR.TW.MarketLoader.ToTwFutCode(newDeliveryYYYYMM, BrokerSymbolKind.Future);
                StrBSCode2_ = StrOrigBS_;
            }
            // Inventory orders go at market with an empty price string and TIF 'I'.
            PriceType_ = (sbyte)'M';
            StrPrice_ = string.Empty;
            TIF_char_ = (sbyte)'I';
        }
        public BOrderTwf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM, int qtyInventory) :
            base(owner, accRec, bsymb, qtyInventory)
        {
            TwfSymbID_ = Almedor.PELRATOR.TW.MarketLoader.GetTwFutSymbolIDFull(bsymb);
            StrBSCode1_ = (StrOrigBS_ == "B") ? "S" : "B";
            if (newDeliveryYYYYMM != 0)
            {
                TwfSymbID_ += "/" + Almedor.PELRATOR.TW.MarketLoader.ToTwFutCode(newDeliveryYYYYMM, BrokerSymbolKind.Future);
                StrBSCode2_ = StrOrigBS_;
            }
            PriceType_ = (sbyte)'M';
            StrPrice_ = string.Empty;
            TIF_char_ = (sbyte)'I';
        }
        public BOrderTwf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, int qty, OrderEType etype)
            : base(owner, accRec, bsymb, pri, qty, etype)
        {

            TwfSymbID_ = Almedor.PELRATOR.TW.MarketLoader.GetTwFutSymbolIDFull(bsymb);
            InitPrice(ptype, pri);
            // Market orders get TIF 'I' and all other price types 'R'.
            TIF_char_ = (ptype == OrderPType.Market) ? (sbyte)'I' : (sbyte)'R';
            ChgNewPtype = ptype;
            OrigPType_ = ptype;
        }
        public BOrderTwf(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps)
            : base(owner, accRec, bsymb, ps)
        {
            // Fields must be fetched in the same order BuildPersistentString appends them: symbol
            // ID, then TIF.
            string tif = null;
            TwfSymbID_ = ps.FetchStr();
            tif = ps.FetchStr();
            // A missing TIF in a saved record falls back to 'R'.
            TIF_char_ = string.IsNullOrEmpty(tif) ? (sbyte)'R' : (sbyte)tif[0];
        }

        public override void BuildPersistentString(PersistentBuilder sb)
        {
            base.BuildPersistentString(sb);
            sb.Append(TwfSymbID_);
            sb.Append(TIF_char_);
        }

        public override void ChgPri(OrderPType ptype, double newPrice)
        {
            base.ChgPri(ptype, newPrice);
        }
        public override BrokerOrder CreateChgPriOrder(UInt32 qty, OrderPType ptype, double newPri)
        {
            // The quantity is signed from the original side, so a buy of 3 gives +3 and a sell
            // gives -3.
            int qtyChg = (StrOrigBS == "B") ? (int)qty : -(int)qty;
            return new BOrderTwf(BrokerOrderOwner, AccRec, Symbol, ptype, newPri, qtyChg, OrigEType);
        }

        public override unsafe string SendNewOrder(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, true, ESorAccMkt.esorAccTwFut, TwfSymbID_, string.Empty, TIF_char_);
        }
        public override unsafe string SendCancel(TSorClient* sorcli)
        {
            return SendOrdReq(sorcli, false, ESorAccMkt.esorAccTwFut, TwfSymbID_, string.Empty, TIF_char_);
        }
    }
}
