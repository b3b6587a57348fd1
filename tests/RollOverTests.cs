using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Xunit;

/// <summary>
/// The inventory window's roll-over (庫存部位 及 轉倉: 立即轉倉至) on a position the query agent read
/// from the stand-in order server, through the trading center as the program starts it.
/// </summary>
[Collection("Orders")]
public class RollOverTests
{
    readonly OrderCenter c_;
    public RollOverTests(OrderCenter c) { c_ = c; }

    [Fact]
    public void RollOverAction_SendsTheSpreadOrder_AndTheRowShowsItsFill()
    {
        int qty;
        string sent;
        InventoryData inv = RollOver(70, "TXF", OrderSide.Buy, 1, InventoryRollOverMethod.Spread, "轉倉完畢!", out qty, out sent);
        // Filled by the stand-in server (PRICE TXFL4/A5): the row's position moved to the new month, the row
        // keeps one cell a column, and the mouse leaves the swapped button without the grid throwing.
        Assert.Contains("Symbol=TXFL4/A5|Exchg=|Side=" + (qty > 0 ? "S|Side2=B" : "B|Side2=S"), sent);
        Assert.EndsWith("轉倉數量: " + qty, c_.On(() => inv.Row.Cells[InventoryForm.idxcolAction].Value as string));
        Assert.Equal(0, c_.On(() => inv.LeftQuantity));
        Assert.Equal(c_.On(() => inv.Row.DataGridView.ColumnCount), c_.On(() => inv.Row.Cells.Count));
        c_.On(() => { Grid(inv, "OnMouseLeave", EventArgs.Empty); return 0; });
    }

    [Fact]
    public void RollOverInTwoOrders_OnAShort_BuysTheOldMonth_ThenSellsTheNew()
    {
        int qty;
        string sent;
        InventoryData inv = RollOver(73, "MXF", OrderSide.Sell, 2, InventoryRollOverMethod.TwoOrders, "轉倉完畢!", out qty, out sent);
        Assert.True(qty < 0);
        Assert.Contains("Symbol=MXFL4|Exchg=|Side=B|Side2=|PriType=M|Pri=|Pri2=|Qty=" + -qty, sent);
        Assert.Contains("Symbol=MXFA5|Exchg=|Side=S|Side2=|PriType=M|Pri=|Pri2=|Qty=" + -qty, sent);
        Assert.Equal(0, c_.On(() => inv.LeftQuantity + inv.BookingQuantity));
        // The new month holds the rolled quantity on its original side.
        Assert.Equal(qty, c_.On(() => c_.Tc.InventoryForm_.InventoryTable.GetInventory(inv.AccRec.AccKey, new BrokerSymbol("MXFA5").SymbolKey, InventoryKind.Net).LeftQuantity));
    }

    [Fact]
    public void RollOverByClosing_OnALong_SellsIt()
    {
        int qty;
        string sent;
        InventoryData inv = RollOver(74, "TXF", OrderSide.Buy, 3, InventoryRollOverMethod.Close, "平倉完畢!", out qty, out sent);
        Assert.Contains("Symbol=TXFL4|Exchg=|Side=S|Side2=|PriType=M|Pri=|Pri2=|Qty=" + qty, sent);
        Assert.Equal(0, c_.On(() => inv.LeftQuantity + inv.BookingQuantity));
    }

    [Fact]
    public void RollOverThatCannotBeSent_FailsAndGivesTheBookedQuantityBack()
    {
        int qty;
        string sent;
        // The stock market builds no roll-over order.
        InventoryData inv = RollOver(75, "TXF", OrderSide.Buy, 1, InventoryRollOverMethod.Spread, "轉倉失敗!", out qty, out sent,
                                     Almedor.PELRATOR.TW.MarketLoader.TwStkAccMarket);
        Assert.DoesNotContain("TXFL4/A5", sent);
        Assert.Equal(qty, c_.On(() => inv.LeftQuantity));
    }

