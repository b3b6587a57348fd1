using System;
using System.Collections.Generic;
using Fenvivia;
using SorApi;

namespace Sors
{
	public partial class SorsConnection
	{
		/// <summary>
		/// The order query's task name and the WorkID prefix of its result (five characters, as
		/// the query agents' prefixes).
		/// </summary>
		private const string QueryOrdersTask = "QORD";
		private const string QueryOrdersWorkID = "qord:";

		/// <summary>
		/// Kept here so the client's callbacks live as long as the client.
		/// </summary>
		private TSorClientEvents ClientEvents_;

		/// <summary>
		/// Order queries sent and not yet ended; orders are being recovered while any is pending.
		/// </summary>
		private int OrdersQueriesPending_;

		/// <summary>
		/// ConnectionParam.OtherParam1 names the inventory query agent as "assembly#QueryAgent"
		/// (e.g. "DigSgn#QueryAgent"); empty means no inventory query.
		/// </summary>
		private void CtorInit()
		{
			this.SendingOrders_ = new BrokerApiSendingOrders<uint, BOrder>();
			string agentName = base.ConnectionParam.OtherParam1;
			if (!string.IsNullOrEmpty(agentName))
			{
				this.QryAgent_ = Tools.CreateAssemblyObject(agentName) as SorApiQryAgent;
			}
			this.ClientEvents_ = new TSorClientEvents();
			// The client calls back on its reader thread; each callback runs on the thread that
			// created the connection (the UI thread), the reader waiting so the pointers stay valid.
			this.Invoker_ = new System.Windows.Forms.Control();
			this.Invoker_.CreateControl();
			unsafe
			{
				this.ClientEvents_.OnSorConnect = (s, u, m) => this.InvokeToOwner(() => this.OnClientConnect(s, u, m));
				this.ClientEvents_.OnSorApReady = (s, u) => this.InvokeToOwner(() => this.OnClientApReady(s, u));
				this.ClientEvents_.OnSorRequestAck = (s, u, c, r) => this.InvokeToOwner(() => this.OnClientRequestAck(s, u, c, r));
				this.ClientEvents_.OnSorReport = (s, u, r) => this.InvokeToOwner(() => this.OnClientReport(s, u, r));
				this.ClientEvents_.OnSorTaskResult = (s, u, r) => this.InvokeToOwner(() => this.OnClientTaskResult(s, u, r));
			}
		}

		private System.Windows.Forms.Control Invoker_;

