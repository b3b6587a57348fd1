/*
 * A modal settings dialog for TraderStrategyMods, which are loaded by commonRegKey. It binds the
 * order-module, strike-price, account-group and symbol-group panels to those mods and writes the
 * panels back only when the user closes it with Save. While the dialog is open it listens to the
 * trading center and refreshes the account list once the connection reaches AccReady. DoOEMLayout
 * and DoCapitalOEMLayout remove tabs and adjust the strategy panel for particular layouts.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia
{
	public class TradeStrategyForm : Form
	{
		TraderStrategyMods			Strategies_		= new TraderStrategyMods();
		TraderStrategyPanel			StrategyPanel_	= new TraderStrategyPanel();
		StrikePricePanel			StrikePricePanel_ = new StrikePricePanel();
		AccGroupPanel				AccGroupPanel_ = new AccGroupPanel();
		SymbolGroupPanel			SymbolGroupPanel_ = new SymbolGroupPanel();

		public TradeStrategyForm()
			:base()
		{
			InitializeComponent();

			// Three panels are parented into their tab pages here; the strategy panel is instead
			// attached to plStrategy in Execute.
			this.StrikePricePanel_.Parent		= this.tpStrikePrice;
			this.StrikePricePanel_.Dock			= DockStyle.Fill;

			this.AccGroupPanel_.Parent = this.tpAccGroup;
			this.AccGroupPanel_.Dock = DockStyle.Fill;

			this.SymbolGroupPanel_.Parent = this.tpSymbolGroup;
			this.SymbolGroupPanel_.Dock = DockStyle.Fill;
		}

		public TraderStrategyMods Strategies { get { return this.Strategies_; } }

		public bool Execute(string commonRegKey, BaseTradingCenter tradingCenter)
		{
			this.Strategies_.Load(commonRegKey);
			this.StrategyPanel_.AttachTo(this.plStrategy, true, this.Strategies_);
			this.StrikePricePanel_.AttachTo(this.Strategies_.StrikePriceMods);
			this.AccGroupPanel_.AttachTo(this.Strategies_.AccGroupMods);
			// Accounts already known are shown now; the AccReady handler replaces them once the
			// connection delivers accounts.
			this.AccGroupPanel_.SetAccRecs(tradingCenter.AccRecs);
			this.SymbolGroupPanel_.AttachTo(this.Strategies_.SymbolGroupMods);

			tradingCenter.Connect();
			tradingCenter.ConnectionStateChanged += TradingCenter_ConnectionStateChanged;
			bool ret = false;
			try
			{
				// A form already on screen is only raised, and Execute returns false without
				// saving.
				if (this.Visible == false)
					ret = (this.ShowDialog() == this.btnSave.DialogResult);
				else
				{
					this.BringToFront();
					return ret;
				}
			}
			catch { return ret; }
			tradingCenter.ConnectionStateChanged -= TradingCenter_ConnectionStateChanged;
			// Panels write their edits back only after a confirmed close; otherwise the edits are
			// discarded.
			if (ret)
			{
				this.StrategyPanel_.SaveCurrentStrategy();
				this.StrikePricePanel_.SaveCurrentSetting();
				this.AccGroupPanel_.SaveCurrentSetting();
				this.SymbolGroupPanel_.SaveCurrentSetting();
			}

			return ret;
		}

		public void DoCapitalOEMLayout()
		{
			// Removes only the account-group tab, then lets the strategy panel apply its own
			// layout.
			this.tabs.TabPages.Remove(this.tpAccGroup);
			this.StrategyPanel_.DoOEMLayout();
		}
		/// <summary>
		/// The account-group tab is always removed. CTA and Almedor also drop the strike-price and
		/// symbol-group tabs, and CTA also hides the stop-order notice and shrinks the form.
		/// </summary>
		public void DoOEMLayout(LayoutType layout)
		{
			this.tabs.TabPages.Remove(this.tpAccGroup);

			// [CTA] 使用最簡單的模式
			if(layout == LayoutType.CTA || layout == LayoutType.Almedor)
			{
				this.tabs.TabPages.Remove(this.tpSymbolGroup);
				this.tabs.TabPages.Remove(this.tpStrikePrice);
			}

			if (layout == LayoutType.CTA)
			{
				this.lklStopOrder.Text = "";
				this.lklStopOrder.Visible = false; // 不需要此Notice說明, 故隱藏之...
				// With the notice hidden and two tabs gone, the form is shrunk to 520x440.
				this.Size = new System.Drawing.Size(520, 440);
				this.plStrategy.AutoSize = true;
			}
			StrategyPanel_.DoOEMLayout(layout);
		}

		private void TradingCenter_ConnectionStateChanged(BaseTradingCenter sender, BrokerConnectionState prevState)
		{
			// Other connection states are ignored.
			if (sender.ConnectionState == BrokerConnectionState.AccReady)
			{
				this.AccGroupPanel_.SetAccRecs(sender.AccRecs);
			}
		}
		protected override void Dispose(bool disposing)
		{
			// StrategyPanel_ is not in components, so it is disposed here and nulled so that a
			// second Dispose call skips it.
			if (this.StrategyPanel_ != null)
			{
				this.StrategyPanel_.Dispose();
				this.StrategyPanel_ = null;
			}

			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// 設計工具所需的方法 - 不要使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lbInfo = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lklStopOrder = new System.Windows.Forms.LinkLabel();
			this.plStrategy = new System.Windows.Forms.Panel();
			this.tabs = new System.Windows.Forms.TabControl();
			this.tpOrderModule = new System.Windows.Forms.TabPage();
			this.tpStrikePrice = new System.Windows.Forms.TabPage();
			this.tpSymbolGroup = new System.Windows.Forms.TabPage();
			this.tpAccGroup = new System.Windows.Forms.TabPage();
			this.tabs.SuspendLayout();
			this.tpOrderModule.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbInfo
			// 
			this.lbInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbInfo.Location = new System.Drawing.Point(407, 492);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(227, 31);
			this.lbInfo.TabIndex = 32;
			this.lbInfo.Text = "任何修改,會在下一筆委託時作用!\r\n已處理的委託,不受影響!";
			this.lbInfo.Visible = false;
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSave.Location = new System.Drawing.Point(559, 513);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 31);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "儲存";
			this.btnSave.UseVisualStyleBackColor=true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(640, 513);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 31);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor=true;
			// 
			// lklStopOrder
			// 
			this.lklStopOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lklStopOrder.AutoSize = true;
			this.lklStopOrder.Font = new System.Drawing.Font("細明體", 9.75F);
			this.lklStopOrder.ForeColor = System.Drawing.Color.Red;
			this.lklStopOrder.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.lklStopOrder.Location = new System.Drawing.Point(12, 492);
			this.lklStopOrder.Name = "lklStopOrder";
			this.lklStopOrder.Size = new System.Drawing.Size(487, 52);
			this.lklStopOrder.TabIndex = 37;
			this.lklStopOrder.Text = "注意：部份交易所不支援停止單\r\n部分交易所有漲跌停限制,\r\n[限價單] 或 [委託價±$,代替市價] 皆可能超過漲跌停限制, 而被券商拒絕委託!\r\n";
			this.lklStopOrder.UseCompatibleTextRendering = true;
			// 
			// plStrategy
			// 
			this.plStrategy.AutoSize = true;
			this.plStrategy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.plStrategy.Location = new System.Drawing.Point(3, 3);
			this.plStrategy.Name = "plStrategy";
			this.plStrategy.Size = new System.Drawing.Size(724, 454);
			this.plStrategy.TabIndex = 38;
			// 
			// tabs
			// 
			this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabs.Controls.Add(this.tpOrderModule);
			this.tabs.Controls.Add(this.tpStrikePrice);
			this.tabs.Controls.Add(this.tpSymbolGroup);
			this.tabs.Controls.Add(this.tpAccGroup);
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(738, 486);
			this.tabs.TabIndex = 0;
			// 
			// tpOrderModule
			// 
			this.tpOrderModule.Controls.Add(this.plStrategy);
			this.tpOrderModule.Location = new System.Drawing.Point(4, 22);
			this.tpOrderModule.Name = "tpOrderModule";
			this.tpOrderModule.Padding = new System.Windows.Forms.Padding(3);
			this.tpOrderModule.Size = new System.Drawing.Size(730, 460);
			this.tpOrderModule.TabIndex = 0;
			this.tpOrderModule.Text = "委託模組設定";
			this.tpOrderModule.UseVisualStyleBackColor=true;
			// 
			// tpStrikePrice
			// 
			this.tpStrikePrice.Location = new System.Drawing.Point(4, 22);
			this.tpStrikePrice.Name = "tpStrikePrice";
			this.tpStrikePrice.Padding = new System.Windows.Forms.Padding(3);
			this.tpStrikePrice.Size = new System.Drawing.Size(720, 424);
			this.tpStrikePrice.TabIndex = 1;
			this.tpStrikePrice.Text = "履約價設定";
			this.tpStrikePrice.UseVisualStyleBackColor=true;
			// 
			// tpSymbolGroup
			// 
			this.tpSymbolGroup.Location = new System.Drawing.Point(4, 22);
			this.tpSymbolGroup.Name = "tpSymbolGroup";
			this.tpSymbolGroup.Padding = new System.Windows.Forms.Padding(3);
			this.tpSymbolGroup.Size = new System.Drawing.Size(720, 424);
			this.tpSymbolGroup.TabIndex = 2;
			this.tpSymbolGroup.Text = "組合商品";
			this.tpSymbolGroup.UseVisualStyleBackColor=true;
			// 
			// tpAccGroup
			// 
			this.tpAccGroup.Location = new System.Drawing.Point(4, 22);
			this.tpAccGroup.Name = "tpAccGroup";
			this.tpAccGroup.Padding = new System.Windows.Forms.Padding(3);
			this.tpAccGroup.Size = new System.Drawing.Size(720, 424);
			this.tpAccGroup.TabIndex = 3;
			this.tpAccGroup.Text = "帳號群組";
			this.tpAccGroup.UseVisualStyleBackColor=true;
			// 
			// TradeStrategyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(734, 559);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.lklStopOrder);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(714, 500);
			this.Name = "TradeStrategyForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "委託參數設定";
			this.tabs.ResumeLayout(false);
			this.tpOrderModule.ResumeLayout(false);
			this.tpOrderModule.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.LinkLabel lklStopOrder;
		private System.Windows.Forms.Panel plStrategy;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TabPage tpOrderModule;
		private System.Windows.Forms.TabPage tpStrikePrice;
		private System.Windows.Forms.TabPage tpSymbolGroup;
		private System.Windows.Forms.TabPage tpAccGroup;
	}
}
