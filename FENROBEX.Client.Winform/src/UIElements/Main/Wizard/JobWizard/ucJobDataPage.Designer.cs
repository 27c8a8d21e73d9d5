namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucJobDataPage
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.TextEdit teJobData;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.LabelControl lblJobData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.teJobData = new DevExpress.XtraEditors.TextEdit();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.lblJobData = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teJobData.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.lblJobData);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.Controls.Add(this.teJobData);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // teJobData
            // 
            this.teJobData.Location = new System.Drawing.Point(95, 132);
            this.teJobData.Name = "teJobData";
            this.teJobData.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.teJobData.Properties.Appearance.Options.UseFont = true;
            this.teJobData.Size = new System.Drawing.Size(314, 19);
            this.teJobData.TabIndex = 0;
            this.teJobData.EditValueChanged += new System.EventHandler(this.teJobData_EditValueChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(122, 16);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Enter data for the job";
            // 
            // lblJobData
            // 
            this.lblJobData.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblJobData.Appearance.Options.UseFont = true;
            this.lblJobData.Location = new System.Drawing.Point(40, 135);
            this.lblJobData.Name = "lblJobData";
            this.lblJobData.Size = new System.Drawing.Size(44, 13);
            this.lblJobData.TabIndex = 4;
            this.lblJobData.Text = "Job data:";
            // 
            // ucJobDataPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobDataPage";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teJobData.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
