namespace Fenvivia
{
    partial class FtpUploadLogDlg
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
            this.labText = new System.Windows.Forms.Label();
            this.barProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labText
            // 
            this.labText.AutoSize = true;
            this.labText.Font = new System.Drawing.Font("新細明體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.labText.Location = new System.Drawing.Point(67, 9);
            this.labText.Name = "labText";
            this.labText.Size = new System.Drawing.Size(75, 15);
            this.labText.TabIndex = 0;
            this.labText.Text = "Log上傳中";
            // 
            // barProgress
            // 
            this.barProgress.Location = new System.Drawing.Point(12, 27);
            this.barProgress.Name = "barProgress";
            this.barProgress.Size = new System.Drawing.Size(192, 33);
            this.barProgress.TabIndex = 1;
            // 
            // FtpUploadLogDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(216, 64);
            this.Controls.Add(this.barProgress);
            this.Controls.Add(this.labText);
            this.Name = "FtpUploadLogDlg";
            this.Text = "Log上傳";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label labText;
        private System.Windows.Forms.ProgressBar barProgress;
    }
}
