using System;
using System.Collections.Generic;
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
        // Closing with OK as soon as the dialog shows returns the parsed list without input.
        dlg.Shown += (s, e) => dlg.DialogResult = DialogResult.OK;
        // Mixes an unpadded time, a time with a colon and a job given by name, plus an entry whose
        // time does not parse.
        string text = dlg.Execute("93000=0,13:45=庫存刪掉所有委託書(收盤用),bad=1");
        // Times come back as hh:mm:ss, job 0 by its name, and the bad entry is dropped.
        Assert.Equal("09:30:00=重新連線,13:45:00=庫存刪掉所有委託書(收盤用)", text);
        BrokerTimeJobs jobs = new BrokerTimeJobs();
        jobs.PersistentString = text;
        // Stored as hmmss without a leading zero and the job by number: 09:30:00 → 93000, 13:45:00
        // → 134500, the named job → 2.
        Assert.Equal("93000=0,134500=2", jobs.PersistentString);
    }

    /// <summary>A trading center whose alarm limits for strategy S1 are: enabled, at most 1 order, 100 lots in
    /// total, 100 rejects, 100 lots an order.</summary>
    static BrokerConnectionsTradingCenter AlarmCenter(string regKey)
    {
        // Clears leftovers so only S1's limit is loaded.
        Registry.CurrentUser.DeleteSubKeyTree(regKey, false);
        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKey + @"\Alarm\Limit"))
            rk.SetValue("S1", "Y,1,100,100,100,N,N");
        return new BrokerConnectionsTradingCenter(regKey, Path.GetTempPath(), "test", SystemIcons.Application, "test", false);
    }

    [Fact]
    public void AlarmSettingDlg_RejectsTheOrderPastTheCountLimit()
    {
        var tc = AlarmCenter(@"Software\FenviviaTests\Alarm");
        try
        {
            TraderStrategy strategy = new TraderStrategy { StrategyName = "S1" };
            AlarmSettingDlg dlg = new AlarmSettingDlg(tc);
            dlg.UpdateOrderMods(new[] { strategy });
            APTrader trader = new APTraderDynSingle(tc, 1, new TraderAdditionalParams(), strategy, new TraderStrategyMods());
            // 2 lots stays under every 100-lot limit, so only the count limit can reject.
            SNewOrder order = new SNewOrder { Quantity_ = 2 };
            string msgReject;
            dlg.CheckAlarm(trader, new APOrder(trader, 1, ref order, APOrderType.Holding), out msgReject);
            // The first order is within the count limit of 1.
            Assert.Equal(string.Empty, msgReject);
            dlg.CheckAlarm(trader, new APOrder(trader, 2, ref order, APOrderType.Holding), out msgReject);
            // The second order exceeds it because the first was counted.
            Assert.Contains("累計次數已達上限 1", msgReject);
        }
        finally
        {
            // Uninitialize keeps the center from lingering into other tests.
            tc.Uninitialize();
        }
    }

    [Fact]
    public void AlarmSettingDlg_ClearsALimitTypedAsNoNumber()
    {
        var tc = AlarmCenter(@"Software\FenviviaTests\AlarmEdit");
        AlarmSettingDlg dlg = new AlarmSettingDlg(tc);
        try
        {
            dlg.UpdateOrderMods(new[] { new TraderStrategy { StrategyName = "S1" } });
            dlg.Show();
            // x2 typed into the count limit (1) and the edit ended, as Enter ends it.
            var grid = (AlarmDGV)typeof(AlarmSettingDlg).GetField("dgvAlarms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
            // The count-limit cell of S1's row.
            grid.CurrentCell = grid.Rows[0].Cells[grid.colMaxCount.Index];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "x2";
            grid.EndEdit();
            Assert.False(grid.IsCurrentCellInEditMode);
            // Text with no number clears the limit instead of keeping 1.
            Assert.Null(grid.CurrentCell.Value);
        }
        finally
        {
            dlg.Dispose();
            tc.Uninitialize();
        }
    }

    [Fact]
    public void TraderStrategyPanel_SavesTheEntryMethodPickedAsText()
    {
        // Registration and the market load come first, so the lookups by name below find their
        // entries.
        EMethodCreater_OrigEType.Register();
        Almedor.PELRATOR.TW.MarketLoader.Initialize(null, Almedor.PELRATOR.TW.MarketSupport.TwFut);
        var st = new TraderStrategy { StrategyName = "S", IsDefault = true };
        var mods = new TraderStrategyMods();
        mods.Add(st);
        var panel = new TraderStrategyPanel();
        var host = new Panel();
        panel.AttachTo(host, false, mods);
        EMethodCreater em = EMethodCreater.GetEMethodCreater("使用EType");
        // 下單商品轉換: a new row whose 進出方式 holds the picked item's text, as Mono keeps it.
        var values = new Dictionary<string, object> { { "主圖商品代號", "MXF" }, { "下單商品代號", "MXFL4" },
            { "下單商品種類", SymbolMarketManager.GetSymbolMarketByDesp("TwFut") }, { "下單價格倍數", "1" }, { "進出方式", em.ToString() } };
        DataGridView dgv = (DataGridView)host.Controls.Find("dgvSymbols", true)[0];
        DataGridViewRow row = dgv.Rows[dgv.Rows.Add()];
        foreach (DataGridViewColumn c in dgv.Columns)
            if (values.ContainsKey(c.HeaderText)) row.Cells[c.Index].Value = values[c.HeaderText];
        panel.SaveCurrentStrategy();
        // The saved text must map back to the same registered instance.
        Assert.Same(em, st.SymbolsMap["MXF"].EMethodCreater);
    }
}

