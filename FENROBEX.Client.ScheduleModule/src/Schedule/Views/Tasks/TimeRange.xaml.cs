/*
 * Lets the user page through a time range at day, week or month resolution and exposes the result
 * to XAML through dependency properties. The control is its own DataContext, and the constructor
 * starts on the current month, computed from UTC with the offset from LocalizationSettings. The
 * shift commands step StartTime and EndTime by one unit, rebuild the label and set DateRange and
 * ResolutionObject. Changing SelectedTimeResolution re-anchors the range around SelectedDate or
 * StartTime but refreshes only DateRange and the label. The _resolution field drives all range
 * arithmetic, while the TimeResolution dependency property, set by the Is...Selected flags, is
 * kept separately from it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Enums;
using FENROBEX.Client.Schedule.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Schedule.Views.Tasks
{
    /// <summary>
    /// Interaction logic for TimeRange.xaml
    /// </summary>
    public partial class TimeRange : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Resolution that every range calculation switches on; it changes only in the constructor
        /// and through SelectedTimeResolution, never when the TimeResolution dependency property is
        /// set.
        /// </summary>
        DateTimeResolution _resolution;

        #region Constructor

        /// <summary>
        /// DateRange and ResolutionObject are not set here, so they keep their null defaults until
        /// the first shift or resolution change, and ResolutionObject stays null until the first
        /// shift.
        /// </summary>
        public TimeRange()
        {
            this.InitializeComponent();
            this.DataContext = this;

            ShiftForwardCommand = new DelegateCommand(ShiftForward);
            ShiftBackCommand = new DelegateCommand(ShiftBack);

			// The current time comes from UTC shifted by the offset configured in
			// LocalizationSettings, so the starting month follows that offset.
			var currentTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(TelroLor.PQZDateTime.UtcNowTelroLor).DateTime;

			// The initial range covers the whole month, from day 1 at midnight to the last day at
			// 23:59:59.
			StartTime = FindStartOfMonth(currentTime);
            EndTime = FindEndOfMonth(currentTime);
            _resolution = DateTimeResolution.Month;

            SetDateTimeRangeText();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Moves the visible range one unit of the current resolution and then refreshes the text
        /// and DateRange, and publishes a new ResolutionObject.
        /// </summary>
        private void ShiftForward()
        {
            // A resolution outside the three cases leaves the range unchanged, but the label is
            // still rebuilt and DateRange and ResolutionObject are still set.
            switch (_resolution)
            {
                case DateTimeResolution.Day:
                    // Both ends are re-snapped, so a day range always runs from midnight to
                    // 23:59:59 whatever times the ends had before.
                    StartTime = SetStartOfDay(StartTime.AddDays(1d));
                    EndTime = SetEndOfDay(EndTime.AddDays(1d));

                    break;

                case DateTimeResolution.Week:
                    // A week moves both ends by exactly seven days and keeps their times of day,
                    // so the span length stays the same.
                    StartTime = StartTime.AddDays(7);
                    EndTime = EndTime.AddDays(7);

                    break;

                case DateTimeResolution.Month:
                    StartTime = StartTime.AddMonths(1);
                    // The end is recomputed from the new start rather than moved with AddMonths,
                    // because AddMonths clamps the day. From the 31st it would land on the 30th or
                    // 28th, and the end would drift earlier with each later month. The start stays
                    // on day 1, which AddMonths never clamps.
                    EndTime = FindEndOfMonth(StartTime);

                    break;
            }

            SetDateTimeRangeText();

            // The bindings on this control receive fresh CalendarDateRange and
            // TimeResolutionObject instances built from the updated ends.
            DateRange = new CalendarDateRange(StartTime, EndTime);
            ResolutionObject = new TimeResolutionObject(StartTime, EndTime, _resolution);
        }

        /// <summary>
        /// Mirror of ShiftForward.
        /// </summary>
        private void ShiftBack()
        {
            switch (_resolution)
            {
                case DateTimeResolution.Day:
                    // Mirror of the forward day case: each end moves back one day and is snapped
                    // to midnight or to 23:59:59.
                    StartTime = SetStartOfDay(StartTime.AddDays(-1d));
                    EndTime = SetEndOfDay(EndTime.AddDays(-1d));

                    break;

                case DateTimeResolution.Week:
                    StartTime = StartTime.AddDays(-7);
                    EndTime = EndTime.AddDays(-7);

                    break;

                case DateTimeResolution.Month:
                    // AddMonths(-1) from day 1 stays on day 1, and the end again comes from the
                    // new month's length; stepping back into a 28-day month ends on the 28th at
                    // 23:59:59.
                    StartTime = StartTime.AddMonths(-1);
                    EndTime = FindEndOfMonth(StartTime);

                    break;
            }

            SetDateTimeRangeText();

            DateRange = new CalendarDateRange(StartTime, EndTime);
            ResolutionObject = new TimeResolutionObject(StartTime, EndTime, _resolution);
        }


        /// <summary>
        /// Private start of the visible range; only the constructor, the shifts and the resolution
        /// logic write it, and the label formatting reads it.
        /// </summary>
        DateTime StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// Although publicly settable, assigning it from outside does not refresh DateRange,
        /// ResolutionObject or the label; only the shift and resolution logic keep them in step.
        /// </summary>
        public DateTime EndTime { get; set; }



        /// <summary>
        /// Shift the visible range forward
        /// </summary>
        public DelegateCommand ShiftForwardCommand { get; set; }

        /// <summary>
        /// Shift the visible range backward
        /// </summary>
        public DelegateCommand ShiftBackCommand { get; set; }

        /// <summary>
        /// Allow for isolated use of the <see cref="DateTimeResolution"/> enum in
        /// WPF bindings
        /// </summary>
        public IEnumerable<ValueAndDescription> DateTimeResolutionOptions
        {
            // Built through EnumHelper on every read; nothing is cached here.
            get { return EnumHelper.GetAllValuesAndDescriptions<DateTimeResolution>(); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get or set the time resolution
        /// </summary>
        public DateTimeResolution SelectedTimeResolution
        {
            get { return _resolution; }
            // Setting this recomputes StartTime, EndTime, DateRange and the label at once. It
            // raises no PropertyChanged and leaves the TimeResolution dependency property
            // untouched.
            set
            {
                _resolution = value;
                OnTimeResolutionChanged();
            }
        }


        /// <summary>
        /// The getter compares the TimeResolution dependency property, not _resolution. Setting the
        /// flag to false does nothing, so only turning a flag on makes a change.
        /// </summary>
        public bool IsDayResolutionSelected
        {
            get { return TimeResolution == DateTimeResolution.Day; }
            set
            {
                if (value)
                {
                    TimeResolution = DateTimeResolution.Day;
                    FireResolutionChange();
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged under the name TimeResolution only; none of the three
        /// Is...Selected flags gets its own notification.
        /// </summary>
        public void FireResolutionChange()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("TimeResolution"));
            }
        }

        /// <summary>
        /// Week counterpart of IsDayResolutionSelected; a false value is ignored in the same way.
        /// </summary>
        public bool IsWeekResolutionSelected
        {
            get { return TimeResolution == DateTimeResolution.Week; }
            set
            {
                if (value)
                {
                    TimeResolution = DateTimeResolution.Week;
                    FireResolutionChange();
                }
            }
        }
        public bool IsMonthResolutionSelected
        {
            get { return TimeResolution == DateTimeResolution.Month; }
            set
            {
                if (value)
                {
                    TimeResolution = DateTimeResolution.Month;
                    FireResolutionChange();
                }
            }
        }
        #endregion



        #region DependencyProperty

        /// <summary>
        /// The default Month matches the _resolution value the constructor sets.
        /// </summary>
        public static readonly DependencyProperty TimeResolutionProperty =
            DependencyProperty.Register("TimeResolution", typeof(DateTimeResolution), typeof(TimeRange), new UIPropertyMetadata(DateTimeResolution.Month));

        public DateTimeResolution TimeResolution
        {
            get { return (DateTimeResolution)GetValue(TimeResolutionProperty); }
            set { SetValue(TimeResolutionProperty, value); }
        }


        public static readonly DependencyProperty DateRangeProperty =
            DependencyProperty.Register("DateRange", typeof(CalendarDateRange), typeof(TimeRange), new UIPropertyMetadata(null));

        public CalendarDateRange DateRange
        {
            get { return (CalendarDateRange)GetValue(DateRangeProperty); }
            set { SetValue(DateRangeProperty, value); }
        }

        public static readonly DependencyProperty DateTimeRangeTextProperty =
            DependencyProperty.Register("DateTimeRangeText", typeof(String), typeof(TimeRange), new UIPropertyMetadata(string.Empty));

        public String DateTimeRangeText
        {
            get { return (String)GetValue(DateTimeRangeTextProperty); }
            set { SetValue(DateTimeRangeTextProperty, value); }
        }

        /// <summary>
        /// The default DateTime.Now is read once, when the property is registered. Every instance
        /// that never sets SelectedDate shares that moment, including its time of day.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(TimeRange), new FrameworkPropertyMetadata(DateTime.Now));

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Assigned only by the shift commands; a resolution change leaves it as it was.
        /// </summary>
        public static readonly DependencyProperty ResolutionObjectProperty =
            DependencyProperty.Register("ResolutionObject", typeof(TimeResolutionObject), typeof(TimeRange), new UIPropertyMetadata(null));

        public TimeResolutionObject ResolutionObject
        {
            get { return (TimeResolutionObject)GetValue(ResolutionObjectProperty); }
            set { SetValue(ResolutionObjectProperty, value); }
        }

        #endregion


        #region private functions
        /// <summary>
        /// Re-anchors the range for the new _resolution. The day case uses SelectedDate's day when
        /// SelectedDate is set and not before StartTime, otherwise StartTime's own day. For
        /// example, with StartTime on the 1st and SelectedDate on the 12th, the range becomes the
        /// 12th from 00:00 to 23:59:59.
        /// </summary>
        private void OnTimeResolutionChanged()
        {
            switch (_resolution)
            {
                case DateTimeResolution.Day:

                    if ((SelectedDate != DateTime.MinValue) && (StartTime <= SelectedDate))
                    {
                        StartTime = SetStartOfDay(SelectedDate);
                    }
                    else
                    {

                        StartTime = (SetStartOfDay(StartTime.Date));
                    }
                    EndTime = (SetEndOfDay(StartTime));
                    break;

                case DateTimeResolution.Week:
                    // Both branches take the week start from SelectedDate, so the chosen week
                    // always contains SelectedDate whatever StartTime is.
                    if ((SelectedDate != DateTime.MinValue) && (StartTime <= SelectedDate))
                    {
                        StartTime = FindStartOfWeek(SelectedDate);
                    }
                    else
                    {

                        StartTime = FindStartOfWeek(SelectedDate);
                    }
                    // FindStartOfWeek returns midnight, so EndTime is midnight of the seventh day
                    // (for example Monday 00:00 to Sunday 00:00), unlike the 23:59:59 ends of the
                    // day and month cases.
                    EndTime = StartTime.AddDays(6);
                    break;

                case DateTimeResolution.Month:
                    // The month case ignores SelectedDate and keeps the month StartTime already
                    // falls in, so a week that spans two months resolves to the month it starts
                    // in.
                    StartTime = FindStartOfMonth(StartTime);
                    EndTime = FindEndOfMonth(StartTime);

                    break;
            }
            // Only DateRange and the label are refreshed; ResolutionObject keeps its earlier value
            // until the next shift.
            DateRange = new CalendarDateRange(StartTime, EndTime);

            SetDateTimeRangeText();
        }

        /// <summary>
        /// Drops the time of day, and the result has DateTimeKind.Unspecified, whereas SetEndOfDay
        /// keeps the Kind of its input.
        /// </summary>
        private DateTime SetStartOfDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day);
        }
        void UpdateTimesAccordingToSelectedDate()
        {
            UpdateTimeRangeUpToSelectedDate(_resolution);
        }

        private void ValidateSelectedDate()
        {
            switch (_resolution)
            {
                case DateTimeResolution.Day:
                    if (!(SelectedDate.Ticks >= StartTime.Ticks && SelectedDate.Ticks <= EndTime.Ticks))
                        SelectedDate = StartTime;
                    break;
                case DateTimeResolution.Week:
                    if (!(SelectedDate.Ticks >= StartTime.Ticks && SelectedDate.Ticks <= EndTime.Ticks))
                        SelectedDate = StartTime;
                    break;
                case DateTimeResolution.Month:
                    if (!(SelectedDate.Ticks >= StartTime.Ticks && SelectedDate.Ticks <= EndTime.Ticks))
                        SelectedDate = new DateTime(StartTime.Year, StartTime.Month, 11);
                    break;
            }
        }

        private void UpdateTimeRangeUpToSelectedDate(DateTimeResolution newRes)
        {
            int weekNo = SelectedDate.DayOfYear / 7;

            if (SelectedDate.DayOfWeek == DayOfWeek.Tuesday || SelectedDate.DayOfWeek == DayOfWeek.Monday || CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek == SelectedDate.DayOfWeek) weekNo++;

            var currentWeekDays = WeekDays(SelectedDate.Year, weekNo);

            switch (newRes)
            {
                case DateTimeResolution.Day:
                    StartTime = SelectedDate;
                    EndTime = SetEndOfDay(SelectedDate);
                    break;

                case DateTimeResolution.Week:
                    StartTime = currentWeekDays[0];
                    EndTime = currentWeekDays[6];
                    break;

                default: //actually : Month :
                    break;
            }
        }

        private DateTime[] WeekDays(int Year, int WeekNumber)
        {
            int firstDayOfWeek = 0;
            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.Auto:
                    if (CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Monday)
                        firstDayOfWeek = 1;
                    break;
                case WeekStartsAtEnum.Monday:
                    firstDayOfWeek = 1;
                    break;
            }

            //Get the year starting with January 4th
            DateTime _start = new DateTime(Year, 1, 4);

            //Go back the the first calendar day (Sunday) of the week
            _start = _start.AddDays(-(int)_start.DayOfWeek);

            //Add the weeks since then
            _start = _start.AddDays(7 * (WeekNumber - 1));

            //Get the dates of seven days
            return Enumerable.Range(firstDayOfWeek, 7).Select(num => _start.AddDays(num)).ToArray();
        }



        /// <summary>
        /// Precision is one second, so the end is 23:59:59.000 and any ticks after it in that last
        /// second fall outside the range.
        /// </summary>
        private static DateTime SetEndOfDay(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, dateTime.Kind);
        }

        /// <summary>
        /// DaysInMonth gives the 29th in a leap February and the 28th otherwise; the result's Kind
        /// is Unspecified.
        /// </summary>
        private static DateTime FindEndOfMonth(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month), 23, 59, 59);
        }


        /// <summary>
        /// Returns midnight of day 1 and drops both the time and the Kind of the input.
        /// </summary>
        private static DateTime FindStartOfMonth(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        private static DateTime FindStartOfWeek(DateTime dateTime)
        {
            // Monday (1) is the fallback when WeekStartsAt is none of the three handled values.
            int firstDayOfWeekOffset = 1;
            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.Auto:
                    firstDayOfWeekOffset = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    break;
                case WeekStartsAtEnum.Sunday:
                    firstDayOfWeekOffset = (int)DayOfWeek.Sunday;
                    break;
                case WeekStartsAtEnum.Monday:
                    firstDayOfWeekOffset = (int)DayOfWeek.Monday;
                    break;


            }
            // Counts the days to step back. With a Monday start, a Sunday gives 0 - 1 = -1, which
            // wraps to 6 and lands on the previous Monday; a Wednesday gives 3 - 1 = 2.
            int delta = (int)dateTime.DayOfWeek - firstDayOfWeekOffset;
            if (delta < 0) delta += 7;


            // .Date gives midnight, so the time of the input never carries into the week start.
            return dateTime.AddDays(-1 * delta).Date;
        }

        /// <summary>
        /// Builds the label from StartTime and EndTime according to _resolution. The constructor,
        /// both shifts and the resolution change each call it after updating the range.
        /// </summary>
        private void SetDateTimeRangeText()
        {
            string textToShow = string.Empty;

            // Day and week labels use the date-only pattern from the localization settings, so
            // they follow the configured date format.
            var shortDateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);
            string stDt = StartTime.ToString(shortDateFormat);
            string enDt = EndTime.ToString(shortDateFormat);

            switch (_resolution)
            {
                case DateTimeResolution.Day:
                    textToShow = stDt;
                    break;

                case DateTimeResolution.Week:
                    textToShow = stDt + " - " + enDt;
                    break;

                case DateTimeResolution.Month:
                    // Month labels show the translated month name with the year, putting the year
                    // first when the configured date order is year-first.
                    if (LocalizationSettings.Instance.TimeFormatProvider.GetDayMonthYearOrder() == DateOrderEnum.YearFirst)
                        textToShow = StartTime.Year.ToString() + ",  " + GetMonthNameTranslated(StartTime);
                    else
                        textToShow = GetMonthNameTranslated(StartTime) + ", " + StartTime.Year.ToString();
                    break;
            }

            // For any resolution outside the three cases the label is set to an empty string.
            DateTimeRangeText = textToShow;
        }

        /// <summary>
        /// Maps the month number to a translation key with an English fallback. DateTime.Month is
        /// always 1 to 12, so one case always matches and the empty initial value is never
        /// returned.
        /// </summary>
        private string GetMonthNameTranslated(DateTime time)
        {
            var msg = "";
            switch (time.Month)
            {
                case 1:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_January", "January");
                    break;
                case 2:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_February", "February");
                    break;
                case 3:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_March", "March");
                    break;
                case 4:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_April", "April");
                    break;
                case 5:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_May", "May");
                    break;
                case 6:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_June", "June");
                    break;
                case 7:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_July", "July");
                    break;
                case 8:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_August", "August");
                    break;
                case 9:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_September", "September");
                    break;
                case 10:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_October", "October");
                    break;
                case 11:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_November", "November");
                    break;
                case 12:
                    msg = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_December", "December");
                    break;
            }

            return msg;
        }
        #endregion

        /// <summary>
        /// In this class it is raised only through FireResolutionChange; the dependency properties
        /// notify their bindings without it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
