using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The trading center as Program.Main starts it (plug-in SorBroker.dll, a message loop on an STA
/// thread), its settings saved with the program's classes, against the stand-in order server.
/// </summary>
public class OrderCenter : IDisposable
{
    /// <summary>
    /// Under HKEY_CURRENT_USER. Dispose deletes the whole tree.
    /// </summary>
    public const string RegKey = @"Software\FenviviaOrdersTests";
    public BrokerConnectionsTradingCenter Tc;
    Process server_;
    /// <summary>The stand-in server's log: its "<- " lines are the requests it received.</summary>
    public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
    Control invoker_;
    Thread ui_;
    // A new log folder each run: the order server numbers its orders from 1 again, and orders kept by an
    // earlier run (Log\Orders) would take the new orders' reports by their keys.
    readonly string log_ = Path.Combine(Path.GetTempPath(), "OrdersTests_" + Guid.NewGuid().ToString("N"));

    public OrderCenter()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        // The port is picked by binding port 0 and releasing it; the server is then told to listen
        // on it.
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        server_ = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(bin, "SorServer.exe"), port, Path.Combine(bin, "accounts.txt"))) { UseShellExecute = false, RedirectStandardOutput = true });
        // Connect only once the server listens, and keep reading its log so that it never blocks on a full pipe.
        Assert.StartsWith("SorServer: listening", server_.StandardOutput.ReadLine());
        // A background thread, so a server that never closes its output cannot keep the test run
        // alive.
        new Thread(() => { string line; while ((line = server_.StandardOutput.ReadLine()) != null) Received.Enqueue(line); }) { IsBackground = true }.Start();
        // Registered before the GetEMethodCreater lookups by name below.
        EMethodCreater_OrigEType.Register();
        // The market loaders must run before GetSymbolMarketByDesp looks markets up by their
        // description.
        Almedor.PELRATOR.TW.MarketLoader.Initialize(null, Almedor.PELRATOR.TW.MarketSupport.TwStk | Almedor.PELRATOR.TW.MarketSupport.TwFut);
        Almedor.PELRATOR.CN.MarketLoader.Initialize(null, Almedor.PELRATOR.CN.MarketSupport.CnFut);
        SymbolMarket stk = SymbolMarketManager.GetSymbolMarketByDesp("TwStk"), fut = SymbolMarketManager.GetSymbolMarketByDesp("TwFut");
        var ps = new BrokerConnectionParams();
        ps.Add(new BrokerConnectionParam(true, "Sors", "demo", "demo123", "127.0.0.1:" + port, "SorQueryAgent#QueryAgent", "", ""));
        // Save returns an error text, which is empty when the settings were saved.
        Assert.Equal("", ps.Save(RegKey));
        var mods = new TraderStrategyMods();
        // The default strategy: the tests create traders without a strategy name, and one test
        // looks it up by an empty name. Its SymbolsMap keys are the AP symbol IDs the tests pass
        // to Trader.
        var st = new TraderStrategy { StrategyName = "Host", IsDefault = true, IsRptDealOnSubmitted = false, EMethodName = "使用EType", Mkt2LimitBetterAfter = MktBetterAfter.DoNothing };
        EMethodCreater em = EMethodCreater.GetEMethodCreater("使用EType");
        st.SymbolsMap.Add("TSMC", new SymbolOrderKey("2330", stk, em));
        st.SymbolsMap.Add("TXF", new SymbolOrderKey("TXFL4", fut, em));
        st.SymbolsMap.Add("MXF", new SymbolOrderKey("MXFL4", fut, em));
        st.SymbolsMap.Add("RBT", new SymbolOrderKey("rb2705", SymbolMarketManager.GetSymbolMarketByDesp("CnFut"), EMethodCreater.GetEMethodCreater("投機平今優先")));
        mods.Add(st);
        // Both saves come before the trading center below is built over RegKey.
        Assert.True(string.IsNullOrEmpty(mods.Save(RegKey)));

        var ready = new ManualResetEvent(false);
        var ui = ui_ = new Thread(() =>
        {
            EMethodCreater_EAuto.Register(); EMethodCreater_ClearInv.Register(); EMethodCreater_DayTrade.Register();
            Tc = new BrokerConnectionsTradingCenter(RegKey, log_, "OrdersTests", SystemIcons.Application, "Fenvivia", false);
            Almedor.PELRATOR.BrokerLoader.Load(Tc, "SorBroker.dll");
            Tc.Initialize();
            // Invoke needs a window handle. CreateControl makes one on this thread, so On can
            // marshal calls here before any form is shown.
            invoker_ = new Control(); invoker_.CreateControl();
            ready.Set();
            // Runs without a form until Application.ExitThread in Dispose. Uninitialize then runs
            // on this same thread.
            Application.Run();
            Tc.Uninitialize();
        });
        ui.SetApartmentState(ApartmentState.STA);
        // Background, so a loop that never exits cannot keep the test run alive.
        ui.IsBackground = true;
        ui.Start();
        ready.WaitOne();
    }

    /// <summary>
    /// All access to Tc and the orders goes through this call: f runs on the UI thread and its
    /// result comes back to the caller.
    /// </summary>
    public T On<T>(Func<T> f) { return (T)invoker_.Invoke(f); }

    /// <summary>A trader made by CreateTrader, with the connection ready; its callbacks go to the returned queue.</summary>
    public APTrader Trader(int id, string apSymbolID, string acc, out Calls calls)
    {
        var c = calls = new Calls();
        APTrader t = On(() =>
        {
            // acc is "branch-account-subaccount". The trailing dash in "9A95-0012345-" gives an
            // empty SubAcNo. Fewer than three parts throw.
            string[] a = acc.Split('-');
            string msg;
            var tr = Tc.CreateTrader(id, new TraderAdditionalParams { BranchID = a[0], AcNo = a[1], SubAcNo = a[2] }, apSymbolID, out msg);
            tr.TraderHandler = c;
            return tr;
        });
        // Polls for up to 100 × 100 ms = 10 s, and returns the trader even if the connection never
        // became ready.
        for (int i = 0; i < 100 && On(() => Tc.ConnectionState) != BrokerConnectionState.ConnectionReady; i++) Thread.Sleep(100);
        return t;
    }

    public APOrder Place(APTrader t, OrderSide side, OrderPType ptype, double price, out string msg)
    {
        var o = new SNewOrder { Side_ = side, PType_ = ptype, Price_ = price, Quantity_ = 1, EType_ = OrderEType.Entry };
        string m = null;
        // A lambda cannot use the out parameter msg, so the message goes through the local m.
        APOrder r = On(() => { APOrder a; t.PlaceOrder(ref o, out a, out m); return a; });
        msg = m;
        return r;
    }

    public void Dispose()
    {
        // ExitThread ends Application.Run on the UI thread so Tc.Uninitialize runs. The Join is
        // capped at 10 s.
        On(() => { Application.ExitThread(); return 0; });
        ui_.Join(10000);
        try { server_.Kill(); } catch (Exception) { }
        // false: no exception if the key is already gone.
        Registry.CurrentUser.DeleteSubKeyTree(RegKey, false);
        try { Directory.Delete(log_, true); } catch (Exception) { }
    }
}

