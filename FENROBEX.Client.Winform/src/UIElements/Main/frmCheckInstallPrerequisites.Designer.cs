namespace FENROBEX.Client.Winform.UIElements.Main {
    partial class frmCheckInstallPrerequisites {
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
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.ucCheckInstallPrerequisites1 = new FENROBEX.Client.Winform.UIElements.Main.ucCheckInstallPrerequisites();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Location = new System.Drawing.Point(0, 173);
            this.grpButtons.Size = new System.Drawing.Size(452, 52);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(464, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucCheckInstallPrerequisites1);
            this.pnlFormFill.Size = new System.Drawing.Size(452, 173);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.Location = new System.Drawing.Point(365, 17);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // ucCheckInstallPrerequisites1
            // 
            this.ucCheckInstallPrerequisites1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucCheckInstallPrerequisites1.Location = new System.Drawing.Point(2, 2);
            this.ucCheckInstallPrerequisites1.Name = "ucCheckInstallPrerequisites1";
            this.ucCheckInstallPrerequisites1.Size = new System.Drawing.Size(448, 169);
            this.ucCheckInstallPrerequisites1.TabIndex = 0;
            // 
            // frmCheckInstallPrerequisites
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(452, 225);
            this.MinimumSize = new System.Drawing.Size(250, 36);
            this.Name = "frmCheckInstallPrerequisites";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Check Install Prerequisites";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private ucCheckInstallPrerequisites ucCheckInstallPrerequisites1;
    }
}
