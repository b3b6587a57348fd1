namespace Fenvivia
{
    partial class CommonSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.gbLog = new System.Windows.Forms.GroupBox();
            this.lbLogPath = new System.Windows.Forms.Label();
            this.edLogPath = new System.Windows.Forms.TextBox();
            this.btnLogPath = new System.Windows.Forms.Button();
            this.cbLogWriteToFile = new System.Windows.Forms.CheckBox();
            this.lbLogLines = new System.Windows.Forms.Label();
            this.edLogLines = new System.Windows.Forms.NumericUpDown();
            this.lbLogDetail = new System.Windows.Forms.Label();
            this.cbLogDetail = new System.Windows.Forms.ComboBox();
            this.gbAppMsg = new System.Windows.Forms.GroupBox();
            this.cbSendAppMsg = new System.Windows.Forms.CheckBox();
            this.lbAppID = new System.Windows.Forms.Label();
            this.edAppID = new System.Windows.Forms.TextBox();
            this.gbOrder = new System.Windows.Forms.GroupBox();
            this.cbDisconnectDeny = new System.Windows.Forms.CheckBox();
            this.cbChkOrderBfDisconn = new System.Windows.Forms.CheckBox();
            this.cbOrderWaitDataFeed = new System.Windows.Forms.CheckBox();
            this.cbCheckCloseOrder = new System.Windows.Forms.CheckBox();
            this.cbOnlyTradeT = new System.Windows.Forms.CheckBox();
            this.cbNotifySubmitted = new System.Windows.Forms.CheckBox();
            this.gbSMART_OCO = new System.Windows.Forms.GroupBox();
            this.cbSMART_OCO = new System.Windows.Forms.CheckBox();
            this.lbTradeThrough = new System.Windows.Forms.Label();
            this.cbTradeThroughSendAll = new System.Windows.Forms.CheckBox();
            this.lbTradeThroughSorted = new System.Windows.Forms.Label();
            this.cbTradeThroughSorted = new System.Windows.Forms.ComboBox();
            this.lbTradeNotThrough = new System.Windows.Forms.Label();
            this.cbTradeNotThroughSendAll = new System.Windows.Forms.CheckBox();
            this.lbTradeNotThroughSorted = new System.Windows.Forms.Label();
            this.cbTradeNotThroughSorted = new System.Windows.Forms.ComboBox();
            this.gbWash = new System.Windows.Forms.GroupBox();
            this.cbCheckWashPrice = new System.Windows.Forms.CheckBox();
            this.edWashPriceRange = new System.Windows.Forms.NumericUpDown();
            this.lbWashPercent = new System.Windows.Forms.Label();
            this.cbWashByOrderSymbol = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbLog.SuspendLayout();
            this.gbAppMsg.SuspendLayout();
            this.gbOrder.SuspendLayout();
            this.gbSMART_OCO.SuspendLayout();
            this.gbWash.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edLogLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edWashPriceRange)).BeginInit();
            this.SuspendLayout();
            // 
            // gbLog
            // 
            this.gbLog.Location = new System.Drawing.Point(6, 6);
            this.gbLog.Name = "gbLog";
            this.gbLog.Size = new System.Drawing.Size(448, 104);
            this.gbLog.TabIndex = 1;
            this.gbLog.TabStop = false;
            this.gbLog.Text = "Log";
            this.gbLog.Controls.Add(this.lbLogPath);
            this.gbLog.Controls.Add(this.edLogPath);
            this.gbLog.Controls.Add(this.btnLogPath);
            this.gbLog.Controls.Add(this.cbLogWriteToFile);
            this.gbLog.Controls.Add(this.lbLogLines);
            this.gbLog.Controls.Add(this.edLogLines);
            this.gbLog.Controls.Add(this.lbLogDetail);
            this.gbLog.Controls.Add(this.cbLogDetail);
            // 
            // lbLogPath
            // 
            this.lbLogPath.AutoSize = true;
            this.lbLogPath.Location = new System.Drawing.Point(10, 23);
            this.lbLogPath.Name = "lbLogPath";
            this.lbLogPath.Text = "Log 路徑:";
            // 
            // edLogPath
            // 
            this.edLogPath.Location = new System.Drawing.Point(84, 20);
            this.edLogPath.Name = "edLogPath";
            this.edLogPath.Size = new System.Drawing.Size(320, 22);
            this.edLogPath.TabIndex = 2;
            // 
            // btnLogPath
            // 
            this.btnLogPath.Location = new System.Drawing.Point(408, 19);
            this.btnLogPath.Name = "btnLogPath";
            this.btnLogPath.Size = new System.Drawing.Size(32, 24);
            this.btnLogPath.TabIndex = 3;
            this.btnLogPath.Text = "...";
            this.btnLogPath.UseVisualStyleBackColor = true;
            this.btnLogPath.Click += new System.EventHandler(this.btnLogPath_Click);
            // 
            // cbLogWriteToFile
            // 
            this.cbLogWriteToFile.AutoSize = true;
            this.cbLogWriteToFile.Location = new System.Drawing.Point(12, 50);
            this.cbLogWriteToFile.Name = "cbLogWriteToFile";
            this.cbLogWriteToFile.TabIndex = 4;
            this.cbLogWriteToFile.Text = "Log 寫入檔案";
            this.cbLogWriteToFile.UseVisualStyleBackColor = true;
            // 
            // lbLogLines
            // 
            this.lbLogLines.AutoSize = true;
            this.lbLogLines.Location = new System.Drawing.Point(180, 51);
            this.lbLogLines.Name = "lbLogLines";
            this.lbLogLines.Text = "Log最多保留行數:";
            // 
            // edLogLines
            // 
            this.edLogLines.Location = new System.Drawing.Point(300, 48);
            this.edLogLines.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.edLogLines.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.edLogLines.Name = "edLogLines";
            this.edLogLines.Size = new System.Drawing.Size(90, 22);
            this.edLogLines.TabIndex = 5;
            // 
            // lbLogDetail
            // 
            this.lbLogDetail.AutoSize = true;
            this.lbLogDetail.Location = new System.Drawing.Point(10, 78);
            this.lbLogDetail.Name = "lbLogDetail";
            this.lbLogDetail.Text = "Log 詳細程度:";
            // 
            // cbLogDetail
            // 
            this.cbLogDetail.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLogDetail.Location = new System.Drawing.Point(110, 75);
            this.cbLogDetail.Name = "cbLogDetail";
            this.cbLogDetail.Size = new System.Drawing.Size(140, 20);
            this.cbLogDetail.TabIndex = 6;
            // 
            // gbAppMsg
            // 
            this.gbAppMsg.Location = new System.Drawing.Point(6, 114);
            this.gbAppMsg.Name = "gbAppMsg";
            this.gbAppMsg.Size = new System.Drawing.Size(448, 52);
            this.gbAppMsg.TabIndex = 7;
            this.gbAppMsg.TabStop = false;
            this.gbAppMsg.Text = "APP 下單訊息";
            this.gbAppMsg.Controls.Add(this.cbSendAppMsg);
            this.gbAppMsg.Controls.Add(this.lbAppID);
            this.gbAppMsg.Controls.Add(this.edAppID);
            // 
            // cbSendAppMsg
            // 
            this.cbSendAppMsg.AutoSize = true;
            this.cbSendAppMsg.Location = new System.Drawing.Point(12, 22);
            this.cbSendAppMsg.Name = "cbSendAppMsg";
            this.cbSendAppMsg.TabIndex = 8;
            this.cbSendAppMsg.Text = "傳送下單訊息到 APP";
            this.cbSendAppMsg.UseVisualStyleBackColor = true;
            // 
            // lbAppID
            // 
            this.lbAppID.AutoSize = true;
            this.lbAppID.Location = new System.Drawing.Point(200, 23);
            this.lbAppID.Name = "lbAppID";
            this.lbAppID.Text = "APP ID:";
            // 
            // edAppID
            // 
            this.edAppID.Location = new System.Drawing.Point(250, 20);
            this.edAppID.Name = "edAppID";
            this.edAppID.Size = new System.Drawing.Size(190, 22);
            this.edAppID.TabIndex = 9;
            // 
            // gbOrder
            // 
            this.gbOrder.Location = new System.Drawing.Point(6, 170);
            this.gbOrder.Name = "gbOrder";
            this.gbOrder.Size = new System.Drawing.Size(448, 160);
            this.gbOrder.TabIndex = 10;
            this.gbOrder.TabStop = false;
            this.gbOrder.Text = "委託及連線";
            this.gbOrder.Controls.Add(this.cbDisconnectDeny);
            this.gbOrder.Controls.Add(this.cbChkOrderBfDisconn);
            this.gbOrder.Controls.Add(this.cbOrderWaitDataFeed);
            this.gbOrder.Controls.Add(this.cbCheckCloseOrder);
            this.gbOrder.Controls.Add(this.cbOnlyTradeT);
            this.gbOrder.Controls.Add(this.cbNotifySubmitted);
            // 
            // cbDisconnectDeny
            // 
            this.cbDisconnectDeny.AutoSize = true;
            this.cbDisconnectDeny.Location = new System.Drawing.Point(12, 20);
            this.cbDisconnectDeny.Name = "cbDisconnectDeny";
            this.cbDisconnectDeny.TabIndex = 11;
            this.cbDisconnectDeny.Text = "禁止MC呼叫切斷連線";
            this.cbDisconnectDeny.UseVisualStyleBackColor = true;
            // 
            // cbChkOrderBfDisconn
            // 
            this.cbChkOrderBfDisconn.AutoSize = true;
            this.cbChkOrderBfDisconn.Location = new System.Drawing.Point(12, 42);
            this.cbChkOrderBfDisconn.Name = "cbChkOrderBfDisconn";
            this.cbChkOrderBfDisconn.TabIndex = 12;
            this.cbChkOrderBfDisconn.Text = "切斷連線前檢查未成交的委託";
            this.cbChkOrderBfDisconn.UseVisualStyleBackColor = true;
            // 
            // cbOrderWaitDataFeed
            // 
            this.cbOrderWaitDataFeed.AutoSize = true;
            this.cbOrderWaitDataFeed.Location = new System.Drawing.Point(12, 64);
            this.cbOrderWaitDataFeed.Name = "cbOrderWaitDataFeed";
            this.cbOrderWaitDataFeed.TabIndex = 13;
            this.cbOrderWaitDataFeed.Text = "收到行情報價前，禁止送出手動委託";
            this.cbOrderWaitDataFeed.UseVisualStyleBackColor = true;
            // 
            // cbCheckCloseOrder
            // 
            this.cbCheckCloseOrder.AutoSize = true;
            this.cbCheckCloseOrder.Location = new System.Drawing.Point(12, 86);
            this.cbCheckCloseOrder.Name = "cbCheckCloseOrder";
            this.cbCheckCloseOrder.TabIndex = 14;
            this.cbCheckCloseOrder.Text = "檢查手動平倉反轉單";
            this.cbCheckCloseOrder.UseVisualStyleBackColor = true;
            // 
            // cbOnlyTradeT
            // 
            this.cbOnlyTradeT.AutoSize = true;
            this.cbOnlyTradeT.Location = new System.Drawing.Point(12, 108);
            this.cbOnlyTradeT.Name = "cbOnlyTradeT";
            this.cbOnlyTradeT.TabIndex = 15;
            this.cbOnlyTradeT.Text = "只交易T盤";
            this.cbOnlyTradeT.UseVisualStyleBackColor = true;
            // 
            // cbNotifySubmitted
            // 
            this.cbNotifySubmitted.AutoSize = true;
            this.cbNotifySubmitted.Location = new System.Drawing.Point(12, 130);
            this.cbNotifySubmitted.Name = "cbNotifySubmitted";
            this.cbNotifySubmitted.TabIndex = 16;
            this.cbNotifySubmitted.Text = "委託單被變更或不送單時, 以醒目訊息記錄";
            this.cbNotifySubmitted.UseVisualStyleBackColor = true;
            // 
            // gbSMART_OCO
            // 
            this.gbSMART_OCO.Location = new System.Drawing.Point(6, 336);
            this.gbSMART_OCO.Name = "gbSMART_OCO";
            this.gbSMART_OCO.Size = new System.Drawing.Size(448, 104);
            this.gbSMART_OCO.TabIndex = 17;
            this.gbSMART_OCO.TabStop = false;
            this.gbSMART_OCO.Text = "SMART OCO";
            this.gbSMART_OCO.Controls.Add(this.cbSMART_OCO);
            this.gbSMART_OCO.Controls.Add(this.lbTradeThrough);
            this.gbSMART_OCO.Controls.Add(this.cbTradeThroughSendAll);
            this.gbSMART_OCO.Controls.Add(this.lbTradeThroughSorted);
            this.gbSMART_OCO.Controls.Add(this.cbTradeThroughSorted);
            this.gbSMART_OCO.Controls.Add(this.lbTradeNotThrough);
            this.gbSMART_OCO.Controls.Add(this.cbTradeNotThroughSendAll);
            this.gbSMART_OCO.Controls.Add(this.lbTradeNotThroughSorted);
            this.gbSMART_OCO.Controls.Add(this.cbTradeNotThroughSorted);
            // 
            // cbSMART_OCO
            // 
            this.cbSMART_OCO.AutoSize = true;
            this.cbSMART_OCO.Location = new System.Drawing.Point(12, 20);
            this.cbSMART_OCO.Name = "cbSMART_OCO";
            this.cbSMART_OCO.TabIndex = 18;
            this.cbSMART_OCO.Text = "啟用 SMART OCO";
            this.cbSMART_OCO.UseVisualStyleBackColor = true;
            this.cbSMART_OCO.CheckedChanged += new System.EventHandler(this.cbSMART_OCO_CheckedChanged);
            // 
            // lbTradeThrough
            // 
            this.lbTradeThrough.AutoSize = true;
            this.lbTradeThrough.Location = new System.Drawing.Point(28, 48);
            this.lbTradeThrough.Name = "lbTradeThrough";
            this.lbTradeThrough.Text = "委託穿價:";
            // 
            // cbTradeThroughSendAll
            // 
            this.cbTradeThroughSendAll.AutoSize = true;
            this.cbTradeThroughSendAll.Location = new System.Drawing.Point(110, 46);
            this.cbTradeThroughSendAll.Name = "cbTradeThroughSendAll";
            this.cbTradeThroughSendAll.TabIndex = 19;
            this.cbTradeThroughSendAll.Text = "全送 (否則送第一筆單)";
            this.cbTradeThroughSendAll.UseVisualStyleBackColor = true;
            // 
            // lbTradeThroughSorted
            // 
            this.lbTradeThroughSorted.AutoSize = true;
            this.lbTradeThroughSorted.Location = new System.Drawing.Point(280, 48);
            this.lbTradeThroughSorted.Name = "lbTradeThroughSorted";
            this.lbTradeThroughSorted.Text = "排序:";
            // 
            // cbTradeThroughSorted
            // 
            this.cbTradeThroughSorted.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTradeThroughSorted.Location = new System.Drawing.Point(320, 45);
            this.cbTradeThroughSorted.Name = "cbTradeThroughSorted";
            this.cbTradeThroughSorted.Size = new System.Drawing.Size(110, 20);
            this.cbTradeThroughSorted.TabIndex = 20;
            this.cbTradeThroughSorted.Items.AddRange(new object[] {
            "價格優先",
            "口數優先",
            "進場優先"});
            // 
            // lbTradeNotThrough
            // 
            this.lbTradeNotThrough.AutoSize = true;
            this.lbTradeNotThrough.Location = new System.Drawing.Point(28, 76);
            this.lbTradeNotThrough.Name = "lbTradeNotThrough";
            this.lbTradeNotThrough.Text = "委託未穿價:";
            // 
            // cbTradeNotThroughSendAll
            // 
            this.cbTradeNotThroughSendAll.AutoSize = true;
            this.cbTradeNotThroughSendAll.Location = new System.Drawing.Point(110, 74);
            this.cbTradeNotThroughSendAll.Name = "cbTradeNotThroughSendAll";
            this.cbTradeNotThroughSendAll.TabIndex = 21;
            this.cbTradeNotThroughSendAll.Text = "全送 (否則送第一筆單)";
            this.cbTradeNotThroughSendAll.UseVisualStyleBackColor = true;
            // 
            // lbTradeNotThroughSorted
            // 
            this.lbTradeNotThroughSorted.AutoSize = true;
            this.lbTradeNotThroughSorted.Location = new System.Drawing.Point(280, 76);
            this.lbTradeNotThroughSorted.Name = "lbTradeNotThroughSorted";
            this.lbTradeNotThroughSorted.Text = "排序:";
            // 
            // cbTradeNotThroughSorted
            // 
            this.cbTradeNotThroughSorted.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTradeNotThroughSorted.Location = new System.Drawing.Point(320, 73);
            this.cbTradeNotThroughSorted.Name = "cbTradeNotThroughSorted";
            this.cbTradeNotThroughSorted.Size = new System.Drawing.Size(110, 20);
            this.cbTradeNotThroughSorted.TabIndex = 22;
            this.cbTradeNotThroughSorted.Items.AddRange(new object[] {
            "價格優先",
            "口數優先",
            "進場優先"});
            // 
            // gbWash
            // 
            this.gbWash.Location = new System.Drawing.Point(6, 446);
            this.gbWash.Name = "gbWash";
            this.gbWash.Size = new System.Drawing.Size(448, 74);
            this.gbWash.TabIndex = 23;
            this.gbWash.TabStop = false;
            this.gbWash.Text = "洗價";
            this.gbWash.Controls.Add(this.cbCheckWashPrice);
            this.gbWash.Controls.Add(this.edWashPriceRange);
            this.gbWash.Controls.Add(this.lbWashPercent);
            this.gbWash.Controls.Add(this.cbWashByOrderSymbol);
            // 
            // cbCheckWashPrice
            // 
            this.cbCheckWashPrice.AutoSize = true;
            this.cbCheckWashPrice.Location = new System.Drawing.Point(12, 21);
            this.cbCheckWashPrice.Name = "cbCheckWashPrice";
            this.cbCheckWashPrice.TabIndex = 24;
            this.cbCheckWashPrice.Text = "檢查洗價價格異常, 範圍為委託價上下";
            this.cbCheckWashPrice.UseVisualStyleBackColor = true;
            // 
            // edWashPriceRange
            // 
            this.edWashPriceRange.DecimalPlaces = 2;
            this.edWashPriceRange.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.edWashPriceRange.Location = new System.Drawing.Point(280, 19);
            this.edWashPriceRange.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.edWashPriceRange.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.edWashPriceRange.Name = "edWashPriceRange";
            this.edWashPriceRange.Size = new System.Drawing.Size(70, 22);
            this.edWashPriceRange.TabIndex = 25;
            // 
            // lbWashPercent
            // 
            this.lbWashPercent.AutoSize = true;
            this.lbWashPercent.Location = new System.Drawing.Point(354, 22);
            this.lbWashPercent.Name = "lbWashPercent";
            this.lbWashPercent.Text = "%";
            // 
            // cbWashByOrderSymbol
            // 
            this.cbWashByOrderSymbol.AutoSize = true;
            this.cbWashByOrderSymbol.Location = new System.Drawing.Point(12, 46);
            this.cbWashByOrderSymbol.Name = "cbWashByOrderSymbol";
            this.cbWashByOrderSymbol.TabIndex = 26;
            this.cbWashByOrderSymbol.Text = "以下單商品做為洗價行情商品";
            this.cbWashByOrderSymbol.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(298, 528);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 26);
            this.btnOK.TabIndex = 27;
            this.btnOK.Text = "確定";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(379, 528);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 28;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // CommonSettingsForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(460, 560);
            this.Controls.Add(this.gbLog);
            this.Controls.Add(this.gbAppMsg);
            this.Controls.Add(this.gbOrder);
            this.Controls.Add(this.gbSMART_OCO);
            this.Controls.Add(this.gbWash);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "一般參數設定";
            this.gbLog.ResumeLayout(false);
            this.gbLog.PerformLayout();
            this.gbAppMsg.ResumeLayout(false);
            this.gbAppMsg.PerformLayout();
            this.gbOrder.ResumeLayout(false);
            this.gbOrder.PerformLayout();
            this.gbSMART_OCO.ResumeLayout(false);
            this.gbSMART_OCO.PerformLayout();
            this.gbWash.ResumeLayout(false);
            this.gbWash.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edLogLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edWashPriceRange)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbLog;
        private System.Windows.Forms.Label lbLogPath;
        private System.Windows.Forms.TextBox edLogPath;
        private System.Windows.Forms.Button btnLogPath;
        private System.Windows.Forms.CheckBox cbLogWriteToFile;
        private System.Windows.Forms.Label lbLogLines;
        private System.Windows.Forms.NumericUpDown edLogLines;
        private System.Windows.Forms.Label lbLogDetail;
        private System.Windows.Forms.ComboBox cbLogDetail;
        private System.Windows.Forms.GroupBox gbAppMsg;
        private System.Windows.Forms.CheckBox cbSendAppMsg;
        private System.Windows.Forms.Label lbAppID;
        private System.Windows.Forms.TextBox edAppID;
        private System.Windows.Forms.GroupBox gbOrder;
        private System.Windows.Forms.CheckBox cbDisconnectDeny;
        private System.Windows.Forms.CheckBox cbChkOrderBfDisconn;
        private System.Windows.Forms.CheckBox cbOrderWaitDataFeed;
        private System.Windows.Forms.CheckBox cbCheckCloseOrder;
        private System.Windows.Forms.CheckBox cbOnlyTradeT;
        private System.Windows.Forms.CheckBox cbNotifySubmitted;
        private System.Windows.Forms.GroupBox gbSMART_OCO;
        private System.Windows.Forms.CheckBox cbSMART_OCO;
        private System.Windows.Forms.Label lbTradeThrough;
        private System.Windows.Forms.CheckBox cbTradeThroughSendAll;
        private System.Windows.Forms.Label lbTradeThroughSorted;
        private System.Windows.Forms.ComboBox cbTradeThroughSorted;
        private System.Windows.Forms.Label lbTradeNotThrough;
        private System.Windows.Forms.CheckBox cbTradeNotThroughSendAll;
        private System.Windows.Forms.Label lbTradeNotThroughSorted;
        private System.Windows.Forms.ComboBox cbTradeNotThroughSorted;
        private System.Windows.Forms.GroupBox gbWash;
        private System.Windows.Forms.CheckBox cbCheckWashPrice;
        private System.Windows.Forms.NumericUpDown edWashPriceRange;
        private System.Windows.Forms.Label lbWashPercent;
        private System.Windows.Forms.CheckBox cbWashByOrderSymbol;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
