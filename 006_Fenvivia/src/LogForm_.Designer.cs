namespace Fenvivia
{
    partial class LogForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            CloseLogFile();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lbLog = new System.Windows.Forms.ListBox();
            this.plControls = new System.Windows.Forms.Panel();
            this.edLogPath = new System.Windows.Forms.TextBox();
            this.lbLogPath = new System.Windows.Forms.Label();
            this.lbLogLines = new System.Windows.Forms.Label();
            this.btnCopyAll = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.plControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbLog
            // 
            this.lbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLog.FormattingEnabled = true;
            this.lbLog.HorizontalScrollbar = true;
            this.lbLog.ItemHeight = 12;
            this.lbLog.Location = new System.Drawing.Point(0, 31);
            this.lbLog.Name = "lbLog";
            this.lbLog.Size = new System.Drawing.Size(704, 148);
            this.lbLog.TabIndex = 0;
            // 
            // plControls
            // 
            this.plControls.Controls.Add(this.edLogPath);
            this.plControls.Controls.Add(this.lbLogPath);
            this.plControls.Controls.Add(this.lbLogLines);
            this.plControls.Controls.Add(this.btnCopyAll);
            this.plControls.Controls.Add(this.btnClear);
            this.plControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.plControls.Location = new System.Drawing.Point(0, 0);
            this.plControls.Name = "plControls";
            this.plControls.Size = new System.Drawing.Size(704, 31);
            this.plControls.TabIndex = 1;
            // 
            // edLogPath
            // 
            this.edLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edLogPath.Location = new System.Drawing.Point(409, 5);
            this.edLogPath.Name = "edLogPath";
            this.edLogPath.ReadOnly = true;
            this.edLogPath.Size = new System.Drawing.Size(290, 22);
            this.edLogPath.TabIndex = 3;
            // 
            // lbLogPath
            // 
            this.lbLogPath.AutoSize = true;
            this.lbLogPath.Location = new System.Drawing.Point(311, 10);
            this.lbLogPath.Name = "lbLogPath";
            this.lbLogPath.Size = new System.Drawing.Size(99, 12);
            this.lbLogPath.TabIndex = 2;
            this.lbLogPath.Text = "Log同步寫入檔案:";
            // 
            // lbLogLines
            // 
            this.lbLogLines.AutoSize = true;
            this.lbLogLines.Location = new System.Drawing.Point(178, 10);
            this.lbLogLines.Name = "lbLogLines";
            this.lbLogLines.Size = new System.Drawing.Size(99, 12);
            this.lbLogLines.TabIndex = 2;
            this.lbLogLines.Text = "Log最多保留行數:";
            // 
            // btnCopyAll
            // 
            this.btnCopyAll.Location = new System.Drawing.Point(81, 5);
            this.btnCopyAll.Name = "btnCopyAll";
            this.btnCopyAll.Size = new System.Drawing.Size(91, 23);
            this.btnCopyAll.TabIndex = 1;
            this.btnCopyAll.Text = "複製到剪貼簿";
            this.btnCopyAll.UseVisualStyleBackColor = true;
            this.btnCopyAll.Click += new System.EventHandler(this.btnCopyAll_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(3, 5);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 0;
            this.btnClear.Text = "清除 Log";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // LogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 180);
            this.Controls.Add(this.lbLog);
            this.Controls.Add(this.plControls);
            this.Name = "LogForm";
            this.Text = "Log";
            this.plControls.ResumeLayout(false);
            this.plControls.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ListBox lbLog;
        private System.Windows.Forms.Panel plControls;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnCopyAll;
        private System.Windows.Forms.Label lbLogPath;
        private System.Windows.Forms.Label lbLogLines;
        private System.Windows.Forms.TextBox edLogPath;
    }
}
