/*
 * Keeps orders keyed by their APOrderID in ascending ID order, and disposes every held order when
 * cleared or disposed; an order taken out through Remove is handed back undisposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia
{
    //-------------------------------------------------- class APOrderList
    public class APOrderList : IDisposable, IEnumerable
    {
        SortedList<int, APOrder> APOrders_ = new SortedList<int, APOrder>();

        public void Dispose()
        {
            this.Clear();
        }
        public void Add(APOrder apOrder)
        {
            // A second order with an APOrderID already present makes SortedList.Add throw
            // ArgumentException.
            this.APOrders_.Add(apOrder.APOrderID, apOrder);
        }
        public bool Remove(int apOrderID, out APOrder apOrder)
        {
            // The order comes back through apOrder and is not disposed here, so disposing it is
            // left to the caller.
            return this.APOrders_.TryGetValue(apOrderID, out apOrder) && this.APOrders_.Remove(apOrderID);
        }
        public void Clear()
        {
            foreach (APOrder apOrder in this.APOrders_.Values)
                apOrder.Dispose();
            this.APOrders_.Clear();
        }
        public bool TryGetValue(int apOrderID, out APOrder apOrder)
        {
            return this.APOrders_.TryGetValue(apOrderID, out apOrder);
        }
        public IList<APOrder> APOrders
        {
            // Live view of the values sorted by ID, which reflects later adds and removals.
            get { return this.APOrders_.Values; }
        }
        public int Count
        {
            get { return this.APOrders_.Count; }
        }
        public IEnumerator GetEnumerator()
        {
            // Enumerates KeyValuePair<int, APOrder> entries, not bare APOrder objects.
            return this.APOrders_.GetEnumerator();
        }
    }//class APOrderList
}
