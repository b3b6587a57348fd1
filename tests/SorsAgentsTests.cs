using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Sors;
using Xunit;

/// <summary>
/// The inventory query agents (005 SorQueryAgent, 002 DigSgn) and the order signing (002 with 008),
/// through the Sors connection and the stand-in client against the stand-in order server
/// (bin/SorServer.exe with bin/accounts.txt).
/// </summary>
public class SorsAgentsTests : IDisposable
{
    /// <summary>
    /// A center whose broker steps do nothing and whose AddInventory records "acc symbol qty".
    /// </summary>
    class TradingCenter : BaseTradingCenter
    {
        public readonly List<string> Inventory = new List<string>();
        // With an order manager, as the program's center has, so the accounts made here get their orders.
        public TradingCenter() : base(@"Software\FenviviaTests\Sors", Path.GetTempPath(), "test", SystemIcons.Application, "test", false) { SetOrderManager(new OrderManager(this, Path.Combine(Path.GetTempPath(), "SorsAgentsOrders"))); }
        protected override void ShowConnParamsFormClick(object sender, EventArgs e) { }
        protected override bool IsNeedReconn { get { return false; } }
        protected override bool chkSendingOrders() { return false; }
        protected override void ConnectToBroker(bool reloadParams) { }
        protected override bool DisconnectToBroker() { return true; }
        public override void QueryInventory() { }
        public override void AddInventory(AccRec accRec, BrokerSymbol bsymb, int quantity, bool isResetQty)
        {
            // Locked because QueryInventory copies the list under the same lock.
            lock (Inventory) Inventory.Add(accRec.AccNo + " " + bsymb.SymbolKey + " " + quantity);
            base.AddInventory(accRec, bsymb, quantity, isResetQty);
        }
    }

    readonly Process Server_;
    readonly int Port_;
    readonly StringBuilder ServerLog_ = new StringBuilder();
    readonly TradingCenter Tc_ = new TradingCenter();

