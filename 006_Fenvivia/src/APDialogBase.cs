using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 對話盒共用底層: 底部的警示訊息 lbWarning, 子類別的 Designer 只設定其位置.
    /// </summary>
    public class APDialogBase : Form
    {
        protected System.Windows.Forms.Label lbWarning;

        public APDialogBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dialogs are kept and shown again, so each Execute starts by clearing the warning left
        /// from the previous showing.
        /// </summary>
        protected void BeforeExecute()
        {
            lbWarning.Text = string.Empty;
        }

        /// <summary>
        /// lbWarning is AutoSize, so its size follows the text; subclasses only set its position.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbWarning
            // 
            this.lbWarning.AutoSize = true;
            this.lbWarning.ForeColor = System.Drawing.Color.Red;
            this.lbWarning.Location = new System.Drawing.Point(0, 0);
            this.lbWarning.Name = "lbWarning";
            this.lbWarning.Size = new System.Drawing.Size(0, 12);
            this.lbWarning.TabIndex = 0;
            // 
            // APDialogBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbWarning);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "APDialogBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
