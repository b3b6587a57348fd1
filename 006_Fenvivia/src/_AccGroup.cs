/*
 * Defines account groups. Each entry pairs an AccRec with a quantity multiplier and an AccMarket,
 * and a group is persisted as a ';'-joined list of "key,multiplier,market" entries. AccRecsBase
 * keeps records in insertion order, rejects items already present on Add, finds records by AccKey
 * with a linear scan, and rebuilds itself from the persisted string through the subclass's
 * CreateByAccKey. AccGroupMods is the collection of groups whose Clone returns a new AccGroupMods
 * built from the current one.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
	public class AccQty : IAccRec
	{
		AccRec			AccRec_;
		int				QtyMul_;
		AccMarket		OrderAccMarket_;

		/// <summary>
		/// For example, "A1,3,2" gives FetchAccRec("A1"), multiplier 3 and (AccMarket)2; "A1,3"
		/// gives market All; "A1" alone gives multiplier 0 and market None. A non-numeric
		/// multiplier leaves 0 because TryParse writes 0 on failure.
		/// </summary>
		public AccQty(string persistentString)
		{
			var v = persistentString.Split(',');
			this.AccRec_ = AccRec.FetchAccRec(v[0]);
			if(v.Length > 1)
			{
				int.TryParse(v[1], out this.QtyMul_);		// 數量乘數!

				if(v.Length > 2)
				{
					int accMarket;
					if(int.TryParse(v[2], out accMarket))
					{
						this.OrderAccMarket_ = (AccMarket)accMarket;
					}
				} else
					this.OrderAccMarket_ = AccMarket.All;
			}
			else
			{
				this.QtyMul_ = 0;
				this.OrderAccMarket_ = AccMarket.None;
			}
		}
		public AccQty(AccRec accRec, int qtyMul, AccMarket ordAccMarket)
		{
			this.AccRec_ = accRec;
			this.QtyMul_ = qtyMul;
			this.OrderAccMarket_ = ordAccMarket;

		}

		public int QtyMul { get { return this.QtyMul_; } }
		public AccMarket OrderAccMarket { get { return this.OrderAccMarket_; } }

		public string PersistentString
		{
			// Writes the comma layout that the string constructor reads back, with the market as
			// its int value.
			get { return string.Format("{0},{1},{2}", this.AccRec_.PersistentString, this.QtyMul_, (int)this.OrderAccMarket_); }
		}
		public override string ToString()
		{
			return this.AccRec_.ToString();
		}

		#region AccRecSet Func
		public string AccKey
		{
			get
			{
				// Returns an empty key instead of throwing when no AccRec is set, so the key
				// comparisons in AccRecsBase still run.
				if (this.AccRec_ == null)
					return string.Empty;
				return this.AccRec_.AccKey;
			}
		}
		public AccRec AccRec
		{
			get { return this.AccRec_; }
			set { this.AccRec_ = value; }
		}
		#endregion
	}

	public abstract class AccRecsBase<TRec> : IEnumerable<TRec>
		where TRec : IAccRec
	{
		protected List<TRec> Recs_ = new List<TRec>();

		protected abstract TRec CreateByAccKey(string accKey, BrokerOrderCreaters creaters);

		public TRec[] ToArray()		{ return this.Recs_.ToArray(); }
		public int  Count			{ get { return this.Recs_.Count; } }
		public void Clear()			{ this.Recs_.Clear(); }
		public void RemoveAt(int index)	{ this.Recs_.RemoveAt(index); }
		public bool Remove(TRec accRec)	{ return this.Recs_.Remove(accRec); }
		public bool Contains(TRec accRec)	{ return this.Recs_.Contains(accRec); }

		#region IEnumerable
		public IEnumerator<TRec> GetEnumerator() { return this.Recs_.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.Recs_.GetEnumerator(); }
		public TRec this[int index] { get { return this.Recs_[index]; } }
		public bool Add(TRec acc)
		{
			// Items already present are detected with IndexOf, which compares by Equals rather
			// than by AccKey; Add then returns false and leaves the list unchanged.
			int index = this.Recs_.IndexOf(acc);
			if (index >= 0)
				return false;
			this.Recs_.Add(acc);
			return true;
		}
		#endregion

		public TRec Fetch(string accKey)
		{
			// Returns the record stored for the key; otherwise it creates one with null creaters
			// and appends it.
			TRec rec = this.GetAccRec(accKey);
			if (rec != null)
			return rec;
			this.Add(rec = this.CreateByAccKey(accKey, null));
			return rec;
		}
		public bool GetAccRec(ref TRec accRec)
		{
			// On a match the caller's variable is replaced with the stored instance; a null input
			// returns false.
			if (accRec != null)
			{
				foreach (TRec rec in this.Recs_)
				{
					if (rec.AccKey.CompareTo(accRec.AccKey) == 0)
					{
						accRec = rec;
						return true;
					}
				}
			}
			return false;
		}
		public TRec GetAccRec(string accKey)
		{
			foreach(var rec in this.Recs_)
			{
				// string.CompareTo compares culture-sensitively, so a match here is not an ordinal
				// comparison.
				if (rec.AccKey.CompareTo(accKey) == 0)
					return rec;
			}
			// For a reference type such as AccQty, default(TRec) is null.
			return default(TRec);
		}
		public string PersistentString
		{
			get
			{
				string str  = string.Empty;
				if (this.Recs_ != null)
				{
					int index = -1;
					foreach (TRec rec in this.Recs_)
					{
						// The separator goes before every entry except the first, so three entries
						// give "a;b;c".
						if (++index != 0)
							str += ";";
						str += rec.PersistentString;
					}
				}
				return str;
			}
			set
			{
				this.SetPersistentString(value, null);
			}
		}
		/// <summary>
		/// Clears first, then creates one record per non-empty ';'-separated entry.
		/// </summary>
		public void SetPersistentString(string value, BrokerOrderCreaters creaters)
		{
			this.Clear();
			// Empty entries, as from ";;" or a trailing ';', are skipped; each remaining entry is
			// passed whole to CreateByAccKey.
			string[] strArray = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string accKey in strArray)
			{
				this.Add(this.CreateByAccKey(accKey, creaters));
			}
		}
	}

	public class AccGroup : AccRecsBase<AccQty>, IMod
	{
		/// <summary>
		/// creaters is ignored; the whole entry string is parsed by AccQty's constructor.
		/// </summary>
		protected override AccQty CreateByAccKey(string accKey, BrokerOrderCreaters creaters)
		{
			return new AccQty(accKey);
		}
	}

	public class AccGroupMods : ModsBase<AccGroup>
	{
		public AccGroupMods()
		{
		}
		public AccGroupMods(AccGroupMods src) : base(src)
		{
		}
		#region ICloneable Members

		public override object Clone()
		{
			return new AccGroupMods(this);
		}

		#endregion
	}}
