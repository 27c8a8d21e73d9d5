namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmMultiProgressServers
    {
        private System.ComponentModel.IContainer components = null;
        private ucMultiProgressServers ucMultiProgressServers1;
        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private DevExpress.XtraEditors.SimpleButton cmdReset;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.ucMultiProgressServers1 = new FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressServers();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.cmdReset = new DevExpress.XtraEditors.SimpleButton();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdReset);
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Location = new System.Drawing.Point(0, 330);
            this.grpButtons.Size = new System.Drawing.Size(551, 54);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdReset, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(563, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucMultiProgressServers1);
            this.pnlFormFill.Size = new System.Drawing.Size(551, 330);
            // 
            // ucMultiProgressServers1
            // 
            this.ucMultiProgressServers1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMultiProgressServers1.GridCaption = "Check the components you wish to reset.";
            this.ucMultiProgressServers1.HideTitle = true;
            this.ucMultiProgressServers1.Location = new System.Drawing.Point(2, 2);
            this.ucMultiProgressServers1.Name = "ucMultiProgressServers1";
            this.ucMultiProgressServers1.Server = null;
            this.ucMultiProgressServers1.PQZIPFilter = ucPQZIPViewer.Filter.All;
            this.ucMultiProgressServers1.ShowGroupPanelText = true;
            this.ucMultiProgressServers1.Size = new System.Drawing.Size(547, 326);
            this.ucMultiProgressServers1.TabIndex = 0;
            this.ucMultiProgressServers1.Title = "Progress";
            this.ucMultiProgressServers1.TotalResults = 0;
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(464, 19);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdReset
            // 
            this.cmdReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdReset.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdReset.Appearance.Options.UseFont = true;
            this.cmdReset.Location = new System.Drawing.Point(383, 19);
            this.cmdReset.Name = "cmdReset";
            this.cmdReset.Size = new System.Drawing.Size(75, 23);
            this.cmdReset.TabIndex = 2;
            this.cmdReset.Text = "Reset";
            this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
            // 
            // frmMultiProgressServers
            // 
            this.AcceptButton = this.cmdReset;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(551, 384);
            this.Name = "frmMultiProgressServers";
            this.Text = "Servers operations";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
