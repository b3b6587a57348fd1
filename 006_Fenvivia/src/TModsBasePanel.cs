/*
 * Generic base for panels that edit a named collection of mods. A combo box lists the names;
 * switching the selection saves the controls into the previous mod, then loads the new one through
 * the subclass's SaveCurrentSettingTo and LoadControlsFrom. AttachTo supplies the collection and
 * must come before the buttons are used.
 */
using System;
using System.Windows.Forms;

namespace Fenvivia
{
	public abstract class TModsBasePanel<TMod> : ModsBasePanel where TMod : Fenvivia.IMod
	{
		ModsBase0<TMod> Mods_;
		string Caption_;
		string Prompt_;

		public TModsBasePanel( string caption, string prompt ) : base()
		{
			Caption_ = caption;
			Prompt_ = prompt;

			btnAddMod.Click += new EventHandler( btnAddMod_Click );
			btnDelMod.Click += new EventHandler( btnDelMod_Click );

			btnImport.Click += new EventHandler( btnImport_Click );
			btnExport.Click += new EventHandler( btnExport_Click );

			cbModName.SelectedIndexChanged += new EventHandler( cbModName_SelectedIndexChanged );
		}

		private void cbModName_SelectedIndexChanged( object sender, EventArgs e )
		{
			// With nothing selected, the panel is disabled and the controls are loaded from a
			// default mod.
			if ( cbModName.SelectedItem == null )
			{
				btnDelMod.Enabled = false;
				plMod.Enabled = false;
				LoadControlsFromSetting( null );
				return;
			}

			btnDelMod.Enabled = true;
			plMod.Enabled = true;

			LoadControlsFromSetting( cbModName.SelectedItem.ToString() );
		}

		private void btnDelMod_Click( object sender, EventArgs e )
		{
			var S = Tools.DelComboBoxItem( cbModName, "刪除" + Caption_, Prompt_ );
			if ( S == null )
				return;

			// Removes from Mods_ only when the helper returns the deleted item.
			Mods_.Remove( S.ToString() );
		}

        private void btnAddMod_Click( object sender, EventArgs e )
		{
			Tools.AddComboBoxItem( cbModName, "新增" + Caption_, Prompt_, true );
		}

		private void btnImport_Click( object sender, EventArgs e )
		{
			// Import works on a clone, so a failed or cancelled import leaves Mods_ untouched.
			// Only on success is it copied back and the combo rebuilt.
			var mods = Mods_.Clone() as ModsBase0<TMod>;
			mods.AssignFrom( Mods_ );
			if ( Tools.ImportMods( mods, Caption_ ) )
			{
				Mods_.AssignFrom( mods );
				InitControls();
			}
		}

		private void btnExport_Click( object sender, EventArgs e )
		{
			// Saves first so the export includes unsaved edits.
			SaveCurrentSetting();
			Tools.ExportMods( Mods_, Caption_ );
		}

		private void InitControls()
		{
			// Cleared before the items, so any selection change raised while rebuilding cannot
			// save the controls into a mod of the new collection.
			CurrentModName_ = null;
			cbModName.Items.Clear();
			if ( Mods_.ModNames.Count > 0 )
			{
				string[] Items = new string[ Mods_.ModNames.Count ];
				Mods_.ModNames.CopyTo( Items, 0 );
				cbModName.Items.AddRange( Items );
				cbModName.SelectedIndex = 0;
			}
			else
			{
				// With no names no index is set and no event fires, so the handler is called
				// directly to disable and clear the panel.
				cbModName_SelectedIndexChanged( cbModName, EventArgs.Empty );
			}
		}

		public void AttachTo( ModsBase0<TMod> mods )
		{
			Mods_ = mods;
			InitControls();
		}

		public TMod SaveCurrentSetting()
		{
			// With no current name this returns default(TMod) and saves nothing.
			if ( string.IsNullOrEmpty( CurrentModName_ ) )
				return default( TMod );

			var mod = Mods_.Fetch( CurrentModName_ );
			SaveCurrentSettingTo( mod );
			return mod;
		}

		/// <summary>
		/// The save must run while CurrentModName_ still names the old mod; reversing the order
		/// would write the old controls into the new mod.
		/// </summary>
		void LoadControlsFromSetting( string modName )
		{
			// save 目前的設定
			SaveCurrentSetting();

			// 載入設定
			CurrentModName_ = modName;

			if ( string.IsNullOrEmpty( modName ) )
				LoadControlsFrom( default( TMod ) );
			else
				LoadControlsFrom( Mods_.Fetch( modName ) );
		}

		protected abstract void SaveCurrentSettingTo( TMod mod );
		protected abstract void LoadControlsFrom( TMod mod );
	}
}
