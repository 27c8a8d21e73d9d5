namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    partial class ucSelectDevices
    {
        /// <summary> 
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new DevExpress.XtraEditors.LabelControl();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.grdDevicesList = new DevExpress.XtraGrid.GridControl();
            this.gvDevicesList = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.grdDevicesList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvDevicesList)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lblMessage.Location = new System.Drawing.Point(10, 32);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(12, 13);
            this.lblMessage.TabIndex = 8;
            this.lblMessage.Text = "...";
            this.lblMessage.Visible = false;
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(10, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(139, 13);
            this.lblDescription.TabIndex = 20;
            this.lblDescription.Text = "Select a device from the list...";
            // 
            // grdDevicesList
            // 
            this.grdDevicesList.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grdDevicesList.Location = new System.Drawing.Point(0, 29);
            this.grdDevicesList.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grdDevicesList.MainView = this.gvDevicesList;
            this.grdDevicesList.Name = "grdDevicesList";
            this.grdDevicesList.Size = new System.Drawing.Size(397, 276);
            this.grdDevicesList.TabIndex = 21;
            this.grdDevicesList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvDevicesList});
            this.grdDevicesList.Click += new System.EventHandler(this.grdDevicesList_AfterRowActivate);
            this.grdDevicesList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.grdDevicesList_KeyUp);
            // 
            // gvDevicesList
            // 
            this.gvDevicesList.Appearance.Empty.BackColor = System.Drawing.Color.Transparent;
            this.gvDevicesList.Appearance.Empty.Options.UseBackColor = true;
            this.gvDevicesList.Appearance.Row.BackColor = System.Drawing.Color.Transparent;
            this.gvDevicesList.Appearance.Row.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gvDevicesList.Appearance.Row.Options.UseBackColor = true;
            this.gvDevicesList.Appearance.Row.Options.UseFont = true;
            this.gvDevicesList.GridControl = this.grdDevicesList;
            this.gvDevicesList.Name = "gvDevicesList";
            this.gvDevicesList.OptionsBehavior.Editable = false;
            this.gvDevicesList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvDevicesList.OptionsSelection.MultiSelect = true;
            this.gvDevicesList.OptionsView.ShowGroupPanel = false;
            this.gvDevicesList.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedRow;
            this.gvDevicesList.DoubleClick += new System.EventHandler(this.grdDevicesList_DoubleClick);
            // 
            // ucSelectDevices
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grdDevicesList);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblMessage);
            this.Name = "ucSelectDevices";
            this.Size = new System.Drawing.Size(397, 305);
            ((System.ComponentModel.ISupportInitialize)(this.grdDevicesList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvDevicesList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblMessage;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraGrid.GridControl grdDevicesList;
        private DevExpress.XtraGrid.Views.Grid.GridView gvDevicesList;
    }
}
