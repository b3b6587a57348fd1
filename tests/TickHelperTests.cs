using System;
using System.IO;
using Fenvivia;
using Xunit;

public class TickHelperTests
{
    // The rule text as TwsTickHelper/TwfTickHelper pass it on: the shipped file (beside the
    // program) decoded as UTF-8. The helpers
    // themselves read from Application.StartupPath, which under the test host is not the output
    // folder.
    static TickHelper Load(string ruleFileName)
    {
        TickHelper helper = new TickHelper();
        Assert.True(helper.SetRule(System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ruleFileName)))), helper.LastMessage);
        return helper;
    }

    [Fact]
    public void Tws_RoundsToBandTickAndStepsAcrossBands()
    {
        TickHelper helper = Load(TwsTickHelper.RuleFileName);
        Assert.Equal(10.05, helper.CheckPrice(10.03, "TWS", true));   // buy rounds up
        Assert.Equal(10.0, helper.CheckPrice(10.03, "TWS", false));   // sell rounds down
        Assert.Equal(123.5, helper.CheckPrice(123.3, "TWS", true));
        Assert.Equal(1005.0, helper.CheckPrice(1001, "TWS", true));
        Assert.Equal(9.99, helper.AddTick(10, "TWS", -1));            // below 10 the tick is 0.01
        Assert.Equal(10.1, helper.AddTick(9.99, "TWS", 3));
        Assert.Equal(10.03, helper.CheckPrice(10.03, "NONE", true));  // no rule: unchanged
    }

    [Fact]
    public void Twf_IndexFuturesMoveByOnePoint()
    {
        TickHelper helper = Load(TwfTickHelper.RuleFileName);
        Assert.Equal(17001.0, helper.CheckPrice(17000.4, "TWF", true));
        Assert.Equal(17000.0, helper.CheckPrice(17000.4, "TWF", false));
        Assert.Equal(16998.0, helper.AddTick(17000, "TWF", -2));
    }

    [Fact]
    public void OptionPrice_MovesOneTickOnTheLadderOfItsPrice()
    {
        var symbol = new APTrader.Symbol();
        Assert.Equal(201.0, symbol.CheckOptionTickPrice("2330", "200.000", OrderSide.Buy));
        Assert.Equal(17.4, symbol.CheckOptionTickPrice("2330", "17.300", OrderSide.Buy), 6);
        Assert.Equal(17.2, symbol.CheckOptionTickPrice("2330", "17.300", OrderSide.Sell), 6);
    }
}
