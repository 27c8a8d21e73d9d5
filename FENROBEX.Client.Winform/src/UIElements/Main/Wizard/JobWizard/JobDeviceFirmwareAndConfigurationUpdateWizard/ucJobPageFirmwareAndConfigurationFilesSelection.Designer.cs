namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard
{
    partial class ucJobPageFirmwareAndConfigurationFilesSelection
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.chkEnableDowngrade = new DevExpress.XtraEditors.CheckEdit();
            this.chkFirmwareSelection = new DevExpress.XtraEditors.CheckEdit();
            this.txtFirmwareFile = new DevExpress.XtraEditors.TextEdit();
            this.cmdBrowseFirmware = new DevExpress.XtraEditors.SimpleButton();
            this.chkConfigurationSelection = new DevExpress.XtraEditors.CheckEdit();
            this.txtConfigurationFile = new DevExpress.XtraEditors.TextEdit();
            this.cmdBrowseConfiguration = new DevExpress.XtraEditors.SimpleButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableDowngrade.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFirmwareSelection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFirmwareFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkConfigurationSelection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtConfigurationFile.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.tableLayoutPanel1);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(415, 16);
            this.lblDescription.TabIndex = 45;
            this.lblDescription.Text = "Select the firmware and / or configuration file(s) to upload to the device.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.chkEnableDowngrade, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkFirmwareSelection, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtFirmwareFile, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmdBrowseFirmware, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkConfigurationSelection, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtConfigurationFile, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cmdBrowseConfiguration, 2, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(40, 64);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(499, 84);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // chkEnableDowngrade
            // 
            this.chkEnableDowngrade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkEnableDowngrade.Location = new System.Drawing.Point(3, 32);
            this.chkEnableDowngrade.Name = "chkEnableDowngrade";
            this.chkEnableDowngrade.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkEnableDowngrade.Properties.Appearance.Options.UseFont = true;
            this.chkEnableDowngrade.Properties.Caption = "Enable downgrade";
            this.chkEnableDowngrade.Size = new System.Drawing.Size(224, 19);
            this.chkEnableDowngrade.TabIndex = 5;
            this.chkEnableDowngrade.CheckedChanged += new System.EventHandler(this.chkEnableDowngrade_CheckedChanged);
            // 
            // chkFirmwareSelection
            // 
            this.chkFirmwareSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkFirmwareSelection.Location = new System.Drawing.Point(3, 3);
            this.chkFirmwareSelection.Name = "chkFirmwareSelection";
            this.chkFirmwareSelection.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkFirmwareSelection.Properties.Appearance.Options.UseFont = true;
            this.chkFirmwareSelection.Properties.Caption = "Select firmware file";
            this.chkFirmwareSelection.Size = new System.Drawing.Size(224, 19);
            this.chkFirmwareSelection.TabIndex = 0;
            this.chkFirmwareSelection.CheckedChanged += new System.EventHandler(this.chkFirmwareSelection_CheckedChanged);
            // 
            // txtFirmwareFile
            // 
            this.txtFirmwareFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFirmwareFile.Location = new System.Drawing.Point(233, 3);
            this.txtFirmwareFile.Name = "txtFirmwareFile";
            this.txtFirmwareFile.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFirmwareFile.Properties.Appearance.Options.UseFont = true;
            this.txtFirmwareFile.Size = new System.Drawing.Size(198, 19);
            this.txtFirmwareFile.TabIndex = 1;
            this.txtFirmwareFile.EditValueChanged += new System.EventHandler(this.txtFirmwareFile_EditValueChanged);
            // 
            // cmdBrowseFirmware
            // 
            this.cmdBrowseFirmware.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdBrowseFirmware.Location = new System.Drawing.Point(437, 3);
            this.cmdBrowseFirmware.Name = "cmdBrowseFirmware";
            this.cmdBrowseFirmware.Size = new System.Drawing.Size(23, 23);
            this.cmdBrowseFirmware.TabIndex = 2;
            this.cmdBrowseFirmware.Text = "...";
            this.cmdBrowseFirmware.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // chkConfigurationSelection
            // 
            this.chkConfigurationSelection.Location = new System.Drawing.Point(3, 57);
            this.chkConfigurationSelection.Name = "chkConfigurationSelection";
            this.chkConfigurationSelection.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConfigurationSelection.Properties.Appearance.Options.UseFont = true;
            this.chkConfigurationSelection.Properties.Caption = "Select configuration file";
            this.chkConfigurationSelection.Size = new System.Drawing.Size(224, 19);
            this.chkConfigurationSelection.TabIndex = 1;
            this.chkConfigurationSelection.CheckedChanged += new System.EventHandler(this.chkConfigurationSelection_CheckedChanged);
            // 
            // txtConfigurationFile
            // 
            this.txtConfigurationFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtConfigurationFile.Location = new System.Drawing.Point(233, 57);
            this.txtConfigurationFile.Name = "txtConfigurationFile";
            this.txtConfigurationFile.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtConfigurationFile.Properties.Appearance.Options.UseFont = true;
            this.txtConfigurationFile.Size = new System.Drawing.Size(198, 19);
            this.txtConfigurationFile.TabIndex = 3;
            this.txtConfigurationFile.EditValueChanged += new System.EventHandler(this.txtConfigurationFile_EditValueChanged);
            // 
            // cmdBrowseConfiguration
            // 
            this.cmdBrowseConfiguration.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdBrowseConfiguration.Location = new System.Drawing.Point(437, 57);
            this.cmdBrowseConfiguration.Name = "cmdBrowseConfiguration";
            this.cmdBrowseConfiguration.Size = new System.Drawing.Size(23, 23);
            this.cmdBrowseConfiguration.TabIndex = 4;
            this.cmdBrowseConfiguration.Text = "...";
            this.cmdBrowseConfiguration.Click += new System.EventHandler(this.cmdBrowseConfiguration_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ucJobPageFirmwareAndConfigurationFilesSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDescription);
            this.Name = "ucJobPageFirmwareAndConfigurationFilesSelection";
            this.Controls.SetChildIndex(this.pnlFill, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableDowngrade.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFirmwareSelection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFirmwareFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkConfigurationSelection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtConfigurationFile.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected DevExpress.XtraEditors.LabelControl lblDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.CheckEdit chkFirmwareSelection;
        private DevExpress.XtraEditors.SimpleButton cmdBrowseConfiguration;
        private DevExpress.XtraEditors.CheckEdit chkConfigurationSelection;
        private DevExpress.XtraEditors.TextEdit txtFirmwareFile;
        private DevExpress.XtraEditors.TextEdit txtConfigurationFile;
        private DevExpress.XtraEditors.SimpleButton cmdBrowseFirmware;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraEditors.CheckEdit chkEnableDowngrade;
    }
}
