/*
 * Keeps a time-of-day schedule of broker jobs and converts it to and from comma-separated
 * "time=job" text. Entries are keyed by an hhmmss integer, with one job per time. PersistentString
 * writes each job as its enum number. Its setter reads a job as either a number or a description,
 * through GetJobIndex. ToString gives the hh:mm:ss form with descriptions, for display.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia{
    /// <summary>
    /// 可預設的Job類型。
    /// </summary>
    public enum BrokerTimeJob {
        [System.ComponentModel.Description("重新連線")]
        Reconnect,
        [System.ComponentModel.Description("重新查詢所有委託書狀")]
        QueryOrders,
        [System.ComponentModel.Description("庫存刪掉所有委託書(收盤用)")]
        ClearOrders,
        [System.ComponentModel.Description("庫存刪掉所有國外期貨委託書(收盤用)")]
        ClearForeignOrders
    }//enum BrokerTimeJob
    /// <summary>
    /// BrokerTimeJob 集合。
    /// </summary>
    public class BrokerTimeJobs{
        /// <summary>
        /// Listed in enum order, so a job's position here equals its numeric value; GetJobIndex and
        /// the (BrokerTimeJob) cast in the PersistentString setter rely on that.
        /// </summary>
        public static BrokerTimeJob[] AllJobs = new BrokerTimeJob[] {
            BrokerTimeJob.Reconnect,
            BrokerTimeJob.QueryOrders,
            BrokerTimeJob.ClearOrders,
            BrokerTimeJob.ClearForeignOrders
        };
        public static int GetJobIndex(string jobDesp) {
            int ret;
            // A numeric string is taken as the index directly, so "2" gives 2. Otherwise TryParse
            // leaves ret at 0 and the loop counts positions until a description matches, so
            // "重新查詢所有委託書狀" stops at 1.
            if(!int.TryParse(jobDesp, out ret))
                foreach (var job in AllJobs) {
                    if (job.GetDescription() == jobDesp)
                        break;
                    ret++;
                }
            // Catches both an out-of-range number such as "7" and a description that matched
            // nothing, since the loop then leaves ret equal to AllJobs.Length.
            if (ret < 0 || AllJobs.Length <= ret)
                return -1;
            return ret;
        }

        /// <summary>
        /// Keyed by hhmmss (09:30:00 is 93000), so entries stay sorted by time. TimeHHMMSS and Jobs
        /// are parallel lists over it, matching by index.
        /// </summary>
        private SortedList<int, BrokerTimeJob> Jobs_ = new SortedList<int, BrokerTimeJob>();

        public BrokerTimeJobs() {
        }
        public void Clear() {
            Jobs_.Clear();
        }
        /// <summary>
        /// When a time is already scheduled, the earlier job is kept and this one is silently
        /// dropped.
        /// </summary>
        public void Add(int hhmmss, BrokerTimeJob job) {
            if (!Jobs_.ContainsKey(hhmmss))
                Jobs_.Add(hhmmss, job);
        }
        public IList<int> TimeHHMMSS { get { return Jobs_.Keys; } }
        public IList<BrokerTimeJob> Jobs { get { return Jobs_.Values; } }
        public int Count { get { return Jobs_.Count; } }

        private string ToString(bool isDesp) {
            string ret = string.Empty;
            // In display form 93000 becomes "09:30:00=<description>"; in persisted form it is
            // written as "93000=<int job>", at least five digits (00:36:12 as "03612"), which
            // Tools.TryParseTime reads back as hhmmss.
            for (int i = Jobs_.Count, j = 0; j < i; j++) {
                if (!string.IsNullOrEmpty(ret))
                    ret += ",";
                int hhmmss = Jobs_.Keys[j];
                ret += isDesp ?
                    string.Format("{0:D2}:{1:D2}:{2:D2}={3}", hhmmss / 10000, (hhmmss / 100) % 100, hhmmss % 100, Jobs_.Values[j].GetDescription())
                    : string.Format("{0:D5}={1}", hhmmss, (int)Jobs_.Values[j]);
            }
            return ret;
        }
        /// <summary>
        /// 輸出Jobs_清單的字串結果.(通常用於UI顯示)
        /// </summary>
        public override string ToString() { return ToString(true); }

        public string PersistentString {
            get { return ToString(false); }
            set {
                // Assigning replaces the whole schedule rather than merging into it.
                Clear();
                string[] kvList = value.Split(new char[] { ',' });
                foreach (var kv in kvList) {
                    int idx = kv.IndexOf('=');
                    // An item with no '=' or an empty time part is skipped. So are items whose
                    // time is rejected by TryParseTime or whose job part is unknown to
                    // GetJobIndex.
                    if (idx > 0) {
                        int tm = Tools.TryParseTime(kv.Substring(0, idx), false);
                        if (tm >= 0) {
                            int jobIdx = BrokerTimeJobs.GetJobIndex(kv.Substring(idx+1));
                            if (jobIdx >= 0)
                                Add(tm, (BrokerTimeJob)jobIdx);
                        }
                    }
                }
            }
        }
    }//class BrokerTimeJobs
}//namespace Fenvivia
