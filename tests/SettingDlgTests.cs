using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Fenvivia;
using Microsoft.Win32;
using Xunit;

public class SettingDlgTests
{
    [Fact]
    public void BrokerTimeJobDlg_ReturnsTheListPersistentStringReads()
    {
        BrokerTimeJobDlg dlg = new BrokerTimeJobDlg();
        dlg.Shown += (s, e) => dlg.DialogResult = DialogResult.OK;
        string text = dlg.Execute("93000=0,13:45=庫存刪掉所有委託書(收盤用),bad=1");
        Assert.Equal("09:30:00=重新連線,13:45:00=庫存刪掉所有委託書(收盤用)", text);
        BrokerTimeJobs jobs = new BrokerTimeJobs();
        jobs.PersistentString = text;
        Assert.Equal("93000=0,134500=2", jobs.PersistentString);
    }

    [Fact]
    public void AlarmSettingDlg_RejectsTheOrderPastTheCountLimit()
    {
        const string regKey = @"Software\FenviviaTests\Alarm";
        Registry.CurrentUser.DeleteSubKeyTree(regKey, false);
        // Enabled, at most 1 order, 100 lots in total, 100 rejects, 100 lots an order.
        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKey + @"\Alarm\Limit"))
            rk.SetValue("S1", "Y,1,100,100,100,N,N");
        var tc = new BrokerConnectionsTradingCenter(regKey, Path.GetTempPath(), "test", SystemIcons.Application, "test", false);
        try
        {
            TraderStrategy strategy = new TraderStrategy { StrategyName = "S1" };
            AlarmSettingDlg dlg = new AlarmSettingDlg(tc);
            dlg.UpdateOrderMods(new[] { strategy });
            APTrader trader = new APTraderDynSingle(tc, 1, new TraderAdditionalParams(), strategy, new TraderStrategyMods());
            SNewOrder order = new SNewOrder { Quantity_ = 2 };
            string msgReject;
            dlg.CheckAlarm(trader, new APOrder(trader, 1, ref order, APOrderType.Holding), out msgReject);
            Assert.Equal(string.Empty, msgReject);
            dlg.CheckAlarm(trader, new APOrder(trader, 2, ref order, APOrderType.Holding), out msgReject);
            Assert.Contains("累計次數已達上限 1", msgReject);
        }
        finally
        {
            tc.Uninitialize();
        }
    }

    [Fact]
    public void AlarmSettingDlg_ClearsALimitTypedAsNoNumber()
    {
        const string regKey = @"Software\FenviviaTests\AlarmEdit";
        Registry.CurrentUser.DeleteSubKeyTree(regKey, false);
        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKey + @"\Alarm\Limit"))
            rk.SetValue("S1", "Y,1,100,100,100,N,N");
        var tc = new BrokerConnectionsTradingCenter(regKey, Path.GetTempPath(), "test", SystemIcons.Application, "test", false);
        AlarmSettingDlg dlg = new AlarmSettingDlg(tc);
        try
        {
            dlg.UpdateOrderMods(new[] { new TraderStrategy { StrategyName = "S1" } });
            dlg.Show();
            // x2 typed into the count limit (1) and the edit ended, as Enter ends it.
            var grid = (AlarmDGV)typeof(AlarmSettingDlg).GetField("dgvAlarms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
            grid.CurrentCell = grid.Rows[0].Cells[grid.colMaxCount.Index];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "x2";
            grid.EndEdit();
            Assert.False(grid.IsCurrentCellInEditMode);
            Assert.Null(grid.CurrentCell.Value);
        }
        finally
        {
            dlg.Dispose();
            tc.Uninitialize();
        }
    }
}
