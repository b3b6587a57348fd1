using System;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 問題回報: 填寫聯絡資料與問題描述後, 由 MailSender 壓縮 Log, 確認信件內容後寄出.
    /// </summary>
    public class LogUploadDlg : Form
    {
        /// <summary>
        /// Read by MailSender.zipFile, which skips the chart and quote logs for Almedor and CTA.
        /// </summary>
        public LayoutType tcLayout;
        private CommonSettings CommonSettings_;
        private string Caption_;
        private bool isOEM_;
        private MailSender MailSender_;
        private ShowMailDlg ShowMailDlg_ = new ShowMailDlg();

        public LogUploadDlg(CommonSettings commonSettings, LayoutType layout, string caption, bool isOEM)
        {
            InitializeComponent();
            this.CommonSettings_ = commonSettings;
            this.tcLayout = layout;
            this.Caption_ = caption;
            this.isOEM_ = isOEM;
            this.Text = caption + " Log上傳";
            // Item i is the name of enunCategoy value i, so SelectedIndex is the category.
            this.cbCategory.Items.AddRange(Enum.GetNames(typeof(enunCategoy)));
            // Enum.GetNames orders names by value. The index equals the value only while
            // enunCategoy runs 0, 1, 2… with no gaps.
            this.cbCategory.SelectedIndex = (int)enunCategoy.其他問題;
            this.MailSender_ = new MailSender(this);
        }

        /// <summary>
        /// Modal. A non-empty salerMail replaces the 營業員 text; the other fields keep what was
        /// typed last time.
        /// </summary>
        public void Excute(string salerMail)
        {
            if (!string.IsNullOrEmpty(salerMail))
            {
                this.edSalesperson.Text = salerMail;
            }
            ShowDialog();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // 姓名, 電話, e-mail 與問題描述必填; 營業員可空白.
            TextBox[] required = { edName, edTel, edMail, edDiscript };
            // This list must stay parallel to required, since an empty field is reported by the
            // label at the same index.
            Label[] captions = { lbName, lbTel, lbMail, lbDiscript };
            for (int i = 0; i < required.Length; i++)
            {
                // Text of only spaces counts as empty. The description is sent untrimmed, while
                // the other fields are trimmed.
                if (required[i].Text.Trim().Length == 0)
                {
                    MessageBox.Show("請輸入" + captions[i].Text, Caption_);
                    required[i].Focus();
                    return;
                }
            }
            MailSender_.setMailSender(edName.Text.Trim(), edTel.Text.Trim(), edMail.Text.Trim(), edSalesperson.Text.Trim(), cbCategory.SelectedIndex, edDiscript.Text,
                tcLayout, CommonSettings_, Caption_, MCTPList.None, this.Icon, isOEM_);
            // The log is zipped before the content is shown. Pressing 下一步 again after 修改 zips it
            // again.
            MailSender_.zipFile();
            // 修改 returns false and leaves this dialog open for editing.
            if (ShowMailDlg_.showMailContent(MailSender_, Caption_))
            {
                // Setting DialogResult closes the modal dialog only after this handler returns, so
                // sendMail still runs first.
                this.DialogResult = DialogResult.OK;
                MailSender_.sendMail();
            }
        }

        private void InitializeComponent()
        {
            this.lbName = new System.Windows.Forms.Label();
            this.edName = new System.Windows.Forms.TextBox();
            this.lbTel = new System.Windows.Forms.Label();
            this.edTel = new System.Windows.Forms.TextBox();
            this.lbMail = new System.Windows.Forms.Label();
            this.edMail = new System.Windows.Forms.TextBox();
            this.lbSalesperson = new System.Windows.Forms.Label();
            this.edSalesperson = new System.Windows.Forms.TextBox();
            this.lbCategory = new System.Windows.Forms.Label();
            this.cbCategory = new System.Windows.Forms.ComboBox();
            this.lbDiscript = new System.Windows.Forms.Label();
            this.edDiscript = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(12, 15);
            this.lbName.Name = "lbName";
            this.lbName.Text = "客戶名稱";
            // 
            // edName
            // 
            this.edName.Location = new System.Drawing.Point(90, 12);
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(250, 22);
            this.edName.TabIndex = 10;
            // 
            // lbTel
            // 
            this.lbTel.AutoSize = true;
            this.lbTel.Location = new System.Drawing.Point(12, 43);
            this.lbTel.Name = "lbTel";
            this.lbTel.Text = "連絡電話";
            // 
            // edTel
            // 
            this.edTel.Location = new System.Drawing.Point(90, 40);
            this.edTel.Name = "edTel";
            this.edTel.Size = new System.Drawing.Size(250, 22);
            this.edTel.TabIndex = 20;
            // 
            // lbMail
            // 
            this.lbMail.AutoSize = true;
            this.lbMail.Location = new System.Drawing.Point(12, 71);
            this.lbMail.Name = "lbMail";
            this.lbMail.Text = "e-mail";
            // 
            // edMail
            // 
            this.edMail.Location = new System.Drawing.Point(90, 68);
            this.edMail.Name = "edMail";
            this.edMail.Size = new System.Drawing.Size(250, 22);
            this.edMail.TabIndex = 30;
            // 
            // lbSalesperson
            // 
            this.lbSalesperson.AutoSize = true;
            this.lbSalesperson.Location = new System.Drawing.Point(12, 99);
            this.lbSalesperson.Name = "lbSalesperson";
            this.lbSalesperson.Text = "營業員";
            // 
            // edSalesperson
            // 
            this.edSalesperson.Location = new System.Drawing.Point(90, 96);
            this.edSalesperson.Name = "edSalesperson";
            this.edSalesperson.Size = new System.Drawing.Size(250, 22);
            this.edSalesperson.TabIndex = 40;
            // 
            // lbCategory
            // 
            this.lbCategory.AutoSize = true;
            this.lbCategory.Location = new System.Drawing.Point(12, 127);
            this.lbCategory.Name = "lbCategory";
            this.lbCategory.Text = "問題類型";
            // 
            // cbCategory
            // 
            this.cbCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCategory.Location = new System.Drawing.Point(90, 124);
            this.cbCategory.Name = "cbCategory";
            this.cbCategory.Size = new System.Drawing.Size(250, 20);
            this.cbCategory.TabIndex = 50;
            // 
            // lbDiscript
            // 
            this.lbDiscript.AutoSize = true;
            this.lbDiscript.Location = new System.Drawing.Point(12, 155);
            this.lbDiscript.Name = "lbDiscript";
            this.lbDiscript.Text = "問題描述";
            // 
            // edDiscript
            // 
            this.edDiscript.Location = new System.Drawing.Point(12, 172);
            this.edDiscript.Multiline = true;
            this.edDiscript.Name = "edDiscript";
            this.edDiscript.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.edDiscript.Size = new System.Drawing.Size(328, 110);
            this.edDiscript.TabIndex = 60;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(95, 292);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 70;
            this.btnSend.Text = "下一步";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(182, 292);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 80;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // LogUploadDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(352, 327);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.edName);
            this.Controls.Add(this.lbTel);
            this.Controls.Add(this.edTel);
            this.Controls.Add(this.lbMail);
            this.Controls.Add(this.edMail);
            this.Controls.Add(this.lbSalesperson);
            this.Controls.Add(this.edSalesperson);
            this.Controls.Add(this.lbCategory);
            this.Controls.Add(this.cbCategory);
            this.Controls.Add(this.lbDiscript);
            this.Controls.Add(this.edDiscript);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogUploadDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log上傳";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox edName;
        private System.Windows.Forms.Label lbTel;
        private System.Windows.Forms.TextBox edTel;
        private System.Windows.Forms.Label lbMail;
        private System.Windows.Forms.TextBox edMail;
        private System.Windows.Forms.Label lbSalesperson;
        private System.Windows.Forms.TextBox edSalesperson;
        private System.Windows.Forms.Label lbCategory;
        private System.Windows.Forms.ComboBox cbCategory;
        private System.Windows.Forms.Label lbDiscript;
        private System.Windows.Forms.TextBox edDiscript;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Button btnCancel;
    }
}
