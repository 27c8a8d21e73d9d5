namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmInstallSQLExpress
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucInstallSQLExpress = new ucInstallSQLExpress();
            this.cmdInstall = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Controls.Add(this.cmdInstall);
            this.grpButtons.Location = new System.Drawing.Point(0, 100);
            this.grpButtons.Size = new System.Drawing.Size(463, 45);
            this.grpButtons.Controls.SetChildIndex(this.cmdInstall, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(571, 6);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucInstallSQLExpress);
            this.pnlFormFill.Size = new System.Drawing.Size(463, 100);
            // 
            // ucInstallSQLExpress
            // 
            this.ucInstallSQLExpress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucInstallSQLExpress.Location = new System.Drawing.Point(2, 2);
            this.ucInstallSQLExpress.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.ucInstallSQLExpress.Name = "ucInstallSQLExpress";
            this.ucInstallSQLExpress.Size = new System.Drawing.Size(459, 96);
            this.ucInstallSQLExpress.TabIndex = 0;
            this.ucInstallSQLExpress.eNotifyPathChanged += new ucInstallSQLExpress.NotifyPathChanged__delegate(this.ucInstallSQLExpress_eNotifyPathChanged);
            // 
            // cmdInstall
            // 
            this.cmdInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdInstall.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdInstall.Appearance.Options.UseFont = true;
            this.cmdInstall.Location = new System.Drawing.Point(297, 14);
            this.cmdInstall.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdInstall.Name = "cmdInstall";
            this.cmdInstall.Size = new System.Drawing.Size(75, 23);
            this.cmdInstall.TabIndex = 3;
            this.cmdInstall.Text = "Install";
            this.cmdInstall.TextChanged += new System.EventHandler(this.cmdInstall_TextChanged);
            this.cmdInstall.Click += new System.EventHandler(this.cmdInstall_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(376, 14);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // frmInstallSQLExpress
            // 
            this.AcceptButton = this.cmdInstall;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(463, 145);
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmInstallSQLExpress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SQL Express Installation";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucInstallSQLExpress ucInstallSQLExpress;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.SimpleButton cmdInstall;
    }
}
