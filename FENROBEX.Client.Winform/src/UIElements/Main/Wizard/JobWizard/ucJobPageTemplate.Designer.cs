namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucJobPageTemplate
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
            this.lblSelectTemplate = new DevExpress.XtraEditors.LabelControl();
            this.cmdCreateTemplate = new DevExpress.XtraEditors.CheckButton();
            this.txtDescription = new DevExpress.XtraEditors.MemoEdit();
            this.lstTemplates = new DevExpress.XtraEditors.CheckedListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTemplates)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.lblSelectTemplate);
            this.pnlFill.Controls.Add(this.lstTemplates);
            this.pnlFill.Controls.Add(this.txtDescription);
            this.pnlFill.Controls.Add(this.cmdCreateTemplate);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // lblSelectTemplate
            // 
            this.lblSelectTemplate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectTemplate.Appearance.Options.UseFont = true;
            this.lblSelectTemplate.Location = new System.Drawing.Point(40, 30);
            this.lblSelectTemplate.Name = "lblSelectTemplate";
            this.lblSelectTemplate.Size = new System.Drawing.Size(97, 13);
            this.lblSelectTemplate.TabIndex = 700;
            this.lblSelectTemplate.Text = "Templates selection:";
            // 
            // cmdCreateTemplate
            // 
            this.cmdCreateTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCreateTemplate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCreateTemplate.Appearance.Options.UseFont = true;
            this.cmdCreateTemplate.Location = new System.Drawing.Point(377, 50);
            this.cmdCreateTemplate.Name = "cmdCreateTemplate";
            this.cmdCreateTemplate.Size = new System.Drawing.Size(75, 23);
            this.cmdCreateTemplate.TabIndex = 1;
            this.cmdCreateTemplate.Text = "New";
            this.cmdCreateTemplate.CheckedChanged += new System.EventHandler(this.cmdCreateTemplate_CheckedChanged);
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.EditValue = "Select one or more templates from the available templates shown in the drop-down control or create a new template by clicking the New button on the right.";
            this.txtDescription.Location = new System.Drawing.Point(40, 238);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Properties.AcceptsReturn = false;
            this.txtDescription.Properties.AllowFocused = false;
            this.txtDescription.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.Appearance.Options.UseFont = true;
            this.txtDescription.Properties.AppearanceDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.AppearanceDisabled.Options.UseFont = true;
            this.txtDescription.Properties.AppearanceReadOnly.BackColor = System.Drawing.SystemColors.Control;
            this.txtDescription.Properties.AppearanceReadOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDescription.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.txtDescription.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDescription.Properties.ReadOnly = true;
            this.txtDescription.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtDescription.Properties.UseParentBackground = true;
            this.txtDescription.Size = new System.Drawing.Size(412, 51);
            this.txtDescription.TabIndex = 5;
            this.txtDescription.TabStop = false;
            // 
            // lstTemplates
            // 
            this.lstTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lstTemplates.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstTemplates.Appearance.Options.UseFont = true;
            this.lstTemplates.CheckOnClick = true;
            this.lstTemplates.Location = new System.Drawing.Point(40, 50);
            this.lstTemplates.Name = "lstTemplates";
            this.lstTemplates.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstTemplates.Size = new System.Drawing.Size(331, 173);
            this.lstTemplates.TabIndex = 0;
            this.lstTemplates.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.lstTemplates_ItemCheck);
            // 
            // ucJobPageTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageTemplate";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTemplates)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblSelectTemplate;
        private DevExpress.XtraEditors.CheckButton cmdCreateTemplate;
        private DevExpress.XtraEditors.MemoEdit txtDescription;
        private DevExpress.XtraEditors.CheckedListBoxControl lstTemplates;
    }
}
