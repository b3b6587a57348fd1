using System;
using System.Linq;
using Fenvivia;
using Xunit;
using TW = Almedor.PELRATOR.TW;
using CN = Almedor.PELRATOR.CN;

public class MarketLoaderTests
{
    // Year digits: this year's digit is this year, the digit just below it is in the next decade.
    static readonly int Y = DateTime.Today.Year;
    /// <summary>
    /// If Y is 2025, D is "5" and P is "4", which the parsers read as 2034.
    /// </summary>
    static readonly string D = (Y % 10).ToString(), P = ((Y + 9) % 10).ToString();

    // As the plug-in does (BrokerCreater.LoadMarketConfig / InitializeSors / SorsConnectionCreater.Initialize):
    // Taiwan first, then China, with its market flags; called again by each test, as the plug-in calls it again.
    static MarketLoaderTests()
    {
        Load();
    }
    static void Load()
    {
        // Initialize runs again for every test, and the first test checks that no market gets
        // registered twice.
        TW.MarketLoader.Initialize(null, TW.MarketSupport.TwFut | TW.MarketSupport.FrFut | TW.MarketSupport.TwStk);
        CN.MarketLoader.Initialize(null, CN.MarketSupport.CnFut);
    }
    public MarketLoaderTests()
    {
        Load();
    }

    [Fact]
    public void MarketsAreRegisteredOnceAndListed()
    {
        string[] ids = SymbolMarketManager.AllMarkets.Select(m => m.ID).ToArray();
        // One foreign-future flag registers three markets, while FrStk, which is not flagged, must
        // be absent.
        foreach (string id in new[] { "TwFut", "TwStk", "FrFutH", "FrFutL", "FrFutM", "CnFut" })
            Assert.Equal(1, ids.Count(x => x == id));
        Assert.DoesNotContain("FrStk", ids);
        Assert.Same(TW.MarketLoader.TwFutSymbolMarket, SymbolMarketManager.GetSymbolMarketByDesp("TwFut"));
        Assert.Equal(TW.MarketLoader.TwFutAccMarket.Index, TW.MarketLoader.TwFutSymbolMarket.AccMarketIndex);
        Assert.Equal(CN.MarketLoader.CnFutAccMarket.Index, CN.MarketLoader.CnFutSymbolMarket.AccMarketIndex);
        Assert.NotNull(EMethodCreater.GetEMethodCreater("投機平今優先"));
    }

    [Fact]
    public void TaiwanCodesParseToMarketKindMonthAndStrike()
    {
        var fut = new BrokerSymbol("TXFL" + D);
        Assert.Same(TW.MarketLoader.TwFutSymbolMarket, fut.SymbolMarket);
        // L is December, so the delivery is Y*100+12.
        Assert.Equal(("TXF", BrokerSymbolKind.Future, Y * 100 + 12, false), (fut.SymbolID, fut.Kind1, fut.DeliveryYYYYMM1, fut.HasLeg2));

        var fi = new BrokerSymbol("FITXC" + D);
        Assert.Equal(("FITX", BrokerSymbolKind.Future, Y * 100 + 3), (fi.SymbolID, fi.Kind1, fi.DeliveryYYYYMM1));

        // X is a December put, and the digit below this year's gives Y+9.
        var put = new BrokerSymbol("TXO18000X" + P);
        Assert.Same(TW.MarketLoader.TwFutSymbolMarket, put.SymbolMarket);
        Assert.Equal(("TXO", BrokerSymbolKind.Put, (Y + 9) * 100 + 12, 18000.0), (put.SymbolID, put.Kind1, put.DeliveryYYYYMM1, put.StrikePrice1));

        // "/E" gives leg 2 the same ID in May, booked on the opposite side.
        var fsp = new BrokerSymbol("TXFC" + D + "/E" + D);
        Assert.Equal((BrokerSymbolSide2.SideIsLeg2, Y * 100 + 3, BrokerSymbolKind.Future, Y * 100 + 5, "TXF"),
                     (fsp.Side2, fsp.DeliveryYYYYMM1, fsp.Kind2, fsp.DeliveryYYYYMM2, fsp.SymbolID2));

        // ":" joins a call and a put of one month on the same side, each with its own strike.
        var osp = new BrokerSymbol("TXO18000C" + D + ":18100O" + D);
        Assert.Same(TW.MarketLoader.TwFutSymbolMarket, osp.SymbolMarket);
        Assert.Equal((BrokerSymbolSide2.SameSide, BrokerSymbolKind.Call, 18000.0, BrokerSymbolKind.Put, 18100.0, Y * 100 + 3),
                     (osp.Side2, osp.Kind1, osp.StrikePrice1, osp.Kind2, osp.StrikePrice2, osp.DeliveryYYYYMM2));

        var stk = new BrokerSymbol("2330");
        Assert.Equal(("2330", BrokerSymbolKind.Stock), (stk.SymbolID, stk.Kind1));
        Assert.Same(TW.MarketLoader.TwStkSymbolMarket, SymbolMarketManager.GetSymbolMarketBySymbolID(stk));

        // A foreign future comes with its delivery and no exchange.
        Assert.Same(TW.MarketLoader.FrFutMSymbolMarket, SymbolMarketManager.GetSymbolMarketBySymbolID("CL.2703"));
        // MXF goes to the Taiwan futures market by its ID, even in the foreign "ID.delivery" form.
        Assert.Same(TW.MarketLoader.TwFutSymbolMarket, SymbolMarketManager.GetSymbolMarketBySymbolID("MXF.2703"));
    }

