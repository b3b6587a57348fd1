namespace Fenvivia
{
	partial class InventorySettingDlg
	{
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tcSettings = new System.Windows.Forms.TabControl();
			this.tpDeliveryMonth = new System.Windows.Forms.TabPage();
			this.btnRemoveOld = new System.Windows.Forms.Button();
			this.btnExportDeliveryMonth = new System.Windows.Forms.Button();
			this.btnImportDeliveryMonth = new System.Windows.Forms.Button();
			this.dgvDeliveryMonths = new System.Windows.Forms.DataGridView();
			this.colNewStartDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colRollOverDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colNewDeliveryMonth = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnDelDeliveryMonthMod = new System.Windows.Forms.Button();
			this.btnAddDeliveryMonthMod = new System.Windows.Forms.Button();
			this.cbDeliveryMonthModName = new System.Windows.Forms.ComboBox();
			this.lbDeliveryInfo = new System.Windows.Forms.Label();
			this.lbDeliveryMonthMod = new System.Windows.Forms.Label();
			this.tpRollOver = new System.Windows.Forms.TabPage();
			this.edRollOverTime = new System.Windows.Forms.MaskedTextBox();
			this.cbForceRollOver = new System.Windows.Forms.CheckBox();
			this.dgvRollOvers = new System.Windows.Forms.DataGridView();
			this.colAccRec = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colSymb = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDeliveryMonthMod = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colRollOverMethod = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colRollOverMarketIndex = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.tpInventoryUpdate = new System.Windows.Forms.TabPage();
			this.gbInventoryEType = new System.Windows.Forms.GroupBox();
			this.rbInventoryETypeAuto = new System.Windows.Forms.RadioButton();
			this.rbInventoryETypeExit = new System.Windows.Forms.RadioButton();
			this.gbInventoryUpdateSelect = new System.Windows.Forms.GroupBox();
			this.rbInventoryUpdateManual = new System.Windows.Forms.RadioButton();
			this.rbInventoryUpdateHalfAuto = new System.Windows.Forms.RadioButton();
			this.rbInventoryUpdateAuto = new System.Windows.Forms.RadioButton();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tcSettings.SuspendLayout();
			this.tpDeliveryMonth.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvDeliveryMonths)).BeginInit();
			this.tpRollOver.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvRollOvers)).BeginInit();
			this.tpInventoryUpdate.SuspendLayout();
			this.gbInventoryEType.SuspendLayout();
			this.gbInventoryUpdateSelect.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcSettings
			// 
			this.tcSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tcSettings.Controls.Add(this.tpDeliveryMonth);
			this.tcSettings.Controls.Add(this.tpRollOver);
			this.tcSettings.Controls.Add(this.tpInventoryUpdate);
			this.tcSettings.Location = new System.Drawing.Point(2, 2);
			this.tcSettings.Name = "tcSettings";
			this.tcSettings.SelectedIndex = 0;
			this.tcSettings.Size = new System.Drawing.Size(700, 323);
			this.tcSettings.TabIndex = 5;
			this.tcSettings.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tcSettings_Selecting);
			// 
			// tpDeliveryMonth
			// 
			this.tpDeliveryMonth.Controls.Add(this.btnRemoveOld);
			this.tpDeliveryMonth.Controls.Add(this.btnExportDeliveryMonth);
			this.tpDeliveryMonth.Controls.Add(this.btnImportDeliveryMonth);
			this.tpDeliveryMonth.Controls.Add(this.dgvDeliveryMonths);
			this.tpDeliveryMonth.Controls.Add(this.btnDelDeliveryMonthMod);
			this.tpDeliveryMonth.Controls.Add(this.btnAddDeliveryMonthMod);
			this.tpDeliveryMonth.Controls.Add(this.cbDeliveryMonthModName);
			this.tpDeliveryMonth.Controls.Add(this.lbDeliveryInfo);
			this.tpDeliveryMonth.Controls.Add(this.lbDeliveryMonthMod);
			this.tpDeliveryMonth.Location = new System.Drawing.Point(4, 22);
			this.tpDeliveryMonth.Name = "tpDeliveryMonth";
			this.tpDeliveryMonth.Padding = new System.Windows.Forms.Padding(3);
			this.tpDeliveryMonth.Size = new System.Drawing.Size(692, 297);
			this.tpDeliveryMonth.TabIndex = 1;
			this.tpDeliveryMonth.Text = "交易月份";
			this.tpDeliveryMonth.UseVisualStyleBackColor = true;
			// 
			// btnRemoveOld
			// 
			this.btnRemoveOld.Location = new System.Drawing.Point(378, 35);
			this.btnRemoveOld.Name = "btnRemoveOld";
			this.btnRemoveOld.Size = new System.Drawing.Size(91, 39);
			this.btnRemoveOld.TabIndex = 49;
			this.btnRemoveOld.Text = "移除過期資料";
			this.btnRemoveOld.Click += new System.EventHandler(this.btnRemoveOld_Click);
			// 
			// btnExportDeliveryMonth
			// 
			this.btnExportDeliveryMonth.Location = new System.Drawing.Point(422, 2);
			this.btnExportDeliveryMonth.Name = "btnExportDeliveryMonth";
			this.btnExportDeliveryMonth.Size = new System.Drawing.Size(47, 32);
			this.btnExportDeliveryMonth.TabIndex = 49;
			this.btnExportDeliveryMonth.Text = "匯出";
			this.btnExportDeliveryMonth.Click += new System.EventHandler(this.btnExportDeliveryMonth_Click);
			// 
			// btnImportDeliveryMonth
			// 
			this.btnImportDeliveryMonth.Location = new System.Drawing.Point(370, 2);
			this.btnImportDeliveryMonth.Name = "btnImportDeliveryMonth";
			this.btnImportDeliveryMonth.Size = new System.Drawing.Size(47, 32);
			this.btnImportDeliveryMonth.TabIndex = 50;
			this.btnImportDeliveryMonth.Text = "匯入";
			this.btnImportDeliveryMonth.Click += new System.EventHandler(this.btnImportDeliveryMonth_Click);
			// 
			// dgvDeliveryMonths
			// 
			this.dgvDeliveryMonths.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)));
			this.dgvDeliveryMonths.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvDeliveryMonths.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.colNewStartDate,
				this.colRollOverDate,
				this.colNewDeliveryMonth});
			this.dgvDeliveryMonths.Enabled = false;
			this.dgvDeliveryMonths.Location = new System.Drawing.Point(3, 35);
			this.dgvDeliveryMonths.Name = "dgvDeliveryMonths";
			this.dgvDeliveryMonths.RowHeadersWidth = 25;
			this.dgvDeliveryMonths.RowTemplate.Height = 24;
			this.dgvDeliveryMonths.Size = new System.Drawing.Size(369, 258);
			this.dgvDeliveryMonths.TabIndex = 48;
			this.dgvDeliveryMonths.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvDeliveryMonths_CellFormatting);
			this.dgvDeliveryMonths.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvDeliveryMonths_CellValidating);
			this.dgvDeliveryMonths.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDeliveryMonths_CellEndEdit);
			// 
			// colNewStartDate
			// 
			this.colNewStartDate.Frozen = true;
			this.colNewStartDate.HeaderText = "新約交易起始日";
			this.colNewStartDate.Name = "colNewStartDate";
			this.colNewStartDate.Width = 120;
			// 
			// colRollOverDate
			// 
			this.colRollOverDate.HeaderText = "舊約強迫轉倉日";
			this.colRollOverDate.Name = "colRollOverDate";
			this.colRollOverDate.Width = 120;
			// 
			// colNewDeliveryMonth
			// 
			this.colNewDeliveryMonth.HeaderText = "新倉年月";
			this.colNewDeliveryMonth.Name = "colNewDeliveryMonth";
			this.colNewDeliveryMonth.Width = 80;
			// 
			// btnDelDeliveryMonthMod
			// 
			this.btnDelDeliveryMonthMod.Location = new System.Drawing.Point(294, 2);
			this.btnDelDeliveryMonthMod.Name = "btnDelDeliveryMonthMod";
			this.btnDelDeliveryMonthMod.Size = new System.Drawing.Size(47, 32);
			this.btnDelDeliveryMonthMod.TabIndex = 46;
			this.btnDelDeliveryMonthMod.Text = "刪除";
			this.btnDelDeliveryMonthMod.Click += new System.EventHandler(this.btnDelDeliveryMonthMod_Click);
			// 
			// btnAddDeliveryMonthMod
			// 
			this.btnAddDeliveryMonthMod.Location = new System.Drawing.Point(242, 2);
			this.btnAddDeliveryMonthMod.Name = "btnAddDeliveryMonthMod";
			this.btnAddDeliveryMonthMod.Size = new System.Drawing.Size(47, 32);
			this.btnAddDeliveryMonthMod.TabIndex = 47;
			this.btnAddDeliveryMonthMod.Text = "新增";
			this.btnAddDeliveryMonthMod.Click += new System.EventHandler(this.btnAddDeliveryMonthMod_Click);
			// 
			// cbDeliveryMonthModName
			// 
			this.cbDeliveryMonthModName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDeliveryMonthModName.FormattingEnabled = true;
			this.cbDeliveryMonthModName.Location = new System.Drawing.Point(61, 8);
			this.cbDeliveryMonthModName.Name = "cbDeliveryMonthModName";
			this.cbDeliveryMonthModName.Size = new System.Drawing.Size(171, 20);
			this.cbDeliveryMonthModName.Sorted = true;
			this.cbDeliveryMonthModName.TabIndex = 45;
			this.cbDeliveryMonthModName.SelectedIndexChanged += new System.EventHandler(this.cbDeliveryMonthModName_SelectedIndexChanged);
			// 
			// lbDeliveryInfo
			// 
			this.lbDeliveryInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lbDeliveryInfo.Location = new System.Drawing.Point(378, 77);
			this.lbDeliveryInfo.Name = "lbDeliveryInfo";
			this.lbDeliveryInfo.Size = new System.Drawing.Size(311, 216);
			this.lbDeliveryInfo.TabIndex = 44;
			// 
			// lbDeliveryMonthMod
			// 
			this.lbDeliveryMonthMod.AutoSize = true;
			this.lbDeliveryMonthMod.Location = new System.Drawing.Point(6, 12);
			this.lbDeliveryMonthMod.Name = "lbDeliveryMonthMod";
			this.lbDeliveryMonthMod.Size = new System.Drawing.Size(53, 12);
			this.lbDeliveryMonthMod.TabIndex = 44;
			this.lbDeliveryMonthMod.Text = "模組名稱";
			// 
			// tpRollOver
			// 
			this.tpRollOver.Controls.Add(this.edRollOverTime);
			this.tpRollOver.Controls.Add(this.cbForceRollOver);
			this.tpRollOver.Controls.Add(this.dgvRollOvers);
			this.tpRollOver.Location = new System.Drawing.Point(4, 22);
			this.tpRollOver.Name = "tpRollOver";
			this.tpRollOver.Padding = new System.Windows.Forms.Padding(3);
			this.tpRollOver.Size = new System.Drawing.Size(692, 297);
			this.tpRollOver.TabIndex = 2;
			this.tpRollOver.Text = "轉倉設定";
			this.tpRollOver.UseVisualStyleBackColor = true;
			// 
			// edRollOverTime
			// 
			this.edRollOverTime.Location = new System.Drawing.Point(199, 5);
			this.edRollOverTime.Mask = "90:00";
			this.edRollOverTime.Name = "edRollOverTime";
			this.edRollOverTime.Size = new System.Drawing.Size(35, 22);
			this.edRollOverTime.TabIndex = 51;
			this.edRollOverTime.Text = "1326";
			this.edRollOverTime.ValidatingType = typeof(System.DateTime);
			// 
			// cbForceRollOver
			// 
			this.cbForceRollOver.AutoSize = true;
			this.cbForceRollOver.Location = new System.Drawing.Point(6, 6);
			this.cbForceRollOver.Name = "cbForceRollOver";
			this.cbForceRollOver.Size = new System.Drawing.Size(264, 16);
			this.cbForceRollOver.TabIndex = 50;
			this.cbForceRollOver.Text = "啟用強迫轉倉，在強迫轉倉日的\u3000\u3000\u3000\u3000開始";
			this.cbForceRollOver.UseVisualStyleBackColor = true;
			// 
			// dgvRollOvers
			// 
			this.dgvRollOvers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvRollOvers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvRollOvers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.colAccRec,
				this.colSymb,
				this.colDeliveryMonthMod,
				this.colRollOverMethod,
				this.colRollOverMarketIndex});
			this.dgvRollOvers.Location = new System.Drawing.Point(3, 28);
			this.dgvRollOvers.Name = "dgvRollOvers";
			this.dgvRollOvers.RowHeadersWidth = 25;
			this.dgvRollOvers.RowTemplate.Height = 24;
			this.dgvRollOvers.Size = new System.Drawing.Size(686, 263);
			this.dgvRollOvers.TabIndex = 49;
			// 
			// colAccRec
			// 
			this.colAccRec.Frozen = true;
			this.colAccRec.HeaderText = "帳戶";
			this.colAccRec.Name = "colAccRec";
			this.colAccRec.Width = 200;
			// 
			// colSymb
			// 
			this.colSymb.HeaderText = "商品";
			this.colSymb.Name = "colSymb";
			// 
			// colDeliveryMonthMod
			// 
			this.colDeliveryMonthMod.HeaderText = "交易月份模組";
			this.colDeliveryMonthMod.Name = "colDeliveryMonthMod";
			// 
			// colRollOverMethod
			// 
			this.colRollOverMethod.HeaderText = "轉倉方式";
			this.colRollOverMethod.Items.AddRange(new object[] {
				"1. 跨月價差委託",
				"2. 1平倉 + 1新倉",
				"3.當日平倉"});
			this.colRollOverMethod.Name = "colRollOverMethod";
			this.colRollOverMethod.Width = 135;
			// 
			// colRollOverMarketIndex
			// 
			this.colRollOverMarketIndex.HeaderText = "商品市場";
			this.colRollOverMarketIndex.Name = "colRollOverMarketIndex";
			this.colRollOverMarketIndex.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colRollOverMarketIndex.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// tpInventoryUpdate
			// 
			this.tpInventoryUpdate.Controls.Add(this.gbInventoryEType);
			this.tpInventoryUpdate.Controls.Add(this.gbInventoryUpdateSelect);
			this.tpInventoryUpdate.Location = new System.Drawing.Point(4, 22);
			this.tpInventoryUpdate.Name = "tpInventoryUpdate";
			this.tpInventoryUpdate.Padding = new System.Windows.Forms.Padding(3);
			this.tpInventoryUpdate.Size = new System.Drawing.Size(692, 297);
			this.tpInventoryUpdate.TabIndex = 3;
			this.tpInventoryUpdate.Text = "庫存更新方式";
			this.tpInventoryUpdate.UseVisualStyleBackColor = true;
			// 
			// gbInventoryEType
			// 
			this.gbInventoryEType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbInventoryEType.Controls.Add(this.rbInventoryETypeAuto);
			this.gbInventoryEType.Controls.Add(this.rbInventoryETypeExit);
			this.gbInventoryEType.Location = new System.Drawing.Point(17, 157);
			this.gbInventoryEType.Name = "gbInventoryEType";
			this.gbInventoryEType.Size = new System.Drawing.Size(241, 66);
			this.gbInventoryEType.TabIndex = 0;
			this.gbInventoryEType.TabStop = false;
			this.gbInventoryEType.Text = "舊約平倉單交易型態";
			// 
			// rbInventoryETypeAuto
			// 
			this.rbInventoryETypeAuto.AutoSize = true;
			this.rbInventoryETypeAuto.Location = new System.Drawing.Point(6, 42);
			this.rbInventoryETypeAuto.Name = "rbInventoryETypeAuto";
			this.rbInventoryETypeAuto.Size = new System.Drawing.Size(47, 16);
			this.rbInventoryETypeAuto.TabIndex = 0;
			this.rbInventoryETypeAuto.TabStop = true;
			this.rbInventoryETypeAuto.Text = "自動";
			this.rbInventoryETypeAuto.UseVisualStyleBackColor = true;
			// 
			// rbInventoryETypeExit
			// 
			this.rbInventoryETypeExit.AutoSize = true;
			this.rbInventoryETypeExit.Checked = true;
			this.rbInventoryETypeExit.Location = new System.Drawing.Point(6, 21);
			this.rbInventoryETypeExit.Name = "rbInventoryETypeExit";
			this.rbInventoryETypeExit.Size = new System.Drawing.Size(47, 16);
			this.rbInventoryETypeExit.TabIndex = 0;
			this.rbInventoryETypeExit.TabStop = true;
			this.rbInventoryETypeExit.Text = "平倉";
			this.rbInventoryETypeExit.UseVisualStyleBackColor = true;
			this.rbInventoryETypeExit.Visible = false;
			// 
			// gbInventoryUpdateSelect
			// 
			this.gbInventoryUpdateSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbInventoryUpdateSelect.Controls.Add(this.rbInventoryUpdateManual);
			this.gbInventoryUpdateSelect.Controls.Add(this.rbInventoryUpdateHalfAuto);
			this.gbInventoryUpdateSelect.Controls.Add(this.rbInventoryUpdateAuto);
			this.gbInventoryUpdateSelect.Location = new System.Drawing.Point(17, 18);
			this.gbInventoryUpdateSelect.Name = "gbInventoryUpdateSelect";
			this.gbInventoryUpdateSelect.Size = new System.Drawing.Size(524, 124);
			this.gbInventoryUpdateSelect.TabIndex = 0;
			this.gbInventoryUpdateSelect.TabStop = false;
			this.gbInventoryUpdateSelect.Text = "庫存更新方式";
			// 
			// rbInventoryUpdateManual
			// 
			this.rbInventoryUpdateManual.AutoSize = true;
			this.rbInventoryUpdateManual.Location = new System.Drawing.Point(6, 92);
			this.rbInventoryUpdateManual.Name = "rbInventoryUpdateManual";
			this.rbInventoryUpdateManual.Size = new System.Drawing.Size(143, 16);
			this.rbInventoryUpdateManual.TabIndex = 0;
			this.rbInventoryUpdateManual.TabStop = true;
			this.rbInventoryUpdateManual.Text = "全手動：人工維護庫存";
			this.rbInventoryUpdateManual.UseVisualStyleBackColor = true;
			this.rbInventoryUpdateManual.Visible = false;
			// 
			// rbInventoryUpdateHalfAuto
			// 
			this.rbInventoryUpdateHalfAuto.AutoSize = true;
			this.rbInventoryUpdateHalfAuto.Location = new System.Drawing.Point(6, 55);
			this.rbInventoryUpdateHalfAuto.Name = "rbInventoryUpdateHalfAuto";
			this.rbInventoryUpdateHalfAuto.Size = new System.Drawing.Size(263, 16);
			this.rbInventoryUpdateHalfAuto.TabIndex = 0;
			this.rbInventoryUpdateHalfAuto.TabStop = true;
			this.rbInventoryUpdateHalfAuto.Text = "半自動：人工維護起始庫存 + 成交後更新庫存";
			this.rbInventoryUpdateHalfAuto.UseVisualStyleBackColor = true;
			// 
			// rbInventoryUpdateAuto
			// 
			this.rbInventoryUpdateAuto.AutoSize = true;
			this.rbInventoryUpdateAuto.Checked = true;
			this.rbInventoryUpdateAuto.Location = new System.Drawing.Point(6, 21);
			this.rbInventoryUpdateAuto.Name = "rbInventoryUpdateAuto";
			this.rbInventoryUpdateAuto.Size = new System.Drawing.Size(299, 16);
			this.rbInventoryUpdateAuto.TabIndex = 0;
			this.rbInventoryUpdateAuto.TabStop = true;
			this.rbInventoryUpdateAuto.Text = "全自動：啟動自動交易時更新庫存 + 成交後更新庫存";
			this.rbInventoryUpdateAuto.UseVisualStyleBackColor = true;
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSave.Location = new System.Drawing.Point(542, 331);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 33);
			this.btnSave.TabIndex = 3;
			this.btnSave.Text = "儲存";
			this.btnSave.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(623, 331);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 33);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// InventorySettingDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(702, 367);
			this.Controls.Add(this.tcSettings);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InventorySettingDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "[交易月份 / 轉倉 / 庫存更新] 設定";
			this.tcSettings.ResumeLayout(false);
			this.tpDeliveryMonth.ResumeLayout(false);
			this.tpDeliveryMonth.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvDeliveryMonths)).EndInit();
			this.tpRollOver.ResumeLayout(false);
			this.tpRollOver.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvRollOvers)).EndInit();
			this.tpInventoryUpdate.ResumeLayout(false);
			this.gbInventoryEType.ResumeLayout(false);
			this.gbInventoryEType.PerformLayout();
			this.gbInventoryUpdateSelect.ResumeLayout(false);
			this.gbInventoryUpdateSelect.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TabControl tcSettings;
		private System.Windows.Forms.TabPage tpDeliveryMonth;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabPage tpRollOver;
		private System.Windows.Forms.TabPage tpInventoryUpdate;
		private System.Windows.Forms.Button btnDelDeliveryMonthMod;
		private System.Windows.Forms.Button btnAddDeliveryMonthMod;
		private System.Windows.Forms.ComboBox cbDeliveryMonthModName;
		private System.Windows.Forms.Label lbDeliveryMonthMod;
		private System.Windows.Forms.DataGridView dgvDeliveryMonths;
		private System.Windows.Forms.Button btnExportDeliveryMonth;
		private System.Windows.Forms.Button btnImportDeliveryMonth;
		private System.Windows.Forms.DataGridView dgvRollOvers;
		private System.Windows.Forms.CheckBox cbForceRollOver;
		private System.Windows.Forms.MaskedTextBox edRollOverTime;
		private System.Windows.Forms.GroupBox gbInventoryUpdateSelect;
		private System.Windows.Forms.RadioButton rbInventoryUpdateAuto;
		private System.Windows.Forms.RadioButton rbInventoryUpdateManual;
		private System.Windows.Forms.RadioButton rbInventoryUpdateHalfAuto;
		private System.Windows.Forms.Button btnRemoveOld;
		private System.Windows.Forms.Label lbDeliveryInfo;
		private System.Windows.Forms.DataGridViewTextBoxColumn colNewStartDate;
		private System.Windows.Forms.DataGridViewTextBoxColumn colRollOverDate;
		private System.Windows.Forms.DataGridViewTextBoxColumn colNewDeliveryMonth;
		private System.Windows.Forms.GroupBox gbInventoryEType;
		private System.Windows.Forms.RadioButton rbInventoryETypeAuto;
		private System.Windows.Forms.RadioButton rbInventoryETypeExit;
		private System.Windows.Forms.DataGridViewComboBoxColumn colAccRec;
		private System.Windows.Forms.DataGridViewTextBoxColumn colSymb;
		private System.Windows.Forms.DataGridViewComboBoxColumn colDeliveryMonthMod;
		private System.Windows.Forms.DataGridViewComboBoxColumn colRollOverMethod;
		private System.Windows.Forms.DataGridViewComboBoxColumn colRollOverMarketIndex;
	}
}
