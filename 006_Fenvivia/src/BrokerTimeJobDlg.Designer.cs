namespace Fenvivia
{
    partial class BrokerTimeJobDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.dgvTimeJobs = new System.Windows.Forms.DataGridView();
            this.colTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colJob = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.lbTip = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTimeJobs)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvTimeJobs
            // 
            this.dgvTimeJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvTimeJobs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTimeJobs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTime,
            this.colJob});
            this.dgvTimeJobs.Location = new System.Drawing.Point(6, 6);
            this.dgvTimeJobs.Name = "dgvTimeJobs";
            this.dgvTimeJobs.RowHeadersWidth = 25;
            this.dgvTimeJobs.RowTemplate.Height = 24;
            this.dgvTimeJobs.Size = new System.Drawing.Size(402, 200);
            this.dgvTimeJobs.TabIndex = 0;
            this.dgvTimeJobs.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvTimeJobs_CellValidating);
            this.dgvTimeJobs.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTimeJobs_CellEndEdit);
            // 
            // colTime
            // 
            this.colTime.HeaderText = "時間(hh:mm:ss)";
            this.colTime.Name = "colTime";
            this.colTime.Width = 110;
            // 
            // colJob
            // 
            this.colJob.HeaderText = "定時作業";
            this.colJob.Name = "colJob";
            this.colJob.Width = 240;
            // 
            // lbTip
            // 
            this.lbTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbTip.AutoSize = true;
            this.lbTip.Location = new System.Drawing.Point(6, 218);
            this.lbTip.Name = "lbTip";
            this.lbTip.Text = "同一時間只保留一項作業, 按 Del 刪除選取列";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(252, 212);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 26);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "確定";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(333, 212);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            // 
            // BrokerTimeJobDlg
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(414, 244);
            this.Controls.Add(this.dgvTimeJobs);
            this.Controls.Add(this.lbTip);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrokerTimeJobDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "持續連線狀態的定時作業";
            ((System.ComponentModel.ISupportInitialize)(this.dgvTimeJobs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvTimeJobs;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTime;
        private System.Windows.Forms.DataGridViewComboBoxColumn colJob;
        private System.Windows.Forms.Label lbTip;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
