/*
 * Registers the CnStk and CnFut markets with the strategy framework and splits symbol strings into
 * ID, delivery, kind and strike. One private MarketLoader instance is built when the type is first
 * used; its constructor hooks the market-lookup and symbol-parsing events. Initialize then creates
 * the account and symbol markets and, for futures, the inventory kinds and priority closing
 * methods. The static properties expose these markets to the handlers and to other code.
 * GetCnFutSymbolIDFull rebuilds a symbol string from parsed fields, and Main with TestParser
 * prints parser results for sample strings.
 */
using System;
using System.Linq;
using Strategy = global::Fenvivia;

namespace Almedor.PELRATOR.CN
{
    public class MarketLoader
    {
        /// <summary>
        /// These stay null until Initialize runs with the matching MarketSupport flag, so the
        /// properties and handlers can yield null.
        /// </summary>
        Strategy.AccMarketDesp CnStkAccMarket_;
        Strategy.AccMarketDesp CnFutAccMarket_;
        Strategy.SymbolMarket CnStkSymbolMarket_;
        Strategy.SymbolMarket CnFutSymbolMarket_;

        static public Strategy.AccMarketDesp CnStkAccMarket { get { return Loader_.CnStkAccMarket_; } }
        static public Strategy.AccMarketDesp CnFutAccMarket { get { return Loader_.CnFutAccMarket_; } }
        static public Strategy.SymbolMarket CnStkSymbolMarket { get { return Loader_.CnStkSymbolMarket_; } }
        static public Strategy.SymbolMarket CnFutSymbolMarket { get { return Loader_.CnFutSymbolMarket_; } }

        /// <summary>
        /// Makes the log message appear once per process, on the first call that has a non-null
        /// trading center.
        /// </summary>
        static bool IsLogged_ = false;
        /// <summary>
        /// Markets already created are kept on later calls. A call with a null tradingCenter still
        /// initializes but leaves the log message for a later call.
        /// </summary>
        static public void Initialize(Strategy.BaseTradingCenter tradingCenter, MarketSupport mktSupport)
        {
            Loader_.Initialize(mktSupport);

            if (!IsLogged_ && tradingCenter != null)
            {
                IsLogged_ = true;
                tradingCenter.WriteLogMsg(Strategy.MessageLevel.Information, "Almedor.PELRATOR.CN: Markets initialized!");
            }
        }

        /// <summary>
        /// Set by the static initializer, so the constructor runs and subscribes both handlers
        /// before the instance is first used.
        /// </summary>
        static MarketLoader Loader_ = new MarketLoader();

        MarketLoader()
        {
            Strategy.SymbolMarketManager.GetSymbolMarket += new Strategy.GetSymbolMarketHandler(SymbolMarketManager_GetSymbolMarket);
            Strategy.BrokerSymbol.SymbolStrNoYYMMParser += new Strategy.SymbolStrNoYYMMParser(BrokerSymbol_SymbolStrNoYYMMParser);
        }

        void Initialize(MarketSupport mktSupport)
        {
            // MarketSupport is a flags enum, so All passes both this test and the CnFut test.
            if ((mktSupport & MarketSupport.CnStk) != 0)
            {
                // The account market must exist before the symbol market, because creating the
                // symbol market reads its Index.
                if (this.CnStkAccMarket_ == null)
                    this.CnStkAccMarket_ = Strategy.AccMarketManager.AddMarket(4, "CnStk", "證", "陸股", Strategy.AccMarketFlags.Stock);

                if (this.CnStkSymbolMarket_ == null)
                    this.CnStkSymbolMarket_ = Strategy.SymbolMarketManager.AddMarket("CnStk", "大陸證券", "大陸證券", Strategy.SymbolMarketFlags.AllowGroupOrder | Strategy.SymbolMarketFlags.Stock, this.CnStkAccMarket_.Index, "CN");

            }

            if ((mktSupport & MarketSupport.CnFut) != 0)
            {
                // Adds the twelve inventory kinds: Spc, Arb and Hdg, each Long or Short, each Yd
                // or Td.
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.SpcLongYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.SpcLongTd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.SpcShortYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.SpcShortTd);

                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.ArbLongYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.ArbLongTd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.ArbShortYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.ArbShortTd);

                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.HdgLongYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.HdgLongTd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.HdgShortYd);
                Strategy.InventoryForm.AddInvKindItem(Strategy.InventoryKind.HdgShortTd);

