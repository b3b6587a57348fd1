/*
 * Loads the broker connection settings stored under the registry key given to Execute, shows one
 * grid row per connection in a modal dialog, and on OK rebuilds the list from the rows, saves it,
 * and copies inventory roll-over template values for the default account. Execute picks one of
 * several loaders by the layout set through SetLayout, after checkOEMallow has read the
 * AllowOEMchg flag that some OEM variants use to lock the grid. Grid handlers mask the password
 * columns, run login tests, edit time-job text and, outside professional mode, keep at most one
 * row enabled. The DefAccount field follows the lbAccount label, so whatever the label shows when
 * OK is pressed is what gets saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fenvivia;

namespace Fenvivia
{
    public partial class BrokerConnectionsDlg : Form
    {
        BrokerConnectionCreaters BrokerConnectionCreaters_;
        /// <summary>
        /// Returns the very same instance as BrokerConnectionTester2_, so setting Icon through both
        /// names sets it twice on one tester object.
        /// </summary>
        BrokerConnectionTester2 BrokerConnectionTester_ { get { return BrokerConnectionTester2_; } }
        BrokerConnectionTester2 BrokerConnectionTester2_ = new BrokerConnectionTester2();
        /// <summary>
        /// One time-job editor dialog, created with the form and reused for the time-job cell of
        /// every row.
        /// </summary>
        BrokerTimeJobDlg BrokerTimeJobDlg_ = new BrokerTimeJobDlg();
        /// <summary>
        /// Starts as None, which Execute sends to ExecuteCommon; only SetLayout changes it.
        /// </summary>
        LayoutType layout = LayoutType.None;
        BaseTradingCenter TradingCenter_;
        /// <summary>
        /// Written by checkOEMallow at the start of each Execute; ExecuteCapitalOEM and ExecuteOEM
        /// make the grid read-only unless it is true.
        /// </summary>
        bool isOEMallowChg = false;
        /// <summary>
        /// The value saved as the default account; lbAccount_TextChanged keeps it equal to the
        /// label text, so load, test login and save all go through the label.
        /// </summary>
        string DefAccount = string.Empty;
        List<string> tempDefAccList = new List<string>();
        /// <summary>
        /// Grid and label handlers are attached here in code, after InitializeComponent, because
        /// the controls they hook must exist first.
        /// </summary>
        public BrokerConnectionsDlg(BaseTradingCenter tradingCenter)
        {
            InitializeComponent();
            this.TradingCenter_ = tradingCenter;
            this.dgvConnections.CellPainting += new DataGridViewCellPaintingEventHandler(dgvConnections_CellPainting);
            this.dgvConnections.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgvConnections_EditingControlShowing);
            this.dgvConnections.DataError += new DataGridViewDataErrorEventHandler(dgvConnections_DataError);
            this.dgvConnections.CellValidating += new DataGridViewCellValidatingEventHandler(dgvConnections_CellValidating);
            this.dgvConnections.CellClick += new DataGridViewCellEventHandler(dgvConnections_CellClick);
            this.dgvConnections.DefaultValuesNeeded += new DataGridViewRowEventHandler(dgvConnections_DefaultValuesNeeded);
            this.dgvConnections.CellDoubleClick += new DataGridViewCellEventHandler(dgvConnections_CellDoubleClick);
            // CellMouseDown records the Enabled state before a click so that CellContentClick can
            // compare it with the state afterwards; the two handlers work as a pair.
            this.dgvConnections.CellMouseDown += new DataGridViewCellMouseEventHandler(dgvConnections_CellMouseDown);
            this.dgvConnections.CellContentClick += new DataGridViewCellEventHandler(dgvConnections_CellContentClick);
            this.lbAccount.TextChanged += new EventHandler(lbAccount_TextChanged);
        }

        private void lbAccount_TextChanged(object sender, EventArgs e)
        {
            // Copies every label change, including the one made at load and those made by a
            // successful test login, into the field that is later written on save.
            DefAccount = this.lbAccount.Text;
        }
        /// <summary>
        /// (專業版)
        /// </summary>

        public void SetProfessional()
        {
           
            // The OEM, Almedor and CTA screens hide this note again on Execute, whatever this call
            // set.
            this.lbVerNormal.Visible = false;
           
         



        }

        /// <summary>
        /// (大眾版)
        /// </summary>
        public void UnSetProfessional()
        {
            // Shows the note that only one connection may be enabled; the Enabled-column click
            // handler enforces that rule whenever the trading center is not professional.
            this.lbVerNormal.Visible = true;


        }

        public void SetLayout(LayoutType layout)
        {
            // Must be called before Execute, because Execute chooses its loader by this value at
            // the moment it runs.
            this.layout = layout;
        }
        /// <summary>
        /// 正常版設定畫面
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteCommon(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面
            // Only these two layouts hide the one-connection note and stop new rows here; for any
            // other layout both properties keep whatever state they already had.
            if (layout == LayoutType.Almedor || layout == LayoutType.CTA)
            {
                this.lbVerNormal.Visible = false;
                this.dgvConnections.AllowUserToAddRows = false;
            }            
            // Icons are copied at each run so the tester and time-job dialogs match this form's
            // icon.
            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            // The selector column offers the Creater objects themselves, so a loaded row's cell
            // must hold an item from this array to display and validate.
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside 0 to 120
            // (default Minimum, designer Maximum), so a stored interval must stay in that range.
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            // Setting the label also fires lbAccount_TextChanged, which writes the same value into
            // DefAccount again.
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            // With no stored connections the grid stays empty apart from its new-row placeholder,
            // and the selector check below is skipped.
            if (connectionParams.Count > 0)
            {
                // Rows are built into an array first and added in one AddRange call rather than
                // one at a time.
                DataGridViewRow[] rows = new DataGridViewRow[connectionParams.Count];
                int arrayCount = 0;
                foreach (BrokerConnectionParam effectiveParam in connectionParams)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    // Looks up the Creater matching the stored ApiName; the result goes into the
                    // selector cell as an object, not as text.
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    // The values follow the column order in the designer: Enabled, selector, user
                    // ID, password, host, other 1, other 2, test button text, time-job text.
                    // Reordering the columns there would shift every value.
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[arrayCount++] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                // Runs the selector validation with null event args, right after loading, outside
                // any user edit.
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            // The Save button carries DialogResult.OK and Cancel carries Cancel; closing the
            // window also gives a non-OK result, so nothing is written to the registry in that
            // case.
            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            // The loaded list is emptied and rebuilt from the grid, so deleted rows disappear and
            // the row order on screen becomes the saved order.
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                // Skips the grid's blank placeholder row that appears while AllowUserToAddRows is
                // true.
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            // The control holds no decimal places by default, so the cast to int keeps the whole
            // value; for example 30 is saved as 30.
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            // Takes the field rather than the label, but lbAccount_TextChanged keeps the two
            // equal.
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            // True tells the caller that new settings were saved; both the registry save and the
            // inventory account copy have run by now.
            return true;
            #endregion
        }
        /// <summary>
        /// CapitalOEM客製化設定畫面
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteCapitalOEM(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面

                // Hides the one-connection note and blocks new rows, just as the other OEM
                // variants do.
                this.lbVerNormal.Visible = false;
                this.dgvConnections.AllowUserToAddRows = false;

                // The grid is editable only when the AllowOEMchg value read by checkOEMallow
                // parsed as true; a missing or unparsable value leaves it read-only.
                this.dgvConnections.ReadOnly = isOEMallowChg == false;
            
            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            if (connectionParams.Count > 0)
            {
                DataGridViewRow[] rows = new DataGridViewRow[connectionParams.Count];
                for (int i = 0; i < connectionParams.Count; i++)
                {
                    BrokerConnectionParam effectiveParam = connectionParams[i];
                    DataGridViewRow row = new DataGridViewRow();
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[i] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            return true;
            #endregion
        }
        /// <summary>
        /// ObberaOEM客製化設定畫面
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteObberaOEM(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面

            this.lbVerNormal.Visible = false;

            this.dgvConnections.AllowUserToAddRows = false;

            // Always read-only, whatever AllowOEMchg says. CellClick still fires on a read-only
            // grid, though, so the test and time-job buttons work and can still change cell values
            // through code.
            this.dgvConnections.ReadOnly = true; 

            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            if (connectionParams.Count > 0)
            {
                // Only the first stored connection is shown. Because saving rebuilds the list from
                // the grid rows, any later stored connections are not written back when OK is
                // pressed.
                DataGridViewRow[] rows = new DataGridViewRow[1];
                {
                    BrokerConnectionParam effectiveParam = connectionParams[0];
                    DataGridViewRow row = new DataGridViewRow();
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[0] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            // With one row shown, the saved list holds at most that single connection.
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            return true;
            #endregion
        }

        /// <summary>
        /// RenraRexOEM客製化設定畫面
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteRenraRexOEM(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面

            this.lbVerNormal.Visible = false;

            this.dgvConnections.AllowUserToAddRows = false;

            // Unlike the Obbera layout this one is always editable, but like it, it shows only the
            // first stored connection.
            this.dgvConnections.ReadOnly = false;

            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            if (connectionParams.Count > 0)
            {
                // Single row as in the Obbera loader. Saving on OK therefore keeps at most the
                // first connection.
                DataGridViewRow[] rows = new DataGridViewRow[1];
                {
                    BrokerConnectionParam effectiveParam = connectionParams[0];
                    DataGridViewRow row = new DataGridViewRow();
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[0] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            return true;
            #endregion
        }

        /// <summary>
        /// LansaBexOEM客製化設定畫面
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteLansaBexOEM(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面

            this.lbVerNormal.Visible = false;

            this.dgvConnections.AllowUserToAddRows = false;

            // Editable and shows every stored connection, but the user cannot add new rows.
            this.dgvConnections.ReadOnly = false;

            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            if (connectionParams.Count > 0)
            {
                // Every stored connection gets a row, filled by index in list order.
                DataGridViewRow[] rows = new DataGridViewRow[connectionParams.Count];
                for (int i = 0; i < connectionParams.Count; i++)
                {
                    BrokerConnectionParam effectiveParam = connectionParams[i];
                    DataGridViewRow row = new DataGridViewRow();
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[i] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            return true;
            #endregion
        }
        /// <summary>
        /// 串券商OEM版本
        /// </summary>
        /// <param name="creaters"></param>
        /// <param name="commonRegKey"></param>
        /// <returns></returns>
        private bool ExecuteOEM(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            #region 元件介面
            
            this.lbVerNormal.Visible = false;
            
            this.dgvConnections.AllowUserToAddRows = false;
            // 是否可修改
            this.dgvConnections.ReadOnly = isOEMallowChg == false;

            this.BrokerConnectionTester_.Icon = Icon;
            this.BrokerConnectionTester2_.Icon = Icon;
            this.BrokerTimeJobDlg_.Icon = Icon;

            // 取得登入介面提供者
            this.BrokerConnectionCreaters_ = creaters;
            // 設定欄位內容
            this.colSelOCX.Items.Clear();
            this.colSelOCX.Items.AddRange(creaters.CreaterArray);

            #endregion

            #region 欄位資料
            // 取得登入設定
            BrokerConnectionParams connectionParams = BrokerConnectionParams.Load(commonRegKey);
            // 顯示設定資料
            cbReconn.Checked = connectionParams.NeedReconn;
            edReconnInterval.Value = connectionParams.ReconnInterval;
            edApiLogPath.Text = connectionParams.TestLogPath;
            // 顯示預設帳號
            DefAccount = connectionParams.DefAccount;
            this.lbAccount.Text = connectionParams.DefAccount;
            // 加入 Connection Items
            this.dgvConnections.Rows.Clear();
            if (connectionParams.Count > 0)
            {
                DataGridViewRow[] rows = new DataGridViewRow[connectionParams.Count];
                for (int i = 0; i < connectionParams.Count; i++)
                {
                    BrokerConnectionParam effectiveParam = connectionParams[i];
                    DataGridViewRow row = new DataGridViewRow();
                    BrokerConnectionCreaters.Creater ocxCreater = creaters.FindCreater(effectiveParam.ApiName);
                    row.CreateCells(this.dgvConnections, effectiveParam.IsEnabled,
                        ocxCreater, effectiveParam.UserID, effectiveParam.PassWD, effectiveParam.HostParam, effectiveParam.OtherParam1, effectiveParam.OtherParam2, "測試", effectiveParam.TimeJobsDesp);
                    rows[i] = row;
                }
                this.dgvConnections.Rows.AddRange(rows);
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, null, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
            #endregion

            if (this.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            #region 儲存資料
            connectionParams.Clear();
            foreach (DataGridViewRow row in this.dgvConnections.Rows)
            {
                if (!row.IsNewRow)
                {
                    connectionParams.Add(CreateRowConnectionParam(row));
                }
            }
            connectionParams.NeedReconn = cbReconn.Checked;
            connectionParams.ReconnInterval = (int)edReconnInterval.Value;
            connectionParams.TestLogPath = edApiLogPath.Text;
            connectionParams.DefAccount = DefAccount;
            // 存檔
            connectionParams.Save(commonRegKey);
            //庫存損益連動預設下單帳號
            setDefInventoryAccSetting(commonRegKey);
            return true;
            #endregion
        }

        /// <summary>
        /// 庫存損益連動預設下單帳號
        /// </summary>
        /// <param name="commonRegKey"></param>
        private void setDefInventoryAccSetting(string commonRegKey)
        {
            // Opens HKCU\<commonRegKey>\InventoryRollOver for writing; a missing InventoryRollOver
            // subkey gives null and the whole copy is skipped.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(commonRegKey).OpenSubKey("InventoryRollOver", true);
            // Nothing is copied when the label shows the "no default account" text or is empty,
            // because there is no account to put in place of the placeholder.
            if (regKey != null && !(this.lbAccount.Text == "不設定預設帳號") && !String.IsNullOrEmpty(this.lbAccount.Text))
            {
                // Value names are split into two groups. Templates contain both "/" and the
                // default-account placeholder, for example "MarketA/預設帳號"; every other name is a
                // concrete entry.
                string[] valueNames = regKey.GetValueNames();
                List<string> tempValueList = new List<string>();   //不存有預設帳號字串的List
                List<string> tempDefaultArray = new List<string>()  ;//存有預設帳號字串的List
                
                foreach (string t in valueNames)
                {
                    if (t.Contains("/") && t.Contains("預設帳號"))
                    {
                        tempDefaultArray.Add(t);              

                    }
                    else
                    {
                        tempValueList.Add(t);
                    }
                }
                foreach (string t in tempDefaultArray)
                {
                    if (t.Contains("/") && t.Contains("預設帳號")) //是否為存有預設帳號的字串
                    {
                        // For example, with the label at "12345" the template "MarketA/預設帳號" turns
                        // into "MarketA/12345".
                        string accountValueName = t.Replace("預設帳號", this.lbAccount.Text);  //將預設帳號的字串，轉為目前要設定的預設帳號字串(值lbAccount Text)
                        // An existing concrete entry for that market and account is left alone, so
                        // user values are not overwritten; only missing entries are created.
                        if (!tempValueList.Contains(accountValueName)) //若tempValueList中不存在此市場的字串(市場/帳號)
                        {
                            // The template's data is copied unchanged under the new name.
                            // Registry.SetValue takes the full key path, which regKey.Name
                            // supplies, including its HKEY_CURRENT_USER root.
                            string defaultCp = regKey.GetValue(t).ToString();
                            Microsoft.Win32.Registry.SetValue(regKey.Name, accountValueName, defaultCp);                       
                        }                        
                    }
                }
                regKey.Close();
            }
        }

        /// <summary>
        /// Returns false without doing anything else if the dialog is already open. Otherwise it
        /// returns the chosen loader's result: true only after OK and a save.
        /// </summary>
        public bool Execute(BrokerConnectionCreaters creaters, string commonRegKey)
        {
            bool retValue = false;
            // A second call while the modal dialog is showing only brings it to the front and
            // reports that nothing was saved.
            if (this.Visible)
            {
                this.BringToFront();
                return retValue;
            }

            // 是否為OEM版
            checkOEMallow(commonRegKey);
            // 執行設定畫面

            switch (layout)
            {
                // Each layout with its own loader is listed here; any layout not listed, None
                // included, uses ExecuteCommon.
                case LayoutType.CapitalOEM:
                    retValue = ExecuteCapitalOEM(creaters, commonRegKey);
                    break;

                case LayoutType.ObberaOEM:
                    retValue = ExecuteObberaOEM(creaters, commonRegKey);
                    break;

                case LayoutType.RenraRexOEM:
                    retValue = ExecuteRenraRexOEM(creaters, commonRegKey);
                    break;

                case LayoutType.LansaBexOEM:
                    retValue = ExecuteLansaBexOEM(creaters, commonRegKey);
                    break;

                //串券商OEM版
                case LayoutType.ConcordOEM:
                // These three OEM layouts share one loader, which shows all rows and respects
                // AllowOEMchg.
                case LayoutType.TallaLioOEM:
                case LayoutType.PSOEM:
                    retValue = ExecuteOEM(creaters, commonRegKey);
                    break;

                default:
                    retValue = ExecuteCommon(creaters, commonRegKey);
                    break;
            }
            return retValue;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds a connection record from one grid row, reading each cell by its column's Index.
        /// The button cells are skipped, except that the time-job cell's text is kept.
        /// </summary>
        private BrokerConnectionParam CreateRowConnectionParam(DataGridViewRow row)
        {
            // The argument order must match the BrokerConnectionParam constructor; the loaders
            // rely on the same fields when they fill rows.
            return new BrokerConnectionParam(
                        Tools.Object2<bool>(row.Cells[colEnabled.Index]),

                        Tools.Object2String(row.Cells[colSelOCX.Index]),
                        Tools.Object2String(row.Cells[colUserID.Index]),
                        Tools.Object2String(row.Cells[colPassWD.Index]),
                        Tools.Object2String(row.Cells[colHostParam.Index]),
                        Tools.Object2String(row.Cells[colOtherParams1.Index]),
                        Tools.Object2String(row.Cells[colOtherParams2.Index]),
                        Tools.Object2String(row.Cells[colTimeJob.Index])
                        );
        }
        /// <summary>
        /// 讀取是否為允許變更OEM儲存區的設定值
        /// </summary>
        /// <param name="RegKey"></param>
        public void checkOEMallow(string RegKey)
        {
            BrokerConnectionParams oemc = new BrokerConnectionParams(); 
            Microsoft.Win32.RegistryKey regKey;
            regKey = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                // Opens HKCU\<RegKey> read-only. If the key is missing, isOEMallowChg keeps
                // whatever value it had from an earlier call.
                regKey = regKey.OpenSubKey(RegKey);
                if (regKey != null)
                {
                    string regValue = string.Empty;
                    // A missing AllowOEMchg value counts as "not allowed" (see the else branch).
                    if (Tools.GetRegistryKeyValue(regKey, "AllowOEMchg", ref regValue))
                    {
                        // bool.TryParse accepts "True" or "true" in any letter case; any other
                        // text sets the field to false.
                        bool.TryParse(regValue, out isOEMallowChg);
                    }
                    else
                    {
                        isOEMallowChg = false;
                    }
                    regKey.Close();
                }
            }
            catch
            {
                // Any registry exception, such as a denied read, also means "not allowed".
                this.isOEMallowChg = false;
            }
        }
        #region 界面事件
        private void dgvConnections_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // 券商介面模組的驗證作業
            if (e.ColumnIndex == colSelOCX.Index)
            {
                // Validation runs only for the selector column; every other column accepts any
                // text.
                Tools.dgvComboBoxColumn_CellValidating(this.dgvConnections, e, this.colSelOCX, typeof(BrokerConnectionCreaters.Creater));
            }
        }
        private void dgvConnections_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // 券商介面模組的 Data Error Message
            if (e.ColumnIndex == colSelOCX.Index)
            {
                // Only selector-column errors are passed on. Because a DataError handler is
                // attached, the grid shows no default error dialog for other columns, and their
                // errors are dropped here.
                Tools.dgvComboBoxColumn_DataError(this.dgvConnections, e.RowIndex, this.colSelOCX, true);
            }
        }
        /// <summary>
        /// Draws the password and second other-parameter cells as a string of dots, one per
        /// character, so that stored secrets are not shown in plain text.
        /// </summary>
        private void dgvConnections_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have a negative row index and are painted the normal way.
            if (e.RowIndex < 0)
            {
                return;
            }
            // 密碼隱碼
            if (e.ColumnIndex == colPassWD.Index || e.ColumnIndex == colOtherParams2.Index)
            {
                // An empty or null value falls through to default painting, so a blank cell stays
                // blank instead of showing dots.
                string password = Tools.Object2String(e.FormattedValue);
                if (!String.IsNullOrEmpty(password))
                {
                    e.Handled = true;
                    // Paints background, borders and selection but leaves out the text, which is
                    // then drawn as dots over it.
                    e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.ContentForeground);

                    System.Drawing.StringFormat format = System.Drawing.StringFormat.GenericDefault;
                    format.LineAlignment = System.Drawing.StringAlignment.Center;
                    format.FormatFlags = (format.FormatFlags | System.Drawing.StringFormatFlags.NoWrap);

                    // For example, the value "abc" is drawn as "●●●". The brush is white on a
                    // selected cell to match the selection colours and black otherwise.
                    bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
                    e.Graphics.DrawString(new String('●', password.Length), e.CellStyle.Font,
                        (isSelected ? System.Drawing.Brushes.White : System.Drawing.Brushes.Black), e.CellBounds,
                        format);
                }
            }
        }
        /// <summary>
        /// The grid reuses one TextBox editing control for all text columns, so the mask flag is
        /// set on every edit, true for the two secret columns and false for the rest. Without this
        /// a mask could carry over into another column.
        /// </summary>
        private void dgvConnections_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox control = e.Control as TextBox;
            if (control != null)
            {
                int colIndex = this.dgvConnections.CurrentCell.ColumnIndex;
                control.UseSystemPasswordChar = (colIndex == colPassWD.Index || colIndex == colOtherParams2.Index);
            }
        }
        private void dgvConnections_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            // Gives a new row the same button caption that loaded rows get, since a button cell
            // shows its Value as its text.
            e.Row.Cells[colTestConn.Index].Value = "測試";
        }

        /// <summary>
        /// Handles the three clickable columns: run a login test, keep a single enabled row in
        /// non-professional mode, or edit the time-job text.
        /// </summary>
        private void dgvConnections_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == colTestConn.Index)
            {
                // The test needs a Creater object (or its text) in the selector cell. Any other
                // value, including an empty cell, shows a message and stops.
                BrokerConnectionCreaters.Creater connectionCreater = Tools.CellValue2Item<BrokerConnectionCreaters.Creater>(this.dgvConnections.Rows[e.RowIndex].Cells[colSelOCX.Index]);
                if (connectionCreater == null)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("請先選擇正確的 {0}", this.colSelOCX.HeaderText), this.Text + " 測試", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // The current default account is passed in by ref; the tester may replace it and
                // reports through hadOutDefAccount whether it did.
                string outDefAccount = this.lbAccount.Text;
                bool hadOutDefAccount = false;
                bool retValue = false;
                // The test uses the row's current, unsaved cell values and the log path now in the
                // text box.
                retValue = BrokerConnectionTester2_.Execute(connectionCreater, CreateRowConnectionParam(this.dgvConnections.Rows[e.RowIndex]), this.edApiLogPath.Text, ref outDefAccount, out hadOutDefAccount);
                // 第一個若登入測試成功，將取得之帳號做為(連線效期檢查)預設顯示帳號
                if (hadOutDefAccount)
                {
                    // Cells[0] is the Enabled column, by the designer's column order. Getting a
                    // non-empty account ticks the row.
                    if (!String.IsNullOrEmpty(outDefAccount))
                    {
                        // 當測試登入成功：自動勾選
                        this.dgvConnections.Rows[e.RowIndex].Cells[0].Value = true;
                    }
                    // The label is replaced even by an empty account whenever the tester reports
                    // one. That change goes into DefAccount and is saved on OK.
                    this.lbAccount.Text = outDefAccount;
                }

                // This check runs last, so a failed test unticks the row even if an account was
                // returned above.
                if (!retValue)
                {
                    // 當測試登入失敗：取消勾選
                    this.dgvConnections.Rows[e.RowIndex].Cells[0].Value = false;
                }
            }
            else if (e.ColumnIndex == colEnabled.Index)
            {
                // Professional mode allows any number of enabled rows, so this handler leaves the
                // box to the grid's normal toggling.
                if (this.TradingCenter_.IsProfessional ||
                    e.RowIndex < 0)
                {
                    // 確認為大眾版才需處理，否則就略過
                    return;
                }
                // Acts only when the clicked box is unticked. Example: three rows with row 0
                // ticked; clicking row 2 sets row 2 to true and rows 0 and 1 to null. Clicking an
                // already ticked box changes nothing here.
                if (!Tools.Object2<bool>(this.dgvConnections.Rows[e.RowIndex].Cells[e.ColumnIndex]))
                {
                    foreach (DataGridViewRow row in this.dgvConnections.Rows)
                    {
                        if (row.Index == e.RowIndex)
                        {
                            row.Cells[e.ColumnIndex].Value = true;
                            continue;
                        }
                        // Null, not false, is stored in the other rows; on save
                        // Tools.Object2<bool> reads those cells for the Enabled value.
                        row.Cells[e.ColumnIndex].Value = null;
                    }
                }
            }
            else if (e.ColumnIndex == colTimeJob.Index)
            {
                DataGridViewCell theCell = this.dgvConnections.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // Opens the time-job editor with the cell's current text and writes back whatever
                // the dialog returns.
                theCell.Value = this.BrokerTimeJobDlg_.Execute(Tools.Object2String(theCell.Value));
            }
        }
        /// <summary>
        /// The Enabled value seen at mouse-down on the current click, set only for clicks in the
        /// Enabled column.
        /// </summary>
        bool enabledOnMouseDown = false;
        private void dgvConnections_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == colEnabled.Index)
            {
                // Read before the click handlers run, so it holds the state from before this
                // click.
                enabledOnMouseDown = Tools.Object2<bool>(this.dgvConnections.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            }
        }
        private void dgvConnections_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Mono toggles the box from its value after CellClick has run, so a box that CellClick
            // has just ticked would be unticked again; it stays ticked.
            if (e.RowIndex >= 0 && e.ColumnIndex == colEnabled.Index && !enabledOnMouseDown && Tools.Object2<bool>(this.dgvConnections.Rows[e.RowIndex].Cells[e.ColumnIndex]))
            {
                // The pending checkbox edit is committed first; the value is then forced to true
                // so the tick set by CellClick stays.
                this.dgvConnections.EndEdit();
                this.dgvConnections.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
            }
        }
        #endregion
        private void dgvConnections_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }
    }
}
