using System;
using System.Collections.Generic;

namespace Fenvivia {
    /// <summary>
    /// 券商API仍有效(可刪改)的委託。
    /// </summary>
    public class BrokerApiWorkingOrders {
        List<BrokerOrder> BrokerOrders_ = new List<BrokerOrder>();

        public List<BrokerOrder> BrokerOrders { get { return BrokerOrders_; } }
        public bool IsEmpty { get { return BrokerOrders_.Count == 0; } }

        /// <summary>
        /// An order already in the list is not added twice.
        /// </summary>
        public void AddBrokerOrder(BrokerOrder border) {
            if (!BrokerOrders_.Contains(border))
                BrokerOrders_.Add(border);
        }
        public bool RemoveBrokerOrder(BrokerOrder border) {
            return BrokerOrders_.Remove(border);
        }
    }

    /// <summary>
    /// 已結束(已刪除)的委託。
    /// </summary>
    public class BrokerApiFinshedOrders {
        List<BrokerOrder> BrokerOrders_ = new List<BrokerOrder>();

        public List<BrokerOrder> BrokerOrders { get { return BrokerOrders_; } }
    }

    /// <summary>
    /// Query過程中的暫存: 查詢開始時有效委託的複本。
    /// </summary>
    public class TDayUnchangeWorkingOrders {
        List<BrokerOrder> BrokerOrders_ = new List<BrokerOrder>();

        public List<BrokerOrder> BrokerOrders { get { return BrokerOrders_; } }

        /// <summary>
        /// Replaces the copy with the orders now in workingOrders; later changes to either list do
        /// not reach the other.
        /// </summary>
        public void CopyFrom(BrokerApiWorkingOrders workingOrders) {
            BrokerOrders_.Clear();
            BrokerOrders_.AddRange(workingOrders.BrokerOrders);
        }
    }

    /// <summary>
    /// 已送出、等待券商回覆的委託, 以送出的要求序號為鍵。
    /// </summary>
    public class BrokerApiSendingOrders<TKey, TOrder> where TOrder : class {
        Dictionary<TKey, TOrder> Orders_ = new Dictionary<TKey, TOrder>();

        public bool IsEmpty { get { return Orders_.Count == 0; } }

        /// <summary>
        /// A later request under the same key replaces the earlier entry.
        /// </summary>
        public void AddBrokerOrder(TKey key, TOrder order) {
            Orders_[key] = order;
        }
        /// <summary>
        /// Returns the order sent under key and stops waiting for it, or null when none waits.
        /// </summary>
        public TOrder TryGetBrokerOrderAndRemove(TKey key) {
            TOrder order;
            if (!Orders_.TryGetValue(key, out order))
                return null;
            Orders_.Remove(key);
            return order;
        }
        public void Clear() {
            Orders_.Clear();
        }
    }
}
