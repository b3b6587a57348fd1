using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// The trading center over the broker connections that plug-ins register: it creates the
    /// enabled connections from the stored parameters and follows their states.
    /// </summary>
    public class BrokerConnectionsTradingCenter : BaseTradingCenter
    {
        private BrokerConnectionCreaters BrokerConnectionCreaters_ = new BrokerConnectionCreaters();

        private BrokerConnectionParams Params_;

        private BrokerConnections Connections_ = new BrokerConnections();

        private BrokerConnectionsDlg BrokerConnectionsDlg_;

        private Timer TimeJobTimer_ = new Timer();

        /// <summary>
        /// Starts at construction, so the first tick covers only the time since then.
        /// </summary>
        private DateTime LastTimeJobCheck_ = DateTime.Now;

        public BrokerConnectionsTradingCenter(string commonRegKey, string defaultLogPath, string logPreFileName, Icon icon, string caption, bool checkWebVer)
            : base(commonRegKey, defaultLogPath, logPreFileName, icon, caption, checkWebVer)
        {
            this.LoadParams();
            this.BrokerConnectionsDlg_ = new BrokerConnectionsDlg(this);
            this.BrokerConnectionsDlg_.Icon = icon;
            this.BrokerConnectionsDlg_.UnSetProfessional();
            this.UnSetProfessional();
            this.SetOrderManager(new OrderManager(this, Path.Combine(defaultLogPath, "Orders")));

            //;每秒檢查各連線的定時工作
            this.TimeJobTimer_.Interval = 1000;
            this.TimeJobTimer_.Tick += new EventHandler(this.TimeJobTimer_Tick);
            this.TimeJobTimer_.Enabled = true;
        }

        /// <summary>
        /// Broker plug-ins add their connection creaters here in IBrokerCreater.Initialize.
        /// </summary>
        public BrokerConnectionCreaters BrokerConnectionCreaters
        {
            get { return BrokerConnectionCreaters_; }
        }

        private void LoadParams()
        {
            this.Params_ = BrokerConnectionParams.Load(this.CommonRegKey);
            this.DefAccount_ = this.Params_.DefAccount;
        }

        protected override void ShowConnParamsFormClick(object sender, EventArgs e)
        {
            // Parameters reload only when the dialog returns true; running connections keep the
            // old ones until ConnectToBroker runs again.
            if (this.BrokerConnectionsDlg_.Execute(this.BrokerConnectionCreaters_, this.CommonRegKey))
                this.LoadParams();
        }

        protected override bool IsNeedReconn
        {
            get { return this.Params_ != null && this.Params_.NeedReconn; }
        }

        protected override bool chkSendingOrders()
        {
            foreach (BrokerConnection con in this.Connections_)
            {
                if (con.HaveSendingOrders) return true;
            }
            return false;
        }

        protected override void ConnectToBroker(bool reloadParams)
        {
            if (reloadParams || this.Params_ == null)
                this.LoadParams();
            // The old connections lose their handlers and are disposed before new ones take their
            // place, so a late event from one of them never reaches this center.
            this.CloseConnections();
            this.Connections_ = this.BrokerConnectionCreaters_.CreateConnections(this.Params_, this);
            // With no enabled setting, ConnectFailed still schedules a retry when NeedReconn is
            // set.
            if (this.Connections_.Count == 0)
            {
                this.ConnectFailed("沒有啟用的連線設定!");
                return;
            }
            // Every handler is attached before any connection starts, so a state change reported
            // during an early ConnectToBroker call is not missed.
            foreach (BrokerConnection con in this.Connections_)
            {
                con.ConnectionStateChanged += new BrokerConnectionStateChangedEvent(this.Connection_StateChanged);
                con.QueryEnd += new EventHandler(this.Connection_QueryEnd);
            }
            foreach (BrokerConnection con in this.Connections_)
            {
                con.ConnectToBroker(this.CommonSettings.LogPath);
            }
        }

        protected override bool DisconnectToBroker()
        {
            this.CloseConnections();
            return true;
        }

        public override void QueryInventory()
        {
            foreach (BrokerConnection con in this.Connections_)
            {
                con.QueryInventory();
            }
        }

        private void CloseConnections()
        {
            foreach (BrokerConnection con in this.Connections_)
            {
                // A new delegate removes the attached one because delegates compare equal by
                // target and method.
                con.ConnectionStateChanged -= new BrokerConnectionStateChangedEvent(this.Connection_StateChanged);
                con.QueryEnd -= new EventHandler(this.Connection_QueryEnd);
                con.DisconnectToBroker();
            }
            this.Connections_.Dispose();
        }

        private void ConnectFailed(string errmsg)
        {
            this.CloseConnections();
            this.SetConnectFail(errmsg);
            if (this.IsNeedReconn)
            {
                this.RetryConnect(string.Format("{0} 秒後重新連線...", this.Params_.ReconnInterval), this.Params_.ReconnInterval);
            }
        }

        /// <summary>
        /// Neither sender nor prevState is read: every report leads to a full re-check of all
        /// connections.
        /// </summary>
        private void Connection_StateChanged(BrokerConnection sender, BrokerConnectionState prevState)
        {
            // Connections report from their own threads; the states are followed on the UI thread.
            if (this.InvokerControl.InvokeRequired)
                this.InvokerControl.BeginInvoke(new MethodInvoker(this.FollowConnectionStates));
            else
                this.FollowConnectionStates();
        }

        private void Connection_QueryEnd(object sender, EventArgs e)
        {
            // The AccReady value passed here is never read; QueryEnd only has to trigger the same
            // re-check.
            this.Connection_StateChanged(sender as BrokerConnection, BrokerConnectionState.AccReady);
        }

        private void FollowConnectionStates()
        {
            // Without this return, an empty collection would pass the loop and report AccReady
            // with no accounts.
            if (this.Connections_.Count == 0) return;
            foreach (BrokerConnection con in this.Connections_)
            {
                // One connection in error fails the whole center, and ConnectFailed closes the
                // other connections too.
                if ((con.ConnectionState & BrokerConnectionState.Error) == BrokerConnectionState.Error)
                {
                    this.ConnectFailed(con.ConnectionResult);
                    return;
                }
                // States are bit flags. One connection that is not yet AccReady stops the check
                // until its next report.
                if ((con.ConnectionState & BrokerConnectionState.AccReady) != BrokerConnectionState.AccReady) return;
            }
            // The combined account list is published only on the first pass that finds every
            // connection ready.
            if ((this.ConnectionState & BrokerConnectionState.AccReady) != BrokerConnectionState.AccReady)
            {
                AccRecs accRecs = new AccRecs();
                foreach (BrokerConnection con in this.Connections_)
                {
                    foreach (AccRec accRec in con.AccRecs) accRecs.Add(accRec);
                }
                this.SetAccReady(accRecs.PersistentString, null);
            }
            // ConnectionReady waits for every query to end, which is why QueryEnd events also lead
            // here.
            if (this.Connections_.IsQueryEnd)
            {
                this.SetConnectionState(BrokerConnectionState.ConnectionReady);
            }
        }

        private void TimeJobTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // The span from the previous tick to this one is passed, so a job time need not fall
            // exactly on a tick.
            DateTime prv = this.LastTimeJobCheck_;
            this.LastTimeJobCheck_ = now;
            // Iterates over a copy, so the collection may change during CheckTimeJob without
            // breaking the loop.
            foreach (BrokerConnection con in this.Connections_.ToArray())
            {
                con.CheckTimeJob(prv, now);
            }
        }
    }
}
