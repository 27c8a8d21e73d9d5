namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
    partial class ucJobPageReportPriredorComponents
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
            this.lblPCCUnit = new DevExpress.XtraEditors.LabelControl();
            this.cboPCCunit = new DevExpress.XtraEditors.LookUpEdit();
            this.lblMSCunit = new DevExpress.XtraEditors.LabelControl();
            this.cboMSCunit = new DevExpress.XtraEditors.LookUpEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboPCCunit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboMSCunit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.tableLayoutPanel1);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Appearance.Options.UseTextOptions = true;
            this.lblDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(417, 52);
            this.lblDescription.TabIndex = 45;
            this.lblDescription.Text = "Select the PCC and MSC units. The rest of the units will be defined as WTGs.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblMSCunit, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblPCCUnit, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cboPCCunit, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cboMSCunit, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(89, 112);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(317, 51);
            this.tableLayoutPanel1.TabIndex = 46;
            // 
            // lblPCCUnit
            // 
            this.lblPCCUnit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPCCUnit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPCCUnit.Appearance.Options.UseFont = true;
            this.lblPCCUnit.Location = new System.Drawing.Point(3, 6);
            this.lblPCCUnit.Name = "lblPCCUnit";
            this.lblPCCUnit.Size = new System.Drawing.Size(44, 13);
            this.lblPCCUnit.TabIndex = 0;
            this.lblPCCUnit.Text = "PCC unit:";
            // 
            // cboPCCunit
            // 
            this.cboPCCunit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cboPCCunit.Location = new System.Drawing.Point(55, 3);
            this.cboPCCunit.Name = "cboPCCunit";
            this.cboPCCunit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboPCCunit.Properties.Appearance.Options.UseFont = true;
            this.cboPCCunit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboPCCunit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("VirtualName", "VirtualName"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("PhysicalName", 50, "PhysicalName")});
            this.cboPCCunit.Properties.NullText = "";
            this.cboPCCunit.Size = new System.Drawing.Size(259, 19);
            this.cboPCCunit.TabIndex = 1;
            this.cboPCCunit.EditValueChanged += new System.EventHandler(this.cboPCCunit_EditValueChanged);
            // 
            // lblMSCunit
            // 
            this.lblMSCunit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblMSCunit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMSCunit.Appearance.Options.UseFont = true;
            this.lblMSCunit.Location = new System.Drawing.Point(3, 31);
            this.lblMSCunit.Name = "lblMSCunit";
            this.lblMSCunit.Size = new System.Drawing.Size(46, 13);
            this.lblMSCunit.TabIndex = 2;
            this.lblMSCunit.Text = "MSC unit:";
            // 
            // cboMSCunit
            // 
            this.cboMSCunit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cboMSCunit.Location = new System.Drawing.Point(55, 28);
            this.cboMSCunit.Name = "cboMSCunit";
            this.cboMSCunit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboMSCunit.Properties.Appearance.Options.UseFont = true;
            this.cboMSCunit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboMSCunit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("VirtualName", "VirtualName"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("PhysicalName", 50, "PhysicalName")});
            this.cboMSCunit.Properties.NullText = "";
            this.cboMSCunit.Size = new System.Drawing.Size(259, 19);
            this.cboMSCunit.TabIndex = 3;
            this.cboMSCunit.EditValueChanged += new System.EventHandler(this.cboMSCunit_EditValueChanged);
            // 
            // ucJobPageReportPriredorComponents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageReportPriredorComponents";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboPCCunit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboMSCunit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl lblPCCUnit;
        private DevExpress.XtraEditors.LookUpEdit cboPCCunit;
        private DevExpress.XtraEditors.LabelControl lblMSCunit;
        private DevExpress.XtraEditors.LookUpEdit cboMSCunit;
    }
}