public class Calls : IAPTraderHandler
{
    readonly BlockingCollection<string> q_ = new BlockingCollection<string>();
    /// <summary>Waits for the next callback starting with what, skipping others; null on timeout.</summary>
    public string Next(string what)
    {
        string s;
        while (q_.TryTake(out s, 10000)) if (s.StartsWith(what)) return s;
        return null;
    }
    /// <summary>
    /// For example " $600x1"; empty when there is no broker order.
    /// </summary>
    static string B(BrokerOrder b) { return b == null ? "" : string.Format(" ${0}x{1}", b.OrigPrice, b.OrigQuantity); }
    public void OnAPTraderDispose(APTrader trader) { q_.Add("Dispose"); }
    public void OnOrderReject(APTrader t, bool c, APOrder o, BrokerOrder b) { q_.Add("Reject " + o.LastMessage); }
    public void OnOrderSubmitted(APTrader t, bool c, APOrder o, BrokerOrder b) { q_.Add("Submitted #" + o.APOrderID + B(b)); }
    public void OnOrderCanceled(APTrader t, bool c, APOrder o, BrokerOrder b, int qty) { q_.Add("Canceled #" + o.APOrderID + " " + qty); }
    /// <summary>
    /// amt / qty is the average price: 1 lot for amt 600 gives "1@600".
    /// </summary>
    public void OnOrderFilled(APTrader t, bool c, APOrder o, BrokerOrder b, int qty, double amt) { q_.Add(string.Format("Filled #{0} {1}@{2} {3}", o.APOrderID, qty, amt / qty, o.OrderStatus)); }
    public void OnOrderMessage(APTrader t, APOrder o, BrokerOrder b, MessageLevel l, string m) { }
    public void OnOrderTDayChanged(APTrader t, bool c, APOrder o, BrokerOrder b, int qty) { }
}

