/*
 * Records, per account key, which trading days (yyyymmdd ints) have been seen and which order keys
 * belong to each day, all kept sorted. A day can be registered by AddTDay with no key set yet; the
 * set is created on the first AddOrderKey for that day. AccTDayOrderKeys accepts order keys only
 * for accounts first registered with AddAcc. RemoveTDayChanged hands each account's day map to
 * that account's AccOrders and then empties the whole collection.
 */
using System.Collections.Generic;

namespace Fenvivia
{
	public class TDayOrderKeys
	{
		public class OrderKeys : SortedList<string, object>
		{
		}
		SortedList<int, OrderKeys>	TDays_ = new SortedList<int, OrderKeys>();
		/// <summary>
		/// Smallest registered day, because SortedList keys stay ascending; for example, after
		/// adding days 7 and 3 it returns 3, and with no days it returns -1.
		/// </summary>
		public int FirstYYYYMMDD { get { return this.TDays_.Count == 0 ? -1 : this.TDays_.Keys[0]; } }

		public void Clear()
		{
			this.TDays_.Clear();
		}

		public void AddTDay(int yyyymmdd)
		{
			if (this.TDays_.ContainsKey(yyyymmdd) == false)
				this.TDays_.Add(yyyymmdd, null);
		}

		public void AddOrderKey(int yyyymmdd, string ordkey)
		{
			OrderKeys orderKeys;
			if (this.TDays_.TryGetValue(yyyymmdd, out orderKeys))
			{
				// A day added by AddTDay holds a null set, so the set is created here and stored
				// back under the same day.
				if (orderKeys == null)
					this.TDays_[yyyymmdd] = orderKeys = new OrderKeys();
			}
			else
			{
				this.TDays_.Add(yyyymmdd, orderKeys = new OrderKeys());
			}
			if (orderKeys.ContainsKey(ordkey) == false)
				orderKeys.Add(ordkey, null);
		}
		/// <summary>
		/// Also returns true for a day added only by AddTDay, in which case ordkeys is null.
		/// </summary>
		public bool TryGetOrderKeys(int yyyymmdd, out OrderKeys ordkeys)
		{
			if (this.TDays_.TryGetValue(yyyymmdd, out ordkeys))
			{
				return true;
			}
			return false;
		} 
	}

	public class AccTDayOrderKeys
	{
		SortedList<string, TDayOrderKeys> TDayOrderKeys_ = new SortedList<string, TDayOrderKeys>();

		public void Clear()
		{
			this.TDayOrderKeys_.Clear();
		}
		public void AddAcc(AccRec acc)
		{
			string accKey = acc.AccKey;
			if (this.TDayOrderKeys_.ContainsKey(accKey) == false)
				this.TDayOrderKeys_.Add(accKey, new TDayOrderKeys());

		}
		public TDayOrderKeys TryGet(AccRec acc)
		{
			TDayOrderKeys tday;
			this.TDayOrderKeys_.TryGetValue(acc.AccKey, out tday);
			return tday;
		}

		public void AddOrderKey(AccRec acc, int tdayYYYYMMDD, string ordkey)
		{
			TDayOrderKeys tdOrds;
			// Order keys for an account not added through AddAcc are dropped silently.
			if (TDayOrderKeys_.TryGetValue(acc.AccKey, out tdOrds))
			{
				tdOrds.AddOrderKey(tdayYYYYMMDD, ordkey);
			}
		}

		public void RemoveTDayChanged()
		{
			// Walks the accounts from the last index down to 0; accounts whose AccRec is not found
			// or has no AccOrders are skipped, and the map is cleared either way.
			int count = this.TDayOrderKeys_.Count;
			while (count > 0)
			{
				--count;
				AccRec accx = AccRec.TryGetAccRec(this.TDayOrderKeys_.Keys[count]);
				if (accx != null && accx.AccOrders != null)
					accx.AccOrders.RemoveTDayChanged(this.TDayOrderKeys_.Values[count]);
			}
			this.TDayOrderKeys_.Clear();
		}
	}
}
