/*
 * Edits the order-handling settings of the strategies in a TraderStrategyMods collection through a
 * tabbed form, whose top panel AttachTo moves into a host control. AttachTo must run first: it
 * stores the collection and the writable flag, fills the strategy and method lists, and selects
 * the default or first strategy, which raises cbStrategyName_SelectedIndexChanged. When writable,
 * that handler writes the controls back into CurrentStrategy_ through SaveStrategy, then shows the
 * newly selected strategy through LoadStrategy. The symbol-mapping grid lives in a SymbolsPanel
 * and is converted to and from a SymbolsMap by AssignSymbolsFrom and AssignSymbolsTo. DoOEMLayout
 * hides or forces options according to a LayoutType.
 */
namespace Fenvivia {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;

    public class TraderStrategyPanel:Form {
        private IContainer components;
        private System.Windows.Forms.Panel plStrategy;
        private Button btnAsDefault;

        private Button btnDelStrategy;
        private Button btnAddStrategy;
        private ComboBox cbStrategyName;
        private Label lbStrategy;
        private TabControl tcStrategy;
        private TabPage tabOrder;

        private NumericUpDown edQtySplit;
        private CheckBox cbQtySplit;
        private Label lbQtySplit;
        private GroupBox gbLimitPrice;
        private RadioButton rbLimitPriceDisabled;
        private RadioButton rbLimitPrice;
        private GroupBox gbStopOrder;
        private RadioButton rbStopOrderDisabled;
        private RadioButton rbStopOrder;
        private TabPage tabSymbolMap;
        private CheckBox cbAlwaysConfirmSymbol;
        private GroupBox gbOthersSymbol;
        private RadioButton rbOthersUseMCSymbol;
        private RadioButton rbOthersSymbolDialog;
        private Panel plOthersSymbol;
        private TabPage tpNotify;
        private GroupBox gbSMS;
        private LinkLabel lklSMSRegInfo;
        private TextBox edSMSID;
        private Label lbSMSPW;
        private TextBox edSMSPW;
        private Label lbSMSID;
        private GroupBox gbMSN;
        private LinkLabel lklMSNRegInfo;
        private LinkLabel lklMSNRegInfo2;
        private CheckBox cbMSNOrderMat;
        private CheckBox cbMSNOrderRpt;
        private TextBox edMSNID;
        private Button btnMSNSendTest;
        private Label lbMSNID;
        private CheckBox cbMSNOrderSend;
        private RadioButton rbOthersRejectOrder;
        private Label lbSymbHelp;
        private Panel plSymbolsMap;

        private GroupBox gbGroupOrder;
        private RadioButton rbGroupOrderLoose;
        private RadioButton rbGroupOrderExact;
        private GroupBox gbFilledPrice;
        private RadioButton rbFilledPriceMatch;
        private RadioButton rbFilledPriceOrder;
        private Panel panel1;
        private ComboBox cbLmt2MktBetterAfter;
        private Label lbLmt2MktBetterChgPriToMarketSecs;
        private Label lbStop2MktBetterChgPriToMarketSecs;
        private NumericUpDown edLmt2MktBetterAfterSecs;
        private NumericUpDown edStop2MktBetterAfterSecs;
        private CheckBox cbWashByPELRATOR;
        private GroupBox gbMarketOrder;
        private TextBox edMkt2LimitBetter;
        private ComboBox cbMkt2LimitBetterAfter;
        private CheckBox cbMkt2LimitBetter;
        private RadioButton rbRptOnRealSummited;
        private NumericUpDown edMkt2LimitBetterAfterSecs;
        private RadioButton rbRptDealOnSummitted;
        private CheckBox cbMktBetterChgPriSecs;
        private Button btnZoom;

        /// <summary>
        /// Exists only while the panel is writable. AttachTo creates it, read-only mode and Dispose
        /// dispose it, and the test-send buttons call it.
        /// </summary>
        private NotifySender NotifySender_;
        /// <summary>
        /// The collection given to AttachTo; ShowStrategy looks names up in it, and the add and
        /// delete buttons change it.
        /// </summary>
        private TraderStrategyMods Strategies_;
        /// <summary>
        /// The strategy whose values the controls currently show; SaveStrategy writes into it
        /// before another strategy is loaded over the controls.
        /// </summary>
        private TraderStrategy CurrentStrategy_;
        /// <summary>
        /// Set by AttachTo; decides whether switching strategies saves the controls first and
        /// whether LoadStrategy enables them.
        /// </summary>
        private bool IsWriteable_;
        /// <summary>
        /// These three columns are added to the SymbolsPanel grid by the constructor, and their
        /// Index values address cells in AssignSymbolsFrom, AssignSymbolsTo and the grid handlers.
        /// </summary>
        private DataGridViewColumn colQuoteSymbolID;
        private DataGridViewComboBoxColumn colEMethod;
        private DataGridViewColumn colPriceStep;
        /// <summary>
        /// Zoom toggle state, starting false; btnZoom_Click flips it and picks how many help lines
        /// AdjSymbolsArea hides.
        /// </summary>
        private bool bZoom;
        private CheckBox cbOPMasterEnable;
        private Label lbSMSPhoneNote;
        private TextBox edSMSPhone;
        private Label lbSMSPhone;
        private CheckBox cbSMSOrderMat;
        private CheckBox cbSMSOrderRpt;
        private Button btnSMSSendTest;
        private CheckBox cbSMSOrderSend;

        // 與 OEM 相關的設計
        private LayoutType layout_ = LayoutType.None;
        /// <summary>
        /// Set by DoOEMLayout for any layout other than None and never cleared; while true, loading
        /// or adding a strategy hides the option feature and forces it off.
        /// </summary>
        private bool isOEM = false;
        private ComboBox cbEMethod;
        private Label lbEMethod;
        private GroupBox gbApp;
        private CheckBox cbAppOrderMat;
        private CheckBox cbAppOrderRpt;
        private TextBox edAppID;
        private Button btnAppSendTest;
        private Label lbAppID;
        private CheckBox cbAppOrderSend;
        private Label lMarketPriceReport;
        private Label lbMarketOrderPrice;
        /// <summary>
        /// Hosts the symbol-mapping DataGridView; the constructor docks it inside plSymbolsMap and
        /// adds this form's extra columns.
        /// </summary>
        private SymbolsPanel SymbolsPanel_ = new SymbolsPanel();
        private AppMsgSender appMsgSender = new AppMsgSender();

