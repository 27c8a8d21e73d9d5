namespace FENROBEX.Client.Winform
{
    partial class frmModalFormBase
    {
        protected System.Windows.Forms.Panel grpButtons;
        protected DevExpress.XtraEditors.GroupControl grpButtonsDivider;
        protected DevExpress.XtraEditors.PanelControl pnlFormFill;

		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
			this.grpButtons = new System.Windows.Forms.Panel();
			this.grpButtonsDivider = new DevExpress.XtraEditors.GroupControl();
			this.pnlFormFill = new DevExpress.XtraEditors.PanelControl();
			this.grpButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
			this.SuspendLayout();
			// 
			// grpButtons
			// 
			this.grpButtons.BackColor = System.Drawing.SystemColors.Control;
			this.grpButtons.Controls.Add(this.grpButtonsDivider);
			this.grpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.grpButtons.Location = new System.Drawing.Point(0, 182);
			this.grpButtons.Name = "grpButtons";
			this.grpButtons.Size = new System.Drawing.Size(370, 58);
			this.grpButtons.TabIndex = 0;
			// 
			// grpButtonsDivider
			// 
			this.grpButtonsDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
			this.grpButtonsDivider.Location = new System.Drawing.Point(-1, 3);
			this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
			this.grpButtonsDivider.Name = "grpButtonsDivider";
			this.grpButtonsDivider.ShowCaption = false;
			this.grpButtonsDivider.Size = new System.Drawing.Size(382, 5);
			this.grpButtonsDivider.TabIndex = 0;
			// 
			// pnlFormFill
			// 
			this.pnlFormFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFormFill.Location = new System.Drawing.Point(0, 0);
			this.pnlFormFill.Name = "pnlFormFill";
			this.pnlFormFill.Size = new System.Drawing.Size(370, 182);
			this.pnlFormFill.TabIndex = 1;
			// 
			// frmModalFormBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(370, 240);
			this.Controls.Add(this.pnlFormFill);
			this.Controls.Add(this.grpButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(250, 34);
			this.Name = "frmModalFormBase";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.grpButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
			this.ResumeLayout(false);

        }
        #endregion
    }
}
