namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucAddFactor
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.grpFactorSettings = new DevExpress.XtraEditors.GroupControl();
            this.lblTimeRangeInstructions = new DevExpress.XtraEditors.LabelControl();
            this.ucStartEndDateTime1 = new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime();
            this.grdParameters = new DevExpress.XtraGrid.GridControl();
            this.gvParameters = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblDesc = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpFactorSettings)).BeginInit();
            this.grpFactorSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // grpFactorSettings
            // 
            this.grpFactorSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFactorSettings.Controls.Add(this.lblTimeRangeInstructions);
            this.grpFactorSettings.Controls.Add(this.ucStartEndDateTime1);
            this.grpFactorSettings.Controls.Add(this.grdParameters);
            this.grpFactorSettings.Controls.Add(this.lblDesc);
            this.grpFactorSettings.Location = new System.Drawing.Point(5, 4);
            this.grpFactorSettings.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpFactorSettings.LookAndFeel.UseWindowsXPTheme = true;
            this.grpFactorSettings.Name = "grpFactorSettings";
            this.grpFactorSettings.Size = new System.Drawing.Size(393, 389);
            this.grpFactorSettings.TabIndex = 0;
            this.grpFactorSettings.Text = "Factor Settings";
            // 
            // lblTimeRangeInstructions
            // 
            this.lblTimeRangeInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeRangeInstructions.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTimeRangeInstructions.Appearance.Options.UseFont = true;
            this.lblTimeRangeInstructions.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblTimeRangeInstructions.Location = new System.Drawing.Point(15, 55);
            this.lblTimeRangeInstructions.Name = "lblTimeRangeInstructions";
            this.lblTimeRangeInstructions.Size = new System.Drawing.Size(371, 34);
            this.lblTimeRangeInstructions.TabIndex = 8;
            this.lblTimeRangeInstructions.Text = "Define the time period for the binary data which will be multiplied by the chosen factor.";
            // 
            // ucStartEndDateTime1
            // 
            this.ucStartEndDateTime1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ucStartEndDateTime1.EndDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.EndDateTimeLabel = "End date and time:";
            this.ucStartEndDateTime1.GroupControlText = "";
            this.ucStartEndDateTime1.Location = new System.Drawing.Point(15, 87);
            this.ucStartEndDateTime1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ucStartEndDateTime1.Name = "ucStartEndDateTime1";
            this.ucStartEndDateTime1.Size = new System.Drawing.Size(364, 69);
            this.ucStartEndDateTime1.StartDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.StartDateTimeLabel = "Start date and time:";
            this.ucStartEndDateTime1.TabIndex = 7;
            // 
            // grdParameters
            // 
            this.grdParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdParameters.Location = new System.Drawing.Point(15, 163);
            this.grdParameters.MainView = this.gvParameters;
            this.grdParameters.Name = "grdParameters";
            this.grdParameters.Size = new System.Drawing.Size(364, 216);
            this.grdParameters.TabIndex = 6;
            this.grdParameters.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvParameters});
            // 
            // gvParameters
            // 
            this.gvParameters.GridControl = this.grdParameters;
            this.gvParameters.Name = "gvParameters";
            this.gvParameters.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvParameters.OptionsView.ShowGroupPanel = false;
            this.gvParameters.OptionsView.ShowIndicator = false;
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDesc.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.Appearance.Options.UseFont = true;
            this.lblDesc.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDesc.Location = new System.Drawing.Point(15, 23);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(371, 34);
            this.lblDesc.TabIndex = 5;
            this.lblDesc.Text = "This operation will multiply the binary data of the selected parameters listed below by a chosen factor.";
            // 
            // ucAddFactor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpFactorSettings);
            this.Name = "ucAddFactor";
            this.Size = new System.Drawing.Size(403, 396);
            ((System.ComponentModel.ISupportInitialize)(this.grpFactorSettings)).EndInit();
            this.grpFactorSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvParameters)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpFactorSettings;
        private DevExpress.XtraEditors.LabelControl lblDesc;
        private DevExpress.XtraGrid.GridControl grdParameters;
        private DevExpress.XtraGrid.Views.Grid.GridView gvParameters;
        private DevExpress.XtraEditors.LabelControl lblTimeRangeInstructions;
        private FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime ucStartEndDateTime1;
    }
}
