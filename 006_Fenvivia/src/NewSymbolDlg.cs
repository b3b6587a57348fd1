/*
 * Asks which order symbol, market, entry/exit method and price multiple to use for a quote symbol,
 * and reports which button closed the dialog. Execute refills the two combo boxes, preselects
 * values from the caller's key, shows the dialog modally and, on either accept button, replaces
 * that key with one built from the controls. EditorChanged enables both accept buttons only while
 * an order symbol is typed and a market is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Fenvivia {
    public partial class NewSymbolDlg : APDialogBase {
        public NewSymbolDlg() {
            InitializeComponent();
            this.edPriceMultiple.Validating += new CancelEventHandler(edPriceMultiple_Validating);
        }

        /// <summary>
        /// Empty text is allowed and later read as 1. Unparseable text is cleared and an error is
        /// shown, but the event is not cancelled, so focus still moves on.
        /// </summary>
        void edPriceMultiple_Validating(object sender, CancelEventArgs e) {
            double dPriceMultiple = 1.0;
            string s = (sender as TextBox).Text;
            if (String.IsNullOrEmpty(s) == false && double.TryParse(s, out dPriceMultiple) == false) {
                this.edPriceMultiple.Text = "";
                MessageBox.Show("格式錯誤");
            }
        }

        public NewSymbolAction Execute(string quoteSymbolID, ref SymbolOrderKey osymb) {
            this.BeforeExecute();
            cbBrokerOrderCreater.Items.Clear();
            cbBrokerOrderCreater.Items.AddRange(SymbolMarketManager.AllMarkets);
            this.cbEMethod.Items.Clear();
            this.cbEMethod.Items.AddRange(EMethodCreater.CreaterList);
            if (osymb != null) {
                this.cbEMethod.SelectedItem = osymb.EMethodCreater;
            }
            edQuoteSymbolID.Text = quoteSymbolID;
            if (osymb != null) {
                cbBrokerOrderCreater.SelectedItem = osymb.SymbolMarket;
                edOrderSymbolID.Text = osymb.SymbolKey;
            } else {
                // With no market chosen, EditorChanged leaves both accept buttons disabled until
                // one is picked.
                cbBrokerOrderCreater.SelectedIndex = -1;
                edOrderSymbolID.Text = quoteSymbolID;
            }
            edOrderSymbolID.SelectAll();
            this.ActiveControl = edQuoteSymbolID;
            this.TopMost = true;
            DialogResult result = ShowDialog();
            if (result == DialogResult.OK || result == DialogResult.Yes) {
                // With no method chosen, the EAuto creator is used. An empty price multiple
                // becomes 1, so "" gives 1 and "2.5" gives 2.5.
                osymb = new SymbolOrderKey(edOrderSymbolID.Text, (cbBrokerOrderCreater.SelectedItem as SymbolMarket)
                    , cbEMethod.SelectedItem == null ? EMethodCreater_EAuto.Creater_  : cbEMethod.SelectedItem as EMethodCreater
                    , String.IsNullOrEmpty(this.edPriceMultiple.Text) ? 1 : double.Parse(this.edPriceMultiple.Text));
                // Yes comes from btnOnlyThisTime and OK from btnSave.
                if (DialogResult == DialogResult.Yes)
                    return NewSymbolAction.OnlyThisTime;
                return NewSymbolAction.ApplyAndSave;
            }

            // On cancel, the caller's osymb is left unchanged.
            return NewSymbolAction.Cancel;
        }
        void EditorChanged(object sender, EventArgs e) {
            btnSave.Enabled = !String.IsNullOrEmpty(edOrderSymbolID.Text) && cbBrokerOrderCreater.SelectedIndex >= 0;
            this.btnOnlyThisTime.Enabled = btnSave.Enabled;
        }
    }
}
