/*
 * A dialog that reports the result of sending a mail through a MailSender and lets the user
 * cancel, close, retry or go back to editing. The caller drives it with setState, which rewrites
 * the message and the button captions and positions. The stored State then decides what each
 * button does: during Sending, btnCancel asks the sender to cancel; in any other state it closes
 * the dialog. btnReWrite is shown only for Cancel and Error. It reopens the upload dialog for
 * Cancel or resends for Error, then closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 新增郵件紀錄的傳送結果 
    /// </summary>
    public class SendingLogDlg : Form
    {
        /// <summary>
        /// The last state passed to setState; both click handlers branch on it.
        /// </summary>
        enuMailState State;
        /// <summary>
        /// Set only by the two-argument constructor; the result texts read mailID and ServicerName
        /// from it, and the buttons call back into it.
        /// </summary>
        MailSender ms;

         /// <summary>
        /// 傳送郵件結果
        /// </summary>
        public SendingLogDlg()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 傳送郵件結果
        /// </summary>
        /// <param name="title">視窗標題</param>
        public SendingLogDlg(MailSender m, string title)
        {
            InitializeComponent();
            ms = m;
            this.Text = title;
        }

        /// <summary>
        /// 傳送狀態控制
        /// </summary>
        /// <param name="state">傳送狀態</param>
        public void setState(enuMailState state)
        {
            setState(state, "");
        }

        /// <summary>
        /// 顯示錯誤狀態
        /// </summary>
        /// <param name="strError">錯誤訊息</param>
        public void setState(enuMailState state, string strError)
        {
            // Raised on every state change so the new result is not left behind other windows.
            this.BringToFront();
            this.State = state;
            switch (state)
            {
                case enuMailState.Sending:
                  rtxtSendResult.Text = "傳送中........";

                  this.btnCancel.Text = "取消";
                  // Centres btnCancel horizontally: x = Width/2 - buttonWidth/2 in integer
                  // division, so a 300-wide form and a 75-wide button give 150 - 37 = 113; the Y
                  // position and size stay unchanged.
                  this.btnCancel.SetBounds(this.Width / 2 - this.btnCancel.Size.Width / 2, btnCancel.Location.Y, btnCancel.Size.Width, btnCancel.Size.Height);
                  // Only one button is offered while sending, so retry is hidden until a Cancel or
                  // Error state.
                  this.btnReWrite.Visible = false;
                break;

                case enuMailState.Susses:   //傳送完成
                    this.rtxtSendResult.Text = string.Format("傳送成功，請用郵件單號{0}\n向{1}查詢處理結果 ", this.ms.mailID, this.ms.ServicerName);

                    this.btnCancel.Text = "關閉";
                    this.btnCancel.SetBounds(this.Width / 2 - this.btnCancel.Size.Width / 2, btnCancel.Location.Y, btnCancel.Size.Width, btnCancel.Size.Height);
                    this.btnReWrite.Visible = false;

                    break;
                case enuMailState.Cancel:   //取消傳送
                    this.rtxtSendResult.Text = string.Format("[{0}] 取消傳送", ms.mailID);
                    this.btnCancel.Text = "關閉";
                    this.btnReWrite.Text = "重新填寫";
                    this.btnCancel.SetBounds(162, 92, btnCancel.Size.Width, btnCancel.Size.Height);    //依顯示資訊不同 對話盒大小會不同 因此要重新設置"取消按鍵"的位置  
                    this.btnReWrite.Visible = true;

                    break;

                case enuMailState.Error:        //傳送失敗
                    rtxtSendResult.Text = string.Format("[{0}]傳送失敗\n{1} ", ms.mailID, strError);
                    btnCancel.Text = "關閉";
                    btnReWrite.Text = "重新傳送";
                    btnCancel.SetBounds(162, 92, btnCancel.Size.Width, btnCancel.Size.Height);    //依顯示資訊不同 對話盒大小會不同 因此要重新設置"取消按鍵"的位置  
                    btnReWrite.Visible = true;
                    break;
            }
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // While sending, the button only asks the sender to cancel and leaves the dialog open.
            if (this.State == enuMailState.Sending)
            {
                ms.sendCancel();
            }
            else
            {
                this.Close();
            }
        }

        private void btnReWrite_Click(object sender, EventArgs e)
        {
            if (State == enuMailState.Cancel)
            {
                // Invoke runs the delegate synchronously on the dialog's UI thread, so the upload
                // dialog call returns before Close below.
                this.Invoke(new MethodInvoker(delegate()
                {
                    ms.callUploadDlg();
                }));

            }
            else if (State == enuMailState.Error)
            {
                this.Invoke(new MethodInvoker(delegate()
                {
                    ms.sendMail();
                }));

            }
            // Closes in every state, including when neither branch above matched.
            this.Close();
        }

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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnReWrite = new System.Windows.Forms.Button();
            this.rtxtSendResult = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(162, 94);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnReWrite
            // 
            this.btnReWrite.Location = new System.Drawing.Point(45, 94);
            this.btnReWrite.Name = "btnReWrite";
            this.btnReWrite.Size = new System.Drawing.Size(75, 23);
            this.btnReWrite.TabIndex = 3;
            this.btnReWrite.Text = "重新輸入";
            this.btnReWrite.UseVisualStyleBackColor = true;
            this.btnReWrite.Click += new System.EventHandler(this.btnReWrite_Click);
            // 
            // rtxtSendResult
            // 
            this.rtxtSendResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtxtSendResult.BackColor = System.Drawing.Color.White;
            this.rtxtSendResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtxtSendResult.Font = new System.Drawing.Font("新細明體", 11F);
            this.rtxtSendResult.Location = new System.Drawing.Point(18, 16);
            this.rtxtSendResult.Name = "rtxtSendResult";
            this.rtxtSendResult.Size = new System.Drawing.Size(247, 55);
            this.rtxtSendResult.TabIndex = 4;
            this.rtxtSendResult.Text = "";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.rtxtSendResult);
            this.panel1.Location = new System.Drawing.Point(-1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(283, 84);
            this.panel1.TabIndex = 5;
            // 
            // SendingLogDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(282, 129);
            this.Controls.Add(this.btnReWrite);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "SendingLogDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SendingLogDlg";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnReWrite;
        private System.Windows.Forms.RichTextBox rtxtSendResult;
        private System.Windows.Forms.Panel panel1;
    }
}
