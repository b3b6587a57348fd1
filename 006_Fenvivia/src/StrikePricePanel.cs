/*
 * Edits a StrikePriceMod, made of a one-column grid of strike prices plus a multiplier, through
 * the base panel's load and save hooks. A test area saves the current edits, then resolves a typed
 * price shifted by a number of steps with mod.Find and shows the result and mod.ToTwNormal's
 * output.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Fenvivia
{
	public class StrikePricePanel : TModsBasePanel<StrikePriceMod>
	{
		private IContainer components = null;
		private DataGridView dgvStrikePrice;
		private DataGridViewTextBoxColumn colStrikePrice;
		private Label lbInfo;
		private Label lbMul;
		private NumericUpDown edMul;
		private Label lbTestPrice;
		private GroupBox gbTestArea;
		private TextBox edTestPrice;
		private Label lbTestResult;
		private Button btnTestPrice;
		private NumericUpDown edTestStep;
		private Label lbTestStep;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			dgvStrikePrice = new DataGridView();
			colStrikePrice = new DataGridViewTextBoxColumn();
			lbInfo = new Label();
			lbMul = new Label();
			edMul = new NumericUpDown();
			lbTestPrice = new Label();
			gbTestArea = new GroupBox();
			edTestPrice = new TextBox();
			edTestStep = new NumericUpDown();
			lbTestResult = new Label();
			lbTestStep = new Label();
			btnTestPrice = new Button();
			plMod.SuspendLayout();
			( (ISupportInitialize)dgvStrikePrice ).BeginInit();
			( (ISupportInitialize)edMul ).BeginInit();
			gbTestArea.SuspendLayout();
			( (ISupportInitialize)edTestStep ).BeginInit();
			SuspendLayout();

			lbModName.Text = "履約價";

			plMod.Controls.Add( dgvStrikePrice );
			plMod.Controls.Add( lbInfo );
			plMod.Controls.Add( lbMul );
			plMod.Controls.Add( edMul );
			plMod.Controls.Add( gbTestArea );

			dgvStrikePrice.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			dgvStrikePrice.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgvStrikePrice.Columns.AddRange( new DataGridViewColumn[] { colStrikePrice } );
			dgvStrikePrice.Location = new Point( 9, 3 );
			dgvStrikePrice.Name = "dgvStrikePrice";
			dgvStrikePrice.RowHeadersWidth = 25;
			dgvStrikePrice.RowTemplate.Height = 24;
			dgvStrikePrice.Size = new Size( 229, 301 );
			dgvStrikePrice.TabIndex = 53;
			dgvStrikePrice.CellEndEdit += new DataGridViewCellEventHandler( dgvStrikePrice_CellEndEdit );

			colStrikePrice.Frozen = true;
			colStrikePrice.HeaderText = "履約價";
			colStrikePrice.Name = "colStrikePrice";
			colStrikePrice.Width = 120;

			lbInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbInfo.AutoSize = true;
			lbInfo.Location = new Point( 246, 21 );
			lbInfo.Name = "lbInfo";
			lbInfo.Size = new Size( 238, 60 );
			lbInfo.TabIndex = 54;
			lbInfo.Text = "部分券商要求: 選擇權交易時的 [交易商品ID]\r\n使用 [交易所商品格式]\r\n例如: 櫃買權, 履約價 = 107.5, 八月買權\r\n商品ID為: GTO01075H0\r\n此時 [交易所格式乘數] 請輸入 10";

			lbMul.AutoSize = true;
			lbMul.Location = new Point( 249, 109 );
			lbMul.Name = "lbMul";
			lbMul.Size = new Size( 92, 12 );
			lbMul.TabIndex = 49;
			lbMul.Text = "期交所格式乘數:";

			edMul.Location = new Point( 343, 105 );
			edMul.Maximum = 10000;
			edMul.Minimum = 1;
			edMul.Name = "edMul";
			edMul.Size = new Size( 72, 22 );
			edMul.TabIndex = 55;
			edMul.Value = 1;

			lbTestPrice.AutoSize = true;
			lbTestPrice.Location = new Point( 6, 18 );
			lbTestPrice.Name = "lbTestPrice";
			lbTestPrice.Size = new Size( 68, 12 );
			lbTestPrice.TabIndex = 49;
			lbTestPrice.Text = "委託觸發價:";

			gbTestArea.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbTestArea.Controls.Add( edTestPrice );
			gbTestArea.Controls.Add( edTestStep );
			gbTestArea.Controls.Add( lbTestResult );
			gbTestArea.Controls.Add( lbTestStep );
			gbTestArea.Controls.Add( lbTestPrice );
			gbTestArea.Controls.Add( btnTestPrice );
			gbTestArea.Location = new Point( 251, 161 );
			gbTestArea.Name = "gbTestArea";
			gbTestArea.Size = new Size( 267, 143 );
			gbTestArea.TabIndex = 56;
			gbTestArea.TabStop = false;
			gbTestArea.Text = "履約價測試區";

			edTestPrice.Location = new Point( 80, 15 );
			edTestPrice.Name = "edTestPrice";
			edTestPrice.Size = new Size( 123, 22 );
			edTestPrice.TabIndex = 50;

			edTestStep.Location = new Point( 80, 39 );
			edTestStep.Minimum = -100;
			edTestStep.Name = "edTestStep";
			edTestStep.Size = new Size( 72, 22 );
			edTestStep.TabIndex = 55;

			lbTestResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbTestResult.Location = new Point( 6, 69 );
			lbTestResult.Name = "lbTestResult";
			lbTestResult.Size = new Size( 244, 64 );
			lbTestResult.TabIndex = 49;

			lbTestStep.AutoSize = true;
			lbTestStep.Location = new Point( 6, 42 );
			lbTestStep.Name = "lbTestStep";
			lbTestStep.Size = new Size( 54, 12 );
			lbTestStep.TabIndex = 49;
			lbTestStep.Text = "+ / - 檔數:";

			btnTestPrice.Location = new Point( 156, 39 );
			btnTestPrice.Name = "btnTestPrice";
			btnTestPrice.Size = new Size( 47, 23 );
			btnTestPrice.TabIndex = 51;
			btnTestPrice.Text = "測試";
			btnTestPrice.Click += new EventHandler( btnTestPrice_Click );

			Name = "StrikePricePanel";
			plMod.ResumeLayout( false );
			plMod.PerformLayout();
			( (ISupportInitialize)dgvStrikePrice ).EndInit();
			( (ISupportInitialize)edMul ).EndInit();
			gbTestArea.ResumeLayout( false );
			gbTestArea.PerformLayout();
			( (ISupportInitialize)edTestStep ).EndInit();
			ResumeLayout( false );
		}

		public StrikePricePanel() : base( "選擇權履約價設定", "選擇權履約價名稱" )
		{
			InitializeComponent();
		}

		/// <summary>
		/// Empty or zero cells, such as the grid's new-row line, are skipped. The mod is then
		/// cleared and refilled, so deleted rows disappear.
		/// </summary>
		protected override void SaveCurrentSettingTo( StrikePriceMod mod )
		{
			List<double> list = new List<double>();
			foreach ( DataGridViewRow row in dgvStrikePrice.Rows )
			{
				var item = row.Cells[ 0 ].Value;
				if ( item == null ) continue;
				if ( (double)item == 0 ) continue;

				list.Add( (double)item );
			}

			mod.Mul = (int)edMul.Value;

			mod.Clear();
			mod.AddRange( list );
		}

		protected override void LoadControlsFrom( StrikePriceMod mod )
		{
			dgvStrikePrice.Rows.Clear();
			if ( mod == null )
				return;

			// Fills the array back to front: idx is decremented before use, so with Count 3 it
			// writes 2, 1, 0, and the grid keeps the mod's order.
			int idx = mod.Count;
			DataGridViewRow[] rows = new DataGridViewRow[ mod.Count ];
			while ( idx > 0 )
			{
				rows[ --idx ] = new DataGridViewRow();
				rows[ idx ].CreateCells( dgvStrikePrice, mod[ idx ] );
			}

			// Clamps Mul to the control's 1 to 10000 range, because assigning an out-of-range
			// NumericUpDown value throws.
			edMul.Value = mod.Mul < edMul.Minimum ? edMul.Minimum : mod.Mul > edMul.Maximum ? edMul.Maximum : mod.Mul;

			dgvStrikePrice.Rows.AddRange( rows );
		}

		private void btnTestPrice_Click( object sender, EventArgs e )
		{
			// Saving first lets the test use unsaved grid edits. With no mod selected, nothing
			// happens.
			StrikePriceMod mod = SaveCurrentSetting();
			if ( mod == null )
				return;

			double price;
			if ( double.TryParse( edTestPrice.Text, out price ) == false )
			{
				lbTestResult.Text = string.Format( "價格輸入錯誤 [{0}], 無法轉成正確的價格", edTestPrice.Text );
				return;
			}

			string msg;
			double newPrice = price;

			msg = string.Format( "{0} = {1}\n{2} = {3}\n", lbTestPrice.Text, price, lbTestStep.Text, (int)edTestStep.Value );
			// Find may rewrite newPrice through ref; on failure only the error line is shown.
			if ( mod.Find( ref newPrice, (int)edTestStep.Value ) )
			{
				msg += string.Format( "實際使用的履約價 = {0}\n交易所格式商品ID = {1}", newPrice, mod.ToTwNormal( newPrice ) );
			}
			else
			{
				msg += string.Format( "無法取得正確履約價!!" );
			}

			lbTestResult.Text = msg;
		}

		private void dgvStrikePrice_CellEndEdit( object sender, DataGridViewCellEventArgs e )
		{
			Tools.SetCellValue<double>( dgvStrikePrice, e, false );
		}
	}
}
