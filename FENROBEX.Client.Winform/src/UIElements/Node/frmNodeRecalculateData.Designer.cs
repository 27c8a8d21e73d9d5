using FENROBEX.Server.Common;
namespace FENROBEX.Client.Winform.UIElements.Node
{
    partial class frmNodeRecalculateData
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private DevExpress.XtraEditors.SimpleButton cmdRecalculate;
        private ucNodeRecalculateData ucNodeRecalculateData1;
        private System.Windows.Forms.HelpProvider hlpNodeRecalculateData;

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
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.cmdRecalculate = new DevExpress.XtraEditors.SimpleButton();
            this.ucNodeRecalculateData1 = new FENROBEX.Client.Winform.UIElements.Node.ucNodeRecalculateData();
            this.hlpNodeRecalculateData = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Controls.Add(this.cmdRecalculate);
            this.grpButtons.Location = new System.Drawing.Point(0, 113);
            this.grpButtons.Size = new System.Drawing.Size(345, 51);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdRecalculate, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(533, 6);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucNodeRecalculateData1);
            this.pnlFormFill.Size = new System.Drawing.Size(345, 113);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(258, 16);
            this.cmdClose.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 2;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdRecalculate
            // 
            this.cmdRecalculate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRecalculate.Location = new System.Drawing.Point(177, 16);
            this.cmdRecalculate.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRecalculate.Name = "cmdRecalculate";
            this.cmdRecalculate.Size = new System.Drawing.Size(75, 23);
            this.cmdRecalculate.TabIndex = 1;
            this.cmdRecalculate.Text = "Recalculate";
            this.cmdRecalculate.TextChanged += new System.EventHandler(this.cmdRecalculate_TextChanged);
            this.cmdRecalculate.Click += new System.EventHandler(this.cmdRecalculate_Click);
            // 
            // ucNodeRecalculateData1
            // 
            this.ucNodeRecalculateData1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucNodeRecalculateData1.BackColor = System.Drawing.Color.Transparent;
            this.ucNodeRecalculateData1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucNodeRecalculateData1.IsLocallyChanged = false;
            this.ucNodeRecalculateData1.Location = new System.Drawing.Point(2, 2);
            this.ucNodeRecalculateData1.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.ucNodeRecalculateData1.Name = "ucNodeRecalculateData1";
            this.ucNodeRecalculateData1.Size = new System.Drawing.Size(341, 109);
            this.ucNodeRecalculateData1.TabIndex = 0;
            // 
            // frmNodeRecalculateData
            // 
            this.AcceptButton = this.cmdRecalculate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(345, 164);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(300, 178);
            this.Name = "frmNodeRecalculateData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Recalculate Node Data";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
