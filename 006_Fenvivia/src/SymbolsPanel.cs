using System;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 下單商品對應表: 下單商品代號, 下單商品種類(SymbolMarket) 與下單價格倍數.
    /// 策略與商品群組的面板各自以 AddColumn 加入自己的欄位.
    /// </summary>
    public class SymbolsPanel : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.DataGridView dgvSymbols;
        public System.Windows.Forms.DataGridViewTextBoxColumn colOrderSymbolID;
        public System.Windows.Forms.DataGridViewComboBoxColumn colBrokerOrderCreater;
        public System.Windows.Forms.DataGridViewTextBoxColumn colPriceMultiple;

        public SymbolsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inserts a text column at index, so the columns from index on move one place right.
        /// </summary>
        public DataGridViewColumn AddColumn(string headerText, int index)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.HeaderText = headerText;
            // index may run from 0 to Columns.Count, and Insert throws beyond that. The returned
            // column's Index stays right after later inserts.
            this.dgvSymbols.Columns.Insert(index, col);
            return col;
        }

        /// <summary>
        /// The markets offered in the 下單商品種類 list. Cells hold the SymbolMarket itself, whose
        /// text is its Desp, read back by SymbolMarketManager.GetSymbolMarketByDesp.
        /// </summary>
        public void AttachTo(SymbolMarket[] markets)
        {
            // Clear comes first, so a repeated call replaces the list rather than appending to it.
            // Cells whose market is gone raise DataError.
            this.colBrokerOrderCreater.Items.Clear();
            this.colBrokerOrderCreater.Items.AddRange(markets);
        }

        private void dgvSymbols_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A stored market missing from the list keeps its value; only the error dialog is
            // suppressed.
            if (e.ColumnIndex == this.colBrokerOrderCreater.Index)
            {
                Tools.dgvComboBoxColumn_DataError(this.dgvSymbols, e.RowIndex, this.colBrokerOrderCreater, false);
            }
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
            this.dgvSymbols = new System.Windows.Forms.DataGridView();
            this.colOrderSymbolID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBrokerOrderCreater = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colPriceMultiple = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSymbols)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvSymbols
            // 
            this.dgvSymbols.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSymbols.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colOrderSymbolID,
            this.colBrokerOrderCreater,
            this.colPriceMultiple});
            this.dgvSymbols.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSymbols.Location = new System.Drawing.Point(0, 0);
            this.dgvSymbols.Name = "dgvSymbols";
            this.dgvSymbols.RowTemplate.Height = 24;
            this.dgvSymbols.Size = new System.Drawing.Size(450, 200);
            this.dgvSymbols.TabIndex = 0;
            this.dgvSymbols.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvSymbols_DataError);
            // 
            // colOrderSymbolID
            // 
            this.colOrderSymbolID.HeaderText = "下單商品代號";
            this.colOrderSymbolID.Name = "colOrderSymbolID";
            this.colOrderSymbolID.Width = 110;
            // 
            // colBrokerOrderCreater
            // 
            this.colBrokerOrderCreater.HeaderText = "下單商品種類";
            this.colBrokerOrderCreater.Name = "colBrokerOrderCreater";
            this.colBrokerOrderCreater.Width = 110;
            // 
            // colPriceMultiple
            // 
            this.colPriceMultiple.HeaderText = "下單價格倍數";
            this.colPriceMultiple.Name = "colPriceMultiple";
            this.colPriceMultiple.Width = 80;
            // 
            // SymbolsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvSymbols);
            this.Name = "SymbolsPanel";
            this.Size = new System.Drawing.Size(450, 200);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSymbols)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