        /// <summary>
        /// NotifySender_ is disposed whatever the disposing flag is, before the designer
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (this.NotifySender_ != null) {
                this.NotifySender_.Dispose();
            }
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer control tree. The defaults set here, such as normal limit and stop
        /// orders, the exact group-order rule and rejecting unmapped symbols, stay in effect only
        /// until LoadStrategy overwrites them.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraderStrategyPanel));
            this.plStrategy = new System.Windows.Forms.Panel();
            this.btnAsDefault = new System.Windows.Forms.Button();
            this.btnDelStrategy = new System.Windows.Forms.Button();
            this.btnAddStrategy = new System.Windows.Forms.Button();
            this.cbStrategyName = new System.Windows.Forms.ComboBox();
            this.lbStrategy = new System.Windows.Forms.Label();
            this.tcStrategy = new System.Windows.Forms.TabControl();
            this.tabOrder = new System.Windows.Forms.TabPage();
            this.cbOPMasterEnable = new System.Windows.Forms.CheckBox();
            this.gbStopOrder = new System.Windows.Forms.GroupBox();
            this.lbStop2MktBetterChgPriToMarketSecs = new System.Windows.Forms.Label();
            this.edStop2MktBetterAfterSecs = new System.Windows.Forms.NumericUpDown();
            this.rbStopOrderDisabled = new System.Windows.Forms.RadioButton();
            this.rbStopOrder = new System.Windows.Forms.RadioButton();
            this.gbMarketOrder = new System.Windows.Forms.GroupBox();
            this.lbMarketOrderPrice = new System.Windows.Forms.Label();
            this.lMarketPriceReport = new System.Windows.Forms.Label();
            this.rbRptDealOnSummitted = new System.Windows.Forms.RadioButton();
            this.rbRptOnRealSummited = new System.Windows.Forms.RadioButton();
            this.edMkt2LimitBetter = new System.Windows.Forms.TextBox();
            this.edMkt2LimitBetterAfterSecs = new System.Windows.Forms.NumericUpDown();
            this.cbMkt2LimitBetterAfter = new System.Windows.Forms.ComboBox();
            this.cbMkt2LimitBetter = new System.Windows.Forms.CheckBox();
            this.cbMktBetterChgPriSecs = new System.Windows.Forms.CheckBox();
            this.cbWashByPELRATOR = new System.Windows.Forms.CheckBox();
            this.edQtySplit = new System.Windows.Forms.NumericUpDown();
            this.cbQtySplit = new System.Windows.Forms.CheckBox();
            this.lbQtySplit = new System.Windows.Forms.Label();
            this.gbFilledPrice = new System.Windows.Forms.GroupBox();
            this.rbFilledPriceOrder = new System.Windows.Forms.RadioButton();
            this.rbFilledPriceMatch = new System.Windows.Forms.RadioButton();
            this.gbGroupOrder = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbGroupOrderLoose = new System.Windows.Forms.RadioButton();
            this.rbGroupOrderExact = new System.Windows.Forms.RadioButton();
            this.gbLimitPrice = new System.Windows.Forms.GroupBox();
            this.rbLimitPriceDisabled = new System.Windows.Forms.RadioButton();
            this.lbLmt2MktBetterChgPriToMarketSecs = new System.Windows.Forms.Label();
            this.edLmt2MktBetterAfterSecs = new System.Windows.Forms.NumericUpDown();
            this.cbLmt2MktBetterAfter = new System.Windows.Forms.ComboBox();
            this.rbLimitPrice = new System.Windows.Forms.RadioButton();
            this.tabSymbolMap = new System.Windows.Forms.TabPage();
            this.plSymbolsMap = new System.Windows.Forms.Panel();
            this.btnZoom = new System.Windows.Forms.Button();
            this.plOthersSymbol = new System.Windows.Forms.Panel();
            this.cbEMethod = new System.Windows.Forms.ComboBox();
            this.lbEMethod = new System.Windows.Forms.Label();
            this.gbOthersSymbol = new System.Windows.Forms.GroupBox();
            this.rbOthersRejectOrder = new System.Windows.Forms.RadioButton();
            this.rbOthersUseMCSymbol = new System.Windows.Forms.RadioButton();
            this.rbOthersSymbolDialog = new System.Windows.Forms.RadioButton();
            this.cbAlwaysConfirmSymbol = new System.Windows.Forms.CheckBox();
            this.lbSymbHelp = new System.Windows.Forms.Label();
            this.tpNotify = new System.Windows.Forms.TabPage();
            this.gbApp = new System.Windows.Forms.GroupBox();
            this.cbAppOrderMat = new System.Windows.Forms.CheckBox();
            this.cbAppOrderRpt = new System.Windows.Forms.CheckBox();
            this.edAppID = new System.Windows.Forms.TextBox();
            this.btnAppSendTest = new System.Windows.Forms.Button();
            this.lbAppID = new System.Windows.Forms.Label();
            this.cbAppOrderSend = new System.Windows.Forms.CheckBox();
            this.gbSMS = new System.Windows.Forms.GroupBox();
            this.lbSMSPhoneNote = new System.Windows.Forms.Label();
            this.cbSMSOrderMat = new System.Windows.Forms.CheckBox();
            this.cbSMSOrderRpt = new System.Windows.Forms.CheckBox();
            this.btnSMSSendTest = new System.Windows.Forms.Button();
            this.edSMSPhone = new System.Windows.Forms.TextBox();
            this.lbSMSPhone = new System.Windows.Forms.Label();
            this.lklSMSRegInfo = new System.Windows.Forms.LinkLabel();
            this.edSMSID = new System.Windows.Forms.TextBox();
            this.lbSMSPW = new System.Windows.Forms.Label();
            this.edSMSPW = new System.Windows.Forms.TextBox();
            this.lbSMSID = new System.Windows.Forms.Label();
            this.cbSMSOrderSend = new System.Windows.Forms.CheckBox();
            this.gbMSN = new System.Windows.Forms.GroupBox();
            this.lklMSNRegInfo = new System.Windows.Forms.LinkLabel();
            this.lklMSNRegInfo2 = new System.Windows.Forms.LinkLabel();
            this.cbMSNOrderMat = new System.Windows.Forms.CheckBox();
            this.cbMSNOrderRpt = new System.Windows.Forms.CheckBox();
            this.edMSNID = new System.Windows.Forms.TextBox();
            this.btnMSNSendTest = new System.Windows.Forms.Button();
            this.lbMSNID = new System.Windows.Forms.Label();
            this.cbMSNOrderSend = new System.Windows.Forms.CheckBox();
            this.plStrategy.SuspendLayout();
            this.tcStrategy.SuspendLayout();
            this.tabOrder.SuspendLayout();
            this.gbStopOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edStop2MktBetterAfterSecs)).BeginInit();
            this.gbMarketOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edMkt2LimitBetterAfterSecs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edQtySplit)).BeginInit();
            this.gbFilledPrice.SuspendLayout();
            this.gbGroupOrder.SuspendLayout();
            this.gbLimitPrice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edLmt2MktBetterAfterSecs)).BeginInit();
            this.tabSymbolMap.SuspendLayout();
            this.plOthersSymbol.SuspendLayout();
            this.gbOthersSymbol.SuspendLayout();
            this.tpNotify.SuspendLayout();
            this.gbApp.SuspendLayout();
            this.gbSMS.SuspendLayout();
            this.gbMSN.SuspendLayout();
            this.SuspendLayout();
            // 
            // plStrategy
            // 
            this.plStrategy.Controls.Add(this.btnAsDefault);
            this.plStrategy.Controls.Add(this.btnDelStrategy);
            this.plStrategy.Controls.Add(this.btnAddStrategy);
            this.plStrategy.Controls.Add(this.cbStrategyName);
            this.plStrategy.Controls.Add(this.lbStrategy);
            this.plStrategy.Controls.Add(this.tcStrategy);
            this.plStrategy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plStrategy.Location = new System.Drawing.Point(0, 0);
            this.plStrategy.Name = "plStrategy";
            this.plStrategy.Size = new System.Drawing.Size(712, 454);
            this.plStrategy.TabIndex = 0;
            // 
            // btnAsDefault
            // 
            this.btnAsDefault.Location = new System.Drawing.Point(348, 6);
            this.btnAsDefault.Name = "btnAsDefault";
            this.btnAsDefault.Size = new System.Drawing.Size(66, 23);
            this.btnAsDefault.TabIndex = 41;
            this.btnAsDefault.Text = "成為預設";
            this.btnAsDefault.Visible = false;
            this.btnAsDefault.Click += new System.EventHandler(this.btnAsDefault_Click);
            // 
            // btnDelStrategy
            // 
            this.btnDelStrategy.Location = new System.Drawing.Point(296, 6);
            this.btnDelStrategy.Name = "btnDelStrategy";
            this.btnDelStrategy.Size = new System.Drawing.Size(47, 23);
            this.btnDelStrategy.TabIndex = 42;
            this.btnDelStrategy.Text = "刪除";
            this.btnDelStrategy.Click += new System.EventHandler(this.btnDelStrategy_Click);
            // 
            // btnAddStrategy
            // 
            this.btnAddStrategy.Location = new System.Drawing.Point(244, 6);
            this.btnAddStrategy.Name = "btnAddStrategy";
            this.btnAddStrategy.Size = new System.Drawing.Size(47, 23);
            this.btnAddStrategy.TabIndex = 43;
            this.btnAddStrategy.Text = "新增";
            this.btnAddStrategy.Click += new System.EventHandler(this.btnAddStrategy_Click);
            // 
            // cbStrategyName
            // 
            this.cbStrategyName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStrategyName.FormattingEnabled = true;
            this.cbStrategyName.Location = new System.Drawing.Point(63, 8);
            this.cbStrategyName.Name = "cbStrategyName";
            this.cbStrategyName.Size = new System.Drawing.Size(171, 20);
            this.cbStrategyName.Sorted = true;
            this.cbStrategyName.TabIndex = 40;
            this.cbStrategyName.SelectedIndexChanged += new System.EventHandler(this.cbStrategyName_SelectedIndexChanged);
            // 
            // lbStrategy
            // 
            this.lbStrategy.AutoSize = true;
            this.lbStrategy.Location = new System.Drawing.Point(8, 12);
            this.lbStrategy.Name = "lbStrategy";
            this.lbStrategy.Size = new System.Drawing.Size(53, 12);
            this.lbStrategy.TabIndex = 39;
            this.lbStrategy.Text = "模組名稱";
            // 
            // tcStrategy
            // 
            this.tcStrategy.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tcStrategy.Controls.Add(this.tabOrder);
            this.tcStrategy.Controls.Add(this.tabSymbolMap);
            this.tcStrategy.Controls.Add(this.tpNotify);
            this.tcStrategy.Location = new System.Drawing.Point(0, 35);
            this.tcStrategy.Name = "tcStrategy";
            this.tcStrategy.SelectedIndex = 0;
            this.tcStrategy.Size = new System.Drawing.Size(712, 420);
            this.tcStrategy.TabIndex = 38;
            // 
            // tabOrder
            // 
            this.tabOrder.Controls.Add(this.cbOPMasterEnable);
            this.tabOrder.Controls.Add(this.gbStopOrder);
            this.tabOrder.Controls.Add(this.gbMarketOrder);
            this.tabOrder.Controls.Add(this.cbWashByPELRATOR);
            this.tabOrder.Controls.Add(this.edQtySplit);
            this.tabOrder.Controls.Add(this.cbQtySplit);
            this.tabOrder.Controls.Add(this.lbQtySplit);
            this.tabOrder.Controls.Add(this.gbFilledPrice);
            this.tabOrder.Controls.Add(this.gbGroupOrder);
            this.tabOrder.Controls.Add(this.gbLimitPrice);
            this.tabOrder.Location = new System.Drawing.Point(4, 22);
            this.tabOrder.Name = "tabOrder";
            this.tabOrder.Padding = new System.Windows.Forms.Padding(3);
            this.tabOrder.Size = new System.Drawing.Size(704, 394);
            this.tabOrder.TabIndex = 0;
            this.tabOrder.Text = "委託執行";
            this.tabOrder.UseVisualStyleBackColor = true;
            // 
            // cbOPMasterEnable
            // 
            this.cbOPMasterEnable.AutoSize = true;
            this.cbOPMasterEnable.Location = new System.Drawing.Point(424, 294);
            this.cbOPMasterEnable.Name = "cbOPMasterEnable";
            this.cbOPMasterEnable.Size = new System.Drawing.Size(108, 16);
            this.cbOPMasterEnable.TabIndex = 43;
            this.cbOPMasterEnable.Text = "選擇權加強功能";
            this.cbOPMasterEnable.UseVisualStyleBackColor = true;
            // 
            // gbStopOrder
            // 
            this.gbStopOrder.Controls.Add(this.lbStop2MktBetterChgPriToMarketSecs);
            this.gbStopOrder.Controls.Add(this.edStop2MktBetterAfterSecs);
            this.gbStopOrder.Controls.Add(this.rbStopOrderDisabled);
            this.gbStopOrder.Controls.Add(this.rbStopOrder);
            this.gbStopOrder.Location = new System.Drawing.Point(8, 137);
            this.gbStopOrder.Name = "gbStopOrder";
            this.gbStopOrder.Size = new System.Drawing.Size(412, 84);
            this.gbStopOrder.TabIndex = 39;
            this.gbStopOrder.TabStop = false;
            this.gbStopOrder.Text = "停止單執行方式：";
            // 
            // lbStop2MktBetterChgPriToMarketSecs
            // 
            this.lbStop2MktBetterChgPriToMarketSecs.AutoSize = true;
            this.lbStop2MktBetterChgPriToMarketSecs.Location = new System.Drawing.Point(85, 114);
            this.lbStop2MktBetterChgPriToMarketSecs.Name = "lbStop2MktBetterChgPriToMarketSecs";
            this.lbStop2MktBetterChgPriToMarketSecs.Size = new System.Drawing.Size(176, 12);
            this.lbStop2MktBetterChgPriToMarketSecs.TabIndex = 9;
            this.lbStop2MktBetterChgPriToMarketSecs.Text = "秒後,未成交數量自動改為市價單";
            // 
            // edStop2MktBetterAfterSecs
            // 
            this.edStop2MktBetterAfterSecs.Enabled = false;
            this.edStop2MktBetterAfterSecs.Location = new System.Drawing.Point(40, 112);
            this.edStop2MktBetterAfterSecs.Name = "edStop2MktBetterAfterSecs";
            this.edStop2MktBetterAfterSecs.Size = new System.Drawing.Size(42, 22);
            this.edStop2MktBetterAfterSecs.TabIndex = 10;
            this.edStop2MktBetterAfterSecs.Visible = false;
            // 
            // rbStopOrderDisabled
            // 
            this.rbStopOrderDisabled.AutoSize = true;
            this.rbStopOrderDisabled.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbStopOrderDisabled.Location = new System.Drawing.Point(6, 47);
            this.rbStopOrderDisabled.Name = "rbStopOrderDisabled";
            this.rbStopOrderDisabled.Size = new System.Drawing.Size(394, 28);
            this.rbStopOrderDisabled.TabIndex = 1;
            this.rbStopOrderDisabled.Text = "不預掛停止單 (停止單本機洗價，觸價時改市價，依市價執行方式處理)\r\n擔心刪單影響掛單速度的使用者可選此項。( 不會送出停止單 )";
            this.rbStopOrderDisabled.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbStopOrderDisabled.UseVisualStyleBackColor = true;
            // 
            // rbStopOrder
            // 
            this.rbStopOrder.AutoSize = true;
            this.rbStopOrder.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbStopOrder.Checked = true;
            this.rbStopOrder.Location = new System.Drawing.Point(6, 16);
            this.rbStopOrder.Name = "rbStopOrder";
            this.rbStopOrder.Size = new System.Drawing.Size(305, 28);
            this.rbStopOrder.TabIndex = 0;
            this.rbStopOrder.TabStop = true;
            this.rbStopOrder.Text = "依訊號正常掛單(直接送至經紀商)\r\n註：依右上方「回報成交價」設定，回報MC成交價格";
            this.rbStopOrder.UseVisualStyleBackColor = true;
            // 
            // gbMarketOrder
            // 
            this.gbMarketOrder.Controls.Add(this.lbMarketOrderPrice);
            this.gbMarketOrder.Controls.Add(this.lMarketPriceReport);
            this.gbMarketOrder.Controls.Add(this.rbRptDealOnSummitted);
            this.gbMarketOrder.Controls.Add(this.rbRptOnRealSummited);
            this.gbMarketOrder.Controls.Add(this.edMkt2LimitBetter);
            this.gbMarketOrder.Controls.Add(this.edMkt2LimitBetterAfterSecs);
            this.gbMarketOrder.Controls.Add(this.cbMkt2LimitBetterAfter);
            this.gbMarketOrder.Controls.Add(this.cbMkt2LimitBetter);
            this.gbMarketOrder.Controls.Add(this.cbMktBetterChgPriSecs);
            this.gbMarketOrder.Location = new System.Drawing.Point(6, 234);
            this.gbMarketOrder.Name = "gbMarketOrder";
            this.gbMarketOrder.Size = new System.Drawing.Size(412, 150);
            this.gbMarketOrder.TabIndex = 42;
            this.gbMarketOrder.TabStop = false;
            this.gbMarketOrder.Text = "市價單執行方式：";
            this.gbMarketOrder.Enter += new System.EventHandler(this.gbMarketOrder_Enter);
            // 
            // lbMarketOrderPrice
            // 
            this.lbMarketOrderPrice.AutoSize = true;
            this.lbMarketOrderPrice.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbMarketOrderPrice.Location = new System.Drawing.Point(6, 80);
            this.lbMarketOrderPrice.Name = "lbMarketOrderPrice";
            this.lbMarketOrderPrice.Size = new System.Drawing.Size(57, 12);
            this.lbMarketOrderPrice.TabIndex = 17;
            this.lbMarketOrderPrice.Text = "下單價格";
            // 
            // lMarketPriceReport
            // 
            this.lMarketPriceReport.AutoSize = true;
            this.lMarketPriceReport.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lMarketPriceReport.Location = new System.Drawing.Point(4, 18);
            this.lMarketPriceReport.Name = "lMarketPriceReport";
            this.lMarketPriceReport.Size = new System.Drawing.Size(103, 12);
            this.lMarketPriceReport.TabIndex = 17;
            this.lMarketPriceReport.Text = "回報MC成交價格";
            // 
            // rbRptDealOnSummitted
            // 
            this.rbRptDealOnSummitted.AutoSize = true;
            this.rbRptDealOnSummitted.Location = new System.Drawing.Point(23, 54);
            this.rbRptDealOnSummitted.Name = "rbRptDealOnSummitted";
            this.rbRptDealOnSummitted.Size = new System.Drawing.Size(340, 16);
            this.rbRptDealOnSummitted.TabIndex = 15;
            this.rbRptDealOnSummitted.Text = "委託成功後立即以[觸價價格/市場成交價]當作成交價回報MC";
            this.rbRptDealOnSummitted.UseVisualStyleBackColor = true;
            // 
            // rbRptOnRealSummited
            // 
            this.rbRptOnRealSummited.AutoSize = true;
            this.rbRptOnRealSummited.Checked = true;
            this.rbRptOnRealSummited.Location = new System.Drawing.Point(23, 37);
            this.rbRptOnRealSummited.Name = "rbRptOnRealSummited";
            this.rbRptOnRealSummited.Size = new System.Drawing.Size(281, 16);
            this.rbRptOnRealSummited.TabIndex = 14;
            this.rbRptOnRealSummited.TabStop = true;
            this.rbRptOnRealSummited.Text = "依右上方「回報成交價」設定，回報MC成交價格";
            this.rbRptOnRealSummited.UseVisualStyleBackColor = true;
            // 
            // edMkt2LimitBetter
            // 
            this.edMkt2LimitBetter.AcceptsReturn = true;
            this.edMkt2LimitBetter.Enabled = false;
            this.edMkt2LimitBetter.Location = new System.Drawing.Point(105, 95);
            this.edMkt2LimitBetter.MaxLength = 10;
            this.edMkt2LimitBetter.Name = "edMkt2LimitBetter";
            this.edMkt2LimitBetter.Size = new System.Drawing.Size(49, 22);
            this.edMkt2LimitBetter.TabIndex = 13;
            // 
            // edMkt2LimitBetterAfterSecs
            // 
            this.edMkt2LimitBetterAfterSecs.Enabled = false;
            this.edMkt2LimitBetterAfterSecs.Location = new System.Drawing.Point(53, 119);
            this.edMkt2LimitBetterAfterSecs.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.edMkt2LimitBetterAfterSecs.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edMkt2LimitBetterAfterSecs.Name = "edMkt2LimitBetterAfterSecs";
            this.edMkt2LimitBetterAfterSecs.Size = new System.Drawing.Size(52, 22);
            this.edMkt2LimitBetterAfterSecs.TabIndex = 11;
            this.edMkt2LimitBetterAfterSecs.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbMkt2LimitBetterAfter
            // 
            this.cbMkt2LimitBetterAfter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMkt2LimitBetterAfter.Enabled = false;
            this.cbMkt2LimitBetterAfter.FormattingEnabled = true;
            this.cbMkt2LimitBetterAfter.Items.AddRange(new object[] {
            "改為市價單",
            "刪單"});
            this.cbMkt2LimitBetterAfter.Location = new System.Drawing.Point(220, 121);
            this.cbMkt2LimitBetterAfter.Name = "cbMkt2LimitBetterAfter";
            this.cbMkt2LimitBetterAfter.Size = new System.Drawing.Size(85, 20);
            this.cbMkt2LimitBetterAfter.TabIndex = 5;
            // 
            // cbMkt2LimitBetter
            // 
            this.cbMkt2LimitBetter.AutoSize = true;
            this.cbMkt2LimitBetter.Location = new System.Drawing.Point(23, 101);
            this.cbMkt2LimitBetter.Name = "cbMkt2LimitBetter";
            this.cbMkt2LimitBetter.Size = new System.Drawing.Size(356, 16);
            this.cbMkt2LimitBetter.TabIndex = 0;
            this.cbMkt2LimitBetter.Text = "以參考價 ± \u3000\u3000\u3000\u3000\u3000點的限價單代替市價單(僅適用單一商品)";
            this.cbMkt2LimitBetter.UseVisualStyleBackColor = true;
            this.cbMkt2LimitBetter.CheckedChanged += new System.EventHandler(this.cbMkt2LimitBetter_CheckedChanged);
            // 
            // cbMktBetterChgPriSecs
            // 
            this.cbMktBetterChgPriSecs.AutoSize = true;
            this.cbMktBetterChgPriSecs.Enabled = false;
            this.cbMktBetterChgPriSecs.Location = new System.Drawing.Point(38, 123);
            this.cbMktBetterChgPriSecs.Name = "cbMktBetterChgPriSecs";
            this.cbMktBetterChgPriSecs.Size = new System.Drawing.Size(186, 16);
            this.cbMktBetterChgPriSecs.TabIndex = 16;
            this.cbMktBetterChgPriSecs.Text = "                 秒後,未成交數量自動";
            this.cbMktBetterChgPriSecs.UseVisualStyleBackColor = true;
            this.cbMktBetterChgPriSecs.CheckedChanged += new System.EventHandler(this.cbMktBetterChgPriSecs_CheckedChanged);
            // 
            // cbWashByPELRATOR
            // 
            this.cbWashByPELRATOR.AutoSize = true;
            this.cbWashByPELRATOR.Checked = true;
            this.cbWashByPELRATOR.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbWashByPELRATOR.Location = new System.Drawing.Point(424, 316);
            this.cbWashByPELRATOR.Name = "cbWashByPELRATOR";
            this.cbWashByPELRATOR.Size = new System.Drawing.Size(168, 16);
            this.cbWashByPELRATOR.TabIndex = 41;
            this.cbWashByPELRATOR.Text = "不預掛單由下單機進行洗價";
            this.cbWashByPELRATOR.UseVisualStyleBackColor = true;
            this.cbWashByPELRATOR.Visible = false;
            // 
            // edQtySplit
            // 
            this.edQtySplit.Location = new System.Drawing.Point(81, 10);
            this.edQtySplit.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.edQtySplit.Name = "edQtySplit";
            this.edQtySplit.Size = new System.Drawing.Size(59, 22);
            this.edQtySplit.TabIndex = 36;
            // 
            // cbQtySplit
            // 
            this.cbQtySplit.AutoSize = true;
            this.cbQtySplit.Location = new System.Drawing.Point(12, 13);
            this.cbQtySplit.Name = "cbQtySplit";
            this.cbQtySplit.Size = new System.Drawing.Size(72, 16);
            this.cbQtySplit.TabIndex = 35;
            this.cbQtySplit.Text = "自動拆單";
            this.cbQtySplit.UseVisualStyleBackColor = true;
            // 
            // lbQtySplit
            // 
            this.lbQtySplit.AutoSize = true;
            this.lbQtySplit.ForeColor = System.Drawing.Color.Red;
            this.lbQtySplit.Location = new System.Drawing.Point(146, 8);
            this.lbQtySplit.Name = "lbQtySplit";
            this.lbQtySplit.Size = new System.Drawing.Size(204, 24);
            this.lbQtySplit.TabIndex = 34;
            this.lbQtySplit.Text = "Ⓞ 進出場委託皆進行拆單(數值必須>0)\nⓄ 可避免單筆大量委託被退單問題";
            // 
            // gbFilledPrice
            // 
            this.gbFilledPrice.Controls.Add(this.rbFilledPriceOrder);
            this.gbFilledPrice.Controls.Add(this.rbFilledPriceMatch);
            this.gbFilledPrice.Location = new System.Drawing.Point(382, 6);
            this.gbFilledPrice.Name = "gbFilledPrice";
            this.gbFilledPrice.Size = new System.Drawing.Size(301, 35);
            this.gbFilledPrice.TabIndex = 37;
            this.gbFilledPrice.TabStop = false;
            this.gbFilledPrice.Text = "回報成交價";
            // 
            // rbFilledPriceOrder
            // 
            this.rbFilledPriceOrder.AutoSize = true;
            this.rbFilledPriceOrder.Checked = true;
            this.rbFilledPriceOrder.Location = new System.Drawing.Point(165, 13);
            this.rbFilledPriceOrder.Name = "rbFilledPriceOrder";
            this.rbFilledPriceOrder.Size = new System.Drawing.Size(107, 16);
            this.rbFilledPriceOrder.TabIndex = 0;
            this.rbFilledPriceOrder.TabStop = true;
            this.rbFilledPriceOrder.Text = "使用委託價回報";
            this.rbFilledPriceOrder.UseVisualStyleBackColor = true;
            // 
            // rbFilledPriceMatch
            // 
            this.rbFilledPriceMatch.AutoSize = true;
            this.rbFilledPriceMatch.Checked = true;
            this.rbFilledPriceMatch.Location = new System.Drawing.Point(6, 13);
            this.rbFilledPriceMatch.Name = "rbFilledPriceMatch";
            this.rbFilledPriceMatch.Size = new System.Drawing.Size(119, 16);
            this.rbFilledPriceMatch.TabIndex = 0;
            this.rbFilledPriceMatch.TabStop = true;
            this.rbFilledPriceMatch.Text = "依實際成交價回報";
            this.rbFilledPriceMatch.UseVisualStyleBackColor = true;
            // 
            // gbGroupOrder
            // 
            this.gbGroupOrder.Controls.Add(this.panel1);
            this.gbGroupOrder.Controls.Add(this.rbGroupOrderLoose);
            this.gbGroupOrder.Controls.Add(this.rbGroupOrderExact);
            this.gbGroupOrder.Location = new System.Drawing.Point(424, 47);
            this.gbGroupOrder.Name = "gbGroupOrder";
            this.gbGroupOrder.Size = new System.Drawing.Size(274, 241);
            this.gbGroupOrder.TabIndex = 40;
            this.gbGroupOrder.TabStop = false;
            this.gbGroupOrder.Text = "組合單(組合商品,帳號群組)";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Location = new System.Drawing.Point(3, 109);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(268, 3);
            this.panel1.TabIndex = 2;
            // 
            // rbGroupOrderLoose
            // 
            this.rbGroupOrderLoose.AutoSize = true;
            this.rbGroupOrderLoose.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbGroupOrderLoose.Location = new System.Drawing.Point(6, 114);
            this.rbGroupOrderLoose.Name = "rbGroupOrderLoose";
            this.rbGroupOrderLoose.Size = new System.Drawing.Size(250, 100);
            this.rbGroupOrderLoose.TabIndex = 1;
            this.rbGroupOrderLoose.Text = "※當任一委託有成交回報時 (含部份成交)，\r\n\u3000即回報MC交易成功 (全部成交)，\r\n\u3000並接受後續委託指令。\r\n※組合單裡即使有部分委託失敗，\r\n\u3000仍繼續接受後續委託指令。\r\n※若組合單的全部委託皆失敗時，\r\n\u3000會拒絕該次委託指令，\r\n\u3000但仍接受後續委託指令。";
            this.rbGroupOrderLoose.UseVisualStyleBackColor = true;
            // 
            // rbGroupOrderExact
            // 
            this.rbGroupOrderExact.AutoSize = true;
            this.rbGroupOrderExact.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbGroupOrderExact.Checked = true;
            this.rbGroupOrderExact.Location = new System.Drawing.Point(6, 21);
            this.rbGroupOrderExact.Name = "rbGroupOrderExact";
            this.rbGroupOrderExact.Size = new System.Drawing.Size(267, 76);
            this.rbGroupOrderExact.TabIndex = 0;
            this.rbGroupOrderExact.TabStop = true;
            this.rbGroupOrderExact.Text = "※當全部委託單皆為 [完全成交] 時，\r\n\u3000才會回報MC交易成功 (全部成交)。\r\n※當委託單為 [完全成交] 或 [沒任何成交] 時，\r\n\u3000才接受新的委託指令。\r\n※若組合單裡有任一委託失敗，\r\n\u3000則不再接受新的委託指令。";
            this.rbGroupOrderExact.UseVisualStyleBackColor = true;
            // 
            // gbLimitPrice
            // 
            this.gbLimitPrice.Controls.Add(this.rbLimitPriceDisabled);
            this.gbLimitPrice.Controls.Add(this.lbLmt2MktBetterChgPriToMarketSecs);
            this.gbLimitPrice.Controls.Add(this.edLmt2MktBetterAfterSecs);
            this.gbLimitPrice.Controls.Add(this.cbLmt2MktBetterAfter);
            this.gbLimitPrice.Controls.Add(this.rbLimitPrice);
            this.gbLimitPrice.Location = new System.Drawing.Point(6, 42);
            this.gbLimitPrice.Name = "gbLimitPrice";
            this.gbLimitPrice.Size = new System.Drawing.Size(412, 89);
            this.gbLimitPrice.TabIndex = 38;
            this.gbLimitPrice.TabStop = false;
            this.gbLimitPrice.Text = "限價單執行方式：";
            // 
            // rbLimitPriceDisabled
            // 
            this.rbLimitPriceDisabled.AutoSize = true;
            this.rbLimitPriceDisabled.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbLimitPriceDisabled.Location = new System.Drawing.Point(6, 50);
            this.rbLimitPriceDisabled.Name = "rbLimitPriceDisabled";
            this.rbLimitPriceDisabled.Size = new System.Drawing.Size(394, 28);
            this.rbLimitPriceDisabled.TabIndex = 1;
            this.rbLimitPriceDisabled.Text = "不預掛限價單 (限價單本機洗價，觸價時改市價，依市價執行方式處理)\r\n擔心刪單影響掛單速度的使用者可選此項。( 不會送出限價單 )";
            this.rbLimitPriceDisabled.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbLimitPriceDisabled.UseVisualStyleBackColor = true;
            // 
            // lbLmt2MktBetterChgPriToMarketSecs
            // 
            this.lbLmt2MktBetterChgPriToMarketSecs.AutoSize = true;
            this.lbLmt2MktBetterChgPriToMarketSecs.Location = new System.Drawing.Point(85, 114);
            this.lbLmt2MktBetterChgPriToMarketSecs.Name = "lbLmt2MktBetterChgPriToMarketSecs";
            this.lbLmt2MktBetterChgPriToMarketSecs.Size = new System.Drawing.Size(176, 12);
            this.lbLmt2MktBetterChgPriToMarketSecs.TabIndex = 3;
            this.lbLmt2MktBetterChgPriToMarketSecs.Text = "秒後,未成交數量自動改為市價單";
            // 
            // edLmt2MktBetterAfterSecs
            // 
            this.edLmt2MktBetterAfterSecs.Enabled = false;
            this.edLmt2MktBetterAfterSecs.Location = new System.Drawing.Point(40, 112);
            this.edLmt2MktBetterAfterSecs.Name = "edLmt2MktBetterAfterSecs";
            this.edLmt2MktBetterAfterSecs.Size = new System.Drawing.Size(42, 22);
            this.edLmt2MktBetterAfterSecs.TabIndex = 6;
            this.edLmt2MktBetterAfterSecs.Visible = false;
            // 
            // cbLmt2MktBetterAfter
            // 
            this.cbLmt2MktBetterAfter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLmt2MktBetterAfter.Enabled = false;
            this.cbLmt2MktBetterAfter.FormattingEnabled = true;
            this.cbLmt2MktBetterAfter.Items.AddRange(new object[] {
            "使用者自行考慮成交狀況",
            "委託送出後立即以委託價回報成交(但實際可能未成交!)",
            "經過指定秒數後,未成交數量自動改為市價單",
            "經指定秒數後，未成交時取消"});
            this.cbLmt2MktBetterAfter.Location = new System.Drawing.Point(39, 89);
            this.cbLmt2MktBetterAfter.Name = "cbLmt2MktBetterAfter";
            this.cbLmt2MktBetterAfter.Size = new System.Drawing.Size(332, 20);
            this.cbLmt2MktBetterAfter.TabIndex = 4;
            this.cbLmt2MktBetterAfter.Visible = false;
            this.cbLmt2MktBetterAfter.SelectedIndexChanged += new System.EventHandler(this.cbLmt2MktBetterAfter_SelectedIndexChanged);
            // 
            // rbLimitPrice
            // 
            this.rbLimitPrice.AutoSize = true;
            this.rbLimitPrice.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbLimitPrice.Checked = true;
            this.rbLimitPrice.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbLimitPrice.Location = new System.Drawing.Point(6, 16);
            this.rbLimitPrice.Name = "rbLimitPrice";
            this.rbLimitPrice.Size = new System.Drawing.Size(305, 28);
            this.rbLimitPrice.TabIndex = 0;
            this.rbLimitPrice.TabStop = true;
            this.rbLimitPrice.Text = "依訊號正常掛單(直接送至經紀商)\r\n註：依右上方「回報成交價」設定，回報MC成交價格";
            this.rbLimitPrice.UseVisualStyleBackColor = true;
            // 
            // tabSymbolMap
            // 
            this.tabSymbolMap.Controls.Add(this.plSymbolsMap);
            this.tabSymbolMap.Controls.Add(this.btnZoom);
            this.tabSymbolMap.Controls.Add(this.plOthersSymbol);
            this.tabSymbolMap.Controls.Add(this.lbSymbHelp);
            this.tabSymbolMap.Location = new System.Drawing.Point(4, 22);
            this.tabSymbolMap.Name = "tabSymbolMap";
            this.tabSymbolMap.Padding = new System.Windows.Forms.Padding(3);
            this.tabSymbolMap.Size = new System.Drawing.Size(704, 394);
            this.tabSymbolMap.TabIndex = 1;
            this.tabSymbolMap.Text = "下單商品轉換";
            this.tabSymbolMap.UseVisualStyleBackColor = true;
            // 
            // plSymbolsMap
            // 
            this.plSymbolsMap.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.plSymbolsMap.Location = new System.Drawing.Point(3, 120);
            this.plSymbolsMap.Name = "plSymbolsMap";
            this.plSymbolsMap.Size = new System.Drawing.Size(700, 192);
            this.plSymbolsMap.TabIndex = 37;
            // 
            // btnZoom
            // 
            this.btnZoom.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnZoom.Location = new System.Drawing.Point(657, 56);
            this.btnZoom.Name = "btnZoom";
            this.btnZoom.Size = new System.Drawing.Size(41, 25);
            this.btnZoom.TabIndex = 36;
            this.btnZoom.Text = "⇓⇓";
            this.btnZoom.UseVisualStyleBackColor = true;
            this.btnZoom.Visible = false;
            this.btnZoom.Click += new System.EventHandler(this.btnZoom_Click);
            // 
            // plOthersSymbol
            // 
            this.plOthersSymbol.Controls.Add(this.cbEMethod);
            this.plOthersSymbol.Controls.Add(this.lbEMethod);
            this.plOthersSymbol.Controls.Add(this.gbOthersSymbol);
            this.plOthersSymbol.Controls.Add(this.cbAlwaysConfirmSymbol);
            this.plOthersSymbol.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.plOthersSymbol.Location = new System.Drawing.Point(3, 318);
            this.plOthersSymbol.Name = "plOthersSymbol";
            this.plOthersSymbol.Size = new System.Drawing.Size(698, 73);
            this.plOthersSymbol.TabIndex = 10;
            // 
            // cbEMethod
            // 
            this.cbEMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEMethod.FormattingEnabled = true;
            this.cbEMethod.Location = new System.Drawing.Point(408, 27);
            this.cbEMethod.Name = "cbEMethod";
            this.cbEMethod.Size = new System.Drawing.Size(171, 20);
            this.cbEMethod.Sorted = true;
            this.cbEMethod.TabIndex = 41;
            // 
            // lbEMethod
            // 
            this.lbEMethod.AutoSize = true;
            this.lbEMethod.Location = new System.Drawing.Point(406, 13);
            this.lbEMethod.Name = "lbEMethod";
            this.lbEMethod.Size = new System.Drawing.Size(173, 12);
            this.lbEMethod.TabIndex = 10;
            this.lbEMethod.Text = "使用主圖商品代號時的進出方式";
            // 
            // gbOthersSymbol
            // 
            this.gbOthersSymbol.Controls.Add(this.rbOthersRejectOrder);
            this.gbOthersSymbol.Controls.Add(this.rbOthersUseMCSymbol);
            this.gbOthersSymbol.Controls.Add(this.rbOthersSymbolDialog);
            this.gbOthersSymbol.Location = new System.Drawing.Point(5, 7);
            this.gbOthersSymbol.Name = "gbOthersSymbol";
            this.gbOthersSymbol.Size = new System.Drawing.Size(397, 42);
            this.gbOthersSymbol.TabIndex = 8;
            this.gbOthersSymbol.TabStop = false;
            this.gbOthersSymbol.Text = "其他未設定之主圖商品代號";
            // 
            // rbOthersRejectOrder
            // 
            this.rbOthersRejectOrder.AutoSize = true;
            this.rbOthersRejectOrder.Checked = true;
            this.rbOthersRejectOrder.Location = new System.Drawing.Point(153, 18);
            this.rbOthersRejectOrder.Name = "rbOthersRejectOrder";
            this.rbOthersRejectOrder.Size = new System.Drawing.Size(71, 16);
            this.rbOthersRejectOrder.TabIndex = 1;
            this.rbOthersRejectOrder.TabStop = true;
            this.rbOthersRejectOrder.Text = "拒絕委託";
            this.rbOthersRejectOrder.UseVisualStyleBackColor = true;
            // 
            // rbOthersUseMCSymbol
            // 
            this.rbOthersUseMCSymbol.AutoSize = true;
            this.rbOthersUseMCSymbol.Location = new System.Drawing.Point(6, 18);
            this.rbOthersUseMCSymbol.Name = "rbOthersUseMCSymbol";
            this.rbOthersUseMCSymbol.Size = new System.Drawing.Size(119, 16);
            this.rbOthersUseMCSymbol.TabIndex = 0;
            this.rbOthersUseMCSymbol.Text = "使用主圖商品代號";
            this.rbOthersUseMCSymbol.UseVisualStyleBackColor = true;
            // 
            // rbOthersSymbolDialog
            // 
            this.rbOthersSymbolDialog.AutoSize = true;
            this.rbOthersSymbolDialog.Enabled = false;
            this.rbOthersSymbolDialog.Location = new System.Drawing.Point(270, 18);
            this.rbOthersSymbolDialog.Name = "rbOthersSymbolDialog";
            this.rbOthersSymbolDialog.Size = new System.Drawing.Size(95, 16);
            this.rbOthersSymbolDialog.TabIndex = 2;
            this.rbOthersSymbolDialog.Text = "顯示輸入對話";
            this.rbOthersSymbolDialog.UseVisualStyleBackColor = true;
            // 
            // cbAlwaysConfirmSymbol
            // 
            this.cbAlwaysConfirmSymbol.AutoSize = true;
            this.cbAlwaysConfirmSymbol.Enabled = false;
            this.cbAlwaysConfirmSymbol.Location = new System.Drawing.Point(5, 52);
            this.cbAlwaysConfirmSymbol.Name = "cbAlwaysConfirmSymbol";
            this.cbAlwaysConfirmSymbol.Size = new System.Drawing.Size(330, 16);
            this.cbAlwaysConfirmSymbol.TabIndex = 9;
            this.cbAlwaysConfirmSymbol.Text = "不論是否有設定下單商品代號, 一律顯示交易商品確定視窗";
            this.cbAlwaysConfirmSymbol.UseVisualStyleBackColor = true;
            // 
            // lbSymbHelp
            // 
            this.lbSymbHelp.AutoSize = true;
            this.lbSymbHelp.Location = new System.Drawing.Point(6, 3);
            this.lbSymbHelp.Name = "lbSymbHelp";
            this.lbSymbHelp.Padding = new System.Windows.Forms.Padding(3);
            this.lbSymbHelp.Size = new System.Drawing.Size(601, 114);
            this.lbSymbHelp.TabIndex = 35;
            this.lbSymbHelp.Text = resources.GetString("lbSymbHelp.Text");
            // 
            // tpNotify
            // 
            this.tpNotify.Controls.Add(this.gbApp);
            this.tpNotify.Controls.Add(this.gbSMS);
            this.tpNotify.Controls.Add(this.gbMSN);
            this.tpNotify.Location = new System.Drawing.Point(4, 22);
            this.tpNotify.Name = "tpNotify";
            this.tpNotify.Size = new System.Drawing.Size(704, 394);
            this.tpNotify.TabIndex = 4;
            this.tpNotify.Text = "訊息通知";
            this.tpNotify.UseVisualStyleBackColor = true;
            // 
            // gbApp
            // 
            this.gbApp.Controls.Add(this.cbAppOrderMat);
            this.gbApp.Controls.Add(this.cbAppOrderRpt);
            this.gbApp.Controls.Add(this.edAppID);
            this.gbApp.Controls.Add(this.btnAppSendTest);
            this.gbApp.Controls.Add(this.lbAppID);
            this.gbApp.Controls.Add(this.cbAppOrderSend);
            this.gbApp.Location = new System.Drawing.Point(15, 167);
            this.gbApp.Name = "gbApp";
            this.gbApp.Size = new System.Drawing.Size(395, 80);
            this.gbApp.TabIndex = 48;
            this.gbApp.TabStop = false;
            this.gbApp.Text = "APP";
            this.gbApp.Visible = false;
            // 
            // cbAppOrderMat
            // 
            this.cbAppOrderMat.AutoSize = true;
            this.cbAppOrderMat.Location = new System.Drawing.Point(167, 46);
            this.cbAppOrderMat.Name = "cbAppOrderMat";
            this.cbAppOrderMat.Size = new System.Drawing.Size(72, 16);
            this.cbAppOrderMat.TabIndex = 3;
            this.cbAppOrderMat.Text = "成交回報";
            this.cbAppOrderMat.UseVisualStyleBackColor = true;
            // 
            // cbAppOrderRpt
            // 
            this.cbAppOrderRpt.AutoSize = true;
            this.cbAppOrderRpt.Location = new System.Drawing.Point(84, 46);
            this.cbAppOrderRpt.Name = "cbAppOrderRpt";
            this.cbAppOrderRpt.Size = new System.Drawing.Size(72, 16);
            this.cbAppOrderRpt.TabIndex = 2;
            this.cbAppOrderRpt.Text = "委託回報";
            this.cbAppOrderRpt.UseVisualStyleBackColor = true;
            // 
            // edAppID
            // 
            this.edAppID.AcceptsReturn = true;
            this.edAppID.Location = new System.Drawing.Point(73, 14);
            this.edAppID.Name = "edAppID";
            this.edAppID.Size = new System.Drawing.Size(315, 22);
            this.edAppID.TabIndex = 0;
            // 
            // btnAppSendTest
            // 
            this.btnAppSendTest.Location = new System.Drawing.Point(324, 39);
            this.btnAppSendTest.Name = "btnAppSendTest";
            this.btnAppSendTest.Size = new System.Drawing.Size(64, 23);
            this.btnAppSendTest.TabIndex = 4;
            this.btnAppSendTest.Text = "傳送測試";
            this.btnAppSendTest.UseVisualStyleBackColor = true;
            this.btnAppSendTest.Click += new System.EventHandler(this.btnAppSendTest_Click);
            // 
            // lbAppID
            // 
            this.lbAppID.AutoSize = true;
            this.lbAppID.Location = new System.Drawing.Point(4, 17);
            this.lbAppID.Name = "lbAppID";
            this.lbAppID.Size = new System.Drawing.Size(59, 12);
            this.lbAppID.TabIndex = 38;
            this.lbAppID.Text = "MC帳號：";
            // 
            // cbAppOrderSend
            // 
            this.cbAppOrderSend.AutoSize = true;
            this.cbAppOrderSend.Location = new System.Drawing.Point(6, 46);
            this.cbAppOrderSend.Name = "cbAppOrderSend";
            this.cbAppOrderSend.Size = new System.Drawing.Size(72, 16);
            this.cbAppOrderSend.TabIndex = 1;
            this.cbAppOrderSend.Text = "送單回報";
            this.cbAppOrderSend.UseVisualStyleBackColor = true;
            // 
            // gbSMS
            // 
            this.gbSMS.Controls.Add(this.lbSMSPhoneNote);
            this.gbSMS.Controls.Add(this.cbSMSOrderMat);
            this.gbSMS.Controls.Add(this.cbSMSOrderRpt);
            this.gbSMS.Controls.Add(this.btnSMSSendTest);
            this.gbSMS.Controls.Add(this.edSMSPhone);
            this.gbSMS.Controls.Add(this.lbSMSPhone);
            this.gbSMS.Controls.Add(this.lklSMSRegInfo);
            this.gbSMS.Controls.Add(this.edSMSID);
            this.gbSMS.Controls.Add(this.lbSMSPW);
            this.gbSMS.Controls.Add(this.edSMSPW);
            this.gbSMS.Controls.Add(this.lbSMSID);
            this.gbSMS.Controls.Add(this.cbSMSOrderSend);
            this.gbSMS.Location = new System.Drawing.Point(15, 13);
            this.gbSMS.Name = "gbSMS";
            this.gbSMS.Size = new System.Drawing.Size(496, 134);
            this.gbSMS.TabIndex = 40;
            this.gbSMS.TabStop = false;
            this.gbSMS.Text = "簡訊(SMS)";
            // 
            // lbSMSPhoneNote
            // 
            this.lbSMSPhoneNote.AutoSize = true;
            this.lbSMSPhoneNote.Location = new System.Drawing.Point(6, 112);
            this.lbSMSPhoneNote.Name = "lbSMSPhoneNote";
            this.lbSMSPhoneNote.Size = new System.Drawing.Size(227, 12);
            this.lbSMSPhoneNote.TabIndex = 47;
            this.lbSMSPhoneNote.Text = "2.多組手機請以「 , 」分隔號碼，最多50組";
            // 
            // cbSMSOrderMat
            // 
            this.cbSMSOrderMat.AutoSize = true;
            this.cbSMSOrderMat.Location = new System.Drawing.Point(167, 65);
            this.cbSMSOrderMat.Name = "cbSMSOrderMat";
            this.cbSMSOrderMat.Size = new System.Drawing.Size(72, 16);
            this.cbSMSOrderMat.TabIndex = 5;
            this.cbSMSOrderMat.Text = "成交回報";
            this.cbSMSOrderMat.UseVisualStyleBackColor = true;
            // 
            // cbSMSOrderRpt
            // 
            this.cbSMSOrderRpt.AutoSize = true;
            this.cbSMSOrderRpt.Location = new System.Drawing.Point(84, 65);
            this.cbSMSOrderRpt.Name = "cbSMSOrderRpt";
            this.cbSMSOrderRpt.Size = new System.Drawing.Size(72, 16);
            this.cbSMSOrderRpt.TabIndex = 4;
            this.cbSMSOrderRpt.Text = "委託回報";
            this.cbSMSOrderRpt.UseVisualStyleBackColor = true;
            // 
            // btnSMSSendTest
            // 
            this.btnSMSSendTest.Location = new System.Drawing.Point(277, 105);
            this.btnSMSSendTest.Name = "btnSMSSendTest";
            this.btnSMSSendTest.Size = new System.Drawing.Size(64, 23);
            this.btnSMSSendTest.TabIndex = 6;
            this.btnSMSSendTest.Text = "傳送測試";
            this.btnSMSSendTest.UseVisualStyleBackColor = true;
            this.btnSMSSendTest.Click += new System.EventHandler(this.btnSMSSendTest_Click);
            // 
            // edSMSPhone
            // 
            this.edSMSPhone.AcceptsReturn = true;
            this.edSMSPhone.Location = new System.Drawing.Point(272, 37);
            this.edSMSPhone.MaxLength = 550;
            this.edSMSPhone.Multiline = true;
            this.edSMSPhone.Name = "edSMSPhone";
            this.edSMSPhone.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.edSMSPhone.Size = new System.Drawing.Size(215, 62);
            this.edSMSPhone.TabIndex = 2;
            // 
            // lbSMSPhone
            // 
            this.lbSMSPhone.AutoSize = true;
            this.lbSMSPhone.Location = new System.Drawing.Point(270, 22);
            this.lbSMSPhone.Name = "lbSMSPhone";
            this.lbSMSPhone.Size = new System.Drawing.Size(65, 12);
            this.lbSMSPhone.TabIndex = 46;
            this.lbSMSPhone.Text = "收訊手機：";
            // 
            // lklSMSRegInfo
            // 
            this.lklSMSRegInfo.AutoSize = true;
            this.lklSMSRegInfo.LinkArea = new System.Windows.Forms.LinkArea(9, 23);
            this.lklSMSRegInfo.Location = new System.Drawing.Point(6, 93);
            this.lklSMSRegInfo.Name = "lklSMSRegInfo";
            this.lklSMSRegInfo.Size = new System.Drawing.Size(266, 19);
            this.lklSMSRegInfo.TabIndex = 45;
            this.lklSMSRegInfo.TabStop = true;
            this.lklSMSRegInfo.Text = "1.申請簡訊服務請至 http://www.smsgo.com.tw 申請";
            this.lklSMSRegInfo.UseCompatibleTextRendering = true;
            this.lklSMSRegInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklSMSRegInfo_LinkClicked);
            // 
            // edSMSID
            // 
            this.edSMSID.AcceptsReturn = true;
            this.edSMSID.Location = new System.Drawing.Point(6, 37);
            this.edSMSID.Name = "edSMSID";
            this.edSMSID.Size = new System.Drawing.Size(167, 22);
            this.edSMSID.TabIndex = 0;
            // 
            // lbSMSPW
            // 
            this.lbSMSPW.Location = new System.Drawing.Point(177, 22);
            this.lbSMSPW.Name = "lbSMSPW";
            this.lbSMSPW.Size = new System.Drawing.Size(65, 12);
            this.lbSMSPW.TabIndex = 44;
            this.lbSMSPW.Text = "用戶密碼：";
            // 
            // edSMSPW
            // 
            this.edSMSPW.AcceptsReturn = true;
            this.edSMSPW.Location = new System.Drawing.Point(179, 37);
            this.edSMSPW.Name = "edSMSPW";
            this.edSMSPW.PasswordChar = '*';
            this.edSMSPW.Size = new System.Drawing.Size(85, 22);
            this.edSMSPW.TabIndex = 1;
            // 
            // lbSMSID
            // 
            this.lbSMSID.AutoSize = true;
            this.lbSMSID.Location = new System.Drawing.Point(4, 22);
            this.lbSMSID.Name = "lbSMSID";
            this.lbSMSID.Size = new System.Drawing.Size(65, 12);
            this.lbSMSID.TabIndex = 42;
            this.lbSMSID.Text = "用戶帳號：";
            // 
            // cbSMSOrderSend
            // 
            this.cbSMSOrderSend.AutoSize = true;
            this.cbSMSOrderSend.Location = new System.Drawing.Point(6, 65);
            this.cbSMSOrderSend.Name = "cbSMSOrderSend";
            this.cbSMSOrderSend.Size = new System.Drawing.Size(72, 16);
            this.cbSMSOrderSend.TabIndex = 3;
            this.cbSMSOrderSend.Text = "送單回報";
            this.cbSMSOrderSend.UseVisualStyleBackColor = true;
            // 
            // gbMSN
            // 
            this.gbMSN.Controls.Add(this.lklMSNRegInfo);
            this.gbMSN.Controls.Add(this.lklMSNRegInfo2);
            this.gbMSN.Controls.Add(this.cbMSNOrderMat);
            this.gbMSN.Controls.Add(this.cbMSNOrderRpt);
            this.gbMSN.Controls.Add(this.edMSNID);
            this.gbMSN.Controls.Add(this.btnMSNSendTest);
            this.gbMSN.Controls.Add(this.lbMSNID);
            this.gbMSN.Controls.Add(this.cbMSNOrderSend);
            this.gbMSN.Location = new System.Drawing.Point(434, 153);
            this.gbMSN.Name = "gbMSN";
            this.gbMSN.Size = new System.Drawing.Size(395, 113);
            this.gbMSN.TabIndex = 39;
            this.gbMSN.TabStop = false;
            this.gbMSN.Text = "MSN";
            this.gbMSN.Visible = false;
            // 
            // lklMSNRegInfo
            // 
            this.lklMSNRegInfo.AutoSize = true;
            this.lklMSNRegInfo.LinkArea = new System.Windows.Forms.LinkArea(0, 4);
            this.lklMSNRegInfo.Location = new System.Drawing.Point(328, 88);
            this.lklMSNRegInfo.Name = "lklMSNRegInfo";
            this.lklMSNRegInfo.Size = new System.Drawing.Size(53, 12);
            this.lklMSNRegInfo.TabIndex = 47;
            this.lklMSNRegInfo.TabStop = true;
            this.lklMSNRegInfo.Text = "申請教學";
            this.lklMSNRegInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklMSNRegInfo_LinkClicked);
            // 
            // lklMSNRegInfo2
            // 
            this.lklMSNRegInfo2.AutoSize = true;
            this.lklMSNRegInfo2.LinkArea = new System.Windows.Forms.LinkArea(11, 53);
            this.lklMSNRegInfo2.Location = new System.Drawing.Point(6, 76);
            this.lklMSNRegInfo2.Name = "lklMSNRegInfo2";
            this.lklMSNRegInfo2.Size = new System.Drawing.Size(296, 34);
            this.lklMSNRegInfo2.TabIndex = 46;
            this.lklMSNRegInfo2.TabStop = true;
            this.lklMSNRegInfo2.Text = "申請MSN服務請至\r\nhttp://msn-notify.example/msn/order.php?service=trade 申請";
            this.lklMSNRegInfo2.UseCompatibleTextRendering = true;
            this.lklMSNRegInfo2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklMSNRegInfo2_LinkClicked);
            // 
            // cbMSNOrderMat
            // 
            this.cbMSNOrderMat.AutoSize = true;
            this.cbMSNOrderMat.Location = new System.Drawing.Point(167, 46);
            this.cbMSNOrderMat.Name = "cbMSNOrderMat";
            this.cbMSNOrderMat.Size = new System.Drawing.Size(72, 16);
            this.cbMSNOrderMat.TabIndex = 3;
            this.cbMSNOrderMat.Text = "成交回報";
            this.cbMSNOrderMat.UseVisualStyleBackColor = true;
            // 
            // cbMSNOrderRpt
            // 
            this.cbMSNOrderRpt.AutoSize = true;
            this.cbMSNOrderRpt.Location = new System.Drawing.Point(84, 46);
            this.cbMSNOrderRpt.Name = "cbMSNOrderRpt";
            this.cbMSNOrderRpt.Size = new System.Drawing.Size(72, 16);
            this.cbMSNOrderRpt.TabIndex = 2;
            this.cbMSNOrderRpt.Text = "委託回報";
            this.cbMSNOrderRpt.UseVisualStyleBackColor = true;
            // 
            // edMSNID
            // 
            this.edMSNID.AcceptsReturn = true;
            this.edMSNID.Location = new System.Drawing.Point(73, 14);
            this.edMSNID.Name = "edMSNID";
            this.edMSNID.Size = new System.Drawing.Size(315, 22);
            this.edMSNID.TabIndex = 0;
            // 
            // btnMSNSendTest
            // 
            this.btnMSNSendTest.Location = new System.Drawing.Point(324, 39);
            this.btnMSNSendTest.Name = "btnMSNSendTest";
            this.btnMSNSendTest.Size = new System.Drawing.Size(64, 23);
            this.btnMSNSendTest.TabIndex = 4;
            this.btnMSNSendTest.Text = "傳送測試";
            this.btnMSNSendTest.UseVisualStyleBackColor = true;
            this.btnMSNSendTest.Click += new System.EventHandler(this.btnMSNSendTest_Click);
            // 
            // lbMSNID
            // 
            this.lbMSNID.AutoSize = true;
            this.lbMSNID.Location = new System.Drawing.Point(4, 17);
            this.lbMSNID.Name = "lbMSNID";
            this.lbMSNID.Size = new System.Drawing.Size(65, 12);
            this.lbMSNID.TabIndex = 38;
            this.lbMSNID.Text = "用戶帳號：";
            // 
            // cbMSNOrderSend
            // 
            this.cbMSNOrderSend.AutoSize = true;
            this.cbMSNOrderSend.Location = new System.Drawing.Point(6, 46);
            this.cbMSNOrderSend.Name = "cbMSNOrderSend";
            this.cbMSNOrderSend.Size = new System.Drawing.Size(72, 16);
            this.cbMSNOrderSend.TabIndex = 1;
            this.cbMSNOrderSend.Text = "送單回報";
            this.cbMSNOrderSend.UseVisualStyleBackColor = true;
            // 
            // TraderStrategyPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(712, 454);
            this.Controls.Add(this.plStrategy);
            this.Name = "TraderStrategyPanel";
            this.Text = "StrategyForm";
            this.plStrategy.ResumeLayout(false);
            this.plStrategy.PerformLayout();
            this.tcStrategy.ResumeLayout(false);
            this.tabOrder.ResumeLayout(false);
            this.tabOrder.PerformLayout();
            this.gbStopOrder.ResumeLayout(false);
            this.gbStopOrder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edStop2MktBetterAfterSecs)).EndInit();
            this.gbMarketOrder.ResumeLayout(false);
            this.gbMarketOrder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edMkt2LimitBetterAfterSecs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edQtySplit)).EndInit();
            this.gbFilledPrice.ResumeLayout(false);
            this.gbFilledPrice.PerformLayout();
            this.gbGroupOrder.ResumeLayout(false);
            this.gbGroupOrder.PerformLayout();
            this.gbLimitPrice.ResumeLayout(false);
            this.gbLimitPrice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edLmt2MktBetterAfterSecs)).EndInit();
            this.tabSymbolMap.ResumeLayout(false);
            this.tabSymbolMap.PerformLayout();
            this.plOthersSymbol.ResumeLayout(false);
            this.plOthersSymbol.PerformLayout();
            this.gbOthersSymbol.ResumeLayout(false);
            this.gbOthersSymbol.PerformLayout();
            this.tpNotify.ResumeLayout(false);
            this.gbApp.ResumeLayout(false);
            this.gbApp.PerformLayout();
            this.gbSMS.ResumeLayout(false);
            this.gbSMS.PerformLayout();
            this.gbMSN.ResumeLayout(false);
            this.gbMSN.PerformLayout();
            this.ResumeLayout(false);
        }

        public TraderStrategyPanel() {
            this.InitializeComponent();

            // Creating the handle up front lets NotifySender_WriteLogMessage use BeginInvoke even
            // though AttachTo moves plStrategy to another parent and this form itself may never be
            // shown.
            this.CreateHandle();

            this.SymbolsPanel_.Parent = this.plSymbolsMap;
            this.SymbolsPanel_.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SymbolsPanel_.BringToFront();
            // The quote symbol column is inserted at position 0 so it leads the grid; its text
            // becomes the SymbolsMap key.
            this.colQuoteSymbolID = this.SymbolsPanel_.AddColumn("主圖商品代號", 0);
            this.colQuoteSymbolID.Width = 110;

            // Its items are left empty here; AttachTo fills them from EMethodCreater.CreaterList.
            this.colEMethod = new DataGridViewComboBoxColumn() { HeaderText = "進出方式", Width = 100 };
            this.SymbolsPanel_.dgvSymbols.Columns.Add(this.colEMethod);
            this.colPriceStep = this.SymbolsPanel_.AddColumn("停止限價讓價點數", 4);
            this.colPriceStep.Width = 80;

            // These handlers validate edited cells, supply defaults for new rows and keep the
            // method combo-box column consistent.
            this.SymbolsPanel_.dgvSymbols.CellEndEdit += new DataGridViewCellEventHandler(this.dgvSymbols_CellEndEdit);
            this.SymbolsPanel_.dgvSymbols.CellValidating += new DataGridViewCellValidatingEventHandler(this.dgvSymbols_CellValidating);
            this.SymbolsPanel_.dgvSymbols.DataError += new DataGridViewDataErrorEventHandler(this.dgvSymbols_DataError);
            this.SymbolsPanel_.dgvSymbols.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dgvSymbols_RowsAdded);
            this.SymbolsPanel_.dgvSymbols.CurrentCellDirtyStateChanged += new EventHandler(this.dgvSymbols_CurrentCellDirtyStateChanged);

            // The notification tab is removed in every case. Its controls still exist and are
            // still loaded and saved with each strategy, but the user cannot reach them.
            if (tcStrategy.TabPages.Contains(tpNotify)) {
                tcStrategy.TabPages.Remove(tpNotify);
            }
        }

        public TraderStrategy CurrentStrategy {
            get { return this.CurrentStrategy_; }
        }

        /// <summary>
        /// Fills the grid's market list and both method lists before selecting a strategy, so that
        /// LoadStrategy can match EMethodName against populated items. IsWriteable_ is set first
        /// because the selection below raises cbStrategyName_SelectedIndexChanged, which consults
        /// it.
        /// </summary>
        public void AttachTo(Control parent, bool writeable, TraderStrategyMods strategies) {
            this.IsWriteable_ = writeable;
            this.Strategies_ = strategies;
            this.SymbolsPanel_.AttachTo(SymbolMarketManager.AllMarkets);
            colEMethod.Items.Clear();
            colEMethod.Items.AddRange(EMethodCreater.CreaterList);
            cbEMethod.Items.Clear();
            cbEMethod.Items.AddRange(EMethodCreater.CreaterList);

            cbStrategyName.Items.Clear();
            TraderStrategy defStrategy = null;
            // When several strategies report IsDefault, the last one enumerated is selected.
            foreach (TraderStrategy s in strategies.Strategies) {
                cbStrategyName.Items.Add(s);
                if (s.IsDefault) {
                    defStrategy = s;
                }
            }
            if (defStrategy != null) {
                cbStrategyName.SelectedItem = defStrategy;
            } else if (cbStrategyName.Items.Count > 0) {
                cbStrategyName.SelectedItem = cbStrategyName.Items[0];
            }
            // Moves the whole strategy panel, tabs included, into the caller's container; this
            // form only owns the controls.
            plStrategy.Parent = parent;

            if (writeable) {
                if (this.NotifySender_ == null) {
                    // Log messages from the sender are routed to NotifySender_WriteLogMessage,
                    // which marshals them to the UI thread.
                    this.NotifySender_ = new NotifySender(null);
                    this.NotifySender_.WriteLogMessage_ = this.NotifySender_WriteLogMessage;
                }
            } else {                                                    // 唯讀顯示
                if (this.NotifySender_ != null) {
                    this.NotifySender_.Dispose();
                    this.NotifySender_ = null;
                }
                this.btnAddStrategy.Visible = false;
                this.btnDelStrategy.Visible = false;
                this.btnAsDefault.Visible = false;
                // Needed when the list was empty, because then no selection event ran LoadStrategy
                // to disable the controls.
                this.SetStrategyEnabled(false);
            }
        }

        /// <summary>
        /// Selecting through the combo box makes cbStrategyName_SelectedIndexChanged save the
        /// previous strategy and load this one. An unknown name clears the selection, which loads
        /// null and disables the controls, and the method then returns null.
        /// </summary>
        public TraderStrategy ShowStrategy(string strategyName) {
            TraderStrategy strategy;

            if (Strategies_.TryGetValue(strategyName, out strategy)) {
                cbStrategyName.SelectedItem = strategy;
            } else {            // 設定為無
                cbStrategyName.SelectedItem = null;
            }
            return strategy;
        }

        /// <summary>
        /// Does nothing when no strategy is current. It does not check IsWriteable_.
        /// </summary>
        public void SaveCurrentStrategy() {
            SaveStrategy(this.CurrentStrategy_);
        }

        /// <summary>
        /// OEM 變更圖板
        /// </summary>
        /// <param name="layout">OEM 類別</param>
        public void DoOEMLayout(LayoutType layout) {
            // These changes touch only control state. Each strategy's values reach the controls
            // again through LoadStrategy and reach the strategy only through SaveStrategy.
            layout_ = layout;
            if (layout_ != LayoutType.None) {
                isOEM = true;
            }
            // RenraRexOEM hides the normal stop-order choice and selects local handling of stop
            // orders.
            if (layout == LayoutType.RenraRexOEM) {
                rbStopOrder.Enabled = false;
                rbStopOrder.Visible = false;
                rbStopOrderDisabled.Checked = true;
            } else if (layout == LayoutType.Almedor) {
                rbLimitPrice.Checked = true;
                rbLimitPriceDisabled.Checked = false;
                rbLimitPriceDisabled.Visible = false;

                rbStopOrder.Checked = true;
                rbStopOrderDisabled.Checked = false;
                rbStopOrderDisabled.Visible = false;
            } else if (layout == LayoutType.CTA) {
                rbLimitPrice.Checked = true;
                rbLimitPriceDisabled.Checked = false;
                rbLimitPriceDisabled.Visible = false;

                rbStopOrder.Checked = true;
                rbStopOrderDisabled.Checked = false;
                rbStopOrderDisabled.Visible = false;
                rbRptOnRealSummited.Checked = true;
                rbRptDealOnSummitted.Checked = false;
                rbRptDealOnSummitted.Visible = false;

                cbMkt2LimitBetter.Checked = false;
                cbMkt2LimitBetter.Visible = false;

                cbMktBetterChgPriSecs.Checked = false;
                cbMktBetterChgPriSecs.Visible = false;

                // Lies within the control's 1 to 3600 range, so the setter does not throw.
                edMkt2LimitBetterAfterSecs.Value = 3;
                edMkt2LimitBetterAfterSecs.Visible = false;

                cbMkt2LimitBetterAfter.Visible = false;

                edMkt2LimitBetter.Visible = false;

                rbFilledPriceMatch.Checked = true;
                rbFilledPriceOrder.Checked = false;
                rbFilledPriceOrder.Visible = false;
                gbGroupOrder.Visible = false;

                cbQtySplit.Checked = false;
                cbQtySplit.Visible = false;
                edQtySplit.Visible = false;
                lbQtySplit.Visible = false;

                // Removing the symbol-map tab hides the grid, but SaveStrategy still rebuilds
                // SymbolsMap from its rows.
                if (tcStrategy.TabPages.Contains(tpNotify)) {
                    tcStrategy.TabPages.Remove(tpNotify);
                }
                if (tcStrategy.TabPages.Contains(tabSymbolMap)) {
                    tcStrategy.TabPages.Remove(tabSymbolMap);
                }

                btnAddStrategy.Visible = false;
                btnDelStrategy.Visible = false;

                plStrategy.Size = new System.Drawing.Size(380, 300);
                gbFilledPrice.Location = new System.Drawing.Point(6, 6);
                gbFilledPrice.Size = new System.Drawing.Size(150, 35);

                gbLimitPrice.Size = new System.Drawing.Size(150, 35);
                gbLimitPrice.Location = new System.Drawing.Point(6, 56);

                gbStopOrder.Size = new System.Drawing.Size(150, 35);
                gbStopOrder.Location = new System.Drawing.Point(6, 106);

                gbMarketOrder.Size = new System.Drawing.Size(150, 35);
                gbMarketOrder.Location = new System.Drawing.Point(6, 156);

                tcStrategy.Size = new System.Drawing.Size(425, 325);
                return;
            }
            DoOEMLayout();
        }

        /// <summary>
        /// OEM 其他設計
        /// </summary>
        public void DoOEMLayout() {
            // Replaces the resource help text with a fixed four-line format description.
            // AdjSymbolsArea(0) then places the grid directly under the label's new bottom edge.
            lbSymbHelp.Text = "下單商品代號格式: 期貨 = \"ID.YYMM\", 選擇權 = \"ID.YYMM C 履約價\" or \"ID.YYMM P 履約價\"\r\n" +
                              "\t若有參考[交易月份模組], 則使用 %月份模組% 來取代 YYMM, 例如: \"TXF.%波段%\"\r\n" +
                              "\t若有參考[履約價設定], 則使用 $履約價模組$, 例如: \"TXO.%波段% C $TXO$\"\r\n" +
                              "\t若有參考[組合商品], 則使用 #組合商品模組#, 例如: \"#台指套利#\"";
            btnZoom.Visible = false;
            AdjSymbolsArea(0);
        }

        /// <summary>
        /// Applied with false for read-only mode or when no strategy is selected, and with
        /// IsWriteable_ when a strategy loads. The grid is made read-only, and its new-row line is
        /// removed, instead of the grid being disabled.
        /// </summary>
        private void SetStrategyEnabled(bool enabled) {
            cbQtySplit.Enabled = enabled;
            edQtySplit.Enabled = enabled;
            gbFilledPrice.Enabled = enabled;
            gbLimitPrice.Enabled = enabled;
            gbStopOrder.Enabled = enabled;
            gbGroupOrder.Enabled = enabled;

            SymbolsPanel_.dgvSymbols.ReadOnly = !enabled;
            SymbolsPanel_.dgvSymbols.AllowUserToAddRows = enabled;

            gbOthersSymbol.Enabled = enabled;
            cbAlwaysConfirmSymbol.Enabled = enabled;

            gbMSN.Enabled = enabled;
            gbSMS.Enabled = enabled;
            cbWashByPELRATOR.Enabled = enabled;
            gbMarketOrder.Enabled = enabled;
        }

        private void SaveStrategy(TraderStrategy strategy) {
            if (strategy == null) {
                return;
            }
            strategy.IsQtySplit = this.cbQtySplit.Checked;
            strategy.QtySplit = (int)edQtySplit.Value;
            strategy.IsFilledReportMatchPrice = rbFilledPriceMatch.Checked;

            strategy.IsLimitPriceDisabled = rbLimitPriceDisabled.Checked;
            strategy.IsStopOrderDisabled = rbStopOrderDisabled.Checked;
            strategy.IsMkt2LimitBetter = cbMkt2LimitBetter.Checked;
            // A value that does not parse leaves the step at 0, because TryParse assigns its out
            // argument even when it fails.
            Double.TryParse(edMkt2LimitBetter.Text, out strategy.Mkt2LimitBetterStep);
            strategy.Mkt2LimitBetterAfterSecs = (int)edMkt2LimitBetterAfterSecs.Value;
            strategy.IsRptDealOnSubmitted = rbRptDealOnSummitted.Checked;
            // Without the timed option, only the report radio decides the value. With it, the
            // combo index is added to ChgPriToMarket: index 0 gives ChgPriToMarket and index 1
            // gives the next value, which LoadStrategy reads back as CancelOrder. The timed branch
            // is taken whenever its checkbox is checked, even if the limit substitute is off.
            if (rbRptOnRealSummited.Checked && !cbMktBetterChgPriSecs.Checked) {
                strategy.Mkt2LimitBetterAfter = MktBetterAfter.DoNothing;
            } else if (rbRptDealOnSummitted.Checked && !cbMktBetterChgPriSecs.Checked) {
                strategy.Mkt2LimitBetterAfter = MktBetterAfter.RptDealOnSubmitted;
            } else {
                strategy.Mkt2LimitBetterAfter = (MktBetterAfter)(cbMkt2LimitBetterAfter.SelectedIndex + (int)MktBetterAfter.ChgPriToMarket);
            }
            strategy.GroupOrderType = rbGroupOrderExact.Checked ? GroupOrderType.Exact : GroupOrderType.Loose;

            // If none of the three radios is checked, the strategy keeps its previous
            // OthersMapSymbol.
            if (this.rbOthersSymbolDialog.Checked) {
                strategy.OthersMapSymbol = OthersMapSymbol.NewSymbolDialog;
            } else if (this.rbOthersUseMCSymbol.Checked) {
                strategy.OthersMapSymbol = OthersMapSymbol.UseMCSymbol;
            } else if (this.rbOthersRejectOrder.Checked) {
                strategy.OthersMapSymbol = OthersMapSymbol.RejectOrder;
            }

            strategy.IsAlwaysConfirmSymbol = this.cbAlwaysConfirmSymbol.Checked;

            // Rebuilds the strategy's map from scratch, so rows deleted from the grid disappear
            // from the strategy.
            this.AssignSymbolsTo(strategy.SymbolsMap);

            strategy.MSNID = this.edMSNID.Text;
            strategy.IsMSNOrderSend = this.cbMSNOrderSend.Checked;
            strategy.IsMSNOrderRpt = this.cbMSNOrderRpt.Checked;
            strategy.IsMSNOrderMat = this.cbMSNOrderMat.Checked;

            strategy.APPID = this.edAppID.Text;
            // The three APP flags are always stored as false, whatever the APP checkboxes show.
            strategy.IsAPPOrderSend = false;
            strategy.IsAPPOrderRpt = false;
            strategy.IsAPPOrderMat = false;

            strategy.SMSID = this.edSMSID.Text;
            strategy.SMSPW = this.edSMSPW.Text;
            strategy.SMSPhone = edSMSPhone.Text;

            strategy.IsLimit2MktByPELRATOR = cbWashByPELRATOR.Checked;
            strategy.OPMasterEnable = cbOPMasterEnable.Checked;
            // With no method selected, the strategy keeps its previous EMethodName.
            if (cbEMethod.SelectedItem != null) strategy.EMethodName = cbEMethod.SelectedItem.ToString(); // 對應共用元件
        }

        /// <summary>
        /// The order matters: SaveStrategy must run while CurrentStrategy_ still names the old
        /// strategy, because LoadStrategy replaces it and overwrites the controls.
        /// </summary>
        private void cbStrategyName_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.IsWriteable_) {
                this.SaveStrategy(this.CurrentStrategy_);
            }
            this.LoadStrategy(this.cbStrategyName.SelectedItem as TraderStrategy);
        }

        private void LoadStrategy(TraderStrategy strategy) {
            // Assigned before the null check, so clearing the selection also leaves nothing to
            // save on the next switch.
            this.CurrentStrategy_ = strategy;
            if (strategy == null) {
                this.SetStrategyEnabled(false);
                return;
            } else {
                this.SetStrategyEnabled(this.IsWriteable_);
            }
            this.cbQtySplit.Checked = strategy.IsQtySplit;
            // NumericUpDown throws if the value is outside its range. For this control that range
            // is 0 to 100000, as set in the designer.
            edQtySplit.Value = strategy.QtySplit;
            // Both radios of each pair are set explicitly, so the loaded state does not depend on
            // which button was checked before.
            rbFilledPriceMatch.Checked = strategy.IsFilledReportMatchPrice;
            rbFilledPriceOrder.Checked = !strategy.IsFilledReportMatchPrice;

            rbLimitPrice.Checked = !strategy.IsLimitPriceDisabled;
            rbLimitPriceDisabled.Checked = strategy.IsLimitPriceDisabled;
            rbStopOrder.Checked = !strategy.IsStopOrderDisabled;
            rbStopOrderDisabled.Checked = strategy.IsStopOrderDisabled;
            cbMkt2LimitBetter.Checked = strategy.IsMkt2LimitBetter;
            edMkt2LimitBetter.Text = strategy.Mkt2LimitBetterStep.ToString();
            // Must lie within 1 to 3600, the range this NumericUpDown accepts, or the setter
            // throws.
            edMkt2LimitBetterAfterSecs.Value = strategy.Mkt2LimitBetterAfterSecs;
            rbRptDealOnSummitted.Checked = strategy.IsRptDealOnSubmitted;
            rbRptOnRealSummited.Checked = !strategy.IsRptDealOnSubmitted;
            // DoNothing and RptDealOnSubmitted both leave the timer off, and the report radios
            // above carry the difference. A value not listed leaves the timed controls as they
            // were.
            switch (strategy.Mkt2LimitBetterAfter) {
                case MktBetterAfter.DoNothing: {
                        cbMktBetterChgPriSecs.Checked = false;
                        cbMkt2LimitBetterAfter.SelectedIndex = 0;
                        break;
                    }
                case MktBetterAfter.RptDealOnSubmitted: {
                        cbMktBetterChgPriSecs.Checked = false;
                        cbMkt2LimitBetterAfter.SelectedIndex = 0;
                        break;
                    }
                case MktBetterAfter.ChgPriToMarket: {
                        cbMktBetterChgPriSecs.Checked = true;
                        cbMkt2LimitBetterAfter.SelectedIndex = 0;
                        break;
                    }
                case MktBetterAfter.CancelOrder: {
                        cbMktBetterChgPriSecs.Checked = true;
                        cbMkt2LimitBetterAfter.SelectedIndex = 1;
                        break;
                    }
            }
            rbGroupOrderExact.Checked = (strategy.GroupOrderType == GroupOrderType.Exact);
            rbGroupOrderLoose.Checked = (strategy.GroupOrderType == GroupOrderType.Loose);
            cbWashByPELRATOR.Checked = strategy.IsLimit2MktByPELRATOR;
            // An unlisted value leaves whichever radio was checked before.
            switch (strategy.OthersMapSymbol) {
                case OthersMapSymbol.NewSymbolDialog:
                    this.rbOthersSymbolDialog.Checked = true;
                    break;
                case OthersMapSymbol.UseMCSymbol:
                    this.rbOthersUseMCSymbol.Checked = true;
                    break;
                case OthersMapSymbol.RejectOrder:
                    this.rbOthersRejectOrder.Checked = true;
                    break;
            }
            this.cbAlwaysConfirmSymbol.Checked = strategy.IsAlwaysConfirmSymbol;
            this.AssignSymbolsFrom(strategy.SymbolsMap);

            this.edMSNID.Text = strategy.MSNID;
            this.cbMSNOrderSend.Checked = strategy.IsMSNOrderSend;
            this.cbMSNOrderRpt.Checked = strategy.IsMSNOrderRpt;
            this.cbMSNOrderMat.Checked = strategy.IsMSNOrderMat;

            this.edAppID.Text = strategy.APPID;
            this.cbAppOrderSend.Checked = false;
            this.cbAppOrderRpt.Checked = false;
            this.cbAppOrderMat.Checked = false;

            this.edSMSID.Text = strategy.SMSID;
            this.edSMSPW.Text = strategy.SMSPW;
            this.edSMSPhone.Text = strategy.SMSPhone;

            cbOPMasterEnable.Checked = strategy.OPMasterEnable;
            // OEM mode overrides the loaded value on the strategy object itself, not only on
            // screen, so the next save keeps it off.
            if (isOEM == true) {
                // OEM 正式版時,此[選擇權加強功能]熱鍵需隱藏
                cbOPMasterEnable.Checked = false;
                cbOPMasterEnable.Visible = false;
                strategy.OPMasterEnable = false;
            }
            // The stored name is applied only when its creator is one of the list items; otherwise
            // the previous selection stays.
            if (cbEMethod.Items != null &&
                !string.IsNullOrEmpty(strategy.EMethodName) &&
                cbEMethod.Items.Contains(EMethodCreater.GetEMethodCreater(strategy.EMethodName))) {
                cbEMethod.SelectedItem = EMethodCreater.GetEMethodCreater(strategy.EMethodName);
            }
        }

        /// <summary>
        /// Builds one grid row per map entry, filling the array from the end so that row order
        /// matches the map's index order. All rows are created before the existing ones are
        /// cleared.
        /// </summary>
        private void AssignSymbolsFrom(SymbolsMap symbolsMap) {
            int count = symbolsMap.Count;
            System.Windows.Forms.DataGridViewRow[] rows = new DataGridViewRow[count];
            while (count > 0) {
                count--;
                System.Windows.Forms.DataGridViewRow row = rows[count] = new DataGridViewRow();
                row.CreateCells(SymbolsPanel_.dgvSymbols);
                row.Cells[colQuoteSymbolID.Index].Value = symbolsMap.Keys[count];
                SymbolOrderKey orderKey = symbolsMap.Values[count];
                row.Cells[SymbolsPanel_.colOrderSymbolID.Index].Value = orderKey.SymbolKey;
                row.Cells[SymbolsPanel_.colBrokerOrderCreater.Index].Value = orderKey.SymbolMarket;
                row.Cells[colEMethod.Index].Value = orderKey.EMethodCreater;
                // The price-multiple cell shows the plain multiple while the other three values
                // match the defaults AssignSymbolsTo uses (rate 2, buy volatility 100, sell
                // volatility 0). Otherwise it shows all four joined: for example, multiple 1 and
                // buy volatility 80 give "1,80,0,2".
                if (orderKey.RiskFreeInterestRate != 2.00 || orderKey.BuyVolatility != 100.0 || orderKey.SellVolatility > 0.0) {
                    row.Cells[SymbolsPanel_.colPriceMultiple.Index].Value = string.Format("{0},{1},{2},{3}",
                                                            orderKey.PriceMultiple, orderKey.BuyVolatility,
                                                            orderKey.SellVolatility, orderKey.RiskFreeInterestRate);
                } else {
                    row.Cells[SymbolsPanel_.colPriceMultiple.Index].Value = orderKey.PriceMultiple;
                }
                row.Cells[colPriceStep.Index].Value = orderKey.PriceStep;
            }
            // AddRange raises RowsAdded, whose handler defaults empty price-step cells to "0".
            SymbolsPanel_.dgvSymbols.Rows.Clear();
            SymbolsPanel_.dgvSymbols.Rows.AddRange(rows);
        }

        /// <summary>
        /// Skips the new-row placeholder and rows whose quote symbol is blank after trimming. For a
        /// repeated symbol, the first row is kept. Double.Parse throws a FormatException on text
        /// that does not parse; dgvSymbols_CellEndEdit only marks such cells with ErrorText and
        /// leaves their values.
        /// </summary>
        private void AssignSymbolsTo(SymbolsMap symbolsMap) {
            symbolsMap.Clear();
            foreach (System.Windows.Forms.DataGridViewRow row in SymbolsPanel_.dgvSymbols.Rows) {
                if (row.IsNewRow) continue;
                String symbolID = Tools.Object2String(row.Cells[colQuoteSymbolID.Index]);
                symbolID = symbolID.Trim();
                if (String.IsNullOrEmpty(symbolID)) continue;
                // The market is found by the display text held in the broker column.
                SymbolMarket symbolMarket = SymbolMarketManager.GetSymbolMarketByDesp(Tools.Object2String(row.Cells[SymbolsPanel_.colBrokerOrderCreater.Index]));
                if (symbolsMap.IndexOfKey(symbolID) >= 0) continue;
                string priceMultipleStr = "",
                        buyVtlStr = "",
                        sellVtlStr = "",
                        rfiRate = "";
                string cellPriceMultipleStr = row.Cells[SymbolsPanel_.colPriceMultiple.Index].Value.ToString();
                // A comma switches to the four-part form, and missing parts fall back to defaults.
                // For example, "1.5,80" gives multiple 1.5, buy volatility 80, sell volatility 0
                // and rate 2.0, while "1.5" alone gives multiple 1.5 and the same defaults.
                if (cellPriceMultipleStr.Contains(",")) {
                    string[] parts = cellPriceMultipleStr.Split(',');
                    if (parts.Length > 1) {
                        priceMultipleStr = parts[0];
                        buyVtlStr = parts[1];
                    }
                    if (parts.Length > 2) {
                        sellVtlStr = parts[2];
                    }
                    if (parts.Length > 3) {
                        rfiRate = parts[3];
                    }
                } else {
                    priceMultipleStr = cellPriceMultipleStr;
                }
                // An empty step cell maps to 0, the same default RowsAdded and CellEndEdit write
                // into the grid.
                string myStep = "0";

                if (row.Cells[colPriceStep.Index].Value != null)
                    myStep = row.Cells[colPriceStep.Index].Value.ToString();

                symbolsMap.Add(symbolID,
                    new SymbolOrderKey(Tools.Object2String(row.Cells[SymbolsPanel_.colOrderSymbolID.Index]),
                                        symbolMarket,
                                        Tools.CellValue2Item<EMethodCreater>(row.Cells[colEMethod.Index]),
                                        Double.Parse((String.IsNullOrEmpty(priceMultipleStr) ? "1" : priceMultipleStr)),
                                        Double.Parse((String.IsNullOrEmpty(myStep) ? "0" : myStep)),
                                        Double.Parse(string.IsNullOrEmpty(buyVtlStr) ? "100.0" : buyVtlStr),
                                        Double.Parse(string.IsNullOrEmpty(sellVtlStr) ? "0" : sellVtlStr),
                                        Double.Parse((String.IsNullOrEmpty(rfiRate) ? "2.0" : rfiRate))));
            }
        }

        private void lklMSNRegInfo2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Opens the sign-up page in IExplore.exe, passing the address as its argument.
            System.Diagnostics.Process.Start("IExplore.exe", "http://msn-notify.example/msn/order.php?service=trade");
        }

        private void lklMSNRegInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start("IExplore.exe", "http://forum.example/Discuss/Discuss_List_Reply.aspx?Zone_ID=9&List_ID=102&page=1");
        }

        private void lklSMSRegInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Passes the address straight to Process.Start, so the shell's default handler opens
            // it.
            System.Diagnostics.Process.Start("http://www.smsgo.com.tw");
        }

        private void NotifySender_WriteLogMessage(string msg) {
            // May be called off the UI thread. BeginInvoke posts the message box to the UI thread
            // and returns at once, which needs the handle created in the constructor.
            this.BeginInvoke(new NotifySender.WriteLogMessage(this.NotifySender_WriteLogMessage_Dlg), new object[] { msg });
        }

        private void NotifySender_WriteLogMessage_Dlg(string msg) {
            MessageBox.Show(msg, "通知測試結果", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Places the grid under the help label, optionally overlapping its last hideLines lines,
        /// and stretches the grid down to the bottom panel. With Top 3, Height 114, Padding 3 and
        /// four text lines, hiding 2 gives (114-3-3)/4*2+3 = 57 with integer division, so the top
        /// is 117-57 = 60.
        /// </summary>
        private void AdjSymbolsArea(int hideLines) {
            int newTop = this.lbSymbHelp.Bottom;
            if (hideLines > 0) {
                int lines = this.lbSymbHelp.Text.Split('\n').Length;
                if (lines > 0) {
                    newTop -= (this.lbSymbHelp.Height - this.lbSymbHelp.Padding.Top - this.lbSymbHelp.Padding.Bottom) / lines * hideLines
                            + this.lbSymbHelp.Padding.Bottom;

                }
            }
            plSymbolsMap.Top = newTop;
            // The grid's height is recomputed from plOthersSymbol's top, so it ends where the
            // docked bottom panel begins.
            plSymbolsMap.Height = this.plOthersSymbol.Top - this.plSymbolsMap.Top;
        }

        private void btnMSNSendTest_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(edMSNID.Text)) {
                MessageBox.Show("MSN帳號不可空白", "MSN通知測試", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // The ID must be non-empty; the message text is fixed.
            NotifySender_.SendMSN(edMSNID.Text, "MultiChart 使用 MSN 通知下單, 測試訊息!");
        }

        private void btnSMSSendTest_Click(object sender, EventArgs e) {
            // Sends with whatever account, password and phone list are typed, without checking
            // them first.
            NotifySender_.SendSMS(edSMSID.Text, edSMSPW.Text, edSMSPhone.Text, "MultiChart 使用 SMS 通知下單, 測試訊息!");
        }

        private void btnAddStrategy_Click(object sender, EventArgs e) {
            // A null or empty name from the add dialog ends the method with nothing changed.
            string strategyName = Tools.AddComboBoxItem(this.cbStrategyName, "新增模組", "新增的模組名稱:", false);
            if (string.IsNullOrEmpty(strategyName)) {
                return;
            }
            TraderStrategy strategy = new TraderStrategy();
            strategy.StrategyName = strategyName;
            this.Strategies_.Add(strategy);
            // The strategy is added to both the collection and the sorted combo box before it is
            // selected, so ShowStrategy can find it by name.
            this.cbStrategyName.Items.Add(strategy);
            // Almedor and CTA layouts hide the option that disables stop orders, so new strategies
            // there must keep stop orders enabled.
            if (layout_ == LayoutType.Almedor || layout_ == LayoutType.CTA) {
                // These flags are set before ShowStrategy, so LoadStrategy shows them.
                strategy.IsStopOrderDisabled = false;
            }

            if (isOEM == true) {
                // OEM 正式版時,此[選擇權加強功能]熱鍵需隱藏
                cbOPMasterEnable.Checked = false;
                cbOPMasterEnable.Visible = false;
                strategy.OPMasterEnable = false;
            } 

            // Selecting the new strategy saves the previous one first, through the selection
            // handler.
            this.ShowStrategy(strategyName);
        }

        private void btnDelStrategy_Click(object sender, EventArgs e) {
            TraderStrategy strategy = this.CurrentStrategy_;
            // Cleared first so that, if the dialog changes the selection,
            // cbStrategyName_SelectedIndexChanged calls SaveStrategy with null and writes nothing
            // into the strategy being deleted.
            this.CurrentStrategy_ = null;
            TraderStrategy delStrategy = Tools.DelComboBoxItem(cbStrategyName, "刪除委託模組", "委託模組:") as TraderStrategy;
            // A null result means the dialog was cancelled, so the previous current strategy is
            // restored.
            if (delStrategy == null) {              //It is canceling
                this.CurrentStrategy_ = strategy;
                return;
            }
            this.Strategies_.Remove(delStrategy);
        }

        private void btnAsDefault_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Checks the cell that was just edited and sets or clears its ErrorText. The value is kept
        /// either way, so AssignSymbolsTo still reads whatever was entered.
        /// </summary>
        private void dgvSymbols_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            string errorText = null;
            DataGridViewRow row = this.SymbolsPanel_.dgvSymbols.Rows[e.RowIndex];
            String cellValue = Tools.Object2String(row.Cells[e.ColumnIndex]);

            // A quote symbol counts as a duplicate when any other row, including the placeholder
            // row, holds the same text.
            if (e.ColumnIndex == this.colQuoteSymbolID.Index) {
                foreach (DataGridViewRow r in this.SymbolsPanel_.dgvSymbols.Rows) {
                    if (r.Index != e.RowIndex && cellValue == Tools.Object2String(r.Cells[e.ColumnIndex])) {
                        errorText = this.colQuoteSymbolID.HeaderText + "重覆!";
                        break;
                    }
                }
                row.Cells[e.ColumnIndex].ErrorText = errorText;
            } else if (e.ColumnIndex == this.SymbolsPanel_.colPriceMultiple.Index) {
                double doubleValue = 1;
                // In the comma form, part 0 must parse and parts 1 to 3 may be empty. When several
                // parts fail, the last check wins. For example, "abc,80" reports the multiple
                // error and "1,,x" reports the sell volatility error.
                if (cellValue.Contains(",")) {
                    string[] parts = cellValue.Split(',');
                    if (parts.Length > 1 && !double.TryParse(parts[0], out doubleValue)) {
                        errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入倍數格式錯誤";
                    }
                    if (parts.Length > 1 && string.Compare(parts[1], string.Empty) != 0 && !double.TryParse(parts[1], out doubleValue)) {
                        errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入買價波動率格式錯誤";
                    }
                    if (parts.Length > 2 && string.Compare(parts[2], string.Empty) != 0 && !double.TryParse(parts[2], out doubleValue)) {
                        errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入賣價波動率格式錯誤";
                    }
                    if (parts.Length > 3 && string.Compare(parts[3], string.Empty) != 0 && !double.TryParse(parts[3], out doubleValue)) {
                        errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入無風險利率格式錯誤";
                    }

                } else if (!double.TryParse(cellValue, out doubleValue)) {
                    errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入倍數格式錯誤";
                }
                row.Cells[e.ColumnIndex].ErrorText = errorText;
                // When the order symbol starts with '#', the multiple is forced to "1" after
                // validation. An empty symbol leaves the multiple as entered.
                if (row.Cells[this.SymbolsPanel_.colOrderSymbolID.Index].Value != null 
                    && row.Cells[this.SymbolsPanel_.colOrderSymbolID.Index].Value.ToString().StartsWith("#", StringComparison.Ordinal)) {
                    // An order symbol starting with '#' forces the multiple to "1" after the
                    // checks above, even when the entry was valid.
                    row.Cells[e.ColumnIndex].Value = "1";
                }
            } else if (e.ColumnIndex == this.colPriceStep.Index) {
                // An emptied step cell is reset to 0, and the method returns without touching its
                // ErrorText.
                if (SymbolsPanel_.dgvSymbols.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null) {
                    SymbolsPanel_.dgvSymbols.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 0;
                    return;
                }

                double doubleValue = 1;
                if (!double.TryParse(cellValue, out doubleValue)) {
                    errorText = this.SymbolsPanel_.colPriceMultiple.HeaderText + "輸入讓價點數格式錯誤";
                }
                row.Cells[e.ColumnIndex].ErrorText = errorText;
            }
        }

        private void dgvSymbols_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e) {
            // Gives the row at e.RowIndex a price step of "0" when it has none, matching the
            // default AssignSymbolsTo applies.
            if (SymbolsPanel_.dgvSymbols.Rows.Count > e.RowIndex) {
                if (SymbolsPanel_.dgvSymbols.Rows[e.RowIndex].Cells[colPriceStep.Index].Value == null) {
                    SymbolsPanel_.dgvSymbols.Rows[e.RowIndex].Cells[colPriceStep.Index].Value = "0";
                }
            }
        }

        /// <summary>
        /// 進出方式選單設定顯示 Default
        /// 說明:範例20171023 是修改 code 讓 下拉選單 不要在 index -1 及 List index should be >= 0.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvSymbols_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // Only data errors in the method column are handled; Tools.dgvComboBoxColumn_DataError
            // receives the grid, the row and the column.
            if (e.ColumnIndex == colEMethod.Index) {
                Tools.dgvComboBoxColumn_DataError(SymbolsPanel_.dgvSymbols, e.RowIndex, colEMethod, false);
            }
        }

        /// <summary>
        /// 提供選單顯示值後,要再判斷一次可以修改。
        /// 說明:範例20171023 是修改 code 讓下拉選單的值可以更新。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvSymbols_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            // Validation of the method column is delegated to Tools, together with the
            // EMethodCreater item type.
            if (e.ColumnIndex == colEMethod.Index) {
                Tools.dgvComboBoxColumn_CellValidating(SymbolsPanel_.dgvSymbols, e, colEMethod, typeof(EMethodCreater));
            }
        }

        private void dgvSymbols_CurrentCellDirtyStateChanged(object sender, EventArgs e) {
            // Committing as soon as the cell is dirty pushes a combo-box choice into the cell
            // value immediately, instead of when the user leaves the cell.
            if (SymbolsPanel_.dgvSymbols.IsCurrentCellDirty) {
                SymbolsPanel_.dgvSymbols.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void cbLmt2MktBetterAfter_SelectedIndexChanged(object sender, EventArgs e) {
            // The seconds editor is enabled only for options 2 and 3, the two timed choices, and
            // only while the combo box itself is enabled.
            edLmt2MktBetterAfterSecs.Enabled = cbLmt2MktBetterAfter.Enabled && (cbLmt2MktBetterAfter.SelectedIndex == 2 || cbLmt2MktBetterAfter.SelectedIndex == 3);
        }

        private void cbMkt2LimitBetter_CheckedChanged(object sender, EventArgs e) {
            edMkt2LimitBetter.Enabled = cbMkt2LimitBetter.Checked;
            cbMktBetterChgPriSecs.Enabled = cbMkt2LimitBetter.Checked;
            // Re-runs the timer handler so the seconds editor and follow-up combo box follow both
            // checkboxes.
            cbMktBetterChgPriSecs_CheckedChanged(sender, e);
        }

        private void gbMarketOrder_Enter(object sender, EventArgs e) {

        }

        private void cbMktBetterChgPriSecs_CheckedChanged(object sender, EventArgs e) {
            // Both checkboxes must be checked. The timed follow-up applies only when the
            // limit-order substitute is on.
            edMkt2LimitBetterAfterSecs.Enabled = cbMktBetterChgPriSecs.Checked && cbMkt2LimitBetter.Checked;
            cbMkt2LimitBetterAfter.Enabled = cbMktBetterChgPriSecs.Checked && cbMkt2LimitBetter.Checked;
        }

        private void btnZoom_Click(object sender, EventArgs e) {
            // bZoom starts false, so the first click enlarges the grid by calling
            // AdjSymbolsArea(0), and the next click covers two help lines again.
            if (bZoom) { //恢復
                btnZoom.Text = "⇓⇓";
                bZoom = false;
                this.AdjSymbolsArea(2); // 隱藏 2行
            } else {
                btnZoom.Text = "⇑⇑";
                bZoom = true;
                this.AdjSymbolsArea(0);
            }
        }

        private void btnAppSendTest_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(edAppID.Text)) {
                MessageBox.Show("MC帳號不可空白", "APP通知測試", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Sends the test through NotifySender_ and also through appMsgSender, after allowing
            // that sender to send.
            NotifySender_.SendAppMsg(edAppID.Text, "MultiChart 使用 APP 通知下單模組, 測試訊息!");
            appMsgSender.isAllowSending = true;
            appMsgSender.sendOrdDemo(edAppID.Text);
        }

    }
}
