using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    partial class ucDBEngineDetails
    {
        /// <summary> 
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.grpDatabaseEngine = new DevExpress.XtraEditors.GroupControl();
            this.cboDatabaseEngine = new DevExpress.XtraEditors.LookUpEdit();
            this.txtDatabaseServerName = new DevExpress.XtraEditors.TextEdit();
            this.lblSelectDatabaseEngine = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabasePassword = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabasePassword = new DevExpress.XtraEditors.TextEdit();
            this.txtDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
            this.cmdSelectDatabaseEngine = new DevExpress.XtraEditors.SimpleButton();
            this.cmdSQLExpressInstall = new DevExpress.XtraEditors.SimpleButton();
            this.chkSetDefaultCredentials = new DevExpress.XtraEditors.CheckEdit();
            this.chkSaveSettings = new DevExpress.XtraEditors.CheckEdit();
            this.cmdTestEngine = new DevExpress.XtraEditors.SimpleButton();
            this.bgwTestDBEngine = new System.ComponentModel.BackgroundWorker();
            this.bgwTestDBConnection = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).BeginInit();
            this.grpDatabaseEngine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSetDefaultCredentials.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpDatabaseEngine
            // 
            this.grpDatabaseEngine.Controls.Add(this.chkSaveSettings);
            this.grpDatabaseEngine.Controls.Add(this.chkSetDefaultCredentials);
            this.grpDatabaseEngine.Controls.Add(this.txtDatabasePassword);
            this.grpDatabaseEngine.Controls.Add(this.lblDatabasePassword);
            this.grpDatabaseEngine.Controls.Add(this.cmdTestEngine);
            this.grpDatabaseEngine.Controls.Add(this.txtDatabaseServerName);
            this.grpDatabaseEngine.Controls.Add(this.lblDatabaseUserName);
            this.grpDatabaseEngine.Controls.Add(this.txtDatabaseUserName);
            this.grpDatabaseEngine.Controls.Add(this.cboDatabaseEngine);
            this.grpDatabaseEngine.Controls.Add(this.lblSelectDatabaseEngine);
            this.grpDatabaseEngine.Controls.Add(this.cmdSelectDatabaseEngine);
            this.grpDatabaseEngine.Controls.Add(this.lblDatabaseServerName);
            this.grpDatabaseEngine.Controls.Add(this.cmdSQLExpressInstall);
            this.grpDatabaseEngine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpDatabaseEngine.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabaseEngine.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabaseEngine.Location = new System.Drawing.Point(0, 0);
            this.grpDatabaseEngine.Name = "grpDatabaseEngine";
            this.grpDatabaseEngine.Size = new System.Drawing.Size(480, 210);
            this.grpDatabaseEngine.TabIndex = 42;
            this.grpDatabaseEngine.Text = "Database Engine";
            // 
            // cboDatabaseEngine
            // 
            this.cboDatabaseEngine.EditValue = "";
            this.cboDatabaseEngine.Location = new System.Drawing.Point(168, 35);
            this.cboDatabaseEngine.Name = "cboDatabaseEngine";
            this.cboDatabaseEngine.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDatabaseEngine.Properties.Appearance.Options.UseFont = true;
            this.cboDatabaseEngine.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDatabaseEngine.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDatabaseEngine.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "Key")});
            this.cboDatabaseEngine.Properties.DisplayMember = "Key";
            this.cboDatabaseEngine.Properties.DropDownRows = 3;
            this.cboDatabaseEngine.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboDatabaseEngine.Properties.NullText = "";
            this.cboDatabaseEngine.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboDatabaseEngine.Properties.ShowFooter = false;
            this.cboDatabaseEngine.Properties.ShowHeader = false;
            this.cboDatabaseEngine.Properties.ShowLines = false;
            this.cboDatabaseEngine.Properties.ValueMember = "Key";
            this.cboDatabaseEngine.Size = new System.Drawing.Size(116, 19);
            this.cboDatabaseEngine.TabIndex = 1;
            this.cboDatabaseEngine.EditValueChanged += new System.EventHandler(this.cboDatabaseEngine_EditValueChanged);
            // 
            // txtDatabaseServerName
            // 
            this.txtDatabaseServerName.EditValue = "";
            this.txtDatabaseServerName.Location = new System.Drawing.Point(168, 79);
            this.txtDatabaseServerName.Name = "txtDatabaseServerName";
            this.txtDatabaseServerName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseServerName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseServerName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseServerName.Size = new System.Drawing.Size(116, 19);
            this.txtDatabaseServerName.TabIndex = 4;
            this.txtDatabaseServerName.EditValueChanged += new System.EventHandler(this.txtDatabaseServerName_ValueChanged);
            // 
            // lblSelectDatabaseEngine
            // 
            this.lblSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.lblSelectDatabaseEngine.Location = new System.Drawing.Point(15, 38);
            this.lblSelectDatabaseEngine.Name = "lblSelectDatabaseEngine";
            this.lblSelectDatabaseEngine.Size = new System.Drawing.Size(115, 13);
            this.lblSelectDatabaseEngine.TabIndex = 44;
            this.lblSelectDatabaseEngine.Text = "Select database engine:";
            // 
            // lblDatabasePassword
            // 
            this.lblDatabasePassword.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabasePassword.Appearance.Options.UseFont = true;
            this.lblDatabasePassword.Location = new System.Drawing.Point(15, 132);
            this.lblDatabasePassword.Name = "lblDatabasePassword";
            this.lblDatabasePassword.Size = new System.Drawing.Size(49, 13);
            this.lblDatabasePassword.TabIndex = 47;
            this.lblDatabasePassword.Text = "Password:";
            // 
            // lblDatabaseUserName
            // 
            this.lblDatabaseUserName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseUserName.Appearance.Options.UseFont = true;
            this.lblDatabaseUserName.Location = new System.Drawing.Point(15, 107);
            this.lblDatabaseUserName.Name = "lblDatabaseUserName";
            this.lblDatabaseUserName.Size = new System.Drawing.Size(51, 13);
            this.lblDatabaseUserName.TabIndex = 46;
            this.lblDatabaseUserName.Text = "Username:";
            // 
            // lblDatabaseServerName
            // 
            this.lblDatabaseServerName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseServerName.Appearance.Options.UseFont = true;
            this.lblDatabaseServerName.Location = new System.Drawing.Point(15, 82);
            this.lblDatabaseServerName.Name = "lblDatabaseServerName";
            this.lblDatabaseServerName.Size = new System.Drawing.Size(110, 13);
            this.lblDatabaseServerName.TabIndex = 45;
            this.lblDatabaseServerName.Text = "Database server name:";
            // 
            // txtDatabasePassword
            // 
            this.txtDatabasePassword.Location = new System.Drawing.Point(168, 129);
            this.txtDatabasePassword.Name = "txtDatabasePassword";
            this.txtDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabasePassword.Properties.Appearance.Options.UseFont = true;
            this.txtDatabasePassword.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabasePassword.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDatabasePassword.Properties.PasswordChar = '*';
            this.txtDatabasePassword.Size = new System.Drawing.Size(116, 19);
            this.txtDatabasePassword.TabIndex = 6;
            this.txtDatabasePassword.EditValueChanged += new System.EventHandler(this.txtDatabasePassword_ValueChanged);
            // 
            // txtDatabaseUserName
            // 
            this.txtDatabaseUserName.Location = new System.Drawing.Point(168, 104);
            this.txtDatabaseUserName.Name = "txtDatabaseUserName";
            this.txtDatabaseUserName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseUserName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseUserName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseUserName.Size = new System.Drawing.Size(116, 19);
            this.txtDatabaseUserName.TabIndex = 5;
            this.txtDatabaseUserName.EditValueChanged += new System.EventHandler(this.txtDatabaseUserName_ValueChanged);
            // 
            // cmdSelectDatabaseEngine
            // 
            this.cmdSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.cmdSelectDatabaseEngine.Appearance.Options.UseTextOptions = true;
            this.cmdSelectDatabaseEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSelectDatabaseEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabaseEngine.Location = new System.Drawing.Point(292, 77);
            this.cmdSelectDatabaseEngine.Name = "cmdSelectDatabaseEngine";
            this.cmdSelectDatabaseEngine.Size = new System.Drawing.Size(23, 23);
            this.cmdSelectDatabaseEngine.TabIndex = 3;
            this.cmdSelectDatabaseEngine.Text = "...";
            this.cmdSelectDatabaseEngine.Click += new System.EventHandler(this.cmdSelectDatabaseEngine_Click);
            // 
            // cmdSQLExpressInstall
            // 
            this.cmdSQLExpressInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSQLExpressInstall.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSQLExpressInstall.Appearance.Options.UseFont = true;
            this.cmdSQLExpressInstall.Appearance.Options.UseTextOptions = true;
            this.cmdSQLExpressInstall.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSQLExpressInstall.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSQLExpressInstall.Location = new System.Drawing.Point(329, 22);
            this.cmdSQLExpressInstall.Name = "cmdSQLExpressInstall";
            this.cmdSQLExpressInstall.Size = new System.Drawing.Size(143, 44);
            this.cmdSQLExpressInstall.TabIndex = 2;
            this.cmdSQLExpressInstall.Text = "SQL Express Install";
            this.cmdSQLExpressInstall.Click += new System.EventHandler(this.cmdSQLExpressInstall_Click);
            // 
            // chkSetDefaultCredentials
            // 
            this.chkSetDefaultCredentials.AutoSizeInLayoutControl = true;
            this.chkSetDefaultCredentials.Location = new System.Drawing.Point(13, 160);
            this.chkSetDefaultCredentials.Name = "chkSetDefaultCredentials";
            this.chkSetDefaultCredentials.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSetDefaultCredentials.Properties.Appearance.Options.UseFont = true;
            this.chkSetDefaultCredentials.Properties.Caption = "Set default credentials";
            this.chkSetDefaultCredentials.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSetDefaultCredentials.Size = new System.Drawing.Size(130, 19);
            this.chkSetDefaultCredentials.TabIndex = 8;
            this.chkSetDefaultCredentials.CheckedChanged += new System.EventHandler(this.chkSetDefaultCredentials_CheckedChanged);
            // 
            // chkSaveSettings
            // 
            this.chkSaveSettings.AutoSizeInLayoutControl = true;
            this.chkSaveSettings.Location = new System.Drawing.Point(13, 185);
            this.chkSaveSettings.Name = "chkSaveSettings";
            this.chkSaveSettings.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSaveSettings.Properties.Appearance.Options.UseFont = true;
            this.chkSaveSettings.Properties.Caption = "Save settings";
            this.chkSaveSettings.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSaveSettings.Size = new System.Drawing.Size(130, 19);
            this.chkSaveSettings.TabIndex = 9;
            this.chkSaveSettings.CheckedChanged += new System.EventHandler(this.chkSaveSettings_CheckedChanged);
            // 
            // cmdTestEngine
            // 
            this.cmdTestEngine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdTestEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestEngine.Appearance.Options.UseFont = true;
            this.cmdTestEngine.Appearance.Options.UseTextOptions = true;
            this.cmdTestEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdTestEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestEngine.Location = new System.Drawing.Point(397, 127);
            this.cmdTestEngine.Name = "cmdTestEngine";
            this.cmdTestEngine.Size = new System.Drawing.Size(75, 23);
            this.cmdTestEngine.TabIndex = 7;
            this.cmdTestEngine.Text = "Test";
            this.cmdTestEngine.Click += new System.EventHandler(this.cmdTestEngine_Click);
            // 
            // bgwTestDBEngine
            // 
            this.bgwTestDBEngine.WorkerReportsProgress = true;
            this.bgwTestDBEngine.WorkerSupportsCancellation = true;
            this.bgwTestDBEngine.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwTestDBEngine_DoWork);
            this.bgwTestDBEngine.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwTestDBEngine_ProgressChanged);
            this.bgwTestDBEngine.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwTestDBEngine_RunWorkerCompleted);
            // 
            // bgwTestDBConnection
            // 
            this.bgwTestDBConnection.WorkerReportsProgress = true;
            this.bgwTestDBConnection.WorkerSupportsCancellation = true;
            // 
            // ucDBEngineDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpDatabaseEngine);
            this.Name = "ucDBEngineDetails";
            this.Size = new System.Drawing.Size(480, 210);
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).EndInit();
            this.grpDatabaseEngine.ResumeLayout(false);
            this.grpDatabaseEngine.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSetDefaultCredentials.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpDatabaseEngine;
        private DevExpress.XtraEditors.LookUpEdit cboDatabaseEngine;
        private DevExpress.XtraEditors.TextEdit txtDatabaseServerName;
        private DevExpress.XtraEditors.LabelControl lblSelectDatabaseEngine;
        private DevExpress.XtraEditors.CheckEdit chkSaveSettings;
        private DevExpress.XtraEditors.LabelControl lblDatabasePassword;
        private DevExpress.XtraEditors.LabelControl lblDatabaseUserName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseServerName;
        private DevExpress.XtraEditors.TextEdit txtDatabasePassword;
        private DevExpress.XtraEditors.TextEdit txtDatabaseUserName;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabaseEngine;
        private DevExpress.XtraEditors.SimpleButton cmdSQLExpressInstall;
        private DevExpress.XtraEditors.SimpleButton cmdTestEngine;
        private System.ComponentModel.BackgroundWorker bgwTestDBEngine;
        private System.ComponentModel.BackgroundWorker bgwTestDBConnection;
        private DevExpress.XtraEditors.CheckEdit chkSetDefaultCredentials;
    }
}
