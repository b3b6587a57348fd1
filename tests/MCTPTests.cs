using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using ATPluginInterface;
using Fenvivia;
using MCTP;
using Microsoft.Win32;
using Xunit;

public class MCTPTests
{
    [Fact]
    public void SymbolID_PacksHostSymbolAndReadsItBack()
    {
        var info2 = new MTPA_MCSymbolInfo2 { SymbolCategory = MTPA_MCSymbolCategories.StockOption, SymbolExchange = "TAIFEX", SymbolName = "TXO18000F4", SymbolExpiry = new DateTime(2024, 6, 19), BigPointValue = 50, SymbolRoot = "TXO" };
        string id = MCTPTools.MakeMCSymbolID(ref info2);
        // The ID joins category number, exchange, name, expiry as yyyy/MM/dd, big point value and
        // root with '|'.
        Assert.Equal((int)MTPA_MCSymbolCategories.StockOption + "|TAIFEX|TXO18000F4|2024/06/19|50|TXO", id);
        var back2 = new MTPA_MCSymbolInfo2();
        Assert.True(MCTPTools.MakeMCSymbolInfo2(ref back2, id));
        Assert.Equal(info2, back2);

        var info = new MTPA_MCSymbolInfo { SymbolCategory = MTPA_MCSymbolCategories.Stock, SymbolExchange = "TWSE", SymbolName = "2330", SymbolExpiry = new DateTime(2024, 12, 31), SymbolRoot = "2330" };
        // No big point value is set on this info, yet the ID carries 1 in that field.
        Assert.Equal((int)MTPA_MCSymbolCategories.Stock + "|TWSE|2330|2024/12/31|1|2330", MCTPTools.MakeMCSymbolID(ref info));
        var back = new MTPA_MCSymbolInfo();
        Assert.True(MCTPTools.MakeMCSymbolInfo(ref back, MCTPTools.MakeMCSymbolID(ref info)));
        Assert.Equal(info, back);

        // 9-field form: name in field 4, expiry in 6, big point value in 8.
        var nine = new MTPA_MCSymbolInfo2();
        Assert.True(MCTPTools.MakeMCSymbolInfo2(ref nine, "0|TWSE|x|x|2330|x|2024/12/31|x|1000"));
        Assert.Equal(("2330", new DateTime(2024, 12, 31), 1000.0), (nine.SymbolName, nine.SymbolExpiry, nine.BigPointValue));
        // A two-field ID returns false and also clears the name the previous call filled in.
        Assert.False(MCTPTools.MakeMCSymbolInfo2(ref nine, "0|TWSE"));
        Assert.Equal("", nine.SymbolName);
    }

    [Fact]
    public void TaiwanCodes_WashSymbols_AndStockCategories()
    {
        // For June 2024 the year gives the digit 4, and June is F for a future or a call and R for
        // a put.
        Assert.Equal("TXF4", MCTPTools.GetTwFutSymbolID("TX", BrokerSymbolKind.Future, 202406, 0));
        Assert.Equal("TXO18000F4", MCTPTools.GetTwFutSymbolID("TXO", BrokerSymbolKind.Call, 202406, 18000));
        Assert.Equal("TXO18000R4", MCTPTools.GetTwFutSymbolID("TXO", BrokerSymbolKind.Put, 202406, 18000));
        // Month 13 is no month, so only the root comes back.
        Assert.Equal("TX", MCTPTools.GetTwFutSymbolID("TX", BrokerSymbolKind.Future, 202413, 0));

        Assert.Equal("TXO18000F4", MCTPTools.ParseWashSymbol("TXO.202406C18000", "TAIFEX"));
        // Other exchanges get a month letter and a two-digit year: July 2024 gives N24.
        Assert.Equal("CLN24", MCTPTools.ParseWashSymbol("CL.202407", "NYMEX"));

        Assert.True(MCTPTools.IsStockCategory(MTPA_MCSymbolCategories.Stock));
        Assert.True(MCTPTools.IsStockCategory(MTPA_MCSymbolCategories.ETFOption));
        Assert.False(MCTPTools.IsStockCategory((MTPA_MCSymbolCategories)99));
    }

    // Needs the SecuComp_x64 native stand-in (stubs/) with a certificate for UID A123456789 in
    // OU RA-ENTRUST (the filter TallaLioBrokerLogin builds), and python3/openssl for the DRM stand-in.
    [Fact]
    public void BrokerLogin_RefusedByCertificateThenByLicenceServer()
    {
        // A fresh directory per run, so the logs read below can only come from this test.
        string root = Path.Combine(Path.GetTempPath(), "mctp_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        const string product = @"SOFTWARE\TS Support\TallaLio MultiCharts64";
        Registry.CurrentUser.CreateSubKey(product).SetValue("RootDirectory", root);
        var drm = Process.Start(new ProcessStartInfo("python3", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drm_server.py")) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // The script's first output line gives the domain to log in to and the hash of the
            // only certificate accepted.
            string[] hello = drm.StandardOutput.ReadLine().Split(' ');
            // This callback is process-wide, so the finally block resets it for the other tests.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) => cert.GetCertHashString() == hello[1];
            BaseImplMCTP.DomainName = hello[0];

            bool[] ok = new bool[2];
            string mcname = null, mcpw;
            Exception error = null;
            var t = new Thread(() =>
            {
                try
                {
                    // Every refusal shows a message box: close it as the user would, on its own thread. (Under Mono a
                    // Windows Forms timer started before this thread has a message queue ticks on another test's UI thread.)
                    using (new System.Threading.Timer(_ =>
                    {
                        try { foreach (Form f in Application.OpenForms.Cast<Form>().Where(w => w.Text == "示範Multicharts64").ToList()) f.BeginInvoke((Action)f.Close); }
                        catch (Exception) { }
                    }, null, 200, 200))
                    {
                        ok[0] = new BaseImplMCTP().Login(0, "nobody", "pw", out mcname, out mcpw);
                        ok[1] = new BaseImplMCTP().Login(0, "a123456789", "pw", out mcname, out mcpw);
                    }
                }
                catch (Exception ex) { error = ex; }
            });
            // Windows Forms message boxes need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // A bounded wait makes a dialog that never closes fail the test instead of hanging it.
            Assert.True(t.Join(60000));
            Assert.Null(error);

            Assert.Equal(new[] { false, false }, ok);
            Assert.Equal("", mcname);
            string log = string.Concat(Directory.GetFiles(root, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
            Assert.Contains("示範登入失敗:用戶憑證載入失敗!nobody憑證不存在", log);
            Assert.Contains("示範登入驗證失敗:授權伺服器拒絕登入", log);
            // Failed logins must leave no saved connection parameters.
            Assert.Empty(BrokerConnectionParams.Load(@"Software\TS Support\TallaLio MultiCharts64\TraderServer\TallaLio64"));
            // The script is killed first so that ReadToEnd sees its output end.
            drm.Kill();
            drm.WaitForExit();
            // Only the well-formed user reached the licence server.
            Assert.Equal("DRMCheck a123456789 refused", drm.StandardOutput.ReadToEnd().Trim());
        }
        finally
        {
            if (!drm.HasExited) drm.Kill();
            ServicePointManager.ServerCertificateValidationCallback = null;
            BaseImplMCTP.DomainName = string.Empty;
            Registry.CurrentUser.DeleteSubKeyTree(product, false);
        }
    }
}
