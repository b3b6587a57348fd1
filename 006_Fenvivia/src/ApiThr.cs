/*
 * Runs a broker API on its own STA thread, which the constructor starts. ThrExec creates the API
 * through the abstract ApiThr_CreateAPI, then picks from the resulting state whether to report it,
 * run a message loop, or both, and always tries ApiThr_DestroyAPI at the end. State changes go
 * back to the owner through Invoke on this control's thread. Dispose clears the owner first and
 * then ends the loop. ApiThrControl loops with Application.Run and marshals work via BeginInvoke.
 * ApiThrInvokeQueue instead polls DoEvents and drains a locked delegate queue.
 */
using System.Windows.Forms;
using System.Threading;

namespace Fenvivia
{
	public abstract class ApiThr: AutoControl
	{
		protected IApiThrOwner Owner_ ;
		protected BrokerConnectionParam Param_ ;
		private  Thread   Thr_ ;

		public              ApiThr   (IApiThrOwner owner)
		{
			Owner_ = owner ;
			// Param_ is read before the thread starts, so ThrExec and the derived API code can use
			// it. Derived field initializers (ThrContext_, InvokeObjs_) also run before this base
			// constructor, so they exist when the thread begins.
			Param_ = owner.BrokerConnection.ConnectionParam ;
			Thr_   = new Thread(new ThreadStart(ThrExec)) ;
			// The apartment state must be set before Start; it cannot be changed once the thread
			// is running.
			Thr_.SetApartmentState(ApartmentState.STA) ;
			Thr_.Start() ;
		}
		protected override void   Dispose     (bool disposing)
		{
			// Clearing Owner_ first turns later SetAccReady and SetConnectionState calls from the
			// worker into no-ops. The null check also keeps a second Dispose from breaking the
			// loop again.
			if(Owner_ != null)
			{
				Owner_ = null ;
				BreakThrMessageLoop() ;
			}
			base.Dispose(disposing) ;
		}
		protected void            WaitThreadTerminate()
		{
			// Polls every 10 ms and gives up after 100 tries, so it waits about one second at most
			// and may return while the thread is still alive.
			int cnt = 0 ;
			while(Thr_.IsAlive)
			{
				Thread.Sleep(10) ;
				if(++cnt > 100) return ;
			}
		}
		//--------------------------------------------------------------------------------------------------------------
		protected virtual void    ThrExec     ()
		{
			// A WinForms timer ticks only while this thread processes window messages, so
			// Timer_Tick fires during ApiThr_CreateAPI only if that call pumps messages. The
			// interval is 1000 / 2 = 500 ms.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() ;
			timer.Tick     += new System.EventHandler(Timer_Tick) ;
			timer.Interval  = 1000 / 2 ;
			timer.Enabled   = true ;
			string            result ;
			BrokerConnectionState st = ApiThr_CreateAPI(out result) ;
			timer.Enabled   = false ;
			try
			{
				// AccReady goes straight into the loop without reporting state here. Error and
				// Fail report and end the thread with no loop. Any other state is reported and
				// then looped.
				switch(st)
				{
				case BrokerConnectionState.AccReady  : ThrMessageLoop() ; break ;
				case BrokerConnectionState.Error     : SetConnectionState(st,result) ; break ;
				case BrokerConnectionState.Fail      : SetConnectionState(st,result) ; break ;
				default                              : SetConnectionState(st,result) ; ThrMessageLoop() ; break ;
				}
			}
			catch(System.Exception ex)
			{
				// Reporting can itself throw, for example if the handle is gone, so that failure
				// is swallowed to let DestroyAPI still run. An exception from a queued
				// DynamicInvoke also lands in this catch, and GetBaseException unwraps it to the
				// inner message.
				try
				{
					SetConnectionState(BrokerConnectionState.Error, ex.GetBaseException().Message) ;
				}
				catch
				{
				}
			}
			try
			{
				ApiThr_DestroyAPI() ;
			}
			catch
			{
			}
		}
		protected virtual void    Timer_Tick  (object sender, System.EventArgs e)
		{
			System.IntPtr h = Win32API.GetActiveWindow() ;
			if( h != System.IntPtr.Zero) Win32API.ShowWindowTopMost(h , true) ;
		}

		protected abstract BrokerConnectionState ApiThr_CreateAPI    (out string result) ;
		protected abstract void   ApiThr_DestroyAPI  () ;
		protected abstract void   BreakThrMessageLoop() ;
		protected abstract void   ThrMessageLoop     () ;
		public    abstract void   InvokeToThr        (System.Delegate  method) ;
		public    abstract void   InvokeToThr        (System.Delegate  method, params object[] args) ;