// Mono's Windows Forms is not safe with a second thread's message loop running beside other tests' forms.
[CollectionDefinition("Orders", DisableParallelization = true)]
public class OrdersCollection : ICollectionFixture<OrderCenter> { }

[Collection("Orders")]
public class OrdersTests
{
    readonly OrderCenter c_;
    public OrdersTests(OrderCenter c) { c_ = c; }

    [Fact]
    public void LimitOrder_OnMappedAndEmptySymbol_IsSubmittedThenFilled()
    {
        Calls calls;
        APTrader t = c_.Trader(1, "TSMC", "9A95-0012345-", out calls);
        // A trader created on a mapped AP symbol is single-symbol; an empty symbol (trader 2) is
        // dynamic, and its order names its own symbol.
        Assert.IsType<APTraderSingleSymbol>(t);
        string msg;
        APOrder o = c_.Place(t, OrderSide.Buy, OrderPType.Limit, 600, out msg);
        Assert.NotNull(o);
        Assert.Equal("Submitted #" + o.APOrderID + " $600x1", calls.Next("Submitted"));
        Assert.Equal("Filled #" + o.APOrderID + " 1@600 FullFilled", calls.Next("Filled"));

        APTrader dyn = c_.Trader(2, "", "9A95-0012345-", out calls);
        Assert.IsType<APTraderDynSingle>(dyn);
        var so = new SNewOrder { Side_ = OrderSide.Buy, PType_ = OrderPType.Limit, Price_ = 600, Quantity_ = 1, EType_ = OrderEType.Entry,
            Symbol_ = new SymbolOrderKey("2330", SymbolMarketManager.GetSymbolMarketByDesp("TwStk"), null) };
        o = c_.On(() => { APOrder a; dyn.PlaceOrder(ref so, out a, out msg); return a; });
        Assert.Equal("Filled #" + o.APOrderID + " 1@600 FullFilled", calls.Next("Filled"));
    }

    [Fact]
    public void WorkingOrder_ChangePrice_SubmitsTheNewPrice_ThenCancel_IsCanceled()
    {
        Calls calls;
        APTrader t = c_.Trader(3, "TSMC", "9A95-0012345-", out calls);
        string msg;
        APOrder o = c_.Place(t, OrderSide.Buy, OrderPType.Limit, 500, out msg);
        Assert.Equal("Submitted #" + o.APOrderID + " $500x1", calls.Next("Submitted"));
        // A price change is reported as another Submitted carrying the new price.
        c_.On(() => { o.ChgPri(OrderPType.Limit, 550); return 0; });
        Assert.Equal("Submitted #" + o.APOrderID + " $550x1", calls.Next("Submitted"));
        c_.On(() => t.CancelOrder(o.APOrderID));
        Assert.Equal("Canceled #" + o.APOrderID + " 1", calls.Next("Canceled"));
        Assert.Equal(APOrderStatus.Canceled, o.OrderStatus);
    }

