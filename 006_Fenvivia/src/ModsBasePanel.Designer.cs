using System.ComponentModel;
using System.Windows.Forms;

namespace Fenvivia
{
	public class ModsBasePanel : UserControl
	{
        private System.ComponentModel.IContainer components;
		protected Button btnDelMod;
		protected Button btnAddMod;
		protected ComboBox cbModName;
		protected Label lbModName;
		protected Panel plMod;
		protected Button btnImport;
		protected Button btnExport;
		protected string CurrentModName_;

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
			this.btnDelMod = new System.Windows.Forms.Button();
			this.btnAddMod = new System.Windows.Forms.Button();
			this.cbModName = new System.Windows.Forms.ComboBox();
			this.lbModName = new System.Windows.Forms.Label();
			this.plMod = new System.Windows.Forms.Panel();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnDelMod
			// 
			this.btnDelMod.Location = new System.Drawing.Point(325, 4);
			this.btnDelMod.Name = "btnDelMod";
			this.btnDelMod.Size = new System.Drawing.Size(47, 29);
			this.btnDelMod.TabIndex = 3;
			this.btnDelMod.Text = "刪除";
			// 
			// btnAddMod
			// 
			this.btnAddMod.Location = new System.Drawing.Point(273, 4);
			this.btnAddMod.Name = "btnAddMod";
			this.btnAddMod.Size = new System.Drawing.Size(47, 29);
			this.btnAddMod.TabIndex = 2;
			this.btnAddMod.Text = "新增";
			// 
			// cbModName
			// 
			this.cbModName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbModName.FormattingEnabled = true;
			this.cbModName.Location = new System.Drawing.Point(92, 8);
			this.cbModName.Name = "cbModName";
			this.cbModName.Size = new System.Drawing.Size(171, 20);
			this.cbModName.Sorted = true;
			this.cbModName.TabIndex = 1;
			// 
			// lbModName
			// 
			this.lbModName.Location = new System.Drawing.Point(0, 0);
			this.lbModName.Name = "lbModName";
			this.lbModName.Size = new System.Drawing.Size(94, 36);
			this.lbModName.TabIndex = 49;
			this.lbModName.Text = "模組名稱";
			this.lbModName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// plMod
			// 
			this.plMod.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.plMod.Location = new System.Drawing.Point(0, 39);
			this.plMod.Name = "plMod";
			this.plMod.Size = new System.Drawing.Size(540, 307);
			this.plMod.TabIndex = 57;
			// 
			// btnImport
			// 
			this.btnImport.Location = new System.Drawing.Point(394, 4);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(57, 29);
			this.btnImport.TabIndex = 3;
			this.btnImport.Text = "匯入...";
			// 
			// btnExport
			// 
			this.btnExport.Location = new System.Drawing.Point(457, 4);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(57, 29);
			this.btnExport.TabIndex = 3;
			this.btnExport.Text = "匯出...";
			// 
			// ModsBasePanel
			// 
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.btnDelMod);
			this.Controls.Add(this.btnAddMod);
			this.Controls.Add(this.cbModName);
			this.Controls.Add(this.plMod);
			this.Controls.Add(this.lbModName);
			this.Name = "ModsBasePanel";
			this.Size = new System.Drawing.Size(540, 346);
			this.ResumeLayout(false);

		}
		public ModsBasePanel()
		{
			InitializeComponent();
		}
	}
}
