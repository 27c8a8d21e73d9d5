using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Properties;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobNotificationWizard
{
    public partial class frmJobNotificationWizard
    {
        #region InitializeComponents
        private System.ComponentModel.IContainer components = null;
        private HelpProvider hpTask;
        
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmJobNotificationWizard));
            hpTask = new HelpProvider();

            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
            this.pnlBaseLayer.SuspendLayout();

            this.SuspendLayout();
            // 
            // _Images
            // 
            this._Images.ImageStream = ((ImageListStreamer)(resources.GetObject("_Images.ImageStream")));
            this._Images.Images.SetKeyName(0, "");
            // 
            // cmdCancel
            // 
            
            this.cmdCancel.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;

            // 
            // lblSmallTitle
            // 
            
            this.lblSmallTitle.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSmallTitle.Appearance.Options.UseFont = true;

            // 
            // pnlControlFill
            // 
            this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
            this.pnlControlFill.Appearance.Options.UseBackColor = true;

            //pnlControlFill.Margin
            this.pnlControlFill.Margin = new Padding(48, 22, 48, 22);
            
            // 
            // peJob
            // 
            this.peJob.EditValue = FENROBEX.Client.Winform.Properties.Resources.AddTask_32x32;
            this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peJob.Properties.Appearance.Options.UseBackColor = true;
            this.peJob.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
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
            
            this.cmdNext.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdNext.Appearance.Options.UseFont = true;

            // 
            // pnlBaseLayer
            // 
            this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
            this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;

            // 
            // cmdFinish
            // 
            
            this.cmdFinish.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdFinish.Appearance.Options.UseFont = true;
            this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdFinish.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmdFinish.LookAndFeel.UseWindowsXPTheme = true;

            // 
            // cmdBottomBack
            // 
            
            this.cmdBottomBack.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdBottomBack.Appearance.Options.UseFont = true;

            // 
            // frmJobNotificationWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(613, 555);
            this.HelpButton = true;
            this.Margin = new System.Windows.Forms.Padding(768, 162, 768, 162);
            this.Name = "frmJobNotificationWizard";
            this.ShowInTaskbar = false;

            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
