namespace Fenvivia
{
    partial class BrokerConnectionsDlg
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgvConnections = new System.Windows.Forms.DataGridView();
            this.colEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colSelOCX = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colUserID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPassWD = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHostParam = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOtherParams1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOtherParams2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTestConn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.colTimeJob = new System.Windows.Forms.DataGridViewButtonColumn();
            this.lbAccount = new System.Windows.Forms.Label();
            this.lbDefAccountText = new System.Windows.Forms.Label();
            this.lbVerNormal = new System.Windows.Forms.Label();
            this.edApiLogPath = new System.Windows.Forms.TextBox();
            this.lbApiLogPath = new System.Windows.Forms.Label();
            this.gbReconn = new System.Windows.Forms.GroupBox();
            this.edReconnInterval = new System.Windows.Forms.NumericUpDown();
            this.lbReconnInterval = new System.Windows.Forms.Label();
            this.lbReconnTip = new System.Windows.Forms.Label();
            this.cbReconn = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnections)).BeginInit();
            this.gbReconn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edReconnInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgvConnections);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.lbAccount);
            this.splitContainer1.Panel2.Controls.Add(this.lbDefAccountText);
            this.splitContainer1.Panel2.Controls.Add(this.lbVerNormal);
            this.splitContainer1.Panel2.Controls.Add(this.edApiLogPath);
            this.splitContainer1.Panel2.Controls.Add(this.lbApiLogPath);
            this.splitContainer1.Panel2.Controls.Add(this.gbReconn);
            this.splitContainer1.Panel2.Controls.Add(this.btnSave);
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Size = new System.Drawing.Size(1005, 320);
            this.splitContainer1.SplitterDistance = 210;
            this.splitContainer1.TabIndex = 39;
            // 
            // dgvConnections
            // 
            this.dgvConnections.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConnections.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colEnabled,
            this.colSelOCX,
            this.colUserID,
            this.colPassWD,
            this.colHostParam,
            this.colOtherParams1,
            this.colOtherParams2,
            this.colTestConn,
            this.colTimeJob});
            this.dgvConnections.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvConnections.Location = new System.Drawing.Point(0, 0);
            this.dgvConnections.Name = "dgvConnections";
            this.dgvConnections.RowHeadersWidth = 25;
            this.dgvConnections.RowTemplate.Height = 24;
            this.dgvConnections.Size = new System.Drawing.Size(1005, 210);
            this.dgvConnections.TabIndex = 1;
            // 
            // colEnabled
            // 
            this.colEnabled.HeaderText = "啟用";
            this.colEnabled.Name = "colEnabled";
            this.colEnabled.Width = 40;
            // 
            // colSelOCX
            // 
            this.colSelOCX.HeaderText = "券商下單元件";
            this.colSelOCX.Name = "colSelOCX";
            this.colSelOCX.Width = 120;
            // 
            // colUserID
            // 
            this.colUserID.HeaderText = "登入代號";
            this.colUserID.Name = "colUserID";
            // 
            // colPassWD
            // 
            this.colPassWD.HeaderText = "登入密碼";
            this.colPassWD.Name = "colPassWD";
            this.colPassWD.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colHostParam
            // 
            this.colHostParam.HeaderText = "登入主機參數";
            this.colHostParam.Name = "colHostParam";
            this.colHostParam.Width = 150;
            // 
            // colOtherParams1
            // 
            this.colOtherParams1.HeaderText = "其它參數.1";
            this.colOtherParams1.Name = "colOtherParams1";
            // 
            // colOtherParams2
            // 
            this.colOtherParams2.HeaderText = "其它參數.2";
            this.colOtherParams2.Name = "colOtherParams2";
            this.colOtherParams2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colTestConn
            // 
            this.colTestConn.HeaderText = "登入測試";
            this.colTestConn.Name = "colTestConn";
            this.colTestConn.Width = 61;
            // 
            // colTimeJob
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.colTimeJob.DefaultCellStyle = dataGridViewCellStyle1;
            this.colTimeJob.HeaderText = "持續連線狀態的定時作業";
            this.colTimeJob.Name = "colTimeJob";
            this.colTimeJob.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTimeJob.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colTimeJob.Width = 200;
            // 
            // lbAccount
            // 
            this.lbAccount.AutoSize = true;
            this.lbAccount.Location = new System.Drawing.Point(108, 10);
            this.lbAccount.Name = "lbAccount";
            this.lbAccount.Size = new System.Drawing.Size(44, 12);
            this.lbAccount.TabIndex = 45;
            this.lbAccount.Text = "Account";
            // 
            // lbDefAccountText
            // 
            this.lbDefAccountText.AutoSize = true;
            this.lbDefAccountText.Location = new System.Drawing.Point(13, 10);
            this.lbDefAccountText.Name = "lbDefAccountText";
            this.lbDefAccountText.Size = new System.Drawing.Size(89, 12);
            this.lbDefAccountText.TabIndex = 44;
            this.lbDefAccountText.Text = "預設下單帳號：";
            // 
            // lbVerNormal
            // 
            this.lbVerNormal.AutoSize = true;
            this.lbVerNormal.Location = new System.Drawing.Point(461, 70);
            this.lbVerNormal.Name = "lbVerNormal";
            this.lbVerNormal.Size = new System.Drawing.Size(164, 12);
            this.lbVerNormal.TabIndex = 40;
            this.lbVerNormal.Text = "※ 大眾版僅支援啟用一個連線";
            // 
            // edApiLogPath
            // 
            this.edApiLogPath.Location = new System.Drawing.Point(461, 35);
            this.edApiLogPath.Name = "edApiLogPath";
            this.edApiLogPath.Size = new System.Drawing.Size(175, 22);
            this.edApiLogPath.TabIndex = 38;
            // 
            // lbApiLogPath
            // 
            this.lbApiLogPath.AutoSize = true;
            this.lbApiLogPath.Location = new System.Drawing.Point(459, 10);
            this.lbApiLogPath.Name = "lbApiLogPath";
            this.lbApiLogPath.Size = new System.Drawing.Size(119, 12);
            this.lbApiLogPath.TabIndex = 39;
            this.lbApiLogPath.Text = "元件測試時log檔路徑:";
            // 
            // gbReconn
            // 
            this.gbReconn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gbReconn.Controls.Add(this.edReconnInterval);
            this.gbReconn.Controls.Add(this.lbReconnInterval);
            this.gbReconn.Controls.Add(this.lbReconnTip);
            this.gbReconn.Controls.Add(this.cbReconn);
            this.gbReconn.Location = new System.Drawing.Point(6, 32);
            this.gbReconn.Name = "gbReconn";
            this.gbReconn.Size = new System.Drawing.Size(449, 67);
            this.gbReconn.TabIndex = 7;
            this.gbReconn.TabStop = false;
            this.gbReconn.Text = "斷線重連：";
            // 
            // edReconnInterval
            // 
            this.edReconnInterval.Location = new System.Drawing.Point(157, 17);
            this.edReconnInterval.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.edReconnInterval.Name = "edReconnInterval";
            this.edReconnInterval.Size = new System.Drawing.Size(43, 22);
            this.edReconnInterval.TabIndex = 32;
            // 
            // lbReconnInterval
            // 
            this.lbReconnInterval.AutoSize = true;
            this.lbReconnInterval.Location = new System.Drawing.Point(120, 22);
            this.lbReconnInterval.Name = "lbReconnInterval";
            this.lbReconnInterval.Size = new System.Drawing.Size(101, 12);
            this.lbReconnInterval.TabIndex = 31;
            this.lbReconnInterval.Text = "間隔：\u3000\u3000\u3000\u3000秒";
            // 
            // lbReconnTip
            // 
            this.lbReconnTip.AutoSize = true;
            this.lbReconnTip.Dock = System.Windows.Forms.DockStyle.Right;
            this.lbReconnTip.ForeColor = System.Drawing.Color.Red;
            this.lbReconnTip.Location = new System.Drawing.Point(249, 18);
            this.lbReconnTip.Name = "lbReconnTip";
            this.lbReconnTip.Size = new System.Drawing.Size(197, 24);
            this.lbReconnTip.TabIndex = 30;
            this.lbReconnTip.Text = "注意！重連時可能會造成倉位差異，\r\n您需自行評估及承擔可能的風險";
            // 
            // cbReconn
            // 
            this.cbReconn.AutoSize = true;
            this.cbReconn.Location = new System.Drawing.Point(6, 21);
            this.cbReconn.Name = "cbReconn";
            this.cbReconn.Size = new System.Drawing.Size(108, 16);
            this.cbReconn.TabIndex = 29;
            this.cbReconn.Text = "斷線重自動重連";
            this.cbReconn.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.Location = new System.Drawing.Point(660, 60);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 32);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "儲存";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(755, 60);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 32);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // BrokerConnectionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1005, 320);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrokerConnectionsDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "券商連線設定";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnections)).EndInit();
            this.gbReconn.ResumeLayout(false);
            this.gbReconn.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edReconnInterval)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgvConnections;
        private System.Windows.Forms.TextBox edApiLogPath;
        private System.Windows.Forms.Label lbApiLogPath;
        private System.Windows.Forms.GroupBox gbReconn;
        private System.Windows.Forms.NumericUpDown edReconnInterval;
        private System.Windows.Forms.Label lbReconnInterval;
        private System.Windows.Forms.Label lbReconnTip;
        private System.Windows.Forms.CheckBox cbReconn;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lbVerNormal;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colEnabled;
        private System.Windows.Forms.DataGridViewComboBoxColumn colSelOCX;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUserID;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPassWD;
        private System.Windows.Forms.DataGridViewTextBoxColumn colHostParam;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOtherParams1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOtherParams2;
        private System.Windows.Forms.DataGridViewButtonColumn colTestConn;
        private System.Windows.Forms.DataGridViewButtonColumn colTimeJob;
        private System.Windows.Forms.Label lbDefAccountText;
        private System.Windows.Forms.Label lbAccount;
    }
}
