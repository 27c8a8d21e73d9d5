namespace FENROBEX.PQZIP.Viewer
{
    partial class ucFindDuplicateRecordsSelection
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
            this.grpDuplicateRecordTypeDefinition = new DevExpress.XtraEditors.GroupControl();
            this.chkTemperatureRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkPQEvent = new DevExpress.XtraEditors.CheckEdit();
            this.chkSysEvents = new DevExpress.XtraEditors.CheckEdit();
            this.chkFlickeringRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkComplianceRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnergyRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkBinaryRecord = new DevExpress.XtraEditors.CheckEdit();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.chkInfoRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkFileHeader = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDuplicateRecordTypeDefinition)).BeginInit();
            this.grpDuplicateRecordTypeDefinition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperatureRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSysEvents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickeringRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComplianceRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergyRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBinaryRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkInfoRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHeader.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpDuplicateRecordTypeDefinition
            // 
            this.grpDuplicateRecordTypeDefinition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkTemperatureRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkPQEvent);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkSysEvents);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkFlickeringRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkComplianceRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkEnergyRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkBinaryRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.lblInstruction);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkInfoRecord);
            this.grpDuplicateRecordTypeDefinition.Controls.Add(this.chkFileHeader);
            this.grpDuplicateRecordTypeDefinition.Location = new System.Drawing.Point(3, 3);
            this.grpDuplicateRecordTypeDefinition.LookAndFeel.SkinName = "Blue";
            this.grpDuplicateRecordTypeDefinition.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDuplicateRecordTypeDefinition.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDuplicateRecordTypeDefinition.Name = "grpDuplicateRecordTypeDefinition";
            this.grpDuplicateRecordTypeDefinition.Size = new System.Drawing.Size(410, 177);
            this.grpDuplicateRecordTypeDefinition.TabIndex = 1;
            this.grpDuplicateRecordTypeDefinition.Text = "Duplicate record type definitions";
            // 
            // chkTemperatureRecord
            // 
            this.chkTemperatureRecord.Location = new System.Drawing.Point(218, 69);
            this.chkTemperatureRecord.Name = "chkTemperatureRecord";
            this.chkTemperatureRecord.Properties.Caption = "Temperature Record";
            this.chkTemperatureRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkTemperatureRecord.Size = new System.Drawing.Size(183, 18);
            this.chkTemperatureRecord.TabIndex = 9;
            this.chkTemperatureRecord.CheckedChanged += new System.EventHandler(this.chkTemperatureRecord_CheckedChanged);
            // 
            // chkPQEvent
            // 
            this.chkPQEvent.Location = new System.Drawing.Point(218, 117);
            this.chkPQEvent.Name = "chkPQEvent";
            this.chkPQEvent.Properties.Caption = "PQ Event Record";
            this.chkPQEvent.Properties.LookAndFeel.SkinName = "Blue";
            this.chkPQEvent.Size = new System.Drawing.Size(183, 18);
            this.chkPQEvent.TabIndex = 8;
            this.chkPQEvent.CheckedChanged += new System.EventHandler(this.chkPQEvent_CheckedChanged);
            // 
            // chkSysEvents
            // 
            this.chkSysEvents.Location = new System.Drawing.Point(218, 93);
            this.chkSysEvents.Name = "chkSysEvents";
            this.chkSysEvents.Properties.Caption = "System Event Record";
            this.chkSysEvents.Properties.LookAndFeel.SkinName = "Blue";
            this.chkSysEvents.Size = new System.Drawing.Size(183, 18);
            this.chkSysEvents.TabIndex = 7;
            this.chkSysEvents.CheckedChanged += new System.EventHandler(this.chkSysEvents_CheckedChanged);
            // 
            // chkFlickeringRecord
            // 
            this.chkFlickeringRecord.Location = new System.Drawing.Point(218, 45);
            this.chkFlickeringRecord.Name = "chkFlickeringRecord";
            this.chkFlickeringRecord.Properties.Caption = "Flickering Record";
            this.chkFlickeringRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkFlickeringRecord.Size = new System.Drawing.Size(183, 18);
            this.chkFlickeringRecord.TabIndex = 6;
            this.chkFlickeringRecord.CheckedChanged += new System.EventHandler(this.chkFlickeringRecord_CheckedChanged);
            // 
            // chkComplianceRecord
            // 
            this.chkComplianceRecord.Location = new System.Drawing.Point(15, 141);
            this.chkComplianceRecord.Name = "chkComplianceRecord";
            this.chkComplianceRecord.Properties.Caption = "Compliance Record";
            this.chkComplianceRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkComplianceRecord.Size = new System.Drawing.Size(197, 18);
            this.chkComplianceRecord.TabIndex = 5;
            this.chkComplianceRecord.CheckedChanged += new System.EventHandler(this.chkComplianceRecord_CheckedChanged);
            // 
            // chkEnergyRecord
            // 
            this.chkEnergyRecord.Location = new System.Drawing.Point(15, 117);
            this.chkEnergyRecord.Name = "chkEnergyRecord";
            this.chkEnergyRecord.Properties.Caption = "Energy Record";
            this.chkEnergyRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkEnergyRecord.Size = new System.Drawing.Size(197, 18);
            this.chkEnergyRecord.TabIndex = 4;
            this.chkEnergyRecord.CheckedChanged += new System.EventHandler(this.chkEnergyRecord_CheckedChanged);
            // 
            // chkBinaryRecord
            // 
            this.chkBinaryRecord.EditValue = true;
            this.chkBinaryRecord.Location = new System.Drawing.Point(15, 93);
            this.chkBinaryRecord.Name = "chkBinaryRecord";
            this.chkBinaryRecord.Properties.Caption = "Binary Record";
            this.chkBinaryRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkBinaryRecord.Size = new System.Drawing.Size(197, 18);
            this.chkBinaryRecord.TabIndex = 3;
            this.chkBinaryRecord.CheckedChanged += new System.EventHandler(this.chkBinaryRecord_CheckedChanged);
            // 
            // lblInstruction
            // 
            this.lblInstruction.AutoSize = true;
            this.lblInstruction.Location = new System.Drawing.Point(15, 27);
            this.lblInstruction.Name = "lblInstruction";
            this.lblInstruction.Size = new System.Drawing.Size(243, 13);
            this.lblInstruction.TabIndex = 2;
            this.lblInstruction.Text = "Select which record types should be searched for:";
            // 
            // chkInfoRecord
            // 
            this.chkInfoRecord.Location = new System.Drawing.Point(15, 69);
            this.chkInfoRecord.Name = "chkInfoRecord";
            this.chkInfoRecord.Properties.Caption = "Info Record";
            this.chkInfoRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.chkInfoRecord.Size = new System.Drawing.Size(214, 18);
            this.chkInfoRecord.TabIndex = 1;
            this.chkInfoRecord.CheckedChanged += new System.EventHandler(this.chkInfoRecord_CheckedChanged);
            // 
            // chkFileHeader
            // 
            this.chkFileHeader.Location = new System.Drawing.Point(15, 45);
            this.chkFileHeader.Name = "chkFileHeader";
            this.chkFileHeader.Properties.Caption = "File Header";
            this.chkFileHeader.Properties.LookAndFeel.SkinName = "Blue";
            this.chkFileHeader.Size = new System.Drawing.Size(197, 18);
            this.chkFileHeader.TabIndex = 0;
            this.chkFileHeader.CheckedChanged += new System.EventHandler(this.chkFileHeader_CheckedChanged);
            // 
            // ucFindDuplicateRecordsSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpDuplicateRecordTypeDefinition);
            this.Name = "ucFindDuplicateRecordsSelection";
            this.Size = new System.Drawing.Size(416, 194);
            ((System.ComponentModel.ISupportInitialize)(this.grpDuplicateRecordTypeDefinition)).EndInit();
            this.grpDuplicateRecordTypeDefinition.ResumeLayout(false);
            this.grpDuplicateRecordTypeDefinition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkTemperatureRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPQEvent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSysEvents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFlickeringRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComplianceRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnergyRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBinaryRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkInfoRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFileHeader.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpDuplicateRecordTypeDefinition;
        private DevExpress.XtraEditors.CheckEdit chkInfoRecord;
        private DevExpress.XtraEditors.CheckEdit chkFileHeader;
        private System.Windows.Forms.Label lblInstruction;
        private DevExpress.XtraEditors.CheckEdit chkSysEvents;
        private DevExpress.XtraEditors.CheckEdit chkFlickeringRecord;
        private DevExpress.XtraEditors.CheckEdit chkComplianceRecord;
        private DevExpress.XtraEditors.CheckEdit chkEnergyRecord;
        private DevExpress.XtraEditors.CheckEdit chkBinaryRecord;
        private DevExpress.XtraEditors.CheckEdit chkTemperatureRecord;
        private DevExpress.XtraEditors.CheckEdit chkPQEvent;
    }
}
