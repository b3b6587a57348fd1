/*
 * Converts symbol descriptions between MTPA_MCSymbolInfo or MTPA_MCSymbolInfo2 structures and
 * '|'-separated strings, and builds month-coded symbol codes for futures and options.
 * MakeMCSymbolID writes a six-field layout, and MakeMCSymbolInfo2 reads that layout back.
 * StringConvert2MCSymbol parses strings through MakeMCSymbolInfo2 and keeps each result in a
 * static cache keyed by the input string. ParseWashSymbol picks a coding scheme from the exchange
 * name and passes "TAIFEX" symbols to GetTwFutSymbolID.
 */
using System;
using System.Collections.Generic;
using MCTP;
using Fenvivia;
using System.Timers;
using ATPluginInterface;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows.Forms;

namespace MCTP
{
    public class MCTPTools
    {
        /// <summary>
        /// Cache for StringConvert2MCSymbol, keyed by the raw string. Entries are added and never
        /// removed. A string that failed to parse is cached too, with an empty SymbolName.
        /// </summary>
        private static SortedDictionary<string, MTPA_MCSymbolInfo2> MCSymbolInfo2List = new SortedDictionary<string, MTPA_MCSymbolInfo2>();
        
        /// <summary>
        /// 用來傳送商品資訊(基本資訊)，分隔採用 | ，共六個資訊(採用 int.TryParse 轉型，call 端須注意影響結果) 
        /// </summary>
        /// <param name="MCSymbolInfo">來源Info</param>
        /// <returns>用以交易/行情下單使用的</returns>
        public static string MakeMCSymbolID(ref MTPA_MCSymbolInfo MCSymbolInfo)
        {
            // An info without a name yields an empty ID instead of a string of empty fields.
            // Otherwise ConvertToMCSymbolInfo2 copies the fields into an Info2 with BigPointValue
            // fixed at 1, so the fifth field is always 1 on this path.
            if (string.IsNullOrEmpty(MCSymbolInfo.SymbolName)) return string.Empty;
            MTPA_MCSymbolInfo2 info2 = ConvertToMCSymbolInfo2(MCSymbolInfo);
            return MakeMCSymbolID(ref info2);
        }
        /// <summary>
        /// 用來傳送商品資訊(基本資訊)，分隔採用 | ，共六個資訊(採用 int.TryParse 轉型，call 端須注意影響結果) 
        /// </summary>
        /// <param name="MCSymbolInfo2">來源Info2</param>
        /// <returns>用以交易/行情下單使用的</returns>
        public static string MakeMCSymbolID(ref MTPA_MCSymbolInfo2 MCSymbolInfo2)
        {
            if (string.IsNullOrEmpty(MCSymbolInfo2.SymbolName)) return string.Empty;
            // Field order is category as its integer value, exchange, name, expiry, big point
            // value and root. For example, category 2, exchange TAIFEX, name TXF5, value 200 and
            // root TX give "2|TAIFEX|TXF5|<expiry>|200|TX". In the custom date format, '/' is
            // replaced by the current culture's date separator.
            return string.Format(@"{0}|{1}|{2}|{3:yyyy/MM/dd}|{4}|{5}"
                                        , (int)MCSymbolInfo2.SymbolCategory
                                        , MCSymbolInfo2.SymbolExchange
                                        , MCSymbolInfo2.SymbolName
                                        , MCSymbolInfo2.SymbolExpiry
                                        , MCSymbolInfo2.BigPointValue
                                        , MCSymbolInfo2.SymbolRoot
                                        );
        }

