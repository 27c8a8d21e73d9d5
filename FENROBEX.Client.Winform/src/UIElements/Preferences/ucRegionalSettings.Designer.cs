namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    partial class ucRegionalSettings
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
            this.rbSystemTime = new System.Windows.Forms.RadioButton();
            this.rbUserDefinedTime = new System.Windows.Forms.RadioButton();
            this.grpLanguage = new DevExpress.XtraEditors.GroupControl();
            this.cmbLanguage = new DevExpress.XtraEditors.LookUpEdit();
            this.lblSelectLanguage = new DevExpress.XtraEditors.LabelControl();
            this.grpTimeSettings = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblCurrentTime = new DevExpress.XtraEditors.LabelControl();
            this.txtTime = new DevExpress.XtraEditors.TextEdit();
            this.lblCurrentGMT = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.lblGMT = new DevExpress.XtraEditors.LabelControl();
            this.cmbGMTHours = new DevExpress.XtraEditors.LookUpEdit();
            this.cmbGMTMins = new DevExpress.XtraEditors.LookUpEdit();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.grpLanguage)).BeginInit();
            this.grpLanguage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTimeSettings)).BeginInit();
            this.grpTimeSettings.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbGMTHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbGMTMins.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // rbSystemTime
            // 
            this.rbSystemTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbSystemTime.AutoSize = true;
            this.rbSystemTime.Checked = true;
            this.rbSystemTime.Location = new System.Drawing.Point(3, 55);
            this.rbSystemTime.Name = "rbSystemTime";
            this.rbSystemTime.Size = new System.Drawing.Size(81, 17);
            this.rbSystemTime.TabIndex = 5;
            this.rbSystemTime.TabStop = true;
            this.rbSystemTime.Text = "System time";
            this.rbSystemTime.UseVisualStyleBackColor = true;
            this.rbSystemTime.CheckedChanged += new System.EventHandler(this.rbSystemTime_CheckedChanged);
            // 
            // rbUserDefinedTime
            // 
            this.rbUserDefinedTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbUserDefinedTime.AutoSize = true;
            this.rbUserDefinedTime.Location = new System.Drawing.Point(3, 29);
            this.rbUserDefinedTime.Name = "rbUserDefinedTime";
            this.rbUserDefinedTime.Size = new System.Drawing.Size(107, 17);
            this.rbUserDefinedTime.TabIndex = 4;
            this.rbUserDefinedTime.Text = "User defined time";
            this.rbUserDefinedTime.UseVisualStyleBackColor = true;
            this.rbUserDefinedTime.CheckedChanged += new System.EventHandler(this.rbUserDefinedTime_CheckedChanged);
            // 
            // grpLanguage
            // 
            this.grpLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpLanguage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpLanguage.Appearance.Options.UseFont = true;
            this.grpLanguage.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpLanguage.AppearanceCaption.Options.UseFont = true;
            this.grpLanguage.Controls.Add(this.cmbLanguage);
            this.grpLanguage.Controls.Add(this.lblSelectLanguage);
            this.grpLanguage.Location = new System.Drawing.Point(10, 3);
            this.grpLanguage.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpLanguage.LookAndFeel.UseWindowsXPTheme = true;
            this.grpLanguage.Name = "grpLanguage";
            this.grpLanguage.Size = new System.Drawing.Size(347, 77);
            this.grpLanguage.TabIndex = 113;
            this.grpLanguage.Text = "Language";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLanguage.Location = new System.Drawing.Point(15, 45);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbLanguage.Properties.Appearance.Options.UseFont = true;
            this.cmbLanguage.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cmbLanguage.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLanguage.Properties.DisplayMember = "Language";
            this.cmbLanguage.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmbLanguage.Properties.NullText = "";
            this.cmbLanguage.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cmbLanguage.Properties.ShowFooter = false;
            this.cmbLanguage.Properties.ShowHeader = false;
            this.cmbLanguage.Properties.ShowLines = false;
            this.cmbLanguage.Properties.SortColumnIndex = 1;
            this.cmbLanguage.Properties.ValueMember = "Key";
            this.cmbLanguage.Size = new System.Drawing.Size(318, 19);
            this.cmbLanguage.TabIndex = 1;
            this.cmbLanguage.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbLanguage_QueryPopUp);
            this.cmbLanguage.EditValueChanged += new System.EventHandler(this.cmbLanguage_ValueChanged);
            // 
            // lblSelectLanguage
            // 
            this.lblSelectLanguage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectLanguage.Appearance.Options.UseFont = true;
            this.lblSelectLanguage.Location = new System.Drawing.Point(15, 26);
            this.lblSelectLanguage.Name = "lblSelectLanguage";
            this.lblSelectLanguage.Size = new System.Drawing.Size(185, 13);
            this.lblSelectLanguage.TabIndex = 0;
            this.lblSelectLanguage.Text = "Select the language for the application:";
            // 
            // grpTimeSettings
            // 
            this.grpTimeSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpTimeSettings.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpTimeSettings.Appearance.Options.UseFont = true;
            this.grpTimeSettings.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpTimeSettings.AppearanceCaption.Options.UseFont = true;
            this.grpTimeSettings.Controls.Add(this.tableLayoutPanel1);
            this.grpTimeSettings.Location = new System.Drawing.Point(10, 86);
            this.grpTimeSettings.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpTimeSettings.LookAndFeel.UseWindowsXPTheme = true;
            this.grpTimeSettings.Name = "grpTimeSettings";
            this.grpTimeSettings.Size = new System.Drawing.Size(347, 110);
            this.grpTimeSettings.TabIndex = 114;
            this.grpTimeSettings.Text = "Time Settings";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.lblCurrentTime, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtTime, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblCurrentGMT, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.rbSystemTime, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rbUserDefinedTime, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelControl1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblGMT, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbGMTHours, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbGMTMins, 4, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(327, 77);
            this.tableLayoutPanel1.TabIndex = 115;
            // 
            // lblCurrentTime
            // 
            this.lblCurrentTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCurrentTime.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentTime.Appearance.Options.UseFont = true;
            this.lblCurrentTime.Location = new System.Drawing.Point(3, 6);
            this.lblCurrentTime.Name = "lblCurrentTime";
            this.lblCurrentTime.Size = new System.Drawing.Size(69, 13);
            this.lblCurrentTime.TabIndex = 0;
            this.lblCurrentTime.Text = "Current time is:";
            // 
            // txtTime
            // 
            this.txtTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtTime.EditValue = "";
            this.txtTime.Location = new System.Drawing.Point(116, 3);
            this.txtTime.Name = "txtTime";
            this.txtTime.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtTime.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTime.Properties.Appearance.Options.UseBackColor = true;
            this.txtTime.Properties.Appearance.Options.UseFont = true;
            this.txtTime.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtTime.Properties.Mask.EditMask = "HH:mm";
            this.txtTime.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.txtTime.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtTime.Properties.ReadOnly = true;
            this.txtTime.Size = new System.Drawing.Size(47, 19);
            this.txtTime.TabIndex = 2;
            // 
            // lblCurrentGMT
            // 
            this.lblCurrentGMT.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCurrentGMT.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentGMT.Appearance.Options.UseFont = true;
            this.lblCurrentGMT.Location = new System.Drawing.Point(169, 6);
            this.lblCurrentGMT.Name = "lblCurrentGMT";
            this.lblCurrentGMT.Size = new System.Drawing.Size(27, 13);
            this.lblCurrentGMT.TabIndex = 3;
            this.lblCurrentGMT.Text = "GMT:";
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(217, 31);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(3, 13);
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = ":";
            // 
            // lblGMT
            // 
            this.lblGMT.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblGMT.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGMT.Appearance.Options.UseFont = true;
            this.lblGMT.Location = new System.Drawing.Point(116, 31);
            this.lblGMT.Name = "lblGMT";
            this.lblGMT.Size = new System.Drawing.Size(27, 13);
            this.lblGMT.TabIndex = 4;
            this.lblGMT.Text = "GMT:";
            // 
            // cmbGMTHours
            // 
            this.cmbGMTHours.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cmbGMTHours.Location = new System.Drawing.Point(169, 28);
            this.cmbGMTHours.Name = "cmbGMTHours";
            this.cmbGMTHours.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbGMTHours.Properties.Appearance.Options.UseFont = true;
            this.cmbGMTHours.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cmbGMTHours.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbGMTHours.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTHours", "GMTHours")});
            this.cmbGMTHours.Properties.DisplayMember = "GMTHours";
            this.cmbGMTHours.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmbGMTHours.Properties.NullText = "";
            this.cmbGMTHours.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cmbGMTHours.Properties.ShowFooter = false;
            this.cmbGMTHours.Properties.ShowHeader = false;
            this.cmbGMTHours.Properties.ShowLines = false;
            this.cmbGMTHours.Properties.ValueMember = "GMTHours";
            this.cmbGMTHours.Size = new System.Drawing.Size(42, 19);
            this.cmbGMTHours.TabIndex = 6;
            this.cmbGMTHours.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbGMT_QueryPopUp);
            this.cmbGMTHours.EditValueChanged += new System.EventHandler(this.cmbGMTHours_ValueChanged);
            // 
            // cmbGMTMins
            // 
            this.cmbGMTMins.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmbGMTMins.Location = new System.Drawing.Point(226, 28);
            this.cmbGMTMins.Name = "cmbGMTMins";
            this.cmbGMTMins.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbGMTMins.Properties.Appearance.Options.UseFont = true;
            this.cmbGMTMins.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cmbGMTMins.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbGMTMins.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTMins", "GMTMins")});
            this.cmbGMTMins.Properties.DisplayMember = "GMTMins";
            this.cmbGMTMins.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmbGMTMins.Properties.NullText = "";
            this.cmbGMTMins.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cmbGMTMins.Properties.ShowFooter = false;
            this.cmbGMTMins.Properties.ShowHeader = false;
            this.cmbGMTMins.Properties.ShowLines = false;
            this.cmbGMTMins.Properties.ValueMember = "GMTMins";
            this.cmbGMTMins.Size = new System.Drawing.Size(42, 19);
            this.cmbGMTMins.TabIndex = 7;
            this.cmbGMTMins.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbGMT_QueryPopUp);
            this.cmbGMTMins.EditValueChanged += new System.EventHandler(this.cmbGMTMins_ValueChanged);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ucRegionalSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpTimeSettings);
            this.Controls.Add(this.grpLanguage);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "ucRegionalSettings";
            this.Size = new System.Drawing.Size(366, 247);
            ((System.ComponentModel.ISupportInitialize)(this.grpLanguage)).EndInit();
            this.grpLanguage.ResumeLayout(false);
            this.grpLanguage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTimeSettings)).EndInit();
            this.grpTimeSettings.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbGMTHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbGMTMins.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton rbSystemTime;
        private System.Windows.Forms.RadioButton rbUserDefinedTime;
        private DevExpress.XtraEditors.GroupControl grpLanguage;
        private DevExpress.XtraEditors.LookUpEdit cmbLanguage;
        private DevExpress.XtraEditors.LabelControl lblSelectLanguage;
        private DevExpress.XtraEditors.GroupControl grpTimeSettings;
        private DevExpress.XtraEditors.LabelControl lblCurrentTime;
        private DevExpress.XtraEditors.LabelControl lblCurrentGMT;
        private DevExpress.XtraEditors.TextEdit txtTime;
        private DevExpress.XtraEditors.LabelControl lblGMT;
        private DevExpress.XtraEditors.LookUpEdit cmbGMTMins;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LookUpEdit cmbGMTHours;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
