/*
 * Wraps a MomApi.MomClient and turns its connect, subscribe-result and message callbacks into
 * State changes and the Message, ConnectFail and SubscribeResult events. Subscribe records each
 * item by key and sends it at once only while connected or ready. Each Connected notification
 * sends every recorded item again, so items added earlier or before a reconnect get subscribed.
 * State goes from Idle to Connecting to Connnected, then to Ready on the first subscribe result,
 * and Connect acts only from Idle or ConnectFail. Disconnect disposes the reader, after which
 * Connect throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
    class MomMessageReader : IDisposable
    {
        public event System.Action< MomItem > Message;
        public event System.Action<string> ConnectFail;
        public event SubscribeResultHandler SubscribeResult;

        public MomMessageReader()
        {
            try
            {
                // If creating or wiring the client throws, State becomes InitFail, which Connect
                // refuses to act on.
                Cli = new MomApi.MomClient(false);
                Cli.OnConnectNotifyEvent = OnConnect;
                Cli.OnSubscribeRegEvent = OnSubscribeReg;
                Cli.OnMessageEvent = OnMessage;
                SubscribeList = new SortedDictionary<string, MomItem>();
            }
            catch (Exception)
            {
                State = MomState.InitFail;
            }
        }

        private void OnConnect(MomApi.MomClient sender, MomApi.TMsCliResultCode rCode, string reason)
        {
            switch (rCode)
            {
                case MomApi.TMsCliResultCode.ConnFail:
                case MomApi.TMsCliResultCode.AuthFail:
                    // An authentication failure is handled like a connection failure, and
                    // ConnectFail is a state that Connect will start again from.
                    State = MomState.ConnectFail;
                    if (ConnectFail != null)
                        ConnectFail(reason);
                    break;
                case MomApi.TMsCliResultCode.Connected:
                    State = MomState.Connnected;
                    // Resends every recorded subscription in key order; this is how items added
                    // while not connected are actually sent.
                    foreach (var s in SubscribeList.Values)
                    {
                        MomApi.TMsCliDestSub oDestSub;
                        Cli.Subscribe(
                            s.DestName, s.SubDestName,
                            MomApi.TMsCliDestinationType.Dontcare, "0", out oDestSub);
                    }
                    break;
                case MomApi.TMsCliResultCode.Disconnected:
                    State = MomState.Diconnnected;
                    break;
            }
        }

        private void OnSubscribeReg(
            MomApi.MomClient sender,
            MomApi.TMsCliResultCode rCode,
            MomApi.TMsCliDestSub destSub)
        {
            switch (rCode)
            {
                case MomApi.TMsCliResultCode.Subscribe:
                case MomApi.TMsCliResultCode.SubDeny:
                    // A result of either kind, accepted or denied, moves Connnected to Ready. The
                    // handler gets the names with no body, and true only when the subscription was
                    // accepted.
                    if (State == MomState.Connnected)
                        State = MomState.Ready;
                    if (SubscribeResult != null)
                    {
                        var d = Cli.GetDestName(destSub);
                        var s = Cli.GetSubName(destSub);
                        var item = new MomItem(d, s, null);
                        SubscribeResult(item, rCode == MomApi.TMsCliResultCode.Subscribe);
                    }
                    break;
            }
        }

        private void OnMessage(MomApi.MomClient sender, ref MomApi.TMsCliMessage msg)
        {
            var d = Cli.GetDestName(ref msg);
            var s = Cli.GetSubName(msg);
            if (Message != null)
                Message(new MomItem(d, s, msg.Message));
        }

        public void Connect(string mesParam, string user, string pass)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().FullName);
            // Calls made while connecting, connected, ready or disconnected, or after InitFail,
            // are ignored; the outcome arrives later through OnConnect.
            if (State != MomState.Idle && State != MomState.ConnectFail)
                return;
            State = MomState.Connecting;
            Cli.Connect(mesParam, user, pass);
        }

        public void Disconnect() { ((IDisposable)this).Dispose(); }

        public void Subscribe(MomItem item)
        {
            if (SubscribeList.ContainsKey(item.Key))
                return;    // 表示已訂閱過此 item
            SubscribeList.Add(item.Key, item);
            // 若已可送訂閱則採直接送訂閱;
            // 否則則必須各連接狀態事件觸發時再送
            if (CanSubscribe)
            {
                MomApi.TMsCliDestSub oDestSub;
                Cli.Subscribe(item.DestName, item.SubDestName, MomApi.TMsCliDestinationType.Dontcare, "0", out oDestSub);
            }
        }

        private bool CanSubscribe { get { return State == MomState.Connnected || State == MomState.Ready; } }

        /// <summary>
        /// Starts at Idle, the enum's zero value.
        /// </summary>
        public MomState State { get; private set; }

        ~MomMessageReader()
        {
            Dispose(false);
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once. Handlers are cleared before Disconnect and Dispose,
            // so the client keeps no reference to this reader's methods.
            if (disposed)
                return;
            if (Cli != null)
            {
                Cli.OnConnectNotifyEvent = null;
                Cli.OnSubscribeRegEvent = null;
                Cli.OnMessageEvent = null;
                Cli.Disconnect();
                Cli.Dispose();
                Cli = null;
            }
            disposed = true;
        }

        private MomApi.MomClient Cli;
        private SortedDictionary<string, MomItem> SubscribeList;
        private bool disposed;

        public enum MomState
        {
            Idle = 0,
            Connecting = 1,
            Connnected = 2,
            Ready = 3,
            Diconnnected = 4,
            ConnectFail = 5,
            InitFail = 6,
        }
    }
}
