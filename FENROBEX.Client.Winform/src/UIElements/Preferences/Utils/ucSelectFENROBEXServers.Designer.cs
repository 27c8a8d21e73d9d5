namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
	partial class ucSelectFENROBEXServers
	{
		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Nettoyage des ressources utilisées.
		/// </summary>
		/// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants

		/// <summary> 
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.grdServersList = new DevExpress.XtraGrid.GridControl();
			this.gvServerList = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.lblDescription = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.grdServersList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvServerList)).BeginInit();
			this.SuspendLayout();
			// 
			// grdServersList
			// 
			this.grdServersList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grdServersList.Location = new System.Drawing.Point(0, 29);
			this.grdServersList.LookAndFeel.SkinName = "FENROBEXDefault";
			this.grdServersList.MainView = this.gvServerList;
			this.grdServersList.Name = "grdServersList";
			this.grdServersList.Size = new System.Drawing.Size(342, 268);
			this.grdServersList.TabIndex = 24;
			this.grdServersList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvServerList});
			// 
			// gvServerList
			// 
			this.gvServerList.Appearance.Empty.BackColor = System.Drawing.Color.Transparent;
			this.gvServerList.Appearance.Empty.Options.UseBackColor = true;
			this.gvServerList.Appearance.Row.BackColor = System.Drawing.Color.Transparent;
			this.gvServerList.Appearance.Row.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gvServerList.Appearance.Row.Options.UseBackColor = true;
			this.gvServerList.Appearance.Row.Options.UseFont = true;
			this.gvServerList.GridControl = this.grdServersList;
			this.gvServerList.Name = "gvServerList";
			this.gvServerList.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
			this.gvServerList.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
			this.gvServerList.OptionsCustomization.AllowColumnMoving = false;
			this.gvServerList.OptionsCustomization.AllowFilter = false;
			this.gvServerList.OptionsCustomization.AllowGroup = false;
			this.gvServerList.OptionsCustomization.AllowQuickHideColumns = false;
			this.gvServerList.OptionsNavigation.AutoFocusNewRow = true;
			this.gvServerList.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.gvServerList.OptionsView.ShowGroupPanel = false;
			this.gvServerList.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView1_CellValueChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDescription.Appearance.Options.UseFont = true;
			this.lblDescription.Location = new System.Drawing.Point(10, 10);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(293, 13);
			this.lblDescription.TabIndex = 23;
			this.lblDescription.Text = "You can modify / remove a server in the list or add a new one.";
			// 
			// ucSelectFENROBEXServers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.grdServersList);
			this.Controls.Add(this.lblDescription);
			this.Name = "ucSelectFENROBEXServers";
			this.Size = new System.Drawing.Size(342, 297);
			((System.ComponentModel.ISupportInitialize)(this.grdServersList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvServerList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

        private DevExpress.XtraGrid.GridControl grdServersList;
        private DevExpress.XtraGrid.Views.Grid.GridView gvServerList;
        private DevExpress.XtraEditors.LabelControl lblDescription;
	}
}
