/*
 * Registers Taiwan and foreign stock and futures markets with the Fenvivia managers, picks a
 * market for broker symbols, and converts between broker symbols and Taiwan futures/options order
 * codes. A private static singleton is built when the class is first used. Its constructor
 * subscribes to two Fenvivia events: one picks a symbol's market, the other parses code strings
 * that have no full year and month. Initialize creates the markets for the chosen flags and stores
 * them in instance fields, which the static properties expose. The GetTwFut and ToTwFutCode
 * methods work the other way, building order code strings from a BrokerSymbol's legs.
 */
using System;
using Fenvivia;

namespace Almedor.PELRATOR.TW
{
    /// <summary>
    /// Each market is a separate bit, tested with a bitwise AND against zero, so values can be
    /// combined; All sets every bit in the low byte, including bits no market uses.
    /// </summary>
    [Flags]
    public enum MarketSupport
    {
        TwStk = 1,
        TwFut = 2,
        FrStk = 4,
        FrFut = 8,
        All = 0xFF,
    }
    public class MarketLoader
    {
        /// <summary>
        /// These fields stay null until Initialize runs with the matching flag, so the static
        /// properties and the market lookup below can return null before then.
        /// </summary>
        AccMarketDesp TwStkAccMarket_;
        AccMarketDesp TwFutAccMarket_;
        AccMarketDesp FrStkAccMarket_;
        AccMarketDesp FrFutAccMarket_;
        SymbolMarket TwStkSymbolMarket_;
        SymbolMarket TwFutSymbolMarket_;
        SymbolMarket FrStkSymbolMarket_;
        SymbolMarket FrFutHSymbolMarket_;
        SymbolMarket FrFutLSymbolMarket_;
        SymbolMarket FrFutMSymbolMarket_;

        /// <summary>
        /// 台股 - 集保
        /// </summary>
        static public AccMarketDesp TwStkAccMarket
        {
            get { return Loader_.TwStkAccMarket_; }
        }
        /// <summary>
        /// 台期
        /// </summary>
        static public AccMarketDesp TwFutAccMarket
        {
            get { return Loader_.TwFutAccMarket_; }
        }
        /// <summary>
        /// 外币股
        /// </summary>
        static public AccMarketDesp FrStkAccMarket
        {
            get { return Loader_.FrStkAccMarket_; }
        }
        /// <summary>
        /// 外期
        /// </summary>
        static public AccMarketDesp FrFutAccMarket
        {
            get { return Loader_.FrFutAccMarket_; }
        }
        /// <summary>
        /// 台股市場(證券)
        /// </summary>
        static public SymbolMarket TwStkSymbolMarket
        {
            get { return Loader_.TwStkSymbolMarket_; }
        }
        /// <summary>
        /// 台灣期貨市場
        /// </summary>
        static public SymbolMarket TwFutSymbolMarket
        {
            get { return Loader_.TwFutSymbolMarket_; }
        }
        /// <summary>
        /// 國外證券市場。
        /// </summary>
        static public SymbolMarket FrStkSymbolMarket
        {
            get { return Loader_.FrStkSymbolMarket_; }
        }
        /// <summary>
        /// 國外期貨市場(不支援停止單)
        /// </summary>
        static public SymbolMarket FrFutHSymbolMarket
        {
            get { return Loader_.FrFutHSymbolMarket_; }
        }
        /// <summary>
        /// 國外期貨市場(支援停止限價, HK+SGX)
        /// </summary>
        static public SymbolMarket FrFutLSymbolMarket
        {
            get { return Loader_.FrFutLSymbolMarket_; }
        }
        /// <summary>
        /// 國外期貨市場(支援停止市價)
        /// </summary>
        static public SymbolMarket FrFutMSymbolMarket
        {
            get { return Loader_.FrFutMSymbolMarket_; }
        }

        /// <summary>
        /// Set only once a non-null trading center has logged, so a first call with a null center
        /// does not stop a later call from logging.
        /// </summary>
        static bool IsLogged_ = false;
        /// <summary>
        /// Creating this instance runs the private constructor, which hooks the two Fenvivia events
        /// once, when the type is first used.
        /// </summary>
        static MarketLoader Loader_ = new MarketLoader();

