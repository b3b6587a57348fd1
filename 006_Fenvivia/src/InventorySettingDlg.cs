/*
 * Edits three groups of inventory settings: how inventory is updated, named delivery-month modules
 * (lists of date rows), and per-account roll-over rows. Execute connects the trading center, fills
 * the controls from the caller's objects through the InitControls overloads, shows the dialog
 * modally, and only when Save closes it writes the values back through the LoadSettings overloads.
 * Delivery-month modules are edited in the working copy CurrentDeliveryMonthMods_, and the grid
 * shows one module at a time, named by CurrentDeliveryMonthModName_. dgvDeliveryMonthsSaveCurrent
 * must run before the grid switches module, exports, imports or saves, or grid edits are lost.
 * Roll-over rows are re-checked against the account list and the working module names whenever the
 * roll-over tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Fenvivia
{
	public partial class InventorySettingDlg : Form
	{
		/// <summary>
		/// Cell indexes follow the designer's column order. Cells hold ints: dates as YYYYMMDD and
		/// the delivery month as YYYYMM.
		/// </summary>
		const int COLIDX_STARTDATE = 0;
		const int COLIDX_ROLLOVERDATE = 1;
		const int COLIDX_DELIVERYMONTH = 2;

		BaseTradingCenter TradingCenter_;
		/// <summary>
		/// Name of the module the grid shows. Null means no module is shown, and
		/// dgvDeliveryMonthsSaveCurrent then does nothing.
		/// </summary>
		String CurrentDeliveryMonthModName_;
		/// <summary>
		/// Accounts used to validate the account cells of the roll-over grid; replaced by
		/// SetAccRecs.
		/// </summary>
		AccRecs AccRecs_;

		#region private

		#region 庫存更新

		/// <summary>
		/// Flags other than these two leave the radio buttons as they already are. The exit type is
		/// always set to Auto, whatever the stored value.
		/// </summary>
		void InitControls(InventoryCommonSetting commonSetting)
		{
			switch (commonSetting.UpdateFlags)
			{
				case InventoryUpdateFlags.Auto: rbInventoryUpdateAuto.Checked = true; break;
				case InventoryUpdateFlags.InitByManualDealUpdate: rbInventoryUpdateHalfAuto.Checked = true; break;
			}
			rbInventoryETypeAuto.Checked = true;
		}
		/// <summary>
		/// Any state other than the Auto radio, including the invisible manual radio, is saved as
		/// InitByManualDealUpdate.
		/// </summary>
		void LoadSettings(InventoryCommonSetting commonSetting)
		{
			if (rbInventoryUpdateAuto.Checked) commonSetting.UpdateFlags = InventoryUpdateFlags.Auto;
			else commonSetting.UpdateFlags = InventoryUpdateFlags.InitByManualDealUpdate;
			commonSetting.InventoryExitType = OrderEType.Auto;
		}

		#endregion

		#region 交割月份

		/// <summary>
		/// Working copy. Edits reach the caller's object only through LoadSettings after Save.
		/// </summary>
		InventoryDeliveryMonthMods CurrentDeliveryMonthMods_ = new InventoryDeliveryMonthMods();
		/// <summary>
		/// Setting SelectedIndex raises SelectedIndexChanged, which loads the first module into the
		/// grid. With no modules, the handler is called directly so the grid is cleared and
		/// disabled.
		/// </summary>
		void InitControls(InventoryDeliveryMonthMods deliveryMonthMods)
		{
			this.CurrentDeliveryMonthMods_.AssignFrom(deliveryMonthMods);

			cbDeliveryMonthModName.Items.Clear();
			if (deliveryMonthMods.ModNames.Count > 0)
			{
				String[] modNames = new String[deliveryMonthMods.ModNames.Count];
				deliveryMonthMods.ModNames.CopyTo(modNames, 0);
				cbDeliveryMonthModName.Items.AddRange(modNames);
				cbDeliveryMonthModName.SelectedIndex = 0;
			}
			else cbDeliveryMonthModName_SelectedIndexChanged(this.cbDeliveryMonthModName, EventArgs.Empty);
		}
		/// <summary>
		/// Flushes the grid into the working copy first; otherwise the rows of the shown module
		/// would be missing from the result.
		/// </summary>
		void LoadSettings(InventoryDeliveryMonthMods deliveryMonthMods)
		{
			dgvDeliveryMonthsSaveCurrent();
			deliveryMonthMods.AssignFrom(this.CurrentDeliveryMonthMods_);
		}
		private void btnAddDeliveryMonthMod_Click(object sender, EventArgs e)
		{
			Tools.AddComboBoxItem(this.cbDeliveryMonthModName, "新增交易月份模組", "交易月份模組名稱:", true);
		}
		/// <summary>
		/// Both branches go through dgvDeliveryMonthsInit, which first saves the previously shown
		/// module before the grid is reloaded or emptied.
		/// </summary>
		private void cbDeliveryMonthModName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cbDeliveryMonthModName.SelectedItem == null)
			{
				this.btnDelDeliveryMonthMod.Enabled = false;
				this.dgvDeliveryMonths.Enabled = false;
				dgvDeliveryMonthsInit(null);
			}
			else
			{
				this.btnDelDeliveryMonthMod.Enabled = true;
				this.dgvDeliveryMonths.Enabled = true;
				dgvDeliveryMonthsInit(cbDeliveryMonthModName.SelectedItem.ToString());
			}
		}
		/// <summary>
		/// Rebuilds the shown module from the grid, replacing its whole content. A row whose
		/// roll-over date and delivery month are both zero is skipped, so blank rows are dropped. A
		/// zero start date is kept, because zero means the row starts after the forced roll-over.
		/// </summary>
		void dgvDeliveryMonthsSaveCurrent()
		{
			if (String.IsNullOrEmpty(this.CurrentDeliveryMonthModName_)) return;

			List<InventoryDeliveryMonthRec> recs = new List<InventoryDeliveryMonthRec>();
			InventoryDeliveryMonthRec rec = new InventoryDeliveryMonthRec();
			foreach (DataGridViewRow row in this.dgvDeliveryMonths.Rows)
			{
				rec.NewStartYYYYMMDD_ = Tools.Object2<int>(row.Cells[COLIDX_STARTDATE]);
				rec.RollOverYYYYMMDD_ = Tools.Object2<int>(row.Cells[COLIDX_ROLLOVERDATE]);
				rec.NewDeliveryYYYYMM_ = Tools.Object2<int>(row.Cells[COLIDX_DELIVERYMONTH]);
				if (rec.RollOverYYYYMMDD_ == 0 && rec.NewDeliveryYYYYMM_ == 0) continue;
				recs.Add(rec);
			}

			InventoryDeliveryMonthMod mod = this.CurrentDeliveryMonthMods_.Fetch(this.CurrentDeliveryMonthModName_);
			mod.Clear();
			mod.AddRange(recs);
		}
		/// <summary>
		/// The old module must be saved before CurrentDeliveryMonthModName_ changes. Otherwise the
		/// old rows would be written into the newly selected module.
		/// </summary>
		void dgvDeliveryMonthsInit(String modName)
		{
			dgvDeliveryMonthsSaveCurrent();

			this.CurrentDeliveryMonthModName_ = modName;
			this.dgvDeliveryMonths.Rows.Clear();
			if (modName == null) return;

			InventoryDeliveryMonthMod mod = this.CurrentDeliveryMonthMods_.Fetch(modName);
			int modCount = mod.Count;
			if (modCount <= 0) return;

			DataGridViewRow[] rows = new DataGridViewRow[modCount];
			for (int i = 0; i < modCount; i++)
			{
				InventoryDeliveryMonthRec rec = mod[i];
				(rows[i] = new DataGridViewRow()).CreateCells(this.dgvDeliveryMonths,
					rec.NewStartYYYYMMDD_,
					rec.RollOverYYYYMMDD_,
					rec.NewDeliveryYYYYMM_);
			}
			this.dgvDeliveryMonths.Rows.AddRange(rows);
		}
		
		/// <summary>
		/// Turns the stored ints into display text, and flags a start date later than the roll-over
		/// date.
		/// </summary>
		private void dgvDeliveryMonths_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			//檢查格式等可在 CellValidating 時進行
			if (e.Value == null)
			{
				if (e.ColumnIndex == COLIDX_STARTDATE)
				{
					e.FormattingApplied = true;
					e.Value = "舊約強迫轉倉後";
				}
				return;
			}

			e.FormattingApplied = true;
			// A zero or null start date shows the "after forced roll-over" text; zero in the other
			// columns shows blank.
			int v = Tools.Object2<int>(e.Value);
			if (v == 0)
			{
				e.Value = e.ColumnIndex == COLIDX_STARTDATE ? "舊約強迫轉倉後" : "";
			}
			else switch (e.ColumnIndex)
			{
				case COLIDX_STARTDATE:
				case COLIDX_ROLLOVERDATE:
					// For a YYYYMMDD value v, v / 10000 gives the year, (v / 100) % 100 the month
					// and v % 100 the day.
					e.Value = String.Format("{0}/{1:D2}/{2:D2}", v / 10000, (v / 100) % 100, (v % 100)); break;
				// For a YYYYMM value v, v / 100 gives the year and v % 100 the month.
				default: e.Value = String.Format("{0:D2}/{1:D2}", v / 100, v % 100); break;
			}

			// A zero start date makes the comparison 0 <= roll-over date true, so such rows never
			// get the error text.
			if (e.ColumnIndex <= COLIDX_ROLLOVERDATE)
			{
				DataGridViewRow row = dgvDeliveryMonths.Rows[e.RowIndex];
				row.Cells[e.ColumnIndex].ErrorText = Tools.Object2<int>(row.Cells[COLIDX_STARTDATE]) <= Tools.Object2<int>(row.Cells[COLIDX_ROLLOVERDATE])
					? null
					: colNewStartDate.HeaderText + " 必須≦ " + colRollOverDate.HeaderText;
			}
		}
		/// <summary>
		/// Setting Cancel keeps the editor open until the value is corrected. The date flag is true
		/// for the two date columns. A negative result means the text did not parse, which the
		/// start-date column tolerates.
		/// </summary>
		private void dgvDeliveryMonths_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			object value = e.FormattedValue;
			if (value == null) return;
			int v = Tools.TryParseDate(value.ToString(), e.ColumnIndex < COLIDX_DELIVERYMONTH);
			if (v < 0 && e.ColumnIndex != COLIDX_STARTDATE)
			{
				e.Cancel = true;
				MessageBox.Show("日期格式錯誤", this.dgvDeliveryMonths.Columns[e.ColumnIndex].HeaderText, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if (e.ColumnIndex == COLIDX_DELIVERYMONTH)
			{
				// A delivery month is rejected if its parsed value equals that of any other
				// committed row. The row being edited and the new-row placeholder are skipped.
				for (int i = 0; i < this.dgvDeliveryMonths.Rows.Count; i++)
				{
					if (dgvDeliveryMonths.Rows[i].Index == e.RowIndex || dgvDeliveryMonths.Rows[i].IsNewRow) continue;
					if (String.IsNullOrEmpty(e.FormattedValue.ToString())) continue;
					if (Tools.Object2<int>(Tools.TryParseDate(Tools.Object2String(dgvDeliveryMonths.Rows[i].Cells[COLIDX_DELIVERYMONTH]), false))
						==
						Tools.Object2<int>(Tools.TryParseDate(e.FormattedValue.ToString(), false)))
					{
						e.Cancel = true;
						MessageBox.Show("新倉年月重複", this.dgvDeliveryMonths.Columns[e.ColumnIndex].HeaderText, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
		/// <summary>
		/// Replaces the typed text with the parsed int, so formatting and saving work on numbers.
		/// Text that does not parse stays in the cell as it was.
		/// </summary>
		void dgvDeliveryMonths_CellEndEdit(Object sender, DataGridViewCellEventArgs e)
		{
			Object value = this.dgvDeliveryMonths.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (value == null) return;
			int v = Tools.TryParseDate(value.ToString(), e.ColumnIndex < COLIDX_DELIVERYMONTH);
			if (v >= 0) this.dgvDeliveryMonths.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = v;
		}

		private void btnDelDeliveryMonthMod_Click(object sender, EventArgs e)
		{
			Object selItem = Tools.DelComboBoxItem(this.cbDeliveryMonthModName, "刪除交易月份模組", "交易月份模組名稱:");
			// The working copy is changed only when Tools returns the item it removed from the
			// combo box.
			if (selItem != null) this.CurrentDeliveryMonthMods_.Remove(selItem.ToString());
		}
		/// <summary>
		/// Walks backward so that RemoveAt does not shift rows not yet visited. A row is removed
		/// only if its start date and roll-over date are before today and its delivery month is
		/// before today's YYYYMM (todayYYYYMMDD / 100). An unparsable date is negative, so it
		/// counts as past.
		/// </summary>
		private void btnRemoveOld_Click(object sender, EventArgs e)
		{
			int todayYYYYMMDD = Tools.GetTodayYYYYMMDD();
			for (int rowIndex = dgvDeliveryMonths.RowCount - 1; rowIndex >= 0; --rowIndex)
			{
				DataGridViewRow row = dgvDeliveryMonths.Rows[rowIndex];
				if (row.IsNewRow) continue;
				int v = Tools.TryParseDate(Tools.Object2String(row.Cells[COLIDX_STARTDATE]), true);
				if (v >= todayYYYYMMDD) continue;
				v = Tools.TryParseDate(Tools.Object2String(row.Cells[COLIDX_ROLLOVERDATE]), true);
				if (v >= todayYYYYMMDD) continue;
				if (Tools.Object2<int>(row.Cells[COLIDX_DELIVERYMONTH]) >= todayYYYYMMDD / 100) continue;
				dgvDeliveryMonths.Rows.RemoveAt(rowIndex);
			}
		}

		#endregion

		#region 転倉設定
		
		/// <summary>
		/// Module names and accounts may have changed elsewhere, so the roll-over tab is refreshed
		/// each time it is about to be shown.
		/// </summary>
		private void tcSettings_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (e.TabPage == this.tpRollOver) UpdateRollOverPage();
		}
		/// <summary>
		/// Copies the current module names into the combo column. Each row is then re-checked,
		/// where null means use the cell's stored value.
		/// </summary>
		void UpdateRollOverPage()
		{
			colDeliveryMonthMod.Items.Clear();
			String[] strs = new String[this.cbDeliveryMonthModName.Items.Count];
			this.cbDeliveryMonthModName.Items.CopyTo(strs, 0);
			colDeliveryMonthMod.Items.AddRange(strs);

			for (int rowIndex = dgvRollOvers.Rows.Count - 1; rowIndex >= 0; --rowIndex)
			{
				if (dgvRollOvers.Rows[rowIndex].IsNewRow) continue;
				CheckRollOverAccRec(rowIndex, null);
				CheckRollOverModName(rowIndex, null);
			}
		}
		/// <summary>
		/// Parses the "HH:MM" text as HHMM with the colon removed. If parsing fails, the previous
		/// ForceRollOverHHMM is kept. Rows without a valid account are dropped.
		/// </summary>
		void LoadSettings(InventoryRollOverSetting rollOverSetting)
		{
			rollOverSetting.IsForceRollOver = cbForceRollOver.Checked;
			String str = this.edRollOverTime.Text;
			int markIndex = str.IndexOf(':');
			if (markIndex >= 0) str = str.Remove(markIndex, 1);
			int hhmm;
			if (int.TryParse(str, out hhmm)) rollOverSetting.ForceRollOverHHMM = hhmm;

			rollOverSetting.Clear();
			foreach (DataGridViewRow row in this.dgvRollOvers.Rows)
			{
				AccRec accRec = Tools.CellValue2AccRec(row.Cells[0]);
				if (accRec == null) continue;
				String sRollOverMethod = Tools.Object2String(row.Cells[3]);
				AccMarketDesp accMarketDesp = Tools.CellValue2Item<AccMarketDesp>(row.Cells[4]);
				// The method comes from the first character of the combo text. For example, item
				// "2. …" gives '2' - '0' = 2. An empty cell gives Spread.
				InventoryRollOverMethod rollOverMethod = String.IsNullOrEmpty(sRollOverMethod) ? InventoryRollOverMethod.Spread : (InventoryRollOverMethod)(sRollOverMethod[0] - '0');

				rollOverSetting.Add(
					accRec,
					Tools.Object2String(row.Cells[1]),
					Tools.Object2String(row.Cells[2]),
					rollOverMethod,
					accMarketDesp);
			}
		}
		/// <summary>
		/// HHMM is shown as "HH:MM": 1326 gives 13 and 26. The method value minus one indexes the
		/// combo items, so method 1 maps to the first item.
		/// </summary>
		void InitControls(InventoryRollOverSetting rollOverSetting)
		{
			this.cbForceRollOver.Checked = rollOverSetting.IsForceRollOver;
			int hhmm = rollOverSetting.ForceRollOverHHMM;
			this.edRollOverTime.Text = String.Format("{0:D2}:{1:D2}", hhmm / 100, hhmm % 100);

			this.dgvRollOvers.Rows.Clear();
			if (rollOverSetting.Count > 0)
			{
				DataGridViewRow[] rows = new DataGridViewRow[rollOverSetting.Count];
				int rowIndex = -1;
				foreach (InventoryRollOverData data in rollOverSetting.RollOvers)
				{
					rows[++rowIndex] = new DataGridViewRow();
					rows[rowIndex].CreateCells(this.dgvRollOvers, data.AccRec, data.SymbolID, data.MthModName, this.colRollOverMethod.Items[(int)data.Method - 1], data.AccMarketDesp);
				}
				this.dgvRollOvers.Rows.AddRange(rows);
			}
		}

		/// <summary>
		/// Raised when a cell value is not among its combo items. An unknown module name is added
		/// to the items so it can still be displayed, and CheckRollOverModName then flags it.
		/// </summary>
		private void dgvRollOvers_DataError(Object sender, DataGridViewDataErrorEventArgs e)
		{
			DataGridViewCell cell = dgvRollOvers.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (e.ColumnIndex == colAccRec.Index)
			{
				Tools.AccCell_DataError(this.colAccRec, cell);
				return;
			}
			if (e.ColumnIndex == colDeliveryMonthMod.Index)
			{
				colDeliveryMonthMod.Items.Add(Tools.Object2String(cell));
				return;
			}
			if (e.ColumnIndex == colRollOverMarketIndex.Index)
			{
				Tools.dgvComboBoxColumn_DataError(this.dgvRollOvers, e.RowIndex, this.colRollOverMarketIndex, false);
				return;
			}
		}
		private void dgvRollOvers_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex == colAccRec.Index)
			{
				CheckRollOverAccRec(e.RowIndex, e.FormattedValue);
				return;
			}
			if (e.ColumnIndex == colDeliveryMonthMod.Index)
			{
				CheckRollOverModName(e.RowIndex, e.FormattedValue);
				return;
			}
			if (e.ColumnIndex == colRollOverMarketIndex.Index)
			{
				Tools.dgvComboBoxColumn_CellValidating(this.dgvRollOvers, e, this.colRollOverMarketIndex, typeof(AccMarketDesp));
				return;
			}
		}
		/// <summary>
		/// Tag remembers the account the market list was built for, so the list is rebuilt only
		/// when it is empty or the account changed. Only markets flagged HasExpired are listed.
		/// With a known account, a market is listed only if all its bits are in the account's
		/// market; for example, market A with account A|B gives A &amp; (A|B) == A, so it is
		/// included.
		/// </summary>
		void CheckRollOverAccRec(int rowIndex, Object cellValue)
		{
			DataGridViewRow row = dgvRollOvers.Rows[rowIndex];
			AccRec accRec = Tools.AccCell_Validating(this.AccRecs_, row.Cells[this.colAccRec.Index], cellValue);

			//處理市場
			DataGridViewComboBoxCell cell = row.Cells[this.colRollOverMarketIndex.Index] as DataGridViewComboBoxCell;
			if (cell.Items.Count == 0 || cell.Tag != accRec)
			{
				cell.Items.Clear();
				cell.Tag = accRec;
				int marketCount = AccMarketManager.AccMarketCount;
				AccMarket checkAccMarket = accRec == null ? AccMarket.None : accRec.AccMarket;
				for (int i = 0; i < marketCount; i++)
				{
					AccMarketDesp desp = AccMarketManager.GetAccMarketDesp(i);
					if (desp == null || (desp.Flags & AccMarketFlags.HasExpired) != AccMarketFlags.HasExpired) continue;
					if (checkAccMarket == AccMarket.None || (desp.AccMarket & checkAccMarket) == desp.AccMarket)
						cell.Items.Add(desp);
				}
			}
		}
		/// <summary>
		/// Only sets ErrorText and never cancels the edit, so a missing module is shown but not
		/// blocked.
		/// </summary>
		void CheckRollOverModName(int rowIndex, Object cellValue)
		{
			DataGridViewCell cell = dgvRollOvers.Rows[rowIndex].Cells[this.colDeliveryMonthMod.Index];
			if (cellValue == null) cellValue = cell.Value;
			cell.ErrorText = this.CurrentDeliveryMonthMods_.ContainsModName(Tools.Object2String(cellValue)) ? null : "找不到交割月份模組!";
		}

		#endregion

		#endregion


		#region Public / Override

		public InventorySettingDlg(BaseTradingCenter tradingCenter)
		{
			InitializeComponent();

			this.TradingCenter_ = tradingCenter;
			this.Icon = tradingCenter.Icon;
			// Wired before any connection, so the account list refreshes whenever the connection
			// reaches AccReady.
			this.TradingCenter_.ConnectionStateChanged += this.TradingCenter_ConnectionStateChanged;

			this.dgvRollOvers.DataError += this.dgvRollOvers_DataError;
			this.dgvRollOvers.CellValidating += this.dgvRollOvers_CellValidating;
		}
		void TradingCenter_ConnectionStateChanged(BaseTradingCenter sender, BrokerConnectionState prevState)
		{
			if (sender.ConnectionState == BrokerConnectionState.AccReady) this.SetAccRecs(this.TradingCenter_.AccRecs);
		}
		void SetAccRecs(AccRecs accRecs)
		{
			this.AccRecs_ = accRecs;

			this.colAccRec.Items.Clear();
			this.colAccRec.Items.AddRange(accRecs.ToArray());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// CurrentDeliveryMonthModName_ is cleared before InitControls replaces the working copy,
		/// so the first grid load does not save stale rows into it. Selecting does not fire for a
		/// tab that is already selected, so the roll-over page is refreshed here. Any result other
		/// than Save returns false and leaves the caller's objects untouched.
		/// </summary>
		public bool Execute(InventoryCommonSetting commonSetting, InventoryDeliveryMonthMods deliveryMonthMods, InventoryRollOverSetting rollOverSetting, AccRecs accRecs)
		{
			this.TradingCenter_.Connect();
			SetAccRecs(accRecs);

			this.CurrentDeliveryMonthModName_ = null;
			this.dgvDeliveryMonths.Enabled = false;
			InitControls(commonSetting);
			InitControls(deliveryMonthMods);
			InitControls(rollOverSetting);
			if (this.tcSettings.SelectedTab == this.tpRollOver) UpdateRollOverPage();

			if (ShowDialog() != btnSave.DialogResult) return false;

			LoadSettings(commonSetting);
			LoadSettings(deliveryMonthMods);
			LoadSettings(rollOverSetting);
			return true;
		}
		public string GetUpdateMethodInfo(InventoryUpdateFlags updateFlags)
		{
			switch (updateFlags)
			{
				case InventoryUpdateFlags.Auto: return this.rbInventoryUpdateAuto.Text;
				case InventoryUpdateFlags.InitByManualDealUpdate: return this.rbInventoryUpdateHalfAuto.Text;
			}
			// Flags other than Auto and InitByManualDealUpdate fall through to this fallback text.
			return "Unknow?";
		}
		public string GetForceRollOverInfo(InventoryRollOverSetting rollOverSetting)
		{
			if (!rollOverSetting.IsForceRollOver)
				return "停用強迫轉倉(轉倉會以5口為拆單單位送單)";

			int hhmm = rollOverSetting.ForceRollOverHHMM;
			return String.Format("啟用強迫轉倉，在強迫轉倉日的 {0:D2}:{1:D2} 開始(轉倉會以5口為拆單單位送單)", hhmm / 100, hhmm % 100);
		}

		/// <summary>
		/// ImportMods works on a copy, so a failed import leaves the working copy unchanged. On
		/// success, the name is cleared so that reloading does not write the old grid into the
		/// imported set, and InitControls then copies srcMods into the working copy.
		/// </summary>
		private void btnImportDeliveryMonth_Click(object sender, EventArgs e)
		{
			dgvDeliveryMonthsSaveCurrent();
			InventoryDeliveryMonthMods srcMods = new InventoryDeliveryMonthMods();
			srcMods.AssignFrom(this.CurrentDeliveryMonthMods_);
			if (Tools.ImportMods(srcMods, "交易月份模組"))
			{
				this.CurrentDeliveryMonthModName_ = null;
				this.InitControls(srcMods);
			}
		}

		private void btnExportDeliveryMonth_Click(object sender, EventArgs e)
		{
			// Flushes the grid first so that unsaved rows of the shown module are included in the
			// export.
			dgvDeliveryMonthsSaveCurrent();
			Tools.ExportMods(this.CurrentDeliveryMonthMods_, "交易月份模組");
		}
		
		#endregion
	}
}
