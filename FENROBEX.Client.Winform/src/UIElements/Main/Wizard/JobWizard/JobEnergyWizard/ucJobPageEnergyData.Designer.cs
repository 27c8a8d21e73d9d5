namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard
{
    partial class ucJobPageEnergyData
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources are to be disposed; otherwise, false.</param>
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
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblRecordDuration = new DevExpress.XtraEditors.LabelControl();
            this.lblGMTOffset = new DevExpress.XtraEditors.LabelControl();
            this.lblTOUFile = new DevExpress.XtraEditors.LabelControl();
            this.cmdBrowseTOU = new DevExpress.XtraEditors.SimpleButton();
            this.txtExcelTemplateFile = new DevExpress.XtraEditors.TextEdit();
            this.txtTOUFile = new DevExpress.XtraEditors.TextEdit();
            this.cmdBrowseExcelFile = new DevExpress.XtraEditors.SimpleButton();
            this.lblExcelTemplateFile = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.cboGMTMins = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.cboGMTHours = new DevExpress.XtraEditors.LookUpEdit();
            this.cboRecordDuration = new DevExpress.XtraEditors.LookUpEdit();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtExcelTemplateFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTOUFile.Properties)).BeginInit();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboRecordDuration.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.Controls.Add(this.tableLayoutPanel1);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Skin;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 351);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(216, 16);
            this.lblDescription.TabIndex = 47;
            this.lblDescription.Text = "Define the data for the Energy report.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblRecordDuration, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblGMTOffset, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblTOUFile, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmdBrowseTOU, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtExcelTemplateFile, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtTOUFile, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmdBrowseExcelFile, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblExcelTemplateFile, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel6, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cboRecordDuration, 1, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(40, 52);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(415, 114);
            this.tableLayoutPanel1.TabIndex = 46;
            // 
            // lblRecordDuration
            // 
            this.lblRecordDuration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRecordDuration.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblRecordDuration.Appearance.Options.UseFont = true;
            this.lblRecordDuration.Location = new System.Drawing.Point(3, 94);
            this.lblRecordDuration.Name = "lblRecordDuration";
            this.lblRecordDuration.Size = new System.Drawing.Size(79, 13);
            this.lblRecordDuration.TabIndex = 60;
            this.lblRecordDuration.Text = "Record duration:";
            // 
            // lblGMTOffset
            // 
            this.lblGMTOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblGMTOffset.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblGMTOffset.Appearance.Options.UseFont = true;
            this.lblGMTOffset.Location = new System.Drawing.Point(3, 66);
            this.lblGMTOffset.Name = "lblGMTOffset";
            this.lblGMTOffset.Size = new System.Drawing.Size(56, 13);
            this.lblGMTOffset.TabIndex = 7;
            this.lblGMTOffset.Text = "GMT offset:";
            // 
            // lblTOUFile
            // 
            this.lblTOUFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTOUFile.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblTOUFile.Appearance.Options.UseFont = true;
            this.lblTOUFile.Location = new System.Drawing.Point(3, 37);
            this.lblTOUFile.Name = "lblTOUFile";
            this.lblTOUFile.Size = new System.Drawing.Size(79, 13);
            this.lblTOUFile.TabIndex = 6;
            this.lblTOUFile.Text = "Path to TOU file:";
            // 
            // cmdBrowseTOU
            // 
            this.cmdBrowseTOU.Location = new System.Drawing.Point(380, 32);
            this.cmdBrowseTOU.Name = "cmdBrowseTOU";
            this.cmdBrowseTOU.Size = new System.Drawing.Size(23, 23);
            this.cmdBrowseTOU.TabIndex = 4;
            this.cmdBrowseTOU.Text = "...";
            this.cmdBrowseTOU.Click += new System.EventHandler(this.cmdBrowseTOU_Click);
            // 
            // txtExcelTemplateFile
            // 
            this.txtExcelTemplateFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExcelTemplateFile.Location = new System.Drawing.Point(134, 5);
            this.txtExcelTemplateFile.Name = "txtExcelTemplateFile";
            this.txtExcelTemplateFile.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtExcelTemplateFile.Properties.Appearance.Options.UseFont = true;
            this.txtExcelTemplateFile.Size = new System.Drawing.Size(240, 19);
            this.txtExcelTemplateFile.TabIndex = 1;
            // 
            // txtTOUFile
            // 
            this.txtTOUFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTOUFile.Location = new System.Drawing.Point(134, 34);
            this.txtTOUFile.Name = "txtTOUFile";
            this.txtTOUFile.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtTOUFile.Properties.Appearance.Options.UseFont = true;
            this.txtTOUFile.Size = new System.Drawing.Size(240, 19);
            this.txtTOUFile.TabIndex = 3;
            // 
            // cmdBrowseExcelFile
            // 
            this.cmdBrowseExcelFile.Location = new System.Drawing.Point(380, 3);
            this.cmdBrowseExcelFile.Name = "cmdBrowseExcelFile";
            this.cmdBrowseExcelFile.Size = new System.Drawing.Size(23, 23);
            this.cmdBrowseExcelFile.TabIndex = 2;
            this.cmdBrowseExcelFile.Text = "...";
            this.cmdBrowseExcelFile.Click += new System.EventHandler(this.cmdBrowseExcelFile_Click);
            // 
            // lblExcelTemplateFile
            // 
            this.lblExcelTemplateFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExcelTemplateFile.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblExcelTemplateFile.Appearance.Options.UseFont = true;
            this.lblExcelTemplateFile.Location = new System.Drawing.Point(3, 8);
            this.lblExcelTemplateFile.Name = "lblExcelTemplateFile";
            this.lblExcelTemplateFile.Size = new System.Drawing.Size(125, 13);
            this.lblExcelTemplateFile.TabIndex = 5;
            this.lblExcelTemplateFile.Text = "Path to Excel template file:";
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 3;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.Controls.Add(this.cboGMTMins, 2, 0);
            this.tableLayoutPanel6.Controls.Add(this.labelControl1, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.cboGMTHours, 0, 0);
            this.tableLayoutPanel6.Location = new System.Drawing.Point(134, 61);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel6.Size = new System.Drawing.Size(106, 24);
            this.tableLayoutPanel6.TabIndex = 59;
            // 
            // cboGMTMins
            // 
            this.cboGMTMins.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboGMTMins.Location = new System.Drawing.Point(60, 3);
            this.cboGMTMins.Name = "cboGMTMins";
            this.cboGMTMins.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cboGMTMins.Properties.Appearance.Options.UseFont = true;
            this.cboGMTMins.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFitResizePopup;
            this.cboGMTMins.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboGMTMins.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTMins", "GMTMins")});
            this.cboGMTMins.Properties.DisplayMember = "GMTMins";
            this.cboGMTMins.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTMins.Properties.NullText = "";
            this.cboGMTMins.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboGMTMins.Properties.ShowFooter = false;
            this.cboGMTMins.Properties.ShowHeader = false;
            this.cboGMTMins.Properties.ShowLines = false;
            this.cboGMTMins.Properties.ValueMember = "GMTMins";
            this.cboGMTMins.Size = new System.Drawing.Size(42, 19);
            this.cboGMTMins.TabIndex = 6;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(51, 6);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(3, 13);
            this.labelControl1.TabIndex = 8;
            this.labelControl1.Text = ":";
            // 
            // cboGMTHours
            // 
            this.cboGMTHours.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboGMTHours.Location = new System.Drawing.Point(3, 3);
            this.cboGMTHours.Name = "cboGMTHours";
            this.cboGMTHours.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cboGMTHours.Properties.Appearance.Options.UseFont = true;
            this.cboGMTHours.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFitResizePopup;
            this.cboGMTHours.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboGMTHours.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTHours", "GMTHours")});
            this.cboGMTHours.Properties.DisplayMember = "GMTHours";
            this.cboGMTHours.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTHours.Properties.NullText = "";
            this.cboGMTHours.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboGMTHours.Properties.ShowFooter = false;
            this.cboGMTHours.Properties.ShowHeader = false;
            this.cboGMTHours.Properties.ShowLines = false;
            this.cboGMTHours.Properties.ValueMember = "GMTHours";
            this.cboGMTHours.Size = new System.Drawing.Size(42, 19);
            this.cboGMTHours.TabIndex = 5;
            // 
            // cboRecordDuration
            // 
            this.cboRecordDuration.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboRecordDuration.Location = new System.Drawing.Point(134, 91);
            this.cboRecordDuration.Name = "cboRecordDuration";
            this.cboRecordDuration.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cboRecordDuration.Properties.Appearance.Options.UseFont = true;
            this.cboRecordDuration.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFitResizePopup;
            this.cboRecordDuration.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboRecordDuration.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Duration", "Duration", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Text", "Text")});
            this.cboRecordDuration.Properties.DisplayMember = "Text";
            this.cboRecordDuration.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboRecordDuration.Properties.NullText = "";
            this.cboRecordDuration.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboRecordDuration.Properties.ShowFooter = false;
            this.cboRecordDuration.Properties.ShowHeader = false;
            this.cboRecordDuration.Properties.ShowLines = false;
            this.cboRecordDuration.Properties.ValueMember = "Duration";
            this.cboRecordDuration.Size = new System.Drawing.Size(102, 19);
            this.cboRecordDuration.TabIndex = 7;
            this.cboRecordDuration.EditValueChanged += new System.EventHandler(this.cboRecordDuration_EditValueChanged);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ucJobPageEnergyData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageEnergyData";
            this.Size = new System.Drawing.Size(494, 351);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtExcelTemplateFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTOUFile.Properties)).EndInit();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboRecordDuration.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        protected DevExpress.XtraEditors.LabelControl lblDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.SimpleButton cmdBrowseTOU;
        private DevExpress.XtraEditors.TextEdit txtExcelTemplateFile;
        private DevExpress.XtraEditors.TextEdit txtTOUFile;
        private DevExpress.XtraEditors.SimpleButton cmdBrowseExcelFile;
        private DevExpress.XtraEditors.LabelControl lblTOUFile;
        private DevExpress.XtraEditors.LabelControl lblExcelTemplateFile;
        private DevExpress.XtraEditors.LabelControl lblGMTOffset;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private DevExpress.XtraEditors.LookUpEdit cboGMTMins;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LookUpEdit cboGMTHours;
        private DevExpress.XtraEditors.LabelControl lblRecordDuration;
        private DevExpress.XtraEditors.LookUpEdit cboRecordDuration;
    }
}
