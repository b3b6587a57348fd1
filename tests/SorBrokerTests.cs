using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Sors;
using Xunit;

/// <summary>
/// The broker plug-in (001) as the program loads it (BrokerLoader.Load on a
/// BrokerConnectionsTradingCenter), against the stand-in order server (stubs/SorServer) run as a
/// child process on a free loopback port. The connection's callbacks come on the client's reader
/// thread and are marshalled to this thread, so the waits pump messages.
/// </summary>
public class SorBrokerTests : IDisposable
{
    /// <summary>
    /// Static: xUnit builds a new instance per test, and the center and plug-in are set up only
    /// once.
    /// </summary>
    static BrokerConnectionsTradingCenter Tc_;
    Process Server_;
    int Port_;

    public SorBrokerTests()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        if (Tc_ == null)
        {
            Tc_ = new BrokerConnectionsTradingCenter(@"Software\FenviviaSorTests", Path.Combine(Path.GetTempPath(), "SorTestsLog"), "test", SystemIcons.Application, "test", false);
            // Exactly one broker must be loaded from the plug-in.
            Assert.Equal(1, Almedor.PELRATOR.BrokerLoader.Load(Tc_, "SorBroker.dll"));
        }
        // Binding port 0 picks a free port; the listener is stopped so the server can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Port_ = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Server_ = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "SorServer.exe") + "\" " + Port_)
        { UseShellExecute = false, RedirectStandardOutput = true });
        // Blocks until the server's first line, so connections start only after it listens.
        Assert.StartsWith("SorServer: listening", Server_.StandardOutput.ReadLine());
        // Drains the rest of the output so the server never blocks on a full pipe.
        Server_.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public void Dispose()
    {
        // A test may already have killed the server.
        if (!Server_.HasExited) Server_.Kill();
        Server_.Dispose();
    }

    /// <summary>
    /// Pumps messages for up to 10 s (1000 × 10 ms) so marshalled callbacks run; returns the final
    /// check for the caller to assert.
    /// </summary>
    static bool Pump(Func<bool> cond)
    {
        for (int i = 0; i < 1000 && !cond(); ++i)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return cond();
    }

    BrokerConnection Connect(string user, string pass)
    {
        var param = new BrokerConnectionParam(true, BrokerCreater.SorsApiName, user, pass, "127.0.0.1:" + Port_, string.Empty, string.Empty, string.Empty);
        BrokerConnection conn = Tc_.BrokerConnectionCreaters.FindCreater(BrokerCreater.SorsApiName).Creater_.CreateBrokerConnection(param, Tc_);
        conn.ConnectToBroker(Path.GetTempPath());
        // Orders go once the connection's order query has ended, as the trading center waits.
        Pump(() => conn.ConnectionState != BrokerConnectionState.Connecting && (conn.IsQueryEnd || conn.ConnectionState != BrokerConnectionState.AccReady));
        return conn;
    }

    BrokerOrder SendOrder(BrokerConnection conn, string accNo, string symb, double pri, int qty)
    {
        AccRec acc = conn.AccRecs.First(a => a.AccNo == accNo);
        BrokerOrderCreater creater;
        // The account must have an order creater for the TW stock market.
        Assert.True(acc.OrderCreaters.TryGetValue(Almedor.PELRATOR.TW.MarketLoader.TwStkSymbolMarket, out creater));
        CreateBrokerOrderResult result;
        BrokerOrder border = creater.CreateBrokerOrder(null, acc, new BrokerSymbol(symb), OrderPType.Limit, pri, qty, OrderEType.Entry, out result);
        string msg;
        Assert.True(border.InternalSendNewOrder(null, out msg), msg);
        // Still sending: no message has been pumped since the send.
        Assert.Equal(BrokerOrderStatus.CurNewSending, border.OrderStatus);
        return border;
    }

    [Fact]
    public void Connect_ReachesAccReadyWithTheServersAccounts()
    {
        BrokerConnection conn = Connect("demo", "demo123");
        Assert.Equal(BrokerConnectionState.AccReady, conn.ConnectionState);
        // The accounts in the server's order.
        Assert.Equal(new[] { "0012345", "0098765", "0098766", "0055501" }, conn.AccRecs.Select(a => a.AccNo).ToArray());
        Assert.Equal("Demo Futures", conn.AccRecs.First(a => a.AccNo == "0098765").AccName);
        conn.DisconnectToBroker();
        conn.Dispose();
    }

    [Fact]
    public void Connect_WrongPasswordOrStoppedServer_Fails()
    {
        BrokerConnection conn = Connect("demo", "wrong");
        Assert.Equal(BrokerConnectionState.Fail, conn.ConnectionState);
        Assert.Contains("密碼錯誤", conn.ConnectionResult);
        conn.Dispose();
        // Waits for exit, so the next connect finds no server.
        Server_.Kill();
        Server_.WaitForExit();
        conn = Connect("demo", "demo123");
        Assert.Equal(BrokerConnectionState.Fail, conn.ConnectionState);
        conn.Dispose();
    }

    [Fact]
    public void Order_AckedThenFilled_GoesFromSendingToWorkingToFinished()
    {
        BrokerConnection conn = Connect("demo", "demo123");
        BrokerOrder border = SendOrder(conn, "0012345", "2330", 601, 2);
        Assert.True(conn.HaveWorkingOrders || border.OrderStatus == BrokerOrderStatus.CurNewSending);
        Assert.True(Pump(() => border.OrderStatus == BrokerOrderStatus.FullFilled), border.OrderStatus + " " + border.LastMessage);
        Assert.Equal(2, border.FilledQuantity);
        Assert.Equal(1200, border.FilledAmount);
        Assert.False(border.IsWorkingOrder);
        Assert.False(conn.HaveWorkingOrders);
        Assert.StartsWith("S", border.OrigOrderKey);
        conn.DisconnectToBroker();
        conn.Dispose();
    }

    [Fact]
    public void Order_Canceled_EndsCanceled()
    {
        BrokerConnection conn = Connect("demo", "demo123");
        BrokerOrder border = SendOrder(conn, "0012345", "2317", 100, 3);
        Assert.True(Pump(() => border.OrderStatus == BrokerOrderStatus.Submitted));
        Assert.True(conn.HaveWorkingOrders);
        Assert.Equal(BrokerCancelState.Sending, border.SendCancel());
        Assert.True(Pump(() => border.OrderStatus == BrokerOrderStatus.Canceled));
        Assert.Equal(3, border.CanceledQuantity);
        Assert.False(conn.HaveWorkingOrders);
        conn.DisconnectToBroker();
        conn.Dispose();
    }

    [Fact]
    public void Order_RejectedByServer_EndsRejected()
    {
        BrokerConnection conn = Connect("demo", "demo123");
        // Quantity 0 is refused by the server.
        BrokerOrder border = SendOrder(conn, "0012345", "2330", 601, 0);
        Assert.True(Pump(() => border.OrderStatus == BrokerOrderStatus.Rejected));
        Assert.Equal("數量錯誤", border.LastMessage);
        Assert.False(conn.HaveWorkingOrders);
        conn.DisconnectToBroker();
        conn.Dispose();
    }

    [Fact]
    public unsafe void ParseOrdReportQty_PartFillThenCancel()
    {
        BrokerConnection conn = Connect("demo", "demo123");
        BrokerOrder border = SendOrder(conn, "0012345", "2317", 100, 10);
        Assert.True(Pump(() => border.OrderStatus == BrokerOrderStatus.Submitted));
        // Native 16-byte buffers, filled by cli_strcpy as report fields.
        sbyte* leaves = stackalloc sbyte[16], cum = stackalloc sbyte[16], amt = stackalloc sbyte[16];
        // On a 10-lot order: leaves 6, cumulative 4, amount 400, so the order is part filled.
        BOrder.cli_strcpy("6", leaves, 16); BOrder.cli_strcpy("4", cum, 16); BOrder.cli_strcpy("400", amt, 16);
        Assert.True(SorsConnection.ParseOrdReportQty(border, leaves, cum, amt));
        Assert.Equal(BrokerOrderStatus.PartFilled, border.OrderStatus);
        Assert.Equal(6, border.LeavesQty);
        // Leaves 0 with cumulative still 4: the remaining 6 count as canceled.
        BOrder.cli_strcpy("0", leaves, 16);
        Assert.True(SorsConnection.ParseOrdReportQty(border, leaves, cum, amt));
        Assert.Equal(6, border.CanceledQuantity);
        Assert.Equal(0, border.LeavesQty);
        Assert.False(border.IsWorkingOrder);
        conn.DisconnectToBroker();
        conn.Dispose();
    }
}
