/*
 * Wraps a native SOR client pointer in a disposable managed object that turns its callbacks into
 * .NET events. The constructor fills a TSorClientEvents with lambdas, and each lambda forwards one
 * native callback to an internal Raise method. That method converts raw pointers and C strings
 * into managed values and calls the matching protected raise_ method, which invokes the handlers
 * subscribed through the public event. Disconnect, State, IsSessionConnected and SendSorRequest
 * pass the handle held in Aux_, cast to CSorClient*, to Module1 functions. The first 8 bytes
 * behind Aux_ are shared state: ReleaseSorCli clears them, and the non-disposing cleanup path
 * deletes the native client only while they are nonzero.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SorApi
{
    /// <summary>
    /// Public surface is eight events, a few native pass-through calls and Dispose; all native work
    /// goes through the single Aux_ handle.
    /// </summary>
    public class SorClient : IDisposable
    {
        /// <summary>
        /// Handle returned by CSorClientAux_New. Every native call casts it to CSorClient*,
        /// m_dispose reads its first 8 bytes as a UInt64, and ReleaseSorCli writes zero there.
        /// </summary>
        private unsafe CSorClientAux *Aux_;

        /// <summary>
        /// Backing delegate for the public event of the same name; it stays null while nobody is
        /// subscribed, and then raising does nothing.
        /// </summary>
        private OnSorUnknownMsgCodeEvent OnSorUnknownMsgCodeEvent0;
        internal unsafe void RaiseOnSorUnknownMsgCodeEvent(int msgCode, sbyte* pkptr, int pksz) {
            IntPtr pptr = new IntPtr(pkptr);
            // The code and size arrive as int and are reinterpreted as uint, so -1 reaches
            // handlers as 4294967295. The packet pointer is only wrapped in an IntPtr; its bytes
            // are not copied.
            raise_OnSorUnknownMsgCodeEvent(this, (uint)msgCode, pptr, (uint)pksz);
        }

        private OnSorConnectEvent OnSorConnectEvent0;
        internal unsafe void RaiseOnSorConnectEvent(sbyte* errmsg) {
            // new string(sbyte*) reads up to the first zero byte and decodes those bytes with the
            // platform's default code page.
            raise_OnSorConnectEvent(this, new string(errmsg));
        }

        private OnSorApReadyEvent OnSorApReadyEvent0;
        internal void RaiseOnSorApReadyEvent() {
            raise_OnSorApReadyEvent(this);
        }

        private OnSorTaskResultEvent OnSorTaskResultEvent0;
        internal unsafe void RaiseOnSorTaskResultEvent(CSorTaskResult* taskResult) {
            raise_OnSorTaskResultEvent(this, new SorTaskResult(taskResult));
        }

        private OnSorChgPassResultEvent OnSorChgPassResultEvent0;
        internal unsafe void RaiseOnSorChgPassResultEvent(sbyte* user, sbyte* result) {
            // Both C strings are converted before any handler runs, user first and then result.
            raise_OnSorChgPassResultEvent(this, new string(user), new string(result));
        }

        private OnSorRequestAckEvent OnSorRequestAckEvent0;
        internal unsafe void RaiseOnSorRequestAckEvent(int msgCode, sbyte* result) {
            // Same int-to-uint reinterpretation as for unknown message codes, so negative codes
            // become large unsigned values.
            raise_OnSorRequestAckEvent(this, (uint)msgCode, new string(result));
        }

        private OnSorReportEvent OnSorReportEvent0;
        internal unsafe void RaiseOnSorReportEvent(sbyte* result) {
            raise_OnSorReportEvent(this, new string(result));
        }

        private OnSorClientDeleteEvent OnSorClientDeleteEvent0;
        internal  void RaiseOnSorClientDeleteEvent() {
            raise_OnSorClientDeleteEvent(this);
        }

        private  unsafe void m_dispose()
        {
            // A zero here, as after ReleaseSorCli, leaves the native client alive; any nonzero
            // value sends Aux_ itself, cast to CSorClient*, to the delete call.
            if (*((UInt64*)Aux_) != 0)
            {
                Module1.CSorClient_Delete((CSorClient*)Aux_);
            }
        }

        private unsafe void m_realDispose()
        {
            // Reads the field once into a local and skips the call when the handle is null; the
            // call's return value is discarded.
            CSorClientAux* Aux = Aux_;
            if (Aux != null)
            {
                _ = Module1.aqf(Aux, 1);
            }
        }
        
        #region ISorClient Members



        /// <summary>
        /// Release the native cpp SorClient object, so that it
        /// is not deleted when this wrapper is disposed.
        /// </summary>
        public unsafe void ReleaseSorCli()
        {
            *((UInt64*)Aux_) = 0;
        }


        #endregion

        #region SorClient event


        

        public event OnSorUnknownMsgCodeEvent OnSorUnknownMsgCodeEvent
        {
            // Synchronized locks on this instance, so add and remove calls for all eight events
            // are serialized against one another. Combine with a null field just yields the new
            // handler, and removing the last handler sets the field back to null.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorUnknownMsgCodeEvent0 = (OnSorUnknownMsgCodeEvent)System.Delegate.Combine(this.OnSorUnknownMsgCodeEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorUnknownMsgCodeEvent0 = (OnSorUnknownMsgCodeEvent)System.Delegate.Remove(this.OnSorUnknownMsgCodeEvent0, value); }
        }

        /// <summary>
        /// SpecialName marks this method in metadata as the event's raise accessor.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorUnknownMsgCodeEvent(SorClient value0, uint value1, IntPtr value2, uint value3)
        {
            OnSorUnknownMsgCodeEvent tempEvent = null;
            // Copying the field to a local before the null check means a handler removed on
            // another thread in the meantime may still run once, but the call never sees a null
            // delegate.
            tempEvent = this.OnSorUnknownMsgCodeEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1), value2, (value3));
            }
        }
        public event OnSorConnectEvent OnSorConnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorConnectEvent0 = (OnSorConnectEvent)System.Delegate.Combine(this.OnSorConnectEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorConnectEvent0 = (OnSorConnectEvent)System.Delegate.Remove(this.OnSorConnectEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorConnectEvent(SorClient value0, string value1)
        {
            OnSorConnectEvent tempEvent = null;
            tempEvent = this.OnSorConnectEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1));
            }
        }
        public event OnSorApReadyEvent OnSorApReadyEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorApReadyEvent0 = (OnSorApReadyEvent)System.Delegate.Combine(this.OnSorApReadyEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorApReadyEvent0 = (OnSorApReadyEvent)System.Delegate.Remove(this.OnSorApReadyEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorApReadyEvent(SorClient value0)
        {
            OnSorApReadyEvent tempEvent = null;
            tempEvent = this.OnSorApReadyEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0);
            }
        }
        public event OnSorTaskResultEvent OnSorTaskResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorTaskResultEvent0 = (OnSorTaskResultEvent)System.Delegate.Combine(this.OnSorTaskResultEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorTaskResultEvent0 = (OnSorTaskResultEvent)System.Delegate.Remove(this.OnSorTaskResultEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorTaskResultEvent(SorClient value0, SorTaskResult value1)
        {
            OnSorTaskResultEvent tempEvent = null;
            tempEvent = this.OnSorTaskResultEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1));
            }
        }
        public event OnSorChgPassResultEvent OnSorChgPassResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorChgPassResultEvent0 = (OnSorChgPassResultEvent)System.Delegate.Combine(this.OnSorChgPassResultEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorChgPassResultEvent0 = (OnSorChgPassResultEvent)System.Delegate.Remove(this.OnSorChgPassResultEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorChgPassResultEvent(SorClient value0, string value1, string value2)
        {
            OnSorChgPassResultEvent tempEvent = null;
            tempEvent = this.OnSorChgPassResultEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1), (value2));
            }
        }
        public event OnSorRequestAckEvent OnSorRequestAckEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorRequestAckEvent0 = (OnSorRequestAckEvent)System.Delegate.Combine(this.OnSorRequestAckEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorRequestAckEvent0 = (OnSorRequestAckEvent)System.Delegate.Remove(this.OnSorRequestAckEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorRequestAckEvent(SorClient value0, uint value1, string value2)
        {
            OnSorRequestAckEvent tempEvent = null;
            tempEvent = this.OnSorRequestAckEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1), (value2));
            }
        }
        public event OnSorReportEvent OnSorReportEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorReportEvent0 = (OnSorReportEvent)System.Delegate.Combine(this.OnSorReportEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorReportEvent0 = (OnSorReportEvent)System.Delegate.Remove(this.OnSorReportEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorReportEvent(SorClient value0, string value1)
        {
            OnSorReportEvent tempEvent = null;
            tempEvent = this.OnSorReportEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0, (value1));
            }
        }
        public event OnSorClientDeleteEvent OnSorClientDeleteEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { OnSorClientDeleteEvent0 = (OnSorClientDeleteEvent)System.Delegate.Combine(this.OnSorClientDeleteEvent0, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { OnSorClientDeleteEvent0 = (OnSorClientDeleteEvent)System.Delegate.Remove(this.OnSorClientDeleteEvent0, value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_OnSorClientDeleteEvent(SorClient value0)
        {
            OnSorClientDeleteEvent tempEvent = null;
            tempEvent = this.OnSorClientDeleteEvent0;
            if ((tempEvent != null))
            {
                tempEvent(value0);
            }
        }


        /// <summary>
        /// Calling this function will cause SorClient to invoke
        /// OnSorClientDeleteEvent callback (and so the client is 
        /// supposed to delete the object), while dropping
        /// connection with the server.
        /// </summary>
        /// 
        public unsafe void Disconnect()
        {
            Module1.CSorClient_Disconnect((CSorClient*)Aux_);
        }

        /// <summary>
        /// State of SorClient connection.
        /// </summary>
        public unsafe SorClientState State
        {
            get
            {
                // The native integer is cast straight to the enum, so a value with no matching
                // SorClientState member still comes through as that number.
                return (SorClientState)Module1.CSorClient_State((CSorClient*)Aux_);
            }
        }

        /// <summary>
        /// Whether the native client reports its session as still connected.
        /// </summary>
        public unsafe bool IsSessionConnected
        {
            get
            {
                return Module1.CSorClient_IsSessionConnected((CSorClient*)Aux_);
            }
        }


        #endregion

        /// <summary>
        /// Wraps the native client: the wrapper gets its own handle over the client, whose
        /// callbacks raise this wrapper's events beside the client's own callbacks. Call
        /// ReleaseSorCli before disposing a wrapper over a client owned elsewhere.
        /// </summary>
        public unsafe SorClient(CSorClient* cli)
        {
            Events_ = new TSorClientEvents();
            // Every lambda discards its first two arguments (s and u) and forwards only the
            // payload, so handlers always see this wrapper as the sender.
            Events_.OnSorConnect = (s, u, errmsg) => RaiseOnSorConnectEvent(errmsg);
            Events_.OnSorApReady = (s, u) => RaiseOnSorApReadyEvent();
            Events_.OnSorTaskResult = (s, u, r) => RaiseOnSorTaskResultEvent(r);
            Events_.OnSorChgPassResult = (s, u, user, result) => RaiseOnSorChgPassResultEvent(user, result);
            Events_.OnSorRequestAck = (s, u, code, result) => RaiseOnSorRequestAckEvent(code, result);
            Events_.OnSorReport = (s, u, result) => RaiseOnSorReportEvent(result);
            Events_.OnSorUnknownMsgCode = (s, u, code, pk, sz) => RaiseOnSorUnknownMsgCodeEvent(code, pk, sz);
            Events_.OnSorClientDelete = (s, u) => RaiseOnSorClientDeleteEvent();
            // Events_ has to be filled before this call, because it is handed to CSorClientAux_New
            // here along with a null third argument.
            Aux_ = Module1.CSorClientAux_New(cli, Events_, null);
        }
        /// <summary>
        /// Holding the handler object in a field keeps it, and the lambdas it stores, reachable for
        /// as long as this wrapper is.
        /// </summary>
        private TSorClientEvents Events_;

        /// <summary>
        /// Sends a request text under msgCode (128 = task request); returns the request number,
        /// 0 when it was not sent. The text is encoded with the system ANSI code page.
        /// </summary>
        public unsafe uint SendSorRequest(uint msgCode, string reqstr)
        {
            // A null request is sent as an empty string. The appended "\0" gives the native side a
            // zero-terminated string, so "ab" becomes three bytes in a single-byte code page, the
            // last of them 0.
            byte[] bytes = System.Text.Encoding.Default.GetBytes((reqstr ?? string.Empty) + "\0");
            // fixed pins the array so the garbage collector cannot move it while the native call
            // reads through p; the pointer is valid only inside this block.
            fixed (byte* p = bytes)
            {
                // Returning from inside the fixed block is fine: the pin is released only after
                // the native call has finished and its result has been taken.
                return Module1.CSorClient_SendSorRequest((CSorClient*)Aux_, msgCode, (sbyte*)p);
            }
        }

        #region IDisposable Members


        /// <summary>
        /// The flag picks the cleanup path. True calls m_realDispose on the handle; false calls
        /// m_dispose, which deletes the native client only if the first 8 bytes behind Aux_ are
        /// nonzero.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_realDispose();
            }
            else
            {
                m_dispose();
            }

        }


        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object once Dispose has run explicitly.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
