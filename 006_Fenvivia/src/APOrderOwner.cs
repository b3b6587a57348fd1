/*
 * Base for objects that own AP orders. It keeps them in three lists keyed by order ID (holding,
 * disabled and main) and receives the callbacks APOrder raises. Lookups try the main list, then
 * holding, then disabled, and enumeration advances whichever list has the smallest current order
 * ID. APOrderHandler is a concrete owner that saves each order and its broker orders to a
 * per-trader text file, loads them back, swaps its lists with an APTrader, and disposes orders
 * that a trading-day change has ended.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
	public abstract class APOrderOwner : IEnumerable<APOrder>
	{
		private int APTraderID_;
		/// <summary>
		/// Holds the first stop reason only.
		/// </summary>
		protected string StopReason_;
		/// <summary>
		/// Highest order ID seen; Load raises it to the largest loaded ID.
		/// </summary>
		protected int LastAPOrderID_;

		/// <summary>
		/// Kept as fields so that SwapAPOrders can pass them by ref.
		/// </summary>
		internal APOrderList HoldingAPOrders_ = new APOrderList();
		internal APOrderList DisabledAPOrders_ = new APOrderList();
		internal APOrderList APOrderList_ = new APOrderList();


		/// <summary>
		/// isAPOrderChanged is true when the event changed the APOrder as a whole, and false when
		/// only one broker-order part moved.
		/// </summary>
		public abstract void OnOrderReject(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border);
		public abstract void OnOrderMessage(APOrder apOrder, BrokerOrder border, MessageLevel messageLevel, string message);
		public abstract void OnOrderSubmitted(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border);
		public abstract void OnOrderCanceled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisCanceled);
		public abstract void OnOrderFilled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisFilled, double thisFilledAmount);
		public abstract void OnOrderTDayChanged(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisWorkingQty);

		public APOrderOwner(int apTraderID)
		{
			this.APTraderID_ = apTraderID;
		}
		public int APTraderID { get { return APTraderID_; } }
		public virtual void StopTrader(APOrder apOrder, string reason)
		{
			// While a reason is set, later calls leave it unchanged.
			if (string.IsNullOrEmpty(StopReason_))
			{
				this.StopReason_ = reason;
			}
		}
		public string StopReason { get { return this.StopReason_; } }
		public int LastAPOrderID { get { return LastAPOrderID_; } }
		public bool TryGetAPOrder(int apOrderID, out APOrder apOrder)
		{
			if (this.APOrderList_.TryGetValue(apOrderID, out apOrder))
			{
				return true;
			}
			if (this.HoldingAPOrders_.TryGetValue(apOrderID, out apOrder))
			{
				return true;
			}
			if (this.DisabledAPOrders_.TryGetValue(apOrderID, out apOrder))
			{
				return true;
			}

			return false;
		}
		protected void SwapAPOrders(APOrderOwner src)
		{
			// Exchanges all three lists and LastAPOrderID_ with src and points each order at the
			// owner now holding it. StopReason_ is copied from src, not exchanged.
			this.SwapAPOrders(ref this.HoldingAPOrders_, ref src.HoldingAPOrders_, src);
			this.SwapAPOrders(ref this.DisabledAPOrders_, ref src.DisabledAPOrders_, src);
			this.SwapAPOrders(ref this.APOrderList_, ref src.APOrderList_, src);

			this.StopReason_ = src.StopReason_;
			int helper = this.LastAPOrderID_;
			this.LastAPOrderID_ = src.LastAPOrderID_;
			src.LastAPOrderID_ = helper;
		}
		private void SwapAPOrders( ref APOrderList a, ref APOrderList b, APOrderOwner bOwner)
		{
			APOrderList helper = a;
			a = b;
			b = helper;
			// Both sides are re-pointed because each list has just changed hands.
			SetAPOrdersOwner( a, this);
			SetAPOrdersOwner( b, bOwner);
		}

		private static void SetAPOrdersOwner(APOrderList a, APOrderOwner owner)
		{
			foreach (APOrder apOrder in a.APOrders)
			{
				apOrder.ChangeOwner(owner);
			}
		}

		protected void DisposeAPOrder( int apOrderID)
		{
			APOrder apOrder;
			// Only the main list is searched; a found order is removed before its broker orders
			// are detached.
			if ( this.APOrderList_.Remove( apOrderID, out apOrder))
			{
				apOrder.Dispose();
			}
		}

		/// <summary>
		/// Walks the three lists in step, keeping each one's current order ID: -1 means not started
		/// and Int32.MaxValue means exhausted.
		/// </summary>
		private class Enumerator : IEnumerator<APOrder>
		{
			IEnumerator<APOrder> Holding_;
			IEnumerator<APOrder> Disabled_;
			IEnumerator<APOrder> APOrders_;
			int ApoHolding_ = -1, ApoDisabled_ = -1, ApoOrder_ = -1;

			public Enumerator(APOrderOwner o)
			{
				this.Holding_ = o.HoldingAPOrders_.APOrders.GetEnumerator();
				this.Disabled_ = o.DisabledAPOrders_.APOrders.GetEnumerator();
				this.APOrders_ = o.APOrderList_.APOrders.GetEnumerator();
			}
			void IDisposable.Dispose()
			{
				this.Holding_.Dispose();
				this.Disabled_.Dispose();
				this.APOrders_.Dispose();
			}

			#region IEnumerator<APOrder> Members
			private APOrder GetCurrent()
			{
				if (this.ApoHolding_ < this.ApoDisabled_ && this.ApoHolding_ < this.ApoOrder_)
				{
					return this.Holding_.Current;
				}
				else if (this.ApoDisabled_ < this.ApoHolding_ && this.ApoDisabled_ < this.ApoOrder_)
				{
					return this.Disabled_.Current;
				}
				else if (this.ApoOrder_ < this.ApoDisabled_ && this.ApoOrder_ < this.ApoDisabled_)
				{
					return this.APOrders_.Current;
				}
				return null;
			}
			APOrder IEnumerator<APOrder>.Current
			{
				get { return GetCurrent(); }
			}

			object System.Collections.IEnumerator.Current
			{
				get { return GetCurrent(); }
			}
			bool System.Collections.IEnumerator.MoveNext()
			{
				// The first call primes all three lists. Later calls advance only the list with
				// the smallest current ID, e.g. holding 3, disabled 5, main 4 advances holding.
				// Enumeration ends once all three reach Int32.MaxValue.
				if (this.ApoHolding_ < 0)
				{
					this.ApoHolding_ = (this.Holding_.MoveNext()) ? this.Holding_.Current.APOrderID : Int32.MaxValue;
					this.ApoDisabled_ = (this.Disabled_.MoveNext()) ? this.Disabled_.Current.APOrderID : Int32.MaxValue;
					this.ApoOrder_ = (this.APOrders_.MoveNext()) ? this.APOrders_.Current.APOrderID : Int32.MaxValue;
				}
				else if (this.ApoHolding_ < this.ApoDisabled_ && this.ApoHolding_ < this.ApoOrder_)
				{
					this.ApoHolding_ = this.Holding_.MoveNext() ? this.Holding_.Current.APOrderID : Int32.MaxValue;
				}
				else if (this.ApoDisabled_ < this.ApoHolding_ && this.ApoDisabled_ < this.ApoOrder_)
				{
					this.ApoDisabled_ = this.Disabled_.MoveNext() ? this.Disabled_.Current.APOrderID : Int32.MaxValue;
				}
				else if (this.ApoOrder_ < this.ApoDisabled_ && this.ApoOrder_ < this.ApoDisabled_)
				{
					this.ApoOrder_ = this.APOrders_.MoveNext() ? this.APOrders_.Current.APOrderID : Int32.MaxValue;
				}
				else
				{
					return false;
				}
				return (this.ApoHolding_ != Int32.MaxValue || this.ApoDisabled_ != Int32.MaxValue || this.ApoOrder_ != Int32.MaxValue);
			}
			void System.Collections.IEnumerator.Reset()
			{
				this.Holding_.Reset();
				this.Disabled_.Reset();
				this.APOrders_.Reset();
			}
			#endregion
		}

		IEnumerator<APOrder> IEnumerable<APOrder>.GetEnumerator()
		{
			return new Enumerator(this);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}
	}
	internal class APOrderHandler : APOrderOwner
	{
		public APOrderHandler(int apTraderID) : base( apTraderID)
		{
		}
		public void SwapTraderOrders( APTrader trader)
		{
			SwapAPOrders( trader);
		}

		
		private string GetFileName(string path)
		{
			// E.g. path "data" and trader 7 give data/T7.txt.
			return string.Format("{0}/T{1}.txt", path, APTraderID);
		}

		public void Save(string path)
		{
			string fileName = GetFileName( path);
			System.IO.Directory.CreateDirectory( System.IO.Path.GetDirectoryName( fileName));
			// CreateText replaces any existing file.
			System.IO.StreamWriter sw = System.IO.File.CreateText( fileName);
			foreach (APOrder apOrder in this)
			{
				// Each order line is followed by its broker-order lines, so Load has read the
				// order before its broker orders need it.
				sw.WriteLine(apOrder.GetPersistentString(APOrderPersistentType.FullOrder));
				// 存放：BrokerOrder
				if (null != apOrder.BrokerOrders)
				{
					foreach (BrokerOrder bo in apOrder.BrokerOrders)
					{
						sw.WriteLine( bo.GetPersistentString());
					}
				}
			}

			sw.Dispose();
		}

		
		private IBrokerOrderOwner GetBrokerOrderOwnerHandler( string ownerid)
		{
			// Resolves a saved owner ID to an order in this trader's main list; another trader's
			// ID or an unknown order gives null.
			int apTraderID, apOrderID;
			if (APOrder.TryParseBrokerOrderOwnerID(ownerid, out apTraderID, out apOrderID))
			{
				if (apTraderID == this.APTraderID)
				{
					APOrder result;
					if (APOrderList_.TryGetValue(apOrderID, out result))
					{
						return result;
					}
				}
			}

			return null;
		}
		public void Load(string path,	OrderManager ordmgr)
		{
			System.IO.StreamReader sr; 
			try
			{
				// A missing or unreadable file leaves the owner empty.
				sr = System.IO.File.OpenText(GetFileName(path));
			}
			catch
			{
				return;
			}
 			while(true)
			{
				string strLine = sr.ReadLine(); if (null == strLine) break;
				PersistentSplitter splitter = new PersistentSplitter(strLine);
				int apOrderID;
				APOrderPersistentType pt = APOrder.RestoreAPOrder( splitter, out apOrderID);
				// RestoreError lines are skipped.
				if (pt != APOrderPersistentType.RestoreError)
				{
					if (pt == APOrderPersistentType.BrokerOrder)
					{
						// Rewound because BrokerOrder.RestoreBrokerOrder reads the record from its
						// first field.
						splitter.Rewind();
						APOrder.RestoreBrokerOrder( splitter, GetBrokerOrderOwnerHandler);
					}
					else
					{
						APOrder newOrder = APOrder.RestoreNewAPOrder( this, apOrderID, splitter);
						if ( null != newOrder)
						{
							switch( newOrder.APOrderType)
							{
								// A Holding order is rejected on load and placed in the main list.
								case APOrderType.Holding:
									newOrder.SetReject("無連線,委託未送出!");
									APOrderList_.Add( newOrder);
									break;
								case APOrderType.Disabled:
									DisabledAPOrders_.Add( newOrder);
									break;
								default:
									APOrderList_.Add( newOrder);
									break;
							}
							// Keeps LastAPOrderID_ at the highest ID loaded.
							if (LastAPOrderID_ < newOrder.APOrderID)
							{
								LastAPOrderID_ = newOrder.APOrderID;
							}
 						}
					}
				}
			}
			sr.Dispose();
		}


		public override void OnOrderReject(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
		{
		}

		public override void OnOrderMessage(APOrder apOrder, BrokerOrder border, MessageLevel messageLevel, string message)
		{
		}

		public override void OnOrderSubmitted(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
		{
		}

		public override void OnOrderCanceled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisCanceled)
		{
		}

		public override void OnOrderFilled(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisFilled, double thisFilledAmount)
		{
		}

		public override void OnOrderTDayChanged(bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisWorkingQty)
		{
			// Only this callback does anything: an order ended by a trading-day change is removed
			// from the main list and disposed.
			if (isAPOrderChanged)
			{
				DisposeAPOrder(apOrder.APOrderID);
			}
		}
	}
}
