namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucTemplateDefinition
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
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.lblProperties = new DevExpress.XtraEditors.LabelControl();
            this.lblTemplateName = new DevExpress.XtraEditors.LabelControl();
            this.txtTemplateName = new DevExpress.XtraEditors.TextEdit();
            this.grpTemplateData = new DevExpress.XtraEditors.GroupControl();
            this.ucSelectedEvents = new FENROBEX.Client.Winform.UIElements.Main.ItemLister.ucEventTreeLister();
            this.ucSelectedParameters = new FENROBEX.Client.Winform.UIElements.Main.ItemLister.ucItemTreeLister();
            ((System.ComponentModel.ISupportInitialize)(this.txtTemplateName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTemplateData)).BeginInit();
            this.grpTemplateData.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Location = new System.Drawing.Point(10, 10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(135, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Template Definition";
            // 
            // lblProperties
            // 
            this.lblProperties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProperties.Appearance.Options.UseFont = true;
            this.lblProperties.Location = new System.Drawing.Point(13, 320);
            this.lblProperties.Name = "lblProperties";
            this.lblProperties.Size = new System.Drawing.Size(47, 13);
            this.lblProperties.TabIndex = 4;
            this.lblProperties.Text = "Properties";
            // 
            // lblTemplateName
            // 
            this.lblTemplateName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTemplateName.Appearance.Options.UseFont = true;
            this.lblTemplateName.Location = new System.Drawing.Point(23, 43);
            this.lblTemplateName.Name = "lblTemplateName";
            this.lblTemplateName.Size = new System.Drawing.Size(76, 13);
            this.lblTemplateName.TabIndex = 5;
            this.lblTemplateName.Text = "Template name:";
            // 
            // txtTemplateName
            // 
            this.txtTemplateName.Location = new System.Drawing.Point(116, 40);
            this.txtTemplateName.Name = "txtTemplateName";
            this.txtTemplateName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTemplateName.Properties.Appearance.Options.UseFont = true;
            this.txtTemplateName.Size = new System.Drawing.Size(192, 19);
            this.txtTemplateName.TabIndex = 6;
            // 
            // grpTemplateData
            // 
            this.grpTemplateData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpTemplateData.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grpTemplateData.Appearance.Options.UseBackColor = true;
            this.grpTemplateData.Controls.Add(this.ucSelectedEvents);
            this.grpTemplateData.Controls.Add(this.ucSelectedParameters);
            this.grpTemplateData.Controls.Add(this.lblProperties);
            this.grpTemplateData.Location = new System.Drawing.Point(10, 66);
            this.grpTemplateData.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpTemplateData.LookAndFeel.UseWindowsXPTheme = true;
            this.grpTemplateData.Name = "grpTemplateData";
            this.grpTemplateData.Size = new System.Drawing.Size(624, 513);
            this.grpTemplateData.TabIndex = 7;
            this.grpTemplateData.Text = "Template Data";
            // 
            // ucSelectedEvents
            // 
            this.ucSelectedEvents.AddButtonText = "Add";
            this.ucSelectedEvents.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedEvents.BackColor = System.Drawing.Color.Transparent;
            this.ucSelectedEvents.IsLocallyChanged = false;
            this.ucSelectedEvents.Location = new System.Drawing.Point(13, 21);
            this.ucSelectedEvents.MultiSelect = false;
            this.ucSelectedEvents.Name = "ucSelectedEvents";
            this.ucSelectedEvents.RemoveButtonText = "Remove";
            this.ucSelectedEvents.Size = new System.Drawing.Size(285, 293);
            this.ucSelectedEvents.TabIndex = 7;
            this.ucSelectedEvents.TitleText = "Selected Events";
            // 
            // ucSelectedParameters
            // 
            this.ucSelectedParameters.AddButtonText = "Add";
            this.ucSelectedParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucSelectedParameters.IsLocallyChanged = false;
            this.ucSelectedParameters.Location = new System.Drawing.Point(326, 21);
            this.ucSelectedParameters.MultiSelect = false;
            this.ucSelectedParameters.Name = "ucSelectedParameters";
            this.ucSelectedParameters.RemoveButtonText = "Remove";
            this.ucSelectedParameters.Size = new System.Drawing.Size(285, 293);
            this.ucSelectedParameters.TabIndex = 6;
            this.ucSelectedParameters.TitleText = "Selected properties for event {0}";
            // 
            // ucTemplateDefinition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(217)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.grpTemplateData);
            this.Controls.Add(this.txtTemplateName);
            this.Controls.Add(this.lblTemplateName);
            this.Controls.Add(this.lblTitle);
            this.MaximumSize = new System.Drawing.Size(646, 592);
            this.MinimumSize = new System.Drawing.Size(646, 592);
            this.Name = "ucTemplateDefinition";
            this.Size = new System.Drawing.Size(646, 592);
            ((System.ComponentModel.ISupportInitialize)(this.txtTemplateName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTemplateData)).EndInit();
            this.grpTemplateData.ResumeLayout(false);
            this.grpTemplateData.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraEditors.LabelControl lblProperties;
        private DevExpress.XtraEditors.LabelControl lblTemplateName;
        private DevExpress.XtraEditors.TextEdit txtTemplateName;
        private DevExpress.XtraEditors.GroupControl grpTemplateData;
        private UIElements.Main.ItemLister.ucItemTreeLister ucSelectedParameters;
        private FENROBEX.Client.Winform.UIElements.Main.ItemLister.ucEventTreeLister ucSelectedEvents;

    }
}
