using System;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 編輯券商連線的定時作業清單, 每列一筆 "hh:mm:ss=作業說明".
    /// </summary>
    public partial class BrokerTimeJobDlg : Form
    {
        public BrokerTimeJobDlg()
        {
            InitializeComponent();
            foreach (BrokerTimeJob job in BrokerTimeJobs.AllJobs)
                this.colJob.Items.Add(Tools.GetDescription(job));
        }

        /// <summary>
        /// Takes the cell text (display or persisted form) and returns the edited list in display
        /// form, "09:30:00=重新連線,...", which BrokerTimeJobs.PersistentString reads back. Cancel
        /// returns the text unchanged.
        /// </summary>
        public string Execute(string timeJobsDesp)
        {
            BrokerTimeJobs jobs = new BrokerTimeJobs();
            jobs.PersistentString = timeJobsDesp ?? string.Empty;
            this.dgvTimeJobs.Rows.Clear();
            for (int i = 0; i < jobs.Count; i++)
            {
                int hhmmss = jobs.TimeHHMMSS[i];
                this.dgvTimeJobs.Rows.Add(FormatTime(hhmmss), Tools.GetDescription(jobs.Jobs[i]));
            }

            if (ShowDialog() != btnOK.DialogResult) return timeJobsDesp;

            // Rows with a bad time or no job are dropped; a second job at the same time is dropped by Add.
            jobs.Clear();
            foreach (DataGridViewRow row in this.dgvTimeJobs.Rows)
            {
                if (row.IsNewRow) continue;
                int hhmmss = Tools.TryParseTime(Tools.Object2String(row.Cells[colTime.Index]), false);
                int jobIdx = BrokerTimeJobs.GetJobIndex(Tools.Object2String(row.Cells[colJob.Index]));
                if (hhmmss >= 0 && jobIdx >= 0) jobs.Add(hhmmss, BrokerTimeJobs.AllJobs[jobIdx]);
            }
            return jobs.ToString();
        }

        static string FormatTime(int hhmmss)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hhmmss / 10000, (hhmmss / 100) % 100, hhmmss % 100);
        }

        private void dgvTimeJobs_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != colTime.Index) return;
            string value = Tools.Object2String(e.FormattedValue);
            if (value.Trim().Length > 0 && Tools.TryParseTime(value, false) < 0)
            {
                e.Cancel = true;
                MessageBox.Show("時間格式錯誤", colTime.HeaderText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dgvTimeJobs_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != colTime.Index) return;
            DataGridViewCell cell = this.dgvTimeJobs.Rows[e.RowIndex].Cells[e.ColumnIndex];
            int hhmmss = Tools.TryParseTime(Tools.Object2String(cell), false);
            if (hhmmss >= 0) cell.Value = FormatTime(hhmmss);
        }
    }
}
