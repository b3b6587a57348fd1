using System;
using System.IO;
using System.Windows.Forms;

namespace Fenvivia
{
    /// <summary>
    /// 一般參數設定: edits the CommonSettings values; the caller saves them to the registry when
    /// Execute returns true.
    /// </summary>
    public partial class CommonSettingsForm : Form
    {
        /// <summary>
        /// Item order of the two SMART OCO sort combos.
        /// </summary>
        static readonly SMART_OCO_SortedType[] SortedTypes_ = new SMART_OCO_SortedType[] {
            SMART_OCO_SortedType.Price, SMART_OCO_SortedType.Quantity, SMART_OCO_SortedType.EntryType };

        public CommonSettingsForm()
        {
            InitializeComponent();
            foreach (LogDetailFlag flag in Enum.GetValues(typeof(LogDetailFlag)))
                this.cbLogDetail.Items.Add(flag);
        }

        public bool Execute(CommonSettings commonSettings)
        {
            return Execute(commonSettings, LayoutType.None, false);
        }

        /// <summary>
        /// OEM and CTA layouts have no APP order messages, so that group is hidden there.
        /// </summary>
        public bool Execute(CommonSettings commonSettings, LayoutType layout, bool isOEM)
        {
            this.gbAppMsg.Visible = !(isOEM || layout == LayoutType.CTA);

            this.edLogPath.Text = commonSettings.LogPath;
            this.cbLogWriteToFile.Checked = commonSettings.IsLogWriteToFile;
            // NumericUpDown.Value throws when given a value outside Minimum..Maximum, so a stored
            // count out of range is clamped to the nearest limit instead of failing the dialog.
            this.edLogLines.Value = Math.Max(this.edLogLines.Minimum, Math.Min(this.edLogLines.Maximum, commonSettings.LogLines));
            // If the stored flag is not among the items, no item may be selected; the save then
            // keeps the old flag because it skips a null SelectedItem.
            this.cbLogDetail.SelectedItem = commonSettings.LogDetailFlag;
            this.cbSendAppMsg.Checked = commonSettings.IsSendAppMsg;
            this.edAppID.Text = commonSettings.AppID;
            this.cbChkOrderBfDisconn.Checked = commonSettings.IsChkOrderBfDisconn;
            this.cbNotifySubmitted.Checked = commonSettings.IsNotifySubmitted;
            this.cbDisconnectDeny.Checked = commonSettings.IsDisconnectDeny;
            this.cbOrderWaitDataFeed.Checked = commonSettings.IsOrderWaitDataFeed;
            this.cbCheckCloseOrder.Checked = commonSettings.IsCheckCloseOrder;
            this.cbOnlyTradeT.Checked = commonSettings.IsOnlyTradeT;
            this.cbSMART_OCO.Checked = commonSettings.IsSMART_OCO;
            SMART_OCO_Setting oco = commonSettings.SMART_OCO_Setting;
            this.cbTradeThroughSendAll.Checked = oco.TradeThroughSendAll;
            // IndexOf gives -1 for a type not in SortedTypes_, and Math.Max turns that into the
            // first item, Price. The combo items must follow SortedTypes_ order, because the save
            // maps the index back through the same array.
            this.cbTradeThroughSorted.SelectedIndex = Math.Max(0, Array.IndexOf(SortedTypes_, oco.TradeThroughSortedType));
            this.cbTradeNotThroughSendAll.Checked = oco.TradeNotThroughSendAll;
            this.cbTradeNotThroughSorted.SelectedIndex = Math.Max(0, Array.IndexOf(SortedTypes_, oco.TradeNotThroughSortedType));
            this.cbCheckWashPrice.Checked = commonSettings.IsCheckWashPrice;
            // WashPriceRange is a fraction; the box shows it as a percentage.
            this.edWashPriceRange.Value = Math.Max(this.edWashPriceRange.Minimum, Math.Min(this.edWashPriceRange.Maximum, (decimal)(commonSettings.WashPriceRange * 100)));
            this.cbWashByOrderSymbol.Checked = commonSettings.IsWashByOrderSymbol;
            // Setting Checked raises CheckedChanged only when the value changes, so the handler is
            // called directly to set the enabled state of the group on every open.
            cbSMART_OCO_CheckedChanged(this.cbSMART_OCO, EventArgs.Empty);

            // Any close other than the OK button's result leaves commonSettings untouched, since
            // nothing is written before this point.
            if (ShowDialog() != btnOK.DialogResult) return false;

            commonSettings.LogPath = this.edLogPath.Text.Trim();
            commonSettings.IsLogWriteToFile = this.cbLogWriteToFile.Checked;
            commonSettings.LogLines = (int)this.edLogLines.Value;
            if (this.cbLogDetail.SelectedItem != null) commonSettings.LogDetailFlag = (LogDetailFlag)this.cbLogDetail.SelectedItem;
            commonSettings.IsSendAppMsg = this.cbSendAppMsg.Checked;
            commonSettings.AppID = this.edAppID.Text.Trim();
            commonSettings.IsChkOrderBfDisconn = this.cbChkOrderBfDisconn.Checked;
            commonSettings.IsNotifySubmitted = this.cbNotifySubmitted.Checked;
            commonSettings.IsDisconnectDeny = this.cbDisconnectDeny.Checked;
            commonSettings.IsOrderWaitDataFeed = this.cbOrderWaitDataFeed.Checked;
            commonSettings.IsCheckCloseOrder = this.cbCheckCloseOrder.Checked;
            commonSettings.IsOnlyTradeT = this.cbOnlyTradeT.Checked;
            commonSettings.IsSMART_OCO = this.cbSMART_OCO.Checked;
            oco.TradeThroughSendAll = this.cbTradeThroughSendAll.Checked;
            // This relies on the load having given both combos an index of 0 or more.
            oco.TradeThroughSortedType = SortedTypes_[this.cbTradeThroughSorted.SelectedIndex];
            oco.TradeNotThroughSendAll = this.cbTradeNotThroughSendAll.Checked;
            oco.TradeNotThroughSortedType = SortedTypes_[this.cbTradeNotThroughSorted.SelectedIndex];
            commonSettings.IsCheckWashPrice = this.cbCheckWashPrice.Checked;
            // Converts the percentage back to a fraction; for example, 2.5 in the box is stored as
            // 0.025.
            commonSettings.WashPriceRange = (double)this.edWashPriceRange.Value / 100;
            commonSettings.IsWashByOrderSymbol = this.cbWashByOrderSymbol.Checked;
            return true;
        }

        private void btnLogPath_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = this.edLogPath.Text;
                // Callers append sub folders to LogPath directly, so it keeps a trailing separator.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this.edLogPath.Text = dlg.SelectedPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dlg.SelectedPath : dlg.SelectedPath + Path.DirectorySeparatorChar;
            }
        }

        private void cbSMART_OCO_CheckedChanged(object sender, EventArgs e)
        {
            // The check box sits inside the group it controls, so it is skipped to keep it usable
            // for enabling the group again.
            foreach (Control ctrl in this.gbSMART_OCO.Controls)
                if (ctrl != this.cbSMART_OCO) ctrl.Enabled = this.cbSMART_OCO.Checked;
        }
    }
}
