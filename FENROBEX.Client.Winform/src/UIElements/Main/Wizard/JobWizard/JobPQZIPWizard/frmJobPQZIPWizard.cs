/*
 * Runs a page-by-page wizard that either builds a new PQZIP job for a component or edits an
 * existing one, then sends the result to the component's site record. InitializePages creates the
 * pages once, and their position in _Pages is the index that OnNext and OnBack switch on. OnNext
 * validates the visible page, copies its values into _NewJobRecord.Job and its JobParametersBase
 * in JobData, then picks the next index. OnBack only moves the index back and restores buttons and
 * titles. The pages share state through _CurrentPageIndex, _JobName and _JobTriggerType, which the
 * trigger page's event keeps current; OnFinish reads the finished record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Jobs;
using DevExpress.XtraEditors;


namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQZIPWizard
{
    public partial class frmJobPQZIPWizard : frmJobWizard
    {
        /// <summary>
        /// Parameterless and private: it loads only the layout, marks the job type as PQZIP and
        /// hooks the help button, with no record or component behind it.
        /// </summary>
        private frmJobPQZIPWizard()
        {
           
            InitializeComponent();

            _JobEnum = JobType.PQZIP;

            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);
        }

        /// <summary>
        /// Edit-mode constructor: the existing job record goes to the base class, and this class
        /// only loads the layout and hooks the help button.
        /// </summary>
        public frmJobPQZIPWizard(JobRecord job)
            : base(job)
        {
            InitializeComponent();

            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);
        }

        /// <summary>
        /// New-job constructor: the component becomes the wizard object through the base class, and
        /// a fresh JobRecord is built around it that starts as event-triggered and carries the
        /// given name and the PQZIP type.
        /// </summary>
        public frmJobPQZIPWizard(SolsaVelRecord componentRecord, string jobName)
            : base(componentRecord)
        {
            InitializeComponent();

            // The cast requires the base class to have stored a SolsaVelRecord as _WizardObject;
            // any other type throws here.
            _NewJobRecord = new JobRecord((SolsaVelRecord)_WizardObject, JobBase.TriggerType.EventTriggered);
            _NewJobRecord.Job.JobName = jobName;
            // The name and type are also kept in _JobName and _JobEnum, because InitializePages
            // and OnNext later replace Job with a new JobScheduleTrigger and copy both values back
            // from these fields.
            _JobName = jobName;

            _NewJobRecord.Job.JobEnumType = JobType.PQZIP;
            _JobEnum = JobType.PQZIP;

            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmJobPQZIPWizard_HelpButtonClicked);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base handler runs first; the help provider is set up after it.
            base.OnLoad(e);

            hpTask.HelpNamespace = Globals.HelpNamespace;
            // F1 on the form looks up the keyword "Add Task" in the keyword index of
            // Globals.HelpNamespace; the help button handler below opens the same target.
            hpTask.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
            hpTask.SetHelpKeyword(this, "Add Task");
        }


       
        protected override void OnUILoadLanguage()
        {
            // Re-translates the form and small titles, then has each page in _Pages reload its own
            // text. Before InitializePages has filled _Pages, the loop has nothing to do and only
            // the form text changes.
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("WizardJob_Title");
            lblSmallTitle.Text = LanguageManager.Translate("WizardJobPQZIP_SmallTitle");
            for (int count = 0; count < _Pages.Count; count++)
            {
                _Pages[count].LoadLanguage();

            }
        }

        /// <summary>
        /// Builds the eight pages in a fixed order that gives their indexes: 0 name, 1 trigger, 2
        /// manual schedule, 3 recurring schedule, 4 components, 5 output path, 6 notification, 7
        /// summary. Every case in OnNext and OnBack, and offsets such as _CurrentPageIndex + 5,
        /// depend on this order, so moving an Add call breaks navigation.
        /// </summary>
        protected override void InitializePages()
        {
            
            ucJobPageJobTypeAndName pageName = new ucJobPageJobTypeAndName();
            ucJobPageJobTrigger pageTrigger = new ucJobPageJobTrigger();
            ucJobPageManualSchedule pageManScheduler = new ucJobPageManualSchedule();
            ucJobPageEffectiveSchedule pageEffectiveScheduler = new ucJobPageEffectiveSchedule();
            ucJobPageJobComponents pageComponents = null;
            // A new job roots the components tree at the wizard object; an edited job roots it at
            // the job's parent component, which the as-cast turns into null when the parent is not
            // a SolsaVelSiteRecord.
            if(!_IsModified)
                pageComponents = new ucJobPageJobComponents((SolsaVelRecord)_WizardObject);
            else 
            {
                SolsaVelSiteRecord site = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                pageComponents = new ucJobPageJobComponents(site);
            }


            ucJobPageOutputPath pagePath = new ucJobPageOutputPath();
            // The output page keeps the component so that, for a new job, SetPageControls below
            // can read its PhysicalName.
            pagePath.Component = (SolsaVelRecord)_WizardObject;

            ucJobPageNotification pageNoti = new ucJobPageNotification();
            ucJobPagePQZIPSummaryPage pageSum = new ucJobPagePQZIPSummaryPage();

            // Of these six subscriptions only the trigger handler does any work: it keeps
            // _JobTriggerType in step with the choice on the trigger page. The other pages are
            // read directly in OnNext.
            pageName.eNotifyChangeMade += namePage_eNotifyChangeMade;
            pageTrigger.eNotifyChangeMade += pageTrigger_eNotifyChangeMade;
            pageEffectiveScheduler.eNotifyChangeMade += pageEffectiveScheduler_eNotifyChangeMade;
            pageComponents.eNotifyChangeMade += pageComponents_eNotifyChangeMade;
            pagePath.eNotifyChangeMade += pageLimitedData_eNotifyChangeMade;
            pageSum.eNotifyChangeMade += pageSum_eNotifyChangeMade;

            // The order of these Add calls fixes each page's index.
            _Pages.Add(pageName);
            _Pages.Add(pageTrigger);
            _Pages.Add(pageManScheduler);
            _Pages.Add(pageEffectiveScheduler);
            _Pages.Add(pageComponents);
            _Pages.Add(pagePath);
            _Pages.Add(pageNoti);
            _Pages.Add(pageSum);

            // All pages fill the same panel and lie on top of one another; SetPageVisible decides
            // which one the user sees.
            pageName.Dock = DockStyle.Fill;
            pageTrigger.Dock = DockStyle.Fill;
            pageManScheduler.Dock = DockStyle.Fill;
            pageEffectiveScheduler.Dock = DockStyle.Fill;
            pageComponents.Dock = DockStyle.Fill;
            pagePath.Dock = DockStyle.Fill;
            pageNoti.Dock = DockStyle.Fill;
            pageSum.Dock = DockStyle.Fill;

            pnlControlFill.Controls.Add(pageName);
            pnlControlFill.Controls.Add(pageTrigger);
            pnlControlFill.Controls.Add(pageManScheduler);
            pnlControlFill.Controls.Add(pageEffectiveScheduler);
            pnlControlFill.Controls.Add(pageComponents);
            pnlControlFill.Controls.Add(pagePath);
            pnlControlFill.Controls.Add(pageNoti);
            pnlControlFill.Controls.Add(pageSum);



            // When editing, each page is filled from the stored job so the user starts from the
            // saved values.
            if (_IsModified)
            {
                lblSmallTitle.Text = LanguageManager.Translate("WizardJob_SmallTitle_ModifyJob");
                pageName.LoadData(_NewJobRecord.ParentComponent);
                pageName.InitializePage(new object[] { _NewJobRecord.Job.JobName, _NewJobRecord.Job.JobEnumType });
                pageTrigger.InitializePage(new Object[] { _NewJobRecord.Job.TrigType, IsModified });

                // Only the schedule page that matches the stored trigger is filled; an
                // event-triggered job fills neither. Both branches cast the stored job to
                // JobScheduleTrigger, which throws if it is another type, and InitializePages has
                // no catch of its own.
                if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Manual)
                {

                    _JobTriggerType = JobBase.TriggerType.Manual;
                    JobScheduleTrigger jst = (JobScheduleTrigger)_NewJobRecord.Job;//This is for populating data once we have modify the job
                    pageManScheduler.InitializePage(new object[] { jst.EffectiveStartDateTime, jst.EffectiveEndDateTime });
                   
                }
                else if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                {
                    _NewJobRecord.Job.TrigType = JobBase.TriggerType.Scheduled;
                    _JobTriggerType = JobBase.TriggerType.Scheduled;
                    JobScheduleTrigger jst = (JobScheduleTrigger)_NewJobRecord.Job;//This is for populating data once we have modify the job
                    pageEffectiveScheduler.InitializePage(new object[] { jst.EffectiveOccurenceType, jst.EffectiveStartDateTime, jst.EffectiveEndDateTime, jst.EffectSchedule, jst.EffectiveStartWeekDay, jst.EffectiveEndWeekDay, jst.EffectiveMonthStartingDay });
                }
                // The components, output and notification pages are filled whatever the trigger
                // type; the output and notification pages receive the same JobData object.
                pageComponents.InitializePage(new object[] { _NewJobRecord.Job.SelectedComponents });
                pagePath.InitializePage(new object[] { _NewJobRecord.Job.JobData });
                pageNoti.InitializePage(new object[] { _NewJobRecord.Job.JobData });

            }
            else
            {//Remember this is the initial settings for the new wizard for deafult data file,We need to repopulate the same if the user selects manual Job
                // A new job starts with the trigger page preset to Manual and the true flag passed
                // with it. Job is replaced with an empty JobScheduleTrigger carrying the saved
                // type and name; OnNext replaces it once more, using _JobTriggerType, when the
                // user leaves the trigger page.
                pageTrigger.InitializePage(new Object[] { JobBase.TriggerType.Manual, true });
                _NewJobRecord.Job = new JobScheduleTrigger();
                _NewJobRecord.Job.JobEnumType = _JobEnum;
                _NewJobRecord.Job.JobName = _JobName;
                _NewJobRecord.Job.TrigType = JobBase.TriggerType.Scheduled;
                // The output location starts from the component's PhysicalName.
                pagePath.SetPageControls(pagePath.Component.PhysicalName);
            }



            // Editing starts on the name page (0). A new job starts on the trigger page (1)
            // because its name was already passed to the constructor.
            _CurrentPageIndex = (IsModified) ? 0 : 1;
            // In both modes this replaces the caption set above, including the modify-job caption.
            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobTriggerType");

            SetPageVisible(_CurrentPageIndex);
           
        }
        
        /// <summary>
        /// The current page is left only when its ValidateData passes. Each case then copies that
        /// page's values into the job and sets the next index, caption and visible page. Any
        /// exception during a step shows a generic error and closes the whole wizard, and the
        /// half-built record is not sent anywhere.
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                // When validation fails, the method returns with the index unchanged, so the same
                // page stays visible.
                if (!_Pages[_CurrentPageIndex].ValidateData())
                {
                    return;
                }

                switch (_CurrentPageIndex)
                {
                    case 0:
                        // After page 0 there is a page to return to, so both Back buttons are
                        // enabled.
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;
                        ucJobPageJobTypeAndName pageName = (ucJobPageJobTypeAndName)_Pages[_CurrentPageIndex];
                        _NewJobRecord.Job.JobName = pageName.JobName;
                        _JobName = pageName.JobName;
                        // The job name becomes the default file prefix on the output page at index
                        // 0 + 5 = 5. A new dictionary is built on each pass, so adding "Prefix"
                        // never meets a duplicate key.
                        Dictionary<string, string> tempDicti = new Dictionary<string, string>();
                        tempDicti.Add("Prefix", _JobName);
                        ((ucJobPageOutputPath)_Pages[_CurrentPageIndex + 5]).InitializePage(new object[] { tempDicti });
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        break;

                    case 1:
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;
                        JobBase.TriggerType TrigType = _JobTriggerType;
                        // For a new job, Job is rebuilt from scratch with the chosen trigger type,
                        // which drops any schedule values set on an earlier pass. When editing,
                        // the stored object is kept, so its saved values survive.
                        if (!IsModified)
                        {
                            _NewJobRecord.Job = new JobScheduleTrigger();
                            _NewJobRecord.Job.JobEnumType = _JobEnum;
                            _NewJobRecord.Job.JobName = _JobName;
                            _NewJobRecord.Job.TrigType = TrigType;
                        }

                        _NewJobRecord.Job.JobName = _JobName;

                        // Scheduled leads to the recurring page (3). Any other value, Manual or
                        // EventTriggered, leads to the manual page (2).
                        if (_JobTriggerType == JobBase.TriggerType.Scheduled)
                        {
                            _CurrentPageIndex = 3;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        }
                        else
                        {
                            _CurrentPageIndex = 2;
                            lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobEffectiveSchedule");
                        }

                        SetPageVisible(_CurrentPageIndex);
                        break;
                    case 2:
                        // A manual schedule stores its full start and end date-times as tick
                        // counts (100-nanosecond steps since 0001-01-01). The cast requires Job to
                        // be a JobScheduleTrigger, which case 1 or the stored record provides.
                        ucJobPageManualSchedule pageMScheduler = (ucJobPageManualSchedule)_Pages[_CurrentPageIndex];
                        JobScheduleTrigger scheduleTrigger1 = (JobScheduleTrigger)_NewJobRecord.Job;
                        (scheduleTrigger1).EffectiveOccurenceType = pageMScheduler.EffectiveOccurenceType;
                        DateTime currentDate = pageMScheduler.StartDateAndTime;
                        // new DateTime(ticks) rebuilds the value from its ticks with Kind
                        // Unspecified; only Ticks is stored, so the number passes through
                        // unchanged.
                        DateTime startDate = new DateTime(currentDate.Ticks);
                        DateTime endDate = new DateTime(pageMScheduler.EndDateAndTime.Ticks);

                        scheduleTrigger1.EffectiveStartDateTime = startDate.Ticks;
                        scheduleTrigger1.EffectiveEndDateTime = endDate.Ticks;
                        // Simple marks a single start-to-end window, unlike the recurring types
                        // set in case 3.
                        scheduleTrigger1.SchType = JobScheduleTrigger.ScheduleType.Simple;

                        // The manual branch skips page 3 and goes straight to components. LoadData
                        // refreshes the tree every time that page is entered.
                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;

                    case 3:
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;
                        ucJobPageEffectiveSchedule pageEScheduler = (ucJobPageEffectiveSchedule)_Pages[_CurrentPageIndex];
                        JobScheduleTrigger scheduleTrigger = (JobScheduleTrigger)_NewJobRecord.Job;
                        ((JobScheduleTrigger)_NewJobRecord.Job).EffectiveOccurenceType = pageEScheduler.EffectiveOccurenceType;
                        // A recurring schedule stores only a time of day, as the ticks of a
                        // TimeSpan. A StartTime of 9 hours, for example, is 9 × 36,000,000,000 =
                        // 324,000,000,000 ticks. An occurrence type other than the three cases
                        // below changes nothing but EffectiveOccurenceType.
                        switch (((ucJobPageEffectiveSchedule)_Pages[_CurrentPageIndex]).EffectiveOccurenceType)
                        {
                            case ucRecurrenceBase.OccurrenceType.Daily:


                                // new TimeSpan(ticks).Ticks gives back the same number, so the
                                // page's values are stored as they are.
                                TimeSpan tsDaily = new TimeSpan(pageEScheduler.StartTime);
                                TimeSpan teDaily = new TimeSpan(pageEScheduler.EndTime);

                                scheduleTrigger.EffectiveStartDateTime = tsDaily.Ticks;
                                scheduleTrigger.EffectiveEndDateTime = teDaily.Ticks;
                                scheduleTrigger.SchType = JobScheduleTrigger.ScheduleType.Daily;
                                break;

                            case ucRecurrenceBase.OccurrenceType.Weekly:
                                TimeSpan tsWeek = new TimeSpan(pageEScheduler.StartTime);
                                TimeSpan teWeek = new TimeSpan(pageEScheduler.EndTime);
                                // The week days are cast from their enum to int and written to
                                // both the Original and the Effective fields, so both pairs start
                                // out equal.
                                int StartDay = (int)pageEScheduler.StartDay;
                                int EndDay = (int)pageEScheduler.EndDay;
                                scheduleTrigger.OriginalEffectiveStartWeekDay = StartDay;
                                scheduleTrigger.OriginalEffectiveEndWeekDay = EndDay;
                                scheduleTrigger.EffectiveStartWeekDay = StartDay;
                                scheduleTrigger.EffectiveEndWeekDay = EndDay;
                                scheduleTrigger.EffectiveStartDateTime = tsWeek.Ticks;
                                scheduleTrigger.EffectiveEndDateTime = teWeek.Ticks;
                                scheduleTrigger.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                                break;

                            case ucRecurrenceBase.OccurrenceType.Monthly:
                                TimeSpan tsMonth = new TimeSpan(pageEScheduler.StartTime);
                                // Monthly stores only the start time and the starting day of the
                                // month; no end time is written, so any end value from an earlier
                                // pass is left in place.
                                int monthStartDay = pageEScheduler.MonthStartingDay;
                                scheduleTrigger.OriginalEffectiveMonthStartingDay = monthStartDay;
                                scheduleTrigger.EffectiveMonthStartingDay = monthStartDay;
                                scheduleTrigger.EffectiveStartDateTime = tsMonth.Ticks;
                                scheduleTrigger.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                                break;

                        }

                        // The prefix on the output page at index 3 + 2 = 5 is refreshed from the
                        // current name. The manual branch in case 2 does not do this, so there
                        // page 5 keeps the prefix from case 0 or InitializePages.
                        Dictionary<string, string> tempMDicti = new Dictionary<string, string>();
                        tempMDicti.Add("Prefix", _JobName);
                        ((ucJobPageOutputPath)_Pages[_CurrentPageIndex + 2]).InitializePage(new object[] { tempMDicti });

                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).LoadData();
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;
                    case 4:
                        // SelectedComponents is emptied before it is refilled from the tree's
                        // selected nodes, so going back and forward does not pile up entries.
                        _NewJobRecord.Job.SelectedComponents.Clear();
                        String root = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetRootComponent();
                        Dictionary<string, string> dict = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).SelectedNodes;
                        Dictionary<string, string> dicitem = ((ucJobPageJobComponents)_Pages[_CurrentPageIndex]).GetSelectedComponentsWithFullPath(root);
                        foreach (KeyValuePair<string, string> pair in dict)
                        {
                            _NewJobRecord.Job.SelectedComponents.Add(pair.Key, pair.Value);
                        } 
                        // The component list in JobData uses the full path for any key that has
                        // one in dicitem and the bare key for any key that does not. A missing
                        // JobData gets a new JobParametersBase holding only this list. An existing
                        // JobData has only its Components emptied and refilled, so its prefix,
                        // templates and notification settings stay.
                        if (_NewJobRecord.Job.JobData == null)
                        {
                            JobParametersBase par = new JobParametersBase();
                            List<string> keyList = dict.Keys.ToList();
                            foreach (string component in keyList)
                            {
                                if (dicitem.ContainsKey(component))
                                    par.Components.Add(dicitem[component]);
                                else
                                    par.Components.Add(component);
                            }
                            _NewJobRecord.Job.JobData = par;
                        }
                        else
                        {
                            ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Clear();
                            List<string> keyList = dict.Keys.ToList();
                            foreach (string component in keyList)
                            {
                                if (dicitem.ContainsKey(component))
                                    ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Add(dicitem[component]);
                                else
                                    ((JobParametersBase)_NewJobRecord.Job.JobData).Components.Add(component);
                            }

                        }

                        _CurrentPageIndex = 5;
                        SetPageVisible(_CurrentPageIndex);
                        // An empty prefix falls back to the job type's enum name, which for
                        // JobType.PQZIP is "PQZIP".
                        if (string.IsNullOrEmpty(((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix))
                        {
                            ((ucJobPageOutputPath)_Pages[_CurrentPageIndex]).FileNamePrefix = _JobEnum.ToString();
                        }
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;
                    case 5:
                        // The output page supplies the prefix, the data root directory and the
                        // templates, which are the keys of Job.Templates. A newly created JobData
                        // gets templates only for a Scheduled or Manual trigger. An existing
                        // JobData always gets its templates cleared and copied again.
                        ucJobPageOutputPath pageOutput = ((ucJobPageOutputPath)_Pages[_CurrentPageIndex]);
                        if (_NewJobRecord.Job.JobData == null)
                        {
                            JobParametersBase par = new JobParametersBase();
                            par.Prefix = pageOutput.FileNamePrefix;
                            par.DataRootDirectory = pageOutput.DataRootDirectory;
                            if (_JobTriggerType == JobBase.TriggerType.Scheduled || _JobTriggerType == JobBase.TriggerType.Manual)
                                par.Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                            _NewJobRecord.Job.JobData = par;
                        }
                        else
                        {
                            ((JobParametersBase)_NewJobRecord.Job.JobData).Prefix = pageOutput.FileNamePrefix;
                            // Clearing first stops the template list from growing each time this
                            // step is repeated.
                            if (((JobParametersBase)_NewJobRecord.Job.JobData).Templates.Count > 0)
                            {
                                ((JobParametersBase)_NewJobRecord.Job.JobData).Templates.Clear();
                            }
                            ((JobParametersBase)_NewJobRecord.Job.JobData).Templates.AddRange(_NewJobRecord.Job.Templates.Keys);
                            ((JobParametersBase)_NewJobRecord.Job.JobData).DataRootDirectory = pageOutput.DataRootDirectory;
                        }
                        _CurrentPageIndex = 6;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        break;
                    case 6:
                        // The notification flags are copied as they are. In an existing JobData
                        // the mail and phone lists are emptied before the page's entries are
                        // added, so repeating the step replaces them.
                        ucJobPageNotification pageNoti = (ucJobPageNotification)_Pages[_CurrentPageIndex];
                        Boolean isMail = pageNoti.IsEmailEnabled;
                        Boolean isMSS = pageNoti.IsSMSEnabled;
                        Boolean isUIPop = pageNoti.IsPopupEnabled;
                        if (_NewJobRecord.Job.JobData == null)
                        {
                            JobParametersBase par = new JobParametersBase();
                            par.MailAddresses.AddRange(pageNoti.Emails);
                            par.SMSPhones.AddRange(pageNoti.Phones);
                            par.isMail = isMail; par.isSMS = isMSS; par.isPopup = isUIPop;
                            _NewJobRecord.Job.JobData = par;
                        }
                        else
                        {
                            ((JobParametersBase)_NewJobRecord.Job.JobData).isMail = isMail; ((JobParametersBase)_NewJobRecord.Job.JobData).isSMS = isMSS; ((JobParametersBase)_NewJobRecord.Job.JobData).isPopup = isUIPop;
                            ((JobParametersBase)_NewJobRecord.Job.JobData).MailAddresses.Clear();
                            ((JobParametersBase)_NewJobRecord.Job.JobData).SMSPhones.Clear();
                            ((JobParametersBase)_NewJobRecord.Job.JobData).MailAddresses.AddRange(pageNoti.Emails);
                            ((JobParametersBase)_NewJobRecord.Job.JobData).SMSPhones.AddRange(pageNoti.Phones);
                        }
                       
                        // The summary is printed from the record as it stands after every earlier
                        // step has written into it.
                        _CurrentPageIndex = 7;
                        SetPageVisible(_CurrentPageIndex);
                        ((ucJobSummaryPage)_Pages[_CurrentPageIndex]).PrintSummary(_NewJobRecord);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobSummary");
                        // The button swap happens between SuspendLayout and ResumeLayout so the
                        // layout is worked out once. The finally block resumes layout even if one
                        // of the button lines throws.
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
                }

            }
            catch
            {

                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }
        
        /// <summary>
        /// Moves back only: no page is validated or read, and whatever the user left on a page
        /// stays there to be read again on Next. There is no case for page 0, so Back does nothing
        /// there. An exception shows the generic error and closes the wizard, as in OnNext.
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                switch (_CurrentPageIndex)
                {
                    case 1:
                        // For a new job, page 1 is the first page, so Back there does nothing.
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
                        // Returning to page 1 makes it the first page for a new job, so both Back
                        // buttons are disabled.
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
                        // The recurring page goes back to the trigger page, with the job-name
                        // caption.
                        _CurrentPageIndex = 1;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobName");
                        break;
                    case 4:
                        // For a new job, the top Back button is disabled here while the bottom one
                        // is enabled.
                        if (!IsModified)
                        {
                            cmdBack.Enabled = false;
                            cmdBottomBack.Enabled = true;
                        }
                        // Back goes to whichever schedule page the trigger type led to. When the
                        // trigger type is neither Scheduled nor Manual, the index stays at 4 and
                        // the components page is shown again.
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
                        break;
                    case 5:
                        _CurrentPageIndex = 4;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobComponents");
                        break;
                    case 6:
                        _CurrentPageIndex = 5;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobData");
                        break;
                    // Leaving the summary reverses the button swap from OnNext case 6: Next shows
                    // again and Finish is hidden.
                    case 7:
                        _CurrentPageIndex = 6;
                        SetPageVisible(_CurrentPageIndex);
                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
                        SuspendLayout();
                        try
                        {
                            cmdNext.BringToFront();
                            cmdNext.Visible=true;
                            cmdFinish.Visible = false;
                        }
                        finally
                        {
                            ResumeLayout();
                        }   
                        break;
                }

            }
            catch
            {

                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }
        
        /// <summary>
        /// When editing, three requests go to the parent site record; a new job is sent with one
        /// AssignJob call. Both paths end in the Close at the bottom, even after an exception. The
        /// cancel path closes and returns on its own.
        /// </summary>
        protected override void OnFinish()
        {
            object JobId=null;
           
            try
            {
                if (IsModified)
                {
                    // A running job triggers an OK/Cancel warning with Cancel as the default
                    // button. The translated text is split at each '$' and each piece becomes its
                    // own line, so "A$B" shows as two lines, "A" and "B".
                    if (((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        StringBuilder runningText = new StringBuilder();
                        string[] lstringLines = LanguageManager.Translate("WizardJob_Common_TaskIsRunningMsg").Split(new char[] { '$' });
                        for (int count = 0; count < lstringLines.Length; count++)
                            runningText.AppendLine(lstringLines[count]);

                        DialogResult resultTmp = MessageBox.Show(this, runningText.ToString(),
                            string.Empty,
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2);
                        if (resultTmp == DialogResult.Cancel)
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyCanceledMsg"),//"The changes to the schedule have been cancelled.",
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                            Close(); 
                            return;
                        }
                    }
                    Dictionary<string, object> prms = new Dictionary<string, object>();

                    prms.Add("JobID", _JobID);
                    prms.Add("JobDescription", _NewJobRecord.Job.JobName);

                    // Only a reply that is exactly the string "fail" counts as a failure; null or
                    // any other value counts as success. The third argument passed to each request
                    // is 5.
                    object result = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.ModifyJobDetails, prms, 5);
                    bool anyFailed = "fail".Equals(result);
                    prms.Clear();

                    //Update the Components first
                    prms.Add("JobID", _JobID);
                    // GetEffectiveSchedulingDetails is called with the job's JobData before that
                    // object is sent as "JobParameters", while "JobData" is sent explicitly as
                    // null.
                    _NewJobRecord.Job.GetEffectiveSchedulingDetails((JobParametersBase)_NewJobRecord.Job.JobData);
                    prms.Add("JobData", null);
                    prms.Add("JobParameters", _NewJobRecord.Job.JobData);

                    result = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.UpdateComponents, prms, 5);
                    anyFailed |= "fail".Equals(result);
                    prms.Clear();

                    prms.Add("JobID", _JobID);
                    // The job adds its trigger details to prms. UpdateTrigger is sent only if the
                    // job is not running at this moment; otherwise result still holds the
                    // UpdateComponents reply. Any reply that is not a string makes the
                    // (string)result cast below throw, which ends in the catch block.
                    _NewJobRecord.Job.GetTriggerDetails(prms);
                    if (!((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).IsJobRunning(_JobID))
                    {
                        result = ((SolsaVelSiteRecord)_NewJobRecord.ParentComponent).RequestOperation(FENROBEX.Server.Common.Site.OperationRequestType.UpdateTrigger, prms, 5);
                    }

                    // The reply to every request that was sent decides which message is shown.
                    if (anyFailed || (string)result == "fail")
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Common_ModifyFailedMsg"),//"Encountered error trying to modify the schedule, please verify whether the changes have been done or not.",
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardJob_Modification"),//"schedule modified successfully",
                           string.Empty,
                            MessageBoxButtons.OK);
                    }


                }
                else
                {
                    // The as-cast gives null when the parent is not a SolsaVelSiteRecord; then no
                    // job is sent, no message appears and the wizard just closes.
                    SolsaVelSiteRecord parentComponent = _NewJobRecord.ParentComponent as SolsaVelSiteRecord;
                    if (parentComponent != null)
                    {
                        // Job is cast to the concrete trigger class that matches TrigType. A
                        // mismatch throws and ends in the catch block. The second argument passed
                        // to AssignJob is 30.
                        if (_NewJobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                        {
                            JobId = parentComponent.AssignJob((JobEventTrigger)_NewJobRecord.Job, 30);
                        }
                        else
                        {
                            JobId = parentComponent.AssignJob((JobScheduleTrigger)_NewJobRecord.Job, 30);
                        }

                        // A non-null id is kept as a string in _JobID; a null id leaves _JobID
                        // empty and shows the failure message.
                        if (JobId != null)
                        {
                            _JobID = JobId.ToString();
                        }
                        else
                        {
                            _JobID = string.Empty;
                        }
                        if(JobId !=null)
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Success"),//"Job was successfully assigned to the component.",
                            string.Empty,
                            MessageBoxButtons.OK);
                        }
                        else
                        {
                            MessageBox.Show(this, LanguageManager.Translate("WizardJob_Failure"),
                            string.Empty,
                            MessageBoxButtons.OK,MessageBoxIcon.Warning);
                        }
                       
                    }

                }

            }
            catch
            {
                // Any exception in either path is logged and shown as a generic error, and the
                // wizard then closes below.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An unexpected error occurred in PQZIP wizard while trying to write summary.", "system");

                MessageBox.Show(this, LanguageManager.Translate("WizardJob_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Close();
        }

        private void frmJobPQZIPWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Opens the same help namespace, navigator and "Add Task" keyword that OnLoad
            // registered for F1.
            Help.ShowHelp(this, hpTask.HelpNamespace, hpTask.GetHelpNavigator(this), "Add Task");

        }

        #region Wizard Page Events
        /// <summary>
        /// Attached to the output path page but does nothing; that page's values are read in OnNext
        /// case 5.
        /// </summary>
        private void pageLimitedData_eNotifyChangeMade(params object[] parameters)
        {
        }
        /// <summary>
        /// Attached to the name page but does nothing; the name is read in OnNext case 0.
        /// </summary>
        private void namePage_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void welcomePage_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void pageEvents_eNotifyChangeMade(params object[] parameters)
        {
        }
        /// <summary>
        /// Attached to the components page but does nothing; the selection is read in OnNext case
        /// 4.
        /// </summary>
        private void pageComponents_eNotifyChangeMade(params object[] parameters)
        {
        }
        /// <summary>
        /// Attached to the recurring schedule page but does nothing; its values are read in OnNext
        /// case 3.
        /// </summary>
        private void pageEffectiveScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }
        private void pageScheduler_eNotifyChangeMade(params object[] parameters)
        {
        }
        /// <summary>
        /// The trigger page sends the chosen type as an int in parameters[1]. The int goes through
        /// its decimal string, so 2 becomes "2" and then the TriggerType member with value 2. The
        /// result decides whether OnNext and OnBack use page 2 or page 3.
        /// </summary>
        private void pageTrigger_eNotifyChangeMade(params object[] parameters)
        {
            try
            {
                int iTempVar = (int)parameters[1];
                _JobTriggerType = (JobBase.TriggerType)Enum.Parse(typeof(JobBase.TriggerType), iTempVar.ToString());
            }
            catch (ArgumentException)
            {
                MessageBox.Show(this, LanguageManager.Translate("WizardJob_PageJobTrigger_ErrorMsg2"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }

        /// <summary>
        /// Attached to the summary page but does nothing; the summary is written by PrintSummary in
        /// OnNext case 6.
        /// </summary>
        private void pageSum_eNotifyChangeMade(params object[] parameters)
        {
        }

        private void pageTemplates_eNotifyChangeMade(params object[] parameters)
        {
        }
        #endregion
    }
}
