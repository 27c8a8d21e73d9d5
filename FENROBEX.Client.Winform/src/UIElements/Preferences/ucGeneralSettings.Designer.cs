namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    partial class ucGeneralSettings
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
            this.grpGeneral = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cmdDefaultSettings = new DevExpress.XtraEditors.SimpleButton();
            this.lblDefaultSettings = new DevExpress.XtraEditors.LabelControl();
            this.chkHideSplashScreen = new DevExpress.XtraEditors.CheckEdit();
            this.lblHideSplashScreen = new DevExpress.XtraEditors.LabelControl();
            this.chkMinimizeToTray = new DevExpress.XtraEditors.CheckEdit();
            this.lblMinimizeToTray = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpGeneral)).BeginInit();
            this.grpGeneral.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkHideSplashScreen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMinimizeToTray.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpGeneral
            // 
            this.grpGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpGeneral.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpGeneral.Appearance.Options.UseFont = true;
            this.grpGeneral.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpGeneral.AppearanceCaption.Options.UseFont = true;
            this.grpGeneral.Controls.Add(this.tableLayoutPanel1);
            this.grpGeneral.Controls.Add(this.chkHideSplashScreen);
            this.grpGeneral.Controls.Add(this.lblHideSplashScreen);
            this.grpGeneral.Controls.Add(this.chkMinimizeToTray);
            this.grpGeneral.Controls.Add(this.lblMinimizeToTray);
            this.grpGeneral.Location = new System.Drawing.Point(10, 3);
            this.grpGeneral.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpGeneral.LookAndFeel.UseWindowsXPTheme = true;
            this.grpGeneral.Name = "grpGeneral";
            this.grpGeneral.Size = new System.Drawing.Size(333, 108);
            this.grpGeneral.TabIndex = 114;
            this.grpGeneral.Text = "General";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cmdDefaultSettings, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDefaultSettings, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(313, 28);
            this.tableLayoutPanel1.TabIndex = 115;
            // 
            // cmdDefaultSettings
            // 
            this.cmdDefaultSettings.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdDefaultSettings.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDefaultSettings.Appearance.Options.UseFont = true;
            this.cmdDefaultSettings.Location = new System.Drawing.Point(114, 3);
            this.cmdDefaultSettings.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdDefaultSettings.Name = "cmdDefaultSettings";
            this.cmdDefaultSettings.Size = new System.Drawing.Size(75, 23);
            this.cmdDefaultSettings.TabIndex = 1;
            this.cmdDefaultSettings.Text = "Load";
            this.cmdDefaultSettings.Click += new System.EventHandler(this.cmdDefaultSettings_Click);
            // 
            // lblDefaultSettings
            // 
            this.lblDefaultSettings.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDefaultSettings.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDefaultSettings.Appearance.Options.UseFont = true;
            this.lblDefaultSettings.Location = new System.Drawing.Point(3, 8);
            this.lblDefaultSettings.Name = "lblDefaultSettings";
            this.lblDefaultSettings.Size = new System.Drawing.Size(105, 13);
            this.lblDefaultSettings.TabIndex = 0;
            this.lblDefaultSettings.Text = "Reset default settings:";
            // 
            // chkHideSplashScreen
            // 
            this.chkHideSplashScreen.Location = new System.Drawing.Point(13, 81);
            this.chkHideSplashScreen.Name = "chkHideSplashScreen";
            this.chkHideSplashScreen.Properties.Caption = "";
            this.chkHideSplashScreen.Size = new System.Drawing.Size(18, 19);
            this.chkHideSplashScreen.TabIndex = 120;
            this.chkHideSplashScreen.CheckedChanged += new System.EventHandler(this.chkHideSplashScreen_CheckedChanged);
            // 
            // lblHideSplashScreen
            // 
            this.lblHideSplashScreen.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHideSplashScreen.Appearance.Options.UseFont = true;
            this.lblHideSplashScreen.Location = new System.Drawing.Point(37, 84);
            this.lblHideSplashScreen.Name = "lblHideSplashScreen";
            this.lblHideSplashScreen.Size = new System.Drawing.Size(90, 13);
            this.lblHideSplashScreen.TabIndex = 119;
            this.lblHideSplashScreen.Text = "Hide splash screen";
            // 
            // chkMinimizeToTray
            // 
            this.chkMinimizeToTray.Location = new System.Drawing.Point(13, 57);
            this.chkMinimizeToTray.Name = "chkMinimizeToTray";
            this.chkMinimizeToTray.Properties.Caption = "";
            this.chkMinimizeToTray.Size = new System.Drawing.Size(18, 19);
            this.chkMinimizeToTray.TabIndex = 118;
            this.chkMinimizeToTray.CheckedChanged += new System.EventHandler(this.chkMinimizeToTray_CheckedChanged);
            // 
            // lblMinimizeToTray
            // 
            this.lblMinimizeToTray.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMinimizeToTray.Appearance.Options.UseFont = true;
            this.lblMinimizeToTray.Location = new System.Drawing.Point(37, 60);
            this.lblMinimizeToTray.Name = "lblMinimizeToTray";
            this.lblMinimizeToTray.Size = new System.Drawing.Size(107, 13);
            this.lblMinimizeToTray.TabIndex = 117;
            this.lblMinimizeToTray.Text = "Minimize to system tray";
            // 
            // ucGeneralSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpGeneral);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "ucGeneralSettings";
            this.Size = new System.Drawing.Size(352, 243);
            ((System.ComponentModel.ISupportInitialize)(this.grpGeneral)).EndInit();
            this.grpGeneral.ResumeLayout(false);
            this.grpGeneral.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkHideSplashScreen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMinimizeToTray.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpGeneral;
        private DevExpress.XtraEditors.LabelControl lblDefaultSettings;
        private DevExpress.XtraEditors.SimpleButton cmdDefaultSettings;
        private DevExpress.XtraEditors.CheckEdit chkMinimizeToTray;
        private DevExpress.XtraEditors.LabelControl lblMinimizeToTray;
        private DevExpress.XtraEditors.CheckEdit chkHideSplashScreen;
        private DevExpress.XtraEditors.LabelControl lblHideSplashScreen;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
