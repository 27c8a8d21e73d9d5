/*
 * Holds the yearly recurrence choice: either a month plus a day of that month, or an nth weekday
 * of a month. IsOnSpecificDate and IsOccureInSpecificDay are two opposite views of one field, and
 * each setter notifies both. Choosing a month rebuilds the day picker with 28, 30 or 31 entries
 * and resets the day to 1, so the day must be set after the month. The constructor that takes a
 * PQZDateTime selects that date's month, weekday and day, and IsValid accepts any state.
 */
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.ExportWizard.Enums;
using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern
{
    public class YearlyRecurrencePatternVM : RecurrencePatternVM
    {
        #region Consts

        /// <summary>
        /// February always gets 28 days, whatever the year.
        /// </summary>
        private const int DAYS_IN_SHORT_MONTH = 28;
        private const int DAYS_IN_MEDIUM_MONTH = 30;
        private const int DAYS_IN_LONG_MONTH = 31;
        #endregion

        #region Fields

        bool _isOnSpecificDate;
        MonthNames _selectedMonth;
        #endregion

        #region Public properties

        public short YearRecurrence { get; set; }

        public bool IsOnSpecificDate
        {
            get
            {
                return _isOnSpecificDate;
            }
            set
            {
                _isOnSpecificDate = value;
                RaisePropertyChanged("IsOnSpecificDate");
                RaisePropertyChanged("IsOccureInSpecificDay");
            }
        }

        public bool IsOccureInSpecificDay
        {
            get
            {
                return !_isOnSpecificDate;
            }
            set
            {
                _isOnSpecificDate = !value;
                RaisePropertyChanged("IsOnSpecificDate");
                RaisePropertyChanged("IsOccureInSpecificDay");
            }
        }

        public IEnumerable<ValueAndDescription> WeekNumsInMonth
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<WeeksNumInMonth>();
            }
        }

        public WeeksNumInMonth DayNumberOfOccurrenceInMonth { get; set; }

        public IEnumerable<ValueAndDescription> DaysInWeek
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<WeekDaysNames>();
            }
        }

        public WeekDaysNames SelectedDayInWeek { get; set; }

        public IEnumerable<ValueAndDescription> MonthNamesValues
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<MonthNames>();
            }
        }

        /// <summary>
        /// The setter rebuilds DaysInMonthPicker through Clear, so the collection must already
        /// exist; it then notifies the picker and the day, which has just been reset to 1.
        /// </summary>
        public MonthNames SelectedMonth
        {
            get
            {
                return _selectedMonth;
            }

            set
            {
                _selectedMonth = value;
                SetDaysInMonthPickerValues(_selectedMonth);
                RaisePropertyChanged("DaysInMonthPicker");
                RaisePropertyChanged("SelectedDayInMonth");
            }
        }

        public ObservableCollection<byte> DaysInMonthPicker { get; set; }

        public byte SelectedDayInMonth { get; set; }

        #endregion

        #region CTOR

        public YearlyRecurrencePatternVM()
        {
            InitData();
        }

        public YearlyRecurrencePatternVM(PQZDateTime specTime)
        {
            InitData();
            SetSpecificDate(specTime);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// DaysInMonthPicker is created before SelectedMonth is assigned because that setter clears
        /// and refills it. The explicit SetDaysInMonthPickerValues call that follows rebuilds the
        /// same 31 January days. Being public, it can be called again to reset the choices, which
        /// replaces the picker collection.
        /// </summary>
        public void InitData()
        {
            IsOnSpecificDate = true;
            YearRecurrence = 1;
            DaysInMonthPicker = new ObservableCollection<byte>();
            SelectedDayInWeek = WeekDaysNames.Monday;
            SelectedMonth = MonthNames.January;
            SetDaysInMonthPickerValues(SelectedMonth);
            DayNumberOfOccurrenceInMonth = WeeksNumInMonth.First;
        }

        #endregion

        #region Privete methods
        /// <summary>
        /// Clears and refills the picker for the given month and sets the day to 1; a value outside
        /// the twelve named months throws ArgumentException.
        /// </summary>
        private void SetDaysInMonthPickerValues(MonthNames _selectedMonth)
        {
            DaysInMonthPicker.Clear();

            switch (_selectedMonth)
            {
                case MonthNames.February:
                    FillDaysInMonthPicker(DAYS_IN_SHORT_MONTH);
                    break;
                case MonthNames.January:
                case MonthNames.March:
                case MonthNames.May:
                case MonthNames.July:
                case MonthNames.August:
                case MonthNames.October:
                case MonthNames.December:
                    FillDaysInMonthPicker(DAYS_IN_LONG_MONTH);
                    break;
                case MonthNames.April:
                case MonthNames.June:
                case MonthNames.September:
                case MonthNames.November:
                    FillDaysInMonthPicker(DAYS_IN_MEDIUM_MONTH);
                    break;
                default:
                    throw new ArgumentException("Not a valid month name");
            }
            SelectedDayInMonth = 1;
        }

        /// <summary>
        /// Fills the picker from 1 up to numOfDaysInMonth; for example 30 gives 1..30.
        /// </summary>
        private void FillDaysInMonthPicker(int numOfDaysInMonth)
        {
            for (int i = 0; i < numOfDaysInMonth; i++)
            {
                DaysInMonthPicker.Add((byte)(i + 1));
            }
        }

        /// <summary>
        /// Replaces the picker collection, maps the date's weekday and month onto the enums, then
        /// sets the day last, because setting the month resets the day to 1. For example a date on
        /// 15 April gives April, a picker of 1..30 and day 15. A month number outside 1..12 matches
        /// no case and keeps January from InitData.
        /// </summary>
        private void SetSpecificDate(PQZDateTime specTime)
        {

            IsOnSpecificDate = true;

            YearRecurrence = 1;
            DaysInMonthPicker = new ObservableCollection<byte>();
            switch(specTime.DayOfWeek)
            {
                case System.DayOfWeek.Friday:
                    SelectedDayInWeek = WeekDaysNames.Friday;
                    break;
                case System.DayOfWeek.Monday:
                    SelectedDayInWeek = WeekDaysNames.Monday;
                    break;
                case System.DayOfWeek.Saturday:
                    SelectedDayInWeek = WeekDaysNames.Saturday;
                    break;
                case System.DayOfWeek.Sunday:
                    SelectedDayInWeek = WeekDaysNames.Sunday;
                    break;
                case System.DayOfWeek.Thursday:
                    SelectedDayInWeek = WeekDaysNames.Thursday;
                    break;
                case System.DayOfWeek.Tuesday:
                    SelectedDayInWeek = WeekDaysNames.Tuesday;
                    break;
                case System.DayOfWeek.Wednesday:
                    SelectedDayInWeek = WeekDaysNames.Wednesday;
                    break;
            }

            switch (specTime.Month)
            {
                case 1:
                    SelectedMonth = MonthNames.January;
                    break;
                case 2:
                    SelectedMonth = MonthNames.February;
                    break;
                case 3:
                    SelectedMonth = MonthNames.March;
                    break;
                case 4:
                    SelectedMonth = MonthNames.April;
                    break;
                case 5:
                    SelectedMonth = MonthNames.May;
                    break;
                case 6:
                    SelectedMonth = MonthNames.June;
                    break;
                case 7:
                    SelectedMonth = MonthNames.July;
                    break;
                case 8:
                    SelectedMonth = MonthNames.August;
                    break;
                case 9:
                    SelectedMonth = MonthNames.September;
                    break;
                case 10:
                    SelectedMonth = MonthNames.October;
                    break;
                case 11:
                    SelectedMonth = MonthNames.November;
                    break;
                case 12:
                    SelectedMonth = MonthNames.December;
                    break;
            }
            SetDaysInMonthPickerValues(SelectedMonth);
            SelectedDayInMonth = (byte)specTime.Day;

        }
        #endregion
        /// <summary>
        /// No checks: every combination the pickers allow is accepted.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }
    }
}
