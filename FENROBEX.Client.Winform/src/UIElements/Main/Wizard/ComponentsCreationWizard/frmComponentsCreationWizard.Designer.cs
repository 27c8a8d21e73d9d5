namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard
{
    partial class frmComponentsCreationWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkShowWizardNextTime = new DevExpress.XtraEditors.CheckEdit();
            this.hpComponentWizard = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
            this.pnlBaseLayer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowWizardNextTime.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.TabIndex = 2;
            // 
            // lblSmallTitle
            // 
            this.lblSmallTitle.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblSmallTitle.Appearance.Options.UseFont = true;
            // 
            // pnlControlFill
            // 
            this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
            this.pnlControlFill.Appearance.Options.UseBackColor = true;
            this.pnlControlFill.Size = new System.Drawing.Size(537, 304);
            // 
            // peJob
            // 
            this.peJob.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.Wizard_16x16;
            this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peJob.Properties.Appearance.Options.UseBackColor = true;
            // 
            // cmdBack
            // 
            this.cmdBack.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cmdBack.Appearance.Options.UseBackColor = true;
            this.cmdBack.LookAndFeel.SkinName = "Money Twins";
            this.cmdBack.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.cmdBack.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // cmdNext
            // 
            this.cmdNext.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdNext.Appearance.Options.UseFont = true;
            this.cmdNext.TabIndex = 1;
            // 
            // pnlBaseLayer
            // 
            this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
            this.pnlBaseLayer.Controls.Add(this.chkShowWizardNextTime);
            this.pnlBaseLayer.Location = new System.Drawing.Point(0, 354);
            this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdFinish, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdNext, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdBottomBack, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdCancel, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.chkShowWizardNextTime, 0);
            // 
            // cmdFinish
            // 
            this.cmdFinish.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdFinish.Appearance.Options.UseFont = true;
            // 
            // cmdBottomBack
            // 
            this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdBottomBack.Appearance.Options.UseFont = true;
            // 
            // chkShowWizardNextTime
            // 
            this.chkShowWizardNextTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkShowWizardNextTime.EditValue = true;
            this.chkShowWizardNextTime.Location = new System.Drawing.Point(12, 18);
            this.chkShowWizardNextTime.Name = "chkShowWizardNextTime";
            this.chkShowWizardNextTime.Properties.AutoWidth = true;
            this.chkShowWizardNextTime.Properties.Caption = "Show wizard if no server exists";
            this.chkShowWizardNextTime.Size = new System.Drawing.Size(172, 19);
            this.chkShowWizardNextTime.TabIndex = 5;
            this.chkShowWizardNextTime.CheckedChanged += new System.EventHandler(this.chkShowWizardNextTime_CheckedChanged);
            // 
            // frmComponentsCreationWizard
            // 
            this.AcceptButton = this.cmdNext;
            this.Appearance.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(537, 402);
            this.KeyPreview = true;
            this.Name = "frmComponentsCreationWizard";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmComponentsCreationWizard_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkShowWizardNextTime.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.CheckEdit chkShowWizardNextTime;
        private System.Windows.Forms.HelpProvider hpComponentWizard;
    }
}
