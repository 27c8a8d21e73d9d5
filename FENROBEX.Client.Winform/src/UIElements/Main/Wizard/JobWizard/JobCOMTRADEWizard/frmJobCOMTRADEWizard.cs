/*
 * Runs a nine-page wizard that either builds a new COMTRADE job for a component or edits an
 * existing job, then submits it to the owning site record. InitializePages creates the pages, and
 * their position in _Pages is the index contract that OnNext and OnBack switch on: 0 name, 1
 * trigger, 2 manual schedule, 3 effective schedule, 4 templates, 5 components, 6 COMTRADE data, 7
 * notification, 8 summary. OnNext validates the current page, copies its values into
 * _NewJobRecord.Job and its JobParametersBase data, and at the trigger step picks the route from
 * _JobTriggerType. OnBack walks the same routes in reverse. OnFinish either stops, modifies and
 * restarts an existing job or assigns the new one, and every path ends by closing the form.
 */
using System;
using System.Windows.Forms;
using DevExpress.Xpo;
using System.Text;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobCOMTRADEWizard
{
    public class frmJobCOMTRADEWizard : frmJobWizard
    {

        // Fields 
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in InitializeComponent and configured in OnLoad; the help button handler reads
        /// its namespace and navigator for this form.
        /// </summary>
        private HelpProvider hpTask;
        /// <summary>
        /// Translated once, when the form is constructed. It heads the small title, and OnNext and
        /// OnBack append a backslash and the current step's caption, e.g. the prefix, then "\",
        /// then the translated "WizardJob_CommonPages_JobTemplates".
        /// </summary>
        private string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardJobCOMTRADE_SmallTitle");

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container before the base class disposes the rest of the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it creates hpTask and restyles controls inherited from frmJobWizard,
        /// such as the buttons, the title label and the panels. The wizard pages are not created
        /// here but in InitializePages.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmJobCOMTRADEWizard));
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
            this.pnlControlFill.Margin = new System.Windows.Forms.Padding(48, 22, 48, 22);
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
            this.cmdFinish.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmdFinish.LookAndFeel.UseWindowsXPTheme = true;
            // 
            // cmdBottomBack
            // 
            this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdBottomBack.Appearance.Options.UseFont = true;
            // 
            // frmJobCOMTRADEWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(613, 555);
            this.HelpButton = true;
            this.Margin = new System.Windows.Forms.Padding(768, 162, 768, 162);
            this.Name = "frmJobCOMTRADEWizard";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // Methods 
        public frmJobCOMTRADEWizard()
        {
            // InitializeComponent has to run before the help handler is attached, because both
            // that handler and OnLoad use hpTask.
            this.InitializeComponent();
            // Creation entry without a component: only the job type is recorded, and the trigger
            // type is chosen on the trigger page.
            base._JobEnum = JobType.COMTRADE;
            base.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmJobCOMTRADEWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Editing entry: the existing job goes to the base constructor, and unlike the other two
        /// constructors this one does not set _JobEnum itself.
        /// </summary>
        public frmJobCOMTRADEWizard(JobRecord job) : base(job)
        {
            this.InitializeComponent();
            base.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmJobCOMTRADEWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Creation entry for a component. The record starts event-triggered, and OnNext's trigger
        /// step replaces its Job object when Scheduled or Manual is chosen.
        /// </summary>
        public frmJobCOMTRADEWizard(SolsaVelRecord componentRecord, string jobName) : base(componentRecord)
        {
            this.InitializeComponent();
            // The cast throws if the base class did not store an SolsaVelRecord as the
            // wizard object.
            base._NewJobRecord = new JobRecord((SolsaVelRecord) base._WizardObject, JobBase.TriggerType.EventTriggered);
            // Name and type are kept both on the job object and in the wizard fields, because
            // OnNext's trigger step may replace the job object and then copies _JobName and
            // _JobEnum into the new one.
            base._NewJobRecord.Job.JobName = jobName;
            base._JobName = jobName;
            base._NewJobRecord.Job.JobEnumType = JobType.COMTRADE;
            base._JobEnum = JobType.COMTRADE;
            base.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmJobCOMTRADEWizard_HelpButtonClicked);
        }

        private void frmJobCOMTRADEWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Opens the help file's keyword index at "Add Task", using the namespace and navigator
            // that OnLoad set; the same keyword is used when editing a job.
            Help.ShowHelp(this, hpTask.HelpNamespace, hpTask.GetHelpNavigator(this), "Add Task");
        }

        protected override void OnLoad(EventArgs e)
        {
            // The help settings are applied after the base load, and the help button handler reads
            // them back.
            base.OnLoad(e);
            hpTask.HelpNamespace = Globals.HelpNamespace;
            hpTask.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");
        }

        protected override void OnUILoadLanguage()
        {
            // The base language load runs first. Then the window title and the small title are
            // reset, and every page in _Pages reloads its own text. The small title drops back to
            // the bare prefix until the next navigation step appends a caption.
            base.OnUILoadLanguage();
            base.Text = LanguageManager.Translate("WizardJob_Title");
            lblSmallTitle.Text = TITLE_PREFIX;
            for (int i = 0; i < base._Pages.Count; i++)
            {                
                base._Pages[i].LoadLanguage();
            }            
        }

        protected override void InitializePages()
        {          
            // Each call builds fresh page instances. The template page created here is replaced
            // below by one bound to a component.
            ucJobPageJobTypeAndName ucJobPage = new ucJobPageJobTypeAndName();

            ucJobPageJobTrigger ucTriggerPage = new ucJobPageJobTrigger();

            ucJobPageTemplate ucTemplatePage = new ucJobPageTemplate();

            ucJobPageManualSchedule ucManSchedPage = new ucJobPageManualSchedule();

            ucJobPageEffectiveSchedule ucEffectivePage = new ucJobPageEffectiveSchedule();            

            ucJobPageJobComponents ucnts = null;

            // For a new job the template and component pages are bound to the wizard object. When
            // editing they are bound to the job's parent, cast with as, so a parent of another
            // type yields null.
            if (_IsModified == false)
            {
                ucTemplatePage = new ucJobPageTemplate(_WizardObject as SolsaVelRecord);
                ucnts = new ucJobPageJobComponents(_WizardObject as SolsaVelRecord);
            }
            else
            {
                var _parent = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                ucTemplatePage = new ucJobPageTemplate(_parent as SolsaVelRecord);
                ucnts = new ucJobPageJobComponents(_parent as SolsaVelRecord);
            }

            ucJobPageCOMTRADEData ucData = new ucJobPageCOMTRADEData();
            // Direct cast, so this throws if the wizard object is not an SolsaVelRecord.
            ucData.Component = (SolsaVelRecord) _WizardObject;

            ucJobPageNotification ucNotify = new ucJobPageNotification();

            ucJobPageCOMTRADESummaryPage ucFinish = new ucJobPageCOMTRADESummaryPage();

            // Each page's change notification is wired to a handler, but only the trigger page's
            // handler changes wizard state; the others are empty. The manual schedule and
            // notification pages get no handler.
            ucJobPage.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(namePage_eNotifyChangeMade);
            ucTriggerPage.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTrigger_eNotifyChangeMade);            
            ucTemplatePage.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTemplate_eNotifyChangeMade);
            ucEffectivePage.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageEffectiveScheduler_eNotifyChangeMade);
            ucnts.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageComponents_eNotifyChangeMade);            
            ucData.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageData_eNotifyChangeMade);
            ucFinish.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageSum_eNotifyChangeMade);

            // The order of these Add calls fixes the indices used by OnNext, OnBack and the +5
            // offset in the trigger step; inserting or moving a page shifts every case number.
            base._Pages.Add(ucJobPage);
            base._Pages.Add(ucTriggerPage);
            base._Pages.Add(ucManSchedPage);
            base._Pages.Add(ucEffectivePage);
            base._Pages.Add(ucTemplatePage);
            base._Pages.Add(ucnts);
            base._Pages.Add(ucData);
            base._Pages.Add(ucNotify);
            base._Pages.Add(ucFinish);

            ucJobPage.Dock = DockStyle.Fill;
            ucTriggerPage.Dock = DockStyle.Fill;
            ucTemplatePage.Dock = DockStyle.Fill;
            ucManSchedPage.Dock = DockStyle.Fill;
            ucEffectivePage.Dock = DockStyle.Fill;                        
            ucnts.Dock = DockStyle.Fill;
            ucData.Dock = DockStyle.Fill;
            ucNotify.Dock = DockStyle.Fill;
            ucFinish.Dock = DockStyle.Fill;

            // All nine pages fill the same pnlControlFill, and which one is shown is left to
            // SetPageVisible with the current index.
            pnlControlFill.Controls.Add(ucJobPage);
            pnlControlFill.Controls.Add(ucTriggerPage);            
            pnlControlFill.Controls.Add(ucManSchedPage);
            pnlControlFill.Controls.Add(ucEffectivePage);
            pnlControlFill.Controls.Add(ucTemplatePage);
            pnlControlFill.Controls.Add(ucnts);
            pnlControlFill.Controls.Add(ucData);
            pnlControlFill.Controls.Add(ucNotify);
            pnlControlFill.Controls.Add(ucFinish);

            // Editing: every page is pre-filled from the existing job so the user can step through
            // it and change it.
            if (_IsModified)
            {
                this.lblSmallTitle.Text = LanguageManager.Translate("WizardJob_SmallTitle_ModifyJob");

                ucJobPage.LoadData(_NewJobRecord.ParentComponent);
                // The name page gets the name and the job type in that order, and the trigger page
                // gets the trigger type and the modify flag.
                ucJobPage.InitializePage(new object[] { _NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType});
                ucTriggerPage.InitializePage(new object[] { _NewJobRecord.Job.TrigType , this.IsModified});
                // Only the Manual branch sets _JobTriggerType here. For either schedule branch the
                // job object must be a JobScheduleTrigger, or the cast throws out of
                // InitializePages, which has no catch of its own.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {
                    _JobTriggerType = JobBase.TriggerType.Manual;
                    var manJob = (JobScheduleTrigger)_NewJobRecord.Job;
                    ucManSchedPage.InitializePage(new object[]{manJob.EffectiveStartDateTime, manJob.EffectiveEndDateTime});
                }
                else if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                {
                    JobScheduleTrigger _job = (JobScheduleTrigger)_NewJobRecord.Job;
                    // The effective schedule page receives seven values in a fixed order:
                    // occurrence type, start, end, schedule, start weekday, end weekday and month
                    // starting day.
                    ucEffectivePage.InitializePage(new object[]{_job.EffectiveOccurenceType,_job.EffectiveStartDateTime,_job.EffectiveEndDateTime,_job.EffectSchedule,_job.EffectiveStartWeekDay,_job.EffectiveEndWeekDay,_job.EffectiveMonthStartingDay});
                }
                           

                ucTemplatePage.LoadData();
                // Schedule-based jobs keep their templates inside JobParametersBase, which is
                // where OnNext's data step copies the template keys. Event-triggered jobs are read
                // from Job.Templates.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled || _NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {
                    ucTemplatePage.InitializePage(new object[]{((JobParametersBase)_NewJobRecord.Job.JobData).Templates});
                }
                else
                {
                    ucTemplatePage.InitializePage(new object[]{_NewJobRecord.Job.Templates});
                }
                ucnts.InitializePage(new object[]{_NewJobRecord.Job.SelectedComponents});
                // The data and notification pages both receive the same JobData object.
                ucData.InitializePage(new object[]{_NewJobRecord.Job.JobData});
                ucNotify.InitializePage(new object[]{_NewJobRecord.Job.JobData});
            }
            else
            {
                // For a new job the data page is prepared from the physical name of the component
                // cast above.
                ucData.SetPageControls(ucData.Component.PhysicalName);
            }

            // Editing starts on the name page. A new job starts on the trigger page because its
            // name came from the constructor, which is why OnBack only returns to page 0 when
            // editing.
            if (base._IsModified == true)
            {
                base._CurrentPageIndex = 0;
            }
            else
            {
                base._CurrentPageIndex = 1;
            }
            // Whatever the start page, the small title is set here to the trigger-type caption,
            // after the modify caption set above.
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
            base.SetPageVisible(base._CurrentPageIndex);
        }

        // Events 
        private void namePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageComponents_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageCOMTRADEdata_eNotifyChangeMade(params object[] parameters)
        {
        }

        /// <summary>
        /// Empty handlers: subscribing them answers the page events without changing any wizard
        /// state.
        /// </summary>
        private void pageData_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageEvents_eNotifyChangeMade(params object[] parameters)
        {          
        }

        private void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageTemplate_eNotifyChangeMade(params object[] parameters)
        {
        }

        /// <summary>
        /// Stores the trigger type picked on the trigger page, which OnNext and OnBack use for
        /// routing. parameters[1] must be a boxed int; its decimal text is parsed back into the
        /// enum, so 2 becomes the TriggerType value 2. Only ArgumentException is caught; a non-int
        /// value or fewer than two parameters throws past this handler.
        /// </summary>
        private void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {                        
            try
            {
                int _index = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)Enum.Parse(typeof(JobBase.TriggerType), _index.ToString());
            }
            catch (ArgumentException)
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);    
            }                 
        }

        private void welcomePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }

        /// <summary>
        /// Nothing moves if the current page rejects its data. Otherwise the case for the current
        /// index writes that page's values into _NewJobRecord and sets the next index, the caption
        /// and the button states.
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                if (_Pages[_CurrentPageIndex].ValidateData() == false)
                    return;

                switch (_CurrentPageIndex)
                {

                    #region General Info

                    // Back becomes available because, when editing, the trigger page can return to
                    // page 0.
                    case 0:
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;
                        var namePage = (ucJobPageJobTypeAndName)_Pages[_CurrentPageIndex];
                        _NewJobRecord.Job.JobName = namePage.JobName;
                        _JobName = namePage.JobName;
                        _CurrentPageIndex = 1;
                        
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");                        
                        break;

                    #endregion General Info
                    #region Job Trigger Type

                    // For a new job, the Job object is rebuilt on each pass through this step: a
                    // JobScheduleTrigger for Scheduled or Manual and a JobEventTrigger otherwise.
                    // Values entered on later pages before going back are dropped along with the
                    // old object. When editing, the existing job object and its TrigType are kept.
                    case 1:
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;     
                            JobBase.TriggerType _tempTriggerType = _JobTriggerType;
                            if (!IsModified)
                            {
                                if (_tempTriggerType == JobBase.TriggerType.Scheduled || _tempTriggerType == JobBase.TriggerType.Manual)
                                {
                                    // initialize JobScheduleTrigger
                                    _NewJobRecord.Job = new JobScheduleTrigger();
                                    _NewJobRecord.Job.JobEnumType = _JobEnum;
                                    _NewJobRecord.Job.JobName = _JobName;
                                    _NewJobRecord.Job.TrigType = _tempTriggerType;
                                }
                                else
                                {
                                    // Initialize Event Trigger
                                    _NewJobRecord.Job = new JobEventTrigger();
                                    _NewJobRecord.Job.JobEnumType = _JobEnum;
                                    _NewJobRecord.Job.JobName = _JobName;
                                    _NewJobRecord.Job.TrigType = _tempTriggerType;
                                }
                            }
                            _NewJobRecord.Job.JobName = _JobName;
                            var _details = new Dictionary<string, string>();
                            // The job name is handed to the data page as its "Prefix" entry.
                            // _CurrentPageIndex + 5 is 1 + 5 = 6, which is the COMTRADE data page.
                            _details.Add("Prefix", _JobName);
                            ((ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex + 5]).InitializePage(new object[]{_details});
                            // Routing by trigger type: Scheduled goes to the effective schedule
                            // (3) and Manual to the manual schedule (2). Any other value skips
                            // both and goes to templates (4), where a new job's template list is
                            // loaded.
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                            {
                                _tempTriggerType = JobBase.TriggerType.Scheduled;
                                // go to effective schedule
                                _CurrentPageIndex = 3;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                            }
                            else if (_JobTriggerType == JobBase.TriggerType.Manual)
                            {
                                _tempTriggerType = JobBase.TriggerType.Manual;
                                // go to manual schedule
                                _CurrentPageIndex = 2;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                            }
                            else
                            {
                                _tempTriggerType = JobBase.TriggerType.EventTriggered;
                                _CurrentPageIndex = 4;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                                if(IsModified == false)
                                    ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                            }
                            
                            SetPageVisible(_CurrentPageIndex);
                            break;
                        }
                    #endregion Job Trigger Type
                    #region  Manual 
                        // The job must be a JobScheduleTrigger here, which the trigger step
                        // creates for Manual on new jobs.
                        case 2:
                           var manualPage = (ucJobPageManualSchedule)_Pages[_CurrentPageIndex];
                           var job = (JobScheduleTrigger)_NewJobRecord.Job;

                           job.EffectiveOccurenceType =  manualPage.EffectiveOccurenceType;

                           // Start and end are stored as DateTime ticks. Rebuilding each DateTime
                           // from its ticks and reading Ticks back gives the same number, so the
                           // stored values equal the page's.
                           DateTime manSched = manualPage.StartDateAndTime;
                           DateTime start = new DateTime(manSched.Ticks);
                           DateTime end = new DateTime(manualPage.EndDateAndTime.Ticks);
                           job.EffectiveStartDateTime = start.Ticks;
                           job.EffectiveEndDateTime = end.Ticks;
                           
                           // manually set ScheduleTrigger type always SchedulerType.Simple
                           job.SchType = JobScheduleTrigger.ScheduleType.Simple;


                           // Templates are loaded only for a new job. When editing, the selections
                           // set in InitializePages stay on the page.
                           _CurrentPageIndex = 4;
                           SetPageVisible(_CurrentPageIndex);
                           if (IsModified == false)
                               ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                           lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                           break;
                    #endregion

                        #region Effective Schedule

                    // The occurrence type is always stored. Times, weekdays and the month day are
                    // stored depending on it, and SchType is set to match. Any other occurrence
                    // type leaves SchType and the times unchanged.
                    case 3:
                           var effectivePage = (ucJobPageEffectiveSchedule)_Pages[_CurrentPageIndex];

                           var EffectiveSchedJob = (JobScheduleTrigger)_NewJobRecord.Job;
                           EffectiveSchedJob.EffectiveOccurenceType = effectivePage.EffectiveOccurenceType;
                           switch (effectivePage.EffectiveOccurenceType)
                           {
                               case ucRecurrenceBase.OccurrenceType.Daily:
                                   // StartTime and EndTime are tick counts, and wrapping them in a
                                   // TimeSpan keeps the value: 9:00 is 324000000000 ticks and is
                                   // stored as 324000000000.
                                   TimeSpan _daystart = new TimeSpan(effectivePage.StartTime);
                                   TimeSpan _dayend = new TimeSpan(effectivePage.EndTime);
                                   EffectiveSchedJob.EffectiveStartDateTime = _daystart.Ticks;
                                   EffectiveSchedJob.EffectiveEndDateTime = _dayend.Ticks;
                                   EffectiveSchedJob.SchType = JobScheduleTrigger.ScheduleType.Daily;
                                   break;

                               case ucRecurrenceBase.OccurrenceType.Weekly:
                                   TimeSpan _weekstart = new TimeSpan(effectivePage.StartTime);
                                   TimeSpan _weekend = new TimeSpan(effectivePage.EndTime);
                                   int _stday = (int) effectivePage.StartDay;
                                   int _edday = (int) effectivePage.EndDay;

                                   // Weekdays are written as integers to both the Original and the
                                   // Effective fields.
                                   EffectiveSchedJob.OriginalEffectiveStartWeekDay = _stday;
                                   EffectiveSchedJob.OriginalEffectiveEndWeekDay = _edday;
                                   EffectiveSchedJob.EffectiveStartWeekDay = _stday;
                                   EffectiveSchedJob.EffectiveEndWeekDay = _edday;
                                   EffectiveSchedJob.EffectiveStartDateTime = _weekstart.Ticks;
                                   EffectiveSchedJob.EffectiveEndDateTime = _weekend.Ticks;
                                   EffectiveSchedJob.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                                   break;
                               // Monthly stores only the start time and the starting day, so
                               // EffectiveEndDateTime keeps whatever value it had.
                               case ucRecurrenceBase.OccurrenceType.Monthly:
                                   TimeSpan _onthstart = new TimeSpan(effectivePage.StartTime);
                                   int _day = effectivePage.MonthStartingDay;

                                   EffectiveSchedJob.OriginalEffectiveMonthStartingDay = _day;
                                   EffectiveSchedJob.EffectiveMonthStartingDay = _day;
                                   EffectiveSchedJob.EffectiveStartDateTime = _onthstart.Ticks;
                                   EffectiveSchedJob.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                                   break;
                           }
                           _CurrentPageIndex = 4;
                            SetPageVisible(_CurrentPageIndex);
                           if(IsModified == false)
                               ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");

                            break;
                        #endregion Effective Schedule
                        #region Templates

                    // Templates are replaced, not merged: the job's dictionary is cleared and then
                    // refilled from the page's selection, keyed by id.
                    case 4:
                            ucJobPageTemplate templatePage = (ucJobPageTemplate)_Pages[_CurrentPageIndex];
                            _NewJobRecord.Job.Templates.Clear();

                            foreach (KeyValuePair<int, string> _item in templatePage.SelectedTemplates)
                            {
                                _NewJobRecord.Job.Templates.Add(_item.Key, _item.Value);
                            }

                            // The components page reloads its data on every entry, for new and
                            // edited jobs alike.
                            _CurrentPageIndex = 5;
                            SetPageVisible(_CurrentPageIndex);
                            ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                            break;
                        #endregion Templates
                        #region Components

                        // Components
                    case 5:
                            //Clear the selected components container
                            _NewJobRecord.Job.SelectedComponents.Clear();

                            //Get the root component
                            string rootComponentName = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetRootComponent();

                            // SelectedNodes feed SelectedComponents unchanged. For the
                            // JobParametersBase component list, each selected key is swapped for
                            // its full path when the full-path map under the root component has
                            // it, and is used as is otherwise. If A and B are selected and only A
                            // has a full path, the list becomes A's path, then B.
                            Dictionary<string, string> _NonSequentialItems = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).SelectedNodes;

                            Dictionary<string, string> _allItems = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetSelectedComponentsWithFullPath(rootComponentName);

                            foreach (KeyValuePair<string, string> node in _NonSequentialItems)
                            {
                                _NewJobRecord.Job.SelectedComponents.Add(node.Key, node.Value);
                            }

                            // JobData is created here when absent, so later steps normally find it
                            // set. When it is present, only its Components list is rebuilt and its
                            // other data stays.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                var _data = new JobParametersBase();
                                foreach (string _str in _NonSequentialItems.Keys.ToList())
                                {
                                    if (_allItems.ContainsKey(_str))
                                    {
                                        _data.Components.Add(_allItems[_str]);
                                    }
                                    else
                                    {
                                        _data.Components.Add(_str);
                                    }
                                }
                                _NewJobRecord.Job.JobData = _data;
                            }
                            else
                            {
                                ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Clear();
                                foreach (string _str in _NonSequentialItems.Keys.ToList())
                                {
                                    if (_allItems.ContainsKey(_str))
                                    {
                                        ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Add(_allItems[_str]);
                                    }
                                    else
                                    {
                                        ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Add(_str);
                                    }
                                }                                
                            }
                            _CurrentPageIndex = 6;
                            SetPageVisible(_CurrentPageIndex);
                            // The data page's data-context option is enabled only for
                            // schedule-based jobs.
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Manual)
                            {
                                ((ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex]).IsDataContextAvailable = true;
                            }
                            else
                            {
                                ((ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex]).IsDataContextAvailable = false;
                            }
                            // An empty file-name prefix defaults to the job type's enum name, e.g.
                            // "COMTRADE" for JobType.COMTRADE.
                            if (string.IsNullOrEmpty(((ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex]).FileNamePrefix))
                            {
                                ((ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                            }
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                            break;
                        #endregion Components
                        #region Data

                    // The null branch creates fresh parameters. The other branch updates the
                    // existing ones in place, leaving components and notification settings as they
                    // were.
                    case 6:
                            var dataPage = (ucJobPageCOMTRADEData)_Pages[_CurrentPageIndex];
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                var _data = new JobParametersBase();
                                _data.Prefix = dataPage.FileNamePrefix;
                                _data.DataRootDirectory = dataPage.DataRootDirectory;
                                _data.DataContext = dataPage.ReportDataContext.ToString();
                                // Template ids are copied into JobParametersBase only for
                                // schedule-based jobs, matching where InitializePages reads them
                                // back. The existing list is cleared first so repeated passes do
                                // not duplicate ids.
                                if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Manual)
                                {
                                    _data.Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                                }
                                _NewJobRecord.Job.JobData = _data;
                            }
                            else
                            {
                                ((JobParametersBase)_NewJobRecord.Job.JobData).Prefix = dataPage.FileNamePrefix;
                                ((JobParametersBase)_NewJobRecord.Job.JobData).DataContext = dataPage.ReportDataContext.ToString();                                
                                if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Manual)
                                {
                                    if (((JobParametersBase)_NewJobRecord.Job.JobData).Templates.Count > 0)
                                    {
                                        ((JobParametersBase)_NewJobRecord.Job.JobData).Templates.Clear();
                                    }
                                    ((JobParametersBase)_NewJobRecord.Job.JobData).Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                                }
                                ((JobParametersBase)_NewJobRecord.Job.JobData).DataRootDirectory = dataPage.DataRootDirectory;
                            }
                            _CurrentPageIndex = 7;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                            break;
                        #endregion Data
                        #region Notification
                    // Address and phone lists are replaced with the page's current entries rather
                    // than appended, so going back and forth does not duplicate them.
                    case 7:
                            var notificationPage = (ucJobPageNotification)_Pages[_CurrentPageIndex];

                            bool emailEnabled = notificationPage.IsEmailEnabled;
                            bool smsEnabled = notificationPage.IsSMSEnabled;
                            bool popupEnabled = notificationPage.IsPopupEnabled;

                            if (_NewJobRecord.Job.JobData == null )
                            {
                                var _data = new JobParametersBase();
                                _data.MailAddresses.AddRange(notificationPage.Emails);
                                _data.SMSPhones.AddRange(notificationPage.Phones);
                                _data.isMail = emailEnabled;
                                _data.isSMS = smsEnabled;
                                _data.isPopup = popupEnabled;
                                _NewJobRecord.Job.JobData = _data;
                            }
                            else
                            {
                                ((JobParametersBase)_NewJobRecord.Job.JobData).isMail = emailEnabled;
                                ((JobParametersBase)_NewJobRecord.Job.JobData).isSMS = smsEnabled;
                                ((JobParametersBase)_NewJobRecord.Job.JobData).isPopup = popupEnabled;
                                ((JobParametersBase)_NewJobRecord.Job.JobData).MailAddresses.Clear();
                                ((JobParametersBase)_NewJobRecord.Job.JobData).SMSPhones.Clear();
                                ((JobParametersBase)_NewJobRecord.Job.JobData).MailAddresses.AddRange(notificationPage.Emails);
                                ((JobParametersBase)_NewJobRecord.Job.JobData).SMSPhones.AddRange(notificationPage.Phones);
                            }
                            // The summary page prints the fully built record, and it must derive
                            // from ucJobSummaryPage for the cast below.
                            _CurrentPageIndex = 8;
                            SetPageVisible(_CurrentPageIndex);
                            
                            ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");

                            // Finish replaces Next on the last page. Layout is suspended so the
                            // swap is applied in one pass, and the finally block resumes layout
                            // even if a step throws.
                            SuspendLayout();
                            try
                            {
                                cmdFinish.Visible = true;
                                cmdFinish.BringToFront();
                                cmdNext.Visible = false;
                            }
                            finally
                            {
                                ResumeLayout();
                            }
                            break;
                        #endregion Notification
                        #region SUmmary
                        // Pressing Next on the summary page, or at any unlisted index, does
                        // nothing.
                        default:
                        break;
                        #endregion Summary

                }
            }
            catch 
            {
                // A failure in any step shows a generic error and closes the wizard, so the job is
                // neither assigned nor modified.
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Retraces OnNext's routes. Page 0 has no case, so Back does nothing there. Each step that
        /// returns to the first page of the current mode disables both Back buttons.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                switch (_CurrentPageIndex)
                {
                    #region Job Trigger Type

                    // Page 0 is part of the flow only when editing, so for a new job Back from the
                    // trigger page stays put.
                    case 1:
                            if (IsModified == true)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                                _CurrentPageIndex = 0;
                                SetPageVisible(_CurrentPageIndex);                                
                            }
                            break;

                    #endregion
                    #region Manual
                    case 2:
                            // For a new job the trigger page is the first page, so Back is
                            // disabled on arrival.
                            if (IsModified == false)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                            }
                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

                            break;
                        #endregion

                        #region Effective Schedule

                    case 3:
                            if (IsModified == false)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                            }
                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

                            break;

                        #endregion Effective Schedule
                        #region Templates

                    // Uses the same trigger-type routing as OnNext's trigger step. Back from
                    // templates returns to whichever schedule page led here, or to the trigger
                    // page for event-triggered jobs.
                    case 4:
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                            {
                                _CurrentPageIndex = 3;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                            }
                            else if (_JobTriggerType == JobBase.TriggerType.Manual)
                            {
                                _CurrentPageIndex = 2;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                            }
                            else
                            {
                                if (IsModified == false)
                                {
                                    cmdBack.Enabled = false;
                                    cmdBottomBack.Enabled = false;
                                }
                                _CurrentPageIndex = 1;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                            }
                            SetPageVisible(_CurrentPageIndex);
                            break;

                        #endregion Templates
                        #region Components

                    case 5:
                            _CurrentPageIndex = 4;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                            SetPageVisible(_CurrentPageIndex);
                            break;

                        #endregion
                        #region Data

                    case 6:
                            _CurrentPageIndex = 5;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                            break;

                        #endregion Data
                        #region Events

                    case 7:
                            _CurrentPageIndex = 6;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                            break;

                        #endregion Events
                        #region Notification

                    // Leaving the summary restores Next in place of Finish, undoing the swap made
                    // in OnNext's notification step.
                    case 8:
                            _CurrentPageIndex = 7;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                            SuspendLayout();
                            try
                            {
                                cmdNext.BringToFront();
                                cmdNext.Visible = true;
                                cmdFinish.Visible = false;
                            }
                            finally
                            {
                                ResumeLayout();
                            }
                            break;

                        #endregion 

                }
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Editing sends stop, modify and restart requests to the parent site, while creating
        /// assigns the job. An exception is logged and reported, and the form then closes.
        /// </summary>
        protected override void OnFinish()
        {
            // Holds AssignJob's result; a non-null value is taken as the new job id.
            object _status = null;
            try
            {
                if (IsModified == true)
                {
                    //Check if the job is running, inform the user if that is the case
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID) == true)
                    {
                        StringBuilder builder = new StringBuilder();
                        // The translated warning uses '$' as a line separator, so "A$B" shows as
                        // two lines.
                        string[] runningMessage = LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split('$');
                        for (int i = 0; i < runningMessage.Length; i++)
                            builder.AppendLine(runningMessage[i]);

                        // Cancel is the default button, so pressing Enter abandons the edit.
                        DialogResult result = MessageBox.Show(this, builder.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                        //If we cancel all the modification process
                        if (result == DialogResult.Cancel)
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Close();
                            return;
                        }
                    }

                    Dictionary<string, object> _details = new Dictionary<string, object>();
                    // The stop request carries the job id and the job name as its description.
                    _details.Add("JobID", _JobID);
                    _details.Add("JobDescription", _NewJobRecord.Job.JobName);
                    // Stop, modify and restart are each sent with a timeout argument of 5. The
                    // modify status and the status of the last request sent are checked below.
                    object status = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.StopJob, _details, 5);
                    _details.Clear();
                    _details.Add("JobID", _JobID);
                    // Runs on the job with its own parameters before they are sent as
                    // JobParameters; JobData itself is sent as null alongside them.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((JobParametersBase) _NewJobRecord.Job.JobData);
                    _details.Add("JobData", null);
                    _details.Add("JobParameters", _NewJobRecord.Job.JobData);
                    status = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.ModifyEventJob, _details, 5);
                    // The modify result is kept here because status is overwritten if the restart
                    // request below is sent.
                    bool modifyFailed = (status as string) == "fail";
                    _details.Clear();
                    _details.Add("JobID", _JobID);
                    // The restart request carries the trigger details that the job writes into
                    // _details.
                    _NewJobRecord.Job.GetTriggerDetails(_details);
                    // The restart is sent only when the job is not reported as running after the
                    // stop and modify requests.
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID) == false)
                        status = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(OperationRequestType.RestartJob, _details, 5);

                    // A status that is neither null nor a string makes the (string) cast throw,
                    // and the catch below handles it.
                    if (modifyFailed || (string)status == "fail")
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Modification"), "", MessageBoxButtons.OK);
                }
                else
                {
                    // A parent that is not a SolsaVelSiteRecord makes _parent null, and the wizard
                    // then closes without assigning the job or showing any message.
                    var _parent = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                    if (_parent != null)
                    {
                        // The Job object's runtime type must match its trigger type, as OnNext's
                        // trigger step creates it. Each assignment is sent with a timeout argument
                        // of 30.
                        if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                        {
                            _status = _parent.AssignJob((JobEventTrigger)_NewJobRecord.Job, 30);
                        }
                        else
                        {
                            _status = _parent.AssignJob((JobScheduleTrigger)_NewJobRecord.Job, 30);
                        }
                        if (_status != null)
                        {
                            // The returned object's text becomes the job id; a null result leaves
                            // an empty id and shows the failure message.
                            _JobID = _status.ToString();
                        }
                        else
                        {
                           _JobID = string.Empty;
                        }
                        if (_status != null)
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Success"), string.Empty, MessageBoxButtons.OK);
                        else
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    }
                }
            }
            catch
            {
                // The exception itself is not passed to the log, only a fixed message under the
                // "system" source.
                Globals.Log.Report(LogType.Exception, "An unexpected error occurred in the COMTRADE wizard.", "system");
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reached after every outcome except the cancelled edit, which has already closed the
            // form and returned.
            Close();
        }
    }
}
