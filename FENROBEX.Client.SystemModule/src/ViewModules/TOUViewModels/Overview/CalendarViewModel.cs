/*
 * Drives a calendar overview that shows one year, month or day at a time, in tariff or group mode.
 * The view binds to CurrentWorkspace and Title. DisplayPreview is the one place that swaps the
 * shown preview, and it rebuilds a cached year, month or day view model only when that model's
 * mode differs from the current one. The paging commands step the current preview type backwards
 * or forwards inside the configuration's effective date range. Before reading a year the year
 * collection does not yet hold, they call SetCalendarYear. The constructor and SetCalendar both
 * start from January 1 of the effective start year in tariff mode.
 */
using FENROBEX.Client.SystemModule.Data.TOU.Calendar;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.ItemCollection;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using TOU = FENROBEX.Client.SystemModule.Data.TOU;
using SystemLocalization = FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    /// <summary>
    /// Represents the MVVM class for the calendar overview, which displays a year, month or day preview
    /// with the corresponding tariffs for each day.
    /// </summary>
    public class CalendarViewModel : ViewModelBase
    {
        private TOU.DataModel _DataModel;
        private ViewModelBase _CurrentWorkspace;
        /// <summary>
        /// Year data that every preview reads. The constructor and SetCalendar each replace it with
        /// a new, empty collection.
        /// </summary>
        private YearDataCollection _YearsCollection;
        /// <summary>
        /// Assigned by SetCalendarYear and read by InsertTarrifRecordsCollection to look up each
        /// tariff's colour by ID. It stays null until SetCalendarYear passes its range check at
        /// least once.
        /// </summary>
        private TariffDataCollection _TariffDataCollection;
        private Dictionary<int, string> _PlansColorsCollection = null;
        /// <summary>
        /// Cached previews, one per preview type. DisplayPreview reuses them, while paging,
        /// SetCalendar and the SetCurrentWorkspaceTo methods replace them.
        /// </summary>
        private YearViewModel _YearPreview;
        private MonthViewModel _MonthPreview;
        private DayPreviewViewModel _DayPreview;
        private string _Title;
        /// <summary>
        /// Decides what PagingLeft and PagingRight step through and what SetCalendarMode
        /// redisplays. Only DisplayPreview changes it.
        /// </summary>
        private CalendarPreviewType _CurrentPreviewType;
        private CalendarMode _CurrentCalendarMode;
        private bool _IsWorking;

        public ViewModelBase CurrentWorkspace { get { return _CurrentWorkspace; } set { _CurrentWorkspace = value; RaisePropertyChanged(nameof(CurrentWorkspace)); } }
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(nameof(Title)); } }

        public RelayCommand DisplayYearPreviewCommand { get; private set; }
        public RelayCommand DisplayMonthPreviewCommand { get; private set; }
        public RelayCommand DisplayDayPreviewCommand { get; private set; }
        public RelayCommand PagingLeftCommand { get; private set; }
        public RelayCommand PagingRightCommand { get; private set; }
        public RelayCommand DisplayGroupModeCommand { get; private set; }
        public RelayCommand DisplayTariffModeCommand { get; private set; }

        /// <summary>
        /// The value for working on the view
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return _IsWorking;
            }
            set
            {
                _IsWorking = value;
                RaisePropertyChanged(nameof(IsWorking));
            }
        }

        /// <summary>
        /// _DataModel must be assigned before SetCalendarYear runs, because that method reads its
        /// configuration. The empty year collection must exist before GetYear is asked for the
        /// start year. No workspace is shown until DisplayPreview runs.
        /// </summary>
        public CalendarViewModel(TOU.DataModel dataModel, TOUMainViewModel parent)
        {
            DisplayName = SystemLocalization.TranslationManager.Instance.TranslateOrSetDefault("System_TOU_OverviewTab_Title", "Overview");
            _DataModel = dataModel;
            _YearsCollection = new YearDataCollection();
            SetCalendarYear(_DataModel.Configuration.EffectiveStartDate.Year);

            DisplayYearPreviewCommand = new RelayCommand(() => DisplayPreview(CalendarPreviewType.Year));
            DisplayMonthPreviewCommand = new RelayCommand(() => DisplayPreview(CalendarPreviewType.Month));
            DisplayDayPreviewCommand = new RelayCommand(() => DisplayPreview(CalendarPreviewType.Day));
            PagingLeftCommand = new RelayCommand(() => PagingLeft());
            PagingRightCommand = new RelayCommand(() => PagingRight());
            DisplayGroupModeCommand = new RelayCommand(() => SetCalendarMode(CalendarMode.Group));
            DisplayTariffModeCommand = new RelayCommand(() => SetCalendarMode(CalendarMode.Tariff));

            // The initial previews point at the effective start year, its January and that month's
            // first day, even when the effective start date falls later in that year.
            YearData yearData = _YearsCollection.GetYear(_DataModel.Configuration.EffectiveStartDate.Year);

            _YearPreview = new YearViewModel(_DataModel, yearData, CalendarMode.Tariff);
            _MonthPreview = new MonthViewModel(_DataModel, yearData.GetMonth(MonthNames.January), CalendarMode.Tariff);
            _DayPreview = new DayPreviewViewModel(yearData.GetMonth(MonthNames.January).GetDay(1), CalendarMode.Tariff);
            _CurrentCalendarMode = CalendarMode.Tariff;
        }

        /// <summary>
        /// Discards all loaded years and rebuilds the same starting state as the constructor, then
        /// shows the year preview. Any month or day being viewed and any group mode selection are
        /// lost.
        /// </summary>
        public void SetCalendar(TOU.DataModel dataModel)
        {
            _YearsCollection = new YearDataCollection();
            SetCalendarYear(_DataModel.Configuration.EffectiveStartDate.Year);
            YearData yearData = _YearsCollection.GetYear(_DataModel.Configuration.EffectiveStartDate.Year);

            _YearPreview = new YearViewModel(_DataModel, yearData, CalendarMode.Tariff);
            _MonthPreview = new MonthViewModel(_DataModel, yearData.GetMonth(MonthNames.January), CalendarMode.Tariff);
            _DayPreview = new DayPreviewViewModel(yearData.GetMonth(MonthNames.January).GetDay(1), CalendarMode.Tariff);
            _CurrentCalendarMode = CalendarMode.Tariff;
            DisplayPreview(CalendarPreviewType.Year);
        }

        /// <summary>
        /// Builds the day preview already in the current mode, so DisplayPreview finds the modes
        /// equal and shows it without a second rebuild.
        /// </summary>
        public void SetCurrentWorkspaceToDay(DayData dayData)
        {
            _DayPreview = new DayPreviewViewModel(dayData, _CurrentCalendarMode);
            DisplayPreview(CalendarPreviewType.Day);
        }

        /// <summary>
        /// Builds the month preview already in the current mode, so DisplayPreview shows it without
        /// rebuilding it again.
        /// </summary>
        public void SetCurrentWorkspaceToMonth(MonthData monthData)
        {
            _MonthPreview = new MonthViewModel(_DataModel, monthData, _CurrentCalendarMode);
            DisplayPreview(CalendarPreviewType.Month);
        }

        /// <summary>
        /// Narrows the effective start and end bounds to the requested year, then uses those bounds
        /// only to decide whether to assign _TariffDataCollection. The collection assigned is the
        /// model's full tariff list. Example with effective range 2020-03-01 to 2023-06-30: year
        /// 2021 gives 2021-01-01 to 2021-12-31 23:59, year 2020 keeps the start and ends 2020-12-31
        /// 23:59, and year 2023 starts 2023-01-01 and keeps the end.
        /// </summary>
        private void SetCalendarYear(int year)
        {
            DateTime effecttiveStart = _DataModel.Configuration.EffectiveStartDate;
            DateTime effecttiveEnd = _DataModel.Configuration.EffectiveEndDate;

            // A year strictly inside the range gets a full-year span. Without the AddMinutes(-1)
            // step, the end would fall on January 1 of the next year.
            if (year > effecttiveStart.Year && year < effecttiveEnd.Year)
            {
                effecttiveStart = new DateTime(year,1,1,0,0,0);
                effecttiveEnd = new DateTime(year + 1, 1, 1, 0, 0, 0);
                effecttiveEnd = effecttiveEnd.AddMinutes(-1);
            }
            else if (year > effecttiveStart.Year)
            {
                effecttiveStart = new DateTime(year, 1, 1, 0, 0, 0);
            }
            else if (year < effecttiveEnd.Year)
            {
                effecttiveEnd = new DateTime(year + 1, 1, 1, 0, 0, 0);
                effecttiveEnd = effecttiveEnd.AddMinutes(-1);
            }

            // A year outside the range fails this check and leaves the collection untouched. For
            // example, 2019 fails because 2019 is less than the start year 2020.
            if (year >= effecttiveStart.Year && year <= effecttiveEnd.Year && effecttiveStart != effecttiveEnd)
                _TariffDataCollection = _DataModel.Tariffs;
        }

        /// <summary>
        /// Groups consecutive tariff records into day parts and hands each completed day to
        /// _YearsCollection, keyed by that record's Start. A day closes when a record ends at
        /// HoursAndMinutesData.Last. The list needs at least one record, because the trailing step
        /// indexes the last item. _TariffDataCollection must already be set.
        /// </summary>
        private void InsertTarrifRecordsCollection(TariffRecordDataCollection tariffRecList, CalendarDayType recordsType)
        {
            DayPartDataCollection dayPartDataCollection = new DayPartDataCollection();
            bool isSaveablce = false;
            foreach (TariffRecordData tariffRecData in tariffRecList.Items)
            {
                // Reset boolean.
                isSaveablce = false;

                Color color;
                // The empty tariff and an empty tariff list both get a default Color struct. Any
                // other tariff takes its colour string from _TariffDataCollection, parsed by
                // ColorConverter.
                if (tariffRecData.Tariff.ID == TariffData.Empty.ID)
                    color = new Color();
                else if (_TariffDataCollection.Count > 0)
                    color = (Color)ColorConverter.ConvertFromString(_TariffDataCollection.Find(tariffRecData.Tariff.ID).Color);
                else
                    color = new Color();

                TariffData tariffData = new TariffData();
                tariffData.ID = tariffRecData.Tariff.ID;
                tariffData.Color = color.ToString();
                tariffData.Name = tariffRecData.Tariff.Name;
                // Start and End are read as tick counts through new DateTime(long), and only the
                // hour and minute are kept.
                HoursAndMinutesData start = new HoursAndMinutesData(new DateTime(tariffRecData.Start).Hour, new DateTime(tariffRecData.Start).Minute);
                HoursAndMinutesData end = new HoursAndMinutesData(new DateTime(tariffRecData.End).Hour, new DateTime(tariffRecData.End).Minute);

                DayPartData dayPart = new DayPartData(start, end, tariffData);

                dayPartDataCollection.Add(dayPart);

                // After the day is stored, a fresh collection starts for the next day's parts.
                if (end.Equals(HoursAndMinutesData.Last))
                {
                    _YearsCollection.AddDay(
                        dayPartDataCollection,
                        tariffRecData.Start,
                        recordsType);

                    dayPartDataCollection = new DayPartDataCollection();
                    isSaveablce = true;
                }
            }

            // Parts left over after a record that did not end the day are stored as one more day,
            // keyed by the last record's Start.
            if(!isSaveablce)
            {
                TariffRecordData tariffRecData = tariffRecList.Items[tariffRecList.Items.Count - 1];
                _YearsCollection.AddDay(
                        dayPartDataCollection,
                        tariffRecData.Start,
                        recordsType);
            }
        }

        /// <summary>
        /// Each case reuses the cached preview unless the calendar mode has changed since it was
        /// built, then sets the workspace, title and current preview type. An unknown type changes
        /// nothing.
        /// </summary>
        public void DisplayPreview(CalendarPreviewType type)
        {
            switch (type)
            {
                case CalendarPreviewType.Year:

                    // IsWorking is set and cleared within this same synchronous call, and only the
                    // year case does so.
                    IsWorking = true;

                    if (_CurrentCalendarMode != _YearPreview.CalendarMode)
                    {
                        _YearPreview = new YearViewModel(_DataModel, _YearPreview.YearData, _CurrentCalendarMode);
                    }

                    CurrentWorkspace = _YearPreview;
                    Title = _YearPreview.YearData.Year.ToString();
                    _CurrentPreviewType = CalendarPreviewType.Year;

                    IsWorking = false;

                    break;

                case CalendarPreviewType.Month:

                    if (_CurrentCalendarMode != _MonthPreview.CalendarMode)
                    {
                        _MonthPreview = new MonthViewModel(_DataModel, _MonthPreview.MonthData, _CurrentCalendarMode);
                    }

                    CurrentWorkspace = _MonthPreview;
                    // "Y" is the year-month pattern of the current culture, for example "January
                    // 2020" in en-US.
                    Title = _MonthPreview.MonthData.Date.ToString("Y");
                    _CurrentPreviewType = CalendarPreviewType.Month;

                    break;

                case CalendarPreviewType.Day:

                    if (_CurrentCalendarMode != _DayPreview.CalendarMode)
                    {
                        _DayPreview = new DayPreviewViewModel(_DayPreview.DayData, _CurrentCalendarMode);
                    }

                    CurrentWorkspace = _DayPreview;
                    // DayOfWeek.ToString returns the enum name, such as "Monday", which is not
                    // localized, while the date uses the culture's short date pattern.
                    Title = _DayPreview.DayData.Date.DayOfWeek.ToString() + " " + _DayPreview.DayData.Date.ToString("d");
                    _CurrentPreviewType = CalendarPreviewType.Day;

                    break;
            }
        }

        /// <summary>
        /// Steps one unit back from the shown year, month or day. It stops silently at the
        /// effective start, or when the month or day lookup throws.
        /// </summary>
        private void PagingLeft()
        {
            switch (_CurrentPreviewType)
            {
                case CalendarPreviewType.Year:
                    int yearPrevious = _YearPreview.YearData.Year - 1;

                    // Only the years are compared here, so the effective start year itself is
                    // always reachable.
                    if (yearPrevious < _DataModel.Configuration.EffectiveStartDate.Year) return;

                    if (!_YearsCollection.Contains(yearPrevious))
                    {
                        SetCalendarYear(yearPrevious);
                    }

                    YearData yearPreData = _YearsCollection.GetYear(yearPrevious);

                    _YearPreview = new YearViewModel(_DataModel, yearPreData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Year);
                    break;

                case CalendarPreviewType.Month:

                    // A month is reachable only if its first day is on or after
                    // EffectiveStartDate. With the start at 2020-03-15, paging left from April
                    // 2020 stops, because 2020-03-01 is earlier.
                    DateTime monthDatePrevious = new DateTime(_MonthPreview.MonthData.Date.Year, _MonthPreview.MonthData.Date.Month, 1).AddMonths(-1);

                    if (monthDatePrevious < _DataModel.Configuration.EffectiveStartDate) return;

                    if (!_YearsCollection.Contains(monthDatePrevious.Year))
                    {
                        SetCalendarYear(monthDatePrevious.Year);
                    }

                    YearData currYearData = _YearsCollection.GetYear(monthDatePrevious.Year);
                    MonthData monthPreData;
                    try
                    {
                        // The cast treats month number N as the MonthNames value N. Any exception
                        // from the lookup leaves the current preview unchanged.
                        monthPreData = currYearData.GetMonth((MonthNames)monthDatePrevious.Month);
                    }
                    catch
                    {
                        return;
                    }

                    _MonthPreview = new MonthViewModel(_DataModel, monthPreData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Month);
                    break;

                case CalendarPreviewType.Day:

                    DateTime dateDayPrevious = new DateTime(_DayPreview.DayData.Date.Year, _DayPreview.DayData.Date.Month, _DayPreview.DayData.Date.Day).AddDays(-1);

                    // The new DateTime drops the time of day, so the previous day is compared at
                    // midnight against the full effective start date and time.
                    if (dateDayPrevious < _DataModel.Configuration.EffectiveStartDate) return;

                    if (!_YearsCollection.Contains(dateDayPrevious.Year))
                    {
                        SetCalendarYear(dateDayPrevious.Year);
                    }

                    YearData currYearDData = _YearsCollection.GetYear(dateDayPrevious.Year);
                    DayData dayPreData;
                    try
                    {
                        dayPreData = currYearDData.GetMonth((MonthNames)dateDayPrevious.Month).GetDay(dateDayPrevious.Day);
                    }
                    catch
                    {
                        return;
                    }

                    _DayPreview = new DayPreviewViewModel(dayPreData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Day);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Mirror of PagingLeft moving forward, except that the month case bounds only by year.
        /// </summary>
        private void PagingRight()
        {
            switch (_CurrentPreviewType)
            {
                case CalendarPreviewType.Year:
                    int yearNext = _YearPreview.YearData.Year + 1;

                    if (yearNext > _DataModel.Configuration.EffectiveEndDate.Year) return;

                    if (!_YearsCollection.Contains(yearNext))
                    {
                        SetCalendarYear(yearNext);
                    }

                    YearData yearNextData = _YearsCollection.GetYear(yearNext);

                    _YearPreview = new YearViewModel(_DataModel, yearNextData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Year);
                    break;

                case CalendarPreviewType.Month:

                    DateTime monthDateNext = new DateTime(_MonthPreview.MonthData.Date.Year, _MonthPreview.MonthData.Date.Month, 1).AddMonths(1);

                    // Only the year of the next month is checked, so every month of the effective
                    // end year is reachable, even after the end date.
                    if (monthDateNext.Year > _DataModel.Configuration.EffectiveEndDate.Year) return;

                    if (!_YearsCollection.Contains(monthDateNext.Year))
                    {
                        SetCalendarYear(monthDateNext.Year);
                    }

                    YearData currYearData = _YearsCollection.GetYear(monthDateNext.Year);
                    MonthData monthNextData;
                    try
                    {
                        monthNextData = currYearData.GetMonth((MonthNames)monthDateNext.Month);
                    }
                    catch
                    {
                        return;
                    }

                    _MonthPreview = new MonthViewModel(_DataModel, monthNextData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Month);
                    break;

                case CalendarPreviewType.Day:

                    DateTime dateDayNext = new DateTime(_DayPreview.DayData.Date.Year, _DayPreview.DayData.Date.Month, _DayPreview.DayData.Date.Day).AddDays(1);

                    // A day is reachable while its midnight is not after EffectiveEndDate. With
                    // the end at 2023-06-30 00:00, June 30 is still shown.
                    if (dateDayNext > _DataModel.Configuration.EffectiveEndDate) return;

                    if (!_YearsCollection.Contains(dateDayNext.Year))
                    {
                        SetCalendarYear(dateDayNext.Year);
                    }

                    YearData currYearDData = _YearsCollection.GetYear(dateDayNext.Year);
                    DayData dayNextData;
                    try
                    {
                        dayNextData = currYearDData.GetMonth((MonthNames)dateDayNext.Month).GetDay(dateDayNext.Day);
                    }
                    catch
                    {
                        return;
                    }

                    _DayPreview = new DayPreviewViewModel(dayNextData, _CurrentCalendarMode);
                    DisplayPreview(CalendarPreviewType.Day);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Redisplays the current preview type, which rebuilds that preview in the new mode. The
        /// other cached previews are rebuilt only when they are next displayed.
        /// </summary>
        private void SetCalendarMode(CalendarMode calendarMode)
        {
            _CurrentCalendarMode = calendarMode;
            DisplayPreview(_CurrentPreviewType);
        }
    }
}
