/*
 * Keeps one account's broker orders in two indexes. Orders with an original order key and a
 * positive trade day are filed under that trade day by key. All other orders wait under their
 * creation date by broker sequence number until a keyed copy replaces them. AddBrokerOrder moves
 * an order from the waiting index into the keyed one and raises NewKeyedBrokerOrder, and lookups
 * read only the keyed index. On reconnect, RemoveTDayChanged or AllTDayChanged prune both indexes
 * and call SetTDayChanged on each order they drop. Save and Load persist only the keyed index, as
 * one trade-day list file plus one file per trade day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Fenvivia
{
    /// <summary>
    /// Orders 管理處理。
    /// <para>目前的使用場合下，AccRec 擁有一個 AccOrders，提供其下所有的 Orders 之管理。</para>
    /// </summary>
    public class AccOrders
    {
        #region private
        //////////////////////////////////////////////////////////////////
        internal class KeyedOrders : SortedList<string, BrokerOrder>
        {
            /// <summary>
            /// Returns the order stored under ordkey unless it carries a non-empty AmendOrderKey
            /// that differs from amdkey, so an order with no amend key matches any amdkey.
            /// </summary>
            public BrokerOrder TryGetBrokerOrder(string ordkey, string amdkey)
            {
                BrokerOrder bo;
                if (!this.TryGetValue(ordkey, out bo))
                    return null;
                if (!string.IsNullOrEmpty(bo.AmendOrderKey) && bo.AmendOrderKey.CompareTo(amdkey) != 0)
                    return null;
                return bo;
            }
        }

        /// <summary>
        /// T-Day, Orders(keyed by OrigOrderKey)
        /// </summary>
        internal class TDayOrders : SortedList<int, KeyedOrders> { };

        /// <summary>
        /// OrderSeq, Order
        /// </summary>
        class SeqOrders : SortedList<uint, BrokerOrder> { };
        /// <summary>
        /// TimeCreated, OrderList
        /// </summary>
        class TimedOrders : SortedList<int, SeqOrders> { };
        //////////////////////////////////////////////////////////////////
        #endregion

        AccRec AccRec_;

        public AccOrders(AccRec accRec)
        {
            AccRec_ = accRec;
        }

        /// <summary>
        /// 取得帳號記錄
        /// </summary>
        public AccRec AccRec { get { return AccRec_; } }



        // 當有新的 IdxOrder 加入時，所要執行的事件
        public event NewKeyedBrokerOrder NewKeyedBrokerOrder;

        /// <summary>
        /// Trade days sort ascending, so the last entry is the most recent day;
        /// TryGetBrokerOrder(ordkey, amdkey) relies on that order.
        /// </summary>
        internal TDayOrders TDayOrders_ = new TDayOrders();
        /// <summary>
        /// Holds orders not yet keyed, bucketed by creation date as YYYYMMDD and then by
        /// BrokerOrderSeq.
        /// </summary>
        TimedOrders TimedOrders_ = new TimedOrders();

        /// <summary>
        /// Returns the bucket for the trade day, creating and storing an empty one on first use so
        /// callers never get null.
        /// </summary>
        KeyedOrders FetchKeyedOrders(int tdayYYYYMMDD)
        {
            KeyedOrders kos;
            if (!TDayOrders_.TryGetValue(tdayYYYYMMDD, out kos))
                TDayOrders_.Add(tdayYYYYMMDD, kos = new KeyedOrders());
            return kos;
        }


        /// <summary>
        /// 將 BrokerOrder 加入 Orders 裡
        /// </summary>
        public void AddBrokerOrder(BrokerOrder border)
        {
            SeqOrders sos;
            int timeYYYYMMDD = Tools.GetDateYYYYMMDD(border.TimeCreated);
            TimedOrders_.TryGetValue(timeYYYYMMDD, out sos);

            // An order lacking a key or a positive trade day goes to the creation-date index, and
            // a second order with the same sequence in the same date bucket is ignored.
            if (string.IsNullOrEmpty(border.OrigOrderKey) || border.TDayYYYYMMDD <= 0)
            {
                if (sos == null)
                    TimedOrders_.Add(timeYYYYMMDD, sos = new SeqOrders());

                if (!sos.ContainsKey(border.BrokerOrderSeq))
                    sos.Add(border.BrokerOrderSeq, border);
                return;
            }

            // Once the order is keyed, any waiting copy with the same sequence under the same
            // creation date is dropped; the date bucket stays even if this leaves it empty.
            if (sos != null)
                sos.Remove(border.BrokerOrderSeq);

            KeyedOrders kos = FetchKeyedOrders(border.TDayYYYYMMDD);
            // SortedList.Add throws when the key already exists for this trade day, and the catch
            // then discards the new order without raising the event, so listeners hear of each key
            // once per day; the catch also swallows any exception thrown by an event handler.
            try
            {
                kos.Add(border.OrigOrderKey, border);
                if (NewKeyedBrokerOrder != null)
                    NewKeyedBrokerOrder(this, border);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exact lookup by trade day and key, with no amend-key check.
        /// </summary>
        public BrokerOrder TryGetBrokerOrder(int tdayYYYYMMDD, string ordkey)
        {
            KeyedOrders kos;
            BrokerOrder bo;
            if (TDayOrders_.TryGetValue(tdayYYYYMMDD, out kos)
                && kos.TryGetValue(ordkey, out bo))
                    return bo;
            return null;
        }

        /// <summary>
        /// 試著找出指定有 ordkey 且 amdkey 相符的 order .
        /// 若有但在此之後 ordkey 找到的 order 或 amdkey 不符合, 則回傳 null
        /// </summary>
        public BrokerOrder TryGetBrokerOrder(string ordkey, string amdkey)
        {
            // Searches only the latest trade day and then the one before it; older days are never
            // consulted.
            int tdayIdx = this.TDayOrders_.Count - 1;
            if (tdayIdx < 0)
                return null;
            BrokerOrder bo = this.TDayOrders_.Values[tdayIdx].TryGetBrokerOrder(ordkey, amdkey);
            if (bo != null)
                return bo;

            if (--tdayIdx < 0)
                return null;
            return this.TDayOrders_.Values[tdayIdx].TryGetBrokerOrder(ordkey, amdkey);
        }

        /// <summary>
        /// 連線中斷時呼叫。
        /// </summary>
        public void AllTDayChanged()
        {
            // Every order in both indexes is marked before the indexes are emptied.
            foreach (KeyedOrders kos in TDayOrders_.Values)
            {
                foreach (BrokerOrder bo in kos.Values)
                    bo.SetTDayChanged();
            }
            TDayOrders_.Clear();

            foreach (SeqOrders sos in TimedOrders_.Values)
            {
                foreach (BrokerOrder bo in sos.Values)
                    bo.SetTDayChanged();
            }
            TimedOrders_.Clear();
        }

        /// <summary>
        /// 連線成功時。  Delete Orders ...
        /// 假如沒有任何線上回補資料則手動刪除所有
        /// </summary>
        public void RemoveNotExistsOrders(TDayOrderKeys tdayOrderKeys)
        {
            // Walks trade days from last to first so that RemoveAt does not shift days not yet
            // visited; the inner loop over orders does the same.
            for (int idx = this.TDayOrders_.Count; --idx >= 0; )
            {
                int tdayYYYYMMDD = this.TDayOrders_.Keys[idx];

                TDayOrderKeys.OrderKeys orderKeys;
                KeyedOrders kos;

                // A listed day whose key set is null is left untouched, a listed day with keys
                // keeps only the orders whose keys appear in that set, and an unlisted day is
                // dropped whole.
                if (tdayOrderKeys.TryGetOrderKeys(tdayYYYYMMDD, out orderKeys))
                {
                    if (orderKeys != null)
                    {
                        kos = this.TDayOrders_.Values[idx];
                        for (int kidx = kos.Count; --kidx >= 0; )
                        {
                            if (!orderKeys.ContainsKey(kos.Keys[kidx]))
                            {
                                BrokerOrder bo = kos.Values[kidx];
                                kos.RemoveAt(kidx);
                                bo.SetTDayChanged();
                            }
                        }
                        if (kos.Count == 0) // 當有的訂單都被刪除之後，就把空的交易日刪掉
                            this.TDayOrders_.RemoveAt(idx);
                    }
                }
                else
                {
                    kos = this.TDayOrders_.Values[idx];
                    this.TDayOrders_.RemoveAt(idx);
                    foreach (BrokerOrder bo in kos.Values)
                        bo.SetTDayChanged();
                }
            }
        }

        /// <summary>
        /// 用線上回補的資料刪除指定時間以前的(含)， TimedOrders, 以及某些有回補資料之交易日裡的訂單
        /// </summary>
        public void RemoveTDayChanged(TDayOrderKeys tdayOrderKeys)
        {
            int firstYYYYMMDD = tdayOrderKeys.FirstYYYYMMDD;
            // A non-positive first day means there is no recovery data, so everything is dropped.
            if (firstYYYYMMDD <= 0) {
                AllTDayChanged();
                return;
            }

            // The YYYYMMDD value splits as /10000 for the year, /100 % 100 for the month and % 100
            // for the day, giving midnight of that day. Waiting orders are pruned up to that
            // moment before the keyed days are reconciled, and the key sets are cleared last.
            DateTime dt = new DateTime(firstYYYYMMDD / 10000, firstYYYYMMDD / 100 % 100, firstYYYYMMDD % 100);
            RemoveBeforeCreated(dt);
            RemoveNotExistsOrders(tdayOrderKeys);
            tdayOrderKeys.Clear();
        }

        /// <summary>
        /// Creation-date buckets are scanned in ascending order: earlier dates are dropped whole,
        /// the bucket for dt's own date keeps only orders created after dt, and the scan stops at
        /// the first later date.
        /// </summary>
        public void RemoveBeforeCreated(DateTime dt)
        {
            int timeYYYYMMDD = Tools.GetDateYYYYMMDD(dt);
            for (int idx = 0; idx < TimedOrders_.Count; )
            {
                int dif = TimedOrders_.Keys[idx].CompareTo(timeYYYYMMDD);
                if (dif > 0)
                    return;
                if (dif < 0) {
                    foreach (BrokerOrder bo in TimedOrders_.Values[idx].Values)
                        bo.SetTDayChanged();
                    // idx is not advanced after RemoveAt because the next bucket moves into this
                    // slot.
                    TimedOrders_.RemoveAt(idx);
                }
                else
                {
                    SeqOrders sos = TimedOrders_.Values[idx];
                    for (int sidx = sos.Count; --sidx >=0; )
                    {
                        BrokerOrder bo = sos.Values[sidx];
                        if (bo.TimeCreated <= dt) {
                            sos.RemoveAt(sidx);
                            bo.SetTDayChanged();
                        }
                    }
                    if (sos.Count == 0)
                        TimedOrders_.RemoveAt(idx);
                    else
                        ++idx;
                }
            }
        }

        private string GetFileName(string path)
        {
            return string.Format("{0}/{1}.txt", path, AccRec_.AccKey);
        }
        private string GetFileName(string path, int tdayYYYYMMDD)
        {
            // Parts are zero-padded, so month 3 and day 7 become "03/07" in the path.
            return string.Format("{0}/{1:D4}/{2:D2}/{3:D2}/{4}.txt", path, tdayYYYYMMDD / 10000, tdayYYYYMMDD / 100 % 100, tdayYYYYMMDD % 100, AccRec_.AccKey);
        }

        /// <summary>
        /// 交易日清單的檔案名稱為 {path}/{AccKey}.txt，
        /// 各交易日的訂單檔案名稱則為 {path}/{yyyy}/{mm}/{dd}/{AccKey}.txt
        /// </summary>
        public void Save(string path)
        {
            // Nothing is written when the account has no AccNo, even though the files are named by
            // AccKey.
            if (string.IsNullOrEmpty(AccRec_.AccNo))
                return;

            string fname = this.GetFileName(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fname));
            // File.CreateText overwrites any existing list; the list gets one line for each
            // non-empty trade day, in ascending order.
            StreamWriter sw = File.CreateText(fname);

            int tcount = this.TDayOrders_.Count;
            for (int idx = 0; idx < tcount; ++idx)
            {
                KeyedOrders kos = this.TDayOrders_.Values[idx];
                if (kos.Count <= 0)
                    continue;
                int tdayYYYYMMDD = this.TDayOrders_.Keys[idx];

                sw.WriteLine(tdayYYYYMMDD.ToString());

                fname = this.GetFileName(path, tdayYYYYMMDD);
                Directory.CreateDirectory(Path.GetDirectoryName(fname));
                // Each order in the day becomes one line of its persistent string.
                StreamWriter sx = File.CreateText(fname);
                foreach (BrokerOrder bo in kos.Values)
                {
                    sx.WriteLine(bo.GetPersistentString());
                }

                sx.Dispose();
            }

            sw.Dispose();
        }

        /// <summary>
        /// 若交易日清單檔案無法開啟則不作任何回應。
        /// </summary>
        public void Load(string path, GetBrokerOrderOwnerHandler GetBrokerOrderOwnerHandler)
        {
            StreamReader sr;
            try
            {
                // A list file that cannot be opened ends loading silently, but a failure opening a
                // per-day file is not caught.
                sr = File.OpenText(GetFileName(path));
            }
            catch
            {
                return;
            }

            for (; ; )
            {
                string line = sr.ReadLine();
                if (line == null)
                    break;
                int tdayYYYYMMDD;
                // An unparsable line leaves 0 and is skipped.
                int.TryParse(line, out tdayYYYYMMDD);
                if (tdayYYYYMMDD > 0)
                {
                    StreamReader sx = File.OpenText(GetFileName(path, tdayYYYYMMDD));
                    // Loaded orders merge into any existing buckets, and kos.Add throws if a key
                    // is already present. They bypass AddBrokerOrder, so no event fires, and a
                    // line that RestoreBrokerOrder turns into null is skipped.
                    KeyedOrders kos = this.FetchKeyedOrders(tdayYYYYMMDD);
                    for (; ; )
                    {
                        line = sx.ReadLine();
                        if (line == null)
                            break;

                        PersistentSplitter pps = new PersistentSplitter(line);
                        BrokerOrder bo = APOrder.RestoreBrokerOrder(pps, GetBrokerOrderOwnerHandler);
                        if (bo != null) {
                            kos.Add(bo.OrigOrderKey, bo);
                        }
                    }
                    sx.Dispose();
                }
            }
            sr.Dispose();
        }
    }
}
