/*
 * Builds the read-only text summary shown on the job wizard's summary page and sizes its scroll
 * bar to fit. PrintSummary takes a JobRecord and writes, in fixed order, the job name, type and
 * trigger, then the schedule (only while PrintSchedule is true), the numbered selected components
 * and whatever a derived page returns from OnPrintJobData. The finished text is assigned to
 * meSummary in one step, and its TextChanged handler then measures the text and shows a vertical
 * scroll bar only when the text is taller than the control. Labels come from LanguageManager, so
 * the output follows the current UI language.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucJobSummaryPage : ucWizardPageBase
    {
        /// <summary>
        /// Backing field for PrintSchedule. Both constructors set it to true, and only PrintSummary
        /// reads it, so it has to be changed before PrintSummary is called to affect the text.
        /// </summary>
        private bool _PrintSchedule;
        public bool PrintSchedule
        {
            get { return _PrintSchedule; }
            set { _PrintSchedule = value; }
        }

        /// <summary>
        /// Parameterless constructor. It writes the page index and name straight into the inherited
        /// fields, giving this page index 6 and the name "SummaryPage".
        /// </summary>
        public ucJobSummaryPage()
        {
            InitializeComponent();
            _PageIndex = 6;
            _PageName = "SummaryPage";
            _PrintSchedule = true;
        }

        /// <summary>
        /// Lets the caller pass the page's position and name to the base page. The schedule section
        /// is still printed by default.
        /// </summary>
        public ucJobSummaryPage(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
            _PrintSchedule = true;
        }

        /// <summary>
        /// Replaces the label text from InitializeComponent with the translated text whenever the
        /// base page loads the UI language.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJob_SummaryPage_Summary");
        }

        /// <summary>
        /// Rebuilds the whole summary from the given object. Anything that is not a JobRecord, null
        /// included, makes it return at once, so the memo keeps its previous text. The text is
        /// collected in a StringBuilder and assigned to the memo only once, at the end, so the
        /// scroll bar check in meSummary_TextChanged runs on the finished text.
        /// </summary>
        public virtual void PrintSummary(object obj)
        {
            JobRecord rec = obj as JobRecord;
            if (rec == null)
                return;

            StringBuilder summary = new StringBuilder();
            //-------------------------------------------
            // 1. Job Name
            summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_JobName") + ": "
                                        + rec.Job.JobName);
            // 2. Job Type
            string jobType = string.Empty;
            // Maps each known job type to its translated name. A JobType that has no case here
            // leaves jobType empty, so its line shows the label and ": " with nothing after it.
            switch (rec.Job.JobEnumType)
            {
                case JobType.PQZIP:
                    jobType = LanguageManager.Translate("JobType_PQZIP");
                    break;
                case JobType.PQDIF:
                    jobType = LanguageManager.Translate("JobType_PQDIF");
                    break;
                case JobType.COMTRADE:
                    jobType = LanguageManager.Translate("JobType_COMTRADE");
                    break;
                case JobType.Notification:
                    jobType = LanguageManager.Translate("JobType_Notification");
                    break;
                case JobType.Report:
                    jobType = LanguageManager.Translate("JobType_Report");
                    break;
                case JobType.DeviceFirmwareAndConfigurationUpdate:
                    jobType = LanguageManager.Translate("JobType_DeviceFirmwareAndConfigurationUpdate");
                    break;
                case JobType.Energy:
                    jobType = LanguageManager.Translate("JobType_Energy");
                    break;
            }
            summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_JobType") + ": " + jobType);
            // 3. Trigger Type
            summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_TriggerType") + ": " + rec.Job.TrigType.ToString());
            // Blank line that separates the name, type and trigger lines from the schedule
            // section.
            summary.AppendLine();
            // 4. Schedule Definition
            if (_PrintSchedule)
            {
                // Only Scheduled and None triggers get a schedule section. Any other trigger type
                // goes straight to the blank line and then to the component list.
                if (rec.Job.TrigType == JobBase.TriggerType.Scheduled
                    || rec.Job.TrigType == JobBase.TriggerType.None)
                {
                    // The schedule values below are all read through this JobScheduleTrigger view
                    // of the job.
                    JobScheduleTrigger jScheduleTrig = rec.Job as JobScheduleTrigger;
                    var details = jScheduleTrig.GetTriggerFiringDetails();
                    // When the trigger has no firing details, the whole schedule block is skipped
                    // and only the blank line after it is written.
                    if (details.FiringDetails != null)
                    {
                        // The effective start and end values are passed to the DateTime
                        // constructor, which reads them as ticks. start and end hold only the time
                        // of day as TimeSpan strings, for example "08:30:00".
                        DateTime startDt = new DateTime(jScheduleTrig.EffectiveStartDateTime);
                        DateTime endDt = new DateTime(jScheduleTrig.EffectiveEndDateTime);
                        var start = startDt.TimeOfDay.ToString();
                        var end = endDt.TimeOfDay.ToString();
                        string getDataFromTime = string.Empty;
                        // StartJobAt and DoNotStartJobAt give the same text: the firing start time
                        // as a local date and time. Any other firing type, or a missing
                        // StartTimeUtc, leaves getDataFromTime empty, and then the "get data
                        // beginning" line is left out below.
                        if (details.FiringDetails.FiringDetailsType == FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.FiringDetailsTypeEnum.StartJobAt)
                        {
                            if (details.FiringDetails.StartTimeUtc != null)
                            {
                                // The firing time arrives in UTC and is turned into local time
                                // before display.
                                DateTime firingDt = Globals.FromUTCToLocalTime(details.FiringDetails.StartTimeUtc.Value);
                                getDataFromTime = firingDt.ToShortDateString() + " " + firingDt.TimeOfDay.ToString();
                            }
                        }
                        else if (details.FiringDetails.FiringDetailsType == FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.FiringDetailsTypeEnum.DoNotStartJobAt)
                        {
                            if (details.FiringDetails.StartTimeUtc != null)
                            {
                                DateTime firingDt = Globals.FromUTCToLocalTime(details.FiringDetails.StartTimeUtc.Value);
                                getDataFromTime = firingDt.ToShortDateString() + " " + firingDt.TimeOfDay.ToString();
                            }
                        }

                        // Writes a different set of lines for each occurrence type. A type with no
                        // case here adds nothing, and only the blank line that follows is written.
                        switch (jScheduleTrig.EffectiveOccurenceType)
                        {
                            case ucRecurrenceBase.OccurrenceType.Fixed:
                                // Fixed schedules show full start and end dates. The Millisecond
                                // part of each DateTime (0 to 999) is written after a dot at the
                                // end of the time.
                                int sMilli = 0;
                                int eMilli = 0;
                                if (startDt.Millisecond > 0)
                                {
                                    sMilli = startDt.Millisecond;
                                }
                                if (endDt.Millisecond > 0)
                                {
                                    eMilli = endDt.Millisecond;
                                }
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule")
                                    + ": " + LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Fixed"));
                                summary.AppendLine(LanguageManager.Translate(
                                    "WizardJob_PageJobEffectiveScheduler_ucRecurrenceFixed_StartDay") + ": " + startDt.ToShortDateString() + " " + start + "." + sMilli.ToString());
                                summary.AppendLine(LanguageManager.Translate(
                                    "WizardJob_PageJobEffectiveScheduler_ucRecurrenceFixed_EndDay") + ": " + endDt.ToShortDateString() + " " + end + "." + eMilli.ToString());
                                break;
                            // Daily shows the optional "get data beginning" line and then the time
                            // window, with no dates.
                            case ucRecurrenceBase.OccurrenceType.Daily:
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule")
                                    + ": " + LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Daily"));
                                if (!string.IsNullOrEmpty(getDataFromTime))
                                {
                                    summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule_GetDataBeginning")
                                          + ": " + getDataFromTime);
                                }
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_StartTime")
                                        + ": " + start);
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EndTime")
                                        + ": " + end);
                                break;
                            // Weekly adds the start and end weekdays between the optional "get
                            // data beginning" line and the time window.
                            case ucRecurrenceBase.OccurrenceType.Weekly:
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule")
                                    + ": " + LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Weekly"));
                                if (!string.IsNullOrEmpty(getDataFromTime))
                                {
                                    summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule_GetDataBeginning")
                                          + ": " + getDataFromTime);
                                }
                                string startDay = string.Empty;
                                string endDay = string.Empty;
                                // Weekday numbers 0 to 6 map to Sunday through Saturday. A number
                                // outside that range leaves the day name empty.
                                switch (jScheduleTrig.OriginalEffectiveStartWeekDay)
                                {
                                    case 0:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Sunday");
                                        break;
                                    case 1:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Monday");
                                        break;
                                    case 2:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Tuesday");
                                        break;
                                    case 3:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Wednesday");
                                        break;
                                    case 4:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Thursday");
                                        break;
                                    case 5:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Friday");
                                        break;
                                    case 6:
                                        startDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Saturday");
                                        break;
                                }
                                // Same mapping as above, used for the end weekday.
                                switch (jScheduleTrig.OriginalEffectiveEndWeekDay)
                                {
                                    case 0:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Sunday");
                                        break;
                                    case 1:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Monday");
                                        break;
                                    case 2:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Tuesday");
                                        break;
                                    case 3:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Wednesday");
                                        break;
                                    case 4:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Thursday");
                                        break;
                                    case 5:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Friday");
                                        break;
                                    case 6:
                                        endDay = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Saturday");
                                        break;
                                }
                                summary.AppendLine(LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_StartDay")
                                    + ": " + startDay);
                                summary.AppendLine(LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_EndDay")
                                    + ": " + endDay);
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_StartTime")
                                        + ": " + start);
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EndTime")
                                        + ": " + end);
                                break;
                            // Monthly passes the starting day number as an argument to the
                            // translated text and prints only a start time, with no end time.
                            case ucRecurrenceBase.OccurrenceType.Monthly:
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_EffectiveSchedule")
                                    + ": " + LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Monthly"));
                                string startMonth = LanguageManager.Translate(
                                    "WizardJob_SummaryPage_EffectiveSchedule_Monthly", jScheduleTrig.OriginalEffectiveMonthStartingDay.ToString());
                                summary.AppendLine(startMonth);
                                summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_StartTime")
                                        + ": " + start);
                                break;
                        }
                        summary.AppendLine();

                        // Report jobs also show their WaitForData value. For this line the literal
                        // English text is used as the translation key.
                        if (jScheduleTrig.JobEnumType == JobType.Report)
                        {
                            summary.AppendLine(LanguageManager.Translate("Wait for data checked:") + " " + jScheduleTrig.WaitForData);
                        }
                    }
                }
                // This blank line is written whenever PrintSchedule is true, even when the
                // schedule block above was skipped.
                summary.AppendLine();
            }
            // 5. Selected Components
            summary.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_SelectedComponents") + ": ");
            // The component list is numbered from 1.
            int iTmp = 1;
            foreach (KeyValuePair<string, string> pair in rec.Job.SelectedComponents)
            {
                string name = string.Empty;
                // name is still empty here, so only the second test decides. When a component's
                // value equals its key it is shown in brackets. For example, ("X1","X1") becomes
                // "[X1]", while ("X1","Feeder A") becomes "Feeder A".
                if (string.IsNullOrEmpty(name) && pair.Value == pair.Key)
                {
                    name = "[" + pair.Value + "]";
                }
                else
                {
                    name = pair.Value;
                }
                summary.AppendLine(iTmp.ToString() + ". " + name);
                ++iTmp;
            }
            // Adds the type-specific text from derived pages at the end. The base hook returns
            // null, and AppendLine(null) adds just a line break.
            summary.AppendLine(OnPrintJobData(obj));
            //-------------------------------------------
            meSummary.Text = summary.ToString();
        }

        /// <summary>
        /// Hook that derived summary pages override to add their own text after the component list.
        /// The object passed in is the same one PrintSummary received.
        /// </summary>
        protected virtual string OnPrintJobData(object obj)
        {
            return null;
        }

        /// <summary>
        /// Measures the memo's content and switches the vertical scroll bar on only when it is
        /// needed. It measures the text height at the current text-box width, grows the client
        /// rectangle by the border, and compares the result with the control height. For example,
        /// with the designer height of 209 and a measured height of 300 the scroll bar turns on,
        /// and with a measured height of 150 it stays off.
        /// </summary>
        private void meSummary_TextChanged(object sender, EventArgs e)
        {
            MemoEditViewInfo viewInfo = meSummary.GetViewInfo() as MemoEditViewInfo;

            // The GraphicsCache wraps a Graphics object created for the memo and is disposed once
            // the height has been measured.
            DevExpress.Utils.Drawing.GraphicsCache g = new DevExpress.Utils.Drawing.GraphicsCache(this.meSummary.CreateGraphics());
            int h = viewInfo.CalcHeight(g, viewInfo.MaskBoxRect.Width);

            DevExpress.Utils.Drawing.ObjectInfoArgs info = new DevExpress.Utils.Drawing.ObjectInfoArgs();
            // The rectangle starts with the client width and the measured text height.
            // CalcBoundsByClientRectangle adds the border to it, so the result can be compared
            // with the control's outer height.
            info.Bounds = new Rectangle(0, 0, viewInfo.ClientRect.Width, h);
            Rectangle r = viewInfo.BorderPainter.CalcBoundsByClientRectangle(info);

            //Dispose the graphics object.
            g.Dispose();
            meSummary.Properties.ScrollBars = r.Height > (this.meSummary).Height ? ScrollBars.Vertical : ScrollBars.None;
        }

    }
}
