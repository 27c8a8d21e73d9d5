namespace FENROBEX.Client.Winform.UIElements.Main {
	partial class ucMultiProgressNotifications {
		/// <summary> 
		/// Variable del diseñador necesaria.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Limpiar los recursos que se estén utilizando.
		/// </summary>
		/// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Código generado por el Diseñador de componentes

		/// <summary> 
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.contextMenuGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.grdProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			this.SuspendLayout();
			// 
			// grdProgress
			// 
			this.grdProgress.ContextMenuStrip = this.contextMenuGrid;
			this.grdProgress.LookAndFeel.SkinName = "FENROBEXDefault";
			// 
			// repositoryItemCheckEdit2
			// 
			repositoryItemCheckEdit2.AutoHeight = false;
			repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit1";
			this.grdProgress.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            repositoryItemCheckEdit2,
            this.repositoryItemCheckEdit1});
			this.grdProgress.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grdProgress_MouseUp);
			// 
			// gvProgress
			// 
			this.gvProgress.OptionsCustomization.AllowColumnMoving = false;
			this.gvProgress.OptionsCustomization.AllowFilter = false;
			this.gvProgress.OptionsCustomization.AllowSort = false;
			this.gvProgress.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gvProgress.OptionsView.ShowIndicator = false;
			this.gvProgress.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gvProgress_RowCellStyle);
			this.gvProgress.RowClick += new DevExpress.XtraGrid.Views.Grid.RowClickEventHandler(this.gvProgress_RowClick);
			this.gvProgress.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gvProgress_ShowingEditor);
			// 
			// lblTitle
			// 
			this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Appearance.Options.UseFont = true;
			// 
			// repositoryItemCheckEdit1
			// 
			this.repositoryItemCheckEdit1.AutoHeight = false;
			this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
			// 
			// contextMenuGrid
			// 
			this.contextMenuGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.contextMenuGrid.Name = "contextMenuGrid";
			this.contextMenuGrid.Size = new System.Drawing.Size(61, 4);
			// 
			// ucMultiProgressNotifications
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ucMultiProgressNotifications";
			this.Controls.SetChildIndex(this.grdProgress, 0);
			this.Controls.SetChildIndex(this.lblTitle, 0);
			((System.ComponentModel.ISupportInitialize)(this.grdProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuGrid;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
    }
}
