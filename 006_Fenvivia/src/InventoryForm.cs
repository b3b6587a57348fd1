/*
 * Shows and edits a per-account inventory grid of positions, with booking and roll-over columns,
 * and keeps it in step with a trading center's connection, orders and saved settings. Settings
 * come from the trading center's registry key through the three setting objects; in the mode where
 * UpdateFlags is non-zero the inventory itself is also loaded from and saved back to the registry
 * through the IMods members, and otherwise it is cleared and queried once accounts are ready. Row
 * data lives in an InventoryTable that owns the grid rows, while this form handles edit mode,
 * key-change buttons and rebooking. A one-second timer drives roll-over status checks and the
 * symbol month refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;

namespace Fenvivia
{
    public class InventoryForm : Form, IMods
    {
        /// <summary>
        /// Browsable(false) keeps these read-only views of the setting objects out of the
        /// designer's property grid.
        /// </summary>
        [Browsable(false)]
        public InventoryDeliveryMonthMods DeliveryMonthMods { get { return this.DeliveryMonthMods_; } }
        [Browsable(false)]
        public InventoryTable           InventoryTable { get { return this.InventoryTable_; } }
        [Browsable(false)]
        public InventoryRollOverSetting RollOverSetting { get { return this.RollOverSetting_; } }

        /// <summary>
        /// Static so other code in the assembly can find a column without a form reference; each
        /// new form writes the same designer indexes again.
        /// </summary>
        internal static int idxcolAccRec;
        internal static int idxcolSymbolKey;
        internal static int idxcolInvKind;
        internal static int idxcolBS;
        internal static int idxcolInventoryQuantity;
        internal static int idxcolBookingQuantity;
        internal static int idxcolRollOver;
        internal static int idxcolRollOverSt;
        internal static int idxcolAction;

        /// <summary>
        /// Set once in the constructor; every registry path and every table call goes through it.
        /// </summary>
        private BaseTradingCenter TradingCenter_;
        private InventoryTable InventoryTable_;
        private InventorySettingDlg SettingDlg_;
        /// <summary>
        /// The grid's current row as an InventoryRow, or null; used to fill the key editor and as
        /// the target of Change.
        /// </summary>
        private InventoryRow CurrentRow_;
        /// <summary>
        /// Makes OnDtor run its save only once, however many times Dispose reaches it.
        /// </summary>
        private bool IsThisDestroyed_;
        /// <summary>
        /// Starts as an empty local list and is replaced by the trading center's list when the
        /// connection reports AccReady.
        /// </summary>
        private AccRecs AccRecs_;

        /// <summary>
        /// The same CommonSetting_ instance is handed to InventoryTable_, so loading or editing it
        /// later also changes what the table sees.
        /// </summary>
        private InventoryCommonSetting CommonSetting_           = new InventoryCommonSetting();
        private InventoryDeliveryMonthMods DeliveryMonthMods_   = new InventoryDeliveryMonthMods();
        private InventoryRollOverSetting RollOverSetting_       = new InventoryRollOverSetting();

        /// <summary>
        /// InitializeComponent must come first because the column objects whose Index values are
        /// copied into the static fields only exist after it runs.
        /// </summary>
        public InventoryForm(BaseTradingCenter tradingCenter)
        {
            InitializeComponent();

            this.InventoryTable_ = new InventoryTable(this.CommonSetting_);
            InventoryForm.idxcolAccRec          = this.colAccRec.Index;
            InventoryForm.idxcolSymbolKey       = this.colSymbolKey.Index;
            InventoryForm.idxcolInvKind         = this.colInvKind.Index;
            InventoryForm.idxcolBS              = this.colBS.Index;
            InventoryForm.idxcolInventoryQuantity = this.colInventoryQuantity.Index;
            InventoryForm.idxcolBookingQuantity = this.colBookingQuantity.Index;
            InventoryForm.idxcolRollOver        = this.colRollOver.Index;
            InventoryForm.idxcolRollOverSt      = this.colRollOverSt.Index;
            InventoryForm.idxcolAction          = this.colAction.Index;

            this.TradingCenter_ = tradingCenter;
            this.SettingDlg_    = new InventorySettingDlg(tradingCenter);
            this.AccRecs_       = new AccRecs();

            tradingCenter.ConnectionStateChanged += new TradingCenterStateChangedEvent(TradingCenter_ConnectionStateChanged);

            // Header cells have their own style, so right and center alignment is set here apart
            // from the cell styles chosen in InitializeComponent.
            this.colInventoryQuantity.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.colBookingQuantity.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.colAction.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dgvInventory.CellValueChanged += new DataGridViewCellEventHandler(dgvInventory_CellValueChanged);
            this.dgvInventory.RowsAdded += new DataGridViewRowsAddedEventHandler(dgvInventory_RowsAdded);

            // Deleting and moving between rows are routed to handlers that keep the table and the
            // key editor in step.
            this.dgvInventory.UserDeletingRow += new DataGridViewRowCancelEventHandler(dgvInventory_UserDeletingRow);
            this.dgvInventory.CurrentCellChanged += new EventHandler(dgvInventory_CurrentCellChanged);
        }

        /// <summary>
        /// Call after construction: the three settings are loaded before LoadInventory so that key
        /// parsing in IMods.Add can match accounts against AccRecs_, and the account combo box is
        /// filled only when accounts are already known.
        /// </summary>
        public void LoadSetting()
        {
            this.CommonSetting_.Load(this.TradingCenter_.CommonRegKey);
            this.DeliveryMonthMods_.Load(this.TradingCenter_.CommonRegKey);
            this.RollOverSetting_.Load(this.TradingCenter_.CommonRegKey, this.AccRecs_);

            // Saved inventory is read from the registry only when UpdateFlags is non-zero; with
            // zero the table is filled by QueryInventory after AccReady.
            if (this.CommonSetting_.UpdateFlags != 0)
                this.LoadInventory();

            if (this.AccRecs_.Count > 0)
                this.cbAccRec.Items.AddRange(this.AccRecs_.ToArray());

            this.OnSettingsChanged();
            WriteSettiingToLog();
        }

        /// <summary>
        /// Passes a fill on to the table, then refreshes the editor buttons because the fill may
        /// have added the key the editor is pointing at.
        /// </summary>
        internal void AddMatchQuantity(BrokerOrder order, int matchQuantity)
        {
            this.InventoryTable_.AddMatchQuantity(this.TradingCenter_,
                this.dgvInventory, 
                order, 
                matchQuantity);
            this.CheckKeyEditorChanged();
        }
        /// <summary>
        /// Same flow as AddMatchQuantity; isResetQty is passed through to the table unchanged.
        /// </summary>
        public void AddInventory(AccRec accRec, BrokerSymbol bsymb, InventoryKind invKind, int quantity, bool isResetQty)
        {
            this.InventoryTable_.AddInventory(this.TradingCenter_, 
                this.dgvInventory, 
                accRec, bsymb, 
                invKind, quantity, 
                isResetQty);
            this.CheckKeyEditorChanged();
        }

        /// <summary>
        /// Runs from Dispose; saves the inventory only in the mode where it was loaded from the
        /// registry, so both directions follow the same UpdateFlags test.
        /// </summary>
        protected void OnDtor()
        {
            if (this.IsThisDestroyed_)
                return;
            this.IsThisDestroyed_ = true;
            if (this.CommonSetting_.UpdateFlags != 0)
                this.SaveInventory();
        }
        #region private: data member
        /// <summary>
        /// Reads the "Inventory" subkey under the common key, passing this form as the IMods
        /// target.
        /// </summary>
        private void LoadInventory()
        {
            Tools.LoadRegistry(this.TradingCenter_.CommonRegKey + "\\Inventory", this);
        }

        /// <summary>
        /// Hands enumeration of persisted entries by index straight to the table.
        /// </summary>
        bool IMods.GetPersistentString(int idx, ref string modName, ref string modPersistentString)
        {
            return this.InventoryTable_.GetPersistentString(idx, ref modName, ref modPersistentString);
        }
        /// <summary>
        /// Restores one saved entry: the name is parsed into account, symbol and kind, and the
        /// value must be a whole number; an entry that fails either test is skipped without notice.
        /// The true argument makes the stored quantity replace any existing one.
        /// </summary>
        void IMods.Add(string modName, string modPersistentString)
        {
            AccRec acc;
            BrokerSymbol bsymb;
            InventoryKind invKind;
            int quantity;
            if (InventoryTable.ParseInvKey(this.AccRecs_, modName, out acc, out bsymb, out invKind))
            {
                if (int.TryParse(modPersistentString, out quantity))
                {
                    this.InventoryTable_.AddInventory(this.TradingCenter_,
                        this.dgvInventory,
                        acc, bsymb, 
                        invKind, quantity, 
                        true);
                }
            }
        }
        void IMods.SaveModsParams(Microsoft.Win32.RegistryKey rk)
        {
        }
        void IMods.LoadModsParams(Microsoft.Win32.RegistryKey rk)
        {
        }
        void IMods.Clear()
        {
            this.InventoryTable_.ClearAll();
        }
        /// <summary>
        /// Writes under the common key with the subkey name "Inventory", the same place
        /// LoadInventory reads from, and returns the result of Tools.SaveRegistry.
        /// </summary>
        public string SaveInventory()
        {
            return Tools.SaveRegistry(this.TradingCenter_.CommonRegKey, "Inventory", this);
        }
        #endregion

        #region protected: overrides
        /// <summary>
        /// OnDtor runs before components are disposed, so the save happens while the form's objects
        /// still exist.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.OnDtor();
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// A user close only hides the form, so it and its roll-over timer keep running; closes for
        /// any other reason go on and lead to Dispose.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
            }
            base.OnFormClosing(e);
        }
        #endregion

        #region private: Event handler
        /// <summary>
        /// The roll-over setting is reloaded before the dialog so it starts from what is stored;
        /// only when Execute returns true are all three settings saved, the labels and roll-over
        /// column refreshed and the change logged.
        /// </summary>
        private void btnSetting_Click(object sender, EventArgs e)
        {
            this.RollOverSetting_.Load(this.TradingCenter_.CommonRegKey, this.AccRecs_);
            if (this.SettingDlg_.Execute(this.CommonSetting_, this.DeliveryMonthMods_, this.RollOverSetting_, this.AccRecs_))
            {
                this.CommonSetting_.Save(this.TradingCenter_.CommonRegKey);
                this.DeliveryMonthMods_.Save(this.TradingCenter_.CommonRegKey);
                this.RollOverSetting_.Save(this.TradingCenter_.CommonRegKey);
                this.OnSettingsChanged();
                WriteSettiingToLog("庫存/轉倉設定修改");
            }
        }

        /// <summary>
        /// Refreshes both info labels and then the roll-over column of every row, since a changed
        /// setting can give a row a different module.
        /// </summary>
        private void OnSettingsChanged()
        {
            this.lbUpdateMethod.Text = this.SettingDlg_.GetUpdateMethodInfo(this.CommonSetting_.UpdateFlags);
            this.lbForceRollOver.Text = this.SettingDlg_.GetForceRollOverInfo(this.RollOverSetting_);
            this.UpdateAllRows();
        }

        /// <summary>
        /// Swaps the info panel for the edit panel, disables minimizing and opens the grid for
        /// editing and row deletion; passing false undoes each of these.
        /// </summary>
        private void ToEditMode(bool edit)
        {
            this.plInfo.Visible = !edit;
            this.plSaveEdit.Visible = edit;
            this.MinimizeBox    = !edit;

            this.dgvInventory.AllowUserToDeleteRows = edit;
            this.dgvInventory.ReadOnly = !edit;
        }

        /// <summary>
        /// The form is hidden first because ShowDialog cannot be called on a visible form.
        /// ShowDialog blocks until the dialog ends, for example through btnSaveEdit whose
        /// DialogResult is OK, and then view mode is restored and the form shown again.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            this.TradingCenter_.Connect();
            this.Visible = false;
            this.ToEditMode(true);

            // Account, symbol, roll-over, status and action columns are locked so grid edits can
            // only reach the other columns; key changes go through the editor panel instead.
            this.colAccRec.ReadOnly = true;
            this.colSymbolKey.ReadOnly = true;
            this.colRollOver.ReadOnly = true;
            this.colRollOverSt.ReadOnly = true;
            this.colAction.ReadOnly = true;
            this.cbInvKind.Items.Clear();
            foreach (var item in InventoryForm.InvKindItems_.Values)
            {
                this.cbInvKind.Items.Add(item);
            }
            this.CurrentRowUpdated();
            this.ShowDialog();
            this.ToEditMode(false);
            this.Visible = true;
        }

        /// <summary>
        /// Moving to another cell in the same row does nothing; only a change of row refills the
        /// key editor.
        /// </summary>
        private void dgvInventory_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.CurrentRow_ == this.dgvInventory.CurrentRow)
                return;
            this.CurrentRow_ = this.dgvInventory.CurrentRow as InventoryRow;
            this.CurrentRowUpdated();
        }

        /// <summary>
        /// Each Tag keeps the row's original key value so CheckKeyEditorChanged can compare it with
        /// what is now selected or typed; null Tags mean no row is selected.
        /// </summary>
        private void CurrentRowUpdated()
        {
            if (this.CurrentRow_ == null)
            {
                this.cbAccRec.Tag = null;
                this.edSymbolKey.Tag = null;
                this.cbInvKind.Tag = null;
            }
            else
            {
                InventoryData inventoryData = this.CurrentRow_.InventoryData;
                this.cbAccRec.Tag = inventoryData.AccRec;
                this.cbAccRec.SelectedItem = inventoryData.AccRec;
                // An account the combo box does not hold yet, such as one read from the registry
                // before the account list arrived, is appended so it can be shown selected.
                if (this.cbAccRec.SelectedItem != inventoryData.AccRec)
                {
                    this.cbAccRec.Items.Add(inventoryData.AccRec);
                    this.cbAccRec.SelectedItem = inventoryData.AccRec;
                }
                this.edSymbolKey.Tag = inventoryData.BrokerSymbol;
                this.edSymbolKey.Text = inventoryData.BrokerSymbol.SymbolKey;

                var invKindItem = FetchInvKindItem(inventoryData.InvKind);
                this.cbInvKind.Tag = invKindItem;
                this.cbInvKind.SelectedItem = invKindItem;
            }
            this.CheckKeyEditorChanged();
        }
        private void edKeyChanged(object sender, EventArgs e)
        {
            this.CheckKeyEditorChanged();
        }

        /// <summary>
        /// Decides which of Change, Add and Go to make sense for the current editor values.
        /// </summary>
        private void CheckKeyEditorChanged()
        {
            var accRec = this.cbAccRec.SelectedItem as AccRec;
            var invKind = this.cbInvKind.SelectedItem as InvKindItem;
            // With no current row or an incomplete choice, Change and Go to are disabled, and Add
            // stays enabled only when both combo boxes have a selection.
            if (this.edSymbolKey.Tag == null || this.cbAccRec.Tag == null || this.cbInvKind.Tag == null
                || accRec == null || invKind == null)
            {
                this.btnChgKey.Enabled = false;
                this.btnAdd.Enabled = accRec != null && invKind != null;
                this.btnGoto.Enabled = false;
                return;
            }

            // Editor still equal to the current row's key: nothing to do, so every button is off.
            // Kinds and accounts are compared by reference, which works for kinds because
            // FetchInvKindItem returns one shared item per kind.
            if ((this.edSymbolKey.Tag as BrokerSymbol).SymbolKey.CompareTo(this.edSymbolKey.Text) == 0
                && invKind == this.cbInvKind.Tag as InvKindItem
                && accRec == this.cbAccRec.Tag as AccRec)
            {
                this.btnChgKey.Enabled = false;
                this.btnAdd.Enabled = false;
                this.btnGoto.Enabled = false;
                return;
            }

            // A key differing from the row's is looked up. If another row already has it, only Go
            // to is enabled; if not, the row can be re-keyed or a new row added. For example,
            // changing only the symbol text to one with no row enables Change and Add.
            bool isScrollTo = (this.InventoryTable_.GetInventory(accRec.AccKey, this.edSymbolKey.Text, invKind.InvKind) != null);
            this.btnChgKey.Enabled = !isScrollTo;
            this.btnAdd.Enabled = !isScrollTo;
            this.btnGoto.Enabled = isScrollTo;
        }

        /// <summary>
        /// Enabled only when all Tags are set, so CurrentRow_ is not null here; the editor is
        /// refilled afterward so its Tags hold the new key.
        /// </summary>
        private void btnChgKey_Click(object sender, EventArgs e)
        {
            this.InventoryTable_.ChangeKey(this.CurrentRow_.InventoryData,
                this.cbAccRec.SelectedItem as AccRec,
                new BrokerSymbol(this.edSymbolKey.Text),
                (this.cbInvKind.SelectedItem as InvKindItem).InvKind
                );

            this.CurrentRowUpdated();
        }

        /// <summary>
        /// One InvKindItem per kind, shared by all forms; AddInvKindItem fills it ahead of time and
        /// btnEdit_Click lists its values in key order in the kind combo box.
        /// </summary>
        static readonly SortedList<InventoryKind, InvKindItem> InvKindItems_ = new SortedList<InventoryKind, InvKindItem>();
        public static void AddInvKindItem(InventoryKind invKind)
        {
            if (!InvKindItems_.ContainsKey(invKind))
                InvKindItems_.Add(invKind, new InvKindItem(invKind));
        }
        /// <summary>
        /// Like AddInvKindItem but also returns the item, creating and storing it when the kind was
        /// not registered yet.
        /// </summary>
        static InvKindItem FetchInvKindItem(InventoryKind invKind)
        {
            InvKindItem item;
            if (!InvKindItems_.TryGetValue(invKind, out item))
                InvKindItems_.Add(invKind, item = new InvKindItem(invKind));
            return item;
        }
        /// <summary>
        /// Wraps a kind for the combo box; ToString supplies the shown text from
        /// Tools.GetDescription.
        /// </summary>
        class InvKindItem
        {
            private InventoryKind InvKind_;
            public InvKindItem(InventoryKind invKind)
            {
                this.InvKind_ = invKind;
            }
            public override string ToString() { return Tools.GetDescription(this.InvKind_); }
            public InventoryKind InvKind { get { return this.InvKind_; } }
        }

        /// <summary>
        /// Adds the key with quantity 0 and reset, then moves the current cell to the new row,
        /// which through CurrentCellChanged loads it into the editor.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            var accRec = this.cbAccRec.SelectedItem as AccRec;
            var inventoryData = this.InventoryTable_.AddInventory(
                    this.TradingCenter_, 
                    this.dgvInventory, 
                    accRec, 
                    new BrokerSymbol(this.edSymbolKey.Text), 
                    (this.cbInvKind.SelectedItem as InvKindItem).InvKind, 
                    0, 
                    true);
            this.dgvInventory.CurrentCell = inventoryData.Row.Cells[0];
        }

        /// <summary>
        /// Moves to the row holding the edited key, if there still is one.
        /// </summary>
        private void btnGoto_Click(object sender, EventArgs e)
        {
            var accRec = this.cbAccRec.SelectedItem as AccRec;
            var inventoryData = this.InventoryTable_.GetInventory(accRec.AccKey, this.edSymbolKey.Text,
                (this.cbInvKind.SelectedItem as InvKindItem).InvKind);
            if (inventoryData != null)
                this.dgvInventory.CurrentCell = inventoryData.Row.Cells[0];
        }

        /// <summary>
        /// A change in a key column can change the roll-over module, so that row's roll-over cell
        /// is recomputed; buy/sell and quantity changes are passed to the row's data with the
        /// column index.
        /// </summary>
        private void dgvInventory_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == InventoryForm.idxcolAccRec
                || e.ColumnIndex == InventoryForm.idxcolSymbolKey
                || e.ColumnIndex == InventoryForm.idxcolInvKind)
            {
                this.UpdateRow(e.RowIndex);
            }
            else if (e.ColumnIndex == InventoryForm.idxcolBS
               || e.ColumnIndex == InventoryForm.idxcolInventoryQuantity
               || e.ColumnIndex == InventoryForm.idxcolBookingQuantity)
            {
                var inventoryData = this.GetInventoryData(e.RowIndex);
                if (inventoryData != null)
                    inventoryData.OnCellChanged(e.ColumnIndex);
            }
        }

        #endregion

        #region private: overrides
        /// <summary>
        /// Only the AccReady state is handled: the account list is replaced by the trading
        /// center's, the combo box is refilled and roll-over cells are recomputed against the new
        /// accounts. In the mode with UpdateFlags zero the inventory is then cleared and queried
        /// again.
        /// </summary>
        private void TradingCenter_ConnectionStateChanged(BaseTradingCenter sender, BrokerConnectionState prevState)
        {
            if (sender.ConnectionState == BrokerConnectionState.AccReady)
            {
                this.AccRecs_ = this.TradingCenter_.AccRecs;

                this.cbAccRec.Items.Clear();
                this.cbAccRec.Items.AddRange(this.AccRecs_.ToArray());

                this.UpdateAllRows();
                if (this.CommonSetting_.UpdateFlags == 0)
                    this.QueryInventory();
            }
        }

        /// <summary>
        /// Clearing comes first so the query's results fill an empty table.
        /// </summary>
        private void QueryInventory()
        {
            this.ClearInventory();
            this.TradingCenter_.QueryInventory();
        }
        private void ClearInventory()
        {
            this.InventoryTable_.ClearAll();
        }
        /// <summary>
        /// Walks rows from the last index down to 0; an empty grid does nothing.
        /// </summary>
        private void UpdateAllRows()
        {
            int idx = this.dgvInventory.Rows.Count;
            while (idx > 0)
                this.UpdateRow(--idx);
        }

        /// <summary>
        /// Recomputes booking quantities for one account. First every row of the account is set
        /// back to zero by adding the negative of its booking quantity, starting at the first row
        /// found for the account with an empty symbol and stopping at the first row of another
        /// account or the table's end, so the account's rows must sit together from that index.
        /// </summary>
        public void Rebooking(AccRec acc)
        {
            int idx = this.InventoryTable_.FindFirstOfSymbol(acc.AccKey, string.Empty);
            InventoryData inventoryData;
            while (true)
            {
                inventoryData = this.InventoryTable_.GetInventoryAt(idx++);
                if (inventoryData == null)
                    break;
                if (inventoryData.AccRec != acc)
                    break;
                inventoryData._AdjBookingQuantity(-inventoryData.BookingQuantity);
            }

            // Then, from the last entry of the account's day orders, each order's remaining
            // booking quantity is added to its row. For example a row at 3 goes to 0 and back to 2
            // if one order has 2 left; orders with nothing left or no matching row change nothing.
            if (acc.AccOrders != null)
            {
                AccOrders accOrders = acc.AccOrders;
                int nDates = accOrders.TDayOrders_.Count;
                if (nDates > 0)
                {
                    AccOrders.KeyedOrders keyedOrder = accOrders.TDayOrders_.Values[nDates - 1];
                    foreach (var order in keyedOrder.Values)
                    {
                        int bookingQuantity = order.LeftBookingQuantity;
                        if (bookingQuantity != 0)
                        {
                            inventoryData = this.InventoryTable_.GetInventory(InventoryTable.MakeInvKey(order));
                            if (inventoryData != null)
                                inventoryData._AdjBookingQuantity(bookingQuantity);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for grid rows that are not InventoryRow.
        /// </summary>
        private InventoryData GetInventoryData(int rowIndex)
        {
            var dgvRow = this.dgvInventory.Rows[rowIndex] as InventoryRow;
            if (dgvRow != null)
                return dgvRow.InventoryData;
            return null;
        }
        /// <summary>
        /// Fills the roll-over cell from the roll-over setting for the row's account and symbol.
        /// </summary>
        private void UpdateRow(int rowIndex)
        {
            var inventoryData = this.GetInventoryData(rowIndex);
            if (inventoryData != null)
                this.dgvInventory.Rows[rowIndex].Cells[InventoryForm.idxcolRollOver].Value
                    = this.RollOverSetting_.GetRollOver(inventoryData.AccRec, inventoryData.BrokerSymbol);
        }

        /// <summary>
        /// Only e.RowIndex is updated, so with several rows added at once only the first is filled
        /// here; UpdateAllRows covers the rest when settings or accounts change.
        /// </summary>
        private void dgvInventory_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            this.UpdateRow(e.RowIndex);
        }

        /// <summary>
        /// The grid's own removal is cancelled and the row's data is handed to
        /// InventoryTable_.Remove instead.
        /// </summary>
        private void dgvInventory_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            InventoryRow dgvRow = e.Row as InventoryRow;
            if (dgvRow != null)
            {
                e.Cancel = true;
                this.InventoryTable_.Remove(dgvRow.InventoryData);
            }
        }
        #endregion

        private void btnClearQty0_Click(object sender, EventArgs e)
        {
            this.InventoryTable_.ClearQty0();
        }

        /// <summary>
        /// Runs every second. Without forced roll-over the limit passed is 9999, above any HHMM a
        /// clock gives (at most 2359). The symbol month check is skipped while a previous one is
        /// still marked as running.
        /// </summary>
        private void tmrRollOver_Tick(object sender, EventArgs e)
        {
            this.InventoryTable_.CheckRollOverSt(this.DeliveryMonthMods_,
                this.RollOverSetting_.IsForceRollOver ? this.RollOverSetting_.ForceRollOverHHMM : 9999);

            if (!isCheckingSymbolYYMM)
                this.CheckAPTraderSymbol(DeliveryMonthMods_, RollOverSetting_.ForceRollOverHHMM);
        }

        /// <summary>
        /// A click in the action column starts a roll-over for that row with the month modules; a
        /// click in the status column resets the row's roll-over status. Header clicks have row
        /// index -1 and are ignored.
        /// </summary>
        private void dgvInventory_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                var dgvRow = this.dgvInventory.Rows[e.RowIndex] as InventoryRow;
                if (dgvRow != null)
                {
                    if (e.ColumnIndex == InventoryForm.idxcolAction)
                        dgvRow.InventoryData.DoRollOver(this.DeliveryMonthMods_);
                    else if (e.ColumnIndex == InventoryForm.idxcolRollOverSt)
                    {
                        dgvRow.InventoryData.ResetRollOverSt();
                    }
                }
            }
        }

        /// <summary>
        /// Current time as HHMM, so 13:35 gives 1335; nothing happens before rollOverHHMM.
        /// </summary>
        public void CheckAPTraderSymbol(InventoryDeliveryMonthMods deliveryMonthMods, int rollOverHHMM)
        {
            DateTime dTime = DateTime.Now;
            int checkTime = dTime.Hour * 100 + dTime.Minute;
            if (checkTime >= rollOverHHMM)
            {
                isCheckingSymbolYYMM = true;
                try
                {
                    foreach (var modName in deliveryMonthMods.ModNames)
                    {
                        var mod = deliveryMonthMods.Get(modName);
                        if (mod != null)
                        {
                            // A module whose stored time differs from the current one, such as on
                            // first use or after the setting changed, has its done flag cleared so
                            // it is checked again.
                            if (mod.LastRollOrverHHMM != rollOverHHMM)
                            {
                                mod.isResetSymbolYYMM = false;
                                mod.LastRollOrverHHMM = rollOverHHMM;
                            }

                            // The date is packed as year*10000 + month*100 + day. When the module
                            // reports a roll-over month for today the trading center is asked to
                            // check symbol changes once and the flag is set, so later ticks skip
                            // that module.
                            if (!mod.isResetSymbolYYMM)
                            {
                                int ymd = dTime.Year * 10000 + dTime.Month * 100 + dTime.Day;
                                InventoryDeliveryMonthRec deliveryMonthRec;
                                if (mod.GetRollOverDeliveryMonthByDate(ymd, out deliveryMonthRec))
                                {
                                    this.TradingCenter_.CheckTraderSymbolChange();
                                    mod.isResetSymbolYYMM = true;
                                }
                                else
                                {
                                    mod.isResetSymbolYYMM = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.TradingCenter_.WriteLogMsg(MessageLevel.Information, "換月模組更新商品年月錯誤:" + ex.Message);
                }

                isCheckingSymbolYYMM = false;
            }
        }

        /// <summary>
        /// Static, so one check at a time across all form instances.
        /// </summary>
        private static bool isCheckingSymbolYYMM = false;

        /// <summary>
        /// Logs the given change note, then the full settings dump.
        /// </summary>
        private void WriteSettiingToLog(string changeStr)
        {            
            this.TradingCenter_.WriteLogMsg(MessageLevel.Information, changeStr);
            WriteSettiingToLog();
        }

        /// <summary>
        /// Logs the update mode, the exit type for old contracts, the forced roll-over flag and
        /// time, each roll-over entry with its method text, and each month module's persistent
        /// string.
        /// </summary>
        private void WriteSettiingToLog()
        {
            this.TradingCenter_.WriteLogMsg(MessageLevel.Information, string.Format("庫存更新設定：庫存更新方式【{0}】,舊約平倉單交易型態【{1}】",
                                                                    this.CommonSetting_.UpdateFlags == 0 ? "全自動" : "半自動",
                                                                    this.CommonSetting_.InventoryExitType == OrderEType.Auto ? "自動" : "平倉"
                ));

            string forceRollOver = string.Format("轉倉設定：是否強制轉倉【{0}】,強制轉倉時間【{1}】",
                this.RollOverSetting_.IsForceRollOver, this.RollOverSetting_.ForceRollOverHHMM);
            this.TradingCenter_.WriteLogMsg(MessageLevel.Information, forceRollOver);

            string inventoryStr;
            string rollOverMethod;
            foreach (InventoryRollOverData item in RollOverSetting_.RollOvers)
            {
                rollOverMethod = string.Empty;
                // Methods other than these three are logged with empty method text.
                switch (item.Method)
                {
                    case InventoryRollOverMethod.Spread:
                        rollOverMethod = "跨月價差委託";
                        break;
                    case InventoryRollOverMethod.TwoOrders:
                        rollOverMethod = "1平倉+1新倉";
                        break;
                    case InventoryRollOverMethod.Close:
                        rollOverMethod = "當日平倉";
                        break;
                }
                inventoryStr = string.Format("帳戶【{0}】,商品【{1}】,月份模組【{2}】,轉倉方式【{3}】,商品市場【{4}】",
                                item.AccRec.AccKey, item.SymbolID, item.MthModName, rollOverMethod, item.AccMarketDesp.Desp);
                this.TradingCenter_.WriteLogMsg(MessageLevel.Information, inventoryStr);
            }


            this.TradingCenter_.WriteLogMsg(MessageLevel.Information, "換月模組設定：");
            string modDetail;
            InventoryDeliveryMonthMod mod;
            foreach (string modName in DeliveryMonthMods_.ModNames)
            {
                mod = this.DeliveryMonthMods_.Get(modName);
                if (mod != null)
                {
                    modDetail = string.Format("{0}：{1}", modName, mod.PersistentString);
                    this.TradingCenter_.WriteLogMsg(MessageLevel.Information, modDetail);
                }
            }
        }

        private void btnSaveEdit_Click(object sender, EventArgs e)
        {
            
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Holds the timer so it is disposed with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the grid with its nine columns, the top info panel, the hidden bottom edit panel
        /// and a one-second timer that starts enabled. btnSaveEdit has DialogResult OK, which ends
        /// the modal edit dialog opened in btnEdit_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle inventoryQuantityCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle bookingQuantityCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle actionCellStyle = new DataGridViewCellStyle();
            this.dgvInventory = new DataGridView();
            this.colAccRec = new DataGridViewTextBoxColumn();
            this.colSymbolKey = new DataGridViewTextBoxColumn();
            this.colInvKind = new DataGridViewTextBoxColumn();
            this.colBS = new DataGridViewTextBoxColumn();
            this.colInventoryQuantity = new DataGridViewTextBoxColumn();
            this.colBookingQuantity = new DataGridViewTextBoxColumn();
            this.colRollOver = new DataGridViewTextBoxColumn();
            this.colRollOverSt = new DataGridViewTextBoxColumn();
            this.colAction = new DataGridViewTextBoxColumn();
            this.plInfo = new Panel();
            this.lbForceRollOver = new Label();
            this.btnClearQty0 = new Button();
            this.btnEdit = new Button();
            this.btnSetting = new Button();
            this.lbUpdateMethod = new Label();
            this.lbUpdateMethodInfo = new Label();
            this.plSaveEdit = new Panel();
            this.edSymbolKey = new TextBox();
            this.cbInvKind = new ComboBox();
            this.cbAccRec = new ComboBox();
            this.btnGoto = new Button();
            this.btnAdd = new Button();
            this.btnChgKey = new Button();
            this.btnSaveEdit = new Button();
            this.lbInvKind = new Label();
            this.lbSymbolKey = new Label();
            this.lbAccRec = new Label();
            this.tmrRollOver = new Timer(this.components);
            ((ISupportInitialize)(this.dgvInventory)).BeginInit();
            this.plInfo.SuspendLayout();
            this.plSaveEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvInventory
            // 
            this.dgvInventory.AllowUserToAddRows = false;
            this.dgvInventory.AllowUserToDeleteRows = false;
            this.dgvInventory.AllowUserToResizeRows = false;
            this.dgvInventory.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvInventory.Columns.AddRange(new DataGridViewColumn[] {
                this.colAccRec,
                this.colSymbolKey,
                this.colInvKind,
                this.colBS,
                this.colInventoryQuantity,
                this.colBookingQuantity,
                this.colRollOver,
                this.colRollOverSt,
                this.colAction});
            this.dgvInventory.Dock = DockStyle.Fill;
            this.dgvInventory.Location = new Point(0, 46);
            this.dgvInventory.Name = "dgvInventory";
            this.dgvInventory.ReadOnly = true;
            this.dgvInventory.RowHeadersWidth = 20;
            this.dgvInventory.RowTemplate.Height = 24;
            this.dgvInventory.Size = new Size(1086, 171);
            this.dgvInventory.TabIndex = 0;
            this.dgvInventory.CellClick += new DataGridViewCellEventHandler(this.dgvInventory_CellClick);
            // 
            // colAccRec
            // 
            this.colAccRec.Frozen = true;
            this.colAccRec.HeaderText = "帳戶";
            this.colAccRec.Name = "colAccRec";
            this.colAccRec.ReadOnly = true;
            this.colAccRec.Resizable = DataGridViewTriState.True;
            this.colAccRec.Width = 200;
            // 
            // colSymbolKey
            // 
            this.colSymbolKey.Frozen = true;
            this.colSymbolKey.HeaderText = "商品ID";
            this.colSymbolKey.Name = "colSymbolKey";
            this.colSymbolKey.ReadOnly = true;
            // 
            // colInvKind
            // 
            this.colInvKind.Frozen = true;
            this.colInvKind.HeaderText = "庫存種類";
            this.colInvKind.Name = "colInvKind";
            this.colInvKind.ReadOnly = true;
            // 
            // colBS
            // 
            this.colBS.HeaderText = "買/賣";
            this.colBS.Name = "colBS";
            this.colBS.ReadOnly = true;
            this.colBS.Width = 55;
            // 
            // colInventoryQuantity
            // 
            inventoryQuantityCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.colInventoryQuantity.DefaultCellStyle = inventoryQuantityCellStyle;
            this.colInventoryQuantity.HeaderText = "庫存數量";
            this.colInventoryQuantity.Name = "colInventoryQuantity";
            this.colInventoryQuantity.ReadOnly = true;
            this.colInventoryQuantity.Width = 80;
            // 
            // colBookingQuantity
            // 
            bookingQuantityCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.colBookingQuantity.DefaultCellStyle = bookingQuantityCellStyle;
            this.colBookingQuantity.HeaderText = "預扣數量";
            this.colBookingQuantity.Name = "colBookingQuantity";
            this.colBookingQuantity.ReadOnly = true;
            this.colBookingQuantity.Width = 80;
            // 
            // colRollOver
            // 
            this.colRollOver.HeaderText = "轉倉交易月份模組";
            this.colRollOver.Name = "colRollOver";
            this.colRollOver.ReadOnly = true;
            this.colRollOver.Resizable = DataGridViewTriState.True;
            this.colRollOver.Width = 130;
            // 
            // colRollOverSt
            // 
            this.colRollOverSt.HeaderText = "狀態";
            this.colRollOverSt.Name = "colRollOverSt";
            this.colRollOverSt.ReadOnly = true;
            this.colRollOverSt.Resizable = DataGridViewTriState.True;
            // 
            // colAction
            // 
            actionCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.colAction.DefaultCellStyle = actionCellStyle;
            this.colAction.HeaderText = "作業/訊息";
            this.colAction.Name = "colAction";
            this.colAction.ReadOnly = true;
            this.colAction.Width = 200;
            // 
            // plInfo
            // 
            this.plInfo.Controls.Add(this.lbForceRollOver);
            this.plInfo.Controls.Add(this.btnClearQty0);
            this.plInfo.Controls.Add(this.btnEdit);
            this.plInfo.Controls.Add(this.btnSetting);
            this.plInfo.Controls.Add(this.lbUpdateMethod);
            this.plInfo.Controls.Add(this.lbUpdateMethodInfo);
            this.plInfo.Dock = DockStyle.Top;
            this.plInfo.Location = new Point(0, 0);
            this.plInfo.Name = "plInfo";
            this.plInfo.Size = new Size(1086, 46);
            this.plInfo.TabIndex = 1;
            // 
            // lbForceRollOver
            // 
            this.lbForceRollOver.AutoSize = true;
            this.lbForceRollOver.Location = new Point(98, 26);
            this.lbForceRollOver.Name = "lbForceRollOver";
            this.lbForceRollOver.Size = new Size(230, 12);
            this.lbForceRollOver.TabIndex = 2;
            this.lbForceRollOver.Text = "啟用強迫轉倉，在強迫轉倉日的 13:35 開始(轉倉會以5口為拆單單位送單)";
            // 
            // btnClearQty0
            // 
            this.btnClearQty0.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClearQty0.Location = new Point(911, 4);
            this.btnClearQty0.Name = "btnClearQty0";
            this.btnClearQty0.Size = new Size(83, 39);
            this.btnClearQty0.TabIndex = 2;
            this.btnClearQty0.Text = "清除: 數量0";
            this.btnClearQty0.UseVisualStyleBackColor = true;
            this.btnClearQty0.Click += new EventHandler(this.btnClearQty0_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnEdit.Location = new Point(1000, 4);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(83, 39);
            this.btnEdit.TabIndex = 3;
            this.btnEdit.Text = "修改庫存";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.Location = new Point(4, 4);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new Size(83, 39);
            this.btnSetting.TabIndex = 1;
            this.btnSetting.Text = "修改設定...";
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Click += new EventHandler(this.btnSetting_Click);
            // 
            // lbUpdateMethod
            // 
            this.lbUpdateMethod.AutoSize = true;
            this.lbUpdateMethod.Location = new Point(179, 7);
            this.lbUpdateMethod.Name = "lbUpdateMethod";
            this.lbUpdateMethod.Size = new Size(41, 12);
            this.lbUpdateMethod.TabIndex = 0;
            this.lbUpdateMethod.Text = "全自動";
            // 
            // lbUpdateMethodInfo
            // 
            this.lbUpdateMethodInfo.AutoSize = true;
            this.lbUpdateMethodInfo.Location = new Point(98, 7);
            this.lbUpdateMethodInfo.Name = "lbUpdateMethodInfo";
            this.lbUpdateMethodInfo.Size = new Size(80, 12);
            this.lbUpdateMethodInfo.TabIndex = 0;
            this.lbUpdateMethodInfo.Text = "庫存更新方式:";
            // 
            // plSaveEdit
            // 
            this.plSaveEdit.Controls.Add(this.edSymbolKey);
            this.plSaveEdit.Controls.Add(this.cbInvKind);
            this.plSaveEdit.Controls.Add(this.cbAccRec);
            this.plSaveEdit.Controls.Add(this.btnGoto);
            this.plSaveEdit.Controls.Add(this.btnAdd);
            this.plSaveEdit.Controls.Add(this.btnChgKey);
            this.plSaveEdit.Controls.Add(this.btnSaveEdit);
            this.plSaveEdit.Controls.Add(this.lbInvKind);
            this.plSaveEdit.Controls.Add(this.lbSymbolKey);
            this.plSaveEdit.Controls.Add(this.lbAccRec);
            this.plSaveEdit.Dock = DockStyle.Bottom;
            this.plSaveEdit.Location = new Point(0, 217);
            this.plSaveEdit.Name = "plSaveEdit";
            this.plSaveEdit.Size = new Size(1086, 54);
            this.plSaveEdit.TabIndex = 2;
            this.plSaveEdit.Visible = false;
            // 
            // edSymbolKey
            // 
            this.edSymbolKey.Location = new Point(35, 28);
            this.edSymbolKey.Name = "edSymbolKey";
            this.edSymbolKey.Size = new Size(206, 22);
            this.edSymbolKey.TabIndex = 20;
            this.edSymbolKey.TextChanged += new EventHandler(this.edKeyChanged);
            // 
            // cbInvKind
            // 
            this.cbInvKind.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbInvKind.FormattingEnabled = true;
            this.cbInvKind.Location = new Point(295, 7);
            this.cbInvKind.Name = "cbInvKind";
            this.cbInvKind.Size = new Size(206, 20);
            this.cbInvKind.TabIndex = 30;
            this.cbInvKind.SelectedIndexChanged += new EventHandler(this.edKeyChanged);
            // 
            // cbAccRec
            // 
            this.cbAccRec.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAccRec.FormattingEnabled = true;
            this.cbAccRec.Location = new Point(35, 4);
            this.cbAccRec.Name = "cbAccRec";
            this.cbAccRec.Size = new Size(206, 20);
            this.cbAccRec.TabIndex = 10;
            this.cbAccRec.SelectedIndexChanged += new EventHandler(this.edKeyChanged);
            // 
            // btnGoto
            // 
            this.btnGoto.Location = new Point(633, 4);
            this.btnGoto.Name = "btnGoto";
            this.btnGoto.Size = new Size(56, 46);
            this.btnGoto.TabIndex = 60;
            this.btnGoto.Text = "移至";
            this.btnGoto.UseVisualStyleBackColor = true;
            this.btnGoto.Click += new EventHandler(this.btnGoto_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(571, 4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(56, 46);
            this.btnAdd.TabIndex = 50;
            this.btnAdd.Text = "新增";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnChgKey
            // 
            this.btnChgKey.Location = new Point(509, 4);
            this.btnChgKey.Name = "btnChgKey";
            this.btnChgKey.Size = new Size(56, 46);
            this.btnChgKey.TabIndex = 40;
            this.btnChgKey.Text = "修改";
            this.btnChgKey.UseVisualStyleBackColor = true;
            this.btnChgKey.Click += new EventHandler(this.btnChgKey_Click);
            // 
            // btnSaveEdit
            // 
            this.btnSaveEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSaveEdit.BackColor = Color.LightCoral;
            this.btnSaveEdit.DialogResult = DialogResult.OK;
            this.btnSaveEdit.Location = new Point(1000, 4);
            this.btnSaveEdit.Name = "btnSaveEdit";
            this.btnSaveEdit.Size = new Size(83, 46);
            this.btnSaveEdit.TabIndex = 70;
            this.btnSaveEdit.Text = "儲存修改";
            this.btnSaveEdit.UseVisualStyleBackColor = false;
            this.btnSaveEdit.Click += new EventHandler(this.btnSaveEdit_Click);
            // 
            // lbInvKind
            // 
            this.lbInvKind.AutoSize = true;
            this.lbInvKind.Location = new Point(263, 10);
            this.lbInvKind.Name = "lbInvKind";
            this.lbInvKind.Size = new Size(32, 12);
            this.lbInvKind.TabIndex = 0;
            this.lbInvKind.Text = "種類:";
            // 
            // lbSymbolKey
            // 
            this.lbSymbolKey.AutoSize = true;
            this.lbSymbolKey.Location = new Point(3, 31);
            this.lbSymbolKey.Name = "lbSymbolKey";
            this.lbSymbolKey.Size = new Size(32, 12);
            this.lbSymbolKey.TabIndex = 0;
            this.lbSymbolKey.Text = "商品:";
            // 
            // lbAccRec
            // 
            this.lbAccRec.AutoSize = true;
            this.lbAccRec.Location = new Point(3, 7);
            this.lbAccRec.Name = "lbAccRec";
            this.lbAccRec.Size = new Size(32, 12);
            this.lbAccRec.TabIndex = 0;
            this.lbAccRec.Text = "帳號:";
            // 
            // tmrRollOver
            // 
            this.tmrRollOver.Enabled = true;
            this.tmrRollOver.Interval = 1000;
            this.tmrRollOver.Tick += new EventHandler(this.tmrRollOver_Tick);
            // 
            // InventoryForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1086, 271);
            this.Controls.Add(this.dgvInventory);
            this.Controls.Add(this.plInfo);
            this.Controls.Add(this.plSaveEdit);
            this.Name = "InventoryForm";
            this.Text = "庫存部位";
            ((ISupportInitialize)(this.dgvInventory)).EndInit();
            this.plInfo.ResumeLayout(false);
            this.plInfo.PerformLayout();
            this.plSaveEdit.ResumeLayout(false);
            this.plSaveEdit.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Created in InitializeComponent; the constructor reads the column Index values only after
        /// that.
        /// </summary>
        private DataGridView dgvInventory;
        private Panel plInfo;
        private Label lbUpdateMethod;
        private Label lbUpdateMethodInfo;
        private Button btnSetting;
        private Label lbForceRollOver;
        private Button btnEdit;
        private Panel plSaveEdit;
        private Button btnSaveEdit;
        private Label lbAccRec;
        private ComboBox cbAccRec;
        private TextBox edSymbolKey;
        private Label lbSymbolKey;
        private Button btnChgKey;
        private Button btnAdd;
        private Button btnGoto;
        private Button btnClearQty0;
        private Timer tmrRollOver;
        private DataGridViewTextBoxColumn colAccRec;
        private DataGridViewTextBoxColumn colSymbolKey;
        private DataGridViewTextBoxColumn colInvKind;
        private DataGridViewTextBoxColumn colBS;
        private DataGridViewTextBoxColumn colInventoryQuantity;
        private DataGridViewTextBoxColumn colBookingQuantity;
        private DataGridViewTextBoxColumn colRollOver;
        private DataGridViewTextBoxColumn colRollOverSt;
        private DataGridViewTextBoxColumn colAction;
        private ComboBox cbInvKind;
        private Label lbInvKind;
        #endregion
    }
}
