/*
 * Connects a native order-routing client to the broker connection base. It turns native account
 * fields and order-report quantities into managed records, sends new and cancel requests, and
 * matches asynchronous acknowledgements back to the orders that sent them. Requests in flight are
 * kept in SendingOrders_, keyed by request sequence number. A new order is added under a lock on
 * that collection, and OnRequestAck removes it again, moving accepted working orders into
 * WorkingOrders_ and calling SendingOrdersFinished once nothing is pending. Query results from the
 * native client go to QryAgent_, and the querying-request count drops by one for each result it
 * reports as parsed.
 */
using System;
using System.Runtime.InteropServices;
using Almedor.PELRATOR;
using Almedor.PELRATOR.CN;
using Almedor.PELRATOR.TW;
using Fenvivia;
using SorApi;

namespace Sors
{
	public partial class SorsConnection : BrokerConnection, IDisposable
	{
		/// <summary>
		/// Result code given to an order whose new-order acknowledgement reports failure, with the
		/// acknowledgement text as message.
		/// </summary>
		private const BrokerResultCode RequestRejectedCode = BrokerResultCode.NewOrderError;

		/// <summary>
		/// Applies report quantities to border. A positive cumulative quantity is recorded as a
		/// summary match. A reported leaves quantity below border.LeavesQty adds the gap to the
		/// canceled total: with LeavesQty 10 and a reported 7, three more are canceled, while a
		/// reported 12 changes nothing. Returns false only when the leaves string is empty and the
		/// cumulative quantity is zero or less.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool ParseOrdReportQty(BrokerOrder border, sbyte* cstrLeavesQty, sbyte* cstrCumQty, sbyte* cstrCumAmt)
		{
			int cumQty = Module1.atoi(cstrCumQty);
			if (cumQty > 0)
			{
				border.SetOrderMatch(cumQty, Module1.strtod(cstrCumAmt, 0L), MatchRptType.Summary);
			}
			// An empty leaves string means no leaves figure, so no cancel quantity can be derived.
			if (*cstrLeavesQty != 0)
			{
				int leavesQty = Module1.atoi(cstrLeavesQty);
				int canceledQty = border.LeavesQty - leavesQty;
				if (canceledQty > 0)
				{
					border.SetTotalCanceledQuantity(canceledQty + border.CanceledQuantity);
				}
			}
			else if (cumQty <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null when AccRec.FetchAccRec finds no record; otherwise the record is rebound to
		/// this connection and its market.
		/// </summary>
		private unsafe AccRec FetchAccRec(ESorAccMkt imkt, sbyte* cstr_brkno, sbyte* cstr_ivac, sbyte* cstr_subac, sbyte* cstr_name, sbyte* cstr_cert)
		{
			string brokerNo = null;
			string accNo = null;
			string subNo = null;
			string accName = null;
			AccRec accRec = null;
			AccMarket accMarket = default(AccMarket);
			// A requested market flag adds bits only if its market is loaded, so asking for
			// TwStk|TwFut with no TwFut market yields TwStk's bits alone.
			if ((imkt & ESorAccMkt.esorAccTwStk) != 0 && Almedor.PELRATOR.TW.MarketLoader.TwStkAccMarket != null)
			{
				accMarket |= Almedor.PELRATOR.TW.MarketLoader.TwStkAccMarket.AccMarket;
			}
			if ((imkt & ESorAccMkt.esorAccTwFut) != 0 && Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket != null)
			{
				accMarket |= Almedor.PELRATOR.TW.MarketLoader.TwFutAccMarket.AccMarket;
			}
			if ((imkt & ESorAccMkt.esorAccFrStk) != 0 && Almedor.PELRATOR.TW.MarketLoader.FrStkAccMarket != null)
			{
				accMarket |= Almedor.PELRATOR.TW.MarketLoader.FrStkAccMarket.AccMarket;
			}
			if ((imkt & ESorAccMkt.esorAccFrFut) != 0 && Almedor.PELRATOR.TW.MarketLoader.FrFutAccMarket != null)
			{
				accMarket |= Almedor.PELRATOR.TW.MarketLoader.FrFutAccMarket.AccMarket;
			}
			if ((imkt & ESorAccMkt.esorAccCnFut) != 0 && Almedor.PELRATOR.CN.MarketLoader.CnFutAccMarket != null)
			{
				accMarket |= Almedor.PELRATOR.CN.MarketLoader.CnFutAccMarket.AccMarket;
			}
			if (cstr_brkno != null)
			{
				brokerNo = new string(cstr_brkno);
			}
			else
			{
				brokerNo = string.Empty;
			}
			if (cstr_ivac != null)
			{
				accNo = new string(cstr_ivac);
			}
			else
			{
				accNo = string.Empty;
			}
			if (cstr_subac != null)
			{
				subNo = new string(cstr_subac);
			}
			else
			{
				subNo = string.Empty;
			}
			if (cstr_name != null)
			{
				accName = new string(cstr_name);
			}
			else
			{
				accName = string.Empty;
			}
			object[] array = new object[5];
			array[0] = (int)accMarket;
			array[1] = brokerNo;
			array[2] = accNo;
			array[3] = subNo;
			array[4] = accName;
			WriteLogMsg(MessageLevel.DebugMsg, string.Format("Acno[]: {0}-{1}-{2}-{3}-{4}", array));
			accRec = AccRec.FetchAccRec(accMarket, brokerNo, accNo, subNo, accName);
			if (accRec != null)
			{
				accRec.AccName = accName;
				accRec.AccMarket = accMarket;
				accRec.BrokerConnection = this;
				accRec.OrderCreaters = OrderCreaters.Creaters.CreateAccCreaters(accMarket);
				// An empty certificate string is treated like a null one and clears any signing
				// creator.
				if (cstr_cert != null && *cstr_cert != 0)
				{
					accRec.LoadDigSgnCreater(new string(cstr_cert), base.ConnectionParam.UserID);
				}
				else
				{
					accRec.DigSgnCreater = null;
				}
				return accRec;
			}
			return null;
		}

		/// <summary>
		/// The entry is removed for every acknowledgement, but a result is applied only when reqid
		/// is the order's new-order request, so cancel acknowledgements just untrack the order. On
		/// success keyOrMsg is the broker key, on failure the message.
		/// </summary>
		private void OnRequestAck(uint reqid, [MarshalAs(UnmanagedType.U1)] bool isSuccess, string keyOrMsg)
		{
			BOrder brokerOrderAndRemove = this.SendingOrders_.TryGetBrokerOrderAndRemove(reqid);
			if (brokerOrderAndRemove != null && brokerOrderAndRemove.NewReqSeqNo == reqid)
			{
				if (isSuccess)
				{
					brokerOrderAndRemove.SetResult(BrokerResultCode.Success, string.Empty, BrokerResultType.NewOrderResult);
					brokerOrderAndRemove.OrigOrderKey = keyOrMsg;
					if (brokerOrderAndRemove.IsWorkingOrder)
					{
						this.WorkingOrders_.AddBrokerOrder(brokerOrderAndRemove);
					}
				}
				else
				{
					brokerOrderAndRemove.SetResult(RequestRejectedCode, keyOrMsg, BrokerResultType.NewOrderResult);
				}
			}
			// Checked after every acknowledgement, including ones that matched no order.
			if (this.SendingOrders_.IsEmpty)
			{
				this.SendingOrdersFinished();
			}
		}

		/// <summary>
		/// If CtorInit throws, Dispose releases what was built and the exception still propagates.
		/// </summary>
		public SorsConnection(BrokerConnectionParam param, BaseTradingCenter tradingCenter, [MarshalAs(UnmanagedType.U1)] bool isServerAutoAcc) : base(param, tradingCenter)
		{
			bool initialized = false;
			this.IsServerAutoAcc_ = isServerAutoAcc;
			try
			{
				this.CtorInit();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					this.Dispose();
				}
			}
		}

		private unsafe void ReleaseClient()
		{
			TSorClient* client = this.SorClient_;
			if (client != null)
			{
				Module1.asl(client, 1u);
			}
		}

		/// <summary>
		/// Raw results are logged only at full detail, and results are ignored while no query agent
		/// exists.
		/// </summary>
		public unsafe void OnSorTaskResultEvent(CSorClient* sender, void* userdata, CSorTaskResult* taskResult)
		{
			if (this.LogDetailFlag >= LogDetailFlag.All)
			{
				WriteLogMsg(MessageLevel.LogMsg, new string(Module1.CSorTaskResult_OrigResult(taskResult)));
			}
			if (this.QryAgent_ != null)
			{
				if (this.QryAgent_.ParseQueryResult(this, new SorTaskResult(*(IntPtr*)taskResult)))
				{
					this.AdjQueryingRequestsCount(-1);
				}
			}
		}

		/// <summary>
		/// Any old handle is closed first, so a repeated connect replaces the native session. The
		/// result is ApiOpen's.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool ConnectToBroker(string apiLogPath)
		{
			this.CloseClientHandle();
			base.ConnectToBroker(apiLogPath);
			return this.ApiOpen();
		}

		/// <summary>
		/// Refuses to disconnect while requests await acknowledgement, leaving the handle open so
		/// their acks can still arrive.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool DisconnectToBroker()
		{
			bool result;
			if (!this.SendingOrders_.IsEmpty)
			{
				result = false;
			}
			else
			{
				this.CloseClientHandle();
				result = base.DisconnectToBroker();
			}
			return result;
		}

		protected override void ClearOrders()
		{
			base.ClearOrders();
			this.SendingOrders_.Clear();
		}

		protected override void ClearForeignOrders()
		{
			base.ClearForeignOrders();
			this.SendingOrders_.Clear();
		}

		/// <summary>
		/// Pending requests and trade-day order keys are dropped before reopening, so nothing from
		/// the old session is matched afterwards.
		/// </summary>
		protected override void Reconnect()
		{
			this.SetConnectionState(BrokerConnectionState.RetryConnecting, "Reconnecting...");
			this.SendingOrders_.Clear();
			this.AccTDayOrderKeys_.Clear();
			this.ApiOpen();
		}

		/// <summary>
		/// Succeeds only when sending returns no text and the order's result code is Success.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override unsafe bool SendNewBrokerOrder(BrokerOrder order, out string sendResult)
		{
			BOrder bOrder = order as BOrder;
			bool result;
			if (bOrder == null)
			{
				sendResult = order.SetUnknowBrokerOrder("Sors");
				result = false;
			}
			else lock (this.SendingOrders_) // the ack, on the client's thread, waits until the request is tracked
			{
				sendResult = bOrder.SendNewOrder(this.SorClient_);
				if (string.IsNullOrEmpty(sendResult))
				{
					if (bOrder.ResultCode != BrokerResultCode.Success)
					{
						result = false;
					}
					else
					{
						// A zero sequence number means there is no request to track, yet the send
						// still counts as successful.
						if (bOrder.LastReqSeqNo > 0u)
						{
							this.SendingOrders_.AddBrokerOrder(bOrder.LastReqSeqNo, bOrder);
						}
						result = true;
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// A pending later request on this order is untracked before the cancel is sent. The
		/// new-order entry is left in place so its acknowledgement still applies.
		/// </summary>
		protected override unsafe void SendCancelOrder(BrokerOrder order)
		{
			BOrder bOrder = order as BOrder;
			if (bOrder != null)
			{
				if (bOrder.LastReqSeqNo != bOrder.NewReqSeqNo)
				{
					this.SendingOrders_.TryGetBrokerOrderAndRemove(bOrder.LastReqSeqNo);
				}
				bOrder.SendCancel(this.SorClient_);
				// The cancel is tracked only if it got a sequence number and the order is still
				// working.
				if (bOrder.LastReqSeqNo > 0u && bOrder.IsWorkingOrder)
				{
					this.SendingOrders_.AddBrokerOrder(bOrder.LastReqSeqNo, bOrder);
				}
			}
		}

		/// <summary>
		/// The base is disposed even if releasing the client or the invoker throws.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseClient();
					this.Invoker_.Dispose();
				}
				finally
				{
					base.Dispose();
				}
			}
		}

		public override sealed void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Native client handle; null means there is no client to release.
		/// </summary>
		private unsafe TSorClient* SorClient_;

		private bool IsServerAutoAcc_;

		private bool IsOrdersRecovering_;

		private SorApiQryAgent QryAgent_;

		/// <summary>
		/// Pending new and cancel requests keyed by sequence number; it is also the lock between
		/// sending and acknowledgements.
		/// </summary>
		private BrokerApiSendingOrders<uint, BOrder> SendingOrders_;
	}
}