        // -3-、交易所回應傳送(Pack&UnPack採用 | 分隔為四個資訊(採用 int.TryParse 轉型，call 端須注意影響結果))
        /// <summary>
        /// 基本資訊字串解析(採用 | 取得四個字串，再 int.TryParse 轉型，call 端須注意影響結果) 
        /// </summary>
        /// <param name="MCSymbolInfo">MCSymbolInfo結構</param>
        /// <param name="value">來源字串</param>
        /// <returns>值是否合法</returns>
        public static bool MakeMCSymbolInfo(ref MTPA_MCSymbolInfo MCSymbolInfo, string value)
        {
            // The loop runs at most once and acts as a breakable block. Any failed check breaks
            // out to the failure path below, which empties SymbolName as the failure marker.
            while (!string.IsNullOrEmpty(value))
            {
                var values = value.Split('|');
                int i;
                // At least four fields are needed, and the first must be an integer. The fifth
                // field (big point value) is not read into this structure.
                if (values.Length < 4 || !int.TryParse(values[0], out i)) break;
                MCSymbolInfo.SymbolCategory = (MTPA_MCSymbolCategories)i;
                MCSymbolInfo.SymbolExchange = values[1];
                MCSymbolInfo.SymbolName = values[2];
                // Fields assigned before a failed date parse keep their new values; only
                // SymbolName is reset afterwards.
                if (!DateTime.TryParse(values[3], out MCSymbolInfo.SymbolExpiry)) break;
                // The root is optional. With fewer than six fields, SymbolRoot keeps whatever
                // value the caller's structure already had.
                if (values.Length >= 6) { MCSymbolInfo.SymbolRoot = values[5]; }
                return true;
            }
            MCSymbolInfo.SymbolName = string.Empty;
            return false;
        }
        /// <summary>
        /// base/kind/expy/str price -> xm/tx/mx/txo/mxo symbol
        /// </summary>
        /// <param name="symbid"></param>
        /// <param name="kind"></param>
        /// <param name="deliveryYYYYMM"></param>
        /// <param name="intStrikePrice"></param>
        /// <returns></returns>
        public static string GetTwFutSymbolID(string symbid, Fenvivia.BrokerSymbolKind kind, int deliveryYYYYMM, int intStrikePrice)
        {
            // deliveryYYYYMM packs year and month. For 202506 the month is 6 and the year is cut
            // to its last digit, 5. A month outside 1..12 returns the base symbol unchanged.
            int monValue = deliveryYYYYMM % 100;
            if (monValue <= 0 || monValue > 12)
                return symbid;
            int yearVal = ((deliveryYYYYMM / 100) % 10);
            char start;

            switch (kind)
            {
                case BrokerSymbolKind.Future:
                    // Futures code the month as a letter counted from 'A' for January, so "TX"
                    // with 202506 becomes "TXF5".
                    return string.Format("{0}{1}{2}", symbid, (char)((monValue) + 65 - 1), yearVal);
                case BrokerSymbolKind.Call:
                    start = 'A';
                    break;
                case BrokerSymbolKind.Put:
                    start = 'M';
                    break;
                default:
                    return symbid;
            }
            // Options put the strike, zero-padded to five digits, before the month letter. Calls
            // count months from 'A' and puts from 'M', so "TX" with strike 18000 and 202506 gives
            // "TX18000F5" for a call and "TX18000R5" for a put.
            return string.Format("{0}{1:D5}{2}{3}", symbid, intStrikePrice, (char)((monValue) + start - 1), yearVal);
        }


