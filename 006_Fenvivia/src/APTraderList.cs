using System;
using System.Collections;
using System.Collections.Generic;

namespace Fenvivia
{
    //-------------------------------------------------- class APTraderList
    public class APTraderList : IEnumerable
    {
        /// <summary>
        /// Traders are keyed and enumerated in ascending APTraderID order.
        /// </summary>
        SortedList<int, APTrader> APTraders_ = new SortedList<int, APTrader>();

        public void Add(APTrader trader)
        {
            // A duplicate APTraderID throws from the SortedList; CreateTraderImpl checks for it
            // first.
            this.APTraders_.Add(trader.APTraderID, trader);
        }
        public bool DisposeTrader(int apTraderID)
        {
            // The trader is taken out before it is disposed: APTrader.Dispose calls back into
            // DeleteTrader, which then finds nothing left to remove.
            APTrader trader;
            if (!this.APTraders_.TryGetValue(apTraderID, out trader))
                return false;
            this.APTraders_.Remove(apTraderID);
            trader.Dispose();
            return true;
        }
        public void DisposeAll()
        {
            // Disposed from a copy, since each Dispose removes its trader through DeleteTrader.
            foreach (APTrader trader in new List<APTrader>(this.APTraders_.Values))
                trader.Dispose();
            this.APTraders_.Clear();
        }
        public bool TryGetValue(int apTraderID, out APTrader trader)
        {
            return this.APTraders_.TryGetValue(apTraderID, out trader);
        }
        public int Count
        {
            get { return this.APTraders_.Count; }
        }
        public IEnumerator GetEnumerator()
        {
            // Enumeration yields KeyValuePair<int, APTrader> entries.
            return this.APTraders_.GetEnumerator();
        }
    }//class APTraderList
}