    /// <summary>
    /// Trades count lots on the futures account, sets a month module (TXFL4, read as 203412, rolls to 203501; that day
    /// has passed) and the roll-over method for the symbol as 修改設定... saves them, lists the inventory the server
    /// reports and clicks the row's 立即轉倉至 (立即平倉) button; then waits for the row's status st. qty is the row's position
    /// before the roll-over, sent the order requests the server received for it.
    /// </summary>
    InventoryData RollOver(int id, string apSymbol, OrderSide side, int count, InventoryRollOverMethod method, string st, out int qty, out string sent,
                           AccMarketDesp market = null)
    {
        Calls calls;
        APTrader t = c_.Trader(id, apSymbol, "F029000-0098765-", out calls);
        string msg;
        for (int i = 0; i < count; i++)
        {
            c_.Place(t, side, OrderPType.Limit, 17000, out msg);
            Assert.StartsWith("Filled", calls.Next("Filled"));
        }
        InventoryForm form = c_.Tc.InventoryForm_;
        AccRec acc = AccRec.TryGetAccRec("F029000", "0098765", "");
        var symbol = new BrokerSymbol(apSymbol + "L4");
        string key = symbol.SymbolKey;
        c_.On(() =>
        {
            form.DeliveryMonthMods.Remove("RollOverTests");
            form.DeliveryMonthMods.Add("RollOverTests", new InventoryDeliveryMonthMod { PersistentString = "0,20241218,203501" });
            form.RollOverSetting.Clear();
            // No forced roll-over at the set time: the row waits for its button.
            form.RollOverSetting.IsForceRollOver = false;
            form.RollOverSetting.Add(acc, symbol.SymbolID, "RollOverTests", method, market ?? Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket);
            form.InventoryTable.ClearAll();
            c_.Tc.QueryInventory();
            return 0;
        });
        InventoryData inv = null;
        string action = null;
        for (int i = 0; i < 100 && !(action ?? "").StartsWith("立即"); i++)
        {
            Thread.Sleep(100);
            action = c_.On(() => { inv = form.InventoryTable.GetInventory(acc.AccKey, key, InventoryKind.Net); return inv == null ? null : inv.Row.Cells[InventoryForm.idxcolAction].Value as string; });
        }
        Assert.Equal(method == InventoryRollOverMethod.Close ? "立即平倉 " : "立即轉倉至: 3501", action);
        qty = c_.On(() => inv.LeftQuantity);
        string s;
        while (c_.Received.TryDequeue(out s)) { }
        c_.On(() =>
        {
            // The mouse is over the button it clicks.
            Rectangle r = inv.Row.DataGridView.GetCellDisplayRectangle(InventoryForm.idxcolAction, inv.Row.Index, false);
            Grid(inv, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + 5, r.Y + 5, 0));
            Grid(inv, "OnCellClick", new DataGridViewCellEventArgs(InventoryForm.idxcolAction, inv.Row.Index));
            return 0;
        });
        string rst = null;
        for (int i = 0; i < 100 && rst != st; i++)
        {
            Thread.Sleep(100);
            rst = c_.On(() => inv.Row.Cells[InventoryForm.idxcolRollOverSt].Value as string);
        }
        Assert.Equal(st, rst);
        sent = string.Join("\n", c_.Received.ToArray());
        return inv;
    }

    [Fact]
    public void RollOverRow_PickedAsText_IsKeptOnSave()
    {
        Calls calls;
        c_.Trader(71, "TXF", "F029000-0098765-", out calls);
        AccRec acc = AccRec.TryGetAccRec("F029000", "0098765", "");
        AccMarketDesp fut = Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket;
        var rollOver = new InventoryRollOverSetting();
        bool saved = c_.On(() =>
        {
            var dlg = new InventorySettingDlg(c_.Tc);
            // 修改設定 → 轉倉設定: the drop-down picks (account, month module, method, market) kept as their text, as under Mono; then 儲存.
            dlg.Shown += (s, e) =>
            {
                ((DataGridView)dlg.Controls.Find("dgvRollOvers", true)[0]).Rows.Add(acc.ToString(), "TXF", "M1", "1. 跨月價差委託", fut.ToString());
                // Opening the tab lists the account's markets in its market cell.
                ((TabControl)dlg.Controls.Find("tcSettings", true)[0]).SelectedIndex = 1;
                dlg.DialogResult = DialogResult.OK;
            };
            return dlg.Execute(new InventoryCommonSetting(), new InventoryDeliveryMonthMods(), rollOver, c_.Tc.AccRecs);
        });
        Assert.True(saved);
        InventoryRollOverData data = Assert.Single(rollOver.RollOvers);
        Assert.Same(acc, data.AccRec);
        Assert.Same(fut, data.AccMarketDesp);
    }

    static void Grid(InventoryData inv, string method, EventArgs e)
    {
        typeof(DataGridView).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(inv.Row.DataGridView, new object[] { e });
    }
}
