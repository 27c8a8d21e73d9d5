namespace FENROBEX.Client.Winform.UIElements.Main {
    partial class ucCheckInstallPrerequisites {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            this.grdPrerequisites = new DevExpress.XtraGrid.GridControl();
            this.gvPrerequisites = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdPrerequisites)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvPrerequisites)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Location = new System.Drawing.Point(10, 10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(185, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Checking SQL 2008 R2 Prerequisites...";
            // 
            // pnlFill
            // 
            this.pnlFill.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.grdPrerequisites);
            this.pnlFill.Location = new System.Drawing.Point(10, 31);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(375, 136);
            this.pnlFill.TabIndex = 1;
            // 
            // grdPrerequisites
            // 
            this.grdPrerequisites.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdPrerequisites.Location = new System.Drawing.Point(0, 0);
            this.grdPrerequisites.MainView = this.gvPrerequisites;
            this.grdPrerequisites.Name = "grdPrerequisites";
            this.grdPrerequisites.Size = new System.Drawing.Size(375, 124);
            this.grdPrerequisites.TabIndex = 0;
            this.grdPrerequisites.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvPrerequisites});
            // 
            // gvPrerequisites
            // 
            this.gvPrerequisites.GridControl = this.grdPrerequisites;
            this.gvPrerequisites.Name = "gvPrerequisites";
            this.gvPrerequisites.OptionsView.ShowGroupPanel = false;
            // 
            // ucCheckInstallPrerequisites
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.lblTitle);
            this.Name = "ucCheckInstallPrerequisites";
            this.Size = new System.Drawing.Size(394, 167);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdPrerequisites)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvPrerequisites)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraGrid.GridControl grdPrerequisites;
        private DevExpress.XtraGrid.Views.Grid.GridView gvPrerequisites;

        #endregion
    }
}
