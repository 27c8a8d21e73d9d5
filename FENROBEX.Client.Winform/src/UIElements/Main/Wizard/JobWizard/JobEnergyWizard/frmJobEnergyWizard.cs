/*
 * Runs a nine-page wizard that creates a new energy task or modifies an existing one, building up
 * a JobRecord one page at a time. InitializePages creates the pages and fixes their order in
 * _Pages, which is what every index in OnNext and OnBack refers to. When a task is being modified,
 * it also fills the pages from the existing job. OnNext checks the page on screen, copies its
 * values into _NewJobRecord.Job and its parameter object, then chooses the next index; OnBack
 * moves the index back and sets the buttons without touching the job. OnFinish either assigns a
 * new task to its site, or removes, updates and re-adds a modified one through site operation
 * requests, with the trigger type held in _JobTriggerType deciding which schedule page is used in
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard
{
    /// <summary>
    /// Works through fields and controls it inherits from frmJobWizard, such as _Pages,
    /// _CurrentPageIndex, _NewJobRecord, the Back, Next and Finish buttons and lblSmallTitle, so
    /// any change to how the base uses them affects every step below.
    /// </summary>
    public class frmJobEnergyWizard : frmJobWizard
    {
        /// <summary>
        /// Translated once through LanguagePack when the form object is created. OnUILoadLanguage
        /// does not refresh it, so every page title below keeps this prefix in the language that
        /// was active at construction, joined to the page name with a backslash.
        /// </summary>
        private string TITLE_PREFIX = FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardJobPQZIP_SmallTitle");

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        private frmJobEnergyWizard()
            : base()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            // Sets only the job type; unlike the two public constructors, this one creates no job
            // record, name or parent component.
            _JobEnum = JobType.Energy;

            // Each constructor wires the same help handler, which opens the help file at the "Add
            // Task" keyword also configured in OnLoad.
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Modify an existing JobEnergyWizard
        /// </summary>
        /// <param name="job">The task to modify.</param>
        public frmJobEnergyWizard(JobRecord job)
            : base(job)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            // _JobEnum is not set here; the modify paths read the type from the existing job
            // instead, for example pageTypeAndName receives _NewJobRecord.Job.JobEnumType.
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Initialization for a new event wizard
        /// </summary>
        /// <param name="componentRecord">The parent component for the new event.</param>
        /// <param name="jobName">the name of the task that is being created.</param>
        public frmJobEnergyWizard(SolsaVelRecord componentRecord, string jobName)
            : base(componentRecord)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            // The record starts event-triggered around the parent component. For a new task,
            // InitializePages then replaces Job with a JobScheduleTrigger, which is why the name
            // and type are also kept in _JobName and _JobEnum, to be copied onto that replacement.
            _NewJobRecord = new JobRecord(_WizardObject as SolsaVelRecord, JobBase.TriggerType.EventTriggered);
            _NewJobRecord.Job.JobName = jobName;
            _JobName = jobName;
            _NewJobRecord.Job.JobEnumType = JobType.Energy;
            _JobEnum = JobType.Energy;
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);

        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            // Base loading runs first, then help is set to open the keyword index at "Add Task"
            // for both new and modified tasks.
            base.OnLoad(e);

            //Configure help settings for this form
            hpTask.HelpNamespace = Globals.HelpNamespace;
            hpTask.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");

        }

        protected override void OnUILoadLanguage()
        {
            // The base translates shared controls first; the form title and small title are then
            // set for this wizard.
            base.OnUILoadLanguage();

            Text = LanguageManager.Translate("WizardJob_Title");
            lblSmallTitle.Text = LanguageManager.Translate("WizardJobEnergy_SmallTitle");
            // Each page translates its own text; the loop does nothing while _Pages is still
            // empty, before InitializePages has filled it.
            for (int i = 0; i < _Pages.Count; ++i)
            {
                _Pages[i].LoadLanguage();
            }
        }

        /// <summary>
        /// This method will add all the controls that should initially be visible inside the wizard
        /// </summary>
        protected override void InitializePages()
        {
            //Create all the pages.
            ucJobPageJobTypeAndName pageTypeAndName = new ucJobPageJobTypeAndName();
            // Every page is created whether or not it will be shown. The add order further down
            // fixes their indexes: 0 type and name, 1 trigger, 2 manual schedule, 3 effective
            // schedule, 4 components, 5 energy data, 6 output folder, 7 notification and 8
            // summary. OnNext and OnBack use these numbers directly, so reordering the adds means
            // changing every case.
            ucJobPageJobTrigger pageTrigger = new ucJobPageJobTrigger();
            ucJobPageManualSchedule pageScheduler = new ucJobPageManualSchedule();
            ucJobPageEffectiveSchedule pageEffectiveScheduler = new ucJobPageEffectiveSchedule();
            ucJobPageJobComponents pageComponents;
            // For a new task, the component tree is rooted at the object the wizard was opened on.
            if (!_IsModified)
            {
                pageComponents = new ucJobPageJobComponents(_WizardObject as SolsaVelRecord);
            }
            else
            {
                // When modifying, the tree is rooted at the task's parent site instead; both as
                // casts pass null through when the parent is not a site record.
                SolsaVelSiteRecord siteRecord = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                pageComponents = new ucJobPageJobComponents(siteRecord as SolsaVelRecord);
            }
            ucJobPageEnergyData pageLimitedData = new ucJobPageEnergyData();
            ucJobPageOutputPath pageFolder = new ucJobPageOutputPath();
            // The folder page keeps the wizard object so that, for a new task, its controls can be
            // preset from that component's PhysicalName further down.
            pageFolder.Component = _WizardObject as SolsaVelRecord;
            ucJobPageNotification pageNotification = new ucJobPageNotification();
            ucJobPageEnergySummaryPage pageSum = new ucJobPageEnergySummaryPage();
            

            //Register a handler for changes made on each page
            pageTypeAndName.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(namePage_eNotifyChangeMade);
            // Only the trigger page's handler does any work, by recording the chosen trigger type;
            // the others registered here have empty bodies. The folder page reports through
            // pageLimitedData_eNotifyChangeMade, while pageScheduler, pageLimitedData and
            // pageNotification get no handler. Their values are read when Next is pressed.
            pageTrigger.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTrigger_eNotifyChangeMade);
            pageEffectiveScheduler.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageEffectiveScheduler_eNotifyChangeMade);
            pageComponents.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageComponents_eNotifyChangeMade);
            pageFolder.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageLimitedData_eNotifyChangeMade);
            pageSum.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageSum_eNotifyChangeMade);

            //Add all the pages to the list
            _Pages.Add(pageTypeAndName);
            _Pages.Add(pageTrigger);
            _Pages.Add(pageScheduler);
            _Pages.Add(pageEffectiveScheduler);
            _Pages.Add(pageComponents);
            _Pages.Add(pageLimitedData);
            _Pages.Add(pageFolder);
            _Pages.Add(pageNotification);
            _Pages.Add(pageSum);

            //Dock all the controls so they nicely fit in the pagebase.
            pageTypeAndName.Dock = System.Windows.Forms.DockStyle.Fill;
            // All pages are stacked in pnlControlFill at full size, and which one is seen is left
            // to SetPageVisible with the current index.
            pageTrigger.Dock = System.Windows.Forms.DockStyle.Fill;
            pageScheduler.Dock = System.Windows.Forms.DockStyle.Fill;
            pageEffectiveScheduler.Dock = System.Windows.Forms.DockStyle.Fill;
            pageComponents.Dock = System.Windows.Forms.DockStyle.Fill;
            pageLimitedData.Dock = System.Windows.Forms.DockStyle.Fill;
            pageFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            pageNotification.Dock = System.Windows.Forms.DockStyle.Fill;
            pageSum.Dock = System.Windows.Forms.DockStyle.Fill;

            //Add all the pages to the panel
            pnlControlFill.Controls.Add(pageTypeAndName);
            pnlControlFill.Controls.Add(pageTrigger);
            pnlControlFill.Controls.Add(pageScheduler);
            pnlControlFill.Controls.Add(pageEffectiveScheduler);
            pnlControlFill.Controls.Add(pageComponents);
            pnlControlFill.Controls.Add(pageLimitedData);
            pnlControlFill.Controls.Add(pageFolder);
            pnlControlFill.Controls.Add(pageNotification);
            pnlControlFill.Controls.Add(pageSum);

            //Initialize the pages
            if (_IsModified)
            {
                // Modify path: each page is filled from the existing job before anything is shown.
                lblSmallTitle.Text = LanguageManager.Translate("WizardJob_SmallTitle_ModifyJob");

                pageTypeAndName.LoadData(_NewJobRecord.ParentComponent);
                pageTypeAndName.InitializePage(_NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType);

                // The trigger page shows the stored trigger type, and IsModified is passed as its
                // second argument.
                pageTrigger.InitializePage(_NewJobRecord.Job.TrigType, IsModified);

                // Only Manual and Scheduled jobs fill a schedule page and set _JobTriggerType; any
                // other trigger type leaves both schedule pages blank and _JobTriggerType as the
                // base left it.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {
                    _JobTriggerType = JobBase.TriggerType.Manual;
                    // The as cast requires the stored job to be a JobScheduleTrigger; otherwise
                    // the reads below throw on null.
                    JobScheduleTrigger jScheduleTrig = _NewJobRecord.Job as JobScheduleTrigger;
                    pageScheduler.InitializePage(jScheduleTrig.EffectiveStartDateTime, jScheduleTrig.EffectiveEndDateTime);
                }
                else if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                {
                    _JobTriggerType = JobBase.TriggerType.Scheduled;
                    JobScheduleTrigger jScheduleTrig = _NewJobRecord.Job as JobScheduleTrigger;
                    // The effective schedule page gets the occurrence type, start and end, the
                    // schedule and the weekday and month-day values that OnNext case 3 writes
                    // back.
                    pageEffectiveScheduler.InitializePage(jScheduleTrig.EffectiveOccurenceType, jScheduleTrig.EffectiveStartDateTime, jScheduleTrig.EffectiveEndDateTime,
                        jScheduleTrig.EffectSchedule, jScheduleTrig.EffectiveStartWeekDay, jScheduleTrig.EffectiveEndWeekDay, jScheduleTrig.EffectiveMonthStartingDay);
                }

                // The components page is told which components the task already uses, keyed as
                // they were stored in SelectedComponents.
                pageComponents.InitializePage(_NewJobRecord.Job.SelectedComponents);

                // The energy data, folder and notification pages all read the same JobData object,
                // which OnNext later updates in place rather than replacing while it exists.
                pageLimitedData.InitializePage(_NewJobRecord.Job.JobData);
                pageFolder.InitializePage(_NewJobRecord.Job.JobData);
                pageNotification.InitializePage(_NewJobRecord.Job.JobData);
               
            }
            else
            {
                // New path: the trigger page starts on Manual with true as its second argument,
                // and the job is replaced with a blank JobScheduleTrigger carrying the stored name
                // and type. Its TrigType of Scheduled is overwritten by case 1 of OnNext with
                // _JobTriggerType.
                pageTrigger.InitializePage(JobBase.TriggerType.Manual, true);
                _NewJobRecord.Job = new JobScheduleTrigger();
                _NewJobRecord.Job.JobEnumType = _JobEnum;
                _NewJobRecord.Job.JobName = _JobName;
                _NewJobRecord.Job.TrigType = JobBase.TriggerType.Scheduled;
                // Presets the output folder controls from the component's PhysicalName.
                pageFolder.SetPageControls(pageFolder.Component.PhysicalName);
            }

            // A modified task opens on the name page at index 0, while a new task skips it and
            // opens on the trigger page at index 1, since its name was given to the constructor.
            if (IsModified)
            {
                _CurrentPageIndex = 0;
            }
            else
            {
                _CurrentPageIndex = 1;
            }

            // Whatever title the modify path set above, the wizard opens with the trigger type
            // title.
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
            SetPageVisible(_CurrentPageIndex);
        }

        /// <summary>
        /// This method will show the appropriate next step.
        /// </summary>

        protected override void OnNext()
        {
            try
            {
                // Nothing moves until the page on screen accepts its own input; a failed
                // validation keeps both the index and the job unchanged.
                if (!_Pages[_CurrentPageIndex].ValidateData())
                {
                    return;
                }
                // Each case copies the current page into the job, then sets _CurrentPageIndex to
                // the next page and shows it.
                switch (_CurrentPageIndex)
                {
                    // Only reached when modifying: new tasks start at index 1, and OnBack only
                    // returns to 0 for modified tasks.
                    case 0://User on the first screen
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;

                            ucJobPageJobTypeAndName typeAndName = _Pages[_CurrentPageIndex] as ucJobPageJobTypeAndName;
                            //set the job record up then add it to the site record
                            _NewJobRecord.Job.JobName = typeAndName.JobName;
                            _JobName = typeAndName.JobName;
                            
                

                            Dictionary<string, string> jobInfo = new Dictionary<string,string>();
                            // The output folder page, at index 0 + 6 = 6, gets the task name as
                            // its file name prefix.
                            jobInfo.Add("Prefix",_JobName);
                            ((ucJobPageOutputPath)_Pages[_CurrentPageIndex + 6]).InitializePage(jobInfo);

                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        } break;
                    // The trigger page writes nothing itself; it reads the type already recorded
                    // in _JobTriggerType.
                    case 1://Page trigger should be shown
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;

                            // The trigger type comes from _JobTriggerType, which only changes
                            // through pageTrigger_eNotifyChangeMade, subscribed in
                            // InitializePages, or when an existing task is loaded; it decides the
                            // branch below.
                            JobBase.TriggerType jobTrigType = _JobTriggerType;

                            //Initialize the job and begin filling it out.
                            if (!IsModified)
                            {
                                // A new task gets a fresh JobScheduleTrigger each time this page
                                // is passed, so schedule, components and data from an earlier
                                // forward pass are dropped and are filled again by the pages that
                                // follow.
                                _NewJobRecord.Job = new JobScheduleTrigger();
                                _NewJobRecord.Job.JobEnumType = _JobEnum;
                                _NewJobRecord.Job.JobName = _JobName;
                                _NewJobRecord.Job.TrigType = jobTrigType;
                            }

                            _NewJobRecord.Job.JobName = _JobName;

                            // Scheduled goes to the effective schedule page at index 3; every
                            // other type, Manual included, goes to the manual schedule page at
                            // index 2.
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                            {
                                jobTrigType = JobBase.TriggerType.Scheduled;
                                _CurrentPageIndex = 3;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");

                            }
                            else
                            {
                                jobTrigType = JobBase.TriggerType.Manual;
                                _CurrentPageIndex = 2;
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");

                            }
                            SetPageVisible(_CurrentPageIndex);
                        } break;
                    case 2://Page Manual schedule should be shown
                        {
                            ucJobPageManualSchedule pageManualSchedule = _Pages[_CurrentPageIndex] as ucJobPageManualSchedule;

                            // The job must be a JobScheduleTrigger, as both the modify load and
                            // case 1 provide.
                            JobScheduleTrigger jScheduleTrig = _NewJobRecord.Job as JobScheduleTrigger;
                            jScheduleTrig.EffectiveOccurenceType = pageManualSchedule.EffectiveOccurenceType;
                            DateTime newJScheduleTrigStart = pageManualSchedule.StartDateAndTime;
                            // Going through DateTime leaves the ticks unchanged, so start and end
                            // are stored as raw DateTime tick counts.
                            DateTime StartSet = new DateTime(newJScheduleTrigStart.Ticks);
                            DateTime EndSet = new DateTime(pageManualSchedule.EndDateAndTime.Ticks);
                            jScheduleTrig.EffectiveStartDateTime = StartSet.Ticks;
                            jScheduleTrig.EffectiveEndDateTime = EndSet.Ticks;
                            // A manual schedule is stored as the Simple schedule type.
                            jScheduleTrig.SchType = JobScheduleTrigger.ScheduleType.Simple;
                            _CurrentPageIndex = 4;
                            // LoadData runs after the page is shown, so the component tree is
                            // rebuilt each time the page is entered from either schedule page.
                            SetPageVisible(_CurrentPageIndex);
                            ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");

                        } break;
                    case 3://Page effective scheduler should be shown
                        {
                            cmdBack.Enabled = true;
                            cmdBottomBack.Enabled = true;

                            // The occurrence type is copied first; the switch below then fills
                            // only the fields that type uses.
                            ucJobPageEffectiveSchedule jPageEffectiveScheduler = _Pages[_CurrentPageIndex] as ucJobPageEffectiveSchedule;
                            JobScheduleTrigger jScheduleTrig = _NewJobRecord.Job as JobScheduleTrigger;
                            (_NewJobRecord.Job as JobScheduleTrigger).EffectiveOccurenceType = jPageEffectiveScheduler.EffectiveOccurenceType;
                            // An occurrence type other than these three leaves the start, end and
                            // SchType as the job already held them.
                            switch (((ucJobPageEffectiveSchedule)_Pages[_CurrentPageIndex]).EffectiveOccurenceType)
                            {
                                case FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.ucRecurrenceBase.OccurrenceType.Daily:
                                    {
                                        // StartTime and EndTime are time-of-day tick counts; for
                                        // example, 08:30 is 8.5 × 36,000,000,000 = 306,000,000,000
                                        // ticks, and that number is stored unchanged.
                                        TimeSpan jScheuleTrigStart = new TimeSpan(jPageEffectiveScheduler.StartTime);
                                        TimeSpan jScheuleTrigEnd = new TimeSpan(jPageEffectiveScheduler.EndTime);
                                        jScheduleTrig.EffectiveStartDateTime = jScheuleTrigStart.Ticks;
                                        jScheduleTrig.EffectiveEndDateTime = jScheuleTrigEnd.Ticks;
                                        jScheduleTrig.SchType = JobScheduleTrigger.ScheduleType.Daily;
                                    }
                                    break;
                                case FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.ucRecurrenceBase.OccurrenceType.Weekly:
                                    {
                                        TimeSpan jScheuleTrigStart = new TimeSpan(jPageEffectiveScheduler.StartTime);
                                        TimeSpan jScheuleTrigEnd = new TimeSpan(jPageEffectiveScheduler.EndTime);
                                        // The weekdays are cast to int and written to both the
                                        // Original and the Effective fields, so the two match
                                        // after each pass.
                                        int jScheuleTrigStartWeekDay = (int)jPageEffectiveScheduler.StartDay;
                                        int jScheuleTrigEndWeekDay = (int)jPageEffectiveScheduler.EndDay;
                                        jScheduleTrig.OriginalEffectiveStartWeekDay = jScheuleTrigStartWeekDay;
                                        jScheduleTrig.OriginalEffectiveEndWeekDay = jScheuleTrigEndWeekDay;
                                        jScheduleTrig.EffectiveStartWeekDay = jScheuleTrigStartWeekDay;
                                        jScheduleTrig.EffectiveEndWeekDay = jScheuleTrigEndWeekDay;
                                        jScheduleTrig.EffectiveStartDateTime = jScheuleTrigStart.Ticks;
                                        jScheduleTrig.EffectiveEndDateTime = jScheuleTrigEnd.Ticks;
                                        jScheduleTrig.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                                    }
                                    break;
                                case FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.ucRecurrenceBase.OccurrenceType.Monthly:
                                    {
                                        // Monthly stores only the start time and the starting day;
                                        // the end time keeps whatever the job already held.
                                        TimeSpan jScheuleTrigStart = new TimeSpan(jPageEffectiveScheduler.StartTime);
                                        int jScheuleTrigMonthStartingDay = jPageEffectiveScheduler.MonthStartingDay;
                                        jScheduleTrig.OriginalEffectiveMonthStartingDay = jScheuleTrigMonthStartingDay;
                                        jScheduleTrig.EffectiveMonthStartingDay = jScheuleTrigMonthStartingDay;
                                        jScheduleTrig.EffectiveStartDateTime = jScheuleTrigStart.Ticks;
                                        jScheduleTrig.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                                    }
                                    break;
                            }

                            Dictionary<string, string> jobInfo = new Dictionary<string,string>();
                            // The output folder page, at index 3 + 3 = 6, gets the task name as
                            // its prefix, as in case 0.
                            jobInfo.Add("Prefix",_JobName);
                            ((ucJobPageOutputPath)_Pages[_CurrentPageIndex + 3]).InitializePage(jobInfo);

                            // Both schedule pages continue to the components page at index 4.
                            _CurrentPageIndex = 4;
                            SetPageVisible(_CurrentPageIndex);
                            ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        } break;
                    case 4://Components page
                        {
                            // The selection is rebuilt from scratch, so going through this page
                            // twice does not duplicate components.
                            _NewJobRecord.Job.SelectedComponents.Clear();

                            string selectedRootComponent = (_Pages[_CurrentPageIndex] as ucJobPageJobComponents).GetRootComponent();
                            System.Collections.Generic.Dictionary<string, string> selectedComponents = (_Pages[_CurrentPageIndex] as ucJobPageJobComponents).SelectedNodes;
                            // Maps selected node names to full paths under the chosen root
                            // component; names missing from this map are stored as they are.
                            System.Collections.Generic.Dictionary<string, string> componentsWithFullPath = (_Pages[_CurrentPageIndex] as ucJobPageJobComponents).GetSelectedComponentsWithFullPath(selectedRootComponent);

                            foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in selectedComponents)
                            {
                                _NewJobRecord.Job.SelectedComponents.Add(kvp.Key, kvp.Value);
                            }

                            // A new task has no parameter object yet, so one is created here; a
                            // modified task already has one, which is reused.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters energyParams = new FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters();

                                // For example, with nodes "A" and "B" selected and only "A" mapped
                                // to "root/A", the list becomes "root/A", "B". Looping over a copy
                                // of the keys keeps the order of SelectedNodes.
                                foreach (string nodeName in selectedComponents.Keys.ToList())
                                {
                                    if (componentsWithFullPath.ContainsKey(nodeName))
                                    {
                                        energyParams.Components.Add(componentsWithFullPath[nodeName]); 
                                    }
                                    else
                                    {
                                        energyParams.Components.Add(nodeName);
                                    }
                                }
                                _NewJobRecord.Job.JobData = energyParams;
                            }
                            else
                            {
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters).Components.Clear();

                                // The existing list was cleared just above and is refilled the
                                // same way. If JobData holds another type, the as cast yields null
                                // and the exception falls to the catch at the end, which closes
                                // the form.
                                foreach (string nodeName in selectedComponents.Keys.ToList())
                                {
                                    if (componentsWithFullPath.ContainsKey(nodeName))
                                    {
                                        (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters).Components.Add(componentsWithFullPath[nodeName]);
                                    }
                                    else
                                    {
                                        (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters).Components.Add(nodeName);
                                    }
                                }

                            }

                            // The energy data page comes next.
                            _CurrentPageIndex = 5;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        } break;
                    case 5://Limited data page
                        {
                            // The components step always leaves JobData set, so these values go
                            // into the same JobEnergyMeterParameters; the direct casts throw into
                            // the catch if it holds another type.
                            string templatePath = ((ucJobPageEnergyData)_Pages[_CurrentPageIndex]).ExcelFilePath;
                            string touPath = ((ucJobPageEnergyData)_Pages[_CurrentPageIndex]).TOUFilePath;
                            long gmtOffset = ((ucJobPageEnergyData)_Pages[_CurrentPageIndex]).GMTOffset;
                            long recDuration = ((ucJobPageEnergyData)_Pages[_CurrentPageIndex]).RecordDuration;

                            ((FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters)_NewJobRecord.Job.JobData).TemplatePath = templatePath;
                            ((FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters)_NewJobRecord.Job.JobData).TOUPath = touPath;
                            ((FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters)_NewJobRecord.Job.JobData).GMTOffset = gmtOffset;
                            ((FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters)_NewJobRecord.Job.JobData).EnergyRecordDuration = recDuration;
                            _CurrentPageIndex = 6;
                            SetPageVisible(_CurrentPageIndex);
                            // A blank prefix falls back to the job type's enum name, so an energy
                            // task gets the name of the Energy member.
                            if (string.IsNullOrEmpty(((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix))
                            {
                                ((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                            }

                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        } break;
                    case 6://Folder page
                        {
                            ucJobPageOutputPath pageFolder = _Pages[_CurrentPageIndex] as ucJobPageOutputPath;
                            // When JobData is missing, a plain JobParametersBase is built, and
                            // templates are copied only for Scheduled or Manual triggers.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                FENROBEX.Server.Common.Jobs.JobParametersBase jBase = new FENROBEX.Server.Common.Jobs.JobParametersBase();
                                jBase.Prefix = pageFolder.FileNamePrefix;
                                jBase.DataRootDirectory = pageFolder.DataRootDirectory;

                                if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Manual)
                                {
                                    jBase.Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                                }


                                _NewJobRecord.Job.JobData = jBase;
                            }
                            else
                            {
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).Prefix = pageFolder.FileNamePrefix;

                                // Otherwise the prefix and root folder are written into the
                                // existing object, which must derive from JobParametersBase, and
                                // its template list is replaced by the keys of Job.Templates.
                                if ((_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).Templates.Count > 0)
                                {
                                    (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).Templates.Clear();
                                }
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).DataRootDirectory = pageFolder.DataRootDirectory;
                            }

                            // The notification page comes next.
                            _CurrentPageIndex = 7;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        } break;
                    case 7://Notification page
                        {
                            ucJobPageNotification notificationPage = _Pages[_CurrentPageIndex] as ucJobPageNotification;


                            // The three switches are read once and stored as the isMail, isSMS and
                            // isPopup flags.
                            bool email = notificationPage.IsEmailEnabled;
                            bool sms = notificationPage.IsSMSEnabled;
                            bool popup = notificationPage.IsPopupEnabled;

                            // Either a new JobParametersBase receives the lists, or the existing
                            // object has its flags overwritten and its address and phone lists
                            // cleared before they are refilled, so repeated passes do not
                            // duplicate entries.
                            if (_NewJobRecord.Job.JobData == null)
                            {
                                FENROBEX.Server.Common.Jobs.JobParametersBase jBase = new FENROBEX.Server.Common.Jobs.JobParametersBase();
                                jBase.MailAddresses.AddRange(notificationPage.Emails);
                                jBase.SMSPhones.AddRange(notificationPage.Phones);
                                jBase.isMail = email;
                                jBase.isSMS = sms;
                                jBase.isPopup = popup;



                                _NewJobRecord.Job.JobData = jBase;
                            }
                            else
                            {
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).isMail = email;
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).isSMS = sms;
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).isPopup = popup;
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).MailAddresses.Clear();
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).SMSPhones.Clear();

                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).MailAddresses.AddRange(notificationPage.Emails);
                                (_NewJobRecord.Job.JobData as FENROBEX.Server.Common.Jobs.JobParametersBase).SMSPhones.AddRange(notificationPage.Phones);
                            }



                            _CurrentPageIndex = 8;
                            // After it is shown, the summary is printed from _NewJobRecord; the
                            // direct cast requires the energy summary page at index 8 to be a
                            // ucJobSummaryPage.
                            SetPageVisible(_CurrentPageIndex);
                            ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");

                            // Finish replaces Next on the last page, and layout is held until both
                            // buttons have changed; the finally block resumes it even if one of
                            // them throws.
                            this.SuspendLayout();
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
                        } break;

                }
            }
            catch
            {
                // Any exception in a step, including a failed cast or a null job, shows a generic
                // error and closes the wizard without saving what was entered.
                System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// This method will show the appropriate previous step.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                // Back never validates or writes to the job; it only moves the index and updates
                // the title and buttons. Index 0 has no case, so Back does nothing there.
                switch (_CurrentPageIndex)
                {
                    case 1:
                        {
                            // Only modified tasks have the name page before the trigger page; for
                            // a new task, Back on index 1 leaves everything as it is.
                            if (IsModified)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;

                                _CurrentPageIndex = 0;
                                SetPageVisible(_CurrentPageIndex);
                                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobName");

                            }
                        } break;
                    case 2://Page Manual Schedule
                        {
                            // For a new task, the trigger page is the first page, so Back is
                            // disabled on arrival.
                            if (!IsModified)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                            }
                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                        } break;
                    case 3://Page Effective Schedule
                        {
                            _CurrentPageIndex = 1;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobName");
                        } break;
                    case 4://Components page
                        {
                            if (!IsModified)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = true;
                            }


                            // Back returns to whichever schedule page Next chose, using the same
                            // _JobTriggerType. A trigger type other than Scheduled or Manual keeps
                            // index 4 and only shows it again.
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

                            SetPageVisible(_CurrentPageIndex);
                        } break;
                    case 5://Limited Data page
                        {
                            _CurrentPageIndex = 4;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        } break;
                    case 6://Folder page
                        {
                            _CurrentPageIndex = 5;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        } break;
                    case 7://Notification page
                        {
                            _CurrentPageIndex = 6;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\"+ LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        } break;
                    case 8://Summary page
                        {
                            _CurrentPageIndex = 7;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");

                            // Leaving the summary swaps the buttons back so that Next is shown and
                            // Finish is hidden.
                            this.SuspendLayout();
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
                        } break;
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// This method will save the job.
        /// </summary>
        protected override void OnFinish()
        {
            // Stays null unless a new task is assigned; it then carries the id the site returned.
            object retVal = null;
            try
            {
                // Modifying an existing task first checks whether it is running, then goes through
                // the site as three requests.
                if (IsModified)
                {

                    #region DETERMINE IF JOB RUNNING
                    //Determine that the job is running before proceeding with modifications
                    if ((_NewJobRecord.ParentComponent as SolsaVelSiteRecord).IsJobRunning(_JobID))
                    {

                        // The translated warning uses '$' as a line separator; each piece is
                        // appended as its own line, so "A$B" becomes two lines.
                        System.Text.StringBuilder SB = new System.Text.StringBuilder();
                        string[] s = LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split(new char[] { '$' });
                        for (int i = 0; i < s.Length; i++)
                        {
                            SB.AppendLine(s[i]);
                        }

                        // OK and Cancel are offered with Cancel as the default button; OK carries
                        // on with the change.
                        System.Windows.Forms.DialogResult retval = System.Windows.Forms.MessageBox.Show(this, SB.ToString(), "",
                            System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button2);

                        // Cancel shows a notice, closes the form and returns, skipping the close
                        // at the end of the method.
                        if (retval == System.Windows.Forms.DialogResult.Cancel)
                        {
                            System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                            this.Close();
                            return;
                        }
                    }
                    #endregion

                    #region CURRENT

                    // The three requests run in order: remove the task from the active jobs,
                    // update its parameters, then re-add it with its trigger details; each carries
                    // the same JobID.
                    System.Collections.Generic.Dictionary<string, object> inParams = new Dictionary<string, object>();
                    inParams.Add("JobID", _JobID);
                    inParams.Add("JobDescription", _NewJobRecord.Job.JobName);

                    object outParams2 = (_NewJobRecord.ParentComponent as SolsaVelSiteRecord).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.JobDeleteFromActiveJobs, inParams, 5);
                    // A request counts as failed only when it returns the string "fail"; Equals on
                    // the literal is false for null or any other object.
                    bool anyFailed = "fail".Equals(outParams2);
                    System.Collections.Generic.Dictionary<string, object> inParams1 = new System.Collections.Generic.Dictionary<string, object>();
                    inParams1.Add("JobID", _JobID);
                    // Called on the parameters before they are placed in the update request, so
                    // whatever it sets on them is sent with them.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((FENROBEX.Server.Common.Jobs.JobParametersBase)_NewJobRecord.Job.JobData);

                    // The update sends null under "JobData" and the parameter object under
                    // "JobParameters".
                    inParams1.Add("JobData", null);
                    inParams1.Add("JobParameters", _NewJobRecord.Job.JobData);

                    outParams2 = (_NewJobRecord.ParentComponent as SolsaVelSiteRecord).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.JobUpdate, inParams1, 5);
                    anyFailed |= "fail".Equals(outParams2);

                    System.Collections.Generic.Dictionary<string, object> inParams3 = new System.Collections.Generic.Dictionary<string, object>();
                    inParams3.Add("JobID", _JobID);
                    // The job itself adds its trigger details to the re-add request.
                    _NewJobRecord.Job.GetTriggerDetails(inParams3);

                    // The task is added back only if it is not running now; if it is still
                    // running, the removal and update results are what get checked below.
                    if (!(_NewJobRecord.ParentComponent as SolsaVelSiteRecord).IsJobRunning(_JobID))
                    {
                        outParams2 = (_NewJobRecord.ParentComponent as SolsaVelSiteRecord).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.JobReAddToActiveJobs, inParams3, 5);
                    }

                    // The result of every call made is checked, and only for the literal
                    // "fail".
                    if (anyFailed || (string)outParams2 == "fail")
                    {
                        System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_Modification"), "", System.Windows.Forms.MessageBoxButtons.OK);
                    }
                    #endregion
                }
                else
                {
                    // New task: the job is handed to its parent site, and nothing is sent when the
                    // parent is not a site record, though the form still closes below.
                    SolsaVelSiteRecord componentSiteRecord = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                    if (componentSiteRecord != null)
                    {
                        // The job is passed as the trigger class matching its TrigType; this
                        // wizard's flow builds a JobScheduleTrigger.
                        if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                        {


                            retVal = componentSiteRecord.AssignJob(_NewJobRecord.Job as JobEventTrigger, FENROBEX.Client.Winform.Utils.ClientMessageType.AddJob);
                        }
                        else
                        {
                            retVal = componentSiteRecord.AssignJob(_NewJobRecord.Job as JobScheduleTrigger, FENROBEX.Client.Winform.Utils.ClientMessageType.AddJob);
                        }

                        // A non-null result is the new task's id, kept in _JobID; null counts as a
                        // failed assignment and leaves _JobID empty.
                        if (retVal != null)
                        {
                            _JobID = retVal.ToString();
                        }
                        else
                        {
                            _JobID = string.Empty;
                        }



                        if (retVal != null)
                        {
                            System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_Success"), "", System.Windows.Forms.MessageBoxButtons.OK);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_Failure"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch
            {
                // Any exception while saving is logged and reported, and the form still closes
                // below.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An unexpected error occurred in Energy task wizard while trying to write summary.", "system");
                System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Every path except the cancelled modification reaches this close.
            this.Close();
        }
        // Override Help button press
        void frmJobPQZIPWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Opens help with the namespace and navigator set in OnLoad, at the "Add Task"
            // keyword.
            System.Windows.Forms.Help.ShowHelp(this, hpTask.HelpNamespace, hpTask.GetHelpNavigator(this), "Add Task");
        }

        /// <summary>
        /// The empty change handlers that follow take no action; the pages' values are read when
        /// OnNext runs.
        /// </summary>
        void pageLimitedData_eNotifyChangeMade(params object[] parameters)
        {
        }

        void namePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        void welcomePage_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageEvents_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageComponents_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {
            try
            {
                // The second parameter is the index of the chosen trigger. Parsing its digits with
                // Enum.Parse gives the member whose underlying value equals it; for example, 2
                // selects the TriggerType member whose value is 2.
                int index = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)(Enum.Parse(typeof(JobBase.TriggerType), index.ToString()));
            }
            catch (ArgumentException)
            {
                // An ArgumentException from the parse shows an error and leaves _JobTriggerType
                // unchanged.
                System.Windows.Forms.MessageBox.Show(this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }

        void pageTemplates_eNotifyChangeMade(params object[] parameters)
        {
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Help provider that OnLoad configures and the Help button handler reads.
        /// </summary>
        private System.Windows.Forms.HelpProvider hpTask;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit dispose, before the base cleans
            // up its own.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmJobEnergyWizard));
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
            this._Images.Images.SetKeyName(0, "wizard_page_background.JPG");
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

        #endregion
    }
}
