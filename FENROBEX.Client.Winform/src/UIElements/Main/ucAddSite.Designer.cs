namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucAddSite
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.grpDatabaseEngine = new DevExpress.XtraEditors.GroupControl();
            this.cmdSetDefaults = new DevExpress.XtraEditors.SimpleButton();
            this.chkSaveSettings = new DevExpress.XtraEditors.CheckEdit();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cboDatabaseEngine = new DevExpress.XtraEditors.LookUpEdit();
            this.lblSelectDatabaseEngine = new DevExpress.XtraEditors.LabelControl();
            this.cmdSQLExpressInstall = new DevExpress.XtraEditors.SimpleButton();
            this.lblDatabasePassword = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabasePassword = new DevExpress.XtraEditors.TextEdit();
            this.lblDatabaseUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
            this.txtDatabaseServerName = new DevExpress.XtraEditors.TextEdit();
            this.cmdSelectDatabaseEngine = new DevExpress.XtraEditors.SimpleButton();
            this.cmdTestEngine = new DevExpress.XtraEditors.SimpleButton();
            this.grpDatabase = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.optDatabase = new DevExpress.XtraEditors.RadioGroup();
            this.cmdSelectDatabase = new DevExpress.XtraEditors.SimpleButton();
            this.txtDatabaseName = new DevExpress.XtraEditors.TextEdit();
            this.cmdTestDB = new DevExpress.XtraEditors.SimpleButton();
            this.lblDatabaseTest = new DevExpress.XtraEditors.LabelControl();
            this.grpProperties = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.txtVirtualName = new DevExpress.XtraEditors.TextEdit();
            this.lblVirtualName = new DevExpress.XtraEditors.LabelControl();
            this.bgwTestDBEngine = new System.ComponentModel.BackgroundWorker();
            this.bgwTestDBConnection = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).BeginInit();
            this.grpDatabaseEngine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabase)).BeginInit();
            this.grpDatabase.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpProperties)).BeginInit();
            this.grpProperties.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).BeginInit();
            this.SuspendLayout();

            this.lblDescription.Location = new System.Drawing.Point(10, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(176, 13);
            this.lblDescription.TabIndex = 42;
            this.lblDescription.Text = "This operation will create a new Site.";

            this.grpDatabaseEngine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDatabaseEngine.Controls.Add(this.cmdSetDefaults);
            this.grpDatabaseEngine.Controls.Add(this.chkSaveSettings);
            this.grpDatabaseEngine.Controls.Add(this.tableLayoutPanel1);
            this.grpDatabaseEngine.Location = new System.Drawing.Point(10, 29);
            this.grpDatabaseEngine.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabaseEngine.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabaseEngine.Name = "grpDatabaseEngine";
            this.grpDatabaseEngine.Size = new System.Drawing.Size(473, 214);
            this.grpDatabaseEngine.TabIndex = 43;
            this.grpDatabaseEngine.Text = "Database Engine";

            this.cmdSetDefaults.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cmdSetDefaults.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSetDefaults.Appearance.Options.UseFont = true;
            this.cmdSetDefaults.Appearance.Options.UseTextOptions = true;
            this.cmdSetDefaults.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSetDefaults.Location = new System.Drawing.Point(388, 165);
            this.cmdSetDefaults.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSetDefaults.Name = "cmdSetDefaults";
            this.cmdSetDefaults.Size = new System.Drawing.Size(75, 23);
            this.cmdSetDefaults.TabIndex = 50;
            this.cmdSetDefaults.Text = "Set Defaults";
            this.cmdSetDefaults.Click += new System.EventHandler(this.cmdSetDefaults_Click);

            this.chkSaveSettings.Location = new System.Drawing.Point(6, 190);
            this.chkSaveSettings.Name = "chkSaveSettings";
            this.chkSaveSettings.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSaveSettings.Properties.Appearance.Options.UseFont = true;
            this.chkSaveSettings.Properties.Caption = "Save Settings";
            this.chkSaveSettings.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSaveSettings.Size = new System.Drawing.Size(455, 19);
            this.chkSaveSettings.TabIndex = 8;
            this.chkSaveSettings.CheckedChanged += new System.EventHandler(this.chkSaveSettings_CheckedChanged);

            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cboDatabaseEngine, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblSelectDatabaseEngine, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmdSQLExpressInstall, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabasePassword, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabasePassword, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseUserName, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseServerName, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseUserName, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseServerName, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmdSelectDatabaseEngine, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmdTestEngine, 3, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 21);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(461, 138);
            this.tableLayoutPanel1.TabIndex = 0;

            this.cboDatabaseEngine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cboDatabaseEngine.Location = new System.Drawing.Point(124, 15);
            this.cboDatabaseEngine.Name = "cboDatabaseEngine";
            this.cboDatabaseEngine.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDatabaseEngine.Properties.Appearance.Options.UseFont = true;
            this.cboDatabaseEngine.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDatabaseEngine.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDatabaseEngine.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key", "key")});
            this.cboDatabaseEngine.Properties.DisplayMember = "Key";
            this.cboDatabaseEngine.Properties.DropDownRows = 3;
            this.cboDatabaseEngine.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboDatabaseEngine.Properties.NullText = "";
            this.cboDatabaseEngine.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboDatabaseEngine.Properties.ShowFooter = false;
            this.cboDatabaseEngine.Properties.ShowHeader = false;
            this.cboDatabaseEngine.Properties.ShowLines = false;
            this.cboDatabaseEngine.Properties.ValueMember = "Key";
            this.cboDatabaseEngine.Size = new System.Drawing.Size(119, 19);
            this.cboDatabaseEngine.TabIndex = 0;
            this.cboDatabaseEngine.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cboDatabaseEngine_QueryPopUp);

            this.lblSelectDatabaseEngine.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.lblSelectDatabaseEngine.Location = new System.Drawing.Point(3, 18);
            this.lblSelectDatabaseEngine.Name = "lblSelectDatabaseEngine";
            this.lblSelectDatabaseEngine.Size = new System.Drawing.Size(115, 13);
            this.lblSelectDatabaseEngine.TabIndex = 43;
            this.lblSelectDatabaseEngine.Text = "Select database engine:";

            this.cmdSQLExpressInstall.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cmdSQLExpressInstall.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSQLExpressInstall.Appearance.Options.UseFont = true;
            this.cmdSQLExpressInstall.Appearance.Options.UseTextOptions = true;
            this.cmdSQLExpressInstall.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cmdSQLExpressInstall.Location = new System.Drawing.Point(353, 3);
            this.cmdSQLExpressInstall.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSQLExpressInstall.Name = "cmdSQLExpressInstall";
            this.cmdSQLExpressInstall.Size = new System.Drawing.Size(105, 44);
            this.cmdSQLExpressInstall.TabIndex = 1;
            this.cmdSQLExpressInstall.Text = "SQL Express Install";
            this.cmdSQLExpressInstall.Click += new System.EventHandler(this.cmdSQLExpressInstall_Click);

            this.lblDatabasePassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabasePassword.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabasePassword.Appearance.Options.UseFont = true;
            this.lblDatabasePassword.Location = new System.Drawing.Point(3, 114);
            this.lblDatabasePassword.Name = "lblDatabasePassword";
            this.lblDatabasePassword.Size = new System.Drawing.Size(49, 13);
            this.lblDatabasePassword.TabIndex = 50;
            this.lblDatabasePassword.Text = "Password:";

            this.txtDatabasePassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabasePassword.Location = new System.Drawing.Point(124, 111);
            this.txtDatabasePassword.Name = "txtDatabasePassword";
            this.txtDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabasePassword.Properties.Appearance.Options.UseFont = true;
            this.txtDatabasePassword.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabasePassword.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDatabasePassword.Properties.PasswordChar = '*';
            this.txtDatabasePassword.Size = new System.Drawing.Size(119, 19);
            this.txtDatabasePassword.TabIndex = 5;
            this.txtDatabasePassword.EditValueChanged += new System.EventHandler(this.txtDatabasePassword_ValueChanged);
            this.txtDatabasePassword.TextChanged += new System.EventHandler(this.txtDatabasePassword_TextChanged);

            this.lblDatabaseUserName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseUserName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseUserName.Appearance.Options.UseFont = true;
            this.lblDatabaseUserName.Location = new System.Drawing.Point(3, 85);
            this.lblDatabaseUserName.Name = "lblDatabaseUserName";
            this.lblDatabaseUserName.Size = new System.Drawing.Size(51, 13);
            this.lblDatabaseUserName.TabIndex = 49;
            this.lblDatabaseUserName.Text = "Username:";

            this.lblDatabaseServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseServerName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseServerName.Appearance.Options.UseFont = true;
            this.lblDatabaseServerName.Location = new System.Drawing.Point(3, 58);
            this.lblDatabaseServerName.Name = "lblDatabaseServerName";
            this.lblDatabaseServerName.Size = new System.Drawing.Size(110, 13);
            this.lblDatabaseServerName.TabIndex = 46;
            this.lblDatabaseServerName.Text = "Database server name:";

            this.txtDatabaseUserName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabaseUserName.Location = new System.Drawing.Point(124, 82);
            this.txtDatabaseUserName.Name = "txtDatabaseUserName";
            this.txtDatabaseUserName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseUserName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseUserName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseUserName.Size = new System.Drawing.Size(119, 19);
            this.txtDatabaseUserName.TabIndex = 4;
            this.txtDatabaseUserName.EditValueChanged += new System.EventHandler(this.txtDatabaseUserName_ValueChanged);
            this.txtDatabaseUserName.TextChanged += new System.EventHandler(this.txtDatabaseUserName_TextChanged);

            this.txtDatabaseServerName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabaseServerName.Location = new System.Drawing.Point(124, 55);
            this.txtDatabaseServerName.Name = "txtDatabaseServerName";
            this.txtDatabaseServerName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseServerName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseServerName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseServerName.Size = new System.Drawing.Size(119, 19);
            this.txtDatabaseServerName.TabIndex = 2;
            this.txtDatabaseServerName.EditValueChanged += new System.EventHandler(this.txtDatabaseServerName_ValueChanged);
            this.txtDatabaseServerName.TextChanged += new System.EventHandler(this.txtDatabaseServerName_TextChanged);

            this.cmdSelectDatabaseEngine.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.cmdSelectDatabaseEngine.Location = new System.Drawing.Point(249, 53);
            this.cmdSelectDatabaseEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabaseEngine.Name = "cmdSelectDatabaseEngine";
            this.cmdSelectDatabaseEngine.Size = new System.Drawing.Size(23, 23);
            this.cmdSelectDatabaseEngine.TabIndex = 3;
            this.cmdSelectDatabaseEngine.Text = "...";
            this.cmdSelectDatabaseEngine.Click += new System.EventHandler(this.cmdSelectDatabaseEngine_Click);

            this.cmdTestEngine.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cmdTestEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestEngine.Appearance.Options.UseFont = true;
            this.cmdTestEngine.Location = new System.Drawing.Point(383, 109);
            this.cmdTestEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestEngine.Name = "cmdTestEngine";
            this.cmdTestEngine.Size = new System.Drawing.Size(75, 23);
            this.cmdTestEngine.TabIndex = 6;
            this.cmdTestEngine.Text = "Test";
            this.cmdTestEngine.Click += new System.EventHandler(this.cmdTestEngine_Click);

            this.grpDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDatabase.Controls.Add(this.tableLayoutPanel3);
            this.grpDatabase.Controls.Add(this.cmdTestDB);
            this.grpDatabase.Controls.Add(this.lblDatabaseTest);
            this.grpDatabase.Location = new System.Drawing.Point(10, 249);
            this.grpDatabase.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabase.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabase.Name = "grpDatabase";
            this.grpDatabase.Size = new System.Drawing.Size(473, 112);
            this.grpDatabase.TabIndex = 44;
            this.grpDatabase.Text = "Database";

            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 4;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 108F));
            this.tableLayoutPanel3.Controls.Add(this.optDatabase, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.cmdSelectDatabase, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.txtDatabaseName, 1, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(5, 21);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(463, 56);
            this.tableLayoutPanel3.TabIndex = 0;

            this.optDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.optDatabase.Location = new System.Drawing.Point(3, 3);
            this.optDatabase.Name = "optDatabase";
            this.optDatabase.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.optDatabase.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optDatabase.Properties.Appearance.Options.UseBackColor = true;
            this.optDatabase.Properties.Appearance.Options.UseFont = true;
            this.optDatabase.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.optDatabase.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem("NewDatabase", "New Database"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem("ExistingDatabase", "Existing Database")});
            this.optDatabase.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.optDatabase.Size = new System.Drawing.Size(115, 50);
            this.optDatabase.TabIndex = 9;
            this.optDatabase.SelectedIndexChanged += new System.EventHandler(this.optDatabase_ValueChanged);
            this.optDatabase.EditValueChanged += new System.EventHandler(this.optDatabase_ValueChanged);

            this.cmdSelectDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdSelectDatabase.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectDatabase.Appearance.Options.UseFont = true;
            this.cmdSelectDatabase.Location = new System.Drawing.Point(329, 16);
            this.cmdSelectDatabase.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabase.Name = "cmdSelectDatabase";
            this.cmdSelectDatabase.Size = new System.Drawing.Size(23, 23);
            this.cmdSelectDatabase.TabIndex = 11;
            this.cmdSelectDatabase.Text = "...";
            this.cmdSelectDatabase.Click += new System.EventHandler(this.cmdSelectDatabase_Click);

            this.txtDatabaseName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabaseName.Location = new System.Drawing.Point(124, 18);
            this.txtDatabaseName.Name = "txtDatabaseName";
            this.txtDatabaseName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseName.Size = new System.Drawing.Size(199, 19);
            this.txtDatabaseName.TabIndex = 10;
            this.txtDatabaseName.EditValueChanged += new System.EventHandler(this.txtDatabaseName_EditValueChanged);

            this.cmdTestDB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdTestDB.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestDB.Appearance.Options.UseFont = true;
            this.cmdTestDB.Location = new System.Drawing.Point(391, 83);
            this.cmdTestDB.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestDB.Name = "cmdTestDB";
            this.cmdTestDB.Size = new System.Drawing.Size(75, 23);
            this.cmdTestDB.TabIndex = 12;
            this.cmdTestDB.Text = "Test";
            this.cmdTestDB.Click += new System.EventHandler(this.cmdTestDB_Click);

            this.lblDatabaseTest.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseTest.Appearance.Options.UseFont = true;
            this.lblDatabaseTest.Location = new System.Drawing.Point(8, 83);
            this.lblDatabaseTest.Name = "lblDatabaseTest";
            this.lblDatabaseTest.Size = new System.Drawing.Size(127, 13);
            this.lblDatabaseTest.TabIndex = 55;
            this.lblDatabaseTest.Text = "Test database connection:";

            this.grpProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpProperties.Controls.Add(this.tableLayoutPanel4);
            this.grpProperties.Location = new System.Drawing.Point(10, 367);
            this.grpProperties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpProperties.LookAndFeel.UseWindowsXPTheme = true;
            this.grpProperties.Name = "grpProperties";
            this.grpProperties.Size = new System.Drawing.Size(473, 59);
            this.grpProperties.TabIndex = 56;
            this.grpProperties.Text = "Properties";

            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34.65909F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65.34091F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 144F));
            this.tableLayoutPanel4.Controls.Add(this.txtVirtualName, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.lblVirtualName, 0, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(5, 23);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(461, 30);
            this.tableLayoutPanel4.TabIndex = 0;

            this.txtVirtualName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVirtualName.Location = new System.Drawing.Point(112, 5);
            this.txtVirtualName.Name = "txtVirtualName";
            this.txtVirtualName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVirtualName.Properties.Appearance.Options.UseFont = true;
            this.txtVirtualName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtVirtualName.Size = new System.Drawing.Size(201, 19);
            this.txtVirtualName.TabIndex = 13;

            this.lblVirtualName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblVirtualName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVirtualName.Appearance.Options.UseFont = true;
            this.lblVirtualName.Location = new System.Drawing.Point(3, 8);
            this.lblVirtualName.Name = "lblVirtualName";
            this.lblVirtualName.Size = new System.Drawing.Size(31, 13);
            this.lblVirtualName.TabIndex = 55;
            this.lblVirtualName.Text = "Name:";

            this.bgwTestDBEngine.WorkerReportsProgress = true;
            this.bgwTestDBEngine.WorkerSupportsCancellation = true;
            this.bgwTestDBEngine.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwTestDBEngine_DoWork);
            this.bgwTestDBEngine.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwTestDBEngine_ProgressChanged);
            this.bgwTestDBEngine.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwTestDBEngine_RunWorkerCompleted);

            this.bgwTestDBConnection.WorkerReportsProgress = true;
            this.bgwTestDBConnection.WorkerSupportsCancellation = true;
            this.bgwTestDBConnection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwTestDBConnection_DoWork);
            this.bgwTestDBConnection.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwTestDBConnection_ProgressChanged);
            this.bgwTestDBConnection.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwTestDBConnection_RunWorkerCompleted);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpProperties);
            this.Controls.Add(this.grpDatabase);
            this.Controls.Add(this.grpDatabaseEngine);
            this.Controls.Add(this.lblDescription);
            this.Name = "ucAddSite";
            this.Size = new System.Drawing.Size(491, 431);
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).EndInit();
            this.grpDatabaseEngine.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabase)).EndInit();
            this.grpDatabase.ResumeLayout(false);
            this.grpDatabase.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.optDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpProperties)).EndInit();
            this.grpProperties.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.GroupControl grpDatabaseEngine;
        private DevExpress.XtraEditors.LookUpEdit cboDatabaseEngine;
        private DevExpress.XtraEditors.LabelControl lblSelectDatabaseEngine;
        private DevExpress.XtraEditors.SimpleButton cmdSQLExpressInstall;
        private DevExpress.XtraEditors.LabelControl lblDatabaseServerName;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabaseEngine;
        private DevExpress.XtraEditors.TextEdit txtDatabaseServerName;
        private DevExpress.XtraEditors.CheckEdit chkSaveSettings;
        private DevExpress.XtraEditors.SimpleButton cmdTestEngine;
        private DevExpress.XtraEditors.TextEdit txtDatabasePassword;
        private DevExpress.XtraEditors.TextEdit txtDatabaseUserName;
        private DevExpress.XtraEditors.LabelControl lblDatabasePassword;
        private DevExpress.XtraEditors.LabelControl lblDatabaseUserName;
        private DevExpress.XtraEditors.GroupControl grpDatabase;
        private DevExpress.XtraEditors.RadioGroup optDatabase;
        private DevExpress.XtraEditors.SimpleButton cmdTestDB;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabase;
        private DevExpress.XtraEditors.TextEdit txtDatabaseName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseTest;
        private DevExpress.XtraEditors.GroupControl grpProperties;
        private DevExpress.XtraEditors.TextEdit txtVirtualName;
        private DevExpress.XtraEditors.LabelControl lblVirtualName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.ComponentModel.BackgroundWorker bgwTestDBEngine;
        private System.ComponentModel.BackgroundWorker bgwTestDBConnection;
        private DevExpress.XtraEditors.SimpleButton cmdSetDefaults;
    }
}