		private void InvokeToOwner(System.Windows.Forms.MethodInvoker fn)
		{
			if (!this.Invoker_.InvokeRequired)
			{
				fn();
				return;
			}
			try
			{
				this.Invoker_.Invoke(fn);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// Creates the client and starts connecting to HostParam ("ip:port") as UserID/PassWD; the
		/// result comes by the client's callbacks.
		/// </summary>
		private unsafe bool ApiOpen()
		{
			this.CloseClientHandle();
			TSorClient* cli = Module1.TSorClient_New(this.ClientEvents_, null);
			this.SorClient_ = cli;
			bool result;
			fixed (byte* host = CStrBytes(base.ConnectionParam.HostParam))
			fixed (byte* user = CStrBytes(base.ConnectionParam.UserID))
			fixed (byte* pass = CStrBytes(base.ConnectionParam.PassWD))
			{
				result = Module1.CSorClient_Connect((CSorClient*)cli, (sbyte*)host, (sbyte*)user, (sbyte*)pass);
			}
			if (!result)
			{
				this.SetConnectionState(BrokerConnectionState.Fail, "連線參數錯誤(應為 IP:Port): " + base.ConnectionParam.HostParam);
			}
			return result;
		}

		private static byte[] CStrBytes(string str)
		{
			return System.Text.Encoding.Default.GetBytes((str ?? string.Empty) + "\0");
		}

		private unsafe void CloseClientHandle()
		{
			TSorClient* client = this.SorClient_;
			this.SorClient_ = null;
			if (client != null)
			{
				Module1.asl(client, 1u);
			}
		}

		/// <summary>
		/// Sends the agent's inventory queries for the account; each counts as one pending query
		/// until its result is parsed.
		/// </summary>
		protected override unsafe void QueryInventory(AccRec accRec)
		{
			if (this.QryAgent_ == null || this.SorClient_ == null)
				return;
			// Counted before sending, so a result that comes back before the count is added
			// cannot end the query early; replaced by the number of queries sent.
			this.AdjQueryingRequestsCount(1);
			SorClient sorcli = new SorClient((CSorClient*)this.SorClient_);
			// The wrapper only borrows the connection's client.
			sorcli.ReleaseSorCli();
			int count = this.QryAgent_.QueryInventory(accRec, sorcli);
			sorcli.Dispose();
			this.AdjQueryingRequestsCount((count > 0 ? count : 0) - 1);
		}

		/// <summary>
		/// Asks the server to report the account's orders again; the reports update the orders and
		/// the end of the query is its task result.
		/// </summary>
		protected override unsafe void QueryOrders(AccRec accRec)
		{
			if (this.SorClient_ == null)
				return;
			string req = "-----" + QueryOrdersWorkID + accRec.AccKey + "\u0001" + QueryOrdersTask
				+ "\u0001bkno=" + accRec.BrokerNo + "\u0001ivac=" + accRec.AccNo;
			if (!string.IsNullOrEmpty(accRec.SubNo))
				req += "\u0001subac=" + accRec.SubNo;
			// Counted before sending, so the result cannot come back before the count.
			this.IsOrdersRecovering_ = (++this.OrdersQueriesPending_ > 0);
			this.AdjQueryingRequestsCount(1);
			uint reqid;
			fixed (byte* p = CStrBytes(req))
			{
				reqid = Module1.CSorClient_SendSorRequest((CSorClient*)this.SorClient_, Module1.MsgTask, (sbyte*)p);
			}
			if (reqid == 0)
			{
				this.IsOrdersRecovering_ = (--this.OrdersQueriesPending_ > 0);
				this.AdjQueryingRequestsCount(-1);
			}
		}

		//==== callbacks of the client (run on the owner thread through InvokeToOwner) ====
		private unsafe bool IsCurrentClient(CSorClient* sender)
		{
			return (TSorClient*)sender == this.SorClient_;
		}

		private unsafe void OnClientConnect(CSorClient* sender, void* userdata, sbyte* errmsg)
		{
			if (!this.IsCurrentClient(sender))
				return;
			string msg = new string(errmsg);
			if (msg.Length == 0)
			{
				// Logged in; the state moves on with the accounts (OnClientApReady), since
				// ConnectionReady carries the AccReady bits the trading center and tester read.
				this.WriteLogMsg(MessageLevel.ConnectReady, "登入成功: " + base.ConnectionParam.UserID);
			}
			else
			{
				this.WriteLogMsg(MessageLevel.ConnectFail, msg);
				this.SetConnectionState(BrokerConnectionState.Fail, msg);
			}
		}

		/// <summary>
		/// The server has sent the user's accounts: fetch each into an account record and make
		/// them the connection's accounts.
		/// </summary>
		private unsafe void OnClientApReady(CSorClient* sender, void* userdata)
		{
			if (!this.IsCurrentClient(sender))
				return;
			TSorClient* cli = (TSorClient*)sender;
			AccRecs accRecs = new AccRecs();
			uint count = Module1.TSorClient_AccsCount(cli);
			for (uint i = 0; i < count; ++i)
			{
				CSorAcc* acc = Module1.TSorClient_IndexAcc(cli, i);
				AccRec accRec = this.FetchAccRec(acc->Mkt, acc->BrkNo, acc->IvacNo, acc->SubacNo, acc->Name, acc->Cert);
				if (accRec != null)
				{
					accRecs.Add(accRec);
				}
			}
			this.SetAccReady(accRecs);
		}

		/// <summary>
		/// The ack text is "reqid\x01code\x01text": code 0 accepts with the order key as text,
		/// any other code rejects with the reason as text.
		/// </summary>
		private unsafe void OnClientRequestAck(CSorClient* sender, void* userdata, int msgCode, sbyte* result)
		{
			if (!this.IsCurrentClient(sender))
				return;
			string[] fields = new string(result).Split('\u0001');
			uint reqid;
			if (fields.Length < 3 || !uint.TryParse(fields[0], out reqid))
				return;
			lock (this.SendingOrders_) { } // a new order being sent is tracked first (SendNewBrokerOrder)
			this.OnRequestAck(reqid, fields[1] == "0", fields[2]);
		}

		/// <summary>
		/// An order report (key=value pairs joined by \x01): finds the order by account and order
		/// key and updates its fill and leaves quantities.
		/// </summary>
		private unsafe void OnClientReport(CSorClient* sender, void* userdata, sbyte* result)
		{
			if (!this.IsCurrentClient(sender))
				return;
			Dictionary<string, string> rpt = new Dictionary<string, string>();
			foreach (string pair in new string(result).Split('\u0001'))
			{
				int idx = pair.IndexOf('=');
				if (idx > 0)
					rpt[pair.Substring(0, idx)] = pair.Substring(idx + 1);
			}
			string ordKey = RptField(rpt, "OrdKey");
			AccRec accRec = AccRec.TryGetAccRec(RptField(rpt, "BrkNo"), RptField(rpt, "IvacNo"), RptField(rpt, "SubacNo"));
			if (accRec == null || string.IsNullOrEmpty(ordKey))
				return;
			int tday;
			int.TryParse(RptField(rpt, "TDay"), out tday);
			if (this.IsOrdersRecovering_)
			{
				// The server still has this order, so the query's end keeps the account's orders
				// of that day that it reported.
				this.AccTDayOrderKeys_.AddOrderKey(accRec, tday, ordKey);
			}
			BOrder border = accRec.TryGetBrokerOrder(tday, ordKey) as BOrder;
			if (border == null)
				border = this.FindWorkingOrder(accRec, ordKey);
			if (border == null)
			{
				this.WriteLogMsg(MessageLevel.Information, "未知的委託回報: " + accRec.AccKey + " " + ordKey);
				return;
			}
			if (this.IsOrdersRecovering_)
			{
				// Reported again, so the order is not one that vanished since the last query.
				this.TDayUnchangeWorkingOrders_.BrokerOrders.Remove(border);
			}
			border.TDayYYYYMMDD = tday;
			border.OrderNo = ordKey;
			border.AmendOrderKey = ordKey;
			if (RptField(rpt, "Kind") == "Rej")
			{
				border.SetResult(RequestRejectedCode, RptField(rpt, "Msg"), BrokerResultType.NewOrderReport);
			}
			else
			{
				border.SetResult(BrokerResultCode.Success, string.Empty, BrokerResultType.NewOrderReport);
				sbyte* leavesQty = stackalloc sbyte[32];
				sbyte* cumQty = stackalloc sbyte[32];
				sbyte* cumAmt = stackalloc sbyte[64];
				BOrder.cli_strcpy(RptField(rpt, "LeavesQty"), leavesQty, 32);
				BOrder.cli_strcpy(RptField(rpt, "CumQty"), cumQty, 32);
				BOrder.cli_strcpy(RptField(rpt, "CumAmt"), cumAmt, 64);
				ParseOrdReportQty(border, leavesQty, cumQty, cumAmt);
			}
			if (!border.IsWorkingOrder)
			{
				this.WorkingOrders_.RemoveBrokerOrder(border);
			}
		}

		private static string RptField(Dictionary<string, string> rpt, string name)
		{
			string value;
			return rpt.TryGetValue(name, out value) ? value : string.Empty;
		}

		private BOrder FindWorkingOrder(AccRec accRec, string ordKey)
		{
			for (int i = this.WorkingOrders_.BrokerOrders.Count - 1; i >= 0; i--)
			{
				BOrder border = this.WorkingOrders_.BrokerOrders[i] as BOrder;
				if (border != null && border.AccRec == accRec && border.OrigOrderKey == ordKey)
					return border;
			}
			return null;
		}

		/// <summary>
		/// The end of an order query counts down the pending queries; other task results go to the
		/// query agent.
		/// </summary>
		private unsafe void OnClientTaskResult(CSorClient* sender, void* userdata, CSorTaskResult* taskResult)
		{
			if (!this.IsCurrentClient(sender))
				return;
			string workID = new string(Module1.CSorTaskResult_WorkID(taskResult));
			if (workID.StartsWith(QueryOrdersWorkID))
			{
				this.IsOrdersRecovering_ = (--this.OrdersQueriesPending_ > 0);
				this.AdjQueryingRequestsCount(-1);
				return;
			}
			this.OnSorTaskResultEvent(sender, userdata, taskResult);
		}
	}
}
