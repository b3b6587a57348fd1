namespace Fenvivia
{
    partial class ShowMailDlg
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

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.btnRewrite = new System.Windows.Forms.Button();
            this.labMailID = new System.Windows.Forms.Label();
            this.txtMailID = new System.Windows.Forms.TextBox();
            this.labMailCOntent1 = new System.Windows.Forms.Label();
            this.rtxtMailContent = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(72, 289);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "傳送";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnRewrite
            // 
            this.btnRewrite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRewrite.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnRewrite.Location = new System.Drawing.Point(199, 289);
            this.btnRewrite.Name = "btnRewrite";
            this.btnRewrite.Size = new System.Drawing.Size(75, 23);
            this.btnRewrite.TabIndex = 1;
            this.btnRewrite.Text = "修改";
            this.btnRewrite.UseVisualStyleBackColor = true;
            this.btnRewrite.Click += new System.EventHandler(this.button2_Click);
            // 
            // labMailID
            // 
            this.labMailID.AutoSize = true;
            this.labMailID.Font = new System.Drawing.Font("新細明體", 12F);
            this.labMailID.Location = new System.Drawing.Point(20, 26);
            this.labMailID.Name = "labMailID";
            this.labMailID.Size = new System.Drawing.Size(72, 16);
            this.labMailID.TabIndex = 2;
            this.labMailID.Text = "郵件ID：";
            // 
            // txtMailID
            // 
            this.txtMailID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMailID.Location = new System.Drawing.Point(98, 27);
            this.txtMailID.Name = "txtMailID";
            this.txtMailID.ReadOnly = true;
            this.txtMailID.Size = new System.Drawing.Size(119, 15);
            this.txtMailID.TabIndex = 3;
            // 
            // labMailCOntent1
            // 
            this.labMailCOntent1.AutoSize = true;
            this.labMailCOntent1.Font = new System.Drawing.Font("新細明體", 12F);
            this.labMailCOntent1.Location = new System.Drawing.Point(12, 55);
            this.labMailCOntent1.Name = "labMailCOntent1";
            this.labMailCOntent1.Size = new System.Drawing.Size(88, 16);
            this.labMailCOntent1.TabIndex = 4;
            this.labMailCOntent1.Text = "上傳內容：";
            // 
            // rtxtMailContent
            // 
            this.rtxtMailContent.BackColor = System.Drawing.Color.White;
            this.rtxtMailContent.Location = new System.Drawing.Point(13, 83);
            this.rtxtMailContent.Name = "rtxtMailContent";
            this.rtxtMailContent.ReadOnly = true;
            this.rtxtMailContent.Size = new System.Drawing.Size(320, 199);
            this.rtxtMailContent.TabIndex = 5;
            this.rtxtMailContent.Text = "";
            // 
            // ShowMailDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 324);
            this.Controls.Add(this.rtxtMailContent);
            this.Controls.Add(this.labMailCOntent1);
            this.Controls.Add(this.txtMailID);
            this.Controls.Add(this.labMailID);
            this.Controls.Add(this.btnRewrite);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "ShowMailDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SendLogDlg";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnRewrite;
        private System.Windows.Forms.Label labMailID;
        private System.Windows.Forms.TextBox txtMailID;
        private System.Windows.Forms.Label labMailCOntent1;
        private System.Windows.Forms.RichTextBox rtxtMailContent;
    }
}
