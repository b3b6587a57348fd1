/*
 * An editor panel for an AccGroup, built as a grid. It has an account combo column, a
 * quantity-multiplier column, and one checkbox column per market descriptor; the checkbox columns
 * are created lazily on the first LoadControlsFrom call. LoadControlsFrom turns each AccQty into a
 * row, and SaveCurrentSettingTo rebuilds the group from the rows, keeping only the checked markets
 * that the row's account supports. SetAccRecs supplies the selectable accounts. The grid handlers
 * reject a duplicate account, forward data errors and mark market cells the chosen account cannot
 * use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Fenvivia
{
  public class AccGroupPanel : TModsBasePanel<AccGroup>
  {
    private System.ComponentModel.IContainer components;
    private DataGridView dgvAccRecs;
    private DataGridViewComboBoxColumn colAccRec;
    private DataGridViewTextBoxColumn colAccQtyMul;

    /// <summary>
    /// Each column's Tag holds its AccMarketDesp, which is how the save, load and paint code map a
    /// column back to its market flag; the array stays null until the first LoadControlsFrom call.
    /// </summary>
    private DataGridViewCheckBoxColumn[] colAccMarkets;
    /// <summary>
    /// Account list set by SetAccRecs and used by CellValidating to resolve what the user picked;
    /// it is null until SetAccRecs is called.
    /// </summary>
    private AccRecs AccRecs_;

    public AccGroupPanel()
      : base("帳號群組設定", "帳號群組名稱")
    {
      InitializeComponent();

      dgvAccRecs.DataError += this.dgvAccRecs_DataError;
      dgvAccRecs.CellValidating += dgvAccRecs_CellValidating;
      dgvAccRecs.CellEndEdit += dgvAccRecs_CellEndEdit;
      dgvAccRecs.CellPainting += dgvAccRecs_CellPainting;
    }

    /// <summary>
    /// Replaces the combo items with the new account list, then re-runs account validation on every
    /// existing row, passing a null formatted value, so each cell is checked against the new list.
    /// </summary>
    public void SetAccRecs(AccRecs accRecs)
    {
      this.AccRecs_ = accRecs;
      this.colAccRec.Items.Clear();
      this.colAccRec.Items.AddRange(accRecs.ToArray());

      foreach (DataGridViewRow row in this.dgvAccRecs.Rows)
      {
        if (!row.IsNewRow)
          Tools.AccCell_Validating(accRecs, row.Cells[colAccRec.Index], null);
      }
    }

    /// <summary>
    /// Clears the group and adds one AccQty per grid row, skipping the new-row placeholder and rows
    /// whose account cell resolves to no AccRec.
    /// </summary>
    protected override void SaveCurrentSettingTo(AccGroup mod)
    {
      mod.Clear();
      foreach (DataGridViewRow row in this.dgvAccRecs.Rows)
      {
        if (row.IsNewRow) continue;

        AccRec accRec = Tools.CellValue2AccRec(row.Cells[colAccRec.Index]);
        if (accRec == null) continue;

        AccMarket accMkt = AccMarket.None;
        AccMarketDesp accMarketDesp;
        foreach (var col in colAccMarkets)
        {
          accMarketDesp = col.Tag as AccMarketDesp;
          if (Tools.Object2<bool>(row.Cells[col.Index]))
            accMkt |= accMarketDesp.AccMarket;
        }
        // Checked markets are masked by what the account supports; for example, checked flags
        // 0b011 against account flags 0b110 store 0b010.
        accMkt = accMkt & accRec.AccMarket;
        mod.Add(new AccQty(accRec, Tools.Object2<int>(row.Cells[this.colAccQtyMul.Index]), accMkt));
      }
    }

    protected override void LoadControlsFrom(AccGroup mod)
    {
      int i;

      // Columns are built only once; a null descriptor leaves its slot unused, and Array.Resize
      // trims those slots, so a count of 5 with two null descriptors yields 3 columns, appended
      // after the two designer columns.
      if (colAccMarkets == null)
      {
        int accMarketCount = AccMarketManager.AccMarketCount;
        this.colAccMarkets = new DataGridViewCheckBoxColumn[accMarketCount];

        i = 0;
        for (int iAccMarket = 0; iAccMarket < accMarketCount; iAccMarket++)
        {
          var accMarketDesp = AccMarketManager.GetAccMarketDesp(iAccMarket);
          if (accMarketDesp != null)
          {
            var col = colAccMarkets[i++] = new DataGridViewCheckBoxColumn();
            col.HeaderText = accMarketDesp.Desp;
            col.Resizable = DataGridViewTriState.True;
            col.SortMode = DataGridViewColumnSortMode.Automatic;
            col.Width = 56;
            col.Tag = accMarketDesp;
          }
        }
        Array.Resize<DataGridViewCheckBoxColumn>(ref colAccMarkets, i);
        this.dgvAccRecs.Columns.AddRange(colAccMarkets);
      }

      // The validating handler is detached while rows are cleared, so any validation raised by the
      // clear does not run the duplicate-account check.
      this.dgvAccRecs.CellValidating -= this.dgvAccRecs_CellValidating;
      this.dgvAccRecs.Rows.Clear();
      this.dgvAccRecs.CellValidating += this.dgvAccRecs_CellValidating;

      // A null group leaves the grid empty.
      if (mod == null)
        return;

      DataGridViewRow[] allrows = new DataGridViewRow[mod.Count];
      i = -1;

      foreach (var accQty in mod)
      {
        allrows[++i] = new DataGridViewRow();

        var orderAccMarket = accQty.OrderAccMarket;
        int xLen = this.colAccMarkets.Length;

        // Values follow column order: account, multiplier, then one entry per market column,
        // matching the order in which the columns were added.
        object[] cellValues = new object[xLen + 2];
        cellValues[0] = accQty.AccRec;
        cellValues[1] = accQty.QtyMul;

        for (int x = 0; x < xLen; x++)
        {
          var colAccMarket = (colAccMarkets[x].Tag as AccMarketDesp).AccMarket;
          // A box is checked only when every bit of that column's market flag is set in
          // OrderAccMarket.
          cellValues[x + 2] = ((orderAccMarket & colAccMarket) == colAccMarket);
        }

        allrows[i].CreateCells(this.dgvAccRecs, cellValues);
      }
      // All rows are built first and then added in one AddRange call.
      dgvAccRecs.Rows.AddRange(allrows);
    }

    void dgvAccRecs_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      // Header cells are skipped, and only market columns, whose Tag is an AccMarketDesp, are
      // custom painted.
      if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
      var accMarketDesp = dgvAccRecs.Columns[e.ColumnIndex].Tag as AccMarketDesp;
      if (accMarketDesp == null) return;

      var accRec = dgvAccRecs.Rows[e.RowIndex].Cells[this.colAccRec.Index].Value as AccRec;

      AccMarket mkt1 = accMarketDesp.AccMarket;
      // A row with no account is treated as supporting no market, so all of its market cells take
      // the custom path.
      AccMarket mkt0 = accRec == null ? 0 : accRec.AccMarket;

      // When the account lacks this column's market, default painting is replaced: the cell is
      // drawn without its focus rectangle, and real rows with an account also get the fixed text,
      // white when selected and black otherwise.
      if ((mkt0 & mkt1) != mkt1)
      {
        e.Handled = true;
        e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.Focus);

        if (!dgvAccRecs.Rows[e.RowIndex].IsNewRow && accRec != null)
        {
          var sf = StringFormat.GenericDefault;
          sf.LineAlignment = StringAlignment.Center;
          sf.FormatFlags |= StringFormatFlags.NoWrap;

          bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

          e.Graphics.DrawString("不支援", e.CellStyle.Font, isSelected ? Brushes.White : Brushes.Black, e.CellBounds, sf);
        }
      }
    }

    void dgvAccRecs_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      // Only errors in the account column are forwarded; errors in other columns are left to the
      // grid's default handling.
      if (e.ColumnIndex == this.colAccRec.Index)
      {
        Tools.AccCell_DataError(colAccRec, dgvAccRecs.Rows[e.RowIndex].Cells[e.ColumnIndex]);
      }
    }

    /// <summary>
    /// After resolving the edited account, scans the other rows for the same AccRec instance by
    /// reference; on a match it cancels validation, shows an error and reverts the edit. The row is
    /// then repainted so its market cells reflect the account.
    /// </summary>
    void dgvAccRecs_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      if (e.ColumnIndex == this.colAccRec.Index)
      {
        DataGridViewCell cell = dgvAccRecs.Rows[e.RowIndex].Cells[colAccRec.Index];
        AccRec acc = Tools.AccCell_Validating(AccRecs_, cell, e.FormattedValue);
        if (acc != null)
        {
          foreach (DataGridViewRow row in dgvAccRecs.Rows)
          {
            if (row.Index != e.RowIndex && Object.ReferenceEquals(acc, Tools.CellValue2AccRec(row.Cells[colAccRec.Index])))
            {
              e.Cancel = true;
              MessageBox.Show(string.Format("此 {0} 已設定!!", this.colAccRec.HeaderText), "帳號群組設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
              dgvAccRecs.CancelEdit();
              break;
            }
          }
        }
        dgvAccRecs.InvalidateRow(e.RowIndex);
      }
    }

    void dgvAccRecs_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      if (e.ColumnIndex == this.colAccQtyMul.Index)
        Tools.SetCellValue<int>(sender as DataGridView, e, false);
    }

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
      this.dgvAccRecs = new DataGridView();
      this.colAccRec = new DataGridViewComboBoxColumn();
      this.colAccQtyMul = new DataGridViewTextBoxColumn();
      this.plMod.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgvAccRecs)).BeginInit();
      this.SuspendLayout();
      // 
      // btnDelMod
      // 
      this.btnDelMod.Size = new System.Drawing.Size(47, 31);
      // 
      // btnAddMod
      // 
      this.btnAddMod.Size = new System.Drawing.Size(47, 31);
      // 
      // cbModName
      // 
      this.cbModName.Location = new System.Drawing.Point(92, 9);
      // 
      // lbModName
      // 
      this.lbModName.Size = new System.Drawing.Size(94, 39);
      this.lbModName.Text = "下單帳號模組";
      // 
      // plMod
      // 
      this.plMod.Controls.Add(this.dgvAccRecs);
      this.plMod.Location = new System.Drawing.Point(0, 42);
      this.plMod.Size = new System.Drawing.Size(714, 326);
      // 
      // btnImport
      // 
      this.btnImport.Size = new System.Drawing.Size(57, 31);
      // 
      // btnExport
      // 
      this.btnExport.Size = new System.Drawing.Size(57, 31);
      // 
      // dgvAccRecs
      // 
      this.dgvAccRecs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgvAccRecs.Columns.AddRange(new DataGridViewColumn[] {
            this.colAccRec,
            this.colAccQtyMul});
      this.dgvAccRecs.Dock = DockStyle.Fill;
      this.dgvAccRecs.Location = new System.Drawing.Point(0, 0);
      this.dgvAccRecs.Name = "dgvAccRecs";
      this.dgvAccRecs.RowHeadersWidth = 25;
      this.dgvAccRecs.RowTemplate.Height = 24;
      this.dgvAccRecs.Size = new System.Drawing.Size(714, 326);
      this.dgvAccRecs.TabIndex = 53;
      // 
      // colAccRec
      // 
      this.colAccRec.HeaderText = "下單帳戶";
      this.colAccRec.Name = "colAccRec";
      this.colAccRec.Resizable = DataGridViewTriState.True;
      this.colAccRec.SortMode = DataGridViewColumnSortMode.Automatic;
      this.colAccRec.Width = 200;
      // 
      // colAccQtyMul
      // 
      this.colAccQtyMul.HeaderText = "下單倍數";
      this.colAccQtyMul.Name = "colAccQtyMul";
      this.colAccQtyMul.Width = 84;
      // 
      // AccGroupPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "AccGroupPanel";
      this.Size = new System.Drawing.Size(714, 368);
      this.plMod.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dgvAccRecs)).EndInit();
      this.ResumeLayout(false);
    }

  }
}
