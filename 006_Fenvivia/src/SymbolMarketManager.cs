/*
 * Keeps a process-wide registry of symbol markets and resolves which market a symbol belongs to.
 * AddMarket appends each new market to a static array and uses its array position as its Index.
 * IsNullOrInvalid counts a market as valid only while that index is below the current count, so
 * the -1 unknown market is never valid. The first stock-flagged market and the first
 * HasExpited-flagged market become the stock and futures defaults. Each market's constructor also
 * claims the default for its accounting market if none is set. Symbol lookup tries, in order, the
 * symbol's own market, then a GetSymbolMarket subscriber, then its exchange ID.
 */
using System.Collections.Generic;

namespace Fenvivia
{
    /// <summary>
    /// 表示一個商品期交所別.
    /// </summary>
    public class SymbolMarket
    {
        private int Index_;
        private string ID_;
        private string ShortName_;
        private string Desp_;
        private SymbolMarketFlags Flags_;
        private int AccMarketIndex_;

        //key = exchangeID
        private System.Collections.Generic.SortedList<string, object> Exchanges_ = new System.Collections.Generic.SortedList<string, object>();

        public SymbolMarket(int index, string id, string shortName, string desp, SymbolMarketFlags flags, int accMarketIndex, string spcExchgs)
        {
            this.Index_ = index;
            this.ID_ = id;
            this.ShortName_ = shortName;
            this.Desp_ = desp;
            this.Flags_ = flags;
            this.AccMarketIndex_ = accMarketIndex;

            // spcExchgs must not be null. "A,,B,A" keeps A and B, because empty and repeated
            // entries are skipped and IDs are matched exactly as written.
            string[] exchgs = spcExchgs.Split(',');

            //移除空白歸類.
            foreach (string exchgid in exchgs)
            {
                if (string.IsNullOrEmpty(exchgid) == false && Exchanges_.ContainsKey(exchgid) == false)
                {
                    Exchanges_.Add(exchgid, null);
                }
            }

            //簿記幣別屬於此交易所
            AccMarketDesp accm = AccMarketManager.GetAccMarketDesp(accMarketIndex);
            // The first valid market registered for an accounting market becomes its default.
            // Later markets leave it unchanged.
            if (accm != null && SymbolMarket.IsNullOrInvalid(accm.DefaultSymbolMarket))
            {
                accm.DefaultSymbolMarket = this;
            }
        }

        public int Index
        {
            get { return this.Index_; }
        }

        public static bool IsNullOrInvalid(SymbolMarket m)
        {
            // Count is the current length of the registry array, e.g. with 3 markets only indexes
            // 0–2 are valid.
            return (m == null || m.Index_ < 0 || SymbolMarketManager.Count <= m.Index_);
        }

        public string ID
        {
            get { return this.ID_; }
        }
        public string ShortName
        {
            get { return this.ShortName_; }
        }
        public string Desp
        {
            get { return this.Desp_; }
        }
        public int AccMarketIndex
        {
            get { return this.AccMarketIndex_; }
        }
        public AccMarket AccMarket
        {
            get { return AccMarketManager.GetAccMarket(this.AccMarketIndex_); }
        }
        public bool HasAccMarket(AccMarket accm)
        {
            AccMarket am = this.AccMarket;
            // True when every bit of this market's accounting market is in accm and it is not
            // None. E.g. A against A|B gives true; A|B against A gives false.
            return ((am & accm) == am && am != AccMarket.None);
        }
        public SymbolMarketFlags Flags
        {
            get { return this.Flags_; }
        }
        public bool AllowGroupOrder
        {
            get { return (this.Flags_ & SymbolMarketFlags.AllowGroupOrder) == SymbolMarketFlags.AllowGroupOrder; }
        }
        public bool ContainsExchange(string exchgid)
        {
            return this.Exchanges_.ContainsKey(exchgid);
        }
        public override string ToString()
        {
            return this.Desp_;
        }
    }
    /// <summary>
    /// 期交所參數
    /// </summary>
    public class GetSymbolMarketHandlerArgs
    {
        public BrokerSymbol Symbol;
        public SymbolMarket Result;

        public GetSymbolMarketHandlerArgs(BrokerSymbol bsymb)
        {
            this.Symbol = bsymb;
        }
    }
    /// <summary>
    /// 取得交易所函式
    /// </summary>
    public class SymbolMarketManager
    {
        public SymbolMarketManager()
        {

        }

        private static MarketDesps MarketDesps_ = new MarketDesps();
        private static SymbolMarket UnknowMarket_ = new SymbolMarket(-1, "Unk", "Unknow", "UnknowMarket", SymbolMarketFlags.None, -1, string.Empty);
        public static SymbolMarket DefaultFutMarket_;
        public static SymbolMarket DefaultStkMarket_;

