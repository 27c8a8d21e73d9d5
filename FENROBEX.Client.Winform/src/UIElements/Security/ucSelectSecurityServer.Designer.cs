namespace FENROBEX.Client.Winform.UIElements.Security
{
    partial class ucSelectSecurityServer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            this.grdServers = new DevExpress.XtraGrid.GridControl();
            this.gvServers = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvServers)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.grdServers);
            this.pnlFill.Location = new System.Drawing.Point(0, 32);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(347, 190);
            this.pnlFill.TabIndex = 0;
            // 
            // grdServers
            // 
            this.grdServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdServers.Location = new System.Drawing.Point(0, 0);
            this.grdServers.MainView = this.gvServers;
            this.grdServers.Name = "grdServers";
            this.grdServers.Size = new System.Drawing.Size(347, 187);
            this.grdServers.TabIndex = 0;
            this.grdServers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvServers});
            // 
            // gvServers
            // 
            this.gvServers.GridControl = this.grdServers;
            this.gvServers.Name = "gvServers";
            this.gvServers.OptionsCustomization.AllowColumnMoving = false;
            this.gvServers.OptionsCustomization.AllowFilter = false;
            this.gvServers.OptionsCustomization.AllowGroup = false;
            this.gvServers.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvServers.OptionsView.ShowGroupPanel = false;
            this.gvServers.OptionsView.ShowIndicator = false;
            this.gvServers.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gvServers_CustomUnboundColumnData);
            this.gvServers.Click += new System.EventHandler(this.gvServers_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Location = new System.Drawing.Point(10, 10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(309, 13);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Select remote Primary security server from currently added servers";
            // 
            // ucSelectSecurityServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlFill);
            this.Name = "ucSelectSecurityServer";
            this.Size = new System.Drawing.Size(347, 222);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvServers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraGrid.GridControl grdServers;
        private DevExpress.XtraGrid.Views.Grid.GridView gvServers;
        private DevExpress.XtraEditors.LabelControl lblTitle;
    }
}
