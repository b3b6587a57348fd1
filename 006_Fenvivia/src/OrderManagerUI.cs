/*
 * Shows broker orders and inventory positions as grid rows and keeps each row's cells in step with
 * the data behind it. InventoryData holds a signed inventory quantity and a reserved (booking)
 * quantity for one account, symbol and kind, and redraws its row whenever either changes or the
 * user edits them. For a single-leg future it also runs a roll-over state machine:
 * CheckRollOverSt, polled with the delivery-month modules and a time threshold, picks a status
 * from the quantity and dates; DoRollOver reserves the free quantity and sends an order through
 * the account's broker connection. Callbacks for that order arrive through IBrokerOrderOwner and
 * end in RollOverOrder_QuantityChanged, which releases the reservation, adjusts inventory, and for
 * the TwoOrders method sends a second order for the new month.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using Microsoft.Win32;
using Almedor;
using System.Reflection.Emit;
using System.Security.Cryptography;

namespace Fenvivia
{
	#region UIRow
	/// <summary>
	/// Grid row for one BrokerOrder; the constructor stores itself in the order's Row_ so fill
	/// updates can reach OnQtyChanged.
	/// </summary>
	class BrokerOrderRow : DataGridViewRow
	{
		/// <summary>
		/// Column indexes shared by every row; they must be set before any row is built, because
		/// the constructor writes cells through them.
		/// </summary>
		internal static int colidxLeavesQty, colidxCumQty, colidxCumAvgPri;
		OrderManagerUI Owner_;
		public BrokerOrderRow(OrderManagerUI owner, BrokerOrder bord)
		{
			this.Owner_ = owner;
			// Cells come from the orders grid's columns, so they exist before OnQtyChanged writes
			// values.
			this.CreateCells(owner.dgvOrders);
			bord.Row_ = this;
			this.OnQtyChanged(bord);
		}
		public void OnQtyChanged(BrokerOrder bord)
		{
			this.Cells[BrokerOrderRow.colidxLeavesQty].Value = bord.LeavesQty;
			// Average price is written only after a fill, which avoids dividing by zero; an amount
			// of 300 over 3 filled shows 100.
			if (bord.FilledQuantity > 0)
			{
				this.Cells[colidxCumQty].Value = bord.FilledQuantity;
				this.Cells[colidxCumAvgPri].Value = bord.FilledAmount / bord.FilledQuantity;
			}
		}
		public void OnTDayChanged(BrokerOrder bord)
		{
		}
	}
	/// <summary>
	/// Row that keeps a reference back to its InventoryData, so grid code can reach the data from
	/// the row.
	/// </summary>
	public class InventoryRow : DataGridViewRow
	{
		private InventoryData InventoryData_;
		public InventoryRow(InventoryData data)
		{
			this.InventoryData_ = data;
		}
		public override object Clone()
		{
			return base.Clone();
		}
		public InventoryData InventoryData
		{
			get { return this.InventoryData_; }
		}
	}
	#endregion
	#region Inventory
	/// <summary>
	/// One inventory line in the grid, which can also own one roll-over order at a time.
	/// </summary>
	public class InventoryData : IDisposable, IBrokerOrderOwner
	{
		InventoryTable Owner_;
		private BaseTradingCenter TradingCenter_;
		AccRec AccRec_;
		BrokerSymbol Symbol_;
		InventoryKind InvKind_;
		/// <summary>
		/// Signed: positive is a buy position and negative a sell position, as UpdateCellsValue
		/// displays it.
		/// </summary>
		int InventoryQuantity_;
		/// <summary>
		/// Quantity reserved by a roll-over order; LeftQuantity subtracts it.
		/// </summary>
		int BookingQuantity_;
		InventoryRow Row_;

		public InventoryData(InventoryTable owner, BaseTradingCenter tradingCenter, DataGridView dgv, AccRec accRec, BrokerSymbol symbol, InventoryKind invKind)
		{
			this.Owner_ = owner;
			this.TradingCenter_ = tradingCenter;
			this.Row_ = new InventoryRow(this);
			this.Row_.CreateCells(dgv);
			// Removed and inserted: Mono's cell indexer inserts a cell, leaving the row a cell longer than the grid.
			this.Row_.Cells.RemoveAt(InventoryForm.idxcolRollOverSt);
			this.Row_.Cells.Insert(InventoryForm.idxcolRollOverSt, new DataGridViewTextBoxCell());
			// ChangeKey writes key cells, so it has to run after CreateCells and the cell swap
			// above.
			this.ChangeKey(accRec, symbol, invKind);

			// The row joins the grid only once all its cells are filled.
			dgv.Rows.Add(this.Row_);
		}
		public void Dispose()
		{
			// The order is released first, so it no longer reports to this disposed object.
			this.UnlinkRollOverOrder();
			this.Row_.DataGridView.Rows.Remove(this.Row_);
			this.Row_.Dispose();
		}
		public AccRec AccRec { get { return this.AccRec_; } }
		public BrokerSymbol BrokerSymbol { get { return this.Symbol_; } }
		public InventoryKind InvKind { get { return this.InvKind_; } }
		public InventoryRow Row { get { return this.Row_; } }
		/// <summary>
		/// Inventory 5 with booking 2 leaves 3; inventory -4 with booking -4 leaves 0.
		/// </summary>
		public int LeftQuantity { get { return this.InventoryQuantity_ - this.BookingQuantity_; } }
		public int BookingQuantity { get { return this.BookingQuantity_; } }

		/// <summary>
		/// With isAdjBooking both quantities move by the same amount, so LeftQuantity stays put:
		/// inventory 5 and booking 5 adjusted by -5 end at 0 and 0.
		/// </summary>
		internal void AdjInventoryQuantity(int qty, bool isAdjBooking)
		{
			this.TradingCenter_.WriteLogMsg(MessageLevel.Information, "AdjInventoryQuantity:" + qty + ";" + isAdjBooking);
			this.InventoryQuantity_ += qty;
			if (isAdjBooking)
				this.BookingQuantity_ += qty;
			this.UpdateCellsValue();
		}
		/// <summary>
		/// A zero adjustment skips the redraw.
		/// </summary>
		internal void _AdjBookingQuantity(int qty)
		{
			if (qty != 0)
			{
				this.BookingQuantity_ += qty;
				this.UpdateCellsValue();
			}
		}
		internal void SetInventoryQuantity(int quantity)
		{
			this.InventoryQuantity_ = quantity;
			this.UpdateCellsValue();
		}

		/// <summary>
		/// Guards against re-entry: writing cells can raise grid change events, and while this is
		/// set OnCellChanged ignores them instead of parsing half-written values.
		/// </summary>
		private bool IsUpdatingCell_;
		private void UpdateCellsValue()
		{
			if (this.IsUpdatingCell_)
				return;
			this.IsUpdatingCell_ = true;
			// The sign goes into the B/S column and the quantity cell shows the magnitude: -3
			// shows "S" and 3, and 0 blanks both.
			if (this.InventoryQuantity_ == 0)
			{
				this.Row_.Cells[InventoryForm.idxcolBS].Value = "";
				this.Row_.Cells[InventoryForm.idxcolInventoryQuantity].Value = null;
			}
			else if (this.InventoryQuantity_ > 0)
			{
				this.Row_.Cells[InventoryForm.idxcolBS].Value = "B";
				this.Row_.Cells[InventoryForm.idxcolInventoryQuantity].Value = this.InventoryQuantity_;
			}
			else
			{
				this.Row_.Cells[InventoryForm.idxcolBS].Value = "S";
				this.Row_.Cells[InventoryForm.idxcolInventoryQuantity].Value = -this.InventoryQuantity_;
			}
			this.Row_.Cells[InventoryForm.idxcolBookingQuantity].Value = this.BookingQuantity_;
			this.IsUpdatingCell_ = false;
		}

		/// <summary>
		/// Reads the user's edits back from both quantity cells, whichever column changed.
		/// </summary>
		public void OnCellChanged(int idxcol)
		{
			if (this.IsUpdatingCell_)
				return;
			string s = Tools.Object2String(this.Row_.Cells[InventoryForm.idxcolInventoryQuantity]).Trim();
			// "3" with side "S" becomes -3, while "+3" stays positive; text that fails to parse
			// sets the quantity to 0. s is non-empty here because parsing succeeded.
			if (int.TryParse(s, out this.InventoryQuantity_) && this.InventoryQuantity_ > 0)
				if (s[0] != '+' && this.Row_.Cells[InventoryForm.idxcolBS].Value.ToString() == "S")
					this.InventoryQuantity_ = -this.InventoryQuantity_;
			// Unparsable booking text leaves the booking at 0.
			int.TryParse(Tools.Object2String(this.Row_.Cells[InventoryForm.idxcolBookingQuantity]), out this.BookingQuantity_);
			// Redrawing normalises the edit, so "+3" under "S" comes back as "B" and 3.
			this.UpdateCellsValue();
		}

		/// <summary>
		/// Key fields and their display cells are updated together so the row always shows its
		/// current key.
		/// </summary>
		internal void ChangeKey(AccRec accRec, BrokerSymbol symbol, InventoryKind invKind)
		{
			this.AccRec_ = accRec;
			this.Symbol_ = symbol;
			this.InvKind_ = invKind;
			this.Row_.Cells[InventoryForm.idxcolAccRec].Value = accRec;
			this.Row_.Cells[InventoryForm.idxcolSymbolKey].Value = symbol;
			this.Row_.Cells[InventoryForm.idxcolInvKind].Value = invKind.GetDescription();
		}

		/// <summary>
		/// After this the order has no owner, and its later callbacks are ignored here as well
		/// because RollOverOrder_ no longer matches.
		/// </summary>
		private void UnlinkRollOverOrder()
		{
			if (this.RollOverOrder_ == null)
				return;
			this.RollOverOrder_.SetBrokerOrderOwner(null);
			this.RollOverOrder_ = null;
		}

		/// <summary>
		/// Takes the roll-over setting from the row's roll-over cell.
		/// </summary>
		private RollOverSt GetDeliveryMonthRec(InventoryDeliveryMonthMods deliveryMonthMods, int deliveryYYYYMM, out InventoryDeliveryMonthRec mthRec)
		{
			return GetDeliveryMonthRec(this.Row_.Cells[InventoryForm.idxcolRollOver].Value as InventoryRollOverData, deliveryMonthMods, deliveryYYYYMM, out mthRec);
		}
		/// <summary>
		/// NoModule when there is no setting or the named module is absent. For Close the result is
		/// Normal whether or not the module knows the month; otherwise a missing month record gives
		/// NoDeliveryMonth.
		/// </summary>
		private static RollOverSt GetDeliveryMonthRec(InventoryRollOverData rolldat, InventoryDeliveryMonthMods deliveryMonthMods, int deliveryYYYYMM, out InventoryDeliveryMonthRec mthRec)
		{
			if (rolldat == null)
			{
				mthRec = new InventoryDeliveryMonthRec();
				return RollOverSt.NoModule;
			}

			var mod = (rolldat == null) ? null : deliveryMonthMods.Get(rolldat.MthModName);
			if (mod == null)
			{
				mthRec = new InventoryDeliveryMonthRec();
				return RollOverSt.NoModule;
			}
			if (rolldat.Method == InventoryRollOverMethod.Close)
			{
				mod.GetRollOverDeliveryMonth(deliveryYYYYMM, out mthRec);
				return RollOverSt.Normal;
			}

			if (!mod.GetRollOverDeliveryMonth(deliveryYYYYMM, out mthRec))
				return RollOverSt.NoDeliveryMonth;

			return RollOverSt.Normal;
		}

		/// <summary>Puts a new cell in the row's place idx. Mono's cell indexer inserts it, leaving the old cell after it: the new cell is taken out,
		/// the old one removed from idx and the new one put back. A removed cell keeps the column it had, and Mono's grid, which may hold it as
		/// the cell under the mouse (the clicked button), finds it there when the mouse moves (past the last column, that throws).</summary>
		private DataGridViewCell SetCell(int idx, DataGridViewCell cell)
		{
			this.Row_.Cells[idx] = cell;
			// A cell count above the column count shows that the assignment inserted rather than
			// replaced, and only then is the swap done.
			if (this.Row_.Cells.Count > this.Row_.DataGridView.ColumnCount)
			{
				this.Row_.Cells.Remove(cell);
				this.Row_.Cells.RemoveAt(idx);
				this.Row_.Cells.Insert(idx, cell);
			}
			return cell;
		}
		/// <summary>
		/// Current roll-over status; Processing and ProcessingNew mean an order is outstanding.
		/// </summary>
		RollOverSt RollOverSt_;
		/// <summary>
		/// Target delivery month stored at send time, used for the new-month symbol and the log
		/// text.
		/// </summary>
		int NewDeliveryYYYYMM_;
		InventoryRollOverMethod RollOverMethod_;
		/// <summary>
		/// Market description kept from the first send for the second order of TwoOrders.
		/// </summary>
		AccMarketDesp RollOverAccMarketDesp_;
		BrokerOrder RollOverOrder_;
		/// <summary>
		/// Acts only when the status cell is a retry button, going back to Idle so the next
		/// CheckRollOverSt re-evaluates from scratch.
		/// </summary>
		public void ResetRollOverSt()
		{
			if (this.Row_.Cells[InventoryForm.idxcolRollOverSt] is DataGridViewButtonCell)
			{
				this.RollOverSt_ = RollOverSt.Idle;
				this.SetCell(InventoryForm.idxcolRollOverSt, new DataGridViewTextBoxCell());
			}
		}
		/// <summary>
		/// States with an outstanding order are left alone. Finished states only switch the status
		/// cell between a button, while free quantity remains so a retry can be offered, and plain
		/// text; any other state is recomputed.
		/// </summary>
		public void CheckRollOverSt(InventoryDeliveryMonthMods deliveryMonthMods, int rollOverHHMM)
		{
			switch (this.RollOverSt_)
			{
				case RollOverSt.Processing:
				case RollOverSt.ProcessingNew:
					return;

				case RollOverSt.Processed:
				case RollOverSt.ProcessedError:
					{
						// The old cell is captured first so its result text can be copied into the
						// replacement cell below.
						var c = this.Row_.Cells[InventoryForm.idxcolRollOverSt];
						if (this.LeftQuantity != 0)
						{
							// 重新處理, 或 qty 回復原值
							if (c is DataGridViewButtonCell)
								return;
							this.SetCell(InventoryForm.idxcolRollOverSt, new DataGridViewButtonCell());
						}
						else
						{
							if (!(c is DataGridViewButtonCell))
								return;
							this.SetCell(InventoryForm.idxcolRollOverSt, new DataGridViewTextBoxCell());
						}
						this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = c.Value;
						return;
					}
			}

			InventoryDeliveryMonthRec mthRec;
			RollOverSt newRollOverSt;
			int newDeliveryYYYYMM = 0;
			if (this.LeftQuantity == 0)
				newRollOverSt = RollOverSt.Qty0;
			else if (this.Symbol_.Kind1 != BrokerSymbolKind.Future || this.Symbol_.HasLeg2)
				newRollOverSt = RollOverSt.NotSupport;
			else
			{
				var rolldat = this.Row_.Cells[InventoryForm.idxcolRollOver].Value as InventoryRollOverData;
				newRollOverSt = GetDeliveryMonthRec(rolldat, deliveryMonthMods, this.Symbol_.DeliveryYYYYMM1, out mthRec);
				if(newRollOverSt == RollOverSt.Normal)
				{
					this.RollOverMethod_ = (rolldat == null) ? 0 : rolldat.Method;
					newDeliveryYYYYMM = mthRec.NewDeliveryYYYYMM_;
					DateTime now = DateTime.Now;
					// Packing as YYYYMMDD lets whole dates be compared as integers, like the
					// module's dates.
					int thisYYYYMMDD = now.Year * 10000 + now.Month * 100 + now.Day;
					// With Close, every day counts as the roll-over day.
					if (thisYYYYMMDD == mthRec.RollOverYYYYMMDD_ || this.RollOverMethod_ == InventoryRollOverMethod.Close)
					{
						newRollOverSt = RollOverSt.RollOverDay;
						int nowHHMM = now.Hour * 100 + now.Minute;
						// The threshold is HHMM as well, so 13:05 compares as 1305; once reached,
						// the order is sent at once and DoRollOver draws the status itself.
						if (nowHHMM >= rollOverHHMM)
						{
							this.RollOverSt_ = newRollOverSt;
							this.DoRollOver(deliveryMonthMods);
							return;
						}
					}
					else if (thisYYYYMMDD > mthRec.RollOverYYYYMMDD_)
						newRollOverSt = RollOverSt.RollOverDay2;
					else if (mthRec.NewStartYYYYMMDD_ == 0)
					{
						if (thisYYYYMMDD >= mthRec.RollOverYYYYMMDD_)
							newRollOverSt = RollOverSt.NewStart;
					}
					else
					{
						// With a new-start date set, NewStart applies from that date on.
						if (thisYYYYMMDD >= mthRec.NewStartYYYYMMDD_)
							newRollOverSt = RollOverSt.NewStart;
					}
				}

			}

			// An unchanged status redraws nothing, so repeated polling does not keep replacing
			// cells.
			if (this.RollOverSt_ == newRollOverSt)
				return;

			this.RollOverSt_ = newRollOverSt;
			this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = newRollOverSt.GetDescription();
			var cellAction = this.Row_.Cells[InventoryForm.idxcolAction];
			// Statuses at or after RollOverDay in the enum order get an action button.
			if (newRollOverSt >= RollOverSt.RollOverDay)
			{
				if (!(cellAction is DataGridViewButtonCell))
					cellAction = this.SetCell(InventoryForm.idxcolAction, new DataGridViewButtonCell());
				if (this.RollOverMethod_ != InventoryRollOverMethod.Close)
					cellAction.Value = "立即轉倉至: " + (newDeliveryYYYYMM % 10000).ToString("D4");
				else
					cellAction.Value = "立即平倉 ";
			}
			else if(cellAction is DataGridViewButtonCell)
				this.SetCell(InventoryForm.idxcolAction, new DataGridViewTextBoxCell());
		}

		/// <summary>
		/// Works only from RollOverDay onward and with a Normal month record; it reserves all free
		/// quantity and sends one order.
		/// </summary>
		public void DoRollOver(InventoryDeliveryMonthMods deliveryMonthMods)
		{
			if (this.RollOverSt_ < RollOverSt.RollOverDay)
				return;
			var rolldat = this.Row_.Cells[InventoryForm.idxcolRollOver].Value as InventoryRollOverData;
			InventoryDeliveryMonthRec mthRec;
			if (GetDeliveryMonthRec(rolldat, deliveryMonthMods, this.Symbol_.DeliveryYYYYMM1, out mthRec) != RollOverSt.Normal)
				return;

			this.UnlinkRollOverOrder();
			this.RollOverSt_ = RollOverSt.Processing;
			this.SetCell(InventoryForm.idxcolAction, new DataGridViewTextBoxCell());
			this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = this.RollOverSt_.GetDescription();
			string errmsg = string.Empty;
			int qty = this.LeftQuantity;
			// Reserving before the send brings LeftQuantity to 0: inventory 4 with booking 0
			// becomes booking 4.
			this.Row_.Cells[InventoryForm.idxcolBookingQuantity].Value = this.BookingQuantity_ += qty;
			var brkCnn = this.AccRec_.BrokerConnection;
			if (brkCnn == null)
				errmsg = "無可用連線?!";
			else
				this.RollOverOrder_ = brkCnn.SendRollOverOrder(this, this.AccRec_, this.Symbol_,
					this.NewDeliveryYYYYMM_ = mthRec.NewDeliveryYYYYMM_,
					qty,
					this.RollOverMethod_ = rolldat.Method,
					this.RollOverAccMarketDesp_ = rolldat.AccMarketDesp,
					this.Owner_.CommonSetting.InventoryExitType,
					out errmsg);

			if (this.RollOverOrder_ == null)
			{
				// No order is working, so the reservation is given back and a retry is offered.
				this.BookingQuantity_ -= qty;
				this.Row_.Cells[InventoryForm.idxcolBookingQuantity].Value = this.BookingQuantity_;
				this.RollOverSt_ = RollOverSt.ProcessedError;
				this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = (rolldat.Method == InventoryRollOverMethod.Close) ? "平倉失敗!" : "轉倉失敗!";
			}
			// The send result is shown in the action cell, whether or not it succeeded.
			this.Row_.Cells[InventoryForm.idxcolAction].Value = errmsg;
			string msg = string.Empty;
			switch (rolldat.Method)
			{
				case InventoryRollOverMethod.Close:
					msg = string.Format("平倉送單:{0}/{1} [{2}]: {3}", this.AccRec_, this.Symbol_, qty, errmsg);
					break;
				case InventoryRollOverMethod.Spread:
					msg = string.Format("轉倉送單:{0}/{1}/{2} [{3}]: {4}", this.AccRec_, this.Symbol_, this.NewDeliveryYYYYMM_ % 10000, qty, errmsg);
					break;
				case InventoryRollOverMethod.TwoOrders:
					msg = string.Format("轉倉送單(平倉):{0}/{1}/{2} [{3}]: {4}", this.AccRec_, this.Symbol_, this.NewDeliveryYYYYMM_ % 10000, qty, errmsg);
					break;
				case InventoryRollOverMethod.NewOpen:
					msg = string.Format("轉倉送單(新倉):{0}/{1}/{2} [{3}]: {4}", this.AccRec_, this.Symbol_, this.NewDeliveryYYYYMM_ % 10000, qty, errmsg);
					break;
			}
			if (!string.IsNullOrEmpty(msg))
				this.TradingCenter_.WriteLogMsg(MessageLevel.Information, msg);
		}

		/// <summary>
		/// Every order callback ends here. Other orders are ignored; while the order is working
		/// only progress is shown; once it ends, the order is unlinked and the outcome applied.
		/// </summary>
		private void RollOverOrder_QuantityChanged(BrokerOrder border)
		{
			if (border != this.RollOverOrder_)
				return;
			string msg = border.LastMessage;
			if (this.RollOverSt_ == RollOverSt.ProcessingNew)
				msg = "轉新倉:" + msg;
			if (border.IsWorkingOrder)
			{
				if (border.FilledQuantity > 0)
					this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = string.Format(
						this.RollOverSt_ == RollOverSt.ProcessingNew ? "新倉成交中...{0}" :
						this.RollOverMethod_ == InventoryRollOverMethod.TwoOrders ? "舊倉成交中...{0}" :
						"轉倉成交中...{0}", border.FilledQuantity);
				return;
			}
			// Unlinking first lets the TwoOrders branch attach its second order.
			this.UnlinkRollOverOrder();
			var qty = border.FilledQuantity;
			// Buys count positive and sells negative. Except for Close, the reservation is
			// released here by the original quantity; Close releases it through the inventory
			// adjustment or the zero-fill branch.
			if (this.RollOverMethod_ != InventoryRollOverMethod.Close)
			{
				if (border.StrOrigBS == "B")
					this.BookingQuantity_ -= border.OrigQuantity;
				else
				{
					this.BookingQuantity_ += border.OrigQuantity;
					qty = -qty;
				}
			}
			else
				qty = (border.StrOrigBS == "B") ? qty : -qty;
			this.Row_.Cells[InventoryForm.idxcolBookingQuantity].Value = this.BookingQuantity_;
			// Nothing filled: the status becomes ProcessedError, and Close gives its reservation
			// back here because nothing released it above.
			if (qty == 0)
			{
				this.RollOverSt_ = RollOverSt.ProcessedError;
				if (border.OrderStatus == BrokerOrderStatus.Canceled)
					msg = "[未成交] " + msg;
				string s = ((this.RollOverMethod_ == InventoryRollOverMethod.Close) ? "平倉失敗:" : "轉倉失敗:") + msg;
				this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = (this.RollOverMethod_ == InventoryRollOverMethod.Close) ? "平倉失敗!" : "轉倉失敗!";
				if (this.RollOverMethod_ == InventoryRollOverMethod.Close)
				{
					if (border.StrOrigBS == "B")
						this.BookingQuantity_ += border.OrigQuantity;
					else
						this.BookingQuantity_ -= border.OrigQuantity;
					this.Row_.Cells[InventoryForm.idxcolBookingQuantity].Value = this.BookingQuantity_;
				}
				this.TradingCenter_.WriteLogMsg(MessageLevel.Information, s);
			}
			else
			{
				// ProcessingNew means the second, new-month order of TwoOrders has ended, and its
				// fill is added as inventory for that order's symbol.
				if (this.RollOverSt_ == RollOverSt.ProcessingNew)
				{
					if (this.RollOverMethod_ == InventoryRollOverMethod.Close)
					{
						msg = "平倉數量: " + qty;
						this.RollOverSt_ = RollOverSt.Processed;
					}
					else
					{
						this.Owner_.AddInventory(this.TradingCenter_, this.Row_.DataGridView, this.AccRec_, new BrokerSymbol(border.BrokerSymbolKey), this.InvKind_, -qty, false);
						msg = "轉新倉數量: " + -qty;
						this.RollOverSt_ = RollOverSt.Processed;
					}
				}
				else
				{
					// Same contract with the target month as its delivery month.
					BrokerSymbol newSymbol = new BrokerSymbol(
						this.Symbol_.SymbolID,
						this.NewDeliveryYYYYMM_,
						this.Symbol_.Kind1,
						this.Symbol_.StrikePrice1,
						this.Symbol_.StrikePriceMul
						);
					// The closing leg of TwoOrders is done. Inventory and booking shrink together,
					// then the opposite quantity is sent as a NewOpen order, whose callbacks take
					// the ProcessingNew branch.
					if (this.RollOverMethod_ == InventoryRollOverMethod.TwoOrders)
					{
						this.AdjInventoryQuantity(-qty, true);
						this.RollOverSt_ = RollOverSt.ProcessingNew;
						this.TradingCenter_.WriteLogMsg(MessageLevel.Information, string.Format("轉倉平倉完成:{0}/{1} 數量{2}",
							this.AccRec_, newSymbol, qty));
						this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = "新倉委託中...";
						string errmsg;
						var brkCnn = this.AccRec_.BrokerConnection;
						qty = -qty;
						if (brkCnn == null)
							errmsg = "無可用連線?!";
						else
						{
							this.RollOverOrder_ = brkCnn.SendRollOverOrder(this, this.AccRec_, newSymbol, 0,
								qty, InventoryRollOverMethod.NewOpen, this.RollOverAccMarketDesp_, this.Owner_.CommonSetting.InventoryExitType, out errmsg);
							this.Row_.Cells[InventoryForm.idxcolAction].Value = errmsg;
							this.TradingCenter_.WriteLogMsg(MessageLevel.Information, string.Format("轉新倉送單:{0}/{1} [{2}]: {3}",
								this.AccRec_, newSymbol, qty, errmsg));
						}
						// Without a working new-month order the row would stay in ProcessingNew.
						if (this.RollOverOrder_ == null)
						{
							this.RollOverSt_ = RollOverSt.ProcessedError;
							this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = "轉倉失敗!";
						}
					}
					else if (this.RollOverMethod_ == InventoryRollOverMethod.Close)
					{
						// Close: inventory and booking shrink together, and the trading center is
						// told about the change.
						this.AdjInventoryQuantity(-qty, true);
						this.RollOverSt_ = RollOverSt.Processed;
						msg = "平倉數量: " + -qty;
						this.TradingCenter_.WriteLogMsg(MessageLevel.Information, string.Format("平倉:{0}/{1} 數量:{2}", this.AccRec_, border.BrokerSymbolKey, -qty));
						this.TradingCenter_.InventoryChange(this.AccRec_, this.Symbol_, newSymbol, qty);
					}
					else
					{
						// Spread: the filled quantity moves from this row to a row for the target
						// month; booking is left alone because it was released above.
						this.AdjInventoryQuantity(-qty, false);
						this.RollOverSt_ = RollOverSt.Processed;
						this.Owner_.AddInventory(this.TradingCenter_, this.Row_.DataGridView, this.AccRec_, newSymbol, this.InvKind_, qty, false);
						msg = "轉倉數量: " + qty;
						this.TradingCenter_.WriteLogMsg(MessageLevel.Information, string.Format("轉新倉:{0}/{1} 數量:{2}", this.AccRec_, border.BrokerSymbolKey, qty));
					}
				}
				if (this.RollOverSt_ == RollOverSt.Processed)
				{
					string s = this.RollOverMethod_ == InventoryRollOverMethod.Close ? "平倉完畢!" : "轉倉完畢!";
					this.Row_.Cells[InventoryForm.idxcolRollOverSt].Value = s;
					this.TradingCenter_.WriteLogMsg(MessageLevel.Information, s);
				}
			}
			// The action cell gets a local time stamp in front of the last message.
			this.Row_.Cells[InventoryForm.idxcolAction].Value = DateTime.Now.ToLocalTime().ToString("HH:mm:ss ") + msg;
		}

		#region IBrokerOrderOwner
		/// <summary>
		/// Every roll-over order of this class reports the same owner ID.
		/// </summary>
		string IBrokerOrderOwner.GetBrokerOrderOwnerID(BrokerOrder border) { return "Rollover"; }
		/// <summary>
		/// Reject, submit, fill, cancel and message events all run the same handler; trading-day
		/// and price-change cancels are ignored.
		/// </summary>
		void IBrokerOrderOwner.BrokerOrderReject(BrokerOrder border) { this.RollOverOrder_QuantityChanged(border); }
		void IBrokerOrderOwner.BrokerOrderSubmitted(BrokerOrder border) { this.RollOverOrder_QuantityChanged(border); }
		void IBrokerOrderOwner.BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisAmount) { this.RollOverOrder_QuantityChanged(border); }
		void IBrokerOrderOwner.BrokerOrderCanceled(BrokerOrder border, int thisCanceled) { this.RollOverOrder_QuantityChanged(border); }
		void IBrokerOrderOwner.BrokerOrderMessage(BrokerOrder border, MessageLevel messageLevel, string message) { this.RollOverOrder_QuantityChanged(border); }
		void IBrokerOrderOwner.BrokerTDayChanged(BrokerOrder border, int thisWorkingQty) { }
		void IBrokerOrderOwner.BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri) { }
		#endregion
	}
	#endregion
}
