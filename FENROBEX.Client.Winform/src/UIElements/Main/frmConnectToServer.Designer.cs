namespace FENROBEX.Client.Winform.UIElements.Main {
    partial class frmConnectToServer {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.ucAddServerWithURL1 = new FENROBEX.Client.Winform.UIElements.Main.ucAddServerWithURL();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdConnect = new DevExpress.XtraEditors.SimpleButton();
            this.hpConnectToServer = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdConnect);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 64);
            this.grpButtons.Size = new System.Drawing.Size(384, 48);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdConnect, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(396, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucAddServerWithURL1);
            this.pnlFormFill.Size = new System.Drawing.Size(384, 64);
            // 
            // ucAddServerWithURL1
            // 
            this.ucAddServerWithURL1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucAddServerWithURL1.Location = new System.Drawing.Point(2, 2);
            this.ucAddServerWithURL1.Name = "ucAddServerWithURL1";
            this.ucAddServerWithURL1.Size = new System.Drawing.Size(380, 60);
            this.ucAddServerWithURL1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(297, 14);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdConnect
            // 
            this.cmdConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdConnect.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmdConnect.Appearance.Options.UseFont = true;
            this.cmdConnect.Location = new System.Drawing.Point(216, 14);
            this.cmdConnect.Name = "cmdConnect";
            this.cmdConnect.Size = new System.Drawing.Size(75, 23);
            this.cmdConnect.TabIndex = 2;
            this.cmdConnect.Text = "Connect";
            this.cmdConnect.Click += new System.EventHandler(this.cmdConnect_Click);
            // 
            // frmConnectToServer
            // 
            this.AcceptButton = this.cmdConnect;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(384, 112);
            this.HelpButton = true;
            this.Name = "frmConnectToServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connect to Server";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmConnectToServer_FormClosed);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucAddServerWithURL ucAddServerWithURL1;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.SimpleButton cmdConnect;
        private System.Windows.Forms.HelpProvider hpConnectToServer;
    }
}
