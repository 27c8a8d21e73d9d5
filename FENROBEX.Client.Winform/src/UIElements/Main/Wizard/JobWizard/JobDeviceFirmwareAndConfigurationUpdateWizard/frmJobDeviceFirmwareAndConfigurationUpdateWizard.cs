/*
 * Builds or edits a device firmware and configuration update job through a six-page wizard, kept
 * in _NewJobRecord. InitializePages creates the pages in a fixed order, and OnNext and OnBack find
 * each page by its index in _Pages. Each OnNext step validates the current page, copies its values
 * into _NewJobRecord.Job and its JobDeviceAndConfigurationParameters, and then shows the next
 * page. OnFinish either sends a new job to the parent site record through AssignJob, or sends the
 * edited description, parameters and trigger through RequestOperation. The page index, the job
 * record, _JobName and _JobEnum are shared by all these steps, so pages must be visited in order
 * for the data to be complete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Site;


namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard
{
    /// <summary>
    /// Summary description for frmJobDeviceFirmwareAndConfigurationUpdateWizard.
    /// </summary>
    public class frmJobDeviceFirmwareAndConfigurationUpdateWizard : frmJobWizard
    {
        #region Auto-generated code
        /// <summary>
        /// Only disposed in Dispose, and only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Help provider whose namespace, navigator and keyword are set in OnLoad and read again by
        /// the help button handler.
        /// </summary>
        private System.Windows.Forms.HelpProvider hpTask;

        /// <summary>
        /// Releases components only when called with disposing true; the base form's disposal runs
        /// in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Auto-generated code

        #region Members

        /// <summary>
        /// Translated once per instance and placed before a backslash and the page name in
        /// lblSmallTitle, e.g. prefix "Update" and page text "Components" give "Update\Components".
        /// </summary>
        private string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SmallTitle");
        #endregion Members

        #region Constructors        
        /// <summary>
        /// Private CTOR for the form, used by designer ONLY.
        /// </summary>
        private frmJobDeviceFirmwareAndConfigurationUpdateWizard()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Sets _JobEnum to this wizard's job type, as the component constructor does. OnNext
            // uses its name as the default file name prefix.
            _JobEnum = JobType.DeviceFirmwareAndConfigurationUpdate;
            this.HelpButtonClicked += new CancelEventHandler(frmJobDeviceFirmwareAndConfigurationUpdateWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Opens an existing JobRecord. Unlike the component constructor, it does not assign
        /// _JobEnum, _JobName or the job type, so those keep whatever the base constructor leaves
        /// in them.
        /// </summary>
        public frmJobDeviceFirmwareAndConfigurationUpdateWizard(JobRecord job)
            : base(job)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.HelpButtonClicked += new CancelEventHandler(frmJobDeviceFirmwareAndConfigurationUpdateWizard_HelpButtonClicked);
        }
        
        /// <summary>
        /// Wraps _WizardObject in a new manual-trigger JobRecord with the given name and job type.
        /// InitializePages later replaces Job with a scheduled JobScheduleTrigger and copies the
        /// name and type back from _JobName and _JobEnum, which is why both fields are set here as
        /// well.
        /// </summary>
        public frmJobDeviceFirmwareAndConfigurationUpdateWizard(SolsaVelRecord componentRecord, string jobName)
            : base(componentRecord)
        {
            InitializeComponent();
            _NewJobRecord     = new JobRecord((SolsaVelRecord)_WizardObject, JobBase.TriggerType.Manual);
            _NewJobRecord.Job.JobName = jobName;
            _JobName = jobName;
            _NewJobRecord.Job.JobEnumType = JobType.DeviceFirmwareAndConfigurationUpdate;
            _JobEnum = JobType.DeviceFirmwareAndConfigurationUpdate;
            this.HelpButtonClicked += new CancelEventHandler(frmJobDeviceFirmwareAndConfigurationUpdateWizard_HelpButtonClicked);
        }
        #endregion Constructors

        #region Overridden Methods

        /// <summary>
        /// Runs the base load first, then points the help provider at the global help namespace
        /// with a keyword-index lookup of "Add Task".
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Initialize Help provider
            hpTask.HelpNamespace = Globals.HelpNamespace;
            hpTask.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");
        }

        /// <summary>
        /// Retranslates the window title, the small title and then every page in _Pages. If _Pages
        /// is still empty, the loop does nothing.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            this.Text = LanguageManager.Translate("WizardJob_Title");

            lblSmallTitle.Text = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SmallTitle");

            for (int i = 0; i < _Pages.Count; i++)
            {
                _Pages[i].LoadLanguage();
            }
        }

        /// <summary>
        /// Creates the six pages and fixes their indexes in _Pages. The casts in OnNext and OnBack
        /// depend on this order, so adding, removing or reordering pages means updating every case
        /// there.
        /// </summary>
        protected override void InitializePages()
        {                               
            ucJobPageJobTypeAndName namePage = new ucJobPageJobTypeAndName();

            // In modify mode the components page is rooted at the existing job's parent site
            // rather than at _WizardObject. If ParentComponent is not a SolsaVelSiteRecord, the
            // as-cast yields null and that null is passed to the page.
            ucJobPageJobComponents pageComponents = (_IsModified == false)
                ? new ucJobPageJobComponents((SolsaVelRecord)_WizardObject)
                : new ucJobPageJobComponents((SolsaVelRecord)((object)(_NewJobRecord.ParentComponent as SolsaVelSiteRecord)));

            ucJobPageFirmwareAndConfigurationFilesSelection pageLimitedData = new ucJobPageFirmwareAndConfigurationFilesSelection();
            ucJobPageOutputPath pageOutputPath = new ucJobPageOutputPath();
            
            ucJobPageNotification pageNotification = new ucJobPageNotification();
            ucJobPageDeviceFirmwareAndConfigurationUpdateSummaryPage pageSum = new ucJobPageDeviceFirmwareAndConfigurationUpdateSummaryPage();
            // Binds the output path page to the wizard's component; the new-job branch below reads
            // its PhysicalName from here.
            pageOutputPath.Component = (SolsaVelRecord)_WizardObject;

            pageSum.PrintSchedule = false;

            namePage.eNotifyChangeMade += namePage_eNotifyChangeMade;
            pageComponents.eNotifyChangeMade += pageComponents_eNotifyChangeMade;
            pageOutputPath.eNotifyChangeMade += pageLimitedData_eNotifyChangeMade;
            pageSum.eNotifyChangeMade += pageSum_eNotifyChangeMade;


            // Index order: 0 name, 1 components, 2 firmware and configuration files, 3 output
            // path, 4 notification, 5 summary.
            _Pages.Add(namePage);
            _Pages.Add(pageComponents);
            _Pages.Add(pageLimitedData);
            _Pages.Add(pageOutputPath);
            _Pages.Add(pageNotification);
            _Pages.Add(pageSum);

            namePage.Dock = DockStyle.Fill;
            pageComponents.Dock = DockStyle.Fill;
            pageLimitedData.Dock = DockStyle.Fill;
            pageOutputPath.Dock = DockStyle.Fill;
            pageNotification.Dock = DockStyle.Fill;
            pageSum.Dock = DockStyle.Fill;

            // All six pages are docked to fill the same panel, so they overlap there;
            // SetPageVisible is given the index of the page to show.
            this.pnlControlFill.Controls.Add(namePage);
            this.pnlControlFill.Controls.Add(pageComponents);
            this.pnlControlFill.Controls.Add(pageLimitedData);
            this.pnlControlFill.Controls.Add(pageOutputPath);
            this.pnlControlFill.Controls.Add(pageNotification);
            this.pnlControlFill.Controls.Add(pageSum);

            // Modify mode: each page receives its part of the existing job wrapped in an object
            // array. The same JobData object goes to the files, output path and notification
            // pages.
            if (_IsModified == true)
            {
                lblSmallTitle.Text = LanguageManager.Translate("WizardJob_SmallTitle_ModifyJob");

                namePage.LoadData(_NewJobRecord.ParentComponent);

                namePage.InitializePage(new object[] { _NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType });
                pageComponents.InitializePage(new object[] { _NewJobRecord.Job.SelectedComponents });
                pageLimitedData.InitializePage(new object[] { _NewJobRecord.Job.JobData });
                pageOutputPath.InitializePage(new object[] { _NewJobRecord.Job.JobData });
                pageNotification.InitializePage(new object[] { _NewJobRecord.Job.JobData });
            }
            else
            {
                // New job: the files page finishes loading, and the manual job from the
                // constructor is replaced by a fresh scheduled JobScheduleTrigger carrying the
                // stored name and type. The output path page is preset from the component's
                // physical name.
                pageLimitedData.FinishLoading();
                _NewJobRecord.Job = new JobScheduleTrigger();
                _NewJobRecord.Job.JobEnumType = _JobEnum;
                _NewJobRecord.Job.JobName = _JobName;
                _NewJobRecord.Job.TrigType = JobBase.TriggerType.Scheduled;
                pageOutputPath.SetPageControls(pageOutputPath.Component.PhysicalName);
            }

            // Edits start on the name page. New jobs skip straight to the components page and load
            // its tree here, because on the other path OnNext case 0 is what calls LoadData.
            if (IsModified)
                _CurrentPageIndex = 0;
            else
            {
                _CurrentPageIndex = 1;
                ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
            }

            // Overwrites the small title set in the modify branch above, in both modes.
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

            SetPageVisible(_CurrentPageIndex);
        }

        /// <summary>
        /// Moves forward exactly one page. If the current page fails ValidateData, it returns and
        /// stays on that page. Any exception in a step shows an error and closes the form, so
        /// nothing is saved.
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                if (!_Pages[_CurrentPageIndex].ValidateData()) return;

                switch (_CurrentPageIndex)
                {
                    // Stores the entered name in both the record and _JobName. It also passes the
                    // name as "Prefix" to the output path page, found at index 0 + 3.
                    case 0: 
                        {
                            cmdBack.Enabled = true;
                            this.cmdBottomBack.Enabled = true;
                            ucJobPageJobTypeAndName pageNameHeader = (ucJobPageJobTypeAndName)_Pages[_CurrentPageIndex];

                            _NewJobRecord.Job.JobName = pageNameHeader.JobName;
                            _JobName = pageNameHeader.JobName;
                            Dictionary<string, string> keyVal = new Dictionary<string, string>();
                            keyVal.Add("Prefix", _JobName);

                            ((ucJobPageOutputPath)_Pages[_CurrentPageIndex + 3]).InitializePage(new object[] { keyVal });
                                                        
                            _CurrentPageIndex = 1;

                            this.SetPageVisible(_CurrentPageIndex);
                            ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        }
                        break;

                    // Fixes a simple, fixed-occurrence schedule that starts now and ends one
                    // minute later. For example, at 10:00:00 it stores the ticks of 10:00:00 and
                    // 10:01:00. The cast to JobScheduleTrigger throws if Job is another type,
                    // which ends in the catch below.
                    case 1: 
                        {
                            cmdBack.Enabled = true;
                            this.cmdBottomBack.Enabled = true;

                            JobScheduleTrigger pageTrigger = (JobScheduleTrigger)_NewJobRecord.Job;
                            pageTrigger.SchType = JobScheduleTrigger.ScheduleType.Simple;
                            // _JobTriggerType is read here as it stands when this page is left.
                            _NewJobRecord.Job.TrigType = _JobTriggerType;
                            pageTrigger.EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Fixed;
                                
                            DateTime now = DateTime.Now;
                            DateTime start = now;
                            DateTime stop = now.AddMinutes(1);

                            pageTrigger.EffectiveStartDateTime = start.Ticks;
                            pageTrigger.EffectiveEndDateTime = stop.Ticks;                                
                            pageTrigger.SchType = JobScheduleTrigger.ScheduleType.Simple;

                            // SelectedComponents is rebuilt from scratch on every pass, so going
                            // back and forward again replaces the selection instead of adding to
                            // it.
                            _NewJobRecord.Job.SelectedComponents.Clear();
                            string rootCompID = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetRootComponent();
                            Dictionary<string, string> selectedComps = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).SelectedNodes;
                            Dictionary<string, string> selectedComponentsWithFullPath = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetSelectedComponentsWithFullPath(rootCompID);
                            foreach (KeyValuePair<string, string> data in selectedComps)
                            {
                                _NewJobRecord.Job.SelectedComponents.Add(data.Key, data.Value);
                            }

                            // JobData is created on the first pass. Later passes only clear and
                            // refill Components, so values set by later pages stay in place. Each
                            // entry is the component's full path when
                            // GetSelectedComponentsWithFullPath knows the key, and otherwise the
                            // key itself.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                JobDeviceAndConfigurationParameters pageNotificationData = new JobDeviceAndConfigurationParameters();
                                foreach (string key in selectedComps.Keys.ToList())
                                {
                                    if (selectedComponentsWithFullPath.ContainsKey(key))
                                        pageNotificationData.Components.Add(selectedComponentsWithFullPath[key]);
                                    else
                                        pageNotificationData.Components.Add(key);

                                }
                                _NewJobRecord.Job.JobData = pageNotificationData;
                            }
                            else
                            {
                                // Remove all components:
                                ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).Components.Clear();
                                // Re-load components all over again:

                                foreach (string key in selectedComps.Keys.ToList())
                                {
                                    if (selectedComponentsWithFullPath.ContainsKey(key))
                                        ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).Components.Add(selectedComponentsWithFullPath[key]);
                                    else
                                        ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).Components.Add(key);
                                }
                            }

                            _CurrentPageIndex = 2;
                            this.SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        }
                        break;

                    // Each flag is true only when its file name is non-empty. Name and data are
                    // copied only for set flags, so clearing a file name turns its flag off but
                    // leaves the earlier name and data in the parameters.
                    case 2:
                        {
                            ucJobPageFirmwareAndConfigurationFilesSelection pageLimitedData = (ucJobPageFirmwareAndConfigurationFilesSelection)_Pages[_CurrentPageIndex];
                            // JobData was set in case 1, which always runs before this page when
                            // pages are visited in order.
                            JobDeviceAndConfigurationParameters pageLimitedParam = (_NewJobRecord.Job.JobData as JobDeviceAndConfigurationParameters);

                            pageLimitedParam.IsFirmwareUpgradeNeeded = (string.IsNullOrEmpty(pageLimitedData.FirmwareFileName) == false) ? true : false;
                            pageLimitedParam.IsConfigurationUpdateNeeded = (string.IsNullOrEmpty(pageLimitedData.ConfigurationFileName) == false) ? true : false;

                            if (pageLimitedParam.IsFirmwareUpgradeNeeded == true)
                            {
                                pageLimitedParam.FirmwareName = pageLimitedData.FirmwareFileName;
                                pageLimitedParam.FirmwareData = pageLimitedData.FirmwareData;
                                pageLimitedParam.IsDowngradeEnabled = pageLimitedData.EnableDowngrade;
                            }

                            if (pageLimitedParam.IsConfigurationUpdateNeeded == true)
                            {
                                pageLimitedParam.ConfigurationName = pageLimitedData.ConfigurationFileName;
                                pageLimitedParam.ConfigurationData = pageLimitedData.ConfigurationData;
                            }
                            
                            _NewJobRecord.Job.JobData = pageLimitedParam;

                            _CurrentPageIndex = 3;
                            this.SetPageVisible(_CurrentPageIndex);
                            // A blank prefix defaults to the enum member name, i.e.
                            // "DeviceFirmwareAndConfigurationUpdate" for this wizard.
                            if (string.IsNullOrEmpty(((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix))
                                ((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        }
                        break;

                    // Defaults the prefix again in case it was cleared on this page, then copies
                    // the prefix and root directory into the job parameters.
                    case 3: 
                        {
                            ucJobPageOutputPath pageLimitedData = (ucJobPageOutputPath)_Pages[_CurrentPageIndex];

                            if (string.IsNullOrEmpty(((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix))
                                ((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                                    
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).Prefix = pageLimitedData.FileNamePrefix;
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).DataRootDirectory = pageLimitedData.DataRootDirectory;

                            _CurrentPageIndex = 4;
                            this.SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        } 
                        break;
                    // Copies the three notification switches. The address and phone lists are
                    // cleared before AddRange, so repeated passes replace the lists instead of
                    // appending to them.
                    case 4:
                        {
                            ucJobPageNotification pageNotification = (ucJobPageNotification)_Pages[_CurrentPageIndex];

                            bool mail = pageNotification.IsEmailEnabled;
                            bool sms = pageNotification.IsSMSEnabled;
                            bool popup = pageNotification.IsPopupEnabled;

                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).isMail = mail;
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).isSMS = sms;
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).isPopup = popup;
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).MailAddresses.Clear();
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).SMSPhones.Clear();
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).MailAddresses.AddRange(pageNotification.Emails);
                            ((JobDeviceAndConfigurationParameters)_NewJobRecord.Job.JobData).SMSPhones.AddRange(pageNotification.Phones);

                            // Shows the summary built from the finished record. The Next-to-Finish
                            // button swap happens between SuspendLayout and ResumeLayout, so the
                            // layout is redone once after both changes.
                            _CurrentPageIndex = 5;
                            this.SetPageVisible(_CurrentPageIndex);
                            ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");
                            this.SuspendLayout();
                            try
                            {
                                this.cmdFinish.Visible = true;
                                cmdFinish.BringToFront();
                                this.cmdNext.Visible = false;
                            }
                            finally
                            {
                                this.ResumeLayout();
                            }
                        }
                        break;
                }
            }
            catch
            {
                // Reached for an exception in any step. After the message, the wizard closes
                // without saving.
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Moves back one page without validating or saving; values already copied into
        /// _NewJobRecord stay there. The title is reset for the page being shown.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                switch (_CurrentPageIndex)
                {
                    case 1:
                        // Back is disabled on page 0 only for new jobs; in modify mode it stays
                        // enabled.
                        if (IsModified == false)
                        { 
                            cmdBack.Enabled = false;
                            this.cmdBottomBack.Enabled = false;
                        }
                        _CurrentPageIndex = 0;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobName");
                        break;
                    case 2:
                        cmdBack.Enabled = false;
                        this.cmdBottomBack.Enabled = false;
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;
                    case 3:
                        _CurrentPageIndex = 2;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;
                    case 4:
                        _CurrentPageIndex = 3;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;
                    // From the summary, this reverses the button swap made in OnNext case 4: Next
                    // returns and Finish is hidden.
                    case 5:
                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        this.SuspendLayout();
                        try
                        {
                            cmdNext.BringToFront();
                            this.cmdNext.Visible = true;
                            this.cmdFinish.Visible = false;
                        }
                        finally
                        {
                            this.ResumeLayout();
                        }
                        break;                       
                }

            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Sends the job to the parent site record. A modified job is sent as three separate
        /// requests; a new job is assigned in one call. Every path except a cancelled running-job
        /// warning ends with Close at the bottom.
        /// </summary>
        protected override void OnFinish()
        {
            object retval = null;
            try
            {
                if (IsModified)
                {
                    // Warns before changing a job that is currently running. The translated text
                    // is split on '$' with one line per part, e.g. "A$B" becomes two lines, and
                    // Cancel is the default button.
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        StringBuilder builder = new StringBuilder();

                        string[] messages =
                            LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split('$');
                        for (int i = 0; i < messages.Length; i++)
                            builder.AppendLine(messages[i]);

                        DialogResult ret =
                            MessageBox.Show(this, builder.ToString(), string.Empty, MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                        // Cancel aborts the whole edit: nothing has been sent yet, and the form
                        // closes.
                        if (ret == DialogResult.Cancel)
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"),
                                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.Close();
                            return;
                        }
                    }

                    Dictionary<string, object> inParams;

                    inParams = new Dictionary<string, object>();
                    inParams.Add("JobID", _JobID);
                    inParams.Add("JobDescription", _NewJobRecord.Job.JobName);
                    // Description, parameters and trigger go in three requests, each passed the
                    // argument 5. Each request's parameters are rebuilt from a cleared dictionary
                    // that starts with JobID.
                    retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.SetJobDescription, inParams, 5);
                    // Equals on the literal is false for null and for results that are not
                    // strings, so only the exact string "fail" counts as a failure.
                    bool anyFailed = "fail".Equals(retval);
                    inParams.Clear();
                    inParams.Add("JobID", _JobID);
                    // Fills the schedule details into the parameters object before it is sent as
                    // "JobParameters"; "JobData" is sent as null.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((JobParametersBase)_NewJobRecord.Job.JobData);
                    inParams.Add("JobData", null);
                    inParams.Add("JobParameters", _NewJobRecord.Job.JobData);
                    retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.SetJobParameters, inParams, 5);
                    anyFailed |= "fail".Equals(retval);
                    inParams.Clear();
                    inParams.Add("JobID", _JobID);
                    // GetTriggerDetails adds the trigger fields to the dictionary next to JobID.
                    _NewJobRecord.Job.GetTriggerDetails(inParams);
                    // The trigger is sent only if the job is not running at this moment. If it is
                    // skipped, retval still holds the SetJobParameters result.
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID) == false)
                        retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.SetJobTrigger, inParams, 5);

                    // The result of every request sent is checked, and only against the
                    // exact string "fail". A last result that is not a string makes this cast throw,
                    // which ends in the catch block below.
                    if (anyFailed || (string)retval == "fail")
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Modification"), string.Empty, MessageBoxButtons.OK);
                }
                else
                {
                    // A new job is sent only when the parent is a SolsaVelSiteRecord; otherwise no
                    // message is shown and the form just closes.
                    SolsaVelSiteRecord site;
                    site = ((object)_NewJobRecord.ParentComponent as SolsaVelSiteRecord);
                    if (site != null)
                    {
                        // AssignJob is called with 30. A non-null result is taken as the new job's
                        // ID through ToString; null leaves the ID empty and shows the failure
                        // message.
                        retval = site.AssignJob((JobScheduleTrigger)_NewJobRecord.Job, 30);
                        if (retval != null)
                            _JobID = retval.ToString();
                        else
                            _JobID = "";

                        if (retval != null)
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Success"), string.Empty, MessageBoxButtons.OK);
                        else
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch
            {
                // Logs the failure and shows a generic error; the form still closes below.
                Globals.Log.Report(LogType.FileAndEvent, "An unexpected error occurred in PQZIP wizard while trying to write summary.", "system");
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Closes the wizard after success, failure or an exception alike.
            this.Close();
        }

        #endregion Overridden Methods

        #region Event handling

        /// <summary>
        /// Opens help with the namespace and navigator set in OnLoad and the same "Add Task"
        /// keyword.
        /// </summary>
        private void frmJobDeviceFirmwareAndConfigurationUpdateWizard_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hpTask.HelpNamespace, hpTask.GetHelpNavigator(this), "Add Task");
        }

        private void pageLimitedData_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void namePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void welcomePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageEvents_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageComponents_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        /// <summary>
        /// Reads an int from parameters[1] and converts it to a TriggerType by parsing its decimal
        /// string, e.g. 1 becomes "1" and then the member whose value is 1. Only ArgumentException
        /// is caught here.
        /// </summary>
        private void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {
            try
            {
                int triggerID = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)Enum.Parse(typeof(JobBase.TriggerType), triggerID.ToString());
            }
            catch (ArgumentException)
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageTemplates_eNotifyChangeMade(params object[] parameters)
        {
        }

        #endregion Event handling

        #region Designer generated code
        /// <summary>
        /// Designer setup: creates the help provider and styles the inherited images, buttons,
        /// panels and picture. BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the changes
        /// so they are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmJobDeviceFirmwareAndConfigurationUpdateWizard));
            this.hpTask = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
            this.pnlBaseLayer.SuspendLayout();
            this.SuspendLayout();
            // 
            // _Images
            // 
            this._Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_Images.ImageStream")));
            this._Images.Images.SetKeyName(0, "");
            // 
            // cmdCancel
            // 
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            // 
            // lblSmallTitle
            // 
            this.lblSmallTitle.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSmallTitle.Appearance.Options.UseFont = true;
            // 
            // pnlControlFill
            // 
            this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
            this.pnlControlFill.Appearance.Options.UseBackColor = true;
            // 
            // peJob
            // 
            this.peJob.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.AddTask_32x32;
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
            this.cmdNext.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.cmdFinish.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdFinish.Appearance.Options.UseFont = true;
            this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
            // 
            // cmdBottomBack
            // 
            this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdBottomBack.Appearance.Options.UseFont = true;
            this.cmdBottomBack.LookAndFeel.SkinName = "FENROBEXDefault";
            // 
            // frmJobPQZIPWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(613, 555);
            this.Margin = new System.Windows.Forms.Padding(768, 162, 768, 162);
            this.Name = "frmJobPQZIPWizard";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Designer generated code
    }
}
