/*
 * Lets the user pick a Daily, Weekly or Monthly effective schedule for a job and keeps the chosen
 * values in private fields that the wizard reads through read-only properties. InitializePage
 * loads saved values from a positional parameter array, selects the matching radio item and pushes
 * the values into the matching recurrence sub-control. After the page loads, the sub-controls
 * report each edit through eNotifyValueChanged, which is subscribed in OnLoad, and the handlers
 * update the same fields. The radio group's SelectedIndexChanged handler decides which sub-control
 * sits in front and records the occurrence type. ValidateData checks that an option is chosen and
 * passes the rest of the check to the active sub-control.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.JobScheduleTrigger;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucJobPageEffectiveSchedule : ucWizardPageBase
    {
        #region members
        /// <summary>
        /// Start moment built from today's date plus the stored offset; it is only set when
        /// InitializePage receives a start value.
        /// </summary>
        private DateTime _StartDateAndTime;
        private DateTime _EndDateAndTime;
        /// <summary>
        /// Time of day in ticks since midnight, in the same form that SetValues receives and that
        /// the sub-control events send back.
        /// </summary>
        private long _StartTime;
        private long _EndTime;
        private EffectiveSchedule _EffectiveSchedule;
        /// <summary>
        /// Changed both by InitializePage and by the radio group handler, so after loading it
        /// follows the option the user picks.
        /// </summary>
        private ucRecurrenceBase.OccurrenceType _EffectiveOccurenceType;
        private DayOfWeek _StartDay;
        private DayOfWeek _EndDay;
        /// <summary>
        /// Day of the month the monthly pattern starts on; only the Monthly option reads or writes
        /// it.
        /// </summary>
        private int _MonthStartingDay;
        /// <summary>
        /// Must be set before InitializePage runs, because parameters[7] is read for the
        /// wait-for-data checkbox only when this is true.
        /// </summary>
        private bool _IsPartOfReportWizard;
        #endregion

        #region proporties

        public ucRecurrenceBase.OccurrenceType EffectiveOccurenceType
        {
            get { return _EffectiveOccurenceType; }
        }

        public DateTime StartDateAndTime
        {
            get { return _StartDateAndTime; }
        }

        public DateTime EndDateAndTime
        {
            get { return _EndDateAndTime; }
        }

        public long StartTime
        {
            get { return _StartTime; }
        }

        public long EndTime
        {
            get { return _EndTime; }
        }

        public EffectiveSchedule EffectiveSchedule
        {
            get { return _EffectiveSchedule; }
        }

        public DayOfWeek StartDay
        {
            get { return _StartDay; }
        }

        public DayOfWeek EndDay
        {
            get { return _EndDay; }
        }

        public int MonthStartingDay
        {
            get { return _MonthStartingDay; }
        }

        //This is only for additional UX changes for Effective Schedule page of Report wizard (EG wait for data checkbox)
        public bool WaitForData
        {
            get { return chkWaitForData.Checked; }
            set { chkWaitForData.Checked = value; }
        }

        public bool IsWaitForDataVisible
        {
            // Shows or hides the checkbox and its explanatory memo together, so the two never get
            // out of step.
            set
            {
                chkWaitForData.Visible = value;
                txtWaitForData.Visible = value;
            }
            get
            {
                // Reports only the checkbox; under WinForms rules it reads false while any parent
                // is hidden, even after being set to true.
                return chkWaitForData.Visible;
            }
        }

        public bool IsPartOfReportWizard
        {
            get { return _IsPartOfReportWizard; }
            set { _IsPartOfReportWizard = value; }
        }

        #endregion

        #region constructor

        public ucJobPageEffectiveSchedule()
        {
            InitializeComponent();

            // Designer-facing constructor; it fixes this page as index 7 with the name
            // effectiveSchedulePage.
            _PageIndex = 7;
            _PageName = "effectiveSchedulePage";

            // All four sub-controls share the top panel with Fill docking, so each starts hidden
            // until a selection shows one and brings it to the front.
            ucReccurenceEffectiveScheduleDaily1.Visible = false;

            ucReccurenceEffectiveScheduleFixed1.Visible = false;

            ucRecurrenceEffectiveScheduleMonthly1.Visible = false;

            ucRecurrenceEffectiveScheduleWeekly1.Visible = false;

            chkWaitForData.Visible = false;
            txtWaitForData.Visible = false;

            _IsPartOfReportWizard = false;
        }

        /// <summary>
        /// Override constructor with initializing form parameters.
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageName"></param>
        public ucJobPageEffectiveSchedule(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
            // Defaults the month day to the first, so the Monthly option has a day before any edit
            // arrives.
            _MonthStartingDay = 1;
            chkWaitForData.Visible = false;
            txtWaitForData.Visible = false;

            _IsPartOfReportWizard = false;
        }

        #endregion

        #region public methods

        protected override void OnLoad(EventArgs e)
        {
            // Hooks the daily, monthly and weekly sub-controls so that each user edit updates this
            // page's fields; the fixed sub-control gets no handler.
            ucReccurenceEffectiveScheduleDaily1.eNotifyValueChanged += new ucRecurrenceBase.NotifyValueChanged__delegate(ucReccurenceEffectiveScheduleDaily1_eNotifyValueChanged);
            ucRecurrenceEffectiveScheduleMonthly1.eNotifyValueChanged += new ucRecurrenceBase.NotifyValueChanged__delegate(ucRecurrenceEffectiveScheduleMonthly1_eNotifyValueChanged);
            ucRecurrenceEffectiveScheduleWeekly1.eNotifyValueChanged += new ucRecurrenceBase.NotifyValueChanged__delegate(ucRecurrenceEffectiveScheduleWeekly1_eNotifyValueChanged);
        }

        protected override void OnUILoadLanguage()
        {
            this.lblDescription.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_Title") + ":";

            this.lblHelp.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_Help");
            this.txtDescription.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_HelpMsg");

            this.chkWaitForData.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_Checkbox_WaitForData");
            this.txtWaitForData.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_WaitForDataDescription");

            // Indexes 0 to 2 rely on the designer order Daily, Weekly, Monthly.
            this.rgRecurrenceOptions.Properties.Items[0].Description = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Daily");
            this.rgRecurrenceOptions.Properties.Items[1].Description = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Weekly");
            this.rgRecurrenceOptions.Properties.Items[2].Description = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_RadioGroup_Monthly");

            ucReccurenceEffectiveScheduleDaily1.LoadLanguage();
            ucRecurrenceEffectiveScheduleWeekly1.LoadLanguage();
            ucRecurrenceEffectiveScheduleMonthly1.LoadLanguage();
        }

        public override bool ValidateData()
        {
            bool isValid = true;
            string message = string.Empty;

            switch (rgRecurrenceOptions.SelectedIndex)
            {
                // An index of -1 means no item is chosen; the designer's EditValue of -1 matches
                // no item value, so a fresh page starts in this case.
                case -1:
                    message = LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_ErrorMsg");
                    isValid = false;
                    break;

                case 0:
                    // A failing sub-control ends validation at once, without the error box that
                    // this page shows when nothing is selected.
                    if (!ucReccurenceEffectiveScheduleDaily1.ValidateData())
                    {
                        return false;
                    }
                    break;
                case 1:
                    if (!ucRecurrenceEffectiveScheduleWeekly1.ValidateData())
                    {
                        return false;
                    }
                    break;
                case 2:
                    if (!ucRecurrenceEffectiveScheduleMonthly1.ValidateData())
                    {
                        return false;
                    }
                    break;
            }

            if (!isValid)
            {
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return isValid;
            }

            return isValid;
        }

        public override void InitializePage(params object[] parameters)
        {
            // Parameters are read by position: [0] OccurrenceType, [1] and [2] start and end ticks
            // or null, [3] EffectiveSchedule, [4] and [5] DayOfWeek for Weekly, [6] an int month
            // day for Monthly, [7] a bool when IsPartOfReportWizard is set. For Daily the array
            // must reach index 3 at least.
            _EffectiveOccurenceType = (ucRecurrenceBase.OccurrenceType)parameters[0];
            if (parameters[1] != null)
            {
                // Example: 9 hours is 324,000,000,000 ticks, giving today at 09:00 and the same
                // tick count in _StartTime; 26 hours would roll into tomorrow and leave _StartTime
                // at 2 hours, because only TimeOfDay is kept.
                TimeSpan startTimeSpan = new TimeSpan((long)parameters[1]);
                _StartDateAndTime = DateTime.Today;
                _StartDateAndTime = _StartDateAndTime.Add(startTimeSpan);
                _StartTime = _StartDateAndTime.TimeOfDay.Ticks;
            }
            // When null, the end values keep whatever they already held.
            if (parameters[2] != null)
            {
                TimeSpan endTimeSpan = new TimeSpan((long)parameters[2]);
                _EndDateAndTime = DateTime.Today;
                _EndDateAndTime = _EndDateAndTime.Add(endTimeSpan);
                _EndTime = _EndDateAndTime.TimeOfDay.Ticks;
            }
            _EffectiveSchedule = (EffectiveSchedule)parameters[3];

            // The first switch reads only the slots specific to the type; the second one shows the
            // matching sub-control.
            switch (_EffectiveOccurenceType)
            {
                case ucRecurrenceBase.OccurrenceType.Weekly:
                    _StartDay = (DayOfWeek)parameters[4];
                    _EndDay = (DayOfWeek)parameters[5];
                    break;
                case ucRecurrenceBase.OccurrenceType.Monthly:
                    _MonthStartingDay = (int)parameters[6];
                    break;
                default:
                    break;
            }

            switch (_EffectiveOccurenceType)
            {
                case ucRecurrenceBase.OccurrenceType.Daily:
                    // Setting SelectedIndex raises SelectedIndexChanged when the index actually
                    // changes, and that handler also fills the schedule description text.
                    rgRecurrenceOptions.SelectedIndex = 0;
                    ucReccurenceEffectiveScheduleDaily1.SetValues(new object[] { _StartTime, _EndTime, _EffectiveSchedule });
                    ucReccurenceEffectiveScheduleDaily1.Visible = true;
                    ucReccurenceEffectiveScheduleDaily1.BringToFront();
                    break;
                case ucRecurrenceBase.OccurrenceType.Weekly:
                    rgRecurrenceOptions.SelectedIndex = 1;
                    ucRecurrenceEffectiveScheduleWeekly1.SetValues(new object[] { _StartTime, _EndTime, _StartDay, _EndDay, _EffectiveSchedule });
                    ucRecurrenceEffectiveScheduleWeekly1.Visible = true;
                    ucRecurrenceEffectiveScheduleWeekly1.BringToFront();
                    break;
                case ucRecurrenceBase.OccurrenceType.Monthly:
                    rgRecurrenceOptions.SelectedIndex = 2;
                    // The monthly sub-control receives only the start time and the month day.
                    ucRecurrenceEffectiveScheduleMonthly1.SetValues(new object[] { _StartTime, _MonthStartingDay });
                    ucRecurrenceEffectiveScheduleMonthly1.Visible = true;
                    ucRecurrenceEffectiveScheduleMonthly1.BringToFront();
                    break;
            }

            if (_IsPartOfReportWizard)
            {
                // The cast throws if slot 7 is missing or does not hold a bool.
                chkWaitForData.Checked = (bool)parameters[7];
            }
        }

        #endregion

        #region private methods

        private void rgRecurrenceOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The other sub-controls are not hidden; because all of them are docked Fill in the
            // same panel, the one brought to the front covers the rest.
            switch (rgRecurrenceOptions.SelectedIndex)
            {
                case 0:
                    ucReccurenceEffectiveScheduleDaily1.BringToFront();
                    ucReccurenceEffectiveScheduleDaily1.Visible = true;
                    _EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Daily;
                    txtScheduleDescription.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceDaily_Description");
                    break;
                case 1:
                    ucRecurrenceEffectiveScheduleWeekly1.BringToFront();
                    ucRecurrenceEffectiveScheduleWeekly1.Visible = true;
                    _EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Weekly;
                    txtScheduleDescription.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceWeekly_Description");
                    break;
                case 2:
                    ucRecurrenceEffectiveScheduleMonthly1.BringToFront();
                    ucRecurrenceEffectiveScheduleMonthly1.Visible = true;
                    _EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Monthly;
                    txtScheduleDescription.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceMontly_Description");
                    break;
            }
        }

        void ucRecurrenceEffectiveScheduleWeekly1_eNotifyValueChanged(ucRecurrenceBase.OccurrenceType type, params object[] parameters)
        {
            // Each event carries a key in parameters[0] and, for keys that carry a value, the new
            // value in parameters[1]; keys that are not listed are ignored.
            if ((string)parameters[0] == "startDay")
            {
                // Expects a day name, so "Monday" gives DayOfWeek.Monday; Enum.Parse throws on any
                // other string.
                _StartDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)parameters[1]);
            }
            else if ((string)parameters[0] == "endDay")
            {
                _EndDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)parameters[1]);
            }
            else if ((string)parameters[0] == "startTime")
            {
                // The value must be a boxed long, otherwise the unboxing cast throws.
                _StartTime = (long)parameters[1];
            }
            else if ((string)parameters[0] == "endTime")
            {
                _EndTime = (long)parameters[1];
            }
            else if ((string)parameters[0] == "thisWeek")
            {
                _EffectiveSchedule = EffectiveSchedule.ThisWeek;
            }
            else if ((string)parameters[0] == "lastWeek")
            {
                _EffectiveSchedule = EffectiveSchedule.NextWeek;
            }
        }

        void ucRecurrenceEffectiveScheduleMonthly1_eNotifyValueChanged(ucRecurrenceBase.OccurrenceType type, params object[] parameters)
        {
            if ((string)parameters[0] == "monthDay")
            {
                // Convert.ToInt32 accepts the value whether it arrives as a number or as a numeric
                // string, so "15" gives 15.
                _MonthStartingDay = Convert.ToInt32(parameters[1]);
            }
            else if ((string)parameters[0] == "startTime")
            {
                _StartTime = (long)parameters[1];
            }

        }

        void ucReccurenceEffectiveScheduleDaily1_eNotifyValueChanged(ucRecurrenceBase.OccurrenceType type, params object[] parameters)
        {
            // The today and yesterday keys carry no value; only startTime and endTime read
            // parameters[1].
            if ((string)parameters[0] == "today")
            {
                _EffectiveSchedule = EffectiveSchedule.Today;
            }
            else if ((string)parameters[0] == "yesterday")
            {
                _EffectiveSchedule = EffectiveSchedule.Yesterday;
            }
            else if ((string)parameters[0] == "startTime")
            {
                _StartTime = (long)parameters[1];
            }
            else if ((string)parameters[0] == "endTime")
            {
                _EndTime = (long)parameters[1];
            }
        }

        #endregion
    }
}
