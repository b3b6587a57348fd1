using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Xunit;

[Collection("Orders")]
public class OrderManagerTests
{
    // The fixture gives the order server and the saved settings (OrderCenter.RegKey); each start here
    // runs in a new application domain, fresh as a new process (accounts and orders are static).
    public OrderManagerTests(OrderCenter c) { }

    [Fact]
    public void OrderManager_ListsTheOrderWithItsState_AndTheNextStartRestoresIt()
    {
        string log = Path.Combine(Path.GetTempPath(), "OrderManagerTests_" + Guid.NewGuid().ToString("N"));
        try
        {
            string key;
            string placed = Start(log, null, out key);
            Assert.Matches(@"^\d{8} \S+ \S+9A95-0012345-.* 2330 \S+ B 1 {3}Y$", placed);   // working: 1 left, none filled, placed here
            Assert.True(File.Exists(Path.Combine(log, "Orders", "9A95-0012345-.txt")));
            Assert.Equal(placed, Start(log, key, out key));   // listed again, from the order files
        }
        finally { try { Directory.Delete(log, true); } catch (Exception) { } }
    }

    /// <summary>One start of the program over the log folder: trader 1 places a limit order (no key yet), or not;
    /// returns the order's row in 委託管理 (account selected).</summary>
    static string Start(string log, string key, out string orderKey)
    {
        AppDomain d = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
        d.SetData("log", log); d.SetData("key", key);
        var t = new Thread(() => d.DoCallBack(Run));
        t.SetApartmentState(ApartmentState.STA);
        t.Start(); t.Join();
        orderKey = (string)d.GetData("key");
        string row = (string)d.GetData("row");
        AppDomain.Unload(d);
        return row;
    }

    static void Run()
    {
        AppDomain d = AppDomain.CurrentDomain;
        EMethodCreater_EAuto.Register(); EMethodCreater_ClearInv.Register(); EMethodCreater_OrigEType.Register(); EMethodCreater_DayTrade.Register();
        var tc = new BrokerConnectionsTradingCenter(OrderCenter.RegKey, (string)d.GetData("log"), "OrderManagerTests", SystemIcons.Application, "Fenvivia", false);
        Almedor.PELRATOR.BrokerLoader.Load(tc, "SorBroker.dll");
        tc.Initialize();
        string msg;
        APTrader tr = tc.CreateTrader(1, new TraderAdditionalParams { BranchID = "9A95", AcNo = "0012345", SubAcNo = "" }, "TSMC", out msg);
        Pump(() => tc.ConnectionState == BrokerConnectionState.ConnectionReady);
        if (d.GetData("key") == null)
        {
            var o = new SNewOrder { Side_ = OrderSide.Buy, PType_ = OrderPType.Limit, Price_ = 500, Quantity_ = 1, EType_ = OrderEType.Entry };
            APOrder a;
            tr.PlaceOrder(ref o, out a, out msg);
            Pump(() => a.OrderStatus == APOrderStatus.Submitted);
            d.SetData("key", a.BrokerOrders[0].OrigOrderKey);
        }
        var cb = (ComboBox)tc.OrderManager.Controls.Find("cbAcc", true)[0];
        cb.SelectedItem = AccRec.TryGetAccRec("9A95-0012345-");
        DataGridViewRow row = tc.OrderManager.dgvOrders.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[1].Value == (string)d.GetData("key"));
        d.SetData("row", row == null ? null : string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value)));
        tc.DeleteTrader(1);
        tc.Disconnect();   // before the domain goes, so that no callback waits on this thread
        Pump(() => tc.ConnectionState == BrokerConnectionState.Idle);
        tc.Uninitialize();
    }

    static void Pump(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) { Application.DoEvents(); Thread.Sleep(20); }
    }
}
