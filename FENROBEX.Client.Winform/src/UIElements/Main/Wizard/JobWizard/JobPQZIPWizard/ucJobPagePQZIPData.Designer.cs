namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQZIPWizard
{
    partial class ucJobPagePQZIPData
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
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.cmdBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.txtPQZIPExportPath = new DevExpress.XtraEditors.TextEdit();
            this.lblPath = new DevExpress.XtraEditors.LabelControl();
            this.grpParameters = new DevExpress.XtraEditors.GroupControl();
            this.chkCompliance = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterDigitalIO = new DevExpress.XtraEditors.CheckEdit();
            this.chkTemperature = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterIN = new DevExpress.XtraEditors.CheckEdit();
            this.chkFlickering = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterI3 = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnergy = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterI2 = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterI1 = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterVN = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterV3 = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterV2 = new DevExpress.XtraEditors.CheckEdit();
            this.chkParameterV1 = new DevExpress.XtraEditors.CheckEdit();
            this.grpEvents = new DevExpress.XtraEditors.GroupControl();
            this.chkSystemEvents = new DevExpress.XtraEditors.CheckEdit();
            this.chkPQEvents = new DevExpress.XtraEditors.CheckEdit();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPQZIPExportPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpParameters)).BeginInit();
            this.grpParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCompliance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterDigitalIO.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperature.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterIN.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickering.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterVN.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpEvents)).BeginInit();
            this.grpEvents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSystemEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvents.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.grpEvents);
            this.pnlFill.Controls.Add(this.grpParameters);
            this.pnlFill.Controls.Add(this.cmdBrowse);
            this.pnlFill.Controls.Add(this.txtPQZIPExportPath);
            this.pnlFill.Controls.Add(this.lblPath);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 351);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(209, 16);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Define the data for the PQZIP report";
            // 
            // cmdBrowse
            // 
            this.cmdBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBrowse.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmdBrowse.Appearance.Options.UseFont = true;
            this.cmdBrowse.Location = new System.Drawing.Point(387, 79);
            this.cmdBrowse.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdBrowse.Name = "cmdBrowse";
            this.cmdBrowse.Size = new System.Drawing.Size(23, 23);
            this.cmdBrowse.TabIndex = 40;
            this.cmdBrowse.Text = "...";
            this.cmdBrowse.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // txtPQZIPExportPath
            // 
            this.txtPQZIPExportPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPQZIPExportPath.Location = new System.Drawing.Point(42, 80);
            this.txtPQZIPExportPath.Name = "txtPQZIPExportPath";
            this.txtPQZIPExportPath.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtPQZIPExportPath.Properties.Appearance.Options.UseFont = true;
            this.txtPQZIPExportPath.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtPQZIPExportPath.Size = new System.Drawing.Size(341, 19);
            this.txtPQZIPExportPath.TabIndex = 39;
            // 
            // lblPath
            // 
            this.lblPath.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblPath.Appearance.Options.UseFont = true;
            this.lblPath.Location = new System.Drawing.Point(42, 61);
            this.lblPath.LookAndFeel.SkinName = "FENROBEXDefault";
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(182, 13);
            this.lblPath.TabIndex = 41;
            this.lblPath.Text = "Path of exported file (without filename):";
            // 
            // grpParameters
            // 
            this.grpParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpParameters.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grpParameters.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grpParameters.Appearance.Options.UseBackColor = true;
            this.grpParameters.Appearance.Options.UseFont = true;
            this.grpParameters.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.grpParameters.Controls.Add(this.chkCompliance);
            this.grpParameters.Controls.Add(this.chkParameterDigitalIO);
            this.grpParameters.Controls.Add(this.chkTemperature);
            this.grpParameters.Controls.Add(this.chkParameterIN);
            this.grpParameters.Controls.Add(this.chkFlickering);
            this.grpParameters.Controls.Add(this.chkParameterI3);
            this.grpParameters.Controls.Add(this.chkEnergy);
            this.grpParameters.Controls.Add(this.chkParameterI2);
            this.grpParameters.Controls.Add(this.chkParameterI1);
            this.grpParameters.Controls.Add(this.chkParameterVN);
            this.grpParameters.Controls.Add(this.chkParameterV3);
            this.grpParameters.Controls.Add(this.chkParameterV2);
            this.grpParameters.Controls.Add(this.chkParameterV1);
            this.grpParameters.Location = new System.Drawing.Point(42, 106);
            this.grpParameters.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grpParameters.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpParameters.LookAndFeel.UseWindowsXPTheme = true;
            this.grpParameters.Name = "grpParameters";
            this.grpParameters.Size = new System.Drawing.Size(410, 151);
            this.grpParameters.TabIndex = 44;
            this.grpParameters.Text = "Parameters";
            // 
            // chkCompliance
            // 
            this.chkCompliance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkCompliance.EditValue = true;
            this.chkCompliance.Location = new System.Drawing.Point(316, 98);
            this.chkCompliance.Name = "chkCompliance";
            this.chkCompliance.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkCompliance.Properties.Appearance.Options.UseFont = true;
            this.chkCompliance.Properties.Caption = "Compliance";
            this.chkCompliance.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkCompliance.Properties.ReadOnly = true;
            this.chkCompliance.Size = new System.Drawing.Size(82, 19);
            this.chkCompliance.TabIndex = 13;
            this.chkCompliance.CheckedChanged += new System.EventHandler(this.chkCompliance_CheckedChanged);
            // 
            // chkParameterDigitalIO
            // 
            this.chkParameterDigitalIO.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkParameterDigitalIO.EditValue = true;
            this.chkParameterDigitalIO.Location = new System.Drawing.Point(163, 123);
            this.chkParameterDigitalIO.Name = "chkParameterDigitalIO";
            this.chkParameterDigitalIO.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterDigitalIO.Properties.Appearance.Options.UseFont = true;
            this.chkParameterDigitalIO.Properties.Caption = "Digital I/O";
            this.chkParameterDigitalIO.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterDigitalIO.Properties.ReadOnly = true;
            this.chkParameterDigitalIO.Size = new System.Drawing.Size(77, 19);
            this.chkParameterDigitalIO.TabIndex = 18;
            this.chkParameterDigitalIO.CheckedChanged += new System.EventHandler(this.chkParameterDigitalIO_CheckedChanged);
            // 
            // chkTemperature
            // 
            this.chkTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkTemperature.EditValue = true;
            this.chkTemperature.Location = new System.Drawing.Point(316, 73);
            this.chkTemperature.Name = "chkTemperature";
            this.chkTemperature.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkTemperature.Properties.Appearance.Options.UseFont = true;
            this.chkTemperature.Properties.Caption = "Temperature";
            this.chkTemperature.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkTemperature.Properties.ReadOnly = true;
            this.chkTemperature.Size = new System.Drawing.Size(82, 19);
            this.chkTemperature.TabIndex = 12;
            this.chkTemperature.CheckedChanged += new System.EventHandler(this.chkTemperature_CheckedChanged);
            // 
            // chkParameterIN
            // 
            this.chkParameterIN.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkParameterIN.EditValue = true;
            this.chkParameterIN.Location = new System.Drawing.Point(163, 98);
            this.chkParameterIN.Name = "chkParameterIN";
            this.chkParameterIN.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterIN.Properties.Appearance.Options.UseFont = true;
            this.chkParameterIN.Properties.Caption = "IN";
            this.chkParameterIN.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterIN.Properties.ReadOnly = true;
            this.chkParameterIN.Size = new System.Drawing.Size(49, 19);
            this.chkParameterIN.TabIndex = 17;
            this.chkParameterIN.CheckedChanged += new System.EventHandler(this.chkParameterIN_CheckedChanged);
            // 
            // chkFlickering
            // 
            this.chkFlickering.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkFlickering.EditValue = true;
            this.chkFlickering.Location = new System.Drawing.Point(316, 48);
            this.chkFlickering.Name = "chkFlickering";
            this.chkFlickering.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkFlickering.Properties.Appearance.Options.UseFont = true;
            this.chkFlickering.Properties.Caption = "Flickering";
            this.chkFlickering.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkFlickering.Properties.ReadOnly = true;
            this.chkFlickering.Size = new System.Drawing.Size(77, 19);
            this.chkFlickering.TabIndex = 11;
            this.chkFlickering.CheckedChanged += new System.EventHandler(this.chkFlickering_CheckedChanged);
            // 
            // chkParameterI3
            // 
            this.chkParameterI3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkParameterI3.EditValue = true;
            this.chkParameterI3.Location = new System.Drawing.Point(163, 73);
            this.chkParameterI3.Name = "chkParameterI3";
            this.chkParameterI3.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterI3.Properties.Appearance.Options.UseFont = true;
            this.chkParameterI3.Properties.Caption = "I3";
            this.chkParameterI3.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterI3.Properties.ReadOnly = true;
            this.chkParameterI3.Size = new System.Drawing.Size(49, 19);
            this.chkParameterI3.TabIndex = 16;
            this.chkParameterI3.CheckedChanged += new System.EventHandler(this.chkParameterI3_CheckedChanged);
            // 
            // chkEnergy
            // 
            this.chkEnergy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkEnergy.EditValue = true;
            this.chkEnergy.Location = new System.Drawing.Point(316, 23);
            this.chkEnergy.Name = "chkEnergy";
            this.chkEnergy.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkEnergy.Properties.Appearance.Options.UseFont = true;
            this.chkEnergy.Properties.Caption = "Energy";
            this.chkEnergy.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkEnergy.Properties.ReadOnly = true;
            this.chkEnergy.Size = new System.Drawing.Size(77, 19);
            this.chkEnergy.TabIndex = 10;
            this.chkEnergy.CheckedChanged += new System.EventHandler(this.chkEnergy_CheckedChanged);
            // 
            // chkParameterI2
            // 
            this.chkParameterI2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkParameterI2.EditValue = true;
            this.chkParameterI2.Location = new System.Drawing.Point(163, 48);
            this.chkParameterI2.Name = "chkParameterI2";
            this.chkParameterI2.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterI2.Properties.Appearance.Options.UseFont = true;
            this.chkParameterI2.Properties.Caption = "I2";
            this.chkParameterI2.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterI2.Properties.ReadOnly = true;
            this.chkParameterI2.Size = new System.Drawing.Size(49, 19);
            this.chkParameterI2.TabIndex = 15;
            this.chkParameterI2.CheckedChanged += new System.EventHandler(this.chkParameterI2_CheckedChanged);
            // 
            // chkParameterI1
            // 
            this.chkParameterI1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkParameterI1.EditValue = true;
            this.chkParameterI1.Location = new System.Drawing.Point(163, 23);
            this.chkParameterI1.Name = "chkParameterI1";
            this.chkParameterI1.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterI1.Properties.Appearance.Options.UseFont = true;
            this.chkParameterI1.Properties.Caption = "I1";
            this.chkParameterI1.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterI1.Properties.ReadOnly = true;
            this.chkParameterI1.Size = new System.Drawing.Size(49, 19);
            this.chkParameterI1.TabIndex = 14;
            this.chkParameterI1.CheckedChanged += new System.EventHandler(this.chkParameterI1_CheckedChanged);
            // 
            // chkParameterVN
            // 
            this.chkParameterVN.EditValue = true;
            this.chkParameterVN.Location = new System.Drawing.Point(5, 98);
            this.chkParameterVN.Name = "chkParameterVN";
            this.chkParameterVN.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterVN.Properties.Appearance.Options.UseFont = true;
            this.chkParameterVN.Properties.Caption = "VN";
            this.chkParameterVN.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterVN.Properties.ReadOnly = true;
            this.chkParameterVN.Size = new System.Drawing.Size(49, 19);
            this.chkParameterVN.TabIndex = 13;
            this.chkParameterVN.CheckedChanged += new System.EventHandler(this.chkParameterVN_CheckedChanged);
            // 
            // chkParameterV3
            // 
            this.chkParameterV3.EditValue = true;
            this.chkParameterV3.Location = new System.Drawing.Point(5, 73);
            this.chkParameterV3.Name = "chkParameterV3";
            this.chkParameterV3.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterV3.Properties.Appearance.Options.UseFont = true;
            this.chkParameterV3.Properties.Caption = "V3";
            this.chkParameterV3.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterV3.Properties.ReadOnly = true;
            this.chkParameterV3.Size = new System.Drawing.Size(49, 19);
            this.chkParameterV3.TabIndex = 12;
            this.chkParameterV3.CheckedChanged += new System.EventHandler(this.chkParameterV3_CheckedChanged);
            // 
            // chkParameterV2
            // 
            this.chkParameterV2.EditValue = true;
            this.chkParameterV2.Location = new System.Drawing.Point(5, 48);
            this.chkParameterV2.Name = "chkParameterV2";
            this.chkParameterV2.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterV2.Properties.Appearance.Options.UseFont = true;
            this.chkParameterV2.Properties.Caption = "V2";
            this.chkParameterV2.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterV2.Properties.ReadOnly = true;
            this.chkParameterV2.Size = new System.Drawing.Size(49, 19);
            this.chkParameterV2.TabIndex = 11;
            this.chkParameterV2.CheckedChanged += new System.EventHandler(this.chkParameterV2_CheckedChanged);
            // 
            // chkParameterV1
            // 
            this.chkParameterV1.EditValue = true;
            this.chkParameterV1.Location = new System.Drawing.Point(5, 23);
            this.chkParameterV1.Name = "chkParameterV1";
            this.chkParameterV1.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkParameterV1.Properties.Appearance.Options.UseFont = true;
            this.chkParameterV1.Properties.Caption = "V1";
            this.chkParameterV1.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkParameterV1.Properties.ReadOnly = true;
            this.chkParameterV1.Size = new System.Drawing.Size(49, 19);
            this.chkParameterV1.TabIndex = 10;
            this.chkParameterV1.CheckedChanged += new System.EventHandler(this.chkParameterV1_CheckedChanged);
            // 
            // grpEvents
            // 
            this.grpEvents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpEvents.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grpEvents.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.grpEvents.Appearance.Options.UseBackColor = true;
            this.grpEvents.Appearance.Options.UseFont = true;
            this.grpEvents.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.grpEvents.Controls.Add(this.chkSystemEvents);
            this.grpEvents.Controls.Add(this.chkPQEvents);
            this.grpEvents.Location = new System.Drawing.Point(42, 263);
            this.grpEvents.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grpEvents.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpEvents.LookAndFeel.UseWindowsXPTheme = true;
            this.grpEvents.Name = "grpEvents";
            this.grpEvents.Size = new System.Drawing.Size(410, 74);
            this.grpEvents.TabIndex = 45;
            this.grpEvents.Text = "Events";
            // 
            // chkSystemEvents
            // 
            this.chkSystemEvents.EditValue = true;
            this.chkSystemEvents.Location = new System.Drawing.Point(5, 21);
            this.chkSystemEvents.Name = "chkSystemEvents";
            this.chkSystemEvents.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkSystemEvents.Properties.Appearance.Options.UseFont = true;
            this.chkSystemEvents.Properties.Caption = "System events";
            this.chkSystemEvents.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSystemEvents.Properties.ReadOnly = true;
            this.chkSystemEvents.Size = new System.Drawing.Size(99, 19);
            this.chkSystemEvents.TabIndex = 8;
            this.chkSystemEvents.CheckedChanged += new System.EventHandler(this.chkSystemEvents_CheckedChanged);
            // 
            // chkPQEvents
            // 
            this.chkPQEvents.EditValue = true;
            this.chkPQEvents.Location = new System.Drawing.Point(5, 46);
            this.chkPQEvents.Name = "chkPQEvents";
            this.chkPQEvents.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkPQEvents.Properties.Appearance.Options.UseFont = true;
            this.chkPQEvents.Properties.Caption = "PQ Events";
            this.chkPQEvents.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkPQEvents.Properties.ReadOnly = true;
            this.chkPQEvents.Size = new System.Drawing.Size(98, 19);
            this.chkPQEvents.TabIndex = 9;
            this.chkPQEvents.CheckedChanged += new System.EventHandler(this.chkPQEvents_CheckedChanged);
            // 
            // ucJobPagePQZIPData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPagePQZIPData";
            this.Size = new System.Drawing.Size(494, 351);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPQZIPExportPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpParameters)).EndInit();
            this.grpParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkCompliance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterDigitalIO.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperature.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterIN.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickering.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterI1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterVN.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParameterV1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpEvents)).EndInit();
            this.grpEvents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkSystemEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvents.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.SimpleButton cmdBrowse;
        private DevExpress.XtraEditors.TextEdit txtPQZIPExportPath;
        private DevExpress.XtraEditors.LabelControl lblPath;
        private DevExpress.XtraEditors.GroupControl grpParameters;
        private DevExpress.XtraEditors.CheckEdit chkCompliance;
        private DevExpress.XtraEditors.CheckEdit chkParameterDigitalIO;
        private DevExpress.XtraEditors.CheckEdit chkTemperature;
        private DevExpress.XtraEditors.CheckEdit chkParameterIN;
        private DevExpress.XtraEditors.CheckEdit chkFlickering;
        private DevExpress.XtraEditors.CheckEdit chkParameterI3;
        private DevExpress.XtraEditors.CheckEdit chkEnergy;
        private DevExpress.XtraEditors.CheckEdit chkParameterI2;
        private DevExpress.XtraEditors.CheckEdit chkParameterI1;
        private DevExpress.XtraEditors.CheckEdit chkParameterVN;
        private DevExpress.XtraEditors.CheckEdit chkParameterV3;
        private DevExpress.XtraEditors.CheckEdit chkParameterV2;
        private DevExpress.XtraEditors.CheckEdit chkParameterV1;
        private DevExpress.XtraEditors.GroupControl grpEvents;
        private DevExpress.XtraEditors.CheckEdit chkSystemEvents;
        private DevExpress.XtraEditors.CheckEdit chkPQEvents;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    }
}
