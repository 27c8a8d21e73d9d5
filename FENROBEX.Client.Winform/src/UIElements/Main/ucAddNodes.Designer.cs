using System;

namespace FENROBEX.Client.Winform.UIElements.Main {
    partial class ucAddNodes {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpDatabaseEngine = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cboDatabaseEngine = new DevExpress.XtraEditors.LookUpEdit();
            this.txtDatabaseServerName = new DevExpress.XtraEditors.TextEdit();
            this.lblSelectDatabaseEngine = new DevExpress.XtraEditors.LabelControl();
            this.chkSaveSettings = new DevExpress.XtraEditors.CheckEdit();
            this.lblDatabasePassword = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabasePassword = new DevExpress.XtraEditors.TextEdit();
            this.txtDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
            this.cmdSQLExpressInstall = new DevExpress.XtraEditors.SimpleButton();
            this.cmdTestEngine = new DevExpress.XtraEditors.SimpleButton();
            this.cmdSelectDatabaseEngine = new DevExpress.XtraEditors.SimpleButton();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.grpProperties = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.lblGMTOffset = new DevExpress.XtraEditors.LabelControl();
            this.lblDeviceIP = new DevExpress.XtraEditors.LabelControl();
            this.txtVirtualName = new DevExpress.XtraEditors.TextEdit();
            this.txtDeviceIP = new DevExpress.XtraEditors.TextEdit();
            this.lblVirtualName = new DevExpress.XtraEditors.LabelControl();
            this.cmdSelectDeviceIP = new DevExpress.XtraEditors.SimpleButton();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.cboGMTMins = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.cboGMTHours = new DevExpress.XtraEditors.LookUpEdit();
            this.grpDatabase = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.txtDatabaseName = new DevExpress.XtraEditors.TextEdit();
            this.cmdSelectDatabase = new DevExpress.XtraEditors.SimpleButton();
            this.optDatabase = new DevExpress.XtraEditors.RadioGroup();
            this.cmdTestDB = new DevExpress.XtraEditors.SimpleButton();
            this.lblDatabaseTest = new DevExpress.XtraEditors.LabelControl();
            this.bgwTestDBEngine = new System.ComponentModel.BackgroundWorker();
            this.bgwTestDBConnection = new System.ComponentModel.BackgroundWorker();
            this.grpDebug = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblNamePostfix = new DevExpress.XtraEditors.LabelControl();
            this.txtNumberOfCopies = new DevExpress.XtraEditors.TextEdit();
            this.lblNumberOfCopiesOfNode = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).BeginInit();
            this.grpDatabaseEngine.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpProperties)).BeginInit();
            this.grpProperties.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceIP.Properties)).BeginInit();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabase)).BeginInit();
            this.grpDatabase.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDebug)).BeginInit();
            this.grpDebug.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumberOfCopies.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpDatabaseEngine
            // 
            this.grpDatabaseEngine.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpDatabaseEngine.Controls.Add( this.tableLayoutPanel1 );
            this.grpDatabaseEngine.Location = new System.Drawing.Point( 10, 29 );
            this.grpDatabaseEngine.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabaseEngine.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabaseEngine.Name = "grpDatabaseEngine";
            this.grpDatabaseEngine.Size = new System.Drawing.Size( 496, 200 );
            this.grpDatabaseEngine.TabIndex = 41;
            this.grpDatabaseEngine.Text = "Database Engine";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel1.Controls.Add( this.cboDatabaseEngine, 1, 0 );
            this.tableLayoutPanel1.Controls.Add( this.txtDatabaseServerName, 1, 1 );
            this.tableLayoutPanel1.Controls.Add( this.lblSelectDatabaseEngine, 0, 0 );
            this.tableLayoutPanel1.Controls.Add( this.chkSaveSettings, 0, 4 );
            this.tableLayoutPanel1.Controls.Add( this.lblDatabasePassword, 0, 3 );
            this.tableLayoutPanel1.Controls.Add( this.lblDatabaseUserName, 0, 2 );
            this.tableLayoutPanel1.Controls.Add( this.lblDatabaseServerName, 0, 1 );
            this.tableLayoutPanel1.Controls.Add( this.txtDatabasePassword, 1, 3 );
            this.tableLayoutPanel1.Controls.Add( this.txtDatabaseUserName, 1, 2 );
            this.tableLayoutPanel1.Controls.Add( this.cmdSQLExpressInstall, 3, 0 );
            this.tableLayoutPanel1.Controls.Add( this.cmdTestEngine, 3, 4 );
            this.tableLayoutPanel1.Controls.Add( this.cmdSelectDatabaseEngine, 2, 1 );
            this.tableLayoutPanel1.Location = new System.Drawing.Point( 5, 21 );
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel1.Size = new System.Drawing.Size( 486, 173 );
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cboDatabaseEngine
            // 
            this.cboDatabaseEngine.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.cboDatabaseEngine.EditValue = "<Null>";
            this.cboDatabaseEngine.Location = new System.Drawing.Point( 162, 13 );
            this.cboDatabaseEngine.Name = "cboDatabaseEngine";
            this.cboDatabaseEngine.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cboDatabaseEngine.Properties.Appearance.Options.UseFont = true;
            this.cboDatabaseEngine.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDatabaseEngine.Properties.Buttons.AddRange( new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton( DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)} );
            this.cboDatabaseEngine.Properties.Columns.AddRange( new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "Key")} );
            this.cboDatabaseEngine.Properties.DisplayMember = "Key";
            this.cboDatabaseEngine.Properties.DropDownRows = 3;
            this.cboDatabaseEngine.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboDatabaseEngine.Properties.NullText = "";
            this.cboDatabaseEngine.Properties.PopupFormMinSize = new System.Drawing.Size( 10, 10 );
            this.cboDatabaseEngine.Properties.ShowFooter = false;
            this.cboDatabaseEngine.Properties.ShowHeader = false;
            this.cboDatabaseEngine.Properties.ShowLines = false;
            this.cboDatabaseEngine.Properties.ValueMember = "Key";
            this.cboDatabaseEngine.Size = new System.Drawing.Size( 165, 19 );
            this.cboDatabaseEngine.TabIndex = 1;
            this.cboDatabaseEngine.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cboDatabaseEngine_QueryPopUp);
            this.cboDatabaseEngine.EditValueChanged += new System.EventHandler(this.cboDatabaseEngine_ValueChanged);
            // 
            // txtDatabaseServerName
            // 
            this.txtDatabaseServerName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtDatabaseServerName.EditValue = "";
            this.txtDatabaseServerName.Location = new System.Drawing.Point( 162, 53 );
            this.txtDatabaseServerName.Name = "txtDatabaseServerName";
            this.txtDatabaseServerName.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtDatabaseServerName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseServerName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseServerName.Size = new System.Drawing.Size( 165, 19 );
            this.txtDatabaseServerName.TabIndex = 4;
            this.txtDatabaseServerName.EditValueChanged += new System.EventHandler(this.txtDatabaseServerName_ValueChanged);
            this.txtDatabaseServerName.TextChanged += new System.EventHandler(this.txtDatabaseServerName_TextChanged);
            // 
            // lblSelectDatabaseEngine
            // 
            this.lblSelectDatabaseEngine.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.lblSelectDatabaseEngine.Location = new System.Drawing.Point( 3, 18 );
            this.lblSelectDatabaseEngine.Name = "lblSelectDatabaseEngine";
            this.lblSelectDatabaseEngine.Size = new System.Drawing.Size( 115, 13 );
            this.lblSelectDatabaseEngine.TabIndex = 44;
            this.lblSelectDatabaseEngine.Text = "Select database engine:";
            // 
            // chkSaveSettings
            // 
            this.chkSaveSettings.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.chkSaveSettings.AutoSizeInLayoutControl = true;
            this.chkSaveSettings.Location = new System.Drawing.Point( 3, 144 );
            this.chkSaveSettings.Name = "chkSaveSettings";
            this.chkSaveSettings.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.chkSaveSettings.Properties.Appearance.Options.UseFont = true;
            this.chkSaveSettings.Properties.Caption = "Save settings";
            this.chkSaveSettings.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSaveSettings.Size = new System.Drawing.Size( 153, 19 );
            this.chkSaveSettings.TabIndex = 8;
            this.chkSaveSettings.CheckedChanged += new System.EventHandler(this.chkSaveSettings_CheckedChanged);
            // 
            // lblDatabasePassword
            // 
            this.lblDatabasePassword.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblDatabasePassword.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDatabasePassword.Appearance.Options.UseFont = true;
            this.lblDatabasePassword.Location = new System.Drawing.Point( 3, 116 );
            this.lblDatabasePassword.Name = "lblDatabasePassword";
            this.lblDatabasePassword.Size = new System.Drawing.Size( 49, 13 );
            this.lblDatabasePassword.TabIndex = 47;
            this.lblDatabasePassword.Text = "Password:";
            // 
            // lblDatabaseUserName
            // 
            this.lblDatabaseUserName.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblDatabaseUserName.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDatabaseUserName.Appearance.Options.UseFont = true;
            this.lblDatabaseUserName.Location = new System.Drawing.Point( 3, 87 );
            this.lblDatabaseUserName.Name = "lblDatabaseUserName";
            this.lblDatabaseUserName.Size = new System.Drawing.Size( 51, 13 );
            this.lblDatabaseUserName.TabIndex = 46;
            this.lblDatabaseUserName.Text = "Username:";
            // 
            // lblDatabaseServerName
            // 
            this.lblDatabaseServerName.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblDatabaseServerName.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDatabaseServerName.Appearance.Options.UseFont = true;
            this.lblDatabaseServerName.Location = new System.Drawing.Point( 3, 58 );
            this.lblDatabaseServerName.Name = "lblDatabaseServerName";
            this.lblDatabaseServerName.Size = new System.Drawing.Size( 110, 13 );
            this.lblDatabaseServerName.TabIndex = 45;
            this.lblDatabaseServerName.Text = "Database server name:";
            // 
            // txtDatabasePassword
            // 
            this.txtDatabasePassword.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtDatabasePassword.Location = new System.Drawing.Point( 162, 111 );
            this.txtDatabasePassword.Name = "txtDatabasePassword";
            this.txtDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtDatabasePassword.Properties.Appearance.Options.UseFont = true;
            this.txtDatabasePassword.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabasePassword.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDatabasePassword.Properties.PasswordChar = '*';
            this.txtDatabasePassword.Size = new System.Drawing.Size( 165, 19 );
            this.txtDatabasePassword.TabIndex = 6;
            this.txtDatabasePassword.EditValueChanged += new System.EventHandler(this.txtDatabasePassword_ValueChanged);
            this.txtDatabasePassword.TextChanged += new System.EventHandler(this.txtDatabasePassword_TextChanged);
            // 
            // txtDatabaseUserName
            // 
            this.txtDatabaseUserName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtDatabaseUserName.Location = new System.Drawing.Point( 162, 82 );
            this.txtDatabaseUserName.Name = "txtDatabaseUserName";
            this.txtDatabaseUserName.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtDatabaseUserName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseUserName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseUserName.Size = new System.Drawing.Size( 165, 19 );
            this.txtDatabaseUserName.TabIndex = 5;
            this.txtDatabaseUserName.EditValueChanged += new System.EventHandler(this.txtDatabaseUserName_ValueChanged);
            this.txtDatabaseUserName.TextChanged += new System.EventHandler(this.txtDatabaseUserName_TextChanged);
            // 
            // cmdSQLExpressInstall
            // 
            this.cmdSQLExpressInstall.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Right ) );
            this.cmdSQLExpressInstall.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdSQLExpressInstall.Appearance.Options.UseFont = true;
            this.cmdSQLExpressInstall.Appearance.Options.UseTextOptions = true;
            this.cmdSQLExpressInstall.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSQLExpressInstall.Location = new System.Drawing.Point( 362, 3 );
            this.cmdSQLExpressInstall.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSQLExpressInstall.Name = "cmdSQLExpressInstall";
            this.cmdSQLExpressInstall.Size = new System.Drawing.Size( 121, 44 );
            this.cmdSQLExpressInstall.TabIndex = 2;
            this.cmdSQLExpressInstall.Text = "SQL Express Install";
            this.cmdSQLExpressInstall.Click += new System.EventHandler(this.cmdSQLExpressInstall_Click);
            // 
            // cmdTestEngine
            // 
            this.cmdTestEngine.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Right ) );
            this.cmdTestEngine.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdTestEngine.Appearance.Options.UseFont = true;
            this.cmdTestEngine.Appearance.Options.UseTextOptions = true;
            this.cmdTestEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdTestEngine.Location = new System.Drawing.Point( 408, 143 );
            this.cmdTestEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestEngine.Name = "cmdTestEngine";
            this.cmdTestEngine.Size = new System.Drawing.Size( 75, 23 );
            this.cmdTestEngine.TabIndex = 7;
            this.cmdTestEngine.Text = "Test";
            this.cmdTestEngine.Click += new System.EventHandler(this.cmdTestEngine_Click);
            // 
            // cmdSelectDatabaseEngine
            // 
            this.cmdSelectDatabaseEngine.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.cmdSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.cmdSelectDatabaseEngine.Appearance.Options.UseTextOptions = true;
            this.cmdSelectDatabaseEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSelectDatabaseEngine.Location = new System.Drawing.Point( 333, 53 );
            this.cmdSelectDatabaseEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabaseEngine.Name = "cmdSelectDatabaseEngine";
            this.cmdSelectDatabaseEngine.Size = new System.Drawing.Size( 23, 23 );
            this.cmdSelectDatabaseEngine.TabIndex = 3;
            this.cmdSelectDatabaseEngine.Text = "...";
            this.cmdSelectDatabaseEngine.Click += new System.EventHandler(this.cmdSelectDatabaseEngine_Click);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point( 10, 10 );
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size( 179, 13 );
            this.lblDescription.TabIndex = 43;
            this.lblDescription.Text = "This operation will create a new node.";
            // 
            // grpProperties
            // 
            this.grpProperties.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpProperties.Controls.Add( this.tableLayoutPanel4 );
            this.grpProperties.Location = new System.Drawing.Point( 10, 358 );
            this.grpProperties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpProperties.LookAndFeel.UseWindowsXPTheme = true;
            this.grpProperties.Name = "grpProperties";
            this.grpProperties.Size = new System.Drawing.Size( 496, 121 );
            this.grpProperties.TabIndex = 58;
            this.grpProperties.Text = "Properties";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 4;
            this.tableLayoutPanel4.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 34.79452F ) );
            this.tableLayoutPanel4.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 65.20548F ) );
            this.tableLayoutPanel4.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 30F ) );
            this.tableLayoutPanel4.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 118F ) );
            this.tableLayoutPanel4.Controls.Add( this.lblGMTOffset, 0, 2 );
            this.tableLayoutPanel4.Controls.Add( this.lblDeviceIP, 0, 0 );
            this.tableLayoutPanel4.Controls.Add( this.txtVirtualName, 1, 1 );
            this.tableLayoutPanel4.Controls.Add( this.txtDeviceIP, 1, 0 );
            this.tableLayoutPanel4.Controls.Add( this.lblVirtualName, 0, 1 );
            this.tableLayoutPanel4.Controls.Add( this.cmdSelectDeviceIP, 2, 0 );
            this.tableLayoutPanel4.Controls.Add( this.tableLayoutPanel6, 1, 2 );
            this.tableLayoutPanel4.Location = new System.Drawing.Point( 5, 21 );
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 3;
            this.tableLayoutPanel4.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel4.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel4.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
            this.tableLayoutPanel4.Size = new System.Drawing.Size( 477, 92 );
            this.tableLayoutPanel4.TabIndex = 100;
            // 
            // lblGMTOffset
            // 
            this.lblGMTOffset.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblGMTOffset.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblGMTOffset.Appearance.Options.UseFont = true;
            this.lblGMTOffset.Location = new System.Drawing.Point( 3, 68 );
            this.lblGMTOffset.Name = "lblGMTOffset";
            this.lblGMTOffset.Size = new System.Drawing.Size( 58, 13 );
            this.lblGMTOffset.TabIndex = 58;
            this.lblGMTOffset.Text = "GMT Offset:";
            // 
            // lblDeviceIP
            // 
            this.lblDeviceIP.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblDeviceIP.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDeviceIP.Appearance.Options.UseFont = true;
            this.lblDeviceIP.Location = new System.Drawing.Point( 3, 8 );
            this.lblDeviceIP.Name = "lblDeviceIP";
            this.lblDeviceIP.Size = new System.Drawing.Size( 50, 13 );
            this.lblDeviceIP.TabIndex = 56;
            this.lblDeviceIP.Text = "Device IP:";
            // 
            // txtVirtualName
            // 
            this.txtVirtualName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtVirtualName.Location = new System.Drawing.Point( 117, 32 );
            this.txtVirtualName.Name = "txtVirtualName";
            this.txtVirtualName.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtVirtualName.Properties.Appearance.Options.UseFont = true;
            this.txtVirtualName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtVirtualName.Size = new System.Drawing.Size( 208, 19 );
            this.txtVirtualName.TabIndex = 15;
            // 
            // txtDeviceIP
            // 
            this.txtDeviceIP.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtDeviceIP.Location = new System.Drawing.Point( 117, 3 );
            this.txtDeviceIP.Name = "txtDeviceIP";
            this.txtDeviceIP.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtDeviceIP.Properties.Appearance.Options.UseFont = true;
            this.txtDeviceIP.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDeviceIP.Size = new System.Drawing.Size( 208, 19 );
            this.txtDeviceIP.TabIndex = 13;
            // 
            // lblVirtualName
            // 
            this.lblVirtualName.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblVirtualName.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblVirtualName.Appearance.Options.UseFont = true;
            this.lblVirtualName.Location = new System.Drawing.Point( 3, 37 );
            this.lblVirtualName.Name = "lblVirtualName";
            this.lblVirtualName.Size = new System.Drawing.Size( 31, 13 );
            this.lblVirtualName.TabIndex = 55;
            this.lblVirtualName.Text = "Name:";
            // 
            // cmdSelectDeviceIP
            // 
            this.cmdSelectDeviceIP.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.cmdSelectDeviceIP.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdSelectDeviceIP.Appearance.Options.UseFont = true;
            this.cmdSelectDeviceIP.Location = new System.Drawing.Point( 332, 3 );
            this.cmdSelectDeviceIP.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDeviceIP.Name = "cmdSelectDeviceIP";
            this.cmdSelectDeviceIP.Size = new System.Drawing.Size( 23, 23 );
            this.cmdSelectDeviceIP.TabIndex = 14;
            this.cmdSelectDeviceIP.Text = "...";
            this.cmdSelectDeviceIP.Click += new System.EventHandler(this.cmdSelectDeviceIP_Click);
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 3;
            this.tableLayoutPanel6.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel6.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel6.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel6.Controls.Add( this.cboGMTMins, 2, 0 );
            this.tableLayoutPanel6.Controls.Add( this.labelControl2, 1, 0 );
            this.tableLayoutPanel6.Controls.Add( this.cboGMTHours, 0, 0 );
            this.tableLayoutPanel6.Location = new System.Drawing.Point( 117, 61 );
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel6.Size = new System.Drawing.Size( 106, 28 );
            this.tableLayoutPanel6.TabIndex = 59;
            // 
            // cboGMTMins
            // 
            this.cboGMTMins.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.cboGMTMins.Location = new System.Drawing.Point( 60, 3 );
            this.cboGMTMins.Name = "cboGMTMins";
            this.cboGMTMins.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cboGMTMins.Properties.Appearance.Options.UseFont = true;
            this.cboGMTMins.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboGMTMins.Properties.Buttons.AddRange( new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton( DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)} );
            this.cboGMTMins.Properties.Columns.AddRange( new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTMins", "GMTMins")} );
            this.cboGMTMins.Properties.DisplayMember = "GMTMins";
            this.cboGMTMins.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTMins.Properties.NullText = "";
            this.cboGMTMins.Properties.PopupFormMinSize = new System.Drawing.Size( 10, 10 );
            this.cboGMTMins.Properties.ShowFooter = false;
            this.cboGMTMins.Properties.ShowHeader = false;
            this.cboGMTMins.Properties.ShowLines = false;
            this.cboGMTMins.Properties.ValueMember = "GMTMins";
            this.cboGMTMins.Size = new System.Drawing.Size( 42, 19 );
            this.cboGMTMins.TabIndex = 17;
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.labelControl2.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Location = new System.Drawing.Point( 51, 8 );
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size( 3, 13 );
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = ":";
            // 
            // cboGMTHours
            // 
            this.cboGMTHours.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.cboGMTHours.Location = new System.Drawing.Point( 3, 3 );
            this.cboGMTHours.Name = "cboGMTHours";
            this.cboGMTHours.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cboGMTHours.Properties.Appearance.Options.UseFont = true;
            this.cboGMTHours.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboGMTHours.Properties.Buttons.AddRange( new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton( DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)} );
            this.cboGMTHours.Properties.Columns.AddRange( new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTHours", "GMTHours")} );
            this.cboGMTHours.Properties.DisplayMember = "GMTHours";
            this.cboGMTHours.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTHours.Properties.NullText = "";
            this.cboGMTHours.Properties.PopupFormMinSize = new System.Drawing.Size( 10, 10 );
            this.cboGMTHours.Properties.ShowFooter = false;
            this.cboGMTHours.Properties.ShowHeader = false;
            this.cboGMTHours.Properties.ShowLines = false;
            this.cboGMTHours.Properties.ValueMember = "GMTHours";
            this.cboGMTHours.Size = new System.Drawing.Size( 42, 19 );
            this.cboGMTHours.TabIndex = 16;
            // 
            // grpDatabase
            // 
            this.grpDatabase.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpDatabase.Controls.Add( this.tableLayoutPanel3 );
            this.grpDatabase.Controls.Add( this.cmdTestDB );
            this.grpDatabase.Controls.Add( this.lblDatabaseTest );
            this.grpDatabase.Location = new System.Drawing.Point( 10, 235 );
            this.grpDatabase.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabase.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabase.Name = "grpDatabase";
            this.grpDatabase.Size = new System.Drawing.Size( 496, 117 );
            this.grpDatabase.TabIndex = 57;
            this.grpDatabase.Text = "Database";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel3.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel3.Controls.Add( this.tableLayoutPanel5, 1, 0 );
            this.tableLayoutPanel3.Controls.Add( this.optDatabase, 0, 0 );
            this.tableLayoutPanel3.Location = new System.Drawing.Point( 6, 21 );
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel3.Size = new System.Drawing.Size( 485, 58 );
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.tableLayoutPanel5.ColumnCount = 3;
            this.tableLayoutPanel5.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel5.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel5.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 95F ) );
            this.tableLayoutPanel5.Controls.Add( this.txtDatabaseName, 0, 1 );
            this.tableLayoutPanel5.Controls.Add( this.cmdSelectDatabase, 1, 1 );
            this.tableLayoutPanel5.Location = new System.Drawing.Point( 126, 3 );
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 2;
            this.tableLayoutPanel5.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
            this.tableLayoutPanel5.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 29F ) );
            this.tableLayoutPanel5.Size = new System.Drawing.Size( 356, 49 );
            this.tableLayoutPanel5.TabIndex = 0;
            // 
            // txtDatabaseName
            // 
            this.txtDatabaseName.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.txtDatabaseName.Location = new System.Drawing.Point( 3, 25 );
            this.txtDatabaseName.Name = "txtDatabaseName";
            this.txtDatabaseName.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtDatabaseName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseName.Size = new System.Drawing.Size( 217, 19 );
            this.txtDatabaseName.TabIndex = 10;
            this.txtDatabaseName.EditValueChanged += new System.EventHandler(this.txtDatabaseName_EditValueChanged);
            // 
            // cmdSelectDatabase
            // 
            this.cmdSelectDatabase.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.cmdSelectDatabase.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdSelectDatabase.Appearance.Options.UseFont = true;
            this.cmdSelectDatabase.Location = new System.Drawing.Point( 226, 23 );
            this.cmdSelectDatabase.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabase.Name = "cmdSelectDatabase";
            this.cmdSelectDatabase.Size = new System.Drawing.Size( 23, 23 );
            this.cmdSelectDatabase.TabIndex = 11;
            this.cmdSelectDatabase.Text = "...";
            this.cmdSelectDatabase.Click += new System.EventHandler(this.cmdSelectDatabase_Click);
            // 
            // optDatabase
            // 
            this.optDatabase.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.optDatabase.Location = new System.Drawing.Point( 3, 4 );
            this.optDatabase.Name = "optDatabase";
            this.optDatabase.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.optDatabase.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.optDatabase.Properties.Appearance.Options.UseBackColor = true;
            this.optDatabase.Properties.Appearance.Options.UseFont = true;
            this.optDatabase.Properties.Items.AddRange( new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem("NewDatabase", "New Database"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem("ExistingDatabase", "Existing Database")} );
            this.optDatabase.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.optDatabase.Size = new System.Drawing.Size( 117, 50 );
            this.optDatabase.TabIndex = 9;
            this.optDatabase.EditValueChanged += new System.EventHandler(this.optDatabase_ValueChanged);
            // 
            // cmdTestDB
            // 
            this.cmdTestDB.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.cmdTestDB.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.cmdTestDB.Appearance.Options.UseFont = true;
            this.cmdTestDB.Location = new System.Drawing.Point( 413, 85 );
            this.cmdTestDB.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestDB.Name = "cmdTestDB";
            this.cmdTestDB.Size = new System.Drawing.Size( 75, 23 );
            this.cmdTestDB.TabIndex = 12;
            this.cmdTestDB.Text = "Test";
            this.cmdTestDB.Click += new System.EventHandler(this.cmdTestDB_Click);
            // 
            // lblDatabaseTest
            // 
            this.lblDatabaseTest.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblDatabaseTest.Appearance.Options.UseFont = true;
            this.lblDatabaseTest.Location = new System.Drawing.Point( 9, 90 );
            this.lblDatabaseTest.Name = "lblDatabaseTest";
            this.lblDatabaseTest.Size = new System.Drawing.Size( 127, 13 );
            this.lblDatabaseTest.TabIndex = 55;
            this.lblDatabaseTest.Text = "Test database connection:";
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
            this.bgwTestDBConnection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwTestDBConnection_DoWork);
            this.bgwTestDBConnection.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwTestDBConnection_ProgressChanged);
            this.bgwTestDBConnection.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwTestDBConnection_RunWorkerCompleted);
            // 
            // grpDebug
            // 
            this.grpDebug.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpDebug.Controls.Add( this.tableLayoutPanel2 );
            this.grpDebug.Location = new System.Drawing.Point( 10, 477 );
            this.grpDebug.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDebug.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDebug.Name = "grpDebug";
            this.grpDebug.Size = new System.Drawing.Size( 496, 87 );
            this.grpDebug.TabIndex = 59;
            this.grpDebug.Text = "Debug Options";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel2.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.tableLayoutPanel2.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 119F ) );
            this.tableLayoutPanel2.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
            this.tableLayoutPanel2.Controls.Add( this.lblNamePostfix, 0, 1 );
            this.tableLayoutPanel2.Controls.Add( this.txtNumberOfCopies, 1, 0 );
            this.tableLayoutPanel2.Controls.Add( this.lblNumberOfCopiesOfNode, 0, 0 );
            this.tableLayoutPanel2.Controls.Add( this.labelControl1, 1, 1 );
            this.tableLayoutPanel2.Location = new System.Drawing.Point( 5, 21 );
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel2.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.tableLayoutPanel2.Size = new System.Drawing.Size( 477, 59 );
            this.tableLayoutPanel2.TabIndex = 100;
            // 
            // lblNamePostfix
            // 
            this.lblNamePostfix.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblNamePostfix.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblNamePostfix.Appearance.Options.UseFont = true;
            this.lblNamePostfix.Location = new System.Drawing.Point( 3, 37 );
            this.lblNamePostfix.Name = "lblNamePostfix";
            this.lblNamePostfix.Size = new System.Drawing.Size( 107, 13 );
            this.lblNamePostfix.TabIndex = 57;
            this.lblNamePostfix.Text = "Name postfix template:";
            // 
            // txtNumberOfCopies
            // 
            this.txtNumberOfCopies.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.txtNumberOfCopies.Location = new System.Drawing.Point( 134, 3 );
            this.txtNumberOfCopies.Name = "txtNumberOfCopies";
            this.txtNumberOfCopies.Properties.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.txtNumberOfCopies.Properties.Appearance.Options.UseFont = true;
            this.txtNumberOfCopies.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtNumberOfCopies.Properties.Mask.EditMask = "\\d{0,5}";
            this.txtNumberOfCopies.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.txtNumberOfCopies.Size = new System.Drawing.Size( 59, 19 );
            this.txtNumberOfCopies.TabIndex = 18;
            // 
            // lblNumberOfCopiesOfNode
            // 
            this.lblNumberOfCopiesOfNode.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.lblNumberOfCopiesOfNode.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblNumberOfCopiesOfNode.Appearance.Options.UseFont = true;
            this.lblNumberOfCopiesOfNode.Location = new System.Drawing.Point( 3, 8 );
            this.lblNumberOfCopiesOfNode.Name = "lblNumberOfCopiesOfNode";
            this.lblNumberOfCopiesOfNode.Size = new System.Drawing.Size( 125, 13 );
            this.lblNumberOfCopiesOfNode.TabIndex = 56;
            this.lblNumberOfCopiesOfNode.Text = "Number of copies of node:";
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Left ) );
            this.labelControl1.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point( 134, 37 );
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size( 206, 13 );
            this.labelControl1.TabIndex = 58;
            this.labelControl1.Text = "\'_#####\' where bar (#) sybolizes a number.";
            // 
            // ucAddNodes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.grpDebug );
            this.Controls.Add( this.grpProperties );
            this.Controls.Add( this.grpDatabase );
            this.Controls.Add( this.lblDescription );
            this.Controls.Add( this.grpDatabaseEngine );
            this.Name = "ucAddNodes";
            this.Size = new System.Drawing.Size( 516, 577 );
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).EndInit();
            this.grpDatabaseEngine.ResumeLayout( false );
            this.tableLayoutPanel1.ResumeLayout( false );
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpProperties)).EndInit();
            this.grpProperties.ResumeLayout( false );
            this.tableLayoutPanel4.ResumeLayout( false );
            this.tableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceIP.Properties)).EndInit();
            this.tableLayoutPanel6.ResumeLayout( false );
            this.tableLayoutPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabase)).EndInit();
            this.grpDatabase.ResumeLayout( false );
            this.grpDatabase.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout( false );
            this.tableLayoutPanel5.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDebug)).EndInit();
            this.grpDebug.ResumeLayout( false );
            this.tableLayoutPanel2.ResumeLayout( false );
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumberOfCopies.Properties)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion

        private DevExpress.XtraEditors.GroupControl grpDatabaseEngine;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.LookUpEdit cboDatabaseEngine;
        private DevExpress.XtraEditors.LabelControl lblSelectDatabaseEngine;
        private DevExpress.XtraEditors.SimpleButton cmdSQLExpressInstall;
        private DevExpress.XtraEditors.TextEdit txtDatabasePassword;
        private DevExpress.XtraEditors.TextEdit txtDatabaseUserName;
        private DevExpress.XtraEditors.TextEdit txtDatabaseServerName;
        private DevExpress.XtraEditors.LabelControl lblDatabasePassword;
        private DevExpress.XtraEditors.LabelControl lblDatabaseUserName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseServerName;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabaseEngine;
        private DevExpress.XtraEditors.CheckEdit chkSaveSettings;
        private DevExpress.XtraEditors.SimpleButton cmdTestEngine;
        private DevExpress.XtraEditors.GroupControl grpProperties;
        private DevExpress.XtraEditors.TextEdit txtVirtualName;
        private DevExpress.XtraEditors.LabelControl lblVirtualName;
        private DevExpress.XtraEditors.GroupControl grpDatabase;
        private DevExpress.XtraEditors.SimpleButton cmdTestDB;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabase;
        private DevExpress.XtraEditors.TextEdit txtDatabaseName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseTest;
        private DevExpress.XtraEditors.RadioGroup optDatabase;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDeviceIP;
        private DevExpress.XtraEditors.TextEdit txtDeviceIP;
        private DevExpress.XtraEditors.LabelControl lblDeviceIP;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.ComponentModel.BackgroundWorker bgwTestDBEngine;
        private System.ComponentModel.BackgroundWorker bgwTestDBConnection;
        private DevExpress.XtraEditors.GroupControl grpDebug;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.TextEdit txtNumberOfCopies;
        private DevExpress.XtraEditors.LabelControl lblNumberOfCopiesOfNode;
        private DevExpress.XtraEditors.LabelControl lblNamePostfix;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl lblGMTOffset;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private DevExpress.XtraEditors.LookUpEdit cboGMTMins;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LookUpEdit cboGMTHours;
    }
}
