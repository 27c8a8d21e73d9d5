namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    partial class ucSecuritySettings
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpSecurity = new DevExpress.XtraEditors.GroupControl();
            this.lblHigh = new DevExpress.XtraEditors.LabelControl();
            this.lblMedium = new DevExpress.XtraEditors.LabelControl();
            this.lblLow = new DevExpress.XtraEditors.LabelControl();
            this.rgSecurityLevel = new DevExpress.XtraEditors.RadioGroup();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpSecurity)).BeginInit();
            this.grpSecurity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgSecurityLevel.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpSecurity
            // 
            this.grpSecurity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSecurity.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSecurity.Appearance.Options.UseFont = true;
            this.grpSecurity.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSecurity.AppearanceCaption.Options.UseFont = true;
            this.grpSecurity.Controls.Add(this.lblHigh);
            this.grpSecurity.Controls.Add(this.lblMedium);
            this.grpSecurity.Controls.Add(this.lblLow);
            this.grpSecurity.Controls.Add(this.rgSecurityLevel);
            this.grpSecurity.Controls.Add(this.lblDescription);
            this.grpSecurity.Location = new System.Drawing.Point(10, 3);
            this.grpSecurity.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpSecurity.LookAndFeel.UseWindowsXPTheme = true;
            this.grpSecurity.Name = "grpSecurity";
            this.grpSecurity.Size = new System.Drawing.Size(353, 183);
            this.grpSecurity.TabIndex = 115;
            this.grpSecurity.Text = "Security";
            // 
            // lblHigh
            // 
            this.lblHigh.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHigh.Appearance.Options.UseFont = true;
            this.lblHigh.Location = new System.Drawing.Point(43, 121);
            this.lblHigh.Name = "lblHigh";
            this.lblHigh.Size = new System.Drawing.Size(29, 17);
            this.lblHigh.TabIndex = 125;
            this.lblHigh.Text = "High";
            // 
            // lblMedium
            // 
            this.lblMedium.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMedium.Appearance.Options.UseFont = true;
            this.lblMedium.Location = new System.Drawing.Point(43, 98);
            this.lblMedium.Name = "lblMedium";
            this.lblMedium.Size = new System.Drawing.Size(49, 17);
            this.lblMedium.TabIndex = 124;
            this.lblMedium.Text = "Medium";
            // 
            // lblLow
            // 
            this.lblLow.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLow.Appearance.Options.UseFont = true;
            this.lblLow.Location = new System.Drawing.Point(43, 75);
            this.lblLow.Name = "lblLow";
            this.lblLow.Size = new System.Drawing.Size(25, 17);
            this.lblLow.TabIndex = 123;
            this.lblLow.Text = "Low";
            // 
            // rgSecurityLevel
            // 
            this.rgSecurityLevel.EditValue = 0;
            this.rgSecurityLevel.Location = new System.Drawing.Point(13, 66);
            this.rgSecurityLevel.Name = "rgSecurityLevel";
            this.rgSecurityLevel.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgSecurityLevel.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rgSecurityLevel.Properties.Appearance.Options.UseBackColor = true;
            this.rgSecurityLevel.Properties.Appearance.Options.UseFont = true;
            this.rgSecurityLevel.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgSecurityLevel.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, ""),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, ""),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(2, "")});
            this.rgSecurityLevel.Size = new System.Drawing.Size(18, 79);
            this.rgSecurityLevel.TabIndex = 122;
            this.rgSecurityLevel.SelectedIndexChanged += new System.EventHandler(this.rgSecurityLevel_SelectedIndexChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDescription.Location = new System.Drawing.Point(15, 22);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(331, 17);
            this.lblDescription.TabIndex = 121;
            this.lblDescription.Text = "Define the security level for SSL (Https):";
            // 
            // ucSecuritySettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpSecurity);
            this.Name = "ucSecuritySettings";
            this.Size = new System.Drawing.Size(375, 260);
            ((System.ComponentModel.ISupportInitialize)(this.grpSecurity)).EndInit();
            this.grpSecurity.ResumeLayout(false);
            this.grpSecurity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgSecurityLevel.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpSecurity;
        private DevExpress.XtraEditors.RadioGroup rgSecurityLevel;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.LabelControl lblHigh;
        private DevExpress.XtraEditors.LabelControl lblMedium;
        private DevExpress.XtraEditors.LabelControl lblLow;
    }
}
