/*
 * Holds the parts of an order-alarm feature: a sound player that plays a file on a background
 * worker, and limit, running-count and notification settings. Each of the three setting classes
 * round-trips through a comma-separated PersistentString. AlarmDGV shows limits beside current
 * values and parses edits as unsigned numbers. It passes changes to the current count and total
 * quantity on to an AlarmNumbers object. Painting turns a current-value cell pink once it reaches
 * the limit in the column to its right.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace Fenvivia
{
    class BackgroundPlayer : BackgroundWorker
    {
        private SoundPlayer Player_ = new SoundPlayer();
        bool IsPlaying_ = false;
        public Exception PlayException;

        public BackgroundPlayer()
        {
            this.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// Runs on the worker thread after RunWorkerAsync. PlaySync blocks until the sound ends or
        /// Stop halts the player, and any error is kept in PlayException instead of being thrown.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                Player_.PlaySync();
            }
            catch (Exception ex) 
            {
                PlayException = ex;
            }
            IsPlaying_ = false;
        }

        public bool Play(String soundLocation)
        {
            // While a sound is playing, a new request is dropped but still reported as success, so
            // the file in progress is not replaced.
            if (IsPlaying_) return true;
            PlayException = null;
            try
            {
                Player_.SoundLocation = soundLocation;
                IsPlaying_ = true;
                // If setting the location or starting the worker fails, e.g. when the worker is
                // still busy, Play returns false with the error in PlayException.
                RunWorkerAsync();
                return true;
            }
            catch (Exception ex)
            {
                IsPlaying_ = false;
                PlayException = ex;
                return false;
            }
        }

        public void Stop()
        {
            // Stopping the player ends PlaySync so the worker can finish. CancelAsync only raises
            // the cancellation flag.
            Player_.Stop();
            CancelAsync();
            IsPlaying_ = false;
        }


    }

    // 下單異常警示上限區
    class AlarmLimitNumber
    {
        public bool IsEnabled;
        public uint MaxCount;
        public uint MaxTotalQty;
        public uint MaxRejCount;
        public uint MaxSingleQty;
        public bool IsClrDaily = true;
        public bool IsClrStartAT;
        public string PersistentString
        {
            get
            {
                // Seven fields in the order Enabled, MaxCount, MaxTotalQty, MaxRejCount,
                // MaxSingleQty, ClrDaily, ClrStartAT, with flags written as Y or N, e.g.
                // Y,10,50,3,5,Y,N.
                return String.Format("{0},{1},{2},{3},{4},{5},{6}", IsEnabled?"Y":"N", MaxCount, MaxTotalQty, MaxRejCount, MaxSingleQty, IsClrDaily?"Y":"N", IsClrStartAT?"Y":"N");
            }
            set
            {
                string[] props = value.Split(',');
                // With fewer than seven parts, every field is left unchanged. A number that fails
                // to parse becomes 0, and a flag is true only when its part starts with Y.
                if (props.Length < 7) return;
                IsEnabled = props[0].Length > 0 && props[0][0] == 'Y';
                uint.TryParse(props[1], out MaxCount);
                uint.TryParse(props[2], out MaxTotalQty);
                uint.TryParse(props[3], out MaxRejCount);
                uint.TryParse(props[4], out MaxSingleQty);
                IsClrDaily = props[5].Length > 0 && props[5][0] == 'Y';
                IsClrStartAT = props[6].Length > 0 && props[6][0] == 'Y';
            }
        }
    }


    // 下單異常警示目前次數區
    class AlarmCurrentNumber
    {
        public uint Count;
        public uint TotalQty;
        public uint RejCount;

        public void ClrTo0()
        {
            Count = 0;
            TotalQty = 0;
            RejCount = 0;
        }

        public uint AddCount(int count)
        {
            // A negative delta can lower the count but never below zero, e.g. Count 3 with
            // AddCount(-5) gives -2, which is clamped to 0.
            if ((count += (int)Count) < 0) count = 0;
            return Count = (uint)count;
        }
        public uint AddTotalQty(int qty)
        {
            // Same clamping at zero as AddCount, applied to the total quantity.
            if ((qty += (int)TotalQty) < 0) qty = 0;
            return TotalQty = (uint)qty;
        }
        public uint AddRejCount(int rejcount)
        {
            // Same clamping at zero as AddCount, applied to the rejection count.
            if ((rejcount += (int)RejCount) < 0) rejcount = 0;
            return RejCount = (uint)rejcount;
        }
        public string PersistentString
        {
            get
            {
                return String.Format("{0},{1},{2}", Count, TotalQty, RejCount);
            }
            set
            {
                string[] props = value.Split(',');
                // With fewer than three parts the counts stay as they were; parts that fail to
                // parse become 0.
                if (props.Length < 3) return;
                uint.TryParse(props[0], out Count);
                uint.TryParse(props[1], out TotalQty);
                uint.TryParse(props[2], out RejCount);
            }
        }
    }


    // 設定通知方式..等
    class AlarmSetting
    {
        public uint CurNotifyCount; // 目前達累計幾次警示時才提示
        /// <summary>
        /// Kept at least 1 by the setter, which replaces a stored 0 with 1.
        /// </summary>
        public uint NotifyCountReject = 1;
        public bool IsNotifyMSN;
        public bool IsNotifySMS;
        public bool IsNotifyAPP;
        public bool IsNotifySound;
        public string NotifySoundFile;
        public string PersistentString
        {
            get
            {
                // The order is CurNotifyCount, NotifyCountReject, MSN, SMS, Sound, APP, then the
                // sound file. The setter reads the flags back in the same order, with Sound before
                // APP.
                return String.Format("{0},{1},{2},{3},{4},{5},{6}", CurNotifyCount, NotifyCountReject, IsNotifyMSN?"Y":"N", IsNotifySMS?"Y":"N", IsNotifySound?"Y":"N", IsNotifyAPP?"Y":"N", NotifySoundFile);
            }
            set
            {
                string[] props = value.Split(',');
                // Six parts are enough. The sound file path is read only when a seventh part is
                // present; otherwise the current value is kept.
                if (props.Length < 6) return;
                uint.TryParse(props[0], out CurNotifyCount);
                uint.TryParse(props[1], out NotifyCountReject);
                if (NotifyCountReject <= 0) NotifyCountReject = 1;
                IsNotifyMSN = props[2].Length > 0 && props[2][0] == 'Y';
                IsNotifySMS = props[3].Length > 0 && props[3][0] == 'Y';
                IsNotifySound = props[4].Length > 0 && props[4][0] == 'Y';
                IsNotifyAPP = props[5].Length > 0 && props[5][0] == 'Y';
                if (props.Length > 6) NotifySoundFile = props[6];
            }
        }
    }

    // 警示上限設定和目前狀態畫面
    class AlarmDGV : DataGridView
    {
        public DataGridViewCheckBoxColumn colAlarmEnabled = new DataGridViewCheckBoxColumn();
        public DataGridViewTextBoxColumn colAlarmName = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colCurCount = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colMaxCount = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colCurTotalQty = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colMaxTotalQty = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colMaxSingleQty = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colCurRejCount = new DataGridViewTextBoxColumn();
        public DataGridViewTextBoxColumn colMaxRejCount = new DataGridViewTextBoxColumn();
        public DataGridViewCheckBoxColumn colClrDaily = new DataGridViewCheckBoxColumn();
        public DataGridViewCheckBoxColumn colClrStartAT = new DataGridViewCheckBoxColumn();

        public AlarmDGV(Control parent, string alarmNameHeaderText, AlarmNumbers alarmNumbers)
        {
            // Builds the columns first, then sets the caller's name header over the default one
            // and docks the grid into parent.
            Initialize();
            this.colAlarmName.HeaderText = alarmNameHeaderText;
            this.Parent = parent;
            this.AlarmNumbers_ = alarmNumbers;
        }
        /// <summary>
        /// Receives the edited current count and total quantity, keyed by the row's alarm name.
        /// </summary>
        private AlarmNumbers AlarmNumbers_;

        void Initialize()
        {
            // 設定DataGridView基本資料並填滿上層容器
            this.colAlarmEnabled.Frozen = true;
            this.colAlarmEnabled.HeaderText = "啟用\n警示";
            this.colAlarmEnabled.Width = 52;

            this.colAlarmName.Frozen = true;
            this.colAlarmName.HeaderText = "名稱";
            this.colAlarmName.Width = 200;

            // One shared style shades both the current-count and current-total-quantity columns
            // gray.
            DataGridViewCellStyle backgroundStyle = new DataGridViewCellStyle { BackColor = Color.FromArgb(224, 224, 224) };
            this.colCurCount.DefaultCellStyle = backgroundStyle;
            this.colCurCount.HeaderText = "現在累計\n次數";
            this.colCurCount.Width = 80;

            this.colMaxCount.HeaderText = "累計次數\n上限";
            this.colMaxCount.Width = 80;

            this.colCurTotalQty.DefaultCellStyle = backgroundStyle;
            this.colCurTotalQty.HeaderText = "現在累計\n口數";
            this.colCurTotalQty.Width = 80;

            this.colMaxTotalQty.HeaderText = "累計口數\n上限";
            this.colMaxTotalQty.Width = 80;

            this.colMaxSingleQty.HeaderText = "單筆口數\n上限";
            this.colMaxSingleQty.Width = 80;

            this.colCurRejCount.HeaderText = "現在拒絕\n次數";
            this.colCurRejCount.Width = 80;
            
            this.colMaxRejCount.HeaderText = "累計拒絕\n上限";
            this.colMaxRejCount.Width = 80;
            
            this.colClrDaily.HeaderText = "每日00:00\n歸零";
            this.colClrDaily.Width = 80;
            
            this.colClrStartAT.HeaderText = "重起[自動交易]時\n歸零";
            this.colClrStartAT.Width = 120;

            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            // This order, not the declaration order, fixes the column indices. Each current-value
            // column is followed by its limit: CurCount then MaxCount, CurTotalQty then
            // MaxTotalQty, CurRejCount then MaxRejCount. OnCellPainting depends on that pairing.
            this.Columns.AddRange(new DataGridViewColumn[] { this.colAlarmEnabled, this.colAlarmName, this.colCurCount, this.colMaxCount, this.colCurTotalQty, this.colMaxTotalQty, this.colCurRejCount, this.colMaxRejCount, this.colMaxSingleQty, this.colClrDaily, this.colClrStartAT });
            this.Dock = DockStyle.Fill;
            this.RowHeadersWidth = 20;
            this.RowTemplate.Height = 24;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            // Whatever ReadOnly is set to on the grid, the name column is kept read-only
            // afterwards.
            this.colAlarmName.ReadOnly = true;
        }

        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            // Only text cells are parsed; checkbox columns keep their bool values.
            if (Columns[e.ColumnIndex] is DataGridViewTextBoxColumn)
            {
                DataGridViewRow dgvr = Rows[e.RowIndex];
                DataGridViewCell dgvc = dgvr.Cells[e.ColumnIndex];
                uint meVal;
                // The cell ends up holding a uint or null, e.g. 12 stays 12 while abc or -1 clears
                // the cell. In those cases meVal is 0, and that 0 is what gets passed on below.
                if (uint.TryParse(Tools.Object2String(dgvc), out meVal)) dgvc.Value = meVal;
                else dgvc.Value = null;

                // 將修改後的目前次數/口數同步給 AlarmNumbers_
                if (e.ColumnIndex == AlarmSettingDlg.colidxCurCount) AlarmNumbers_.SetCurCount(Tools.Object2String(dgvr.Cells[AlarmSettingDlg.colidxAlarmName]), meVal);
                else if (e.ColumnIndex == AlarmSettingDlg.colidxCurTotalQty) AlarmNumbers_.SetCurTotalQty(Tools.Object2String(dgvr.Cells[AlarmSettingDlg.colidxAlarmName]), meVal);
            }
            base.OnCellEndEdit(e);
        }
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // Mono parses the typed text with the converter of the cell's uint value, which refuses a non-number where
            // .NET's grid keeps the text: the cell takes the text and the edit ends, so that OnCellEndEdit checks it.
            this.CurrentCell.Value = this.CurrentCell.EditedFormattedValue;
            this.EndEdit();
        }
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // 目前值達到上限時, 改顏色標示顯眼些
            if (e.RowIndex >= 0 && (e.ColumnIndex == AlarmSettingDlg.colidxCurCount || e.ColumnIndex == AlarmSettingDlg.colidxCurTotalQty || e.ColumnIndex == AlarmSettingDlg.colidxCurRejCount))
            {
                DataGridViewRow dgvr = this.Rows[e.RowIndex];
                // Compares against the next column, which holds the matching limit, e.g. a current
                // value of 5 against a limit of 5 paints pink, while 4 against 5 does not.
                if (Tools.Object2<uint>(dgvr.Cells[e.ColumnIndex]) >= Tools.Object2<uint>(dgvr.Cells[e.ColumnIndex + 1]))
                {
                    e.CellStyle.BackColor = Color.LightPink;
                }
            }
            base.OnCellPainting(e);
        }
    }
}
