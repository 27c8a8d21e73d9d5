namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucJobPageJobTrigger
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.RadioGroup rgTriggerType;
        private DevExpress.XtraEditors.MemoEdit txtTriggerDescription;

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
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.rgTriggerType = new DevExpress.XtraEditors.RadioGroup();
            this.txtTriggerDescription = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgTriggerType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTriggerDescription.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.txtTriggerDescription);
            this.pnlFill.Controls.Add(this.rgTriggerType);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.TabIndex = 700;
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(204, 16);
            this.lblDescription.TabIndex = 700;
            this.lblDescription.Text = "Select the type of trigger for the job";
            // 
            // rgTriggerType
            // 
            this.rgTriggerType.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.rgTriggerType.EditValue = 0;
            this.rgTriggerType.Location = new System.Drawing.Point(185, 99);
            this.rgTriggerType.Name = "rgTriggerType";
            this.rgTriggerType.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgTriggerType.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rgTriggerType.Properties.Appearance.Options.UseBackColor = true;
            this.rgTriggerType.Properties.Appearance.Options.UseFont = true;
            this.rgTriggerType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgTriggerType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Manual"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Schedule based"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(2, "Event Based")});
            this.rgTriggerType.Size = new System.Drawing.Size(125, 89);
            this.rgTriggerType.TabIndex = 0;
            this.rgTriggerType.SelectedIndexChanged += new System.EventHandler(this.rgTriggerType_SelectedIndexChanged);
            // 
            // txtTriggerDescription
            // 
            this.txtTriggerDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTriggerDescription.EditValue = "";
            this.txtTriggerDescription.Location = new System.Drawing.Point(40, 194);
            this.txtTriggerDescription.Name = "txtTriggerDescription";
            this.txtTriggerDescription.Properties.AllowFocused = false;
            this.txtTriggerDescription.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtTriggerDescription.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTriggerDescription.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.txtTriggerDescription.Properties.Appearance.Options.UseBackColor = true;
            this.txtTriggerDescription.Properties.Appearance.Options.UseFont = true;
            this.txtTriggerDescription.Properties.Appearance.Options.UseForeColor = true;
            this.txtTriggerDescription.Properties.AppearanceDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.txtTriggerDescription.Properties.AppearanceDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTriggerDescription.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.Black;
            this.txtTriggerDescription.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtTriggerDescription.Properties.AppearanceDisabled.Options.UseFont = true;
            this.txtTriggerDescription.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtTriggerDescription.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtTriggerDescription.Properties.AppearanceFocused.BackColor = System.Drawing.SystemColors.Control;
            this.txtTriggerDescription.Properties.AppearanceFocused.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTriggerDescription.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtTriggerDescription.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtTriggerDescription.Properties.AppearanceFocused.Options.UseFont = true;
            this.txtTriggerDescription.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtTriggerDescription.Properties.AppearanceReadOnly.BackColor = System.Drawing.SystemColors.Control;
            this.txtTriggerDescription.Properties.AppearanceReadOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTriggerDescription.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtTriggerDescription.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtTriggerDescription.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.txtTriggerDescription.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtTriggerDescription.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtTriggerDescription.Properties.ReadOnly = true;
            this.txtTriggerDescription.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtTriggerDescription.Size = new System.Drawing.Size(411, 33);
            this.txtTriggerDescription.TabIndex = 700;
            this.txtTriggerDescription.TabStop = false;
            // 
            // ucJobPageJobTrigger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageJobTrigger";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgTriggerType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTriggerDescription.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