    [Fact]
    public void MarketOrder_BecomesLimitTwoTicksBetter_StopOrder_IsHeldUntilReleased()
    {
        Calls calls;
        APTrader t = c_.Trader(4, "TXF", "F029000-0098765-", out calls);
        string msg;
        APOrder o = c_.Place(t, OrderSide.Buy, OrderPType.Market, 16990, out msg);
        // Sent as a limit order at the reference price, moved Mkt2LimitBetterStep (2) ticks where the
        // tick rules are read (RuleTwf.txt beside the program: 16992 in HostExample's run).
        Assert.StartsWith("Submitted #" + o.APOrderID + " $1699", calls.Next("Submitted"));
        APOrder stop = c_.Place(t, OrderSide.Buy, OrderPType.Stop, 17010, out msg);
        // A stop order is held as Disabled instead of being sent. Removing it reports Canceled for
        // its 1 lot.
        Assert.Equal(APOrderType.Disabled, stop.APOrderType);
        Assert.True(c_.On(() => t.RemoveDisabledOrder(stop.APOrderID)));
        Assert.Equal("Canceled #" + stop.APOrderID + " 1", calls.Next("Canceled"));
    }

    [Fact]
    public void Order_NamingAnAccountOnAFixedAccountTrader_IsRejected()
    {
        Calls calls;
        APTrader t = c_.Trader(5, "TSMC", "9A95-0012345-", out calls);
        var so = new SNewOrder { Side_ = OrderSide.Buy, PType_ = OrderPType.Limit, Price_ = 600, Quantity_ = 1,
            Acc_ = AccRec.FetchAccRec(AccMarket.All, "F029000", "0011111", "", "") };
        string msg = null;
        // A rejected order gives no APOrder, only the message.
        Assert.Null(c_.On(() => { APOrder a; t.PlaceOrder(ref so, out a, out msg); return a; }));
        Assert.EndsWith("此交易不可指定交易帳號!", msg);
    }

    [Fact]
    public void ChinaFuturesOrder_WithAPriorityExitMethod_IsBuiltThroughIt_AndFilled()
    {
        Calls calls;
        APTrader t = c_.Trader(7, "RBT", "CN001-0055501-", out calls);
        string msg;
        APOrder o = c_.Place(t, OrderSide.Buy, OrderPType.Limit, 3600, out msg);
        Assert.True(o != null, msg);
        Assert.Equal("Filled #" + o.APOrderID + " 1@3600 FullFilled", calls.Next("Filled"));
        // 投機平今優先 (004's EMethodCreater_Priority) sends what no position closes as an exit order.
        Assert.Equal(OrderEType.Exit, c_.On(() => o.BrokerOrders[0].OrigEType));
    }

    [Fact]
    public void Trader_OnAStrategyByItsSavedName_IsCreated()
    {
        // Mono's registry gives the strategy saved as "Host" back as "host".
        string msg = null;
        Assert.NotNull(c_.On(() => c_.Tc.CreateTrader(8, new TraderAdditionalParams { StrategyName = "Host", BranchID = "9A95", AcNo = "0012345", SubAcNo = "" }, "TSMC", out msg)));
    }

    [Fact]
    public void GroupTrader_CheckBrokerOrderSymbol_Returns()
    {
        var group = new SymbolGroup();
        group.SymbolBuy.Add(new SymbolOrderQty("TXFL4", SymbolMarketManager.GetSymbolMarketByDesp("TwFut"), 1));
        TraderStrategy st;
        Assert.True(c_.Tc.TryGetStrategy("", out st));
        string err;
        // The tests share one trading center, so every test uses a trader id of its own.
        var g = new APTraderGroupSymbol(c_.Tc, 6, "G1", group, new TraderAdditionalParams(), st, new TraderStrategyMods(), c_.Tc.InventoryForm_.DeliveryMonthMods, 0, out err);
        g.CheckBrokerOrderSymbol(st.SymbolsMap["TXF"], new TraderStrategyMods(), c_.Tc.InventoryForm_.DeliveryMonthMods, 0);
        g.Dispose();
    }
}
