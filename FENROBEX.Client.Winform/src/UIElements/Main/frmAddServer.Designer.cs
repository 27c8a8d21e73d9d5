namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmAddServer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.SimpleButton cmdAddServer;
        private ucAddServer ucAddServer1;
        private System.Windows.Forms.HelpProvider hlpAddServer;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdAddServer = new DevExpress.XtraEditors.SimpleButton();
            this.ucAddServer1 = new FENROBEX.Client.Winform.UIElements.Main.ucAddServer();
            this.hlpAddServer = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Controls.Add(this.cmdAddServer);
            this.grpButtons.Location = new System.Drawing.Point(0, 457);
            this.grpButtons.Size = new System.Drawing.Size(560, 52);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdAddServer, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(1835, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucAddServer1);
            this.pnlFormFill.Size = new System.Drawing.Size(560, 457);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(473, 17);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdAddServer
            // 
            this.cmdAddServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddServer.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddServer.Appearance.Options.UseFont = true;
            this.cmdAddServer.Location = new System.Drawing.Point(394, 17);
            this.cmdAddServer.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAddServer.Name = "cmdAddServer";
            this.cmdAddServer.Size = new System.Drawing.Size(75, 23);
            this.cmdAddServer.TabIndex = 5;
            this.cmdAddServer.Text = "Add Server";
            this.cmdAddServer.Click += new System.EventHandler(this.cmdAddServer_Click);
            // 
            // ucAddServer1
            // 
            this.ucAddServer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucAddServer1.Location = new System.Drawing.Point(2, 2);
            this.ucAddServer1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.ucAddServer1.Name = "ucAddServer1";
            this.ucAddServer1.Server = null;
            this.ucAddServer1.Size = new System.Drawing.Size(556, 453);
            this.ucAddServer1.TabIndex = 0;
            // 
            // frmAddServer
            // 
            this.AcceptButton = this.cmdAddServer;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(560, 509);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmAddServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Server";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmAddServer_KeyUp);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


    }
}