    [Fact]
    public void ChinaCodesParseToMarketKindMonthAndStrike()
    {
        // China codes take one year digit here, but IO below takes two.
        var fut = new BrokerSymbol("a" + D + "05");
        Assert.Same(CN.MarketLoader.CnFutSymbolMarket, fut.SymbolMarket);
        Assert.Equal(("a", BrokerSymbolKind.Future, Y * 100 + 5), (fut.SymbolID, fut.Kind1, fut.DeliveryYYYYMM1));

        // A strike with a decimal point ("a311-C-123.4") is read by BrokerSymbol as "ID.delivery", not by the parser.
        var opt = new BrokerSymbol("a" + P + "11-C-123");
        Assert.Same(CN.MarketLoader.CnFutSymbolMarket, opt.SymbolMarket);
        Assert.Equal(("a", BrokerSymbolKind.Call, (Y + 9) * 100 + 11, 123.0), (opt.SymbolID, opt.Kind1, opt.DeliveryYYYYMM1, opt.StrikePrice1));

        var put = new BrokerSymbol("IO" + (Y % 100).ToString("00") + "06P4000");
        Assert.Equal(("IO", BrokerSymbolKind.Put, Y * 100 + 6, 4000.0), (put.SymbolID, put.Kind1, put.DeliveryYYYYMM1, put.StrikePrice1));
    }

    [Fact]
    public void CodesTooShortToParseLeaveTheMarketUnset()
    {
        // A code too short to parse keeps itself as the ID, is read as a stock and has no market.
        foreach (string code in new[] { "a31", "TXFC", "TXF" })
        {
            var b = new BrokerSymbol(code);
            Assert.Null(b.SymbolMarket);
            Assert.Equal((code, BrokerSymbolKind.Stock), (b.SymbolID, b.Kind1));
        }
    }

    [Fact]
    public void CodesTurnBackIntoTheirBrokerForm()
    {
        foreach (string code in new[] { "TXFL" + D, "TXO18000X" + P, "TXFC" + D + "/E" + D, "TXFC" + D + "/MXFE" + D,
                                        "TXO18100/18000C" + D, "TXO18000C" + D + "-O" + D, "TXO18000C" + D + ":18100O" + D })
            Assert.Equal(code, TW.MarketLoader.GetTwFutSymbolIDFull(new BrokerSymbol(code)));
        // A spread whose leg 2 has its own ID, read back from its save string.
        string spread = "TXFC" + D + "/MXFE" + D;
        // SymbolSaveStr must keep leg 2's own ID for the round trip.
        Assert.Equal(spread, TW.MarketLoader.GetTwFutSymbolIDFull(new BrokerSymbol(new BrokerSymbol(spread).SymbolSaveStr)));
        // A calendar option spread with two strikes keeps both.
        string yy = (Y % 100).ToString("00");
        // For Y = 2026 this reads "TXO.2603 C 18000/2605 C 18100" and writes TXO18000C6/18100E6.
        Assert.Equal("TXO18000C" + D + "/18100E" + D, TW.MarketLoader.GetTwFutSymbolIDFull(new BrokerSymbol("TXO." + yy + "03 C 18000/" + yy + "05 C 18100")));
        Assert.Equal("TXO18000C" + D, TW.MarketLoader.GetTwFutSymbolID("TXO", BrokerSymbolKind.Call, Y * 100 + 3, 18000));
        Assert.Equal("X" + D, TW.MarketLoader.ToTwFutCode(Y * 100 + 12, BrokerSymbolKind.Put));

        // The China form is written back with a two-digit year even when it was read from one
        // digit.
        Assert.Equal("a" + (Y % 100).ToString("00") + "05", CN.MarketLoader.GetCnFutSymbolIDFull(new BrokerSymbol("a" + D + "05")));
        Assert.Equal("a" + ((Y + 9) % 100).ToString("00") + "11-C-123", CN.MarketLoader.GetCnFutSymbolIDFull(new BrokerSymbol("a" + P + "11-C-123")));
        // 203311 is November 2033, so the code shows 3311.
        Assert.Equal("a3311-P-123.4", CN.MarketLoader.GetCnFutSymbolIDFull(new BrokerSymbol("a", 203311, BrokerSymbolKind.Put, 123.4, 0)));
    }
}
