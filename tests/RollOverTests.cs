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
        Calls calls;
        APTrader t = c_.Trader(70, "TXF", "F029000-0098765-", out calls);
        string msg;
        c_.Place(t, OrderSide.Buy, OrderPType.Limit, 17000, out msg);
        Assert.StartsWith("Filled", calls.Next("Filled"));
        InventoryForm form = c_.Tc.InventoryForm_;
        AccRec acc = AccRec.TryGetAccRec("F029000", "0098765", "");
        string key = new BrokerSymbol("TXFL4").SymbolKey;
        c_.On(() =>
        {
            // As 修改設定... saves them: a month module (TXFL4, read as 203412, rolls to 203501; that day has passed) and a spread roll-over for TXF.
            form.DeliveryMonthMods.Add("RollOverTests", new InventoryDeliveryMonthMod { PersistentString = "0,20241218,203501" });
            form.RollOverSetting.Add(acc, new BrokerSymbol("TXFL4").SymbolID, "RollOverTests", InventoryRollOverMethod.Spread, Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket);
            form.InventoryTable.ClearAll();
            c_.Tc.QueryInventory();
            return 0;
        });
        InventoryData inv = null;
        string action = null;
        for (int i = 0; i < 100 && !(action ?? "").StartsWith("立即轉倉至"); i++)
        {
            Thread.Sleep(100);
            action = c_.On(() => { inv = form.InventoryTable.GetInventory(acc.AccKey, key, InventoryKind.Net); return inv == null ? null : inv.Row.Cells[InventoryForm.idxcolAction].Value as string; });
        }
        Assert.Equal("立即轉倉至: 3501", action);
        int qty = c_.On(() => inv.LeftQuantity);
        c_.On(() =>
        {
            // The mouse is over the button it clicks.
            Rectangle r = inv.Row.DataGridView.GetCellDisplayRectangle(InventoryForm.idxcolAction, inv.Row.Index, false);
            Grid(inv, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + 5, r.Y + 5, 0));
            Grid(inv, "OnCellClick", new DataGridViewCellEventArgs(InventoryForm.idxcolAction, inv.Row.Index));
            return 0;
        });
        string st = null;
        for (int i = 0; i < 100 && st != "轉倉完畢!"; i++)
        {
            Thread.Sleep(100);
            st = c_.On(() => inv.Row.Cells[InventoryForm.idxcolRollOverSt].Value as string);
        }
        // Filled by the stand-in server (PRICE TXFL4/A5): the row's position moved to the new month, the row
        // keeps one cell a column, and the mouse leaves the swapped button without the grid throwing.
        Assert.Equal("轉倉完畢!", st);
        Assert.EndsWith("轉倉數量: " + qty, c_.On(() => inv.Row.Cells[InventoryForm.idxcolAction].Value as string));
        Assert.Equal(0, c_.On(() => inv.LeftQuantity));
        Assert.Equal(c_.On(() => inv.Row.DataGridView.ColumnCount), c_.On(() => inv.Row.Cells.Count));
        c_.On(() => { Grid(inv, "OnMouseLeave", EventArgs.Empty); return 0; });
        c_.On(() => form.DeliveryMonthMods.Remove("RollOverTests"));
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
