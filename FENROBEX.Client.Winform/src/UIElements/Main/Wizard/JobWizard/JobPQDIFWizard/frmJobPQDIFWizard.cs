/*
 * Runs a step-by-step wizard that builds a new PQDIF job or edits an existing one, then submits it
 * to the owning site. InitializePages adds nine pages in a fixed order, and OnNext and OnBack
 * switch on each page's position in _Pages. New jobs open at the trigger page and edited jobs at
 * the name page. Each forward step validates the visible page, copies its values into
 * _NewJobRecord.Job or its JobPQDifParameters data, and picks the next index from _JobTriggerType,
 * which the trigger page sets through its change handler. OnFinish sends update requests for an
 * edited job or assigns a new one, reports the result and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Site;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Logger;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQDIFWizard
{
    public partial class frmJobPQDIFWizard : frmJobWizard
    {
        /// <summary>
        /// Translated once when the instance is created, before any constructor body runs;
        /// OnUILoadLanguage writes lblSmallTitle directly and does not recompute this value. Every
        /// page title is this prefix, a backslash, then the page name, so a prefix P and a page
        /// name T show as P\T.
        /// </summary>
        private string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardJobPQDIF_SmallTitle");
        /// <summary>
        /// Created in InitializeComponent. OnLoad fills in its help namespace, navigator and
        /// keyword, and the help button handler reads the namespace and navigator back from it.
        /// </summary>
        private HelpProvider hpTask;
        #region Constructor
        /// <summary>
        /// Shared setup for the site-record constructor: marks the wizard as producing PQDIF jobs
        /// and wires the help button. No record reaches the base constructor here, so the caller
        /// sets _WizardObject afterwards.
        /// </summary>
        private frmJobPQDIFWizard()
        {
            InitializeComponent();
            _JobEnum = JobType.PQDIF;
            HelpButtonClicked += new CancelEventHandler(frmJobPQDIFWizard_HelpButtonClicked);
        }
        /// <summary>
        /// Opens the wizard for an existing JobRecord. The base constructor receives the record,
        /// and this body only builds the controls and wires the help button.
        /// </summary>
        public frmJobPQDIFWizard(JobRecord job)
            : base(job)
        {
            InitializeComponent();
            HelpButtonClicked += new CancelEventHandler(frmJobPQDIFWizard_HelpButtonClicked);
        }
        /// <summary>
        /// Starts a new job for the given record. It chains to the private constructor for the job
        /// type and help wiring, then stores the record as _WizardObject, which InitializePages
        /// later casts to SolsaVelRecord for the template, component and data pages.
        /// </summary>
        public frmJobPQDIFWizard(SolsaVelRecord siteRecord)
            : this()
        {
            _WizardObject = siteRecord;
        }
        /// <summary>
        /// Starts a new job with its name already chosen and an event-triggered trigger type. The
        /// cast throws unless _WizardObject holds a SolsaVelRecord once the base constructor
        /// returns. The name goes into both the job and _JobName because OnNext case 1 reads
        /// _JobName when it creates a fresh job object.
        /// </summary>
        public frmJobPQDIFWizard(SolsaVelRecord componentRecord, string jobName)
            : base(componentRecord)
        {
            InitializeComponent();
            _NewJobRecord = new JobRecord((SolsaVelRecord)_WizardObject, JobBase.TriggerType.EventTriggered);
            _NewJobRecord.Job.JobName = jobName;
            _JobName = jobName;
            _NewJobRecord.Job.JobEnumType = JobType.PQDIF;
            _JobEnum = JobType.PQDIF;

        }
        #endregion
        #region OnLoad
        /// <summary>
        /// Runs the base load first, then points hpTask at Globals.HelpNamespace with keyword-index
        /// navigation and the Add Task keyword for this form. The help button handler reuses the
        /// namespace and navigator stored here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            hpTask.HelpNamespace = Globals.HelpNamespace;
            hpTask.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");
        }
        #endregion

        /// <summary>
        /// Retranslates the window title and the small title, then has each page in _Pages reload
        /// its own text. The loop covers only the pages _Pages holds at the time of the call, so it
        /// touches no page if it runs before InitializePages.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("WizardJob_Title");
            lblSmallTitle.Text = LanguageManager.Translate("WizardJobPQDIF_SmallTitle");
            for (int i = 0; i < _Pages.Count; i++)
            {
                _Pages[i].LoadLanguage();
            }
        }
        /// <summary>
        /// Builds all nine pages once, in the order whose positions the OnNext and OnBack switches
        /// rely on: 0 name, 1 trigger, 2 manual schedule, 3 effective schedule, 4 templates, 5
        /// components, 6 PQDIF data, 7 notification, 8 summary. Reordering any Add call shifts
        /// those indices and breaks both the navigation and the casts.
        /// </summary>
        protected override void InitializePages()
        {
            ucJobPageJobTypeAndName page1 = new ucJobPageJobTypeAndName();
            ucJobPageJobTrigger page3 = new ucJobPageJobTrigger();
            ucJobPageManualSchedule page4 = new ucJobPageManualSchedule();
            ucJobPageEffectiveSchedule page5 = new ucJobPageEffectiveSchedule();
            ucJobPageTemplate page6 = null;
            ucJobPageJobComponents page7 = null;
            // For a new job the template and component pages are bound to the record the wizard
            // was opened for; for an edited job they are bound to the job's parent component
            // instead.
            if (!_IsModified)
            {
                page6 = new ucJobPageTemplate((SolsaVelRecord)_WizardObject);
                page7 = new ucJobPageJobComponents((SolsaVelRecord)_WizardObject);
            }
            else
            {
                // The as cast gives null when the parent is not a SolsaVelSiteRecord, and both
                // pages then receive a null record.
                SolsaVelSiteRecord siteRecord = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                page6 = new ucJobPageTemplate((SolsaVelRecord)siteRecord);
                page7 = new ucJobPageJobComponents((SolsaVelRecord)siteRecord);
            }
            // The data page is bound to _WizardObject in both modes. For a new job, its
            // PhysicalName is used below to set up the page controls.
            ucJobPagePQDIFData page8 = new ucJobPagePQDIFData();
            page8.Component = (SolsaVelRecord)_WizardObject;
            ucJobPageNotification page9 = new ucJobPageNotification();
            ucJobPagePQDIFSummary page10 = new ucJobPagePQDIFSummary();

            // Seven of the nine pages are subscribed; the manual schedule and notification pages
            // have no handler attached. Of these handlers only pageTrigger_eNotifyChangeMade has a
            // body, and it records the chosen trigger type in _JobTriggerType for OnNext and
            // OnBack.
            page1.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(namePage_eNotifyChangeMade);
            page3.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTrigger_eNotifyChangeMade);
            page6.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageTemplate_eNotifyChangeMade);
            page5.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageEffectiveScheduler_eNotifyChangeMade);
            page7.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageComponents_eNotifyChangeMade);
            page8.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageCOMTRADEdata_eNotifyChangeMade);
            page10.eNotifyChangeMade += new ucWizardPageBase.NotifyChangeMade__delegate(pageSum_eNotifyChangeMade);


            // The order of these Add calls fixes the indices used everywhere else in the form.
            _Pages.Add(page1);
            _Pages.Add(page3);

            _Pages.Add(page4);
            _Pages.Add(page5);
            _Pages.Add(page6);
            _Pages.Add(page7);
            _Pages.Add(page8);
            _Pages.Add(page9);
            _Pages.Add(page10);

            // All nine pages fill the same panel on top of each other. The form switches between
            // them by passing an index to SetPageVisible.
            page1.Dock = DockStyle.Fill;
            page3.Dock = DockStyle.Fill;
            page4.Dock = DockStyle.Fill;
            page5.Dock = DockStyle.Fill;
            page6.Dock = DockStyle.Fill;
            page7.Dock = DockStyle.Fill;
            page8.Dock = DockStyle.Fill;
            page9.Dock = DockStyle.Fill;
            page10.Dock = DockStyle.Fill;

            pnlControlFill.Controls.Add(page1);
            pnlControlFill.Controls.Add(page3);
            pnlControlFill.Controls.Add(page4);
            pnlControlFill.Controls.Add(page5);
            pnlControlFill.Controls.Add(page6);
            pnlControlFill.Controls.Add(page7);
            pnlControlFill.Controls.Add(page8);
            pnlControlFill.Controls.Add(page9);
            pnlControlFill.Controls.Add(page10);
            #region Add info into pages for the case of Modify Job
            // Edit mode preloads the pages from the existing job so the user sees its current
            // values. The manual page receives start and end ticks, the scheduled page receives
            // seven values in the order its InitializePage reads them, and an event-triggered job
            // fills neither schedule page.
            if (_IsModified == true)
            {
                page1.LoadData(_NewJobRecord.ParentComponent);
                page1.InitializePage(new object[] { _NewJobRecord.Job.JobName,
                    _NewJobRecord.Job.JobEnumType
                });
                // The trigger page gets the modify flag along with the stored trigger type.
                page3.InitializePage(new object[] { _NewJobRecord.Job.TrigType, IsModified });

                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {
                    _JobTriggerType = JobBase.TriggerType.Manual;

                    // Manual and scheduled jobs are stored as JobScheduleTrigger, which is the
                    // class OnNext case 1 creates for those trigger types, so this cast matches
                    // jobs built by this wizard.
                    JobScheduleTrigger sched = (JobScheduleTrigger)_NewJobRecord.Job;
                    page4.InitializePage(new object[] {sched.EffectiveStartDateTime, 
                        sched.EffectiveEndDateTime});

                }
                else if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                {

                    JobScheduleTrigger sched = (JobScheduleTrigger)_NewJobRecord.Job;
                    page5.InitializePage(new object[] { sched.EffectiveOccurenceType, 
                        sched.EffectiveStartDateTime, 
                        sched.EffectiveEndDateTime,
                        sched.EffectSchedule,
                        sched.EffectiveStartWeekDay,
                        sched.EffectiveEndWeekDay,
                        sched.EffectiveMonthStartingDay});

                }

                page6.LoadData();
                // Scheduled and manual jobs keep their templates inside JobPQDifParameters, filled
                // by OnNext case 6, while event-triggered jobs use Job.Templates directly. The
                // JobData cast throws if the data is of another type.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled ||
                    _NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {
                    page6.InitializePage(new object[] { ((JobPQDifParameters)_NewJobRecord.Job.JobData).Templates});
                }
                else
                {
                    page6.InitializePage(new object[] { _NewJobRecord.Job.Templates });
                }

                // The data and notification pages both receive the same JobData object, and each
                // reads its own part of it.
                page7.InitializePage(new object[] { _NewJobRecord.Job.SelectedComponents });
                page8.InitializePage(new object[] { _NewJobRecord.Job.JobData });
                page9.InitializePage(new object[] { _NewJobRecord.Job.JobData });

            }
            else
            {
                // A new job only sets up the data page controls from the bound component's
                // physical name; the other pages start without preloaded values.
                page8.SetPageControls(page8.Component.PhysicalName);
            }
            #endregion
            // An edited job starts on the name page so it can be renamed, while a new job starts
            // on the trigger page and never reaches index 0.
            if (IsModified == true)
                _CurrentPageIndex = 0;
            else
                _CurrentPageIndex = 1;
            //Jump to Page 2 since first page doesn't interest user.
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

            SetPageVisible(_CurrentPageIndex);
        }

        /// <summary>
        /// Advances one step: validates the current page, copies its values into _NewJobRecord,
        /// chooses the next index and updates the title for it. Any exception in a step shows an
        /// error box and closes the wizard, and nothing is sent to the site.
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                //first validate what's in the current page.
                if (_Pages[_CurrentPageIndex].ValidateData() == false)
                {
                    //The msgbox should be inside the ValidateData
                    return;
                }

                // Each case handles the page being left, identified by its position in _Pages.
                switch (_CurrentPageIndex)
                {
                    case 0:
                        //in case it was disabled.
                        cmdBack.Enabled = true;
                        // Name page, reachable only when editing because new jobs start at index
                        // 1. It stores the name in both the job and _JobName, then moves to the
                        // trigger page.
                        cmdBottomBack.Enabled = true;

                        ucJobPageJobTypeAndName name =
                            (ucJobPageJobTypeAndName)(_Pages[_CurrentPageIndex]);
                        _NewJobRecord.Job.JobName = name.JobName;
                        _JobName = name.JobName;
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                        break;

                    //Job Type Selection
                    case 1:
                        //in case it was disabled.
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;

                        // _JobTriggerType comes from pageTrigger_eNotifyChangeMade. For a new job,
                        // the job object is rebuilt here each time the user leaves this page, so
                        // its class matches the chosen trigger, and any values entered on later
                        // pages before a trigger change are replaced along with the old object.
                        JobBase.TriggerType type = _JobTriggerType;
                        if (IsModified == false)
                        {
                            // Scheduled and manual triggers need a JobScheduleTrigger, which cases
                            // 2 and 3 and OnFinish cast to. Any other value, event-triggered
                            // included, gets a JobEventTrigger.
                            if (type == JobBase.TriggerType.Scheduled ||
                                type == JobBase.TriggerType.Manual)
                            {
                                _NewJobRecord.Job = new JobScheduleTrigger();
                                _NewJobRecord.Job.JobEnumType = _JobEnum;
                                _NewJobRecord.Job.JobName = _JobName;
                                _NewJobRecord.Job.TrigType = type;

                            }
                            else
                            {
                                _NewJobRecord.Job = new JobEventTrigger();
                                _NewJobRecord.Job.JobEnumType = _JobEnum;
                                _NewJobRecord.Job.JobName = _JobName;
                                _NewJobRecord.Job.TrigType = type;
                            }
                        }
                        // An edited job keeps its existing job object and only takes the name.
                        _NewJobRecord.Job.JobName = _JobName;

                        // The data page sits five positions after this one, at index 6, and is
                        // primed with the job name as its Prefix value.
                        Dictionary<string, string> dicPage9Params = new Dictionary<string, string>();
                        dicPage9Params.Add("Prefix", _JobName);

                        ucJobPagePQDIFData page9 = (ucJobPagePQDIFData)_Pages[_CurrentPageIndex + 5];

                        //Initializing with _NewJobRecord's (above) prefix value
                        page9.InitializePage(new object[] { dicPage9Params });

                        // Scheduled goes to index 3 and Manual to index 2. Any other trigger skips
                        // both schedule pages and goes straight to the templates at index 4,
                        // loading the template list only for a new job.
                        if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                        {
                            type = JobBase.TriggerType.Scheduled;
                            _CurrentPageIndex = 3;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        }
                        else if (_JobTriggerType == JobBase.TriggerType.Manual)
                        {
                            type = JobBase.TriggerType.Manual;
                            _CurrentPageIndex = 2;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        }
                        else
                        {
                            type = JobBase.TriggerType.EventTriggered;
                            _CurrentPageIndex = 4;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                            if (!IsModified)
                            {
                                ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                            }
                        }
                        SetPageVisible(_CurrentPageIndex);
                        break;
                    
                    case 2:
                        // Manual schedule: copies the chosen start and end as tick counts and
                        // marks the schedule Simple. Rebuilding each DateTime from its Ticks keeps
                        // the same tick value, so the stored numbers equal the page's values.
                        ucJobPageManualSchedule pageManual = (ucJobPageManualSchedule)(_Pages[_CurrentPageIndex]);
                        JobScheduleTrigger schedTrig = (JobScheduleTrigger)_NewJobRecord.Job;

                        schedTrig.EffectiveOccurenceType = pageManual.EffectiveOccurenceType;
                        DateTime startDate = pageManual.StartDateAndTime;
                        DateTime newStarDate = new DateTime(startDate.Ticks);
                        DateTime newEndDate = new DateTime(pageManual.EndDateAndTime.Ticks);

                        schedTrig.EffectiveStartDateTime = newStarDate.Ticks;
                        schedTrig.EffectiveEndDateTime = newEndDate.Ticks;
                        schedTrig.SchType = JobScheduleTrigger.ScheduleType.Simple;
                        // Both schedule cases and the event path in case 1 meet at the templates
                        // page. An edited job keeps the templates that InitializePages preloaded
                        // instead of reloading the list.
                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        if (!IsModified)
                        {
                            ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                        }
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                        break;

                    case 3:
                        // StartTime and EndTime arrive as tick counts of a time of day and are
                        // stored unchanged, so 09:30 arrives and is saved as 342,000,000,000
                        // ticks.
                        ucJobPageEffectiveSchedule page5 = 
                            (ucJobPageEffectiveSchedule)(_Pages[_CurrentPageIndex]);
                        JobScheduleTrigger trigger = (JobScheduleTrigger)_NewJobRecord.Job;

                        trigger.EffectiveOccurenceType = page5.EffectiveOccurenceType;

                        // Daily writes start and end times. Weekly also writes the start and end
                        // weekdays into both the original and effective fields. Monthly writes
                        // only a start time and the starting day of the month, leaving the end
                        // time as it was. Any other occurrence type sets only
                        // EffectiveOccurenceType and leaves SchType unchanged.
                        switch (page5.EffectiveOccurenceType)
                        {
                            case ucRecurrenceBase.OccurrenceType.Daily:
                                TimeSpan dailyStartTime = new TimeSpan(page5.StartTime);
                                TimeSpan dailyEndTime = new TimeSpan(page5.EndTime);
                                trigger.EffectiveStartDateTime = dailyStartTime.Ticks;
                                trigger.EffectiveEndDateTime = dailyEndTime.Ticks;
                                trigger.SchType = JobScheduleTrigger.ScheduleType.Daily;;
                                break;

                            case ucRecurrenceBase.OccurrenceType.Weekly:
                                TimeSpan weeklyStartTime = new TimeSpan(page5.StartTime);
                                TimeSpan weeklyEndTime = new TimeSpan(page5.EndTime);
                                int weeklyStartDay = (int)page5.StartDay;
                                int weeklyEndDay = (int)page5.EndDay;

                                trigger.OriginalEffectiveStartWeekDay = weeklyStartDay;
                                trigger.OriginalEffectiveEndWeekDay = weeklyEndDay;
                                trigger.EffectiveStartWeekDay = weeklyStartDay;
                                trigger.EffectiveEndWeekDay = weeklyEndDay;
                                trigger.EffectiveStartDateTime = weeklyStartTime.Ticks;
                                trigger.EffectiveEndDateTime = weeklyEndTime.Ticks;
                                trigger.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                                break;

                            case ucRecurrenceBase.OccurrenceType.Monthly:
                                TimeSpan monthlyStartTime = new TimeSpan(page5.StartTime);
                                int monthlyStartingDay = page5.MonthStartingDay;

                                trigger.OriginalEffectiveMonthStartingDay = monthlyStartingDay;
                                trigger.EffectiveMonthStartingDay = monthlyStartingDay;
                                trigger.EffectiveStartDateTime = monthlyStartTime.Ticks;

                                trigger.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                                break;

                        }
                        
                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        if (!IsModified)
                        {
                            ((ucJobPageTemplate)_Pages[_CurrentPageIndex]).LoadData();
                        }
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                        break;

                    case 4:
                        // The job's template dictionary is cleared and refilled from the page's
                        // selection with the same int keys, so going back and changing the
                        // selection leaves no stale entries.
                        ucJobPageTemplate page6 = 
                            (ucJobPageTemplate)(_Pages[_CurrentPageIndex]);
                        _NewJobRecord.Job.Templates.Clear();
                        foreach (KeyValuePair<int,string> template in page6.SelectedTemplates)
                        {
                            _NewJobRecord.Job.Templates.Add(template.Key,template.Value);
                        }

                        // The component tree is reloaded each time the user arrives from the
                        // templates page.
                        _CurrentPageIndex = 5;
                        SetPageVisible(_CurrentPageIndex);
                        ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;

                    case 5:
                        // The job keeps the selected nodes as given, while
                        // JobPQDifParameters.Components gets one entry per selected node: the full
                        // path from GetSelectedComponentsWithFullPath when one exists, and the
                        // node key otherwise. With a key A mapped to path R/A and a key B with no
                        // path, the list becomes R/A, then B.
                        _NewJobRecord.Job.SelectedComponents.Clear();
                        string root = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetRootComponent();
                        Dictionary<string, string> alias = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).SelectedNodes;
                        Dictionary<string, string> components = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetSelectedComponentsWithFullPath(root);                  
                        foreach (KeyValuePair<string, string> item in alias)
                        {
                            _NewJobRecord.Job.SelectedComponents.Add(item.Key, item.Value);
                        }

                        // JobData is created on the first pass. After that only its component list
                        // is replaced, so values set on later pages survive a return to this page.
                        if (_NewJobRecord.Job.JobData == null)
                        {
                            JobPQDifParameters parameters = new JobPQDifParameters();
                            foreach (string key in alias.Keys.ToList())
                            {
                                if (components.ContainsKey(key))
                                {
                                    parameters.Components.Add(components[key]);
                                   continue;   
                                }
                                parameters.Components.Add(key);
                            }
                            _NewJobRecord.Job.JobData = parameters;
                        }
                        else
                        {
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).Components.Clear();
                            foreach (string key in alias.Keys.ToList())
                            {
                                if (components.ContainsKey(key))
                                {
                                    ((JobPQDifParameters)_NewJobRecord.Job.JobData).Components.Add(components[key]);
                                    continue;
                                }
                                ((JobPQDifParameters)_NewJobRecord.Job.JobData).Components.Add(key);
                            }
                        }
                        
                        _CurrentPageIndex = 6;
                        SetPageVisible(_CurrentPageIndex);
                        // The data context option is enabled only for scheduled and manual jobs.
                        if (_JobTriggerType == JobBase.TriggerType.Scheduled ||
                            _JobTriggerType == JobBase.TriggerType.Manual)
                            ((ucJobPagePQDIFData)_Pages[_CurrentPageIndex]).IsDataContextAvailable = true;
                        else
                            ((ucJobPagePQDIFData)_Pages[_CurrentPageIndex]).IsDataContextAvailable = false;

                        //if the FileNamePrefix isn't set, then set it to the job type.
                        if (String.IsNullOrEmpty(((ucJobPagePQDIFData)_Pages[_CurrentPageIndex]).FileNamePrefix))
                        {
                            ((ucJobPagePQDIFData)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                        }

                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;

                    case 6:
                        // Data page: writes the prefix, data root directory, data context text and
                        // PQView compatibility flag into JobPQDifParameters. In the existing-data
                        // branch, the template list is replaced by the keys of Job.Templates, so
                        // it mirrors the selection made on the templates page.
                        ucJobPagePQDIFData currentPage = (ucJobPagePQDIFData)(_Pages[_CurrentPageIndex]);
                        if (null == _NewJobRecord.Job.JobData)
                        {
                            JobPQDifParameters jobData = new JobPQDifParameters();
                            jobData.Prefix = currentPage.FileNamePrefix;
                            jobData.DataRootDirectory = currentPage.DataRootDirectory;
                            jobData.DataContext = currentPage.ReportDataContext.ToString();
                            jobData.PQViewCompatibility = currentPage.EnablePQViewCompatability;
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled ||
                                _JobTriggerType == JobBase.TriggerType.Manual)
                            {
                                jobData.Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                            }
                            _NewJobRecord.Job.JobData = jobData;
                        }
                        else
                        {
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).Prefix = currentPage.FileNamePrefix;

                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).DataContext = currentPage.ReportDataContext.ToString();
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).PQViewCompatibility = currentPage.EnablePQViewCompatability;
                            if (((JobPQDifParameters)_NewJobRecord.Job.JobData).Templates.Count > 0)
                            {
                                ((JobPQDifParameters)_NewJobRecord.Job.JobData).Templates.Clear();
                            }
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).DataRootDirectory = currentPage.DataRootDirectory;

                        }
                        _CurrentPageIndex = 7;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");

                        break;

                    // Notification page: stores the e-mail, SMS and popup switches and replaces
                    // the address and phone lists with the page's current ones, so revisiting the
                    // page does not duplicate entries.
                    case 7:
                        //transfer data from page we came from
                        //navigate to the next page
                        ucJobPageNotification notifPage =
                        (ucJobPageNotification)_Pages[_CurrentPageIndex];
                        bool emailEnabled = notifPage.IsEmailEnabled;
                        bool smsEnabled = notifPage.IsSMSEnabled;
                        bool popupEnabled = notifPage.IsPopupEnabled;
                        if (null == _NewJobRecord.Job.JobData)
                        {
                            JobPQDifParameters jobData = new JobPQDifParameters();
                            jobData.MailAddresses.AddRange(notifPage.Emails);
                            jobData.SMSPhones.AddRange(notifPage.Phones);
                            jobData.isMail = emailEnabled;
                            jobData.isSMS = smsEnabled;
                            jobData.isPopup = popupEnabled;
                            _NewJobRecord.Job.JobData = jobData;
                        }
                        else
                        {
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).isMail = emailEnabled;
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).isSMS = smsEnabled;
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).isPopup = popupEnabled;
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).MailAddresses.Clear();
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).SMSPhones.Clear();
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).MailAddresses
                                .AddRange(notifPage.Emails);
                            ((JobPQDifParameters)_NewJobRecord.Job.JobData).SMSPhones
                                    .AddRange(notifPage.Phones);
                        }

                        //go to summary page
                        _CurrentPageIndex = 8;
                        // The summary page receives the whole record once it becomes visible.
                        SetPageVisible(_CurrentPageIndex);
                        ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");
                        
                        // Finish is swapped in for Next within one suspended layout pass, so both
                        // buttons change together.
                        this.SuspendLayout();
                        try
                        {
                            cmdFinish.Visible = true;
                            cmdFinish.BringToFront();
                            cmdNext.Visible = false;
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
                // Any exception while leaving a page ends the wizard without submitting the job.
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"),
                   "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }
        }
        /// <summary>
        /// Steps one page back along the routes OnNext takes. The Back buttons are disabled when
        /// the user lands on the first page of the current mode: index 0 when editing, index 1 for
        /// a new job. No data is copied back, so values already written to _NewJobRecord stay until
        /// the page is left forward again.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                switch (_CurrentPageIndex)
                {
                    // A new job has no earlier page than the trigger page, so this case acts only
                    // when editing.
                    case 1:
                        if (IsModified)
                        {
                            cmdBack.Enabled = false;
                            cmdBottomBack.Enabled = false;
                            _CurrentPageIndex = 0;
                            SetPageVisible(_CurrentPageIndex);
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobName");
                        }
                        break;
                    case 2:
                        if (!IsModified)
                        {
                            cmdBack.Enabled = false;
                            cmdBottomBack.Enabled = false;
                        }
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                        break;

                    case 3:
                        if (!IsModified)
                        {
                            cmdBack.Enabled = false;
                            cmdBottomBack.Enabled = false;
                        }
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");                        

                        break;
                    // The templates page returns to whichever page led to it, using the trigger
                    // type recorded by the trigger page.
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
                            if (!IsModified)
                            {
                                cmdBack.Enabled = false;
                                cmdBottomBack.Enabled = false;
                            }
                            _CurrentPageIndex = 1;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");
                        }
                        SetPageVisible(_CurrentPageIndex);
                        break;

                    case 5:
                            _CurrentPageIndex = 4;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTemplates");
                            SetPageVisible(_CurrentPageIndex);
                            break;

                    case 6:
                        _CurrentPageIndex = 5;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;

                    case 7:
                        _CurrentPageIndex = 6;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;

                    // Leaving the summary restores Next and hides Finish, undoing the swap made in
                    // OnNext case 7.
                    case 8:
                        _CurrentPageIndex = 7;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        this.SuspendLayout();
                        try
                        {
                            cmdNext.BringToFront();
                            cmdNext.Visible = true;
                            cmdFinish.Visible = false;
                        }
                        finally { this.ResumeLayout(); }

                        break;
                }
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"),
                    String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }

        }
        /// <summary>
        /// Every path ends with Close. The cancel path calls it and returns early, and all others
        /// reach the final call, including after an exception.
        /// </summary>
        protected override void OnFinish()
        {
            object assignmentResults = null;
            try
            {
                // When editing, the site is asked first whether the job is running. The warning
                // text is split at each $ into separate lines, and Cancel is the default button,
                // so pressing Enter abandons the change.
                if (IsModified)
                {
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        StringBuilder errorMesg = new StringBuilder();
                        string[] pieces =
                            LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split('$');
                        for (int i = 0; i < pieces.Length; i++)
                        {
                            errorMesg.AppendLine(pieces[i]);
                        }
                        DialogResult  result =
                            MessageBox.Show(this,
                                          errorMesg.ToString(),
                                          string.Empty,
                                          MessageBoxButtons.OKCancel,
                                          MessageBoxIcon.Warning,
                                          MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.Cancel)
                        {
                            MessageBox.Show(this,
                                         LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"),
                                         string.Empty,
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Warning);
                            this.Close();
                            return;
                        }
                    }

                    // Three separate requests follow, each with 5 as its last argument: the
                    // description, then the parameters, then the trigger. A "fail" reply from
                    // either of the first two is kept in earlierFailed because each later request
                    // overwrites assignmentResults.
                    Dictionary<string,object> inputParam = new Dictionary<string,object>();
                    inputParam.Add("JobID",_JobID);
                    inputParam.Add("JobDescription", _NewJobRecord.Job.JobName);
                    assignmentResults = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).
                        RequestOperation(OperationRequestType.UpdateJobDescription, inputParam, 5);
                    bool earlierFailed = "fail".Equals(assignmentResults);
                   
                    inputParam.Clear();
                    inputParam.Add("JobID", _JobID);
                    // GetEffectiveSchedulingDetails runs on the JobData before it is sent. JobData
                    // itself goes as null, and the parameters go under JobParameters.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((JobPQDifParameters)_NewJobRecord.Job.JobData);
                    inputParam.Add("JobData", null);
                    inputParam.Add("JobParameters", _NewJobRecord.Job.JobData);
                    assignmentResults = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).
                        RequestOperation(OperationRequestType.UpdateJobParams,inputParam , 5);
                    earlierFailed |= "fail".Equals(assignmentResults);
                    inputParam.Clear();
                    inputParam.Add("JobID", _JobID);
                    _NewJobRecord.Job.GetTriggerDetails(inputParam);
                    // The running check is repeated here, and the trigger update is sent only if
                    // the job is not running now. When it is skipped, assignmentResults keeps the
                    // parameter request's reply.
                    if (!((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        assignmentResults = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).
                        RequestOperation(OperationRequestType.UpdateJobTrigger, inputParam, 5);
                    }
                    
                    // assignmentResults holds the result of the last request that ran, and
                    // earlierFailed records a "fail" from the earlier requests. Only the string
                    // "fail" is shown as a failure, and any other value counts as success.
                    // The cast throws if the result is not a string, and the catch below handles
                    // that.
                    if (earlierFailed || (string)assignmentResults == "fail")
                    {
                        MessageBox.Show(this,
                                         LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"),
                                         string.Empty,
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(this,
                                        LanguageManager.Translate("WizardJob_Modification"),
                                        string.Empty,
                                        MessageBoxButtons.OK);
                    }
                }
                else
                {
                    // For a new job, nothing is sent and no message appears when the parent is not
                    // a SolsaVelSiteRecord; the form still closes.
                    SolsaVelSiteRecord site = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                    if (site != null)
                    {
                        // The job is cast to the trigger class that OnNext case 1 created for its
                        // trigger type, and 30 is passed as the last argument. A non-null reply
                        // becomes _JobID through ToString and is reported as success; a null reply
                        // leaves _JobID empty and is reported as failure.
                        if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                        {
                            assignmentResults = site.AssignJob((JobEventTrigger)_NewJobRecord.Job, 30);
                        }
                        else
                        {
                            assignmentResults = site.AssignJob((JobScheduleTrigger)_NewJobRecord.Job, 30);
                        }
                        if (assignmentResults != null)
                        {
                            _JobID = assignmentResults.ToString();
                        }
                        else
                        {
                            _JobID = string.Empty;
                        }
                        if (assignmentResults != null)
                        {
                            MessageBox.Show(this,
                            LanguageManager.Translate("WizardJob_Success"),
                            string.Empty,
                            MessageBoxButtons.OK);
                        }
                        else
                        {
                            MessageBox.Show(this,
                                        LanguageManager.Translate("WizardJob_Failure"),
                                        string.Empty,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        }

                    }
                }
                
            }
            catch
            {
                // Failures are logged as fatal before the error box, and the form then closes
                // below like every other path.
                Globals.Log.Report(LogType.Fatal, "An unexpected error occurred in the PQDIF wizard.", "system");
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"),
                   String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Close();

        }
        #region HelpButtonMethods
        /// <summary>
        /// Opens the help file set up in OnLoad, using the navigator registered for this form and
        /// the Add Task keyword.
        /// </summary>
        private void frmJobPQDIFWizard_HelpButtonClicked(object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            Help.ShowHelp(this, hpTask.HelpNamespace,
                    hpTask.GetHelpNavigator(this), "Add Task");
        }
        #endregion

        #region eNotifyChangeMade handlers

        /// <summary>
        /// The empty handlers accept notifications from their pages but change nothing in the
        /// wizard.
        /// </summary>
        void pageTemplate_eNotifyChangeMade(params object[] parameters)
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
        void pageCOMTRADEdata_eNotifyChangeMade(params object[] parameters)
        {
        }
        void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }
        void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }
        /// <summary>
        /// The trigger page passes its choice as an int in parameters[1], which is converted
        /// through its decimal string. Enum.Parse accepts any numeric string, so a number with no
        /// named TriggerType still becomes a value, and OnNext case 1 then sends it down the
        /// event-trigger route.
        /// </summary>
        void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {
            try
            {
                int temp = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)Enum.Parse(typeof(JobBase.TriggerType), temp.ToString(),false);
            }
            catch (ArgumentException)
            {
                //Handles situation where Trigger Type is something unexpected.
                MessageBox.Show(this,
                    LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"),
                    String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }            
        }
        void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }
        #endregion
    }
}
