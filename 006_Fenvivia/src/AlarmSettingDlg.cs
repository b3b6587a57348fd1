using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Fenvivia
{
    /// <summary>
    /// 每個委託參數模組的警示上限, 目前累計值, 及通知方式; 存在 CommonRegKey\Alarm 下.
    /// </summary>
    class AlarmNumbers
    {
        public class Item
        {
            public readonly AlarmLimitNumber Limit = new AlarmLimitNumber();
            public readonly AlarmCurrentNumber Current = new AlarmCurrentNumber();
        }

        private SortedList<string, Item> Items_ = new SortedList<string, Item>();
        public readonly AlarmSetting Setting = new AlarmSetting();
        private string RegKey_;
        private int ClrYYYYMMDD_;

        public IList<string> Names { get { return Items_.Keys; } }

        public Item Fetch(string name)
        {
            Item item;
            // Any name not yet known gets a new empty Item here, and Save then writes it out, so a
            // lookup also registers the name.
            if (!Items_.TryGetValue(name, out item)) Items_.Add(name, item = new Item());
            return item;
        }

        /// <summary>
        /// Keeps only the given names, adding the missing ones.
        /// </summary>
        public void Retain(ICollection<string> names)
        {
            // Walks backwards because RemoveAt shifts every later index down by one.
            for (int i = Items_.Count - 1; i >= 0; i--)
                if (!names.Contains(Items_.Keys[i])) Items_.RemoveAt(i);
            foreach (string name in names) Fetch(name);
        }

        public void SetCurCount(string name, uint count)
        {
            // Saved after the lock is released; Save takes the same lock again.
            lock (this) Fetch(name).Current.Count = count;
            SaveCurrent();
        }

        public void SetCurTotalQty(string name, uint qty)
        {
            lock (this) Fetch(name).Current.TotalQty = qty;
            SaveCurrent();
        }

        /// <summary>
        /// On the first call of a new day, clears the current numbers of the items marked 每日歸零.
        /// </summary>
        public bool ClrDaily()
        {
            int today = Tools.GetTodayYYYYMMDD();
            lock (this)
            {
                // ClrDate is stored with the current numbers, so after a restart on the same day
                // nothing is cleared a second time.
                if (ClrYYYYMMDD_ == today) return false;
                ClrYYYYMMDD_ = today;
                foreach (Item item in Items_.Values)
                    if (item.Limit.IsClrDaily) item.Current.ClrTo0();
            }
            SaveCurrent();
            return true;
        }

        public void Load(string regKey)
        {
            // Set before any read, so Save still writes when the key is missing or a read fails.
            RegKey_ = regKey + "\\Alarm";
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegKey_))
                {
                    // A missing key keeps the defaults: empty setting, no items, ClrDate 0.
                    if (rk == null) return;
                    string str = string.Empty;
                    if (Tools.GetRegistryKeyValue(rk, "Setting", ref str)) Setting.PersistentString = str;
                    Tools.GetRegistryKeyValue(rk, "ClrDate", ref ClrYYYYMMDD_);
                    using (RegistryKey rkLimit = rk.OpenSubKey("Limit"))
                        if (rkLimit != null)
                            foreach (string name in rkLimit.GetValueNames())
                                if (Tools.GetRegistryKeyValue(rkLimit, name, ref str)) Fetch(name).Limit.PersistentString = str;
                    using (RegistryKey rkCurrent = rk.OpenSubKey("Current"))
                        if (rkCurrent != null)
                            foreach (string name in rkCurrent.GetValueNames())
                                if (Tools.GetRegistryKeyValue(rkCurrent, name, ref str)) Fetch(name).Current.PersistentString = str;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty string on success and an error message otherwise.
        /// </summary>
        public string Save()
        {
            return Save(true);
        }

        public string SaveCurrent()
        {
            return Save(false);
        }

        private string Save(bool isLimits)
        {
            // Until Load has run there is no key, and saving reports success without writing.
            if (RegKey_ == null) return string.Empty;
            string err;
            try
            {
                lock (this)
                {
                    // The subtrees are deleted first so that names dropped by Retain do not stay
                    // in the registry. SaveCurrent leaves Limit and Setting as they are stored.
                    if (isLimits) Registry.CurrentUser.DeleteSubKeyTree(RegKey_ + "\\Limit", false);
                    Registry.CurrentUser.DeleteSubKeyTree(RegKey_ + "\\Current", false);
                    using (RegistryKey rk = Tools.CreateSubKey(RegKey_, out err))
                    {
                        if (rk != null)
                        {
                            if (isLimits) Tools.SetRegistryKeyValue(rk, "Setting", Setting.PersistentString);
                            Tools.SetRegistryKeyValue(rk, "ClrDate", ClrYYYYMMDD_);
                            // A null resource in using is allowed, so the current numbers are
                            // written without a Limit key.
                            using (RegistryKey rkLimit = isLimits ? rk.CreateSubKey("Limit") : null)
                            using (RegistryKey rkCurrent = rk.CreateSubKey("Current"))
                                foreach (KeyValuePair<string, Item> kv in Items_)
                                {
                                    if (rkLimit != null) Tools.SetRegistryKeyValue(rkLimit, kv.Key, kv.Value.Limit.PersistentString);
                                    Tools.SetRegistryKeyValue(rkCurrent, kv.Key, kv.Value.Current.PersistentString);
                                }
                            return string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            // Reached when Tools.CreateSubKey gives no key (err holds its message) or when a
            // registry call throws.
            return "Cannot save AlarmNumbers: " + err;
        }
    }

    /// <summary>
    /// 警示狀態及設定: counts each strategy's orders, quantities and rejects, rejects new orders
    /// past an enabled limit, and notifies by MSN / APP / sound.
    /// </summary>
    public partial class AlarmSettingDlg : Form
    {
        // Column indices of AlarmDGV; they follow the order of its Columns.AddRange.
        public const int colidxAlarmName = 1;
        /// <summary>
        /// The limit columns sit in between, at 3, 5 and 7, in the order InitControls passes to
        /// Rows.Add.
        /// </summary>
        public const int colidxCurCount = 2;
        public const int colidxCurTotalQty = 4;
        public const int colidxCurRejCount = 6;

        private BaseTradingCenter TradingCenter_;
        private AlarmNumbers AlarmNumbers_ = new AlarmNumbers();
        private AlarmDGV dgvAlarms;
        private BackgroundPlayer Player_ = new BackgroundPlayer();
        private uint AlarmTimes_;

        public AlarmSettingDlg(BaseTradingCenter tradingCenter)
        {
            InitializeComponent();
            this.TradingCenter_ = tradingCenter;
            this.dgvAlarms = new AlarmDGV(this.pnlAlarms, "委託參數名稱", AlarmNumbers_);
            this.dgvAlarms.colAlarmName.ReadOnly = true;
            this.dgvAlarms.colCurRejCount.ReadOnly = true;
            // The grid gets rows only on showing or through UpdateOrderMods; Load fills the
            // numbers alone.
            AlarmNumbers_.Load(tradingCenter.CommonRegKey);
        }

        /// <summary>
        /// One row per strategy; items of strategies no longer present are dropped.
        /// </summary>
        public void UpdateOrderMods(IList<TraderStrategy> strategies)
        {
            List<string> names = new List<string>();
            foreach (TraderStrategy strategy in strategies) names.Add(strategy.StrategyName);
            lock (AlarmNumbers_) AlarmNumbers_.Retain(names);
            InvokeUI(InitControls);
        }

        public void APTraderStart(string strategyName)
        {
            lock (AlarmNumbers_)
            {
                AlarmNumbers.Item item = AlarmNumbers_.Fetch(strategyName);
                // Only strategies marked 清除 on start are reset; the others keep their numbers and
                // nothing is saved.
                if (!item.Limit.IsClrStartAT) return;
                item.Current.ClrTo0();
            }
            AfterCurrentChanged(strategyName);
        }

        /// <summary>
        /// Counts the order, or, when the strategy's alarm is enabled and the order would pass a
        /// limit, leaves it uncounted and returns the reason in msgReject.
        /// </summary>
        public void CheckAlarm(APTrader trader, APOrder apOrder, out string msgReject)
        {
            msgReject = string.Empty;
            // The day rollover is checked before each order, so the limits count from the first
            // order of the day.
            if (AlarmNumbers_.ClrDaily()) InvokeUI(delegate { UpdateCurrentRows(null); });
            string name = trader.Strategy.StrategyName;
            // A negative OrigQuantity counts as 0 lots, e.g. -3 becomes 0.
            uint qty = (uint)Math.Max(0, apOrder.OrigQuantity);
            // AlarmNumbers locks on itself, so this is the same monitor its methods take; re-entry
            // by the same thread is allowed.
            lock (AlarmNumbers_)
            {
                AlarmNumbers.Item item = AlarmNumbers_.Fetch(name);
                AlarmLimitNumber limit = item.Limit;
                AlarmCurrentNumber cur = item.Current;
                if (limit.IsEnabled)
                {
                    // The first limit passed gives the reason. Count uses >= because this order
                    // would be one more: with MaxCount 5 and Count 5 it is rejected, and MaxCount
                    // 0 rejects every order while enabled. TotalQty 8 + 3 passes a limit of 10; 8
                    // + 2 does not.
                    if (qty > limit.MaxSingleQty)
                        msgReject = string.Format("單筆口數 {0} 超過上限 {1}", qty, limit.MaxSingleQty);
                    else if (cur.Count >= limit.MaxCount)
                        msgReject = string.Format("累計次數已達上限 {0}", limit.MaxCount);
                    else if (cur.TotalQty + qty > limit.MaxTotalQty)
                        msgReject = string.Format("累計口數 {0} + {1} 超過上限 {2}", cur.TotalQty, qty, limit.MaxTotalQty);
                    else if (cur.RejCount >= limit.MaxRejCount)
                        msgReject = string.Format("累計拒絕次數已達上限 {0}", limit.MaxRejCount);
                }
                // Accepted orders are counted even when the alarm is disabled.
                if (msgReject.Length == 0)
                {
                    cur.AddCount(1);
                    cur.AddTotalQty((int)qty);
                }
            }
            if (msgReject.Length > 0)
            {
                msgReject = string.Format("下單異常警示[{0}]: {1}", name, msgReject);
                // Only every CurNotifyCount-th alarm is sent out.
                if (++AlarmTimes_ >= AlarmNumbers_.Setting.CurNotifyCount)
                {
                    AlarmTimes_ = 0;
                    Notify(trader.Strategy, msgReject);
                }
                // A rejected order changes no number, so nothing is saved or redrawn.
                return;
            }
            AfterCurrentChanged(name);
        }

        public void UpdateReject(APTrader trader, APOrder apOrder)
        {
            string name = trader.Strategy.StrategyName;
            uint rejCount;
            lock (AlarmNumbers_) rejCount = AlarmNumbers_.Fetch(name).Current.AddRejCount(1);
            AfterCurrentChanged(name);
            // With NotifyCountReject 3, notifies at the 3rd, 6th, ... reject. The dialog control
            // keeps the saved value at least 1.
            if (rejCount % AlarmNumbers_.Setting.NotifyCountReject == 0)
                Notify(trader.Strategy, string.Format("下單異常警示[{0}]: 委託失敗累計 {1} 次, {2}", name, rejCount, apOrder.LastMessage));
        }

        private void Notify(TraderStrategy strategy, string msg)
        {
            AlarmSetting setting = AlarmNumbers_.Setting;
            TradingCenter_.WriteLogMsg(MessageLevel.Warning, msg);
            if (setting.IsNotifyMSN) TradingCenter_.SendNotifyMSN(strategy, msg);
            if (setting.IsNotifyAPP) TradingCenter_.SendNotifyAPP(strategy, msg);
            // Sound plays only with a file set; a failed play is logged, not raised.
            if (setting.IsNotifySound && !string.IsNullOrEmpty(setting.NotifySoundFile) && !Player_.Play(setting.NotifySoundFile))
                TradingCenter_.WriteLogMsg(MessageLevel.Error, "警示音效播放失敗: " + Player_.PlayException.Message);
        }

        private void AfterCurrentChanged(string name)
        {
            // A save error is only logged; the grid is refreshed either way.
            string err = AlarmNumbers_.SaveCurrent();
            if (err.Length > 0) TradingCenter_.WriteLogMsg(MessageLevel.Error, err);
            InvokeUI(delegate { UpdateCurrentRows(name); });
        }

        /// <summary>
        /// Orders come from other threads; the grid is updated on the form's thread once it has one.
        /// </summary>
        private void InvokeUI(MethodInvoker action)
        {
            // Without a handle the grid is updated on the calling thread. BeginInvoke returns
            // without waiting.
            if (this.IsHandleCreated && this.InvokeRequired) this.BeginInvoke(action);
            else action();
        }

        /// <summary>
        /// Refreshes the current-value cells of one strategy (all with null), leaving the limit
        /// cells as the user may be editing them.
        /// </summary>
        private void UpdateCurrentRows(string name)
        {
            foreach (DataGridViewRow row in this.dgvAlarms.Rows)
            {
                string rowName = Tools.Object2String(row.Cells[colidxAlarmName]);
                if (name != null && rowName != name) continue;
                lock (AlarmNumbers_)
                {
                    AlarmCurrentNumber cur = AlarmNumbers_.Fetch(rowName).Current;
                    row.Cells[colidxCurCount].Value = cur.Count;
                    row.Cells[colidxCurTotalQty].Value = cur.TotalQty;
                    row.Cells[colidxCurRejCount].Value = cur.RejCount;
                }
            }
        }

        private void InitControls()
        {
            // Rows follow Names, which a SortedList keeps in ascending name order.
            this.dgvAlarms.Rows.Clear();
            lock (AlarmNumbers_)
            {
                foreach (string name in AlarmNumbers_.Names)
                {
                    AlarmNumbers.Item item = AlarmNumbers_.Fetch(name);
                    AlarmLimitNumber limit = item.Limit;
                    AlarmCurrentNumber cur = item.Current;
                    // Values are boxed as uint, the type AlarmDGV reads back with Tools.Object2<uint>.
                    this.dgvAlarms.Rows.Add(limit.IsEnabled, name, cur.Count, limit.MaxCount, cur.TotalQty, limit.MaxTotalQty,
                        cur.RejCount, limit.MaxRejCount, limit.MaxSingleQty, limit.IsClrDaily, limit.IsClrStartAT);
                }
                AlarmSetting setting = AlarmNumbers_.Setting;
                this.cbNotifyMSN.Checked = setting.IsNotifyMSN;
                this.cbNotifyAPP.Checked = setting.IsNotifyAPP;
                this.cbNotifySound.Checked = setting.IsNotifySound;
                this.edSoundFile.Text = setting.NotifySoundFile;
                // NumericUpDown throws when Value falls outside Minimum..Maximum, so stored values
                // are clamped, e.g. 20000 shows as 9999.
                this.edCurNotifyCount.Value = Math.Min(this.edCurNotifyCount.Maximum, setting.CurNotifyCount);
                this.edNotifyCountReject.Value = Math.Max(this.edNotifyCountReject.Minimum, Math.Min(this.edNotifyCountReject.Maximum, setting.NotifyCountReject));
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Each showing starts from the stored values, so edits left unsaved are dropped.
            if (this.Visible)
            {
                // Cleared before InitControls so that a new day shows zeros.
                AlarmNumbers_.ClrDaily();
                InitControls();
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close only hides the window, which lives as long as the trading center.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                // Hiding raises OnVisibleChanged, which reloads only on showing.
                this.Visible = false;
            }
            base.OnFormClosing(e);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited so its value is read below.
            this.dgvAlarms.EndEdit();
            lock (AlarmNumbers_)
            {
                foreach (DataGridViewRow row in this.dgvAlarms.Rows)
                {
                    // Only the limit cells are read back; current cells typed over in the grid are
                    // not saved.
                    AlarmLimitNumber limit = AlarmNumbers_.Fetch(Tools.Object2String(row.Cells[colidxAlarmName])).Limit;
                    limit.IsEnabled = Tools.Object2<bool>(row.Cells[this.dgvAlarms.colAlarmEnabled.Index]);
                    limit.MaxCount = Tools.Object2<uint>(row.Cells[this.dgvAlarms.colMaxCount.Index]);
                    limit.MaxTotalQty = Tools.Object2<uint>(row.Cells[this.dgvAlarms.colMaxTotalQty.Index]);
                    limit.MaxRejCount = Tools.Object2<uint>(row.Cells[this.dgvAlarms.colMaxRejCount.Index]);
                    limit.MaxSingleQty = Tools.Object2<uint>(row.Cells[this.dgvAlarms.colMaxSingleQty.Index]);
                    limit.IsClrDaily = Tools.Object2<bool>(row.Cells[this.dgvAlarms.colClrDaily.Index]);
                    limit.IsClrStartAT = Tools.Object2<bool>(row.Cells[this.dgvAlarms.colClrStartAT.Index]);
                }
                AlarmSetting setting = AlarmNumbers_.Setting;
                setting.IsNotifyMSN = this.cbNotifyMSN.Checked;
                setting.IsNotifyAPP = this.cbNotifyAPP.Checked;
                setting.IsNotifySound = this.cbNotifySound.Checked;
                setting.NotifySoundFile = this.edSoundFile.Text.Trim();
                setting.CurNotifyCount = (uint)this.edCurNotifyCount.Value;
                setting.NotifyCountReject = (uint)this.edNotifyCountReject.Value;
            }
            string err = AlarmNumbers_.Save();
            if (err.Length > 0) TradingCenter_.WriteLogMsg(MessageLevel.Error, err);
            // The dialog hides even when saving failed; the error is only logged.
            this.Visible = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        private void btnSoundFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "音效檔 (*.wav)|*.wav";
                dlg.FileName = this.edSoundFile.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK) this.edSoundFile.Text = dlg.FileName;
            }
        }
    }
}
