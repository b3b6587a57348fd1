namespace Fenvivia {
    partial class NewSymbolDlg {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.edQuoteSymbolID = new System.Windows.Forms.TextBox();
            this.lbQuoteSymbolID = new System.Windows.Forms.Label();
            this.edOrderSymbolID = new System.Windows.Forms.TextBox();
            this.lbOrderSymbolID = new System.Windows.Forms.Label();
            this.lbExchangeID = new System.Windows.Forms.Label();
            this.cbBrokerOrderCreater = new System.Windows.Forms.ComboBox();
            this.btnOnlyThisTime = new System.Windows.Forms.Button();
            this.edPriceMultiple = new System.Windows.Forms.TextBox();
            this.lbPriceMultiple = new System.Windows.Forms.Label();
            this.cbEMethod = new System.Windows.Forms.ComboBox();
            this.lbEMethod = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbWarning
            // 
            this.lbWarning.Location = new System.Drawing.Point(0, 226);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.Location = new System.Drawing.Point(95, 182);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(61, 41);
            this.btnSave.TabIndex = 70;
            this.btnSave.Text = "套用\r\n並儲存";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(162, 182);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(63, 41);
            this.btnCancel.TabIndex = 80;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // edQuoteSymbolID
            // 
            this.edQuoteSymbolID.Enabled = false;
            this.edQuoteSymbolID.Location = new System.Drawing.Point(95, 20);
            this.edQuoteSymbolID.Name = "edQuoteSymbolID";
            this.edQuoteSymbolID.Size = new System.Drawing.Size(132, 22);
            this.edQuoteSymbolID.TabIndex = 10;
            // 
            // lbQuoteSymbolID
            // 
            this.lbQuoteSymbolID.AutoSize = true;
            this.lbQuoteSymbolID.Location = new System.Drawing.Point(12, 23);
            this.lbQuoteSymbolID.Name = "lbQuoteSymbolID";
            this.lbQuoteSymbolID.Size = new System.Drawing.Size(77, 12);
            this.lbQuoteSymbolID.TabIndex = 7;
            this.lbQuoteSymbolID.Text = "主圖商品代號";
            // 
            // edOrderSymbolID
            // 
            this.edOrderSymbolID.Location = new System.Drawing.Point(95, 48);
            this.edOrderSymbolID.Name = "edOrderSymbolID";
            this.edOrderSymbolID.Size = new System.Drawing.Size(132, 22);
            this.edOrderSymbolID.TabIndex = 20;
            this.edOrderSymbolID.TextChanged += new System.EventHandler(this.EditorChanged);
            // 
            // lbOrderSymbolID
            // 
            this.lbOrderSymbolID.AutoSize = true;
            this.lbOrderSymbolID.Location = new System.Drawing.Point(12, 51);
            this.lbOrderSymbolID.Name = "lbOrderSymbolID";
            this.lbOrderSymbolID.Size = new System.Drawing.Size(77, 12);
            this.lbOrderSymbolID.TabIndex = 7;
            this.lbOrderSymbolID.Text = "下單商品代號";
            // 
            // lbExchangeID
            // 
            this.lbExchangeID.AutoSize = true;
            this.lbExchangeID.Location = new System.Drawing.Point(12, 79);
            this.lbExchangeID.Name = "lbExchangeID";
            this.lbExchangeID.Size = new System.Drawing.Size(77, 12);
            this.lbExchangeID.TabIndex = 7;
            this.lbExchangeID.Text = "下單商品種類";
            // 
            // cbBrokerOrderCreater
            // 
            this.cbBrokerOrderCreater.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBrokerOrderCreater.FormattingEnabled = true;
            this.cbBrokerOrderCreater.Location = new System.Drawing.Point(95, 76);
            this.cbBrokerOrderCreater.Name = "cbBrokerOrderCreater";
            this.cbBrokerOrderCreater.Size = new System.Drawing.Size(132, 20);
            this.cbBrokerOrderCreater.TabIndex = 30;
            this.cbBrokerOrderCreater.SelectedIndexChanged += new System.EventHandler(this.EditorChanged);
            // 
            // btnOnlyThisTime
            // 
            this.btnOnlyThisTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOnlyThisTime.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnOnlyThisTime.Location = new System.Drawing.Point(28, 182);
            this.btnOnlyThisTime.Name = "btnOnlyThisTime";
            this.btnOnlyThisTime.Size = new System.Drawing.Size(61, 41);
            this.btnOnlyThisTime.TabIndex = 60;
            this.btnOnlyThisTime.Text = "僅這次\r\n使用";
            this.btnOnlyThisTime.UseVisualStyleBackColor = true;
            // 
            // edPriceMultiple
            // 
            this.edPriceMultiple.Location = new System.Drawing.Point(95, 102);
            this.edPriceMultiple.Name = "edPriceMultiple";
            this.edPriceMultiple.Size = new System.Drawing.Size(132, 22);
            this.edPriceMultiple.TabIndex = 40;
            // 
            // lbPriceMultiple
            // 
            this.lbPriceMultiple.AutoSize = true;
            this.lbPriceMultiple.Location = new System.Drawing.Point(14, 107);
            this.lbPriceMultiple.Name = "lbPriceMultiple";
            this.lbPriceMultiple.Size = new System.Drawing.Size(77, 12);
            this.lbPriceMultiple.TabIndex = 10;
            this.lbPriceMultiple.Text = "下單價格倍數";
            // 
            // cbEMethod
            // 
            this.cbEMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEMethod.FormattingEnabled = true;
            this.cbEMethod.Location = new System.Drawing.Point(95, 132);
            this.cbEMethod.Name = "cbEMethod";
            this.cbEMethod.Size = new System.Drawing.Size(132, 20);
            this.cbEMethod.Sorted = true;
            this.cbEMethod.TabIndex = 50;
            // 
            // lbEMethod
            // 
            this.lbEMethod.AutoSize = true;
            this.lbEMethod.Location = new System.Drawing.Point(14, 136);
            this.lbEMethod.Name = "lbEMethod";
            this.lbEMethod.Size = new System.Drawing.Size(77, 12);
            this.lbEMethod.TabIndex = 42;
            this.lbEMethod.Text = "下單進出方式";
            // 
            // NewSymbolDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(240, 253);
            this.Controls.Add(this.cbEMethod);
            this.Controls.Add(this.lbEMethod);
            this.Controls.Add(this.lbPriceMultiple);
            this.Controls.Add(this.edPriceMultiple);
            this.Controls.Add(this.cbBrokerOrderCreater);
            this.Controls.Add(this.lbExchangeID);
            this.Controls.Add(this.lbOrderSymbolID);
            this.Controls.Add(this.lbQuoteSymbolID);
            this.Controls.Add(this.edOrderSymbolID);
            this.Controls.Add(this.edQuoteSymbolID);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnOnlyThisTime);
            this.Name = "NewSymbolDlg";
            this.Text = "請設定交易商品代號";
            this.Controls.SetChildIndex(this.lbWarning, 0);
            this.Controls.SetChildIndex(this.btnOnlyThisTime, 0);
            this.Controls.SetChildIndex(this.btnSave, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.edQuoteSymbolID, 0);
            this.Controls.SetChildIndex(this.edOrderSymbolID, 0);
            this.Controls.SetChildIndex(this.lbQuoteSymbolID, 0);
            this.Controls.SetChildIndex(this.lbOrderSymbolID, 0);
            this.Controls.SetChildIndex(this.lbExchangeID, 0);
            this.Controls.SetChildIndex(this.cbBrokerOrderCreater, 0);
            this.Controls.SetChildIndex(this.edPriceMultiple, 0);
            this.Controls.SetChildIndex(this.lbPriceMultiple, 0);
            this.Controls.SetChildIndex(this.lbEMethod, 0);
            this.Controls.SetChildIndex(this.cbEMethod, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox edQuoteSymbolID;
        private System.Windows.Forms.Label lbQuoteSymbolID;
        private System.Windows.Forms.TextBox edOrderSymbolID;
        private System.Windows.Forms.Label lbOrderSymbolID;
        private System.Windows.Forms.Label lbExchangeID;
        private System.Windows.Forms.ComboBox cbBrokerOrderCreater;
        private System.Windows.Forms.Button btnOnlyThisTime;
        private System.Windows.Forms.TextBox edPriceMultiple;
        private System.Windows.Forms.Label lbPriceMultiple;
        private System.Windows.Forms.ComboBox cbEMethod;
        private System.Windows.Forms.Label lbEMethod;
    }
}
