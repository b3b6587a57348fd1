/*
 * Editor panel for a SymbolGroup with two grids, the upper one for long entries and the lower one
 * for short entries, each a SymbolsPanel with an added order-quantity column. LoadControlsFrom
 * fills each grid from the group's SymbolBuy or SymbolSell records, and SaveCurrentSettingTo
 * rebuilds those records from the rows. Both read cells through static column indices set in the
 * constructor. The price-multiple cell holds either one number or four comma-separated values
 * (multiple, buy volatility, sell volatility, interest rate); load writes that form and save
 * splits it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Fenvivia
{
    public class SymbolGroupPanel : TModsBasePanel<SymbolGroup>
    {
        private DataGridViewColumn colSymbolQtyBuy;
        private DataGridViewColumn colSymbolQtySell;

        private System.ComponentModel.IContainer components;
        private Label lbSymbolsInfo;

        private SymbolsPanel SymbolsPanelBuy_ = new SymbolsPanel();
        private SymbolsPanel SymbolsPanelSell_ = new SymbolsPanel();

        public SymbolGroupPanel()
            : base("商品群組設定", "商品群組名稱")
        {
            InitializeComponent();

            SymbolsPanelBuy_.colOrderSymbolID.Width = 150;
            SymbolsPanelBuy_.colBrokerOrderCreater.Width = 150;
            SymbolsPanelBuy_.colPriceMultiple.Width = 80;

            SymbolsPanelSell_.colOrderSymbolID.Width = 150;
            SymbolsPanelSell_.colBrokerOrderCreater.Width = 150;
            SymbolsPanelSell_.colPriceMultiple.Width = 80;

            // The column indices come from the buy grid but are used for both grids, and because
            // they are static every instance shares them. The value 3 matches the position the
            // quantity column is added at below.
            idxcolSymbol = SymbolsPanelBuy_.colOrderSymbolID.Index;
            idxcolOrderCreater = SymbolsPanelBuy_.colBrokerOrderCreater.Index;
            idxcolSymbolQty = 3;

            colSymbolQtyBuy = InitSymbolsPanel(SymbolsPanelBuy_, gbBuy);
            colSymbolQtySell = InitSymbolsPanel(SymbolsPanelSell_, gbSell);

            // Read after the quantity column is added, so the index reflects the final column
            // layout.
            idxcolPriceMultiple = SymbolsPanelBuy_.colPriceMultiple.Index;
        }

        private DataGridViewColumn InitSymbolsPanel(SymbolsPanel symbPanel, Control parent)
        {
            symbPanel.Parent = parent;
            symbPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            // Both grids share this one handler.
            symbPanel.dgvSymbols.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(dgvSymbols_CellEndEdit);
            DataGridViewColumn cQty = symbPanel.AddColumn("下單數量", 3);
            cQty.Width = 82;
            return cQty;
        }

        public void AttachTo(SymbolGroupMods mods)
        {
            // 投資組合編輯界面, 可選市場視同商品市場, 故此處使用商品市場依描述取得 SymbolMarket
            SymbolsPanelBuy_.AttachTo(SymbolMarketManager.GroupOrderMarkets);
            SymbolsPanelSell_.AttachTo(SymbolMarketManager.GroupOrderMarkets);
            base.AttachTo(mods);
        }

        private void dgvSymbols_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only edits to the quantity column are converted, to int, through Tools.SetCellValue.
            if (e.ColumnIndex == idxcolSymbolQty)
                Tools.SetCellValue<int>(sender as DataGridView, e, false);
        }

        private void SaveCurrentSettingTo(DataGridView dgv, SymbolOrderQtys recs)
        {
            // Records are cleared first, so the rows fully replace them; the grid's blank new-row
            // is skipped.
            recs.Clear();
            string[] arrPrice;

            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (!row.IsNewRow)
                {
                    arrPrice = Tools.Object2String(row.Cells[idxcolPriceMultiple]).Split(',');
                    // Four or more parts are read as multiple, buy volatility, sell volatility and
                    // rate, for example "2,30,0,1.5"; any parts after the fourth are ignored.
                    if (arrPrice.Length > 3)
                    {
                        string PriceMultiple = arrPrice[0];
                        string BuyVolatility = arrPrice[1];
                        string SellVolatility = arrPrice[2];
                        string RiskFreeInterestRate = arrPrice[3];
                        recs.Add(new SymbolOrderQty(Tools.Object2String(row.Cells[idxcolSymbol]),
                                                    SymbolMarketManager.GetSymbolMarketByDesp(Tools.Object2String(row.Cells[idxcolOrderCreater])),
                                                    Tools.Object2<int>(row.Cells[idxcolSymbolQty]),
                                                    string.IsNullOrEmpty(row.Cells[idxcolPriceMultiple].Value.ToString()) ? 1.0 : double.Parse(PriceMultiple),
                                                    double.Parse(BuyVolatility), double.Parse(SellVolatility),
                                                    0.0,
                                                    double.Parse(RiskFreeInterestRate)));
                    }
                    else
                    {
                        // Otherwise the whole cell is taken as one multiple, and an empty cell
                        // gives 1.0.
                        recs.Add(new SymbolOrderQty(Tools.Object2String(row.Cells[idxcolSymbol]),
                                                    SymbolMarketManager.GetSymbolMarketByDesp(Tools.Object2String(row.Cells[idxcolOrderCreater])),
                                                    Tools.Object2<int>(row.Cells[idxcolSymbolQty]),
                                                    string.IsNullOrEmpty(Tools.Object2String(row.Cells[idxcolPriceMultiple])) ? 1.0 : double.Parse(row.Cells[idxcolPriceMultiple].Value.ToString())));
                    }
                }
            }
        }

        protected override void SaveCurrentSettingTo(SymbolGroup mod)
        {
            SaveCurrentSettingTo(SymbolsPanelBuy_.dgvSymbols, mod.SymbolBuy);
            SaveCurrentSettingTo(SymbolsPanelSell_.dgvSymbols, mod.SymbolSell);
        }

        private static int idxcolSymbol;
        private static int idxcolOrderCreater;
        private static int idxcolSymbolQty;
        private static int idxcolPriceMultiple;

        private void LoadControlsFrom(DataGridView dgv, SymbolOrderQtys recs)
        {
            dgv.Rows.Clear();
            // The grid is cleared before the null check, so a null record list leaves it empty.
            if (recs == null) return;
            DataGridViewRow[] rows = new DataGridViewRow[recs.Count];
            int idx = -1;
            DataGridViewRow row;
            string PriceMultiple;
            foreach (var rec in recs)
            {
                rows[++idx] = row = new DataGridViewRow();
                // The four-value form is written only when buy volatility is not 100, sell
                // volatility is above 0, or the rate is not 2. So 100, 0 and 2 show just the
                // multiple, while a buy volatility of 30 with multiple 1 shows "1,30,0,2".
                if (rec.BuyVolatility != 100.0 || rec.SellVolatility > 0.0 || rec.RiskFreeInterestRate != 2.0)
                {
                    PriceMultiple = string.Format("{0},{1},{2},{3}",
                        rec.PriceMultiple, rec.BuyVolatility, rec.SellVolatility, rec.RiskFreeInterestRate);
                    row.CreateCells(dgv, rec.SymbolKey, rec.SymbolMarket, PriceMultiple, rec.Quantity);
                }
                else
                {
                    row.CreateCells(dgv, rec.SymbolKey, rec.SymbolMarket, rec.PriceMultiple, rec.Quantity);
                }
            }
            dgv.Rows.AddRange(rows);
        }
        protected override void LoadControlsFrom(SymbolGroup mod)
        {
            // A null group clears both grids.
            LoadControlsFrom(SymbolsPanelBuy_.dgvSymbols, mod == null ? null : mod.SymbolBuy);
            LoadControlsFrom(SymbolsPanelSell_.dgvSymbols, mod == null ? null : mod.SymbolSell);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.SplitContainer splBuySell;
        private System.Windows.Forms.GroupBox gbBuy;
        private System.Windows.Forms.GroupBox gbSell;
        /// <summary>
        /// Designer layout: a horizontal split puts the buy group box above the sell one, with the
        /// notes label to its right. Layout is suspended while the controls are set up.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbSymbolsInfo = new System.Windows.Forms.Label();
            this.splBuySell = new System.Windows.Forms.SplitContainer();
            this.gbBuy = new System.Windows.Forms.GroupBox();
            this.gbSell = new System.Windows.Forms.GroupBox();
            this.plMod.SuspendLayout();
            this.splBuySell.Panel1.SuspendLayout();
            this.splBuySell.Panel2.SuspendLayout();
            this.splBuySell.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbModName
            // 
            this.lbModName.Text = "組合商品模組";
            // 
            // plMod
            // 
            this.plMod.Controls.Add(this.splBuySell);
            this.plMod.Controls.Add(this.lbSymbolsInfo);
            this.plMod.Size = new System.Drawing.Size(650, 307);
            // 
            // lbSymbolsInfo
            // 
            this.lbSymbolsInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbSymbolsInfo.Location = new System.Drawing.Point(440, 22);
            this.lbSymbolsInfo.Name = "lbSymbolsInfo";
            this.lbSymbolsInfo.Size = new System.Drawing.Size(210, 282);
            this.lbSymbolsInfo.TabIndex = 59;
            this.lbSymbolsInfo.Text = "使用 [組合商品] 注意事項:\r\n\r\n●進場時, MC下單數量必須為 1 或 2\r\n\r\n●進場數量為 1 時, 直接使用設定之 [下單數量" +
                "] 進場\r\n\r\n●進場數量為 2 時, 則下1組反向出場單, 1組進場單\r\n\r\n●出場時, MC下單數量必須為 1\r\n\r\n●如果不是上述的數量, 則拒絕委託!\r\n\r\n●除選" +
                "擇權以理論價送單為限價單委託外，其餘組合商品下單皆以市價單委託!\r\n\r\n●[下單數量]＞0 為買單, ＜0 為賣單";
            // 
            // splBuySell
            // 
            this.splBuySell.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splBuySell.Location = new System.Drawing.Point(0, 0);
            this.splBuySell.Name = "splBuySell";
            this.splBuySell.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splBuySell.Panel1
            // 
            this.splBuySell.Panel1.Controls.Add(this.gbBuy);
            // 
            // splBuySell.Panel2
            // 
            this.splBuySell.Panel2.Controls.Add(this.gbSell);
            this.splBuySell.Size = new System.Drawing.Size(434, 307);
            this.splBuySell.SplitterDistance = 148;
            this.splBuySell.TabIndex = 54;
            // 
            // gbBuy
            // 
            this.gbBuy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBuy.Location = new System.Drawing.Point(0, 0);
            this.gbBuy.Name = "gbBuy";
            this.gbBuy.Size = new System.Drawing.Size(434, 148);
            this.gbBuy.TabIndex = 0;
            this.gbBuy.TabStop = false;
            this.gbBuy.Text = "多單進場";
            // 
            // gbSell
            // 
            this.gbSell.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSell.Location = new System.Drawing.Point(0, 0);
            this.gbSell.Name = "gbSell";
            this.gbSell.Size = new System.Drawing.Size(434, 155);
            this.gbSell.TabIndex = 1;
            this.gbSell.TabStop = false;
            this.gbSell.Text = "空單進場";
            // 
            // SymbolGroupPanel
            // 
            this.Name = "SymbolGroupPanel";
            this.Size = new System.Drawing.Size(650, 346);
            this.plMod.ResumeLayout(false);
            this.splBuySell.Panel1.ResumeLayout(false);
            this.splBuySell.Panel2.ResumeLayout(false);
            this.splBuySell.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
