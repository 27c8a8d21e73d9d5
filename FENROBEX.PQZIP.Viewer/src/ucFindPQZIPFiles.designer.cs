namespace FENROBEX.PQZIP.Viewer
{
    partial class ucFindPQZIPFiles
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
            this.grpSearchType = new DevExpress.XtraEditors.GroupControl();
            this.chkRecursiveScan = new DevExpress.XtraEditors.CheckEdit();
            this.rgSearchType = new DevExpress.XtraEditors.RadioGroup();
            this.grpFilter = new DevExpress.XtraEditors.GroupControl();
            this.chkCompliance = new DevExpress.XtraEditors.CheckEdit();
            this.chkFlickeringAndTemperature = new DevExpress.XtraEditors.CheckEdit();
            this.chkTemperature = new DevExpress.XtraEditors.CheckEdit();
            this.chkFlickering = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnergy = new DevExpress.XtraEditors.CheckEdit();
            this.chkPQEvents = new DevExpress.XtraEditors.CheckEdit();
            this.chkSystemEvents = new DevExpress.XtraEditors.CheckEdit();
            this.lblFilterDesc = new DevExpress.XtraEditors.LabelControl();
            this.chkBinaries = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSearchType)).BeginInit();
            this.grpSearchType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkRecursiveScan.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgSearchType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpFilter)).BeginInit();
            this.grpFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCompliance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickeringAndTemperature.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperature.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickering.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSystemEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBinaries.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpSearchType
            // 
            this.grpSearchType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSearchType.Controls.Add(this.chkRecursiveScan);
            this.grpSearchType.Controls.Add(this.rgSearchType);
            this.grpSearchType.Location = new System.Drawing.Point(3, 3);
            this.grpSearchType.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpSearchType.LookAndFeel.UseWindowsXPTheme = true;
            this.grpSearchType.Name = "grpSearchType";
            this.grpSearchType.Size = new System.Drawing.Size(352, 72);
            this.grpSearchType.TabIndex = 0;
            this.grpSearchType.Text = "Search Type";
            // 
            // chkRecursiveScan
            // 
            this.chkRecursiveScan.Enabled = true;
            this.chkRecursiveScan.Location = new System.Drawing.Point(157, 25);
            this.chkRecursiveScan.Name = "chkRecursiveScan";
            this.chkRecursiveScan.Properties.Caption = "Perform a recursive scan";
            this.chkRecursiveScan.Size = new System.Drawing.Size(168, 18);
            this.chkRecursiveScan.TabIndex = 6;
            this.chkRecursiveScan.CheckedChanged += new System.EventHandler(this.chkRecursiveScan_CheckedChanged);
            // 
            // rgSearchType
            // 
            this.rgSearchType.EditValue = ((object)(0));
            this.rgSearchType.Location = new System.Drawing.Point(15, 20);
            this.rgSearchType.Name = "rgSearchType";
            this.rgSearchType.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgSearchType.Properties.Appearance.Options.UseBackColor = true;
            this.rgSearchType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgSearchType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Whole folder scan"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Seleted files", false)});
            this.rgSearchType.Size = new System.Drawing.Size(123, 50);
            this.rgSearchType.TabIndex = 0;
            this.rgSearchType.SelectedIndexChanged += new System.EventHandler(this.rgSearchType_SelectedIndexChanged);
            // 
            // grpFilter
            // 
            this.grpFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFilter.Controls.Add(this.chkCompliance);
            this.grpFilter.Controls.Add(this.chkFlickeringAndTemperature);
            this.grpFilter.Controls.Add(this.chkTemperature);
            this.grpFilter.Controls.Add(this.chkFlickering);
            this.grpFilter.Controls.Add(this.chkEnergy);
            this.grpFilter.Controls.Add(this.chkPQEvents);
            this.grpFilter.Controls.Add(this.chkSystemEvents);
            this.grpFilter.Controls.Add(this.lblFilterDesc);
            this.grpFilter.Controls.Add(this.chkBinaries);
            this.grpFilter.Location = new System.Drawing.Point(3, 79);
            this.grpFilter.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpFilter.LookAndFeel.UseWindowsXPTheme = true;
            this.grpFilter.Name = "grpFilter";
            this.grpFilter.Size = new System.Drawing.Size(352, 141);
            this.grpFilter.TabIndex = 1;
            this.grpFilter.Text = "Filter";
            // 
            // chkCompliance
            // 
            this.chkCompliance.Location = new System.Drawing.Point(200, 112);
            this.chkCompliance.Name = "chkCompliance";
            this.chkCompliance.Properties.Caption = "Compliance";
            this.chkCompliance.Size = new System.Drawing.Size(153, 18);
            this.chkCompliance.TabIndex = 8;
            this.chkCompliance.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkFlickeringAndTemperature
            // 
            this.chkFlickeringAndTemperature.Location = new System.Drawing.Point(200, 88);
            this.chkFlickeringAndTemperature.Name = "chkFlickeringAndTemperature";
            this.chkFlickeringAndTemperature.Properties.Caption = "Flickering + Temperature";
            this.chkFlickeringAndTemperature.Size = new System.Drawing.Size(147, 18);
            this.chkFlickeringAndTemperature.TabIndex = 7;
            this.chkFlickeringAndTemperature.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkTemperature
            // 
            this.chkTemperature.Location = new System.Drawing.Point(200, 64);
            this.chkTemperature.Name = "chkTemperature";
            this.chkTemperature.Properties.Caption = "Temperature";
            this.chkTemperature.Size = new System.Drawing.Size(125, 18);
            this.chkTemperature.TabIndex = 6;
            this.chkTemperature.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkFlickering
            // 
            this.chkFlickering.Location = new System.Drawing.Point(200, 40);
            this.chkFlickering.Name = "chkFlickering";
            this.chkFlickering.Properties.Caption = "Flickering";
            this.chkFlickering.Size = new System.Drawing.Size(125, 18);
            this.chkFlickering.TabIndex = 5;
            this.chkFlickering.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkEnergy
            // 
            this.chkEnergy.Location = new System.Drawing.Point(13, 112);
            this.chkEnergy.Name = "chkEnergy";
            this.chkEnergy.Properties.Caption = "Energy";
            this.chkEnergy.Size = new System.Drawing.Size(125, 18);
            this.chkEnergy.TabIndex = 4;
            this.chkEnergy.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkPQEvents
            // 
            this.chkPQEvents.Location = new System.Drawing.Point(13, 88);
            this.chkPQEvents.Name = "chkPQEvents";
            this.chkPQEvents.Properties.Caption = "PQ Events";
            this.chkPQEvents.Size = new System.Drawing.Size(125, 18);
            this.chkPQEvents.TabIndex = 3;
            this.chkPQEvents.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // chkSystemEvents
            // 
            this.chkSystemEvents.Location = new System.Drawing.Point(13, 64);
            this.chkSystemEvents.Name = "chkSystemEvents";
            this.chkSystemEvents.Properties.Caption = "System Events";
            this.chkSystemEvents.Size = new System.Drawing.Size(125, 18);
            this.chkSystemEvents.TabIndex = 2;
            this.chkSystemEvents.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // lblFilterDesc
            // 
            this.lblFilterDesc.Location = new System.Drawing.Point(15, 21);
            this.lblFilterDesc.Name = "lblFilterDesc";
            this.lblFilterDesc.Size = new System.Drawing.Size(168, 13);
            this.lblFilterDesc.TabIndex = 1;
            this.lblFilterDesc.Text = "Check the type of records needed.";
            // 
            // chkBinaries
            // 
            this.chkBinaries.Location = new System.Drawing.Point(13, 40);
            this.chkBinaries.Name = "chkBinaries";
            this.chkBinaries.Properties.Caption = "Binaries";
            this.chkBinaries.Size = new System.Drawing.Size(75, 18);
            this.chkBinaries.TabIndex = 0;
            this.chkBinaries.CheckedChanged += new System.EventHandler(this.Filter_CheckedChanged);
            // 
            // ucFindPQZIPFiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpFilter);
            this.Controls.Add(this.grpSearchType);
            this.Name = "ucFindPQZIPFiles";
            this.Size = new System.Drawing.Size(358, 225);
            ((System.ComponentModel.ISupportInitialize)(this.grpSearchType)).EndInit();
            this.grpSearchType.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkRecursiveScan.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgSearchType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpFilter)).EndInit();
            this.grpFilter.ResumeLayout(false);
            this.grpFilter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCompliance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickeringAndTemperature.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperature.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickering.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSystemEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBinaries.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpSearchType;
        private DevExpress.XtraEditors.RadioGroup rgSearchType;
        private DevExpress.XtraEditors.GroupControl grpFilter;
        private DevExpress.XtraEditors.CheckEdit chkPQEvents;
        private DevExpress.XtraEditors.CheckEdit chkSystemEvents;
        private DevExpress.XtraEditors.LabelControl lblFilterDesc;
        private DevExpress.XtraEditors.CheckEdit chkBinaries;
        private DevExpress.XtraEditors.CheckEdit chkCompliance;
        private DevExpress.XtraEditors.CheckEdit chkFlickeringAndTemperature;
        private DevExpress.XtraEditors.CheckEdit chkTemperature;
        private DevExpress.XtraEditors.CheckEdit chkFlickering;
        private DevExpress.XtraEditors.CheckEdit chkEnergy;
        private DevExpress.XtraEditors.CheckEdit chkRecursiveScan;

        #region Properties

        public bool IsWholeFolderScan { get { return rgSearchType.SelectedIndex == 0; } }

        /// <summary>
        /// The set of selected record types.
        /// </summary>
        public System.Collections.Generic.HashSet<RecordTypes> SelectedRecordTypes 
        {
            get { return _RecordTypes; }
            private set { _RecordTypes = value; }
        } System.Collections.Generic.HashSet<RecordTypes> _RecordTypes;

        public bool IsRecursiveScan { get { return chkRecursiveScan.Checked; } }

        #endregion
    }
}
