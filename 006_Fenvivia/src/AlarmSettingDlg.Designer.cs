namespace Fenvivia
{
    partial class AlarmSettingDlg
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
            this.pnlAlarms = new System.Windows.Forms.Panel();
            this.gbNotify = new System.Windows.Forms.GroupBox();
            this.cbNotifyMSN = new System.Windows.Forms.CheckBox();
            this.cbNotifyAPP = new System.Windows.Forms.CheckBox();
            this.cbNotifySound = new System.Windows.Forms.CheckBox();
            this.edSoundFile = new System.Windows.Forms.TextBox();
            this.btnSoundFile = new System.Windows.Forms.Button();
            this.lbCurNotifyCount = new System.Windows.Forms.Label();
            this.edCurNotifyCount = new System.Windows.Forms.NumericUpDown();
            this.lbNotifyCountReject = new System.Windows.Forms.Label();
            this.edNotifyCountReject = new System.Windows.Forms.NumericUpDown();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbNotify.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edCurNotifyCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edNotifyCountReject)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlAlarms
            // 
            this.pnlAlarms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAlarms.Location = new System.Drawing.Point(0, 0);
            this.pnlAlarms.Name = "pnlAlarms";
            this.pnlAlarms.Size = new System.Drawing.Size(1060, 300);
            this.pnlAlarms.TabIndex = 0;
            // 
            // gbNotify
            // 
            this.gbNotify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.gbNotify.Controls.Add(this.cbNotifyMSN);
            this.gbNotify.Controls.Add(this.cbNotifyAPP);
            this.gbNotify.Controls.Add(this.cbNotifySound);
            this.gbNotify.Controls.Add(this.edSoundFile);
            this.gbNotify.Controls.Add(this.btnSoundFile);
            this.gbNotify.Controls.Add(this.lbCurNotifyCount);
            this.gbNotify.Controls.Add(this.edCurNotifyCount);
            this.gbNotify.Controls.Add(this.lbNotifyCountReject);
            this.gbNotify.Controls.Add(this.edNotifyCountReject);
            this.gbNotify.Location = new System.Drawing.Point(6, 306);
            this.gbNotify.Name = "gbNotify";
            this.gbNotify.Size = new System.Drawing.Size(870, 80);
            this.gbNotify.TabIndex = 1;
            this.gbNotify.TabStop = false;
            this.gbNotify.Text = "警示通知方式 (通知對象為委託參數中的 MSN / APP 設定)";
            // 
            // cbNotifyMSN
            // 
            this.cbNotifyMSN.AutoSize = true;
            this.cbNotifyMSN.Location = new System.Drawing.Point(12, 22);
            this.cbNotifyMSN.Name = "cbNotifyMSN";
            this.cbNotifyMSN.TabIndex = 0;
            this.cbNotifyMSN.Text = "MSN";
            this.cbNotifyMSN.UseVisualStyleBackColor = true;
            // 
            // cbNotifyAPP
            // 
            this.cbNotifyAPP.AutoSize = true;
            this.cbNotifyAPP.Location = new System.Drawing.Point(80, 22);
            this.cbNotifyAPP.Name = "cbNotifyAPP";
            this.cbNotifyAPP.TabIndex = 1;
            this.cbNotifyAPP.Text = "APP";
            this.cbNotifyAPP.UseVisualStyleBackColor = true;
            // 
            // cbNotifySound
            // 
            this.cbNotifySound.AutoSize = true;
            this.cbNotifySound.Location = new System.Drawing.Point(148, 22);
            this.cbNotifySound.Name = "cbNotifySound";
            this.cbNotifySound.TabIndex = 2;
            this.cbNotifySound.Text = "播放音效:";
            this.cbNotifySound.UseVisualStyleBackColor = true;
            // 
            // edSoundFile
            // 
            this.edSoundFile.Location = new System.Drawing.Point(240, 20);
            this.edSoundFile.Name = "edSoundFile";
            this.edSoundFile.Size = new System.Drawing.Size(580, 22);
            this.edSoundFile.TabIndex = 3;
            // 
            // btnSoundFile
            // 
            this.btnSoundFile.Location = new System.Drawing.Point(826, 19);
            this.btnSoundFile.Name = "btnSoundFile";
            this.btnSoundFile.Size = new System.Drawing.Size(32, 24);
            this.btnSoundFile.TabIndex = 4;
            this.btnSoundFile.Text = "...";
            this.btnSoundFile.UseVisualStyleBackColor = true;
            this.btnSoundFile.Click += new System.EventHandler(this.btnSoundFile_Click);
            // 
            // lbCurNotifyCount
            // 
            this.lbCurNotifyCount.AutoSize = true;
            this.lbCurNotifyCount.Location = new System.Drawing.Point(10, 52);
            this.lbCurNotifyCount.Name = "lbCurNotifyCount";
            this.lbCurNotifyCount.Text = "超過上限累計達幾次警示時才通知:";
            // 
            // edCurNotifyCount
            // 
            this.edCurNotifyCount.Location = new System.Drawing.Point(240, 49);
            this.edCurNotifyCount.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.edCurNotifyCount.Name = "edCurNotifyCount";
            this.edCurNotifyCount.Size = new System.Drawing.Size(70, 22);
            this.edCurNotifyCount.TabIndex = 5;
            // 
            // lbNotifyCountReject
            // 
            this.lbNotifyCountReject.AutoSize = true;
            this.lbNotifyCountReject.Location = new System.Drawing.Point(340, 52);
            this.lbNotifyCountReject.Name = "lbNotifyCountReject";
            this.lbNotifyCountReject.Text = "委託失敗每累計幾次通知一次:";
            // 
            // edNotifyCountReject
            // 
            this.edNotifyCountReject.Location = new System.Drawing.Point(540, 49);
            this.edNotifyCountReject.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.edNotifyCountReject.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.edNotifyCountReject.Name = "edNotifyCountReject";
            this.edNotifyCountReject.Size = new System.Drawing.Size(70, 22);
            this.edNotifyCountReject.TabIndex = 6;
            this.edNotifyCountReject.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(892, 340);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 32);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "儲存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(976, 340);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // AlarmSettingDlg
            // 
            this.ClientSize = new System.Drawing.Size(1060, 392);
            this.Controls.Add(this.pnlAlarms);
            this.Controls.Add(this.gbNotify);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Name = "AlarmSettingDlg";
            this.Text = "警示狀態及設定";
            this.gbNotify.ResumeLayout(false);
            this.gbNotify.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edCurNotifyCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edNotifyCountReject)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlAlarms;
        private System.Windows.Forms.GroupBox gbNotify;
        private System.Windows.Forms.CheckBox cbNotifyMSN;
        private System.Windows.Forms.CheckBox cbNotifyAPP;
        private System.Windows.Forms.CheckBox cbNotifySound;
        private System.Windows.Forms.TextBox edSoundFile;
        private System.Windows.Forms.Button btnSoundFile;
        private System.Windows.Forms.Label lbCurNotifyCount;
        private System.Windows.Forms.NumericUpDown edCurNotifyCount;
        private System.Windows.Forms.Label lbNotifyCountReject;
        private System.Windows.Forms.NumericUpDown edNotifyCountReject;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
    }
}
