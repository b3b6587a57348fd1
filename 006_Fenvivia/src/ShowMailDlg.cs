/*
 * Shows a mail's ID and content read-only in a modal dialog with a caller-given title, and reports
 * which button closed it.
 */
using System;
using System.Windows.Forms;

namespace Fenvivia
{
    public partial class ShowMailDlg : Form
    {
        public ShowMailDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the dialog closed with OK, the result of button1. btnRewrite, or
        /// closing the window, gives false.
        /// </summary>
        public bool  showMailContent( MailSender ms , string title)
        {
            txtMailID.Text = ms.mailID;
            rtxtMailContent.Text = ms.mailContent.ToString();
            this.Text = title;

            ShowDialog();
            if (DialogResult == DialogResult.OK)
                return true;
            else
                return false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
