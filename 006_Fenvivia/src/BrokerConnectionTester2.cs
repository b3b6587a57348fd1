/*
 * Runs a modal connection test against a broker API and lets the user pick a default order account
 * from the accounts the connection reports. Execute creates the connection, hooks its state event
 * and the grid events, starts connecting, then blocks in ShowDialog. While the dialog is open,
 * TestConn_ConnectionStateChanged updates the status text and refills the grid, and the checkbox
 * handlers keep at most one row ticked. Save or Cancel set the account and isSetAccount fields and
 * close the form. Execute then copies them out through defAccout and isSetAccount_, disconnects
 * and disposes the connection.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Fenvivia
{
    public partial class BrokerConnectionTester2 : Form
    {
        /// <summary>
        /// Set only by the two buttons. Saving with row 0 ticked counts as set with an empty
        /// account, which lets callers tell an explicit "no default" apart from no choice at all.
        /// </summary>
        bool isSetAccount; // 是否已設帳號
        string account = string.Empty;
        /// <summary>
        /// Compared with each AccRec.AccKey when the grid is filled, so the account chosen earlier
        /// starts out ticked.
        /// </summary>
        string currentAccount = string.Empty; // 之前已設定的帳戶

        public BrokerConnectionTester2()
        {
            InitializeComponent();
        }

        public bool Execute(BrokerConnectionCreaters.Creater creater, BrokerConnectionParam param, string apiLogPath, ref string defAccout, out bool isSetAccount_)
        {
            // A failure to create the log folder is ignored, and connecting goes ahead with the
            // same path.
            try { System.IO.Directory.CreateDirectory(apiLogPath); }
            catch { }
            bool connectResult = false;
            this.Text = creater.ApiName_ + " 連線測試";
            tbNote.Text = "請選擇預設下單帳號，若主圖未設定下單帳號時，將以此帳號下單";
            // 清空畫面上的資料
            while (dgvSetAccount.Rows.Count > 0)
            {
                // Rows are removed from the top until only the new-row placeholder, if any, is
                // left, since that row cannot be removed.
                if (!dgvSetAccount.Rows[0].IsNewRow) dgvSetAccount.Rows.RemoveAt(0);
                else break;
            }
            currentAccount = String.IsNullOrEmpty(defAccout) ? String.Empty : defAccout;
            BrokerConnection testConn = creater.Creater_.CreateBrokerConnection(param, null);
            testConn.ConnectionStateChanged += new BrokerConnectionStateChangedEvent(TestConn_ConnectionStateChanged);
            // Committing on the dirty state makes CellValueChanged fire as soon as a checkbox is
            // clicked, rather than only when the cell loses focus.
            dgvSetAccount.CurrentCellDirtyStateChanged += new EventHandler(dgvSetAccount_CurrentCellDirtyStateChanged);
            dgvSetAccount.CellValueChanged += new DataGridViewCellEventHandler(dgvSetAccount_CellValueChanged);
            testConn.ConnectToBroker(apiLogPath);
            // 彈出連線測試視窗
            this.ShowDialog();
            // ShowDialog returns only after the form closes, so connectResult_ now holds the
            // outcome of the last state change seen.
            connectResult = connectResult_;
            testConn.DisconnectToBroker();
            // If the window was closed without either button, account and isSetAccount still hold
            // the values they had before this call.
            defAccout = account;
            isSetAccount_ = isSetAccount;
            testConn.ConnectionStateChanged -= new BrokerConnectionStateChangedEvent(TestConn_ConnectionStateChanged);
            testConn.Dispose();
            return connectResult;
        }
        // 設預設帳號
        void dgvSetAccount_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvSetAccount.Rows[e.RowIndex].IsNewRow) return;
            // Only a box turning on clears the others. Unticking leaves every row unticked, which
            // btnSave treats as no choice.
            if ((e.ColumnIndex == 0) && (bool)dgvSetAccount.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
            {                
                // 只能有1個勾起來
                foreach (DataGridViewRow item in dgvSetAccount.Rows)
                {
                    if (item.Index != e.RowIndex)
                    {
                        item.Cells[0].Value = false;
                        dgvSetAccount.UpdateCellValue(0, item.Index);
                    }
                }
            }
            dgvSetAccount.Refresh();
        }

        void dgvSetAccount_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgvSetAccount.IsCurrentCellDirty)
            {
                dgvSetAccount.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        bool connectResult_ = false;
        void TestConn_ConnectionStateChanged(BrokerConnection sender, BrokerConnectionState prevState)
        {
            // Connecting only updates the label. AccReady marks success, and every other state
            // marks failure and shows the connection's result text in tbNote.
            this.BringToFront();
            string connAlert;
            switch (sender.ConnectionState)
            {
                case BrokerConnectionState.Connecting: connAlert = "連線中..."; break;
                case BrokerConnectionState.AccReady:
                    connAlert = "恭喜! 您的連線測試成功!";
                    tbNote.Text = "請選擇預設下單帳號，若主圖未設定下單帳號時，將以此帳號下單";
                    connectResult_ = true;
                    break;                
                default:
                    connAlert = "很抱歉! 您的連線測試失敗!";
                    tbNote.Text = sender.ConnectionResult;
                    connectResult_ = false;
                    break;
            }
            lbConnectstate.Text = connAlert;
            // 第1行放不設定預設帳號, 之後放現有帳戶清單
            DataGridViewRow newRow = new DataGridViewRow();
            newRow.CreateCells(dgvSetAccount, new Object[] { false, "不設定預設帳號" });
            // The grid is rebuilt only when the connection lists accounts: row 0 is then the
            // no-default option and rows from 1 on follow AccRecs order. With no accounts, the
            // earlier rows stay.
            if (sender.AccRecs.Count > 0)
            {
                dgvSetAccount.Rows.Clear();
                dgvSetAccount.Rows.Add(newRow);
                foreach (AccRec item in sender.AccRecs)
                {
                    DataGridViewRow newRow2 = new DataGridViewRow();
                    // Text is BrokerNo-AccNo-SubNo:AccName. btnSave keeps the part before the
                    // first colon as the account, e.g. 1-2-3:X gives 1-2-3.
                    newRow2.CreateCells(dgvSetAccount, new Object[] { item.AccKey == currentAccount ? true : false, string.Format("{0}-{1}-{2}:{3}", item.BrokerNo, item.AccNo, item.SubNo, item.AccName) });
                    if (newRow2 != null) dgvSetAccount.Rows.Add(newRow2);
                }                
            }
            dgvSetAccount.AllowUserToAddRows = false;
        }
 
        private void btnSave_Click(object sender, EventArgs e)
        {
            account = String.Empty;
            isSetAccount = false;
            // Every ticked row is visited; the single-tick rule leaves at most one. If none is
            // ticked, account stays empty and isSetAccount stays false.
            foreach (DataGridViewRow item in dgvSetAccount.Rows)
            {                
                if ((bool)item.Cells[0].Value)
                {
                    if (item.Index == 0)
                    {
                        account = String.Empty; ;
                        isSetAccount = true;
                    }
                    else if (!String.IsNullOrEmpty(item.Cells[1].Value.ToString()))
                    {
                        account = item.Cells[1].Value.ToString().Split(':')[0];
                        isSetAccount = true;
                    }
                }
            }
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Clears the choice so that Execute reports no account set.
            account = String.Empty;
            isSetAccount = false;
            Close();
        }
    }
}
