namespace Fenvivia
{
    partial class BrokerConnectionTester2
    {
        /// <summary>
        /// 设计器所需的变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dgvSetAccount;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lbConnectstate;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SetDefaultAcc;
        private System.Windows.Forms.DataGridViewTextBoxColumn AvailableAccount;
        private System.Windows.Forms.TextBox tbNote;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvSetAccount = new System.Windows.Forms.DataGridView();
            this.SetDefaultAcc = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.AvailableAccount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lbConnectstate = new System.Windows.Forms.Label();
            this.tbNote = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSetAccount)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvSetAccount
            // 
            this.dgvSetAccount.AllowUserToAddRows = false;
            this.dgvSetAccount.AllowUserToDeleteRows = false;
            this.dgvSetAccount.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSetAccount.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SetDefaultAcc,
            this.AvailableAccount});
            this.dgvSetAccount.Location = new System.Drawing.Point(12, 70);
            this.dgvSetAccount.Name = "dgvSetAccount";
            this.dgvSetAccount.RowTemplate.Height = 24;
            this.dgvSetAccount.Size = new System.Drawing.Size(351, 150);
            this.dgvSetAccount.TabIndex = 0;
            // 
            // SetDefaultAcc
            // 
            this.SetDefaultAcc.HeaderText = "設為預設帳號";
            this.SetDefaultAcc.Name = "SetDefaultAcc";
            // 
            // AvailableAccount
            // 
            this.AvailableAccount.HeaderText = "可用帳號";
            this.AvailableAccount.Name = "AvailableAccount";
            this.AvailableAccount.Width = 190;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(92, 232);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "儲存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(208, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lbConnectstate
            // 
            this.lbConnectstate.AutoSize = true;
            this.lbConnectstate.Location = new System.Drawing.Point(12, 9);
            this.lbConnectstate.Name = "lbConnectstate";
            this.lbConnectstate.Size = new System.Drawing.Size(80, 12);
            this.lbConnectstate.TabIndex = 4;
            this.lbConnectstate.Text = "連線測試狀態:";
            // 
            // tbNote
            // 
            this.tbNote.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbNote.Location = new System.Drawing.Point(12, 30);
            this.tbNote.Multiline = true;
            this.tbNote.Name = "tbNote";
            this.tbNote.ReadOnly = true;
            this.tbNote.Size = new System.Drawing.Size(355, 40);
            this.tbNote.TabIndex = 5;
            this.tbNote.Text = "請選擇預設下單帳號，若主圖未設定下單帳號時，將以此帳號下單";
            // 
            // BrokerConnectionTester2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 267);
            this.Controls.Add(this.tbNote);
            this.Controls.Add(this.lbConnectstate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.dgvSetAccount);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrokerConnectionTester2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BrokerConnectionTest2";
            ((System.ComponentModel.ISupportInitialize)(this.dgvSetAccount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
