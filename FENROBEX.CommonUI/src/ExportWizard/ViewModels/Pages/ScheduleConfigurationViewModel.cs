/*
 * Presents a wizard page where the user picks an hourly, daily, weekly, monthly or yearly
 * schedule, a start and optional end time, and a wait-for-data delay. It then turns these choices
 * into a schedule trigger stored on the shared ExportWizardDataSource. The constructor keeps the
 * data source and calls InitData. In edit mode InitData rebuilds the page from the trigger already
 * on the data source; otherwise it fills defaults from the current time. Either way it then adds
 * the five period options and creates the advanced offset settings. Changing the selected period
 * runs a handler attached to SelectionChanged, which swaps RecurrenceVM for a fresh pattern view
 * model. IsValid checks dates and the wait text before deferring to the pattern and offset view
 * models, and SaveData builds the trigger from HoursPart, MinutesPart, SecondsPart and AmPmPart,
 * which every step reads and writes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using FENROBEX.CommonUI.ExportWizard.CustomControls;
using FENROBEX.CommonUI.ExportWizard.Converters;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern;
using FENROBEX.CommonUI.ViewModels.Wizard;

using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;

using FENROBEX.Translator;

using TelroLor;

using DayOfWeek = System.DayOfWeek;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class ScheduleConfigurationViewModel : SelectPageViewModel<ScheduleTimePeriod>, IDataErrorInfo
    {
        /// <summary>
        /// Upper bound in hours for WaitForData when the pattern is hourly; above it,
        /// ValidateWaitForDataTB clears the field and returns the limit message.
        /// </summary>
        private const double WAIT_FOR_DATA_LIMIT_FOR_HOURLY = 1;
        /// <summary>
        /// Upper bound in hours for every non-hourly pattern; above it, ValidateWaitForDataTB
        /// resets the field to "10".
        /// </summary>
        private const double WAIT_FOR_DATA_LIMITATION = 10;
        /// <summary>
        /// Marker text that InitData puts in ValidationErrorMessage; the specific reason for a
        /// failure goes to ValidationErrorMessageToolTip instead.
        /// </summary>
        private const string GENERAL_ERROR_MESSAGE = "!";
        /// <summary>
        /// Matches the whole string as optional digits, then optionally a dot and more digits:
        /// "2.5", "3" and ".5" match, while "2.5.1", "-1" and "1e3" do not.
        /// </summary>
        private const string MatchDoublePattern = @"^[0-9]*(?:\.[0-9]*)?$";
        /// <summary>
        /// Matches any single character other than a digit, space, dot, carriage return or line
        /// feed; ValidateWaitForDataTB removes these, so "1a5" becomes "15".
        /// </summary>
        private const string MATCH_NOT_DIGIT = "[^0-9 .\r\n]";

        /// <summary>
        /// Messages are translated once per instance, with the second argument as the default text
        /// for each key.
        /// </summary>
        private readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_MandatoryField", "Mandatory field");
        private readonly string NOT_VALID_WAIT_FOR_DATA_FORMAT = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_WaitForDataMustBeANumber", "Wait for data must be a number");
        private readonly string WAIT_FOR_DATA_BIGGER_THAN_LIMIT = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_WaitForDataCannotBeGreaterThanLimitation", "Wait for data cannot be greater than limitation");
        /// <summary>
        /// GetWaitForDataToolTip picks one of these two texts, matching the 1-hour and 10-hour
        /// limits above.
        /// </summary>
        private readonly string _hourlyTooltip = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_HourlyToolTip", "Enter number between 0-1");
        private readonly string _notHourlyToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_NotHourlyToolTip", "Enter number between 0-10");

        #region Members

        /// <summary>
        /// Wizard state shared with other pages: InitData reads the stored trigger and wait time
        /// from it, and SaveData writes the new ones back.
        /// </summary>
        private ExportWizardDataSource _exportWizardDataSource;
        /// <summary>
        /// Start time of day derived from the hour, minute and second parts in edit mode, or the
        /// current time of day for a new task; trigger building in this class reads the parts, not
        /// this value.
        /// </summary>
        private TimeSpan _recurrenceStartTime;
        private RecurrencePatternVM _recurrenceVM;
        /// <summary>
        /// Single flag behind both IsThereNoEndDate and IsThereRecurrenceEndDate, so the two
        /// properties are always opposites.
        /// </summary>
        private bool _isThereEndDate;
        /// <summary>
        /// Monthly subtype passed to MonthlyRecurrencePatternVM when a monthly pattern is built; it
        /// is set from the stored trigger in edit mode and from the pattern on each save.
        /// </summary>
        private RecurrencePattern.MonthlyRecurrenceTypes _monthlyRecurrenceType = RecurrencePattern.MonthlyRecurrenceTypes.SpecificDateRecurrence;
        /// <summary>
        /// Period whose trigger UpdateDataSourceWithTrigger builds; set from the stored trigger in
        /// edit mode and on each selection change.
        /// </summary>
        private ScheduleTimePeriod _scheduleTimePeriod;
        private DateTime _selectedRecurrenceStartDate;
        private DateTime _selectedRecurrenceEndDate;
        private bool _isSelectedHourEnabled;
        private TaskOffsetAdvancedSettingsViewModel _advancedOffsetSettings;
        private string _startTimeErrorToolTip;
        private bool _doDisplayStartTimeErrorMessage;
        /// <summary>
        /// Single flag behind both IsRunningNow (true) and IsRunningSpecificTime (false), so the
        /// paired properties can never both be true.
        /// </summary>
        private bool _isRunningNowOrSpecificTime;

        #endregion //Members

        #region Properties

        /// <summary>
        /// Upper-case "AM" or "PM" when the time format uses 12-hour "hh"; otherwise null. The
        /// hour-filling code tests for null to decide whether HoursPart holds 1–12 or 0–23.
        /// </summary>
        public string AmPmPart { get; set; }
        /// <summary>
        /// Displayed hour: 1–12 when AmPmPart is set, otherwise 0–23; HoursPartFormatted converts
        /// it to 24-hour form for triggers.
        /// </summary>
        public short HoursPart { get; set; }
        public short MinutesPart { get; set; }
        public short SecondsPart { get; set; }

        /// <summary>
        /// Raw text of the wait-for-data box, in hours; saving parses it with double.TryParse and
        /// uses 0 when parsing fails.
        /// </summary>
        public string WaitForData { get; set; }
        /// <summary>
        /// Names that IDataErrorInfo validates; a request for any other property name returns no
        /// error.
        /// </summary>
        private static readonly string[] PropertiesToValidate = new string[] { "WaitForData" };
        public string WaitForDataToolTip { get; set; }

        /// <summary>
        /// When enabled, loads the current hour into HoursPart, and the AM/PM part for 12-hour
        /// formats. When disabled, sets HoursPart to 0, because hourly schedules use only minutes
        /// and seconds.
        /// </summary>
        public bool IsSelectedHourEnabled
        {
            get { return _isSelectedHourEnabled; }
            set
            {
                _isSelectedHourEnabled = value;
                if (IsSelectedHourEnabled)
                {
                    // At 15:40 with a format containing "hh", AmPmPart becomes "PM" and HoursPart
                    // 3; with a 24-hour format, HoursPart becomes 15 and AmPmPart is left as it
                    // was.
                    if (LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithoutSecondsMilliSecondsMicroseconds, true)
                        .Contains("hh"))
                    {
                        // The invariant culture makes "tt" yield AM or PM and "hh" yield two
                        // digits, whatever the UI culture.
                        AmPmPart = DateTime.Now.ToString("tt", CultureInfo.InvariantCulture).ToUpper();
                        HoursPart = short.Parse(DateTime.Now.ToString("hh", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        HoursPart = (short)DateTime.Now.Hour;
                    }
                }
                else
                {
                    HoursPart = 0;
                }
                

                // HoursPart is a plain auto-property with no notification, so its change is
                // announced here.
                RaisePropertyChanged("IsSelectedHourEnabled");
                RaisePropertyChanged("HoursPart");
            }
        }

        /// <summary>
        /// Converts HoursPart back to 24-hour form using AmPmPart: 12 AM gives 0, 12 PM gives 12, 3
        /// PM gives 15 and 3 AM gives 3. With no AmPmPart, HoursPart is returned unchanged. The
        /// setter does nothing.
        /// </summary>
        public short HoursPartFormatted
        {
            get { return string.IsNullOrEmpty(AmPmPart) ? HoursPart : HoursPart == 12 ? AmPmPart.Contains("AM") ? (short)0 : (short)12 : AmPmPart.Contains("AM") ? HoursPart : (short)(HoursPart + 12); }
            set { }
        }
        /// <summary>
        /// A new pattern changes the wait limit (1 hour for hourly, 10 otherwise), so WaitForData
        /// is announced again so its binding re-queries the error, and the tooltip is recomputed.
        /// </summary>
        public RecurrencePatternVM RecurrenceVM
        {
            get { return _recurrenceVM; }
            set
            {
                _recurrenceVM = value;
                RaisePropertyChanged("RecurrenceVM");
                RaisePropertyChanged("WaitForData");
                WaitForDataToolTip = GetWaitForDataToolTip();
                RaisePropertyChanged("WaitForDataToolTip");
            }
        }

        /// <summary>
        /// Plain field wrapper without change notification.
        /// </summary>
        public TimeSpan RecurrenceStartTime
        {
            get { return _recurrenceStartTime; }
            set { _recurrenceStartTime = value; }
        }

        /// <summary>
        /// Start date and time used when IsRunningSpecificTime is set; IsValid rejects values
        /// earlier than the moment of the check.
        /// </summary>
        public DateTime SelectedSpecificRecurrenceStartDate
        {
            get
            {
                return _selectedRecurrenceStartDate;
            }
            set
            {
                _selectedRecurrenceStartDate = value;
                RaisePropertyChanged("SelectedRecurrenceStartDate");
            }
        }

        public DateTime SelectedRecurrenceEndDate
        {
            get { return _selectedRecurrenceEndDate; }
            set
            {
                _selectedRecurrenceEndDate = value;
                RaisePropertyChanged("SelectedRecurrenceEndDate");
            }
        }

        /// <summary>
        /// Earliest selectable date, captured once at the end of InitData.
        /// </summary>
        public DateTime MinimumDateCanSelect { get; set; }

        /// <summary>
        /// Inverse view of _isThereEndDate. Setting the current value does nothing; otherwise both
        /// names are announced so paired radio buttons stay in sync.
        /// </summary>
        public bool IsThereNoEndDate
        {
            get { return !_isThereEndDate; }
            set
            {
                if (_isThereEndDate == !value)
                    return;
                _isThereEndDate = !value;
                RaisePropertyChanged("IsThereNoEndDate", "IsThereRecurrenceEndDate");
            }
        }

        /// <summary>
        /// Direct view of _isThereEndDate; it notifies both names for the same reason as
        /// IsThereNoEndDate.
        /// </summary>
        public bool IsThereRecurrenceEndDate
        {
            get { return _isThereEndDate; }
            set
            {
                if (_isThereEndDate == value)
                    return;
                _isThereEndDate = value;
                RaisePropertyChanged("IsThereNoEndDate", "IsThereRecurrenceEndDate");
            }
        }

        /// <summary>
        /// True when the task starts immediately. Both this and IsRunningSpecificTime are announced
        /// on every real change.
        /// </summary>
        public bool IsRunningNow
        {
            get { return _isRunningNowOrSpecificTime; }
            set
            {
                if (_isRunningNowOrSpecificTime == value)
                    return;
                _isRunningNowOrSpecificTime = value;
                RaisePropertyChanged("IsRunningNow", "IsRunningSpecificTime");
            }
        }

        public bool IsRunningSpecificTime
        {
            get { return !_isRunningNowOrSpecificTime; }
            set
            {
                if (_isRunningNowOrSpecificTime == !value)
                    return;
                _isRunningNowOrSpecificTime = !value;
                RaisePropertyChanged("IsRunningNow", "IsRunningSpecificTime");
            }
        }

        /// <summary>
        /// Offset settings created last in InitData; IsValid also requires their IsValid to pass.
        /// </summary>
        public TaskOffsetAdvancedSettingsViewModel AdvancedOffsetSettings
        {
            get { return _advancedOffsetSettings; }
            set
            {
                _advancedOffsetSettings = value;
                RaisePropertyChanged("AdvancedOffsetSettings");
            }
        }

        #endregion //Properties


        public string ValidationErrorMessage { get; set; }

        /// <summary>
        /// Setting any non-empty text also turns on DoDataStartDateNotValidate. IsValid sets ""
        /// once the date checks pass, which turns the flag off.
        /// </summary>
        public string ValidationErrorMessageToolTip
        {
            get { return _startTimeErrorToolTip; }
            set
            {
                _startTimeErrorToolTip = value;
                DoDataStartDateNotValidate = !string.IsNullOrEmpty(_startTimeErrorToolTip);
                RaisePropertyChanged("ValidationErrorMessageToolTip");
            }
        }

        /// <summary>
        /// Flag the view can use to show the start or end time error; it is driven by
        /// ValidationErrorMessageToolTip.
        /// </summary>
        public bool DoDataStartDateNotValidate
        {
            get { return _doDisplayStartTimeErrorMessage; }
            set
            {
                _doDisplayStartTimeErrorMessage = value;
                RaisePropertyChanged("DoDataStartDateNotValidate");
            }
        }
        #region Construction

        /// <summary>
        /// Passes the translated page title to the base page and builds all state at once, so in
        /// edit mode the data source must already hold the trigger and wait time.
        /// </summary>
        public ScheduleConfigurationViewModel(ExportWizardDataSource exportWizardDataSource, bool isInEditMode) 
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_RunTimeConfiguration", "Run Time Configuration"))
        {
            _exportWizardDataSource = exportWizardDataSource;
            InitData(isInEditMode);
        }
         #endregion //Construction

        #region Methods

        public override void CleanUp()
        {
            base.CleanUp(); 
        }

        /// <summary>
        /// Stores the wait value, using 0 for text that does not parse (for example "" or "."),
        /// then builds and stores the trigger for the selected period.
        /// </summary>
        public override void SaveData()
        {
            double outDouble;
            if (!double.TryParse(WaitForData, out outDouble))
            {
                outDouble = 0;
            }
            _exportWizardDataSource.WaitForDataInHours = outDouble;
            UpdateDataSourceWithTrigger();
        }

        /// <summary>
        /// Runs the checks in order: start not in the past (specific start only), the wait-for-data
        /// text, then end after start. The first failure returns false. Date failures set the
        /// tooltip; a wait-for-data failure leaves the tooltip alone, and its message reaches the
        /// view through IDataErrorInfo.
        /// </summary>
        public override bool IsValid()
        {
            if (IsRunningSpecificTime)
            {
                // Compares full date and time with the current moment, so a start picked a minute
                // ago fails once that minute has passed.
                if (SelectedSpecificRecurrenceStartDate.Ticks < DateTime.Now.Ticks)
                {
                    ValidationErrorMessageToolTip = "Start time must be greater or equal to now";
                    return false;
                }
            }

            if (ValidateWaitForDataTB() != null)
            {
                return false;
            }

            if (IsThereRecurrenceEndDate)
            {
                // The end is compared with now when running now, otherwise with the chosen start.
                // Equal ticks fail, so an end of 10:00 with a start of 10:00 is rejected.
                long comparisonTick = IsRunningNow
                    ? DateTime.Now.Ticks : SelectedSpecificRecurrenceStartDate.Ticks;
                if (SelectedRecurrenceEndDate.Ticks <= comparisonTick)
                {
                    ValidationErrorMessageToolTip = "End time must be greater than start time";
                    return false;
                }
            }

            // Cleared before the sub view models are asked, so a failure in the pattern or offset
            // settings leaves no text here.
            ValidationErrorMessageToolTip = "";
            return (RecurrenceVM.IsValid() && AdvancedOffsetSettings.IsValid());
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// No object-level error; errors are reported per property through the indexer.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Called by data binding for each bound property; only WaitForData can return an error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetWaitForDataValidationError(propertyName); }
        }





        #endregion // IDataErrorInfo Members


        #endregion //Methods

        /// <summary>
        /// Returns null for names outside PropertiesToValidate; for WaitForData it runs the full
        /// validation, which may also rewrite the field's text.
        /// </summary>
        private string GetWaitForDataValidationError(string propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            string error = null;
            if (propertyName == "WaitForData")
            {
                error = ValidateWaitForDataTB();
            }
            
            return error;
        }

        /// <summary>
        /// Returns an error message or null, and may rewrite WaitForData as a side effect. Empty
        /// text gives the mandatory-field message; stripped characters give a format error; text
        /// that still does not parse gives a format error; a value over the limit gives the limit
        /// message. The tooltip is refreshed first, because the limit depends on the current
        /// pattern.
        /// </summary>
        private string ValidateWaitForDataTB()
        {
            WaitForDataToolTip = GetWaitForDataToolTip();
            RaisePropertyChanged("WaitForDataToolTip");
            if (string.IsNullOrEmpty(WaitForData))
                return MANDATORY_FIELD;

            // Removes every disallowed character, for example "2h" becomes "2".
            Regex r = new Regex(MATCH_NOT_DIGIT);
            string rPlainText = r.Replace(WaitForData, "");

            // If anything was removed, the cleaned text is pushed back to the view and this call
            // still reports a format error.
            if (!rPlainText.Equals(WaitForData))
            {
                WaitForData = rPlainText;
                RaisePropertyChanged("WaitForData");
                return NOT_VALID_WAIT_FOR_DATA_FORMAT;
            }

            double dResult;
            // Text made only of allowed characters can still fail here, for example "1.2.3", "."
            // or "1 5".
            if (!double.TryParse(WaitForData, out dResult))
                return NOT_VALID_WAIT_FOR_DATA_FORMAT;

            // The hourly limit is checked first. With an hourly pattern, 1.5 clears the field and
            // returns the 1-hour message; with any other pattern, 12 becomes "10" and returns the
            // 10-hour message.
            if (RecurrenceVM is HourlyRecurrencePatternVM && dResult > WAIT_FOR_DATA_LIMIT_FOR_HOURLY)
            {
                WaitForData = "";
                RaisePropertyChanged("WaitForData");
                return BuildTimeLimitErrorString(WAIT_FOR_DATA_LIMIT_FOR_HOURLY);
            }
            
            if (dResult > WAIT_FOR_DATA_LIMITATION)
            {
                WaitForData = "10";
                RaisePropertyChanged("WaitForData");
                return BuildTimeLimitErrorString(WAIT_FOR_DATA_LIMITATION);
            }
            return null;
        }

        /// <summary>
        /// True only when the text is non-empty and matches MatchDoublePattern, for example "0.5"
        /// is true and "1e3" is false.
        /// </summary>
        private bool ValidateWaitForDataFormat()
        {
            return !string.IsNullOrEmpty(WaitForData) && Regex.IsMatch(WaitForData, MatchDoublePattern);
        }

        /// <summary>
        /// Appends the limit with a singular or plural unit: 1 gives "...: 1 Hour" and 10 gives
        /// "...: 10 Hours". A limit of 0 or less leaves the bare message. The number is formatted
        /// with the current culture.
        /// </summary>
        private string BuildTimeLimitErrorString(double limitation)
        {
            string error = WAIT_FOR_DATA_BIGGER_THAN_LIMIT;
            if (limitation > 0)
            {
                if (limitation == 1)
                {
                    error += ": " + limitation.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_Hour", "Hour");
                }
                else
                {
                    error += ": " + limitation.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_Hours", "Hours");
                }
            }

            return error;
            
        }

        /// <summary>
        /// Order matters here. WaitForData gets "0" before any stored value. IsSelectedHourEnabled
        /// = true must run before the hour code, because it sets AmPmPart for 12-hour formats and
        /// later branches test it for null. Each trigger type is then checked in turn, and a
        /// matching block fills the pattern, time parts and _scheduleTimePeriod. Options and offset
        /// settings are added last.
        /// </summary>
        private void InitData(bool isInEditMode)
        {
            ValidationErrorMessage = GENERAL_ERROR_MESSAGE;
            ValidationErrorMessageToolTip = "";
            
            WaitForData = "0";
            RaisePropertyChanged("WaitForData");
            WaitForDataToolTip = GetWaitForDataToolTip();
            RaisePropertyChanged("WaitForDataToolTip");
            if (isInEditMode)
            {
                // In edit mode the stored hours replace the "0" default, converted with the
                // current culture.
                WaitForData = _exportWizardDataSource.WaitForDataInHours.ToString();
            }
            
            // Each later change of the selected period rebuilds RecurrenceVM through this handler.
            SelectionChanged += CreateRecurrencePatternAccordingToScheduleSelection;

            // Fills the current hour and, for a 12-hour format, sets AmPmPart to "AM" or "PM"; the
            // branches below rely on this.
            IsSelectedHourEnabled = true;
            if (isInEditMode)
            {
                // Start, end and run-now settings are read when the stored trigger is a
                // FENROBEXScheduleTrigger; the period-specific blocks below follow.
                FENROBEXScheduleTrigger trigger = _exportWizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                if (trigger != null)
                {
                    SelectedSpecificRecurrenceStartDate = new DateTime(trigger.StartTime.TicksDateTimeFormat);
                    // An end time of PQZDateTime.MaxValue means there is no end date; the end
                    // picker then gets tomorrow as its default.
                    if (trigger.EndTime == PQZDateTime.MaxValue)
                    {
                        IsThereRecurrenceEndDate = false;
                        SelectedRecurrenceEndDate = DateTime.Now.AddDays(1);
                    }
                    else
                    {
                        IsThereRecurrenceEndDate = true;
                        SelectedRecurrenceEndDate = new DateTime(trigger.EndTime.TicksDateTimeFormat);
                    }

                    IsRunningNow = trigger.IsRunningNow;
                    // When running now, the stored start is replaced by the current time.
                    if (trigger.IsRunningNow)
                    {
                        SelectedSpecificRecurrenceStartDate = DateTime.Now;
                    }
                    else
                    {
                        SelectedSpecificRecurrenceStartDate = new DateTime(trigger.StartTime.TicksDateTimeFormat);
                    }
                }

                HourlyTrigger hourlyTrigger = _exportWizardDataSource.TaskTrigger as HourlyTrigger;
                if (hourlyTrigger != null)
                {
                    // Only the minutes and seconds after the round hour are restored. HoursPart is
                    // 0, and disabling the hour picker also sets it to 0 through the setter.
                    RecurrenceVM = new HourlyRecurrencePatternVM(hourlyTrigger.TimeAfterRoundHour.Minutes, hourlyTrigger.TimeAfterRoundHour.Seconds);
                    _scheduleTimePeriod = ScheduleTimePeriod.Hourly;

                    RecurrenceStartTime = new TimeSpan(hourlyTrigger.TimeAfterRoundHour.TicksDateTimeFormat);
                    
                    HoursPart = 0;
                    MinutesPart = (short)hourlyTrigger.TimeAfterRoundHour.Minutes;
                    SecondsPart = (short)hourlyTrigger.TimeAfterRoundHour.Seconds;

                    IsSelectedHourEnabled = false;
                }

                DailyTrigger dailyTrigger = _exportWizardDataSource.TaskTrigger as DailyTrigger;
                if (dailyTrigger != null)
                {
                    DailyRecurrencePatternVM dailyRecurrencePatternVM = new DailyRecurrencePatternVM();
                    switch (dailyTrigger.ScheduleMode)
                    {
                        // SpecificWeekDay maps to "every X days", with DayReoccurrence as the
                        // interval text. EveryWeekday sets the week-start flag. FixedDayInMonth
                        // and LastMonthDay keep the pattern's defaults.
                        case ScheduleModeEnum.SpecificWeekDay:
                            dailyRecurrencePatternVM.IsEachXDays = true;
                            dailyRecurrencePatternVM.IsEveryWeekDay = false;
                            dailyRecurrencePatternVM.DayReccurrence = dailyTrigger.DayReoccurrence.ToString();
                            break;
                        case ScheduleModeEnum.EveryWeekday:
                            dailyRecurrencePatternVM.IsEveryWeekDay = true;
                            if (dailyTrigger.IsWeekStartOnSunday)
                            {
                                dailyRecurrencePatternVM.IsStartOfWeekIsSunday = true;
                            }
                            else
                            {
                                dailyRecurrencePatternVM.IsStartOfWeekIsMonday = true;
                            }
                            break;
                        case ScheduleModeEnum.FixedDayInMonth:
                            break;
                        case ScheduleModeEnum.LastMonthDay:
                            break;
                    }

                    // In 12-hour mode, 17 gives "PM", and formatting a 17:00 date with "hh" gives
                    // HoursPart 5; 0 gives "AM" and 12.
                    short hourToSet = (short) dailyTrigger.TimeSpanSinceMidnight.Hours;

                    if (AmPmPart == null)
                    {
                        HoursPart = hourToSet;
                    }
                    else //hh
                    {
                        AmPmPart = hourToSet < 12 ? "AM" : "PM";
                        DateTime tmpDate = new DateTime(DateTime.Now.Year,
                            DateTime.Now.Month, DateTime.Now.Day, hourToSet, 0, 0);
                        HoursPart = short.Parse(tmpDate.ToString("hh", CultureInfo.InvariantCulture));
                    }
                    MinutesPart = (short) dailyTrigger.TimeSpanSinceMidnight.Minutes;
                    SecondsPart = (short) dailyTrigger.TimeSpanSinceMidnight.Seconds;
                    RecurrenceVM = dailyRecurrencePatternVM;
                    _scheduleTimePeriod = ScheduleTimePeriod.Daily;

                    // HoursPartFormatted turns 5 PM back into 17, so the start time is 17:MM:SS.
                    RecurrenceStartTime = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                }
                
                WeeklyTrigger weeklyTrigger = _exportWizardDataSource.TaskTrigger as WeeklyTrigger;
                if (weeklyTrigger != null)
                {
                    // Sunday is unchecked before the stored days are applied, so it stays checked
                    // only if the trigger lists it.
                    WeeklyRecurrencePatternVM weeklyRecurrencePatternVM = new WeeklyRecurrencePatternVM();
                    if (isInEditMode)
                    {
                        weeklyRecurrencePatternVM.IsSundayChecked = false;
                    }
                    // Each listed day checks its box; days not in the list keep the pattern's
                    // initial state.
                    foreach (DayOfWeek day in weeklyTrigger.WeekDayList)
                    {
                        switch (day)
                        {
                            case DayOfWeek.Friday:
                                weeklyRecurrencePatternVM.IsFridayChecked = true;
                                break;
                            case DayOfWeek.Monday:
                                weeklyRecurrencePatternVM.IsMondayChecked = true;
                                break;
                            case DayOfWeek.Saturday:
                                weeklyRecurrencePatternVM.IsSaturdayChecked = true;
                                break;
                            case DayOfWeek.Sunday:
                                weeklyRecurrencePatternVM.IsSundayChecked = true;
                                break;
                            case DayOfWeek.Thursday:
                                weeklyRecurrencePatternVM.IsThursdayChecked = true;
                                break;
                            case DayOfWeek.Tuesday:
                                weeklyRecurrencePatternVM.IsTuesdayChecked = true;
                                break;
                            case DayOfWeek.Wednesday:
                                weeklyRecurrencePatternVM.IsWednesdayChecked = true;
                                break;
                        }
                    }
                    // Splits the 24-hour value into HoursPart and AmPmPart as the current format
                    // needs.
                    SetHoursPartFrom24Hour((short)weeklyTrigger.TimeSpanSinceMidnight.Hours);
                    MinutesPart = (short)weeklyTrigger.TimeSpanSinceMidnight.Minutes;
                    SecondsPart = (short)weeklyTrigger.TimeSpanSinceMidnight.Seconds;
                    RecurrenceVM = weeklyRecurrencePatternVM;
                    _scheduleTimePeriod = ScheduleTimePeriod.Weekly;
                    RecurrenceStartTime = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                }
                
                MonthlyTrigger monthlyTrigger = _exportWizardDataSource.TaskTrigger as MonthlyTrigger;
                if (monthlyTrigger != null)
                {
                    // The monthly type must be set before the pattern view model is built, because
                    // it is passed to the constructor. It stays SpecificDateRecurrence unless the
                    // stored mode is LastMonthDay or NotFixedDayInMonth.
                    if (monthlyTrigger.ScheduleMode == ScheduleModeEnum.LastMonthDay)
                    {
                        _monthlyRecurrenceType = RecurrencePattern.MonthlyRecurrenceTypes.LastDayEachMonth;
                    }
                    else if (monthlyTrigger.ScheduleMode == ScheduleModeEnum.NotFixedDayInMonth)
                    {
                        _monthlyRecurrenceType = RecurrencePattern.MonthlyRecurrenceTypes.WeekDayRecurrence;
                    }
                    // The monthly type is chosen above and passed in; FixedDayInMonth and other
                    // modes leave the SpecificDateRecurrence default.
                    MonthlyRecurrencePatternVM monthlyRecurrencePatternVM = new MonthlyRecurrencePatternVM(_monthlyRecurrenceType);
                    if (monthlyTrigger.ScheduleMode == ScheduleModeEnum.FixedDayInMonth)
                    {
                        monthlyRecurrencePatternVM.SelectedDayInMonth = monthlyTrigger.DayInMonth;
                        monthlyRecurrencePatternVM.MonthReccurrence = monthlyTrigger.MonthlyReoccurrence.ToString();
                    }
                    else if (monthlyTrigger.ScheduleMode == ScheduleModeEnum.NotFixedDayInMonth)
                    {
                        // IndexOfWeekDayInMonth and WeekDay are cast by numeric value into the
                        // pattern's enums, so those enum values must line up numerically.
                        monthlyRecurrencePatternVM.DayNumberOfOccurrenceInMonth = (WeeksNumInMonth)monthlyTrigger.IndexOfWeekDayInMonth;
                        monthlyRecurrencePatternVM.SelectedDayInWeek = (WeekDaysNames)(byte)monthlyTrigger.WeekDay;
                    }
                    SetHoursPartFrom24Hour((short)monthlyTrigger.TimeSpanSinceMidnight.Hours);
                    MinutesPart = (short)monthlyTrigger.TimeSpanSinceMidnight.Minutes;
                    SecondsPart = (short)monthlyTrigger.TimeSpanSinceMidnight.Seconds;
                    RecurrenceVM = monthlyRecurrencePatternVM;
                    _scheduleTimePeriod = ScheduleTimePeriod.Monthly;
                    RecurrenceStartTime = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                }
                
                YearlyTrigger yearlyTrigger = _exportWizardDataSource.TaskTrigger as YearlyTrigger;
                if (yearlyTrigger != null)
                {
                    YearlyRecurrencePatternVM yearlyRecurrencePatternVM = new YearlyRecurrencePatternVM();
                    // FixedDayInMonth restores day and month; NotFixedDayInMonth restores week
                    // index, weekday and month with the same numeric casts as the monthly case.
                    if (yearlyTrigger.ScheduleMode == ScheduleModeEnum.FixedDayInMonth)
                    {
                        yearlyRecurrencePatternVM.IsOccureInSpecificDay = false;
                        yearlyRecurrencePatternVM.SelectedDayInMonth = yearlyTrigger.DayInMonth;
                        yearlyRecurrencePatternVM.SelectedMonth = (MonthNames) (byte) yearlyTrigger.Month;

                    }
                    else if (yearlyTrigger.ScheduleMode == ScheduleModeEnum.NotFixedDayInMonth)
                    {
                        yearlyRecurrencePatternVM.IsOccureInSpecificDay = true;
                        yearlyRecurrencePatternVM.DayNumberOfOccurrenceInMonth = (WeeksNumInMonth)yearlyTrigger.IndexOfWeekDayInMonth;
                        yearlyRecurrencePatternVM.SelectedDayInWeek = (WeekDaysNames)(byte)yearlyTrigger.WeekDay;
                        yearlyRecurrencePatternVM.SelectedMonth = (MonthNames)(byte)yearlyTrigger.Month;
                    }

                    SetHoursPartFrom24Hour((short)yearlyTrigger.TimeSpanSinceMidnight.Hours);
                    MinutesPart = (short)yearlyTrigger.TimeSpanSinceMidnight.Minutes;
                    SecondsPart = (short)yearlyTrigger.TimeSpanSinceMidnight.Seconds;
                    RecurrenceVM = yearlyRecurrencePatternVM;
                    _scheduleTimePeriod = ScheduleTimePeriod.Yearly;
                    RecurrenceStartTime = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                }
            }
            else
            {
                // A new task gets an hourly pattern, tomorrow as the default end date, no end, and
                // an immediate start at the current time.
                RecurrenceVM = BuildHourlyRecurrencePattern();
                _scheduleTimePeriod = ScheduleTimePeriod.Hourly;
                SelectedRecurrenceEndDate = DateTime.Now.AddDays(1);

                // AmPmPart is non-null here only when IsSelectedHourEnabled = true above found a
                // 12-hour format.
                if (AmPmPart == null)
                {
                    HoursPart = (short)DateTime.Now.Hour;
                }
                else //hh
                {
                    AmPmPart = DateTime.Now.ToString("tt", CultureInfo.InvariantCulture).ToUpper();
                    HoursPart = short.Parse(DateTime.Now.ToString("hh", CultureInfo.InvariantCulture));
                }
                
                MinutesPart = (short)DateTime.Now.TimeOfDay.Minutes;
                SecondsPart = (short)DateTime.Now.TimeOfDay.Seconds;

                // RecurrenceVM is hourly here, so the first branch runs, and the setter sets
                // HoursPart back to 0.
                if (RecurrenceVM is HourlyRecurrencePatternVM)
                {
                    IsSelectedHourEnabled = false;
                }
                else
                {
                    IsSelectedHourEnabled = true;
                }
                IsThereNoEndDate = true;
                IsRunningNow = true;
                SelectedSpecificRecurrenceStartDate = DateTime.Now;

                // Assigned to the field directly, so no notification is raised.
                _recurrenceStartTime = DateTime.Now.TimeOfDay;
            }

            // Captured once when the page is built; the value does not move forward while the page
            // stays open.
            MinimumDateCanSelect = DateTime.Now;

            OptionViewModel<ScheduleTimePeriod> option;
            // Hourly is preselected for a new task; in edit mode only the option equal to
            // _scheduleTimePeriod is selected.
            option = new OptionViewModel<ScheduleTimePeriod>(ScheduleTimePeriod.Hourly.Description(), ScheduleTimePeriod.Hourly)
            {
                IsSelected = (!isInEditMode) || (isInEditMode && (_scheduleTimePeriod == ScheduleTimePeriod.Hourly))
            };
            AddValue(option);

            option = new OptionViewModel<ScheduleTimePeriod>(ScheduleTimePeriod.Daily.Description(), ScheduleTimePeriod.Daily)
            {
                IsSelected = (isInEditMode && (_scheduleTimePeriod == ScheduleTimePeriod.Daily))
            };

            AddValue(option);

            option = new OptionViewModel<ScheduleTimePeriod>(ScheduleTimePeriod.Weekly.Description(), ScheduleTimePeriod.Weekly)
            {
                IsSelected = (isInEditMode && (_scheduleTimePeriod == ScheduleTimePeriod.Weekly))
            };
            AddValue(option);

            option = new OptionViewModel<ScheduleTimePeriod>(ScheduleTimePeriod.Monthly.Description(), ScheduleTimePeriod.Monthly)
            {
                IsSelected = (isInEditMode && (_scheduleTimePeriod == ScheduleTimePeriod.Monthly))
            };
            AddValue(option);

            option = new OptionViewModel<ScheduleTimePeriod>(ScheduleTimePeriod.Yearly.Description(), ScheduleTimePeriod.Yearly) 
            {
                IsSelected = (isInEditMode && (_scheduleTimePeriod == ScheduleTimePeriod.Yearly))
            };
            AddValue(option);

            // Built from the data source's offset type, time zone ID and manual offset; IsValid
            // needs it, so it must exist before validation.
            AdvancedOffsetSettings = new TaskOffsetAdvancedSettingsViewModel(
                _exportWizardDataSource,
                _exportWizardDataSource.UTCOffsetTypeTask,
                _exportWizardDataSource.TimeZoneID,
                _exportWizardDataSource.ManualUTCOffset);
        }

        /// <summary>
        /// Hourly patterns get the 0–1 hint and all others the 0–10 hint, matching the limits
        /// ValidateWaitForDataTB enforces.
        /// </summary>
        private string GetWaitForDataToolTip()
        {
            if (RecurrenceVM is HourlyRecurrencePatternVM)
            {
                return _hourlyTooltip;
            }
            else
            {
                return _notHourlyToolTip;
            }
        }

        /// <summary>
        /// In 12-hour mode, 0 gives 12 AM, 9 gives 9 AM, 12 gives 12 PM and 15 gives 3 PM; in
        /// 24-hour mode the hour is copied unchanged.
        /// </summary>
        private void SetHoursPartFrom24Hour(short hour)
        {
            if (AmPmPart == null)
            {
                HoursPart = hour;
            }
            else
            {
                AmPmPart = hour < 12 ? "AM" : "PM";
                HoursPart = (short)(hour % 12 == 0 ? 12 : hour % 12);
            }
        }

        /// <summary>
        /// Builds a fresh pattern for the newly selected period, discarding the previous one. The
        /// hour picker is disabled for hourly (HoursPart becomes 0) and re-enabled with the current
        /// hour for the others.
        /// </summary>
        private void CreateRecurrencePatternAccordingToScheduleSelection(ScheduleTimePeriod scheduleTimePeriod)
        {
            _scheduleTimePeriod = scheduleTimePeriod;
            switch (scheduleTimePeriod)
            {
                case ScheduleTimePeriod.Hourly:
                    RecurrenceVM = BuildHourlyRecurrencePattern();
                    IsSelectedHourEnabled = false;
                    break;
                case ScheduleTimePeriod.Daily:
                    RecurrenceVM = BuildDailyRecurrencePattern();
                    IsSelectedHourEnabled = true;
                    break;
                case ScheduleTimePeriod.Weekly:
                    RecurrenceVM = BuildWeeklyRecurrencePattern();
                    IsSelectedHourEnabled = true;
                    break;
                case ScheduleTimePeriod.Monthly:
                    RecurrenceVM = BuildMonthlyRecurrencePattern();
                    IsSelectedHourEnabled = true;
                    break;
                case ScheduleTimePeriod.Yearly:
                    RecurrenceVM = BuildYearlyRecurrencePattern();
                    IsSelectedHourEnabled = true;
                    break;
            }

        }


        /// <summary>
        /// Writes start, end, running time and wait time to the data source, then builds the
        /// trigger for _scheduleTimePeriod from the pattern and the time parts. Two UTC offsets are
        /// passed: one for the current moment and one for the running time. They differ when a
        /// daylight-saving change falls between the two.
        /// </summary>
        private void UpdateDataSourceWithTrigger()
        {
            TimeSpan offsetFromUtc = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            PQZDateTime? maxPqzEndDateTime = null;

            if (IsRunningSpecificTime)
            {
                _exportWizardDataSource.DataStartTime = new PQZDateTime(SelectedSpecificRecurrenceStartDate);
                _exportWizardDataSource.DataStartTimeUTC = new PQZDateTime(SelectedSpecificRecurrenceStartDate);
            }
            else
            {
                // When running now, the start is stamped with the current local and UTC times.
                _exportWizardDataSource.DataStartTime = PQZDateTime.NowTelroLor;
                _exportWizardDataSource.DataStartTimeUTC = PQZDateTime.UtcNowTelroLor;
            }

            // DataEndTimeUTC is always set to the maximum; DataEndTime is set to the maximum only
            // when there is no end date.
            _exportWizardDataSource.DataEndTimeUTC = PQZDateTime.MaxValue;
            if (IsThereNoEndDate)
            {
                _exportWizardDataSource.DataEndTime = PQZDateTime.MaxValue;
            }
            else
            {
                _exportWizardDataSource.DataEndTime = new PQZDateTime(SelectedRecurrenceEndDate);
            }
            
            _exportWizardDataSource.IsNeedOfEndTime = IsThereRecurrenceEndDate;
            // The picker's end date is stored even when there is no end date, in which case it
            // holds the default set in InitData.
            _exportWizardDataSource.EndDateOfExeTime = SelectedRecurrenceEndDate;
            // Copies DataStartTime, so RunningTime is either the chosen start or the current
            // moment.
            _exportWizardDataSource.RunningTime = new PQZDateTime(_exportWizardDataSource.DataStartTime.TicksTelroLor);

            double dataDelayInHours;
            if (!double.TryParse(WaitForData, out dataDelayInHours))
            {
                dataDelayInHours = 0;
            }

            _exportWizardDataSource.WaitForDataInHours = dataDelayInHours;

            // Uses the local zone's rules at RunningTime.
            TimeSpan offsetFromUtcAtRunningTime = TimeZoneInfo.Local.GetUtcOffset(new DateTime(_exportWizardDataSource.RunningTime.TicksDateTimeFormat));
            // Fixed arguments shared by every trigger built below: zero deviation, a 2.5-hour
            // limit and a Custom data duration.
            const double deviationInHours = 0;
            const double limitateCountAllowedInHours = 2.5;
            const FENROBEX.Data.Tasks.Enums.DataDurationLength dataDurationLength = FENROBEX.Data.Tasks.Enums.DataDurationLength.Custom;
            switch (_scheduleTimePeriod)
            {
                case ScheduleTimePeriod.Hourly:
                    // Only minutes and seconds are used: parts 0:07:30 give a trigger 7 minutes 30
                    // seconds after each round hour.
                    TimeSpan timeSinceRoundHour = new TimeSpan(0, MinutesPart, SecondsPart);
                    PQZTimeSpan pqzTimeSinceRoundHour = PQZTimeSpan.FromDateTimeTicks(timeSinceRoundHour.Ticks);

                    // The end limit is passed only when there is an end date; otherwise it stays
                    // null.
                    if (_isThereEndDate)
                        maxPqzEndDateTime = new PQZDateTime(SelectedRecurrenceEndDate);
                    _exportWizardDataSource.TaskTrigger = new HourlyTrigger(pqzTimeSinceRoundHour,
                        offsetFromUtc,
                        deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                        _exportWizardDataSource.RunningTime,
                        offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    break;

                case ScheduleTimePeriod.Daily:
                    DailyRecurrencePatternVM dailyRecurrencePatternVM = RecurrenceVM as DailyRecurrencePatternVM;
                    
                    // The hour comes from HoursPartFormatted, so 5 PM, 30 and 0 give 17:30:00
                    // since midnight.
                    TimeSpan timeSpanSinceMidnight = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                    PQZTimeSpan pqzTimeSpanSinceMidnight = PQZTimeSpan.FromDateTimeTicks(timeSpanSinceMidnight.Ticks);

                    if (_isThereEndDate)
                        maxPqzEndDateTime = new PQZDateTime(SelectedRecurrenceEndDate);

                    // short.Parse throws FormatException on non-numeric interval text. The "every
                    // X days" form uses the interval; otherwise the every-weekday form uses the
                    // week-start flag.
                    if (dailyRecurrencePatternVM.IsEachXDays)
                    {
                        _exportWizardDataSource.TaskTrigger = new DailyTrigger(
                            short.Parse(dailyRecurrencePatternVM.DayReccurrence),
                            pqzTimeSpanSinceMidnight,
                            offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                            _exportWizardDataSource.RunningTime,
                            offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    }
                    else
                    {
                        _exportWizardDataSource.TaskTrigger = new DailyTrigger(
                            pqzTimeSpanSinceMidnight,
                            dailyRecurrencePatternVM.IsStartOfWeekIsSunday,
                            offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                            _exportWizardDataSource.RunningTime,
                            offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    }
                    break;

                case ScheduleTimePeriod.Weekly:
                    WeeklyRecurrencePatternVM weeklyRecurrencePatternVM =
                        RecurrenceVM as WeeklyRecurrencePatternVM;

                    TimeSpan timeSpanSinceMidnightSecondOpt = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                    PQZTimeSpan pqzTimeSpanSinceMidnightSecondOpt = PQZTimeSpan.FromDateTimeTicks(timeSpanSinceMidnightSecondOpt.Ticks);

                    // Only the checked days go to the trigger, in the order the pattern returns
                    // them.
                    List<System.DayOfWeek> selectedWeekDays = weeklyRecurrencePatternVM.GetWeekDaysChecked();

                    if (_isThereEndDate)
                        maxPqzEndDateTime = new PQZDateTime(SelectedRecurrenceEndDate);

                    _exportWizardDataSource.TaskTrigger = new WeeklyTrigger(weeklyRecurrencePatternVM.WeekReccurrence,
                        selectedWeekDays,
                        pqzTimeSpanSinceMidnightSecondOpt,
                        offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                        _exportWizardDataSource.RunningTime,
                        offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    break;

                case ScheduleTimePeriod.Monthly:
                    MonthlyRecurrencePatternVM monthlyRecurrencePatternVM =
                        RecurrenceVM as MonthlyRecurrencePatternVM;

                    TimeSpan timeSpanSinceMidnightMonthly = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                    PQZTimeSpan pqzTimeSpanSinceMidnightMonthly = PQZTimeSpan.FromDateTimeTicks(timeSpanSinceMidnightMonthly.Ticks);
                    if (_isThereEndDate)
                        maxPqzEndDateTime = new PQZDateTime(SelectedRecurrenceEndDate);

                    // Records the saved subtype, so a later BuildMonthlyRecurrencePattern starts
                    // from the same subtype.
                    _monthlyRecurrenceType = monthlyRecurrencePatternVM.MonthlyRecurrenceType;
                    switch (monthlyRecurrencePatternVM.MonthlyRecurrenceType)
                    {
                        // For example, the second Tuesday: the occurrence index is cast to byte,
                        // and the weekday is converted to System.DayOfWeek.
                        case RecurrencePattern.MonthlyRecurrenceTypes.WeekDayRecurrence:
                            DayOfWeek dayOfWeek =
                                WeekDaysNamesToDayOfWeekConverter.GetDayOfWeek(monthlyRecurrencePatternVM
                                                                                   .SelectedDayInWeek);

                            _exportWizardDataSource.TaskTrigger = new MonthlyTrigger(
                                (byte)monthlyRecurrencePatternVM.DayNumberOfOccurrenceInMonth, pqzTimeSpanSinceMidnightMonthly,
                                dayOfWeek,
                                offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                                _exportWizardDataSource.RunningTime,
                                offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                            break;
                        // The interval in months is parsed with short.Parse, which throws on
                        // non-numeric text; the day comes from SelectedDayInMonth.
                        case RecurrencePattern.MonthlyRecurrenceTypes.SpecificDateRecurrence:
                            _exportWizardDataSource.TaskTrigger = new MonthlyTrigger(
                                short.Parse(monthlyRecurrencePatternVM.MonthReccurrence),
                                pqzTimeSpanSinceMidnightMonthly,
                                monthlyRecurrencePatternVM.SelectedDayInMonth,
                                offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                                _exportWizardDataSource.RunningTime,
                                offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                            break;
                        // The last-day form needs only the time and the shared arguments.
                        case RecurrencePattern.MonthlyRecurrenceTypes.LastDayEachMonth:
                            _exportWizardDataSource.TaskTrigger = new MonthlyTrigger(
                                pqzTimeSpanSinceMidnightMonthly,
                                 offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                                 _exportWizardDataSource.RunningTime,
                                offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                            break;
                    }
                    break;

                case ScheduleTimePeriod.Yearly:
                    YearlyRecurrencePatternVM yearlyRecurrencePatternVM =
                        RecurrenceVM as YearlyRecurrencePatternVM;

                    TimeSpan timeSpanSinceMidnightVM = new TimeSpan(HoursPartFormatted, MinutesPart, SecondsPart);
                    PQZTimeSpan pqzTimeSpanSinceMidnightVM = PQZTimeSpan.FromDateTimeTicks(timeSpanSinceMidnightVM.Ticks);

                    if (_isThereEndDate)
                        maxPqzEndDateTime = new PQZDateTime(SelectedRecurrenceEndDate);

                    // The specific-date form passes month and day; the other form passes week
                    // index, weekday and month, each converted through the converter classes.
                    if (yearlyRecurrencePatternVM.IsOnSpecificDate)
                    {
                        _exportWizardDataSource.TaskTrigger = new YearlyTrigger(yearlyRecurrencePatternVM.YearRecurrence,
                            MonthNamesToMonthEnumConverter.ConvertMonthNameIntoMonthEnum(yearlyRecurrencePatternVM.SelectedMonth),
                            yearlyRecurrencePatternVM.SelectedDayInMonth,
                            pqzTimeSpanSinceMidnightVM,
                            offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                            _exportWizardDataSource.RunningTime,
                            offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    }
                    else
                    {
                        DayOfWeek selectedDayOfWeek = WeekDaysNamesToDayOfWeekConverter.GetDayOfWeek(yearlyRecurrencePatternVM.SelectedDayInWeek);

                        _exportWizardDataSource.TaskTrigger = new YearlyTrigger(yearlyRecurrencePatternVM.YearRecurrence,
                            (byte)yearlyRecurrencePatternVM.DayNumberOfOccurrenceInMonth,
                            selectedDayOfWeek,
                            MonthNamesToMonthEnumConverter.ConvertMonthNameIntoMonthEnum(yearlyRecurrencePatternVM.SelectedMonth),
                            pqzTimeSpanSinceMidnightVM,
                            offsetFromUtc, deviationInHours, limitateCountAllowedInHours, dataDurationLength,
                            _exportWizardDataSource.RunningTime,
                            offsetFromUtcAtRunningTime, IsRunningNow, maxPqzEndDateTime);
                    }

                    break;
            }
        }

        /// <summary>
        /// When the data source has an initial start time, the pattern starts at RunningTime's
        /// minute and second; otherwise it uses the pattern's defaults.
        /// </summary>
        private HourlyRecurrencePatternVM BuildHourlyRecurrencePattern()
        {
            if (_exportWizardDataSource.IsInitialStartTimeGiven)
            {
                return new HourlyRecurrencePatternVM(_exportWizardDataSource.RunningTime.Minute, 
                    _exportWizardDataSource.RunningTime.Second);
            }
            return new HourlyRecurrencePatternVM();
        }

        /// <summary>
        /// Auto follows the current culture: any first day other than Monday (for example Sunday or
        /// Saturday) gives a Sunday start. An explicit Sunday setting also gives Sunday, and every
        /// other setting gives Monday.
        /// </summary>
        private DailyRecurrencePatternVM BuildDailyRecurrencePattern()
        {
            DailyRecurrencePatternVM result = new DailyRecurrencePatternVM();

            bool isWeekStartOnSunday = false;

            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.Auto:
                    if (CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek != DayOfWeek.Monday)
                    {
                        isWeekStartOnSunday = true;
                    }
                    break;
                case WeekStartsAtEnum.Sunday:
                    isWeekStartOnSunday = true;
                    break;
            }
            result.IsStartOfWeekIsSunday = isWeekStartOnSunday;
            result.IsStartOfWeekIsMonday = !isWeekStartOnSunday;
            return result;
        }
        /// <summary>
        /// Seeded from RunningTime when an initial start time is given; otherwise default.
        /// </summary>
        private WeeklyRecurrencePatternVM BuildWeeklyRecurrencePattern()
        {
            if (_exportWizardDataSource.IsInitialStartTimeGiven)
            {
                return new WeeklyRecurrencePatternVM(_exportWizardDataSource.RunningTime);
            }
            return new WeeklyRecurrencePatternVM();
        }
        /// <summary>
        /// Uses the remembered _monthlyRecurrenceType, seeded from RunningTime when an initial
        /// start time is given.
        /// </summary>
        private MonthlyRecurrencePatternVM BuildMonthlyRecurrencePattern()
        {
            if (_exportWizardDataSource.IsInitialStartTimeGiven)
            {
                return new MonthlyRecurrencePatternVM(_monthlyRecurrenceType, 
                    _exportWizardDataSource.RunningTime);
            }
            return new MonthlyRecurrencePatternVM(_monthlyRecurrenceType);
        }
        /// <summary>
        /// Seeded from RunningTime when an initial start time is given; otherwise default.
        /// </summary>
        private YearlyRecurrencePatternVM BuildYearlyRecurrencePattern()
        {
            if (_exportWizardDataSource.IsInitialStartTimeGiven)
            {
                return new YearlyRecurrencePatternVM(_exportWizardDataSource.RunningTime);
            }
            return new YearlyRecurrencePatternVM();
        }
    }
}