        private class MarketDesps
        {
            public MarketDesps()
            {

            }
            public SymbolMarket AddMarket(string id, string shortName, string desp, SymbolMarketFlags flags, int accMarketIndex, string spcExchgs)
            {
                int i;
                // A repeated ID returns the existing market, and the new arguments are ignored.
                foreach (SymbolMarket mkt in this.AllMarkets_)
                {
                    if (mkt.ID == id)
                    {
                        return mkt;
                    }
                }
                i = this.AllMarkets_.Length;

                // Array.Resize puts a new array in place, so arrays fetched earlier through
                // AllMarkets keep their old contents.
                System.Array.Resize<SymbolMarket>(ref this.AllMarkets_, i + 1);
                SymbolMarket rMkt;
                this.AllMarkets_[i] = rMkt = new SymbolMarket(i, id, shortName, desp, flags, accMarketIndex, spcExchgs);

                // Markets flagged AllowGroupOrder are also added to GroupOrderMarkets_, in
                // registration order.
                if (rMkt.AllowGroupOrder)
                {
                    i = this.GroupOrderMarkets_.Length;
                    System.Array.Resize<SymbolMarket>(ref this.GroupOrderMarkets_, i + 1);
                    this.GroupOrderMarkets_[i] = rMkt;
                }

                return rMkt;
            }

            public SymbolMarket[] AllMarkets_ = new SymbolMarket[0];
            public SymbolMarket[] GroupOrderMarkets_ = new SymbolMarket[0];
        }

        public static SymbolMarket AddMarket(string id, string shortName, string desp, SymbolMarketFlags flags, int accMarketIndex, string spcExchgs)
        {
            SymbolMarket rMkt = MarketDesps_.AddMarket(id, shortName, desp, flags, accMarketIndex, spcExchgs);

            // Each default is set only while it is still null or invalid, so the first matching
            // market wins.
            if ((rMkt.Flags & SymbolMarketFlags.Stock) == SymbolMarketFlags.Stock && SymbolMarket.IsNullOrInvalid(DefaultStkMarket_))
            {
                DefaultStkMarket_ = rMkt;
            }
            if ((rMkt.Flags & SymbolMarketFlags.HasExpited) == SymbolMarketFlags.HasExpited && SymbolMarket.IsNullOrInvalid(DefaultFutMarket_))
            {
                DefaultFutMarket_ = rMkt;
            }

            return rMkt;
        }

        /// <summary>
        /// Matches ID, short name or description, with the first market in registration order
        /// winning. When nothing matches it returns UnknowMarket_, not null.
        /// </summary>
        public static SymbolMarket GetSymbolMarketByDesp(string id)
        {
            foreach (SymbolMarket m in AllMarkets)
            {
                if (m.ID == id || m.ShortName == id || m.Desp == id)
                {
                    return m;
                }
            }
            return UnknowMarket_;
        }
        public static SymbolMarket GetSymbolMarketIn(SymbolMarket[] mkts, SymbolMarket mkt)
        {
            // If mkt is in mkts by index, mkt is returned. Otherwise the last entry that shares
            // mkt's accounting market and HasExpited flag is returned, or mkts[0] if none does. An
            // empty mkts throws IndexOutOfRangeException.
            SymbolMarket mkt0 = mkts[0];
            foreach (SymbolMarket m in mkts)
            {
                if (mkt.Index == m.Index)
                {
                    return mkt;
                }
                if (mkt.AccMarketIndex == m.AccMarketIndex //
                    && (mkt.Flags & SymbolMarketFlags.HasExpited) == (m.Flags & SymbolMarketFlags.HasExpited))
                {
                    mkt0 = m;
                }
            }
            return mkt0;
        }

        public static SymbolMarket GetSymbolMarketByExchange(string exchgid, bool hasExpired)
        {
            if (string.IsNullOrEmpty(exchgid))
            {
                // With no exchange ID the matching default is returned, which is null if no such
                // market has been registered.
                return (hasExpired ? DefaultFutMarket_ : DefaultStkMarket_);
            }

            foreach (SymbolMarket m in MarketDesps_.AllMarkets_)
            {
                if (m.ContainsExchange(exchgid))
                {
                    return m;
                }
            }
            return UnknowMarket_;
        }

        public static event GetSymbolMarketHandler GetSymbolMarket;
        public static SymbolMarket GetSymbolMarketBySymbolID(BrokerSymbol bsymb)
        {
            if (bsymb.SymbolMarket != null)
            {
                return bsymb.SymbolMarket;
            }

            if (GetSymbolMarket != null)
            {
                GetSymbolMarketHandlerArgs args = new GetSymbolMarketHandlerArgs(bsymb);
                GetSymbolMarket(args);
                // A handler result that is null or out of range is ignored, and the lookup falls
                // through to the exchange ID.
                if (SymbolMarket.IsNullOrInvalid(args.Result) == false)
                {
                    return args.Result;
                }
            }
            return GetSymbolMarketByExchange(bsymb.ExchangeID, bsymb.HasExpired);
        }
        public static SymbolMarket GetSymbolMarketBySymbolID(string brokerSymbolID)
        {
            // Wraps the ID in a temporary BrokerSymbol, so the result depends on what that
            // constructor fills in.
            return SymbolMarketManager.GetSymbolMarketBySymbolID(new BrokerSymbol(brokerSymbolID));
        }

        public static SymbolMarket[] AllMarkets
        {
            // Returns the internal array itself, so callers must not modify it.
            get { return MarketDesps_.AllMarkets_; }
        }
        public static SymbolMarket[] GroupOrderMarkets
        {
            get { return MarketDesps_.GroupOrderMarkets_; }
        }
        public static int Count
        {
            get { return MarketDesps_.AllMarkets_.Length; }
        }
    }
}