/// <summary>Setting windows with the stand-in order server and the accounts it lists.</summary>
[Collection("Orders")]
public class SettingDlgOrdersTests
{
    readonly OrderCenter c_;
    public SettingDlgOrdersTests(OrderCenter c) { c_ = c; }

    [Fact]
    public void ConnectionTest_OnAComponentPickedAsText_LogsIn()
    {
        // The first saved connection's host, so the test connects to the server the fixture runs.
        string host = BrokerConnectionParams.Load(OrderCenter.RegKey)[0].HostParam;
        string closed = c_.On(() =>
        {
            var dlg = new BrokerConnectionsDlg(c_.Tc);
            DataGridView dgv = (DataGridView)dlg.Controls.Find("dgvConnections", true)[0];
            string text = null;
            // Closes the modal window the 測試 click opens: the tester once it lists the accounts it logged in with, or a message.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f != dlg && f.Modal && (!(f is BrokerConnectionTester2) || ((DataGridView)f.Controls.Find("dgvSetAccount", true)[0]).Rows.Count > 1))
                    {
                        text = f.Text;
                        f.Close();
                        return;
                    }
            };
            dlg.Shown += (s, e) =>
            {
                // A new row whose 券商下單元件 holds the picked item's text, as Mono keeps it; then its 測試.
                int r = dgv.Rows.Add(false, "Sors", "demo", "demo123", host, "SorQueryAgent#QueryAgent", "", "測試", "");
                timer.Start();
                // OnCellClick is protected, hence reflection; it blocks in the modal window until
                // the timer closes it.
                typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dgv, new object[] { new DataGridViewCellEventArgs(dgv.Columns["colTestConn"].Index, r) });
                // Reached only after the modal window has returned.
                timer.Stop();
                dlg.Close();
            };
            dlg.Execute(c_.Tc.BrokerConnectionCreaters, @"Software\FenviviaTests\Connections");
            return text;
        });
        // The title of the window the timer closed.
        Assert.Equal("Sors 連線測試", closed);
    }

    [Fact]
    public void SavedGroup_KeepsAnAccountPickedAsText()
    {
        Calls calls;
        // Makes the account known, so TryGetAccRec finds it.
        c_.Trader(72, "TXF", "F029000-0098765-", out calls);
        AccRec acc = AccRec.TryGetAccRec("F029000", "0098765", "");
        AccGroup saved = c_.On(() =>
        {
            var mods = new AccGroupMods();
            mods.Fetch("g");
            var panel = new AccGroupPanel();
            panel.SetAccRecs(c_.Tc.AccRecs);
            panel.AttachTo(mods);
            // Under Mono the account picked from the drop-down is kept in the cell as its text, and a cell left
            // without a pick holds empty text: that row is not saved.
            var dgv = (DataGridView)panel.Controls.Find("dgvAccRecs", true)[0];
            // The picked account as text, 2 lots.
            dgv.Rows.Add(acc.ToString(), 2);
            // A row left without a pick.
            dgv.Rows.Add("", 1);
            return panel.SaveCurrentSetting();
        });
        // Only the picked row is saved, resolved to the same AccRec instance.
        Assert.Same(acc, Assert.Single(saved).AccRec);
    }
}
