using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Fenvivia;
using Microsoft.Win32;
using Xunit;

public class TradingCenterTests
{
    class LoggedCenter : BrokerConnectionsTradingCenter
    {
        public readonly List<string> Lines = new List<string>();
        public LoggedCenter(string regKey) : base(regKey, Path.GetTempPath(), "test", SystemIcons.Application, "test", false) { }
        public override void WriteLogMsg(MessageLevel messageLevel, string Text) { Lines.Add(Text); base.WriteLogMsg(messageLevel, Text); }
    }

    // A plug-in's connection that only counts the reconnects its time jobs ask for.
    class TimedConnection : BrokerConnection
    {
        public int Reconnects;
        public TimedConnection(BrokerConnectionParam param, BaseTradingCenter tc) : base(param, tc) { }
        protected override void QueryInventory(AccRec accRec) { }
        protected override void QueryOrders(AccRec accRec) { }
        protected override void Reconnect() { Reconnects++; }
        protected override bool SendNewBrokerOrder(BrokerOrder border, out string sendResult) { sendResult = "no"; return false; }
        protected override void SendCancelOrder(BrokerOrder border) { }
    }

    class TimedCreater : IBrokerConnectionCreater
    {
        public TimedConnection Created;
        public void Initialize(BaseTradingCenter tradingCenter) { }
        public BrokerConnection CreateBrokerConnection(BrokerConnectionParam param, BaseTradingCenter tradingCenter) { return Created = new TimedConnection(param, tradingCenter); }
    }

    static void Pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
    }

    static void Run(BrokerConnectionParams ps, Action<LoggedCenter> test)
    {
        // Not under Software\FenviviaTests, which the settings tests delete whole while others run.
        string regKey = @"Software\FenviviaCenterTests\" + Guid.NewGuid().ToString("N");
        ps.Save(regKey);
        LoggedCenter tc = new LoggedCenter(regKey);
        try { test(tc); }
        finally
        {
            tc.Disconnect();
            tc.Uninitialize();
            Registry.CurrentUser.DeleteSubKeyTree(regKey, false);
        }
    }

    [Fact]
    public void Connect_WithNoEnabledConnection_ReportsTheFailureAndRetries()
    {
        BrokerConnectionParams ps = new BrokerConnectionParams { NeedReconn = true, ReconnInterval = 1 };
        ps.Add(new BrokerConnectionParam(false, "Sors", "demo", "demo123", "127.0.0.1:7000", "", "", ""));
        Run(ps, tc =>
        {
            tc.Connect();
            Assert.Contains("SetConnectFail() 連線失敗: 沒有啟用的連線設定!", tc.Lines);
            Assert.Equal(BrokerConnectionState.RetryWaitting, tc.ConnectionState);
            Pump(1500);
            Assert.Contains("Reconnecting 重新連線中...", tc.Lines);
            Assert.Equal(2, tc.Lines.FindAll(l => l.StartsWith("SetConnectFail()")).Count);
        });
    }

    [Fact]
    public void TimeJobTimer_RunsTheDueJobOnce()
    {
        DateTime due = DateTime.Now.AddSeconds(2);
        BrokerConnectionParams ps = new BrokerConnectionParams();
        ps.Add(new BrokerConnectionParam(true, "Timed", "u", "p", "", "", "", string.Format("{0:HHmmss}=0", due)));
        Run(ps, tc =>
        {
            TimedCreater creater = new TimedCreater();
            tc.BrokerConnectionCreaters.Add("Timed", creater);
            tc.Connect();
            Assert.Equal(0, creater.Created.Reconnects);
            Pump(4500);
            Assert.Equal(1, creater.Created.Reconnects);
        });
        // A job between midnight and 01:00 keeps its time through the saved form.
        var jobs = new BrokerTimeJobs();
        jobs.Add(3000, BrokerTimeJob.Reconnect);
        Assert.Equal(3000, new BrokerTimeJobs { PersistentString = jobs.PersistentString }.TimeHHMMSS[0]);
    }
}
