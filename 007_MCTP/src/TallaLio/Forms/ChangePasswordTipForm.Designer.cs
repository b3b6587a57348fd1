namespace TallaLioOEMMCTP64.Forms {
    partial class ChangePasswordTipForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lbTip = new System.Windows.Forms.Label();
            this.btnChange = new System.Windows.Forms.Button();
            this.btnLater = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbTip
            // 
            this.lbTip.Location = new System.Drawing.Point(12, 12);
            this.lbTip.Name = "lbTip";
            this.lbTip.Size = new System.Drawing.Size(300, 48);
            this.lbTip.TabIndex = 0;
            this.lbTip.Text = "您的密碼即將到期，為保障帳戶安全，請儘速至官網修改密碼。";
            // 
            // btnChange
            // 
            this.btnChange.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnChange.Location = new System.Drawing.Point(116, 68);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(95, 28);
            this.btnChange.TabIndex = 1;
            this.btnChange.Text = "立即修改密碼";
            this.btnChange.UseVisualStyleBackColor = true;
            // 
            // btnLater
            // 
            this.btnLater.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnLater.Location = new System.Drawing.Point(217, 68);
            this.btnLater.Name = "btnLater";
            this.btnLater.Size = new System.Drawing.Size(95, 28);
            this.btnLater.TabIndex = 2;
            this.btnLater.Text = "稍後再提醒";
            this.btnLater.UseVisualStyleBackColor = true;
            // 
            // ChangePasswordTipForm
            // 
            this.AcceptButton = this.btnChange;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnLater;
            this.ClientSize = new System.Drawing.Size(324, 108);
            this.Controls.Add(this.btnLater);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.lbTip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePasswordTipForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "密碼到期提醒";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbTip;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.Button btnLater;
    }
}
