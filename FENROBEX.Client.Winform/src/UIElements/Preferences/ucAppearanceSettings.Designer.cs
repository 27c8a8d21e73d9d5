namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    partial class ucAppearanceSettings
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
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.grpRefresh = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblUnit = new DevExpress.XtraEditors.LabelControl();
            this.txtRefreshScreen = new DevExpress.XtraEditors.TextEdit();
            this.lblRefreshScreen = new DevExpress.XtraEditors.LabelControl();
            this.chkEnableFontCorrection = new DevExpress.XtraEditors.CheckEdit();
            this.lblEnableFontCorrection = new DevExpress.XtraEditors.LabelControl();
            this.grpSkin = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblSkin = new DevExpress.XtraEditors.LabelControl();
            this.cboSkin = new DevExpress.XtraEditors.LookUpEdit();
            this.grpPopups = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblMaxDisplayedPopups = new DevExpress.XtraEditors.LabelControl();
            this.txtMaxDisplayedPopups = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grpRefresh)).BeginInit();
            this.grpRefresh.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtRefreshScreen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableFontCorrection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSkin)).BeginInit();
            this.grpSkin.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboSkin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpPopups)).BeginInit();
            this.grpPopups.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxDisplayedPopups.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // grpRefresh
            // 
            this.grpRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpRefresh.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpRefresh.Appearance.Options.UseFont = true;
            this.grpRefresh.Controls.Add(this.tableLayoutPanel1);
            this.grpRefresh.Location = new System.Drawing.Point(10, 69);
            this.grpRefresh.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpRefresh.LookAndFeel.UseWindowsXPTheme = true;
            this.grpRefresh.Name = "grpRefresh";
            this.grpRefresh.Size = new System.Drawing.Size(349, 54);
            this.grpRefresh.TabIndex = 116;
            this.grpRefresh.Text = "Screen Refresh";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 188F));
            this.tableLayoutPanel1.Controls.Add(this.lblUnit, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtRefreshScreen, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblRefreshScreen, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 21);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(327, 26);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // lblUnit
            // 
            this.lblUnit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblUnit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUnit.Appearance.Options.UseFont = true;
            this.lblUnit.Location = new System.Drawing.Point(159, 6);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(56, 13);
            this.lblUnit.TabIndex = 6;
            this.lblUnit.Text = "milliseconds";
            // 
            // txtRefreshScreen
            // 
            this.txtRefreshScreen.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtRefreshScreen.Location = new System.Drawing.Point(113, 3);
            this.txtRefreshScreen.Name = "txtRefreshScreen";
            this.txtRefreshScreen.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRefreshScreen.Properties.Appearance.Options.UseFont = true;
            this.txtRefreshScreen.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtRefreshScreen.Properties.Mask.EditMask = "f0";
            this.txtRefreshScreen.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtRefreshScreen.Properties.MaxLength = 2;
            this.txtRefreshScreen.Size = new System.Drawing.Size(40, 19);
            this.txtRefreshScreen.TabIndex = 5;
            this.txtRefreshScreen.EditValueChanged += new System.EventHandler(this.txtRefreshScreen_EditValueChanged);
            // 
            // lblRefreshScreen
            // 
            this.lblRefreshScreen.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblRefreshScreen.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRefreshScreen.Appearance.Options.UseFont = true;
            this.lblRefreshScreen.Location = new System.Drawing.Point(3, 6);
            this.lblRefreshScreen.Name = "lblRefreshScreen";
            this.lblRefreshScreen.Size = new System.Drawing.Size(104, 13);
            this.lblRefreshScreen.TabIndex = 0;
            this.lblRefreshScreen.Text = "Refresh screen every:";
            // 
            // chkEnableFontCorrection
            // 
            this.chkEnableFontCorrection.Location = new System.Drawing.Point(8, 193);
            this.chkEnableFontCorrection.Name = "chkEnableFontCorrection";
            this.chkEnableFontCorrection.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkEnableFontCorrection.Properties.Appearance.Options.UseFont = true;
            this.chkEnableFontCorrection.Properties.Caption = "";
            this.chkEnableFontCorrection.Size = new System.Drawing.Size(18, 19);
            this.chkEnableFontCorrection.TabIndex = 117;
            this.chkEnableFontCorrection.CheckedChanged += new System.EventHandler(this.chkEnableFontCorrection_CheckedChanged);
            // 
            // lblEnableFontCorrection
            // 
            this.lblEnableFontCorrection.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEnableFontCorrection.Appearance.Options.UseFont = true;
            this.lblEnableFontCorrection.Location = new System.Drawing.Point(28, 196);
            this.lblEnableFontCorrection.Name = "lblEnableFontCorrection";
            this.lblEnableFontCorrection.Size = new System.Drawing.Size(104, 13);
            this.lblEnableFontCorrection.TabIndex = 120;
            this.lblEnableFontCorrection.Text = "Enable font correction";
            // 
            // grpSkin
            // 
            this.grpSkin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSkin.Controls.Add(this.tableLayoutPanel2);
            this.grpSkin.Location = new System.Drawing.Point(10, 3);
            this.grpSkin.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpSkin.LookAndFeel.UseWindowsXPTheme = true;
            this.grpSkin.Name = "grpSkin";
            this.grpSkin.Size = new System.Drawing.Size(349, 60);
            this.grpSkin.TabIndex = 121;
            this.grpSkin.Text = "Skin Selection";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lblSkin, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cboSkin, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(15, 26);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(327, 27);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // lblSkin
            // 
            this.lblSkin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSkin.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSkin.Appearance.Options.UseFont = true;
            this.lblSkin.Location = new System.Drawing.Point(3, 7);
            this.lblSkin.Name = "lblSkin";
            this.lblSkin.Size = new System.Drawing.Size(55, 13);
            this.lblSkin.TabIndex = 1;
            this.lblSkin.Text = "Select skin:";
            // 
            // cboSkin
            // 
            this.cboSkin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboSkin.Location = new System.Drawing.Point(64, 4);
            this.cboSkin.Name = "cboSkin";
            this.cboSkin.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboSkin.Properties.Appearance.Options.UseFont = true;
            this.cboSkin.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboSkin.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboSkin.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key", "key", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("value", "value")});
            this.cboSkin.Properties.DisplayMember = "value";
            this.cboSkin.Properties.NullText = "";
            this.cboSkin.Properties.PopupSizeable = false;
            this.cboSkin.Properties.ShowFooter = false;
            this.cboSkin.Properties.ShowHeader = false;
            this.cboSkin.Properties.ValueMember = "key";
            this.cboSkin.Size = new System.Drawing.Size(161, 19);
            this.cboSkin.TabIndex = 2;
            this.cboSkin.EditValueChanged += new System.EventHandler(this.cboSkin_EditValueChanged);
            // 
            // grpPopups
            // 
            this.grpPopups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPopups.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpPopups.Appearance.Options.UseFont = true;
            this.grpPopups.Controls.Add(this.tableLayoutPanel3);
            this.grpPopups.Location = new System.Drawing.Point(10, 129);
            this.grpPopups.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpPopups.LookAndFeel.UseWindowsXPTheme = true;
            this.grpPopups.Name = "grpPopups";
            this.grpPopups.Size = new System.Drawing.Size(349, 58);
            this.grpPopups.TabIndex = 117;
            this.grpPopups.Text = "Popup Settings";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.lblMaxDisplayedPopups, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.txtMaxDisplayedPopups, 1, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(15, 21);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(327, 26);
            this.tableLayoutPanel3.TabIndex = 6;
            // 
            // lblMaxDisplayedPopups
            // 
            this.lblMaxDisplayedPopups.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblMaxDisplayedPopups.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaxDisplayedPopups.Appearance.Options.UseFont = true;
            this.lblMaxDisplayedPopups.Location = new System.Drawing.Point(3, 6);
            this.lblMaxDisplayedPopups.Name = "lblMaxDisplayedPopups";
            this.lblMaxDisplayedPopups.Size = new System.Drawing.Size(132, 13);
            this.lblMaxDisplayedPopups.TabIndex = 37;
            this.lblMaxDisplayedPopups.Text = "Maximum displayed popups:";
            // 
            // txtMaxDisplayedPopups
            // 
            this.txtMaxDisplayedPopups.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtMaxDisplayedPopups.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtMaxDisplayedPopups.Location = new System.Drawing.Point(141, 3);
            this.txtMaxDisplayedPopups.Name = "txtMaxDisplayedPopups";
            this.txtMaxDisplayedPopups.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtMaxDisplayedPopups.Properties.Appearance.Options.UseFont = true;
            this.txtMaxDisplayedPopups.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtMaxDisplayedPopups.Properties.Mask.EditMask = "###";
            this.txtMaxDisplayedPopups.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.txtMaxDisplayedPopups.Size = new System.Drawing.Size(58, 20);
            this.txtMaxDisplayedPopups.TabIndex = 38;
            this.txtMaxDisplayedPopups.EditValueChanged += new System.EventHandler(this.txtMaxDisplayedPopups_EditValueChanged);
            // 
            // ucAppearanceSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpPopups);
            this.Controls.Add(this.grpSkin);
            this.Controls.Add(this.lblEnableFontCorrection);
            this.Controls.Add(this.chkEnableFontCorrection);
            this.Controls.Add(this.grpRefresh);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "ucAppearanceSettings";
            this.Size = new System.Drawing.Size(370, 229);
            ((System.ComponentModel.ISupportInitialize)(this.grpRefresh)).EndInit();
            this.grpRefresh.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtRefreshScreen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableFontCorrection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSkin)).EndInit();
            this.grpSkin.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboSkin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpPopups)).EndInit();
            this.grpPopups.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxDisplayedPopups.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraEditors.GroupControl grpRefresh;
        private DevExpress.XtraEditors.TextEdit txtRefreshScreen;
        private DevExpress.XtraEditors.LabelControl lblRefreshScreen;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl lblUnit;
        private DevExpress.XtraEditors.CheckEdit chkEnableFontCorrection;
        private DevExpress.XtraEditors.LabelControl lblEnableFontCorrection;
        private DevExpress.XtraEditors.GroupControl grpSkin;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.LabelControl lblSkin;
        private DevExpress.XtraEditors.LookUpEdit cboSkin;
        private DevExpress.XtraEditors.GroupControl grpPopups;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevExpress.XtraEditors.LabelControl lblMaxDisplayedPopups;
        private DevExpress.XtraEditors.SpinEdit txtMaxDisplayedPopups;
    }
}