        /// <summary>
        /// The markets are registered before the one-time log line is written; calling again with
        /// more flags adds only the markets that are still missing.
        /// </summary>
        static public void Initialize(BaseTradingCenter tradingCenter, MarketSupport mktSupport)
        {
            Loader_.Initialize(mktSupport);
            if (IsLogged_ == false && tradingCenter != null) {
                IsLogged_ = true;
                tradingCenter.WriteLogMsg(MessageLevel.Information, "Almedor.PELRATOR.TW: Markets initialized!");
            }
        }

        /// <summary>
        /// Builds the first leg's code from the leg-1 kind, delivery and integer strike.
        /// </summary>
        static public string GetTwFutSymbolIDLeg1(BrokerSymbol bsymb)
        {
            return GetTwFutSymbolID(bsymb.SymbolID, bsymb.Kind1, bsymb.DeliveryYYYYMM1, bsymb.IntStrikePrice1);
        }
        /// <summary>
        /// The second leg uses its own symbol ID when one is set and falls back to the first leg's
        /// ID otherwise.
        /// </summary>
        static public string GetTwFutSymbolIDLeg2(BrokerSymbol bsymb)
        {
            return GetTwFutSymbolID(string.IsNullOrEmpty(bsymb.SymbolID2) ? bsymb.SymbolID : bsymb.SymbolID2, bsymb.Kind2, bsymb.DeliveryYYYYMM2, bsymb.IntStrikePrice2);
        }
        /// <summary>
        /// This builds the full order symbol. An empty string means the leg combination is not
        /// supported. A same-kind option pair that is not a SideIsLeg2 spread returns null instead.
        /// </summary>
        static public string GetTwFutSymbolIDFull(BrokerSymbol bsymb)
        {
            // A single-leg symbol is just its leg-1 code, for example "ABC" future 202403 gives
            // "ABCC4".
            if (!bsymb.HasLeg2) {
                return GetTwFutSymbolIDLeg1(bsymb);
            }
            // A future spread needs a future second leg with Side2 SideIsLeg2; any other
            // combination returns an empty string.
            if (bsymb.Kind1 == BrokerSymbolKind.Future) {
                if (bsymb.Kind2 != BrokerSymbolKind.Future)
                    return string.Empty;
                if (bsymb.Side2 == BrokerSymbolSide2.SideIsLeg2) {
                    // When leg 2 delivers later and shares the ID, only its month code follows,
                    // e.g. 202403/202406 gives "ABCC4/F4"; a different leg-2 ID, or a leg 2 that
                    // is not later, gets the full leg-2 code.
                    if (bsymb.DeliveryYYYYMM2 > bsymb.DeliveryYYYYMM1) {
                        if (!string.IsNullOrEmpty(bsymb.SymbolID2) && bsymb.SymbolID != bsymb.SymbolID2)
                            return GetTwFutSymbolIDLeg1(bsymb) + '/' + GetTwFutSymbolIDLeg2(bsymb);
                        return GetTwFutSymbolIDLeg1(bsymb) + '/' + ToTwFutCode(bsymb.DeliveryYYYYMM2, BrokerSymbolKind.Future);
                    }
                    return GetTwFutSymbolIDLeg1(bsymb) + '/' + GetTwFutSymbolIDLeg2(bsymb);
                }
                return string.Empty;
            }
            // Same option kind on both legs: a pair that is not SideIsLeg2 gives null, while the
            // other rejected cases below give an empty string.
            if (bsymb.Kind1 == bsymb.Kind2) {
                if (bsymb.Side2 != BrokerSymbolSide2.SideIsLeg2)
                    return null;

                // For the same ID and month, a call spread needs strike 1 above strike 2 and a put
                // spread needs strike 1 below it, e.g. calls 17000/16900 in 202403 give
                // "ABC17000/16900C4".
                if (bsymb.DeliveryYYYYMM1 == bsymb.DeliveryYYYYMM2) {
                    if (bsymb.SymbolID == bsymb.SymbolID2) {
                        if (bsymb.Kind1 == BrokerSymbolKind.Call) {
                            if (bsymb.StrikePrice1 <= bsymb.StrikePrice2)
                                return string.Empty;
                        } else {
                            if (bsymb.StrikePrice1 >= bsymb.StrikePrice2)
                                return string.Empty;
                        }
                        return string.Format("{0}{1:D5}/{2:D5}{3}", bsymb.SymbolID, bsymb.IntStrikePrice1, bsymb.IntStrikePrice2, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1));
                    }
                    // Different IDs in the same month give leg 1 in full, then leg 2's ID and
                    // month code with no strike.
                    return string.Format("{0}{1:D5}{2}/{3}{4}",
                                           bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                           bsymb.SymbolID2, ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));
                }
                // Across months with different strikes, leg 1 must deliver first; with equal
                // strikes, either month order is formatted as "ID strike code1/code2".
                if (bsymb.StrikePrice1 != bsymb.StrikePrice2 && bsymb.DeliveryYYYYMM1 >= bsymb.DeliveryYYYYMM2)
                    return string.Empty;
                if (bsymb.StrikePrice1 != bsymb.StrikePrice2)
                    return string.Format("{0}{1:D5}{2}/{3:D5}{4}",
                                         bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                         bsymb.IntStrikePrice2, ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));
                return string.Format("{0}{1:D5}{2}/{3}",
                                     bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                     ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));
            }
            // 不同兩個 kind: Call/Put
            if (bsymb.DeliveryYYYYMM1 != bsymb.DeliveryYYYYMM2 || bsymb.Kind1 != BrokerSymbolKind.Call || bsymb.Kind2 != BrokerSymbolKind.Put)
                return string.Empty;

            // Only a call then a put in the same month gets this far. SameSide joins them with
            // ':', adding the second strike only when it differs; SideIsLeg2 needs equal strikes
            // and uses '-'.
            switch (bsymb.Side2) {
                case BrokerSymbolSide2.SameSide:
                    if (bsymb.StrikePrice1 == bsymb.StrikePrice2)
                        return string.Format("{0}{1:D5}{2}:{3}",
                                             bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                             ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));
                    return string.Format("{0}{1:D5}{2}:{3:D5}{4}",
                                         bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                         bsymb.IntStrikePrice2, ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));

                case BrokerSymbolSide2.SideIsLeg2:
                    if (bsymb.StrikePrice1 != bsymb.StrikePrice2)
                        return string.Empty;
                    return string.Format("{0}{1:D5}{2}-{3}",
                                         bsymb.SymbolID, bsymb.IntStrikePrice1, ToTwFutCode(bsymb.DeliveryYYYYMM1, bsymb.Kind1),
                                         ToTwFutCode(bsymb.DeliveryYYYYMM2, bsymb.Kind2));
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns symbid unchanged when the month part is not 1 to 12 or the kind is neither
        /// future, call nor put.
        /// </summary>
        static public string GetTwFutSymbolID(string symbid, BrokerSymbolKind kind, int deliveryYYYYMM, int intStrikePrice)
        {
            int iMM = deliveryYYYYMM % 100;
            if (iMM <= 0 || iMM > 12) {
                return symbid;
            }

            // Only the last digit of the year is kept, so 2024 and 2034 give the same code.
            int iYY = (deliveryYYYYMM / 100) % 10;

            char baseYear;
            switch (kind) {
                case BrokerSymbolKind.Future:
                    // Futures map months 1 to 12 to 'A' to 'L', e.g. 202403 gives "C4" after the
                    // ID.
                    return string.Format("{0}{1}{2}", symbid, (char)(iMM + 'A' - 1), iYY);
                case BrokerSymbolKind.Call:
                    baseYear = 'A';
                    break;
                case BrokerSymbolKind.Put:
                    baseYear = 'M';
                    break;
                default:
                    return symbid;
            }
            // Calls count months from 'A' and puts from 'M', after a strike padded to five digits,
            // e.g. a put at 18000 for 202403 gives "ABC18000O4".
            return string.Format("{0}{1:D5}{2}{3}",
                                  symbid,
                                  intStrikePrice, (char)(iMM + baseYear - 1), iYY);
        }
        /// <summary>
        /// Works like the month and year part of GetTwFutSymbolID, but does not check the month,
        /// and any kind other than Put uses the 'A' base.
        /// </summary>
        static public string ToTwFutCode(int deliveryYYYYMM, BrokerSymbolKind kind)
        {
            return string.Format("{0}{1}",
                (char)((deliveryYYYYMM % 100) + (kind == BrokerSymbolKind.Put ? 'M' : 'A') - 1),
                (deliveryYYYYMM / 100) % 10);
        }

        /// <summary>
        /// Reverses the option month letter: 'M' and above is a put counted from 'M', e.g. 'O'
        /// gives Put month 3; lower letters are calls counted from 'A'.
        /// </summary>
        static void setOptMonth(char mthCode, out int month, out BrokerSymbolKind kind)
        {
            if (mthCode >= 'M') {
                kind = BrokerSymbolKind.Put;
                month = (mthCode - 'M') + 1;
            } else {
                kind = BrokerSymbolKind.Call;
                month = (mthCode - 'A') + 1;
            }
        }
        /// <summary>
        /// Parses a code string into e by its length, and sets the market only if leg 1's month and
        /// year digit pass the check near the end; a string whose length or separator does not
        /// match returns with no market set.
        /// </summary>
        static void BrokerSymbol_SymbolStrNoYYMMParser(string value, SymbolStrNoYYMMParserArgs e)
        {
            // Another handler has already found a market, so this one does nothing.
            if (!SymbolMarket.IsNullOrInvalid(e.SymbolMarket_))
                return;
            int iMM = 0;
            char YY = '\0';
            int iMM2 = 0;
            char YY2 = '\0';
            // idx is the length of the leg-1 symbol ID: 3 by default, 4 or 5 for the forms that
            // start with "FI".
            int idx = 3;

            switch (value.Length) {
                // Three-character ID, then a month letter and a year digit; cases 8 and 11 also
                // jump here after reading their second leg.
                case 5: // 3DM1
                    e.Kind_ = BrokerSymbolKind.Future;
                    iMM = value[3] - 'A' + 1;
                    YY = value[4];
                    break;
                case 6: // FI3DM1
                    if (value[0] != 'F' || value[1] != 'I') {
                        return;
                    }
                    idx = 4;
                    e.Kind_ = BrokerSymbolKind.Future;
                    iMM = value[4] - 'A' + 1;
                    YY = value[5];
                    break;
                case 7: //FI3DM01
                    if (value[0] != 'F' || value[1] != 'I') {
                        return;
                    }
                    idx = 5;
                    e.Kind_ = BrokerSymbolKind.Future;
                    iMM = value[5] - 'A' + 1;
                    YY = value[6];
                    break;
                case 8: // 3DM1/FDM1
                    // The two-leg future forms read leg 2 after the separator, then jump to the
                    // matching one-leg case to read leg 1.
                    if (value[5] == '/') {
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        e.Kind2_ = BrokerSymbolKind.Future;
                        iMM2 = value[6] - 'A' + 1;
                        YY2 = value[7];

                        goto case 5;
                    }
                    break;
                case 9: // FI3DM1/FDM1
                    if (value[6] == '/') {
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        e.Kind2_ = BrokerSymbolKind.Future;
                        iMM2 = value[7] - 'A' + 1;
                        YY2 = value[8];
                        goto case 6;
                    }
                    break;
                case 10: // FI3DM01/FDM1
                    if (value[7] == '/') {
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        e.Kind2_ = BrokerSymbolKind.Future;
                        iMM2 = value[8] - 'A' + 1;
                        YY2 = value[9];
                        goto case 7;
                    }

                    // A 10-character value without '/' at index 7 reaches this point, and so do the
                    // values cases 13 and 18 send here (when their index 7 is not '/'). Leg 1 is
                    // read as an option: 3-char ID, 5-digit strike, month letter, year digit.
                    setOptMonth(value[8], out iMM, out e.Kind_);
                    YY = value[9];
                    double.TryParse(value.Substring(3, 5), out e.StrikePrice_);
                    break;
                case 11: // 3DM1/4DM2
                    if (value[5] == '/') {
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        e.Kind2_ = BrokerSymbolKind.Future;
                        // Only this form carries a second ID; in the other forms SymbolID2_ is
                        // filled from SymbolID_ further down.
                        e.SymbolID2_ = value.Substring(6, 3);
                        iMM2 = value[9] - 'A' + 1;
                        YY2 = value[10];
                        goto case 5;
                    }
                    break;
                // Index 10 is the separator and the second leg's month and year follow it. Both
                // '/' and '-' map to SideIsLeg2, so a parsed symbol cannot show which one was used.
                case 13: // 3CM1:4PM1, 4CM1/6CM1, 4CM1-6CM1
                    switch (value[10]) {
                        case '/':
                            e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                            break;
                        case ':':
                            e.Side2_ = BrokerSymbolSide2.SameSide;
                            break;
                        case '-':
                            e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                            break;
                        default:
                            return;
                    }
                    setOptMonth(value[11], out iMM2, out e.Kind2_);
                    YY2 = value[12];
                    // In this form both legs share the one five-digit strike at positions 3 to 7.
                    double.TryParse(value.Substring(3, 5), out e.StrikePrice2_);
                    goto case 10;
                case 16: // 3CFM1/FPM2, 3CM1/5CM1
                    // In the value[8] == '/' form two strikes share one month code and year, so both
                    // legs get the same delivery month and kind; the value[10] == '/' form reads
                    // each leg's own month code and year.
                    if (value[8] == '/') { // 3CFM1/FPM2
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        setOptMonth(value[14], out iMM, out e.Kind_);
                        YY = YY2 = value[15];
                        iMM2 = iMM;
                        e.Kind2_ = e.Kind_;
                        double.TryParse(value.Substring(3, 5), out e.StrikePrice_);
                        double.TryParse(value.Substring(9, 5), out e.StrikePrice2_);
                    } else if (value[10] == '/') {
                        e.Side2_ = BrokerSymbolSide2.SideIsLeg2;
                        e.SymbolID2_ = value.Substring(11, 3);
                        setOptMonth(value[8], out iMM, out e.Kind_);
                        YY = value[9];
                        setOptMonth(value[14], out iMM2, out e.Kind2_);
                        YY2 = value[15];
                        double.TryParse(value.Substring(3, 5), out e.StrikePrice_);
                        // The second form also reads strike 2 from positions 3 to 7, so both legs
                        // get the same strike.
                        double.TryParse(value.Substring(3, 5), out e.StrikePrice2_);
                    }
                    break;
                case 18: // 3CM1:5CM1
                    if (value[10] == ':') {
                        e.Side2_ = BrokerSymbolSide2.SameSide;
                        setOptMonth(value[16], out iMM2, out e.Kind2_);
                        YY2 = value[17];
                        // The second strike follows the ':' at positions 11 to 15; leg 1 is then
                        // read by case 10.
                        double.TryParse(value.Substring(11, 5), out e.StrikePrice2_);
                        goto case 10;
                    }
                    break;
            }

            // Only leg 1 is checked here; leg 2's month is used below only when it is above zero.
            if (iMM <= 0 || 12 < iMM || YY < '0' || '9' < YY) {
                return;
            }

            // SymbolID_ takes the first idx characters, e.g. 3 for "ABCC4" and 5 for "FI3DM01".
            e.SymbolMarket_ = TwFutSymbolMarket;
            e.SymbolID_ = value.Substring(0, idx);

            if (string.IsNullOrEmpty(e.SymbolID2_)) {
                e.SymbolID2_ = e.SymbolID_;
            }
            // The year digit is placed within the current year and the nine years after it:
            // symbYear becomes the start of the current decade and symbMod is the current year's
            // last digit.
            int symbYear = System.DateTime.Now.Year;
            int symbMod = symbYear % 10;
            symbYear = symbYear - symbMod;

            e.DeliveryYYYYMM_ = iMM;
            // A digit below the current last digit moves to the next decade; in 2027, '5' gives
            // 2035 and '8' gives 2028, so month 3 with '5' gives 203503.
            unchecked {
                ushort y = (ushort)(YY - '0');
                YY = (char)y;
                if (y < symbMod) {
                    YY += (char)10;
                }
            }
            e.DeliveryYYYYMM_ += (YY + symbYear) * 100;
            // Leg 2 gets a delivery only when its month was parsed, using the same decade rule.
            if (iMM2 > 0) {
                e.DeliveryYYYYMM2_ = iMM2;
                unchecked {
                    ushort y = (ushort)(YY2 - '0');
                    YY2 = (char)y;
                    if (y < symbMod) {
                        YY2 += (char)10;
                    }
                }
                e.DeliveryYYYYMM2_ += (YY2 + symbYear) * 100;
            }
        }

        /// <summary>
        /// Private, so only the static Loader_ instance exists and the event handlers are added
        /// once.
        /// </summary>
        MarketLoader()
        {
            Fenvivia.SymbolMarketManager.GetSymbolMarket += new GetSymbolMarketHandler(SymbolMarketManager_GetSymbolMarket);
            Fenvivia.BrokerSymbol.SymbolStrNoYYMMParser += new SymbolStrNoYYMMParser(BrokerSymbol_SymbolStrNoYYMMParser);
        }
        /// <summary>
        /// Each section runs only for its flag bit, and the null checks make a repeated call with
        /// the same flags leave existing markets alone. Inventory kinds and EMethod creators are not
        /// added twice either: AddInvKindItem skips a kind already present and AddEMethodCreater
        /// ignores a name already registered.
        /// </summary>
        void Initialize(MarketSupport mktSupport)
        {
            // The account market must be created before the symbol market, because the symbol
            // market is registered with the account market's Index.
            if ((mktSupport & MarketSupport.TwFut) != 0) {
                InventoryForm.AddInvKindItem(InventoryKind.Net);
                EMethodCreater_EAuto.Register();
                EMethodCreater_DayTrade.Register();
                EMethodCreater_ClearInv.Register();
                EMethodCreater_OrigEType.Register();

                if (TwFutAccMarket_ == null)
                    TwFutAccMarket_ = AccMarketManager.AddMarket(1, "TwFut", "期", "台期",
                                                                 AccMarketFlags.HasExpired);
                if (TwFutSymbolMarket_ == null)
                    TwFutSymbolMarket_ = SymbolMarketManager.AddMarket("TwFut", "台灣期貨", "台灣期貨",
                                                                       SymbolMarketFlags.HasExpited |
                                                                       SymbolMarketFlags.AllowGroupOrder,
                                                                       TwFutAccMarket_.Index, "TWF");
            }

            // Same pattern for Taiwan stocks: an inventory kind and an EMethod creator, then the
            // account market, then a symbol market that uses its Index.
            if ((mktSupport & MarketSupport.TwStk) != 0) {
                InventoryForm.AddInvKindItem(InventoryKind.StockGn);
                EMethodCreater.AddEMethodCreater(new EMethodCreater_EType("現股(集保)", OrderEType.StockGn));
                if (TwStkAccMarket_ == null)
                    TwStkAccMarket_ = AccMarketManager.AddMarket(0, "TwStk", "證", "台股", AccMarketFlags.Stock);
                if (TwStkSymbolMarket_ == null)
                    TwStkSymbolMarket_ = SymbolMarketManager.AddMarket("TwStk", "台灣證券", "台灣證券",
                                                                       SymbolMarketFlags.Stock | SymbolMarketFlags.AllowGroupOrder,
                                                                       TwStkAccMarket_.Index, "TW");
            }

            if ((mktSupport & MarketSupport.FrStk) != 0) {
                if (FrStkAccMarket_ == null)
                    FrStkAccMarket_ = AccMarketManager.AddMarket(2, "FrStk", "複", "外證", AccMarketFlags.Stock);
                if (FrStkSymbolMarket_ == null)
                    FrStkSymbolMarket_ = SymbolMarketManager.AddMarket("FrStk", "國外證券", "國外證券",
                                                                       SymbolMarketFlags.StopHold
                                                                       | SymbolMarketFlags.StopLimit
                                                                       | SymbolMarketFlags.StopMarket
                                                                       | SymbolMarketFlags.Stock
                                                                       | SymbolMarketFlags.AllowGroupOrder,
                                                                       FrStkAccMarket_.Index, string.Empty);
            }

            // All three foreign futures symbol markets share one account market and differ by
            // their stop-order flags and the last argument, which lists exchange names for two of
            // them.
            if ((mktSupport & MarketSupport.FrFut) != 0) {
                if (FrFutAccMarket_ == null)
                    FrFutAccMarket_ = AccMarketManager.AddMarket(3, "FrFut", "外", "外期", AccMarketFlags.HasExpired);
                if (FrFutHSymbolMarket_ == null)
                    FrFutHSymbolMarket_ = SymbolMarketManager.AddMarket("FrFutH", "國外期貨", "國外期貨(不支援停止單)",
                                                                        SymbolMarketFlags.HasExpited
                                                                        | SymbolMarketFlags.StopHold
                                                                        | SymbolMarketFlags.AllowGroupOrder,
                                                                        FrFutAccMarket_.Index, "LIFFE,OSE");
                if (FrFutLSymbolMarket_ == null)
                    FrFutLSymbolMarket_ = SymbolMarketManager.AddMarket("FrFutL", "國外期貨L", "國外期貨(支援停止限價)",
                                                                        SymbolMarketFlags.HasExpited
                                                                        | SymbolMarketFlags.StopLimit
                                                                        | SymbolMarketFlags.AllowGroupOrder,
                                                                        FrFutAccMarket_.Index, "SGX,HKFE");
                if (FrFutMSymbolMarket_ == null)
                    FrFutMSymbolMarket_ = SymbolMarketManager.AddMarket("FrFutM", "國外期貨M", "國外期貨(支援停止市價)",
                                                                        SymbolMarketFlags.HasExpited
                                                                        | SymbolMarketFlags.StopMarket
                                                                        | SymbolMarketFlags.AllowGroupOrder,
                                                                        FrFutAccMarket_.Index, string.Empty);
            }
        }
        /// <summary>
        /// Picks a market only when no earlier handler has set a valid Result; each branch stores
        /// the matching instance field, which may still be null.
        /// </summary>
        void SymbolMarketManager_GetSymbolMarket(GetSymbolMarketHandlerArgs e)
        {
            if (!SymbolMarket.IsNullOrInvalid(e.Result))
                return;
            string symbid = e.Symbol.SymbolID;

            // Expired-style symbols are Taiwan futures or options when the ID's third character
            // and the symbol kind match, or when a four-character ID starting with "FI" is a
            // future.
            if (e.Symbol.HasExpired) {
                switch (symbid.Length) {
                    case 3:
                        // A '3' in the third position, or any character not listed, never chooses
                        // Taiwan futures here.
                        switch (symbid[2]) {
                            case '3':
                                break;
                            case 'F':
                                if (e.Symbol.Kind1 == BrokerSymbolKind.Future) {
                                    e.Result = TwFutSymbolMarket_;
                                    return;
                                }
                                break;
                            case 'O':
                                if (e.Symbol.IsOption) {
                                    e.Result = TwFutSymbolMarket_;
                                    return;
                                }
                                break;
                            case '1':
                                goto case '2';
                            case '2':
                            case '4':
                            case '5':
                                if (e.Symbol.Kind1 == BrokerSymbolKind.Future) {
                                    e.Result = TwFutSymbolMarket_;
                                    return;
                                }
                                if (e.Symbol.IsOption) {
                                    e.Result = TwFutSymbolMarket_;
                                    return;
                                }
                                break;
                        }
                        break;
                    case 4:
                        if (symbid[0] == 'F' && symbid[1] == 'I' && e.Symbol.Kind1 == BrokerSymbolKind.Future) {
                            e.Result = TwFutSymbolMarket_;
                            return;
                        }
                        break;
                }
                // A symbol not chosen above goes to the stop-market foreign futures market only if
                // it has no exchange ID; otherwise Result is left for other handlers.
                if (string.IsNullOrEmpty(e.Symbol.ExchangeID)) {
                    e.Result = FrFutMSymbolMarket_;
                    return;
                }
                return;
            } else {
                // Other symbols are Taiwan stocks when their first four characters parse as an
                // unsigned integer, e.g. "2330"; all the rest, including IDs shorter than four
                // characters, go to foreign stocks.
                uint symbIntBase;
                if (symbid.Length >= 4 && uint.TryParse(symbid.Substring(0, 4), out symbIntBase)) {
                    e.Result = TwStkSymbolMarket_;
                    return;
                }
                e.Result = FrStkSymbolMarket_;
                return;
            }
        }
    }
}