    public SorsAgentsTests()
    {
        // Binding port 0 picks a free port; stopped so the server can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Port_ = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        Server_ = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "SorServer.exe") + "\" " + Port_)
            { UseShellExecute = false, RedirectStandardOutput = true });
        // Output is kept because the signing tests search it for the requests sent.
        Server_.OutputDataReceived += (s, e) => { lock (ServerLog_) ServerLog_.AppendLine(e.Data); };
        Server_.BeginOutputReadLine();
        // The server is ready once it logs "listening".
        Wait(() => ServerLog_.ToString().Contains("listening"));
        // Initialized with the center before any connection is made.
        new SorsConnectionCreater(true).Initialize(Tc_);
    }

    public void Dispose()
    {
        Server_.Kill();
        Server_.Dispose();
    }

    static void Wait(Func<bool> done)
    {
        // Gives up after 15 s (300 × 50 ms) and asserts.
        for (int i = 0; i < 300 && !done(); ++i) { Application.DoEvents(); Thread.Sleep(50); }
        Assert.True(done());
    }

    /// <summary>Fills market orders for the user on the server ("brkno|acc|symbol|exchange|side|qty|mkt").</summary>
    void Fill(string user, string pass, params string[] orders)
    {
        using (var tcp = new TcpClient("127.0.0.1", Port_))
        {
            var w = new StreamWriter(tcp.GetStream()) { NewLine = "\n", AutoFlush = true };
            var r = new StreamReader(tcp.GetStream());
            w.WriteLine("LOGIN\t" + user + "\t" + pass);
            int n = 0;
            foreach (string o in orders)
            {
                string[] f = o.Split('|');
                w.WriteLine("REQ\t" + (++n) + "\t257\tMkt=" + f[6] + "\u0001BrkNo=" + f[0] + "\u0001IvacNo=" + f[1] + "\u0001SubacNo=\u0001Symbol=" + f[2]
                    + "\u0001Exchg=" + f[3] + "\u0001Side=" + f[4] + "\u0001PriType=M\u0001Qty=" + f[5]);
            }
            // Reads until every order has a fill report, so the positions exist before the query.
            for (string line; n > 0 && (line = r.ReadLine()) != null;)
                if (line.StartsWith("RPT") && line.Contains("Kind=Fill")) --n;
        }
    }

    BrokerConnection Connect(string user, string pass, string agent)
    {
        var conn = new SorsConnectionCreater(true).CreateBrokerConnection(
            new BrokerConnectionParam(true, "Sors", user, pass, "127.0.0.1:" + Port_, agent, string.Empty, string.Empty), Tc_);
        conn.ConnectToBroker(Path.GetTempPath());
        // The state is AccReady once the accounts (and their signers) are loaded.
        Wait(() => conn.ConnectionState == BrokerConnectionState.AccReady && conn.IsQueryEnd);
        return conn;
    }

    List<string> QueryInventory(BrokerConnection conn)
    {
        bool ended = false;
        // Attached before QueryInventory so an early QueryEnd is not missed.
        conn.QueryEnd += (s, e) => ended = true;
        conn.QueryInventory();
        Wait(() => ended);
        lock (Tc_.Inventory) return new List<string>(Tc_.Inventory);
    }

    [Fact]
    public void SorQueryAgent_ParsesStockTwFuturesAndForeignFuturesPositions()
    {
        // Expected nets: stock sold 3 → -3; 0098765 bought 2 and sold 5 → -3; CL bought 4 → 4.
        Fill("demo", "demo123", "9A95|0012345|2330||S|3|1", "F029000|0098765|TXFL4||B|2|2", "F029000|0098765|TXFL4||S|5|2", "F029000|0098766|CL.202412|NYM|B|4|8");
        var conn = Connect("demo", "demo123", "SorQueryAgent#QueryAgent");
        var inv = QueryInventory(conn);
        // The 202412 month shows as CL.2412.NYM in the symbol key.
        Assert.Equal(new[] { "0012345 2330 -3", "0098765 " + new BrokerSymbol("TXFL4").SymbolKey + " -3", "0098766 CL.2412.NYM 4" }, inv);
        conn.Dispose();
    }

    [Fact]
    public void DigSgnQueryAgent_ParsesTwFuturesAndForeignFuturesPositions()
    {
        // One lot bought → 1; two CL sold → -2.
        Fill("trader2", "pass2", "F029000|0011111|TXFL4||B|1|2", "F029000|0011111|CL.202412|NYM|S|2|8");
        var conn = Connect("trader2", "pass2", "DigSgn#QueryAgent");
        var inv = QueryInventory(conn);
        Assert.Equal(new[] { "0011111 " + new BrokerSymbol("TXFL4").SymbolKey + " 1", "0011111 CL.2412.NYM -2" }, inv);
        conn.Dispose();
    }

    class Owner : IBrokerOrderOwner
    {
        public string GetBrokerOrderOwnerID(BrokerOrder border) { return "test"; }
        public void BrokerOrderReject(BrokerOrder border) { }
        public void BrokerOrderSubmitted(BrokerOrder border) { }
        public void BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisFilledAmount) { }
        public void BrokerOrderCanceled(BrokerOrder border, int thisCanceled) { }
        public void BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri) { }
        public void BrokerOrderMessage(BrokerOrder border, MessageLevel messageLevel, string message) { }
        public void BrokerTDayChanged(BrokerOrder border, int thisWorkingQty) { }
    }

    /// <summary>Closes 2 lots of TXFA7 (no PRICE line: the order stays working) by the plug-in's roll-over order.</summary>
    BrokerOrder SendClose(BrokerConnection conn, string accNo, out string result)
    {
        // Price 0, quantity 2.
        return conn.SendRollOverOrder(new Owner(), AccRec.TryGetAccRec("F029000", accNo, string.Empty), new BrokerSymbol("TXFA7"), 0, 2,
            InventoryRollOverMethod.Close, Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket, OrderEType.DayTrade, out result);
    }

    [Fact]
    public void SignedAccount_NewOrderAndCancelCarrySignaturesOfTheirTexts()
    {
        // A user with a certificate and no query agent.
        var conn = Connect("A123456789", "A123456789", string.Empty);
        string result;
        BrokerOrder border = SendClose(conn, "0033333", out result);
        Assert.True(border != null, result);
        // The cancel's signed text includes AmendOrderKey, so the cancel waits for it.
        Wait(() => !string.IsNullOrEmpty(border.AmendOrderKey));
        border.SendCancel();
        // Waits until the server has acknowledged the cancel.
        Wait(() => Regex.IsMatch(ServerLog_.ToString(), "ACK\t\\d+\t258\t0"));
        var sigs = Regex.Matches(ServerLog_.ToString(), "DigSgn=([^|\r\n]*)");
        // Exactly two signatures: one for the new order, one for the cancel.
        Assert.Equal(2, sigs.Count);
        Verify(sigs[0].Groups[1].Value, "New," + border.BrokerSymbolKey + ",F029000-0033333-,Buy,Market,0,2,M,I");
        Verify(sigs[1].Groups[1].Value, "Del," + border.BrokerSymbolKey + ",F029000-0033333-," + border.OrderNo + "," + border.AmendOrderKey);
        conn.Dispose();
    }

    static void Verify(string signature, string text)
    {
        // Detached: the signature carries no content, so the signed text is supplied here.
        var cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(text)), true);
        cms.Decode(Convert.FromBase64String(signature));
        // true checks the signature only, not the certificate chain.
        cms.CheckSignature(true);
        // The signer's simple name must equal the user id.
        Assert.Equal("A123456789", cms.SignerInfos[0].Certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false));
    }

    [Fact]
    public void ExpiredCertificateAccount_OrderIsRefusedWithTheCertificateState()
    {
        var conn = Connect("B123456789", "B123456789", string.Empty);
        string result;
        // No order is made, and result carries the certificate state.
        Assert.Null(SendClose(conn, "0044444", out result));
        Assert.Equal("簽章失敗,無法下單: B123456789 SuggestAction:Renew,請更新憑證", result);
        // No new-order request reached the server.
        Assert.DoesNotContain("257", ServerLog_.ToString());
        conn.Dispose();
    }
}
