/*
 * Wraps the native libMsCli messaging client through P/Invoke. The constructor points a callback
 * table at this instance's methods and initializes the library. Connect creates a connection with
 * that table and stores the handle in Impl_, which every subscribe, publish and name call passes
 * back. Native callbacks are forwarded to the public delegate fields, so connect results,
 * registrations, messages and acks reach the application. Disconnect destroys the current
 * connection, and Dispose shuts the library down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MomApi
{
    public class MomClient : IDisposable
    {
        /// <summary>
        /// Handle of the current connection: Connect replaces it and Disconnect clears its pointer.
        /// </summary>
        internal TMsCliHandle Impl_;
        /// <summary>
        /// These are plain delegate fields, not events. Each callback checks its field for null and
        /// calls it with this client as the sender.
        /// </summary>
        public OnConnectNotifyEvent OnConnectNotifyEvent = null;
        public OnPublisherRegEvent OnPublisherRegEvent = null;
        public OnSubscribeRegEvent OnSubscribeRegEvent = null;
        public OnMessageEvent OnMessageEvent = null;
        public OnMessageAckEvent OnMessageAckEvent = null;

        #region DllImport
        /// <summary>
        /// Every import uses the Cdecl convention. Those marked CharSet.Ansi marshal strings as
        /// ANSI text in the system code page.
        /// </summary>
        [DllImport("libMsCli.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MsCliInit(bool isUseMainThread);

        [DllImport("libMsCli.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MsCliExit();

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern TMsCliHandle MsCliCreateConnection(string mesParam, string user, string pass,
            ref CMomClientCallbacks callbacks, IntPtr pdata);

        [DllImport("libMsCli.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MsCliDestroyConnection(TMsCliHandle cli);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern TMsCliResultCode MsCliSubscribe(TMsCliHandle hdl, string destName, string subName,
            TMsCliDestinationType destType, string durableName, out TMsCliDestSub outDestSub);

        [DllImport("libMsCli.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MsCliUnsubscribe(TMsCliHandle hdl, ref TMsCliDestSub destSub);

        /// <summary>
        /// These getters return native char pointers. The wrappers below copy them into managed
        /// strings and do not free them.
        /// </summary>
        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetSubscribeDestName(TMsCliHandle hdl, ref TMsCliDestSub destSub);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetSubscribeSubName(TMsCliHandle hdl, ref TMsCliDestSub destSub);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetMessageDestName(ref TMsCliMessage msg);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetMessageSubName(ref TMsCliMessage msg);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern TMsCliResultCode MsCliRegPublisher(TMsCliHandle hdl, string destName, TMsCliDestinationType destType, out TMsCliDestPub outDestPub);

        [DllImport("libMsCli.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MsCliUnregPublisher(TMsCliHandle hdl, ref TMsCliDestPub destPub);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetPublisherDestName(TMsCliHandle hdl, ref TMsCliDestPub destPub);

        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern TMsCliResultCode MsCliPublish(TMsCliHandle hdl, ref TMsCliDestPub destPub, string subName,
            string message, TMsCliDeliveryMode dmode, TMsCliAckLevel ackLevel, uint ttlSecs);

        /// <summary>
        /// Length-based variant used by the byte-array Publish: it takes a raw pointer plus a byte
        /// count instead of a string.
        /// </summary>
        [DllImport("libMsCli.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern TMsCliResultCode MsCliPublishLen(TMsCliHandle hdl, ref TMsCliDestPub destPub, string subName,
            IntPtr message, int messageLen, TMsCliDeliveryMode dmode, TMsCliAckLevel ackLevel, uint ttlSecs);
        #endregion


        #region Callbacks.
        /// <summary>
        /// The native pdata and sender are not passed on; handlers receive this MomClient instead.
        /// </summary>
        void OnConnectNotifyCallback(IntPtr pdata, TMsCliHandle sender, TMsCliResultCode rCode, string reason)
        {
            if (OnConnectNotifyEvent!=null)
                OnConnectNotifyEvent(this,rCode,reason);
        }

        void OnPublisherRegCallback(IntPtr pdata, TMsCliHandle sender, TMsCliResultCode rCode, ref TMsCliDestPub destPub)
        {
            if (OnPublisherRegEvent!=null)
                OnPublisherRegEvent(this,rCode,destPub);
        }

        void OnSubscribeRegCallback(IntPtr pdata, TMsCliHandle sender, TMsCliResultCode rCode, ref TMsCliDestSub destSub)
        {
            if (OnSubscribeRegEvent != null)
                OnSubscribeRegEvent(this, rCode, destSub);
        }
        
        /// <summary>
        /// The message is passed to the handler by reference. The handler can read names from it
        /// through GetDestName(ref msg) or GetSubName.
        /// </summary>
        void OnMessageCallback(IntPtr pdata, TMsCliHandle sender, ref TMsCliMessage msg)
        {
            if (OnMessageEvent != null)
                OnMessageEvent(this, ref msg);
        }

        void OnMessageAckCallback(IntPtr pdata, TMsCliHandle sender, TMsCliResultCode rCode, ref TMsCliDestPub destPub, string messageID)
        {
            if (OnMessageAckEvent != null)
                OnMessageAckEvent(this, rCode, destPub, messageID);
        }
        #endregion

        /// <summary>
        /// The delegates assigned below must stay reachable while native code may call them.
        /// Keeping them in this field ties their lifetime to this object.
        /// </summary>
        CMomClientCallbacks Callbacks_ = new CMomClientCallbacks();
        /// <summary>
        ///  建構子。
        /// </summary>
        /// <param name="isEventOnMessageLoop">
        /// true：表示在OnMessageEvent執行緒中注入訊息，這樣程式比較不需要多執行緒同步處理問題。
        /// false：表示Callback會在MCTP的執行緒執行，太多程式繁雜的訊息，可能會導致MCTP的TOM機制連線逾時。
        /// 因此建議使用客戶的應用程式並不會有大量10ms以上的訊息，可以使用true。
        /// </param>
        public MomClient(bool isEventOnMessageLoop)
        {
            Callbacks_.OnConnectNotify = OnConnectNotifyCallback;
            Callbacks_.OnPublisherReg = OnPublisherRegCallback;
            Callbacks_.OnSubscribeReg = OnSubscribeRegCallback;
            Callbacks_.OnMessage = OnMessageCallback;
            Callbacks_.OnMessageAck = OnMessageAckCallback;
            // Initializes the library for each instance; Dispose pairs this with MsCliExit.
            MsCliInit(isEventOnMessageLoop);
        }
        /// <summary>
        /// 執行緒資源釋放。
        /// </summary>
        public void Dispose()
        {
            // Pairs with MsCliInit in the constructor.
            MsCliExit();
        }

        /// <summary>
        /// 連線。
        /// 成功會連線成功時，會觸發 OnConnectNotify 事件。
        /// </summary>
        /// <param name="mesParam">
        ///  必傳參數：
        ///  連線服務Server。例如 "mchk://127.0.0.1:41001"。
        /// </param>
        /// <param name="user">
        /// 連線帳號。
        /// </param>
        /// <param name="pass">
        /// 連線密碼。
        /// </param>
        public bool Connect(string mesParam, string user, string pass)
        {
            // Any earlier connection is destroyed first, so one MomClient holds at most one
            // connection.
            Disconnect();
            // Callbacks_ is passed by reference so the native side receives the delegate table.
            // pdata is always IntPtr.Zero here, and the callbacks above ignore it.
            Impl_ = MsCliCreateConnection(mesParam, user, pass, ref Callbacks_, IntPtr.Zero); 
            // TMsCliHandle.IsInvalid always returns false, so this always returns true; the
            // connection outcome arrives later through OnConnectNotifyEvent.
            return !Impl_.IsInvalid;
        }

        /// <summary>
        /// 斷線。
        /// </summary>
        public void Disconnect()
        {
            TMsCliHandle handle = Impl_;
            Impl_.Impl_ = IntPtr.Zero;
            MsCliDestroyConnection(handle);
        }


        #region 訂閱訊息。
        /// <summary>
        /// 訂閱訊息。
        /// </summary>
        /// <param name="destName">
        /// 1.訂閱Topic：destType =DestinationType.Topic
        ///   輸入為Topic Name：必需以 "fdp.topic." 開頭 (ex：fdp.topic.eqt01_idx_tmp)。
        /// 2. 訂閱Queue：destType =DestinationType.Queue
        ///   輸入為Queue Name：必需以 "fdp.queue." 開頭 (ex：fdp.queue.eqt01_idx_tmp)。
        /// 3. 訂閱Virtual Topic：destType =DestinationType.VirtualTopic
        ///   輸入為Queue Name：必需以 "fdp.VirtualTopic." 開頭 (ex：fdp.VirtualTopic.eqt01_idx_tmp)。
        /// </param>
        /// <param name="subName">PCB子訂閱。如果為null表示不啟用PCB子訂閱，如果不為null表示啟用PCB子訂閱。</param>
        /// <param name="destType"> 
        /// 訂閱類型：DestinationType.Queue、DestinationType.Topic 或 DestinationType.VirtualTopic。
        /// </param>
        /// <param name="durableName">
        /// 持久訂閱名稱。
        /// </param>
        /// <param name="outDestSub">輸出TMsCliDestSub。</param>
        public TMsCliResultCode Subscribe(string destName, string subName, TMsCliDestinationType destType, string durableName, out TMsCliDestSub outDestSub)
        {
            // Returns the library's result code as it is. outDestSub identifies the subscription
            // for Unsubscribe and the name getters.
            return MsCliSubscribe(Impl_, destName, subName, destType, durableName, out outDestSub);
        }

        /// <summary>
        /// 取消訂閱訊息：
        /// </summary>
        /// <param name="destSub">Subscribe傳回的資訊。</param>
        public void Unsubscribe(TMsCliDestSub destSub)
        {
            // destSub arrives as a by-value copy and that copy is passed by reference, so any
            // change the native side makes to it is not seen by the caller.
            MsCliUnsubscribe(Impl_, ref destSub);
        }

        /// <summary>
        /// 取得訂閱名稱。(FDP.EQT05.TW.PB)
        /// </summary>
        public string GetDestName(TMsCliDestSub destSub)
        {
            // PtrToStringAnsi copies the native text and returns null for a null pointer.
            return Marshal.PtrToStringAnsi(GetSubscribeDestName(Impl_, ref destSub));
        }

        /// <summary>
        /// 取得子訂閱名稱。如有設定為子訂閱時會有值。
        /// </summary>
        public string GetSubName(TMsCliDestSub destSub)
        {
            return Marshal.PtrToStringAnsi(GetSubscribeSubName(Impl_, ref destSub));
        }

        /// <summary>
        /// 取得訂閱名稱。(FDP.EQT05.TW.PB)
        /// </summary>
        public string GetDestName(ref TMsCliMessage msg)
        {
            return Marshal.PtrToStringAnsi(GetMessageDestName(ref msg));
        }

        /// <summary>
        /// 取得子訂閱名稱。如有設定為子訂閱時會有值。
        /// </summary>
        public string GetSubName(TMsCliMessage msg)
        {
            return Marshal.PtrToStringAnsi(GetMessageSubName(ref msg));
        }
        #endregion

        #region RegPublisher。
        /// <summary>
        /// 註冊發送。
        /// 固網行情主機專用。
        /// </summary>
        public TMsCliResultCode RegPublisher(string destName, TMsCliDestinationType destType, out TMsCliDestPub outDestPub)
        {
            // outDestPub is the value later passed to Publish, GetDestName and UnregPublisher.
            return MsCliRegPublisher(Impl_, destName, destType, out outDestPub);
        }

        /// <summary>
        /// 註銷發送。
        /// 固網行情主機專用。
        /// </summary>
        public void UnregPublisher(ref TMsCliDestPub destPub)
        {
            MsCliUnregPublisher(Impl_, ref destPub);
        }

        /// <summary>
        /// 取得發送名稱。(FDP.EQT05.TW.PB)。
        /// 固網行情主機專用。
        /// </summary>
        public string GetDestName(TMsCliDestPub destPub)
        {
            return Marshal.PtrToStringAnsi(GetPublisherDestName(Impl_, ref destPub));
        }

        /// <summary>
        /// 發送訊息。
        /// 固網行情主機專用。
        /// </summary>
        public TMsCliResultCode Publish(ref TMsCliDestPub destPub, string subName, string message,
            TMsCliDeliveryMode dmode, TMsCliAckLevel ackLevel, uint ttlSecs)
        {
            // This overload marshals message as an ANSI string and passes no explicit length.
            return MsCliPublish(Impl_, ref destPub, subName, message, dmode, ackLevel, ttlSecs);
        }

        /// <summary>
        /// 發送訊息。
        /// 固網行情主機專用。
        /// </summary>
        public TMsCliResultCode Publish(ref TMsCliDestPub destPub, string subName, Byte[] message, 
            TMsCliDeliveryMode dmode, TMsCliAckLevel ackLevel, uint ttlSecs)
        {
            // Pins the array so the garbage collector cannot move it while native code reads
            // through the pointer. The finally block unpins it even if the call throws.
            GCHandle pin = GCHandle.Alloc(message, GCHandleType.Pinned);
            try
            {
                // message.Length is sent as the byte count, so the whole array is passed along
                // with the pointer.
                return MsCliPublishLen(Impl_, ref destPub, subName, pin.AddrOfPinnedObject(),
                    message.Length,
                    dmode, ackLevel, ttlSecs);
            }
            finally
            {
                pin.Free();
            }
        }

        #endregion
    }
}