        /// <summary>
        /// Month letters indexed by month number; ParseWashSymbol turns a month into its letter by
        /// looking up this enum.
        /// </summary>
        public enum RFSymbolMonth
        {
            F = 1,
            G = 2,
            H = 3,
            J = 4,
            K = 5,
            M = 6,
            N = 7,
            Q = 8,
            U = 9,
            V = 10,
            X = 11,
            Z = 12
        }
        /// <summary>
        /// 傳入商品資料來淨證交所次月成交資料
        /// </summary>
        /// <param name="symbol">商品代碼</param>
        /// <param name="exchange">交易所例如TAIFEX</param>
        /// <returns></returns>
        public static string ParseWashSymbol(string symbol, string exchange)
        {
            string retString = string.Empty;
            Fenvivia.BrokerSymbol nSymbol = new BrokerSymbol(symbol);//FIMTX20150600000 
            // Exchanges other than TAIFEX and TAISE use the root, a month letter from
            // RFSymbolMonth and a two-digit year, so delivery 202506 becomes the root followed by
            // "M25". TAISE symbols are returned as given.
            if (exchange != "TAIFEX" && exchange != "TAISE")
            {
                int tDateY = (nSymbol.DeliveryYYYYMM1 / 100) % 100;
                int monthVar = nSymbol.DeliveryYYYYMM1 % 100;
                // A month outside 1..12 returns the input untouched. This also keeps Enum.GetName
                // from being asked for a value the enum does not define.
                if (monthVar <= 0 || monthVar > 12)
                    return symbol;

                return string.Format("{0}{1}{2:D2}", nSymbol.SymbolID, Enum.GetName(typeof(RFSymbolMonth), monthVar).ToString(), tDateY);

            }
            else if (exchange == "TAIFEX")
            {


                // TAIFEX symbols use the letter scheme of GetTwFutSymbolID. The cast truncates the
                // strike, so 17950.5 becomes 17950.
                return GetTwFutSymbolID(nSymbol.SymbolID, nSymbol.Kind1, nSymbol.DeliveryYYYYMM1, (int)(nSymbol.StrikePrice1));

            }
            else
            {
                return symbol;
            }


        }
        /// <summary>
        /// 由內部商品格式轉為API用商品格式
        /// </summary>
        /// <param name="symbolname">內部商品格式</param>
        /// <returns>商品資料</returns>
        public static MTPA_MCSymbolInfo2 StringConvert2MCSymbol(string symbolname)
        {
            MTPA_MCSymbolInfo2 MCSymbolInfo2;
            // A hit returns the cached value without parsing again.
            if (MCSymbolInfo2List.TryGetValue(symbolname, out MCSymbolInfo2)) return MCSymbolInfo2;
            MCSymbolInfo2 = new MTPA_MCSymbolInfo2();
            // The parse result is not checked. A failed parse is still cached with an empty
            // SymbolName, and later calls with the same string return that entry.
            MakeMCSymbolInfo2(ref MCSymbolInfo2, symbolname);
            MCSymbolInfo2List.Add(symbolname, MCSymbolInfo2);
            return MCSymbolInfo2;
        }
        /// <summary>
        /// 用以驗證 SymbolCategory 是否屬於股票類(Stock/StockOption/ETFOption)
        /// </summary>
        /// <param name="categories">enum</param>
        /// <returns>bool</returns>
        public static bool IsStockCategory(MTPA_MCSymbolCategories categories)
        {
            // Only these three categories count as stock-like. Every other value returns false,
            // including an integer that matches no enum member.
            switch (categories)
            {
                case MTPA_MCSymbolCategories.Stock:
                case MTPA_MCSymbolCategories.StockOption:
                case MTPA_MCSymbolCategories.ETFOption:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 基本資訊字串解析(採用 | 取得四個字串，再 int.TryParse 轉型，call 端須注意影響結果) 
        /// </summary>
        /// <param name="MCSymbolInfo2">MCSymbolInfo2結構</param>
        /// <param name="value">來源字串</param>
        /// <returns>值是否合法</returns>
        public static bool MakeMCSymbolInfo2(ref MTPA_MCSymbolInfo2 MCSymbolInfo2, string value)
        {
            // Same single-pass breakable loop as MakeMCSymbolInfo: a break leads to the failure
            // path that empties SymbolName.
            while (!string.IsNullOrEmpty(value))
            {
                var values = value.Split('|');
                int i;
                if (values.Length < 4 || !int.TryParse(values[0], out i)) break;
                MCSymbolInfo2.SymbolCategory = (MTPA_MCSymbolCategories)i;
                MCSymbolInfo2.SymbolExchange = values[1];
                // More than six fields selects a longer layout: name is the fifth field, expiry
                // the seventh and big point value the ninth. Six or fewer fields use the layout
                // written by MakeMCSymbolID.
                if (values.Length > 6)
                {
                    try
                    {
                        MCSymbolInfo2.SymbolName = values[4];
                        // A big point value that does not parse becomes 0 without failing the
                        // call, because double.TryParse sets its out value to 0 on failure.
                        double.TryParse(values[8], out MCSymbolInfo2.BigPointValue);
                        if (!DateTime.TryParse(values[6], out MCSymbolInfo2.SymbolExpiry)) break;
                    }
                    catch (Exception ex)
                    {
                        BaseImplMCTP.Writelog("ToolsMCTP.MakeMCSymbolInfo2 Erro:" + value + ",Exception:" + ex.Message);

                    }
                }
                else
                {
                    MCSymbolInfo2.SymbolName = values[2];
                    // The value field is optional. When it is absent, BigPointValue keeps its
                    // previous value; when it is present but not numeric, it becomes 0.
                    if (values.Length > 4) { double.TryParse(values[4], out MCSymbolInfo2.BigPointValue); }
                    if (!DateTime.TryParse(values[3], out MCSymbolInfo2.SymbolExpiry)) break;
                    if (values.Length >= 6) { MCSymbolInfo2.SymbolRoot = values[5]; }

                }
                return true;
            }
            MCSymbolInfo2.SymbolName = string.Empty;
            return false;
        }
        /// <summary>
        /// Convert MCSymbolInfo1 To MCSymbolInfo2
        /// </summary>
        /// <param name="info">結構 MTPA_MCSymbolInfo</param>
        /// <returns>結構 MTPA_MCSymbolInfo2</returns>
        private static MTPA_MCSymbolInfo2 ConvertToMCSymbolInfo2(MTPA_MCSymbolInfo info)
        {
            // Info has no big point value, tick, price scale or option fields, so fixed defaults
            // fill them: BigPointValue 1, MinMove 1, PriceScale 0.01, PutOrCall 0 and StrikePrice
            // 0.
            MTPA_MCSymbolInfo2 info2 = new MTPA_MCSymbolInfo2();
            info2.SymbolName = info.SymbolName;
            info2.SymbolCategory = info.SymbolCategory;
            info2.SymbolDescription = info.SymbolDescription;
            info2.SymbolExchange = info.SymbolExchange;
            info2.SymbolExpiry = info.SymbolExpiry;
            info2.SymbolRoot = info.SymbolRoot;
            info2.BigPointValue = 1;
            info2.MinMove = 1;
            info2.PriceScale = 0.01;
            info2.PutOrCall = 0;
            info2.StrikePrice = 0;
            return info2;
        }
    }
}