                // Six creators, two per category. The Td kind closes today's bucket first and the
                // Yd kind closes yesterday's first, as EMethodCreater_Priority maps them.
                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("投機平今優先", Strategy.InventoryKind.SpcLongTd));
                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("投機平昨優先", Strategy.InventoryKind.SpcLongYd));

                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("套利平今優先", Strategy.InventoryKind.ArbLongTd));
                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("套利平昨優先", Strategy.InventoryKind.ArbLongYd));

                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("套保平今優先", Strategy.InventoryKind.HdgLongTd));
                Strategy.EMethodCreater.AddEMethodCreater(new EMethodCreater_Priority("套保平昨優先", Strategy.InventoryKind.HdgLongYd));

                if (this.CnFutAccMarket_ == null)
                    this.CnFutAccMarket_ = Strategy.AccMarketManager.AddMarket(5, "CnFut", "期", "陸期", Strategy.AccMarketFlags.HasExpired);

                if (this.CnFutSymbolMarket_ == null)
                    this.CnFutSymbolMarket_ = Strategy.SymbolMarketManager.AddMarket("CnFut", "大陸期貨", "大陸期貨", Strategy.SymbolMarketFlags.AllowGroupOrder | Strategy.SymbolMarketFlags.HasExpited, this.CnFutAccMarket_.Index, "SHFE,CFFE,DCE,CZCE");

            }
        }

        /// <summary>
        /// Acts only when earlier handlers left no valid market. Symbols with HasExpired go to the
        /// futures market and all others to the stock market; the result is null if that market was
        /// never initialized.
        /// </summary>
        void SymbolMarketManager_GetSymbolMarket(Strategy.GetSymbolMarketHandlerArgs e)
        {
            if (!Strategy.SymbolMarket.IsNullOrInvalid(e.Result))
                return;

            if (e.Symbol.HasExpired)
                e.Result = this.CnFutSymbolMarket_;
            else
                e.Result = this.CnStkSymbolMarket_;
        }

        /// <summary>
        /// Scans left to right. Leading non-digits become SymbolID_, and a digit in first position
        /// makes the whole string a stock ID. Otherwise the digit run is the delivery and the text
        /// after it sets the kind. A value with no digits leaves only SymbolID_ set.
        /// </summary>
        static void BrokerSymbol_SymbolStrNoYYMMParser(string value, Strategy.SymbolStrNoYYMMParserArgs e)
        {
            if (!Strategy.SymbolMarket.IsNullOrInvalid(e.SymbolMarket_))
                return;

            e.SymbolID_ = string.Empty;

            int len = value.Length;
            for (int i = 0; i < len; i++)
            {
                char chr = value[i];

                if (char.IsDigit(chr) == false)
                {
                    e.SymbolID_ += chr;
                    continue;
                }

                if (i == 0)
                {
                    e.SymbolID_ = value;
                    e.Kind_ = Strategy.BrokerSymbolKind.Stock;
                    e.SymbolMarket_ = CnStkSymbolMarket;
                    return;
                }

                // Fewer than three characters from the first digit cannot hold a year digit plus a
                // two-digit month. SymbolID_ keeps the letters read so far, and no market is set.
                if (len - i < 3)
                    return;

                int idx1 = i;
                int yyyymm = chr - '0';

                for (i++; i < len; i++)
                {
                    chr = value[i];
                    if (char.IsDigit(chr) == false)
                        break;

                    yyyymm = yyyymm * 10 + (chr - '0');
                }
                // A run of exactly five digits stops here with only SymbolID_ set; runs of other
                // lengths continue.
                if (i - idx1 == 5)
                    return;

                // Widens a short year using the current year. For "a311", yearH is 3: if the
                // current year's last digit is 3 or less, (year/10)*1000+311 keeps the current
                // decade, otherwise the next decade is used. Four digits work the same way with
                // the century, as in (year/100)*10000+1401 for "a1401".
                int nowYear = System.DateTime.Today.Year;
                int yearH = yyyymm / 100;
                if (yearH < 10)
                {
                    if (yearH >= nowYear % 10)
                        yyyymm = (nowYear / 10) * 1000 + yyyymm;
                    else
                        yyyymm = ((nowYear / 10) + 1) * 1000 + yyyymm;
                }
                else
                {
                    if (yearH >= nowYear % 100)
                        yyyymm = (nowYear / 100) * 10000 + yyyymm;
                    else
                        yyyymm = ((nowYear / 100) + 1) * 10000 + yyyymm;
                }
                e.DeliveryYYYYMM_ = yyyymm;

                // chr still holds the character that ended the digit run, or the last digit if the
                // string ended there. A '-' is skipped to reach the kind letter.
                if (chr == '-')
                {
                    if (++i < len)
                        chr = value[i];
                }

                switch (chr)
                {
                    case 'C':
                        e.Kind_ = Strategy.BrokerSymbolKind.Call;
                        break;
                    case 'P':
                        e.Kind_ = Strategy.BrokerSymbolKind.Put;
                        break;
                    // Anything other than C or P makes a future in the futures market, including a
                    // string that ends after the month or after '-'. No strike is read.
                    default:
                        e.Kind_ = Strategy.BrokerSymbolKind.Future;
                        e.SymbolMarket_ = CnFutSymbolMarket;
                        return;
                }

                // An option letter at the end of the string leaves Kind_ set but no market.
                if (++i >= len)
                    return;

                if (value[i] == '-')
                {
                    if (++i >= len)
                        return;
                }

                // Collects digits and at most one '.', stopping at any other character or a second
                // dot: "123.4" gives 123.4, and "1.2.3" stops at "1.2".
                string strPrice = string.Empty;
                bool isPointed = false;
                for (; i < len; i++)
                {
                    chr = value[i];

                    if (char.IsDigit(chr))
                    {
                        strPrice += chr;
                        continue;
                    }

                    if (chr != '.')
                        break;

                    if (isPointed)
                        break;

                    isPointed = true;
                    strPrice += chr;
                }
                // The market is set only when the strike parses, so an empty strike leaves the
                // option without a market.
                if (double.TryParse(strPrice, out e.StrikePrice_))
                    e.SymbolMarket_ = CnFutSymbolMarket;

                return;
            }
        }

        /// <summary>
        /// Keeps DeliveryYYYYMM1 % 10000 padded to four digits. A delivery ending in 1311 with ID
        /// "a" gives "a1311" for a future and "a1311-C-123.4" for a call with strike 123.4. Other
        /// kinds fall back to ToString.
        /// </summary>
        static public string GetCnFutSymbolIDFull(Strategy.BrokerSymbol bsymb)
        {
            string fmt;
            switch (bsymb.Kind1)
            {
                case Strategy.BrokerSymbolKind.Future:
                    return bsymb.SymbolID + string.Format("{0:0000}", bsymb.DeliveryYYYYMM1 % 10000);
                case Strategy.BrokerSymbolKind.Call:
                    fmt = "{0}{1:0000}-C-{2}";
                    break;
                case Strategy.BrokerSymbolKind.Put:
                    fmt = "{0}{1:0000}-P-{2}";
                    break;
                default:
                    return bsymb.ToString();
            }

            return string.Format(fmt, bsymb.SymbolID, bsymb.DeliveryYYYYMM1 % 10000, bsymb.StrikePrice1);
        }

        #region Test

        /// <summary>
        /// Console harness covering three-digit, four-digit, two-letter and option forms. The
        /// printed deliveries depend on the current year through the widening step.
        /// </summary>
        [STAThread]
        static void Main()
        {
            TestParser("a311");
            TestParser("a312");
            TestParser("a401");
            TestParser("a201");
            Console.WriteLine();

            TestParser("a1311");
            TestParser("a1312");
            TestParser("a1401");
            TestParser("a1201");
            Console.WriteLine();

            TestParser("aa311");
            TestParser("aa312");
            TestParser("aa401");
            TestParser("aa201");
            Console.WriteLine();

            TestParser("aa1311");
            TestParser("aa1312");
            TestParser("aa1401");
            TestParser("aa1201");
            Console.WriteLine();

            TestParser("a311-C-123.4");
            TestParser("a312-P-123.4");
            TestParser("a401-C-123");
            TestParser("a201-P-123");
            Console.WriteLine();

            TestParser("a1311C123.4");
            TestParser("a1312P123.4");
            TestParser("a1401C123");
            TestParser("a1201P123");
            Console.WriteLine();


            Console.ReadKey();
        }
        /// <summary>
        /// Parses into a fresh args object and prints the first leg. The second line prints only
        /// when Side2_ is not None, and this parser never sets Side2_.
        /// </summary>
        static void TestParser(string symbid)
        {
            Strategy.SymbolStrNoYYMMParserArgs e = new Strategy.SymbolStrNoYYMMParserArgs();

            BrokerSymbol_SymbolStrNoYYMMParser(symbid, e);
            Console.WriteLine("[SymbolID={0}][e.SymbolMarket={1}]", symbid, e.SymbolMarket_);
            Console.WriteLine("\t[e.SymbolID={0}][DeliveryYYYYMM={1}][Kind={2}][StrikePrice={3}]", e.SymbolID_, e.DeliveryYYYYMM_, e.Kind_, e.StrikePrice_);
            if (e.Side2_ != Strategy.BrokerSymbolSide2.None)
                Console.WriteLine("\t[e.SymbolID={0}][DeliveryYYYYMM={1}][Kind={2}][StrikePrice={3}][Side2={4}]", e.SymbolID2_, e.DeliveryYYYYMM2_, e.Kind2_, e.StrikePrice2_, e.Side2_);
        }




        #endregion
    }

    /// <summary>
    /// Tested with &amp; in Initialize. All is 255, so it contains both the 128 and the 32 bits.
    /// </summary>
    [Flags]
    public enum MarketSupport
    {
        CnStk = 128,
        CnFut = 32,
        All = 255,
    }
}
