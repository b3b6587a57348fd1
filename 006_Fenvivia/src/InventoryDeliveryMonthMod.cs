/*
 * Stores roll-over records, each giving a start date, a roll-over date and the delivery month that
 * applies from then on. The records are kept sorted by delivery month, then roll-over date, then
 * start date. GetTodayDeliveryMonth walks the records against the local clock to pick the month in
 * effect now. GetRollOverDeliveryMonth finds the record after a given month, and
 * GetRollOverDeliveryMonthByDate finds a record by its roll-over date. PersistentString converts
 * the list to and from pipe- and comma-separated text, and InventoryDeliveryMonthMods holds named
 * instances of this class.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
    /// <summary>
    /// 可切換交割月格式:
    /// 依換月記錄(起始日, 換月日, 交割月)決定各日期應使用的交割月。
    /// </summary>
    public class InventoryDeliveryMonthMod : IMod
    {
        private List<InventoryDeliveryMonthRec> Recs_ = new List<InventoryDeliveryMonthRec>();
        /// <summary>
        /// 用來指定小時，在此時間之後若切換日為此日則使用切換日。
        /// <para>不用來判斷 現行交易日之交割月設定。</para>
        /// </summary>
        public int LastRollOrverHHMM;   
        /// <summary>
        ///  當 Symbol.Name 記錄的交割月小於 "按照mod可查得的現在交割月" 時:
        ///    1. true: 則強迫依 mod 變更該 Symbol.Name 之交割月符號。
        ///        false: 則只提出 DeliveryMonthUpdated 事件, 但不更改來宣告交割月，將變更交割月的問題留到回補中或 UI 處理.
        /// </summary>
        public bool isResetSymbolYYMM;


        public void Clear() { this.Recs_.Clear(); }
        /// <summary>
        /// The list is sorted after every append, so the lookups that walk it in order see
        /// ascending delivery months.
        /// </summary>
        public void AddRange(IEnumerable<InventoryDeliveryMonthRec> recs) {
            this.Recs_.AddRange(recs);
            this.Recs_.Sort();
        }
        public int Count { get { return this.Recs_.Count; } }
        public InventoryDeliveryMonthRec this[int idx] { get { return Recs_[idx]; } }

        /// <summary>
        /// 查詢今日(system time)的交割月
        /// </summary>
        /// <param name="deliveryYYYYMM">指定交割月日期, 若此函式回傳 false 則為 0.</param>
        /// <param name="rollOverHHMM">如果還沒查到，且遇到當天切換交割月的情況，則傳回此時間(含rollOverHHMM)之後應該使用的交割月。</param>
        /// <returns>如果有正確查到才進行的修改。</returns>
        public bool GetTodayDeliveryMonth(out int deliveryYYYYMM, int rollOverHHMM)
        {
            DateTime dtNow = DateTime.Now;
            int currYYYYMMDD = dtNow.Year * 10000 + dtNow.Month * 100 + dtNow.Day;
            deliveryYYYYMM = 0;
            int idx = -1;
            int lastidx = Recs_.Count - 1;
            int chkDate;
            foreach (InventoryDeliveryMonthRec rec in Recs_) {
                ++idx;
                // The effective switch date is the start date if set, otherwise the roll-over
                // date.
                chkDate = rec.NewStartYYYYMMDD_ != 0 ? rec.NewStartYYYYMMDD_ : rec.RollOverYYYYMMDD_;
                // Once today is past the last record's switch date, that record's month applies.
                if (idx == lastidx && currYYYYMMDD > chkDate) {
                    deliveryYYYYMM = rec.NewDeliveryYYYYMM_;
                    return true;
                }
                if (currYYYYMMDD == chkDate) {
                    // On the switch day, a start date switches at once, while a roll-over date
                    // switches only once the local time as HHMM reaches rollOverHHMM; for example,
                    // 13:45 gives 1345, which passes 1330 but not 1400.
                    if (rec.NewStartYYYYMMDD_ != 0 || dtNow.Hour * 100 + dtNow.Minute >= rollOverHHMM) {
                        deliveryYYYYMM = rec.NewDeliveryYYYYMM_;
                        return true;
                    }
                }
                // Today is before this switch, or on it but before the time, so the previous
                // record's month applies; the first record has no predecessor and yields false.
                // With switch days A < B, a day between them passes A and returns A's month when
                // it reaches B.
                if (currYYYYMMDD <= chkDate) {
                    if (idx == 0) {
                        return false;   // 似乎有問題，應該一開始加的地方就會出錯才對。
                    }
                    deliveryYYYYMM = Recs_[idx - 1].NewDeliveryYYYYMM_;
                    return true;
                }
            }
            // Reached only when the list is empty, since the last record always returns in one of
            // the branches above.
            return false;
        }

        /// <param name="mthRec">當找到了,則為找到之記錄; 當沒找到,則為預設值(各欄位為 0)</param>
        /// <returns>true: 有找到; false: 沒有; 若沒有定義任何交割月, 則傳送 false.</returns>
        public bool GetRollOverDeliveryMonth(int inventoryDeliveryYYYYMM, out InventoryDeliveryMonthRec mthRec)
        {
            // Returns the record after the first one whose month equals the input, which is the
            // next month in sort order; a match on the last record finds nothing. An input earlier
            // than the first record's month yields the first record.
            int cnt = this.Recs_.Count;
            if (cnt > 0) {
                int idx = -1;
                foreach (InventoryDeliveryMonthRec rec in this.Recs_) {
                    ++idx;
                    if (rec.NewDeliveryYYYYMM_ == inventoryDeliveryYYYYMM) {
                        // This second increment makes idx point at the following record.
                        if (++idx >= cnt)
                            break;
                        mthRec = this.Recs_[idx];
                        return true;
                    }
                }
                if (inventoryDeliveryYYYYMM < this.Recs_[0].NewDeliveryYYYYMM_) {
                    mthRec = this.Recs_[0];
                    return true;
                }
            }
            mthRec = new InventoryDeliveryMonthRec();
            return false;
        }

        /// <summary>
        /// 依換日日期給出下次使用的月份。
        /// 目前只根據換月日判斷, 不再根據 startTDayYYYYMMDD ~ endTDayYYYYMMDD
        /// </summary>
        /// <param name="rollOverYYYYMMDD">輸入目前的換月日</param>
        public bool GetRollOverDeliveryMonthByDate(int rollOverYYYYMMDD, out InventoryDeliveryMonthRec mthRec)
        {
            int cnt = this.Recs_.Count;
            if (cnt > 0) {
                int idx = 0;
                // Returns the matching record itself, not the next one, and the first match wins.
                foreach (InventoryDeliveryMonthRec rec in this.Recs_) {
                    if (rec.RollOverYYYYMMDD_ == rollOverYYYYMMDD) {
                        mthRec = this.Recs_[idx];
                        return true;
                    }
                    ++idx;
                }
            }
            mthRec = new InventoryDeliveryMonthRec();
            return false;
        }


        public string PersistentString
        {
            get {
                string res = string.Empty;
                int cnt = 0;
                foreach (InventoryDeliveryMonthRec rec in this.Recs_) {
                    if (++cnt != 1)
                        res += "|";
                    // Each record becomes "start,rollover,month", and records are joined by '|'.
                    res += string.Format("{0},{1},{2}", rec.NewStartYYYYMMDD_, rec.RollOverYYYYMMDD_, rec.NewDeliveryYYYYMM_);
                }
                return res;
            }
            set {
                // Replaces all records. Entries with fewer than three fields or a non-integer
                // field are skipped, extra fields are ignored, and an empty string yields no
                // records. rec is a struct, so Add stores a copy, and a later entry that parses
                // fully overwrites all three fields before it is added.
                this.Recs_.Clear();
                InventoryDeliveryMonthRec rec = new InventoryDeliveryMonthRec();
                string[] items = value.Split('|');
                string[] subitems;
                foreach (string item in items) {
                    subitems = item.Split(',');
                    if (subitems.Length >= 3
                        && int.TryParse(subitems[0], out rec.NewStartYYYYMMDD_)
                        && int.TryParse(subitems[1], out rec.RollOverYYYYMMDD_)
                        && int.TryParse(subitems[2], out rec.NewDeliveryYYYYMM_)) {
                        this.Recs_.Add(rec);
                    }
                }
                this.Recs_.Sort();
            }
        }
    }

    public class InventoryDeliveryMonthMods : ModsBase<InventoryDeliveryMonthMod>
    {
        public InventoryDeliveryMonthMods() : base() { }
        public InventoryDeliveryMonthMods(InventoryDeliveryMonthMods src) : base(src) { }
        /// <summary>
        /// Copies through the ModsBase copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new InventoryDeliveryMonthMods(this);
        }
        public bool Add(string modName, InventoryDeliveryMonthMod mod)
        {
            // Returns true whenever Mods_.Add returns normally.
            this.Mods_.Add(modName, mod);
            return true;
        } 
    }

    /// <summary>
    /// 只管交割月，不管換月日期。
    /// 但可以設定 NewStartYYYYMMDD_ 預選點，先做為下一交割月，直到真正達到 RollOverYYYYMMDD_ 再換月。
    /// 
    /// </summary>
    public struct InventoryDeliveryMonthRec : IComparable<InventoryDeliveryMonthRec>, IComparable
    {
        /// <summary>
        /// 交割月 rollover by date: if non-zero, the month switches on this date. If 0, by time: RollOverYYYYMMDD_ plus the roll-over time.
        /// </summary>
        public int NewStartYYYYMMDD_;
        /// <summary>
        /// 交割月 rollover by date, if NewStartYYYYMMDD_==0 則是時間交換法，要指定一個確認切換的日期
        /// </summary>
        public int RollOverYYYYMMDD_;
        public int NewDeliveryYYYYMM_;


        #region IComparable<InventoryDeliveryMonthRec> 成員
        /// <summary>
        /// 先比交割月, 再比換月日(RollOverYYYYMMDD_), 最後比起始日(NewStartYYYYMMDD_).
        /// </summary>
        public int CompareTo(InventoryDeliveryMonthRec other)
        {
            // Ties on delivery month are broken by roll-over date, then by start date.
            int res = this.NewDeliveryYYYYMM_.CompareTo(other.NewDeliveryYYYYMM_);
            if (res == 0 && (res = this.RollOverYYYYMMDD_.CompareTo(other.RollOverYYYYMMDD_)) == 0)
                res = this.NewStartYYYYMMDD_.CompareTo(other.NewStartYYYYMMDD_);
            return res;
        }
        public int CompareTo(Object obj)
        {
            // Any other object, null included, makes this record compare as greater.
            if (obj is InventoryDeliveryMonthRec) 
                return this.CompareTo((InventoryDeliveryMonthRec)obj);
            return 1;
        }
        #endregion
    }
}
