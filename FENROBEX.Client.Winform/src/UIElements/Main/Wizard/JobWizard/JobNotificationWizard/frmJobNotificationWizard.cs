/*
 * Drives a seven-page wizard that either creates a notification job on a component or edits an
 * existing one, and then sends the result to the site record. InitializePages builds the pages in
 * a fixed order: name, trigger, effective schedule, templates, components, notification data and
 * summary. OnNext and OnBack move _CurrentPageIndex between those pages, and OnNext copies each
 * page's input into _NewJobRecord as the user leaves it. The trigger page reports its choice
 * through an event into _JobTriggerType, which decides whether the effective-schedule page is
 * shown or skipped in both directions. OnFinish assigns a new job or, for an edited one, sends
 * description, data and scheduling requests, then closes the form.
 */
using System.Windows.Forms;
using FENROBEX.Client.Winform.Properties;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Linq;
using System;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Jobs;
using System.Text;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobNotificationWizard
{
    /// <summary>
    /// Form that guides the users in creating and assigning jobs. Does not specify 
    /// a job category.
    /// </summary>
    public partial class frmJobNotificationWizard : frmJobWizard
    {
        /// <summary>
        /// Translated once, when the form instance is created and before any constructor body runs.
        /// Every page title below is this prefix, a single backslash and the page's own translated
        /// name, so prefix P and page name N give "P\N".
        /// </summary>
        string TITLE_PREFIX = FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardJobNotification_SmallTitle");

        /// <summary>
        /// Default Constructor. Works similar to Create. The form still needs to be 
        /// given a job category.
        /// </summary>
        public frmJobNotificationWizard()
        {
            InitializeComponent();
            // OnNext stamps _JobEnum onto the job object it builds when the trigger page is left,
            // so it must be set before any navigation happens.
            _JobEnum = JobType.Notification;
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobNotificationWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Loads the form with a given job task record.
        /// </summary>
        /// <param name="job">The job task record containing information of the 
        /// job to be modified</param>
        public frmJobNotificationWizard(JobRecord job) : base(job) 
        {
            // Unlike the other two constructors, this one does not set _JobEnum. OnNext only reads
            // that field when IsModified is false.
            InitializeComponent();
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobNotificationWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Loads the form given a component and a job name. This function also specifies 
        /// the component to which the job is to be added to.
        /// </summary>
        /// <param name="componentRecord">The component to which the newly created 
        /// job would be added to</param>
        /// <param name="jobName">The name of the newly created job</param>
        public frmJobNotificationWizard(SolsaVelRecord componentRecord, string jobName) 
            : base(componentRecord)
        {
            InitializeComponent();
            // The record is created on the wizard object as an event-triggered job. The name and
            // type are kept both on the record and in _JobName and _JobEnum, because leaving the
            // trigger page replaces Job with a new trigger object that is built from those two
            // fields.
            _NewJobRecord = new JobRecord((SolsaVelRecord)_WizardObject, JobBase.TriggerType.EventTriggered);
            _NewJobRecord.Job.JobName = jobName;
            _JobName = jobName;
            _NewJobRecord.Job.JobEnumType = JobType.Notification;
            _JobEnum = JobType.Notification;
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobNotificationWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Overrides default OnLoad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs first. The help namespace is then taken from Globals, and the form
            // is bound to keyword-index help with the keyword "Add Task", which the help-button
            // handler below also uses.
            base.OnLoad(e);
            hpTask.HelpNamespace = Globals.HelpNamespace;

            // HELP
            // Do the help for inside the object
            hpTask.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");
        }

        /// <summary>
        /// OnUILoadLanguage. Used for localization. 
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            // The window title and the plain small title are set here. TITLE_PREFIX itself is not
            // translated again, so it keeps the text it got when the form was created.
            Text = LanguageManager.Translate("WizardJob_Title");
            lblSmallTitle.Text = TITLE_PREFIX;

            //Loads the language of each wizard page
            for (int i = 0; i < _Pages.Count; i++)
            {
                // Each page loads its own translated text. An empty _Pages simply leaves this loop
                // with nothing to do.
                _Pages[i].LoadLanguage();
            }        
        }

        /// <summary>
        /// Initializes the possible pages of the wizard.
        /// </summary>
        protected override void InitializePages()
        {
            // Intializes indiviudal pages inside the wizard.
            ucJobPageJobTypeAndName pageName = new ucJobPageJobTypeAndName();
            ucJobPageJobTrigger pageTrigger = new ucJobPageJobTrigger();
            ucJobPageTemplate pageTemplate = new ucJobPageTemplate();
            ucJobPageEffectiveSchedule pageEffectiveScheduler = new ucJobPageEffectiveSchedule();
            // pageComponents starts as null, but both branches below replace it, so the event
            // wiring after them always has an object.
            ucJobPageJobComponents pageComponents = null;
            SolsaVelSiteRecord ps;
            // A new job builds its template and component pages from the wizard object. An edited
            // job builds them from the record's parent component, cast with "as", so ps is null
            // when that parent is not a SolsaVelSiteRecord, and the pages then receive that null.
            if (!_IsModified)
            {
                pageTemplate = new ucJobPageTemplate((SolsaVelRecord)_WizardObject);
                pageComponents = new ucJobPageJobComponents((SolsaVelRecord)_WizardObject);
            }
            else
            {
                ps = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                pageTemplate = new ucJobPageTemplate(ps);
                pageComponents = new ucJobPageJobComponents(ps);
            }

            ucJobPageNotification pageData = new ucJobPageNotification();
            ucJobPageNotificationSummaryPage pageSum = new ucJobPageNotificationSummaryPage();

            // Of these handlers, only the trigger page's handler does any work: it updates
            // _JobTriggerType. All the others are empty.
            pageName.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(namePage_eNotifyChangeMade);
            pageTrigger.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTrigger_eNotifyChangeMade);
            pageTemplate.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTemplate_eNotifyChangeMade);
            pageEffectiveScheduler.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageEffectiveScheduler_eNotifyChangeMade);
            pageComponents.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageComponents_eNotifyChangeMade);
            pageData.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageData_eNotifyChangeMade);

            pageSum.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageSum_eNotifyChangeMade);
            // The order of _Pages fixes the indexes that OnNext and OnBack switch on: 0 name, 1
            // trigger, 2 effective schedule, 3 templates, 4 components, 5 notification data, 6
            // summary. Adding or reordering pages means changing both switches.
            _Pages.Add(pageName);
            _Pages.Add(pageTrigger);
            _Pages.Add(pageEffectiveScheduler);
            _Pages.Add(pageTemplate);
            _Pages.Add(pageComponents);
            _Pages.Add(pageData);
            _Pages.Add(pageSum);

            // Every page is docked to fill the same panel, so the pages overlap completely.
            pageName.Dock = DockStyle.Fill;
            pageTrigger.Dock = DockStyle.Fill;
            pageTemplate.Dock = DockStyle.Fill;
            pageEffectiveScheduler.Dock = DockStyle.Fill;
            pageComponents.Dock = DockStyle.Fill;
            pageData.Dock = DockStyle.Fill;
            pageSum.Dock = DockStyle.Fill;

            pnlControlFill.Controls.Add(pageName);
            pnlControlFill.Controls.Add(pageTrigger);
            pnlControlFill.Controls.Add(pageEffectiveScheduler);
            pnlControlFill.Controls.Add(pageTemplate);
            pnlControlFill.Controls.Add(pageComponents);
            pnlControlFill.Controls.Add(pageData);
            pnlControlFill.Controls.Add(pageSum);

            // Determine that only logical input is sent to modify job
            pageData.IsNotificationMandatory = true;

            // An edited job preloads every page from _NewJobRecord. A new job only presets the
            // trigger and notification-data pages, and the rest are filled as the user moves
            // forward.
            if (_IsModified)
            {
                lblSmallTitle.Text = LanguageManager.Translate("WizardJob_SmallTitle_ModifyJob");

                // Load previous information
                pageName.LoadData(_NewJobRecord.ParentComponent);
                // The name page receives the parent component's data first, and then the job's
                // current name and type.
                pageName.InitializePage(new object[] { _NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType });

                pageTrigger.InitializePage(new object[] { _NewJobRecord.Job.TrigType, IsModified });
                
                pageTemplate.LoadData();

                // Templates are stored in different places for each trigger type. A scheduled job
                // keeps them inside its JobNotificationParameters, while an event-triggered job
                // keeps them in Job.Templates, so the page is seeded from whichever place the
                // trigger type points to.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                {
                    pageTemplate.InitializePage(new object[] 
                    {
                        ((JobNotificationParameters)_NewJobRecord.Job.JobData).Templates
                    });
                }
                else
                {
                    pageTemplate.InitializePage(new object[] { _NewJobRecord.Job.Templates });
                }

                pageComponents.InitializePage(new object[] { _NewJobRecord.Job.SelectedComponents });  // to select components already selected when modifying
                
                pageData.InitializePage(new object[] { _NewJobRecord.Job.JobData });
            }
            else
            {
                // Until the trigger page raises its change event, _JobTriggerType keeps whatever
                // value it already had, and OnNext treats anything other than Scheduled as event
                // triggered.
                pageTrigger.InitializePage(new object[] { JobBase.TriggerType.EventTriggered, true });

                // The notification data page starts with popup enabled; its other options keep
                // their JobNotificationParameters defaults.
                JobNotificationParameters jobparam = new JobNotificationParameters();
                jobparam.isPopup = true;
                pageData.InitializePage(new object[] { jobparam });
                
            }

            // For a new job the name page is skipped. As a result, case 0 of OnNext, and OnBack's
            // move back to index 0, only happen when editing.
            if (IsModified)
            {
                // Modifying Job so start it at step "One"
                _CurrentPageIndex = 0;
            }
            else
            {
                // Brand new job so start at step "Two"
                _CurrentPageIndex = 1;
            }

            // Initialize Page title;
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

            SetPageVisible(_CurrentPageIndex);
        }

        /// <summary>
        /// Overrides OnNext 
        /// </summary>
        protected override void OnNext()
        {

            // Each step first validates the page being left, and a false result keeps the user on
            // that page with nothing changed. Any exception in a step shows the unexpected-error
            // message and closes the wizard without sending the record anywhere.
            try
            {
                if (!_Pages[_CurrentPageIndex].ValidateData())
                {
                    return;
                }

                switch (_CurrentPageIndex)
                {
                    // Reached only when editing. The new name goes to both the record and
                    // _JobName, and the back buttons are enabled because a page now lies behind.
                    case 0:
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;

                            ucJobPageJobTypeAndName jpCurr = (ucJobPageJobTypeAndName)(_Pages[_CurrentPageIndex]);
                            _NewJobRecord.Job.JobName = jpCurr.JobName;
                            _JobName = jpCurr.JobName;

                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                            break;
                        }
                    // Any trigger value other than Scheduled, including Unknown, is normalized to
                    // EventTriggered here and written back to _JobTriggerType. From this step on,
                    // the field holds one of those two values.
                    case 1:
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;

                            // Update new Job scheduler.

                            JobBase.TriggerType jobType = _JobTriggerType == JobBase.TriggerType.Scheduled ? JobBase.TriggerType.Scheduled : JobBase.TriggerType.EventTriggered;
                            _JobTriggerType = jobType;

                            // Initialize new Job type
                            if (IsModified == false)
                            {
                                // For a new job, the Job object is rebuilt on every pass through
                                // this page, as a JobScheduleTrigger or a JobEventTrigger to match
                                // the choice. Whatever was set on the previous object is dropped,
                                // which is why name, type and trigger are copied back in from the
                                // fields.
                                if ((int)jobType == (int)JobBase.TriggerType.Scheduled)
                                {
                                    _NewJobRecord.Job = new JobScheduleTrigger();
                                    _NewJobRecord.Job.JobEnumType = _JobEnum;
                                    _NewJobRecord.Job.JobName = _JobName;

                                    _NewJobRecord.Job.TrigType = jobType;
                                }
                                else
                                {
                                    _NewJobRecord.Job = new JobEventTrigger();
                                    _NewJobRecord.Job.JobEnumType = _JobEnum;
                                    _NewJobRecord.Job.JobName = _JobName;

                                    _NewJobRecord.Job.TrigType = jobType;
                                }
                            }

                            // The name is written again outside the branch, so an edited job also
                            // carries the current _JobName.
                            _NewJobRecord.Job.JobName = _JobName;

                            // Bypass effective scheduling task timing screens
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                            {
                                // Scheduled jobs continue to the effective-schedule page at index
                                // 2.
                                jobType = JobBase.TriggerType.Scheduled;
                                _CurrentPageIndex = 2;

                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                            
                            }
                            else
                            {
                                // Event-triggered jobs skip index 2 and go straight to templates.
                                // A new job's template page loads its data now, because case 2,
                                // which would otherwise load it, is skipped.
                                jobType = JobBase.TriggerType.EventTriggered;
                                _CurrentPageIndex = 3;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                                if (IsModified == false)
                                {
                                    ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                                }
                            }
                            SetPageVisible(_CurrentPageIndex);
                            break;
                        }

                    case 2:
                        { // JobSchedulePage
                            // Copies the chosen effective window into the JobScheduleTrigger. This
                            // page is reached only when _JobTriggerType is Scheduled.
                            ucJobPageEffectiveSchedule jpCurr = (ucJobPageEffectiveSchedule)(_Pages[_CurrentPageIndex]);

                            JobScheduleTrigger job = (JobScheduleTrigger)_NewJobRecord.Job;

                            job.EffectiveOccurenceType = jpCurr.EffectiveOccurenceType;

                            // Each occurrence type writes a different set of fields, with times
                            // stored as tick counts in EffectiveStartDateTime and
                            // EffectiveEndDateTime. Any field a type does not write keeps its
                            // earlier value.
                            switch (jpCurr.EffectiveOccurenceType)
                            {
                                case ucRecurrenceBase.OccurrenceType.Fixed:
                                    {
                                        // Fixed stores full date-and-time ticks for both ends.
                                        // Rebuilding each DateTime from its ticks drops its Kind,
                                        // and only the tick count is stored.
                                        DateTime c = jpCurr.StartDateAndTime;
                                        DateTime oldstartDateTime = new DateTime(c.Ticks);
                                        DateTime oldendDateTime = new DateTime(jpCurr.EndDateAndTime.Ticks);
                                        job.EffectiveStartDateTime = oldstartDateTime.Ticks;
                                        job.EffectiveEndDateTime = oldendDateTime.Ticks;

                                        job.SchType = JobScheduleTrigger.ScheduleType.Simple;

                                        break;
                                    }
                                case ucRecurrenceBase.OccurrenceType.Daily:
                                    {

                                        // Daily stores only the time of day. StartTime and EndTime
                                        // are read as tick counts, so 09:30 is 9.5 × 3,600 ×
                                        // 10,000,000 = 342,000,000,000 ticks.
                                        TimeSpan oldstartTime = new TimeSpan(jpCurr.StartTime);
                                        TimeSpan oldendTime = new TimeSpan(jpCurr.EndTime);
                                        job.EffectiveStartDateTime = oldstartTime.Ticks;
                                        job.EffectiveEndDateTime = oldendTime.Ticks;

                                        job.SchType = JobScheduleTrigger.ScheduleType.Daily;
                                        break;

                                    }
                                case ucRecurrenceBase.OccurrenceType.Weekly:
                                    {
                                        TimeSpan oldstartTime = new TimeSpan(jpCurr.StartTime);
                                        TimeSpan oldendTime = new TimeSpan(jpCurr.EndTime);
                                        // Weekly stores the start and end weekday as integers, in
                                        // both the Original and the Effective fields, alongside
                                        // the same time-of-day ticks that Daily uses.
                                        int oldstartDay = (int)jpCurr.StartDay;
                                        int oldendDay = (int)jpCurr.EndDay;

                                        job.OriginalEffectiveStartWeekDay = oldstartDay;
                                        job.OriginalEffectiveEndWeekDay = oldendDay;
                                        job.EffectiveStartWeekDay = oldstartDay;
                                        job.EffectiveEndWeekDay = oldendDay;
                                        job.EffectiveStartDateTime = oldstartTime.Ticks;
                                        job.EffectiveEndDateTime = oldendTime.Ticks;

                                        job.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                                        break;

                                    }
                                case ucRecurrenceBase.OccurrenceType.Monthly:
                                    {
                                        // Monthly stores only a start time and a starting day of
                                        // the month. No end time or end day is written, so those
                                        // fields keep any earlier value.
                                        TimeSpan oldstartTime = new TimeSpan(jpCurr.StartTime);
                                        int oldstartDay = jpCurr.MonthStartingDay;

                                        job.OriginalEffectiveMonthStartingDay = oldstartDay;
                                        job.EffectiveMonthStartingDay = oldstartDay;
                                        job.EffectiveStartDateTime = oldstartTime.Ticks;

                                        job.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                                        break;
                                    }
                            }

                            // After any occurrence type the wizard continues to templates. The
                            // template page is loaded only for a new job, so an edited job keeps
                            // the selections preloaded in InitializePages.
                            _CurrentPageIndex = 3;
                            SetPageVisible(_CurrentPageIndex);
                            if (IsModified == false)
                            {
                                ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                            }
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");

                            break;
                        }
                    case 3:
                        {
                            
                            ucJobPageTemplate jpCurr = (ucJobPageTemplate)(_Pages[_CurrentPageIndex]);

                            // Templates is cleared and then refilled from the page's selection, so
                            // repeated passes through this page leave exactly the current
                            // selection, with keys and values copied unchanged.
                            _NewJobRecord.Job.Templates.Clear();
                            foreach (KeyValuePair<int, string> kvp in jpCurr.SelectedTemplates)
                            {
                                _NewJobRecord.Job.Templates.Add(kvp.Key, kvp.Value);
                            }

                            _CurrentPageIndex = 4;

                            // The component page reloads its data on every forward arrival, for
                            // new and edited jobs alike.
                            SetPageVisible(_CurrentPageIndex);

                            ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");


                            break;
                        }
                    case 4:
                        {
                            // SelectedComponents is cleared and rebuilt from the page's filtered
                            // selection each time, so backing up and changing the selection leaves
                            // no stale entries.
                            _NewJobRecord.Job.SelectedComponents.Clear();
                            string root = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetRootComponent();

                            Dictionary<string, string> filteredSelectedComponents = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).SelectedNodes;
                            // This full-path map for the root turns each selected key into the
                            // text stored in the notification parameters.
                            Dictionary<string, string> unFilteredSelectedComponents = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetSelectedComponentsWithFullPath(root);

                            foreach (KeyValuePair<string, string> kvp in filteredSelectedComponents)
                            {
                                _NewJobRecord.Job.SelectedComponents.Add(kvp.Key, kvp.Value);
                            }

                            // Each selected key is written to Components as its full-path value
                            // when the map has that key, and as the key itself otherwise. For
                            // example, keys A and B with a map holding only A→X give Components
                            // [X, B]. Existing JobData is reused with its list cleared, and
                            // missing JobData is created, so JobData is never null after this
                            // step.
                            if(_NewJobRecord.Job.JobData == null)
                            {
                                JobNotificationParameters jobParam = new JobNotificationParameters();

                                List<string> keys = filteredSelectedComponents.Keys.ToList();
                                foreach (string k in keys)
                                {
                                    if(unFilteredSelectedComponents.ContainsKey(k))
                                    {
                                        jobParam.Components.Add(unFilteredSelectedComponents[k]);
                                    }
                                    else
                                    {
                                        jobParam.Components.Add(k);
                                    }
                                }

                                _NewJobRecord.Job.JobData = jobParam;
                            }
                            else
                            {
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).Components.Clear();

                                List<string> keys = filteredSelectedComponents.Keys.ToList();
                                foreach (string k in keys)
                                {
                                    if(unFilteredSelectedComponents.ContainsKey(k))
                                    {
                                        ((JobNotificationParameters)_NewJobRecord.Job.JobData).Components.Add(unFilteredSelectedComponents[k]);
                                    }
                                    else
                                    {
                                        ((JobNotificationParameters)_NewJobRecord.Job.JobData).Components.Add(k);
                                    }
                                }
                                
                            }

                            // Index 5 is the notification data page.
                            _CurrentPageIndex = 5;

                            SetPageVisible(_CurrentPageIndex);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                            break;
                        }
                    case 5:
                        {
                            ucJobPageNotification jpCurr = (ucJobPageNotification)(_Pages[_CurrentPageIndex]);

                            // This step never reads a subject or body from the page. On a newly
                            // created parameter object, both are stored as null.
                            string subject = null;
                            string body = null;
                            bool isEmail = jpCurr.IsEmailEnabled;
                            bool isSMS = jpCurr.IsSMSEnabled;
                            bool isPopup = jpCurr.IsPopupEnabled;

                            // Because case 4 has already set JobData, the else branch is the usual
                            // one here. It overwrites the three channel flags and replaces the
                            // address and phone lists with the page's current ones.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                JobNotificationParameters jobParam = new JobNotificationParameters();

                                jobParam.MailAddresses.AddRange(jpCurr.Emails);
                                jobParam.SMSPhones.AddRange(jpCurr.Phones);

                                jobParam.isMail = isEmail;
                                jobParam.isSMS = isSMS;
                                jobParam.isPopup = isPopup;

                                jobParam.Body = body;
                                jobParam.Subject = subject;

                                // Template keys are copied into the parameters only for a
                                // Scheduled or Unknown trigger. This matches InitializePages,
                                // which reads a scheduled job's templates from JobData and an
                                // event-triggered job's from Job.Templates.
                                if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Unknown)
                                    jobParam.Templates.AddRange(_NewJobRecord.Job.Templates.Keys);

                                _NewJobRecord.Job.JobData = jobParam;
                            }
                            else
                            {
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).isMail = isEmail;
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).isSMS = isSMS;
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).isPopup = isPopup;
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).MailAddresses.Clear();
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).SMSPhones.Clear();
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).MailAddresses.AddRange(jpCurr.Emails);
                                ((JobNotificationParameters)_NewJobRecord.Job.JobData).SMSPhones.AddRange(jpCurr.Phones);

                                if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Unknown)
                                    ((JobNotificationParameters)_NewJobRecord.Job.JobData).Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                            }

                            // Index 6 is the summary page, which prints the record as it stands
                            // after all the copies above.
                            _CurrentPageIndex = 6;
                            SetPageVisible(_CurrentPageIndex);

                            ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");

                            // Shows Finish button now that the summary is displayed;
                            SuspendLayout();
                            // The button swap runs with layout suspended, and the finally block
                            // resumes layout even if a button call throws. Finish replaces Next
                            // only on the summary page.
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
                        }
                }
            }
            catch
            {
                // Navigation errors are not logged, unlike errors in OnFinish; the message is
                // shown and then the form closes.
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }        
        
        /// <summary>
        /// Overrides on back.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                // Back mirrors OnNext's page order. An index with no case here, such as 0, leaves
                // everything unchanged.
                switch (_CurrentPageIndex)
                {
                    case 1:
                        {
                            // For a new job the trigger page is the first page, so Back does
                            // nothing there. For an edited job it returns to the name page and
                            // disables cmdBack.
                            if (IsModified)
                            {
                                cmdBack.Enabled = false;

                                _CurrentPageIndex = 0;
                                SetPageVisible(_CurrentPageIndex); 
                            } 
                            break;
                        }
                    case 2:
                        {
                            // When going back to the trigger page, a new job disables both back
                            // buttons, because that page is its first.
                            if (IsModified == false)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                            }

                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                            break;
                        }
                    case 3:
                        {

                            // Back from templates retraces the forward skip. A Scheduled job
                            // returns to the effective-schedule page; any other returns to the
                            // trigger page, and a new job also has its back buttons disabled.
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled)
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
                        }

                    case 4:
                        {
                            _CurrentPageIndex = 3;
                            
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                            SetPageVisible(_CurrentPageIndex);
                            break;
                        }

                    case 5:
                        {
                            _CurrentPageIndex = 4;
                            SetPageVisible(_CurrentPageIndex);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                            break;
                        }
                    // Leaving the summary page restores Next and hides Finish with layout
                    // suspended, reversing the swap in OnNext case 5. The record keeps the data
                    // copied on the way forward until the next forward pass overwrites it.
                    case 6:
                        {
                            _CurrentPageIndex = 5;
                            SetPageVisible(_CurrentPageIndex);

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");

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
                        }
                }
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Overrides Onfinish.
        /// </summary>
        protected override void OnFinish()
        {
            // o holds the value returned by AssignJob on the add path.
            object o = null;
            try
            {
                // Editing sends three requests to the parent site record, each carrying JobID:
                // SetJobDescription, SetJobData and SetScheduling. The parent is cast to
                // SolsaVelSiteRecord, so a parent of another type throws and lands in the catch
                // below.
                if (IsModified)
                {
                    // If the job is running now, the user must confirm first, and Cancel is the
                    // default button. Choosing Cancel shows a warning, closes the form and
                    // returns, so no request is sent.
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        StringBuilder stBuilder = new StringBuilder();
                        // The translated message is split on '$' and each part is written as its
                        // own line, so "A$B" becomes the two lines A and B.
                        string[] sTemp = LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split('$');

                        for (int i = 0; i < sTemp.Length; i++)
                        {
                            stBuilder.AppendLine(sTemp[i]);
                        }

                        DialogResult res = MessageBox.Show(this, stBuilder.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

                        if (res == DialogResult.Cancel)
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Close();
                            return;
                        }
                    }

                    // Edit Job Description
                    var parameters = new Dictionary<string, object>();

                    parameters.Add("JobID", _JobID);
                    parameters.Add("JobDescription", _NewJobRecord.Job.JobName);

                    object retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.SetJobDescription, parameters, 5);
                    // anyFailed collects this result and the SetJobData result, so an earlier
                    // failure is not lost when retval is reused.
                    bool anyFailed = "fail".Equals(retval);
                    parameters.Clear();

                    // Edit Job Data details
                    parameters.Add("JobID", _JobID);


                    // The job fills its effective-scheduling details into its parameter object
                    // before that object is sent as "JobParameters", with "JobData" sent as null.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((JobParametersBase)_NewJobRecord.Job.JobData);

                    parameters.Add("JobData", null);
                    parameters.Add("JobParameters", _NewJobRecord.Job.JobData);

                    retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.SetJobData, parameters, 5);
                    anyFailed |= "fail".Equals(retval);

                    parameters.Clear();

                    // Edit Trigger Details
                    parameters.Add("JobID", _JobID);
                    // The job adds its trigger details to the same parameters dictionary, after
                    // JobID.
                    _NewJobRecord.Job.GetTriggerDetails(parameters);

                    // Scheduling is only resent when the job is not running at this moment. When
                    // it is skipped, retval still holds the SetJobData result.
                    if (!((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        retval = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.SetScheduling, parameters, 5);
                    }

                    // The value returned by every request sent is checked, and only the exact
                    // string "fail" counts as failure. Any other value, including null, shows the
                    // success message.
                    if(anyFailed || (string)retval == "fail")
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Modification"), string.Empty, MessageBoxButtons.OK);
                    }

                    // END MODIFY JOB
                }
                else
                {
                    // Add new Job.
                    SolsaVelSiteRecord ps = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                    // If the parent is not a SolsaVelSiteRecord, nothing is assigned and no
                    // message appears; the form still closes at the end.
                    if (ps != null)
                    {

                        // The job is cast to the trigger class that matches TrigType, which case 1
                        // of OnNext built to agree with it. The value 30 is passed as AssignJob's
                        // last argument.
                        if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                            o = ps.AssignJob((JobEventTrigger)_NewJobRecord.Job, 30);
                        else
                            o = ps.AssignJob((JobScheduleTrigger)_NewJobRecord.Job, 30);

                        // A non-null result becomes the new job's ID as text and is reported as
                        // success. A null result clears _JobID and shows the failure warning.
                        if (o != null)
                            _JobID = o.ToString();
                        else
                            _JobID = string.Empty;

                        if (o != null)
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Success"), string.Empty, MessageBoxButtons.OK);
                        else
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Failure"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch
            {
                // Any exception is logged as an error and reported. Execution then falls through
                // to Close, so the form closes whether finishing succeeded, failed or threw; only
                // the running-job cancel path closes earlier.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An unexpected error occurred in the Notification wizard.", "system");
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            Close();
        }

        void frmJobNotificationWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Opens the help file set in OnLoad, using the navigator stored for the form and the
            // keyword "Add Task".
            Help.ShowHelp(this, hpTask.HelpNamespace, hpTask.GetHelpNavigator(this), "Add Task");
        }

        #region Events

        /// <summary>
        /// Change events from these pages need no handling here, because OnNext reads the page
        /// values directly.
        /// </summary>
        private void pageData_eNotifyChangeMade(params object[] parameters)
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

        private void pageCOMTRADEdata_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageTemplate_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {
            try
            {
                // parameters[1] is expected to hold the chosen trigger as an int. Its decimal text
                // is parsed into a TriggerType, so 1 becomes "1" and then the member with value 1;
                // a number with no named member still parses.
                int index = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)Enum.Parse(typeof(JobBase.TriggerType), index.ToString());
            }
            catch (ArgumentException)
            {
                // An ArgumentException from the parse shows an error and leaves _JobTriggerType
                // unchanged.
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "",  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // The designer's component container is disposed only when disposing is true, and the
            // base form then releases the rest.
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

    }
}