		protected void            SetAccReady        (AccRecs accRecs)
		{
			// Invoke needs a created handle. It runs the callback on the thread that owns this
			// control and blocks the worker until the callback is done.
			if(Owner_!= null && IsHandleCreated)
			{
				if(InvokeRequired)
				{
					Invoke(new MethodInvoker(
						delegate
						{
							// Owner_ is checked again inside the delegate because Dispose may have
							// cleared it while the call was waiting to be marshalled.
							if(Owner_ != null) Owner_.SetAccReady(this, accRecs) ;
						}
						)) ;
				}
				else
					Owner_.SetAccReady(this, accRecs) ;
			}
		}
		protected void            SetConnectionState (BrokerConnectionState st, string result)
		{
			if(Owner_!= null && IsHandleCreated)
			{
				if(InvokeRequired)
				{
					Invoke(new MethodInvoker(
						delegate
						{
							if(Owner_ != null) Owner_.SetConnectionState(this, st, result) ;
						}
						)) ;
				}
				else
					Owner_.SetConnectionState(this, st, result) ;
			}
		}
	}
	//========================================================================================================================
	public abstract class ApiThrControl: ApiThr
	{
		private AutoControl    ThrControl_ ;
		private ApplicationContext  ThrContext_ = new ApplicationContext() ;

		//--------------------------------------------------------------------------------------------------------------
		public              ApiThrControl   (IApiThrOwner owner) : base(owner)
		{
		}
		protected override void   ThrExec     ()
		{
			// The helper control is created on the worker thread, so BeginInvoke through it runs
			// delegates inside that thread's Application.Run loop. It is disposed once the loop
			// and DestroyAPI are done.
			ThrControl_ = new AutoControl() ;
			base.ThrExec() ;
			ThrControl_.Dispose() ;
			ThrControl_ = null ;
		}
		protected override void   BreakThrMessageLoop             ()
		{
			// ExitThread makes Application.Run in ThrMessageLoop return, which lets ThrExec go on
			// to ApiThr_DestroyAPI.
			ThrContext_.ExitThread() ;
			WaitThreadTerminate() ;
		}
		protected override void   ThrMessageLoop     ()
		{
			Application.Run(ThrContext_) ;
		}

		public    override void   InvokeToThr        (System.Delegate  method)
		{
			// BeginInvoke is asynchronous. Calls made before the control exists or after it is
			// torn down are silently dropped.
			if(ThrControl_ != null) ThrControl_.BeginInvoke(method) ;
		}
		public    override void   InvokeToThr        (System.Delegate  method, params object[] args)
		{
			if(ThrControl_ != null) ThrControl_.BeginInvoke(method, args) ;
		}
	}
	//========================================================================================================================
	public abstract class ApiThrInvokeQueue: ApiThr
	{
		public     bool HasPendingInvokes { get { return InvokeObjs_.Count > 0 ; } }

		protected System.Collections.Generic.Queue<IInvoke>  InvokeObjs_       = new System.Collections.Generic.Queue<IInvoke>() ;
		private   bool                  IsThrTerminate_ ;

		//--------------------------------------------------------------------------------------------------------------
		public ApiThrInvokeQueue (IApiThrOwner owner) : base(owner)
		{
		}
		protected override void BreakThrMessageLoop()
		{
			IsThrTerminate_ = true ;
			WaitThreadTerminate() ;
		}
		//--------------------------------------------------------------------------------------------------------------
		protected override void  ThrMessageLoop      ()
		{
			// Each pass pumps pending window messages, yields for 1 ms, then drains every queued
			// invoke before checking the terminate flag again.
			while(!IsThrTerminate_)
			{
				System.Windows.Forms.Application.DoEvents() ;
				Thread.Sleep(1) ;
				while(true)
				{
					IInvoke invoke ;
					lock(InvokeObjs_)
					{
						if(InvokeObjs_.Count <= 0) break ;
						invoke = InvokeObjs_.Dequeue() ;
					}
					// The delegate runs outside the lock, so it may queue further work without
					// blocking. An exception here leaves the loop and reaches ThrExec's catch.
					invoke.Invoke() ;
				}
			}
		}
		//--------------------------------------------------------------------------------------------------------------
		public override void InvokeToThr        (System.Delegate  method)
		{
			lock(InvokeObjs_)
			{
				InvokeObjs_.Enqueue(new InvokeDelegate(method,null)) ;
			}
		}
		public override void InvokeToThr        (System.Delegate  method, params object[] args)
		{
			lock(InvokeObjs_)
			{
				InvokeObjs_.Enqueue(new InvokeDelegate(method,args)) ;
			}
		}

		//==========================================================================================================
		protected class InvokeDelegate: IInvoke
		{
			private System.Delegate Method_ ;
			private object[]        Args_ ;

			public          InvokeDelegate   (System.Delegate method, object[] args)
			{
				Method_ = method ;
				Args_   = args ;
			}
			public void     Invoke           ()
			{
				// When Args_ is null, DynamicInvoke is called with no arguments, which suits the
				// parameterless InvokeToThr overload.
				Method_.DynamicInvoke(Args_) ;
			}
		}
		protected interface IInvoke
		{
			void Invoke() ;
		}
    }
}
