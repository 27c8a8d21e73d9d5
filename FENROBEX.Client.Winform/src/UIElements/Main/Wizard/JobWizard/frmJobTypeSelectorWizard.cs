/*
 * Runs the first step of job creation: a single page where the user picks a job type and a name.
 * On Next, this form hides itself and opens the wizard that matches the chosen type as a modal
 * dialog under the same owner, then copies back that wizard's Canceled flag and new job record.
 * When a child wizard raises its close event, the handler stores the job record and closes this
 * form. The record passed to the constructor is used in two ways: it feeds the first page, and the
 * WizardObject cast in OnNext is what gets passed to the child wizards. Any exception while a
 * child wizard is created or run shows a translated error and closes this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobCOMTRADEWizard;
using DevExpress.XtraBars;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQDIFWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQZIPWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobNotificationWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    /// <summary>
    /// Reuses the navigation buttons, panels and image list of frmJobWizard, none of which are
    /// declared here, and adds only cmdNewFinish.
    /// </summary>
    public class frmJobTypeSelectorWizard : frmJobWizard
    {
        #region " Windows Form Designer generated code "

        // Required by the Windows Form Designer
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        private DevExpress.XtraEditors.SimpleButton cmdNewFinish;

        /// <summary>
        /// cmdNewFinish is placed at the same spot as cmdNext and cmdFinish (435, 13). Each
        /// SetChildIndex(..., 0) call moves a control to the front, so cmdNewFinish, set last, ends
        /// up on top.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmJobTypeSelectorWizard));
            this.cmdNewFinish = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
            this.pnlBaseLayer.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.Location = new System.Drawing.Point(516, 13);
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
            this.pnlControlFill.Size = new System.Drawing.Size(608, 453);
            // 
            // peJob
            // 
            this.peJob.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.AddTask_32x32;
            this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peJob.Properties.Appearance.Options.UseBackColor = true;
            this.peJob.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            // 
            // cmdBack
            // 
            this.cmdBack.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cmdBack.Appearance.Options.UseBackColor = true;
            this.cmdBack.LookAndFeel.SkinName = "Money Twins";
            this.cmdBack.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.cmdBack.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // cmdNext
            // 
            this.cmdNext.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdNext.Appearance.Options.UseFont = true;
            this.cmdNext.Location = new System.Drawing.Point(435, 13);
            // 
            // pnlBaseLayer
            // 
            this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
            this.pnlBaseLayer.Controls.Add(this.cmdNewFinish);
            this.pnlBaseLayer.Location = new System.Drawing.Point(0, 503);
            this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Default;
            this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlBaseLayer.Size = new System.Drawing.Size(608, 48);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdBottomBack, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdCancel, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdNext, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdFinish, 0);
            this.pnlBaseLayer.Controls.SetChildIndex(this.cmdNewFinish, 0);
            // 
            // cmdFinish
            // 
            this.cmdFinish.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdFinish.Appearance.Options.UseFont = true;
            this.cmdFinish.Location = new System.Drawing.Point(435, 13);
            this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdFinish.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmdFinish.LookAndFeel.UseWindowsXPTheme = true;
            // 
            // cmdBottomBack
            // 
            this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cmdBottomBack.Appearance.Options.UseFont = true;
            // 
            // _Images
            // 
            this._Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_Images.ImageStream")));
            this._Images.Images.SetKeyName(0, "");
            // 
            // cmdNewFinish
            // 
            this.cmdNewFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNewFinish.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmdNewFinish.Appearance.Options.UseFont = true;
            this.cmdNewFinish.Location = new System.Drawing.Point(435, 13);
            this.cmdNewFinish.Name = "cmdNewFinish";
            this.cmdNewFinish.Size = new System.Drawing.Size(75, 23);
            this.cmdNewFinish.TabIndex = 4;
            this.cmdNewFinish.Text = "Finish";
            this.cmdNewFinish.Click += new System.EventHandler(this.cmdNewFinish_Click);
            // 
            // frmJobTypeSelectorWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(608, 551);
            this.Name = "frmJobTypeSelectorWizard";
            this.ShowInTaskbar = false;
            this.Text = "Job Selection Wizard";
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region " Private Variables "

        /// <summary>
        /// Record given to the constructor and loaded into the type-and-name page; it stays null
        /// when the parameterless constructor is used.
        /// </summary>
        private SolsaVelRecord _Component;
        #endregion

        #region " Constructors "

        public frmJobTypeSelectorWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The same record also goes to the base constructor, and the child wizards in OnNext
        /// receive the cast WizardObject, not this field.
        /// </summary>
        public frmJobTypeSelectorWizard(SolsaVelRecord siteRecord)
            : base(siteRecord)
        {
            InitializeComponent();
            _Component = siteRecord;
        }

        #endregion

        #region " Private Methods "

        /// <summary>
        /// Pages are built on load, after the base load handling, so InitializePages runs once per
        /// display rather than in the constructor.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitializePages();
        }

        protected override void OnUILoadLanguage()
        {
            lblSmallTitle.Text = LanguageManager.Translate("WizardJobSelector_SmallTitle_Select_Job");
        }

        /// <summary>
        /// Builds the only page of this wizard. The change handler is attached and the page is
        /// added to _Pages before index 0 is made visible. Language is loaded before data, and the
        /// page is docked into pnlControlFill.
        /// </summary>
        protected override void InitializePages()
        {
            // Setup page to get Site Name and Address
            ucJobPageJobTypeAndName ucSiteName = new ucJobPageJobTypeAndName();
            ucSiteName.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageJobTypeAndName_eNotifyChangeMade);
            _Pages.Add(ucSiteName);

            ucSiteName.Dock = DockStyle.Fill;
            ucSiteName.LoadLanguage();
            ucSiteName.LoadData(_Component);
            this.pnlControlFill.Controls.Add(ucSiteName);

            // Show current page
            _CurrentPageIndex = 0;
            // SetPageVisible needs the page to be in _Pages already. Only Next is shown, and Back
            // and Finish are hidden, because the flow goes on in a child wizard rather than in
            // further pages here.
            this.SetPageVisible(_CurrentPageIndex);
            this.SuspendLayout();
            try
            {
                this.cmdNext.BringToFront();
                this.cmdNext.Visible = true;
                this.cmdBottomBack.Visible = false;
                this.cmdFinish.Visible = false;
            }
            finally
            {
                // Layout is resumed in finally, so button changes that throw still leave the form
                // with layout enabled.
                this.ResumeLayout();
            }

        }

        protected override void OnNext()
        {
            //Validate before move even if it is a summary page.
            if (!_Pages[_CurrentPageIndex].ValidateData())
            {
                return;
            }

            // The cast holds because the type-and-name page is the only entry in _Pages, and it is
            // read only after ValidateData succeeds.
            _JobEnum = ((ucJobPageJobTypeAndName)_Pages[_CurrentPageIndex]).JobEnumType.Value;
            _JobName = ((ucJobPageJobTypeAndName)_Pages[_CurrentPageIndex]).JobName;

            try
            {
                // Every case follows the same sequence: hide this form, build the child wizard
                // with WizardObject and the job name, subscribe to its close event, load its data,
                // show it modally, then copy Canceled and NewJobRecord. A JobType with no case
                // does nothing, and this form stays visible.
                switch(_JobEnum)
                {
                        case JobType.COMTRADE:
                        this.Visible = false;
                        frmJobCOMTRADEWizard wizardCOMTRADE = null;
                        // WizardObject must be an SolsaVelRecord. Any other type makes the
                        // cast throw, which the catch below reports.
                        wizardCOMTRADE = new frmJobCOMTRADEWizard((SolsaVelRecord)this.WizardObject, _JobName);

                        wizardCOMTRADE.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(
                        frmCOMTRADEWizard_eNotifyWizardClosed);
                        wizardCOMTRADE.LoadData();
                        // ShowDialog blocks until the child closes. Its owner is this form's owner
                        // rather than this hidden form.
                        wizardCOMTRADE.ShowDialog(this.Owner);
                        // Results are copied only after the dialog returns, so they reflect the
                        // child's final state.
                        this.Canceled = wizardCOMTRADE.Canceled;
                        this.NewJobRecord = wizardCOMTRADE.NewJobRecord;
                        break;

                        case JobType.PQDIF:
                        this.Visible = false;
                        frmJobPQDIFWizard wizardPQDIF = null;
                        wizardPQDIF = new frmJobPQDIFWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        wizardPQDIF.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(
                        frmPQDIFWizard_eNotifyWizardClosed);
                        wizardPQDIF.LoadData();
                        wizardPQDIF.ShowDialog(this.Owner);
                        this.Canceled = wizardPQDIF.Canceled;
                        this.NewJobRecord = wizardPQDIF.NewJobRecord;
                        break;

                        case JobType.PQZIP:
                        this.Visible = false;
                        frmJobPQZIPWizard wizardPQZIP = null;
                        wizardPQZIP = new frmJobPQZIPWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        wizardPQZIP.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(
                        frmPQZIPWizard_eNotifyWizardClosed);
                        wizardPQZIP.LoadData();
                        wizardPQZIP.ShowDialog(this.Owner);
                        this.Canceled = wizardPQZIP.Canceled;
                        this.NewJobRecord = wizardPQZIP.NewJobRecord;
                        break;

                        case JobType.Notification:
                        this.Visible = false;
                        frmJobNotificationWizard wizardJobNotification = null;
                        wizardJobNotification = new frmJobNotificationWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        wizardJobNotification.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(frmNotificationWizard_eNotifyWizardClosed);
                        wizardJobNotification.LoadData();
                        wizardJobNotification.ShowDialog(this.Owner);
                        this.Canceled = wizardJobNotification.Canceled;
                        this.NewJobRecord = wizardJobNotification.NewJobRecord;
                        break;

                        case JobType.Report:
                        this.Visible = false;
                        frmJobReportWizard wizardJobReportGeneration = new frmJobReportWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        wizardJobReportGeneration.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(frmReportWizard_eNotifyWizardClosed);
                        wizardJobReportGeneration.LoadData();
                        wizardJobReportGeneration.ShowDialog(this.Owner);
                        this.Canceled = wizardJobReportGeneration.Canceled;
                        this.NewJobRecord = wizardJobReportGeneration.NewJobRecord;
                        break;

                        case JobType.Energy:
                        this.Visible = false;
                        frmJobEnergyWizard wizardJobEnergyGeneration = new frmJobEnergyWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        wizardJobEnergyGeneration.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(frmEnergyWizard_eNotifyWizardClosed);
                        wizardJobEnergyGeneration.LoadData();
                        wizardJobEnergyGeneration.ShowDialog(this.Owner);
                        this.Canceled = wizardJobEnergyGeneration.Canceled;
                        this.NewJobRecord = wizardJobEnergyGeneration.NewJobRecord;
                        break;

                         case JobType.DeviceFirmwareAndConfigurationUpdate:
                        this.Visible = false;
                        frmJobDeviceFirmwareAndConfigurationUpdateWizard wizardJobFirmware = new frmJobDeviceFirmwareAndConfigurationUpdateWizard((SolsaVelRecord)this.WizardObject, _JobName);
                        // The report wizard's handler is attached here; like every handler below,
                        // it only forwards to CloseWizard.
                        wizardJobFirmware.eNotifyWizardClosed += new frmJobWizard.NotifyWizardClosed__delegate(frmReportWizard_eNotifyWizardClosed);
                        wizardJobFirmware.LoadData();
                        wizardJobFirmware.ShowDialog(this.Owner);
                        this.Canceled = wizardJobFirmware.Canceled;
                        this.NewJobRecord = wizardJobFirmware.NewJobRecord;
                        break;
                }
            }
            catch
            {
                // The message box is owned by this form, and closing afterwards ends the selection
                // wizard as well.
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardJob_UnexpectedError"), string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Child wizards reach this through their close event while ShowDialog in OnNext is still
        /// pending. It sets the backing field and closes this form, and OnNext then also assigns
        /// NewJobRecord from the child once the dialog returns.
        /// </summary>
        private void CloseWizard(JobRecord job)
        {
            _NewJobRecord = job;
            this.Close();
        }

        private void cmdNewFinish_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// There is one handler per child wizard type, and each one forwards the finished job
        /// record to CloseWizard.
        /// </summary>
        private void frmEnergyWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void frmPQDIFWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void frmCOMTRADEWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void frmPQZIPWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void frmNotificationWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void frmReportWizard_eNotifyWizardClosed(FENROBEX.Client.Winform.Utils.JobRecord job)
        {
            CloseWizard(job);
        }

        private void pageJobTypeAndName_eNotifyChangeMade(params object[] parameters)
        {
        }
        #endregion
    }
}
