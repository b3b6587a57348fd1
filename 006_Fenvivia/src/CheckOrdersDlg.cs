/*
 * Confirmation dialog for order actions, reusing one text box and two buttons. ExcuteCancel asks
 * whether to cancel a number of unfilled orders, with wording chosen by the trading center's
 * layout. ExcuteCloseOrder confirms a market close of a position, and ExcuteShowMessage shows a
 * one-button notice without blocking. reset restores the two-button layout before each question
 * and after Yes hides the dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Fenvivia
{
    public class CheckOrdersDlg : APDialogBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.RichTextBox txNotice;

        /// <summary>
        /// Needs btc_, which only the BaseTradingCenter constructor sets.
        /// </summary>
        private LayoutType layout_ {
            get { return btc_.Layout; }
        }
		
        private string caption_ = string.Empty;
        BaseTradingCenter btc_;
        public CheckOrdersDlg()
        {
            InitializeComponent();

            btnYes.Click += btnYes_ClickClose;
        }

        public CheckOrdersDlg(BaseTradingCenter btc)
        {
            InitializeComponent();

            // Besides setting DialogResult, Yes hides the dialog and resets its buttons.
            btnYes.Click += btnYes_ClickClose;
            btc_ = btc;
        }

        protected override void Dispose( bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing);
        }

        private void InitializeComponent()
        {
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.txNotice = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // lbWarning
            // 
            this.lbWarning.Enabled = false;
            this.lbWarning.Location = new System.Drawing.Point(0, 107);
            this.lbWarning.Visible = false;
            // 
            // btnYes
            // 
            this.btnYes.AutoSize = true;
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(47, 102);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 1;
            this.btnYes.Text = "取消委託";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            this.btnNo.AutoSize = true;
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(171, 102);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 23);
            this.btnNo.TabIndex = 2;
            this.btnNo.Text = "保留委託";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // txNotice
            // 
            this.txNotice.BackColor = System.Drawing.SystemColors.Control;
            this.txNotice.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txNotice.Font = new System.Drawing.Font("新細明體", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.txNotice.Location = new System.Drawing.Point(13, 12);
            this.txNotice.Name = "txNotice";
            this.txNotice.Size = new System.Drawing.Size(268, 84);
            this.txNotice.TabIndex = 4;
            this.txNotice.Text = "\"帳號：{0} \\n市價 {1} {2}口 商品\\n 將{3}現有部位，是否執行？\",";
            // 
            // CheckOrdersDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 134);
            this.ControlBox = false;
            this.Controls.Add(this.txNotice);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Name = "CheckOrdersDlg";
            this.ShowInTaskbar = false;
            this.Text = "CheckOrders";
            this.Controls.SetChildIndex(this.lbWarning, 0);
            this.Controls.SetChildIndex(this.btnYes, 0);
            this.Controls.SetChildIndex(this.btnNo, 0);
            this.Controls.SetChildIndex(this.txNotice, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public bool ExcuteCancel(int count  )
        {
            reset();
            btnYes.Text = "取消委託";
            btnNo.Text = "保留委託";
            try
            {
                // With no orders, no dialog is shown and false is returned.
                if (count > 0)
                {

                    string notice = String.Empty;
                    switch (layout_)
                    {
                        case LayoutType.CapitalOEM:
                            notice = String.Format("尚有{0}筆委託未成交，是否取消委託 ? 若選擇否，則保留的委託，將無法在群益MultiCharts內刪改，須至策略王或其他交易平台進行刪單或改價!", count);
                            btnYes.Text = "是";
                            btnNo.Text = "否";
                            break;
                        default:
                            notice = String.Format("尚有{0}筆委託未成交，是否取消委託？\n保留的委託，將無法在MultiCharts內刪改", count);
                            break;
                    }

                    txNotice.Text = notice;
                    // Colors red everything from the retained-orders sentence to the end; both
                    // notices contain that phrase.
                    txNotice.Select (notice.IndexOf("保留的委託"),notice.Length );
                    txNotice.SelectionColor = Color.Red;

                    return this.ShowDialog() == DialogResult.Yes;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown and the method returns true, the same as choosing to
                // cancel.
                MessageBox.Show(ex.Message);
                return true;
            }
        }

        public bool ExcuteCloseOrder(string account, string side, string orderStr, Int32 qty)
        {
            reset();

            // Substring(0, 2) uses the first two characters of orderStr, so the text needs at
            // least two.
            txNotice.Text = string.Format("帳號：{0} \n市價 {1} {2}口 商品\n 將{3}現有部位，是否執行？", account, side, qty, orderStr.Substring(0, 2));

            btnYes.Text = "是";
            btnNo.Text = "否";

            DialogResult dialogResult = this.ShowDialog ();
			
            if (dialogResult != DialogResult.Yes)
            {
                return false;
            }
            return true;
        }

        public void ExcuteShowMessage(string message)
        {
            // Modeless: Show returns at once. Yes moves to the middle and No is hidden until reset
            // runs on the Yes click.
            btnYes.Location = new Point(110, btnYes.Location.Y);
            btnNo.Enabled = false;
            btnNo.Visible = false;
            btnYes.Text = "確定";
            txNotice.Text = message;
            Show();
        }

        void btnYes_ClickClose(object sender, EventArgs e)
        {
            this.Hide();
            reset();
        }

        void reset()
        {
            // x = 47 matches the designer position of Yes.
            btnYes.Location = new Point(47, btnYes.Location.Y);
            btnNo.Enabled = true;
            btnNo.Visible = true;
        }
    }
}
