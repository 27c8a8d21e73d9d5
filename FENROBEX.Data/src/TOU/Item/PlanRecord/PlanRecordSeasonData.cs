using System;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Utils;

namespace FENROBEX.Data.TOU.Item.PlanRecord
{
    /// <summary>
    /// A season: a yearly range of days from its start day to its end day (both included). Each
    /// end is a calendar date (TimePeriod gives its month and day) or a weekday rule such as
    /// "last Sunday of October", worked out again in the year of the date tested.
    /// </summary>
    public class PlanRecordSeasonData : PlanRecordBaseData
    {
        private SeasonRecordElementData _startDay;
        private SeasonRecordElementData _endDay;

        public PlanRecordSeasonData()
        {
            _startDay = new SeasonRecordElementData();
            _endDay = new SeasonRecordElementData();
        }

        public PlanRecordSeasonData(Guid id, TimePeriodData timePeriod, int priority, BaseGroupData prevDayPartData, string name,
            SeasonRecordElementData startDay = null, SeasonRecordElementData endDay = null, string color = null)
            : base(id, timePeriod, priority, prevDayPartData, name, color)
        {
            _startDay = startDay ?? new SeasonRecordElementData();
            _endDay = endDay ?? new SeasonRecordElementData();
        }

        /// <summary>
        /// Seasons and special days share one collection; a special day carries the holiday priority.
        /// </summary>
        public bool IsSpecialDay
        {
            get { return Priority == (int)PriorityType.HolidayPriority; }
        }

        public DateTime StartDate
        {
            get { return TimePeriod.StartTime; }
            set { TimePeriod.StartTime = value; }
        }

        public DateTime EndDate
        {
            get { return TimePeriod.EndTime; }
            set { TimePeriod.EndTime = value; }
        }

        public DateTypeEnum StartDateType
        {
            get { return _startDay.DateType; }
            set { _startDay.DateType = value; }
        }

        public DateTypeEnum EndDateType
        {
            get { return _endDay.DateType; }
            set { _endDay.DateType = value; }
        }

        public DayAppearance StartDayAppearance
        {
            get { return _startDay.DayAppearance; }
            set { _startDay.DayAppearance = value; }
        }

        public DayAppearance EndDayAppearance
        {
            get { return _endDay.DayAppearance; }
            set { _endDay.DayAppearance = value; }
        }

        public DaysOfWeek SelectedWeekStartDay
        {
            get { return _startDay.SelectedWeektDay; }
            set { _startDay.SelectedWeektDay = value; }
        }

        public DaysOfWeek SelectedWeekEndDay
        {
            get { return _endDay.SelectedWeektDay; }
            set { _endDay.SelectedWeektDay = value; }
        }

        public MonthNames SelectedStartMonthName
        {
            get { return _startDay.SelectedMonthName; }
            set { _startDay.SelectedMonthName = value; }
        }

        public MonthNames SelectedEndMonthName
        {
            get { return _endDay.SelectedMonthName; }
            set { _endDay.SelectedMonthName = value; }
        }

        /// <summary>
        /// True when the time falls on a day of the season in its own year. A season whose end day
        /// comes before its start day runs over the new year (1 November to 31 January covers
        /// 15 December and 10 January, not 1 March).
        /// </summary>
        public bool IsContainDateTime(DateTime time)
        {
            DateTime start = GetDayInYear(time.Year, _startDay, StartDate, true);
            DateTime end = GetDayInYear(time.Year, _endDay, EndDate, false).AddDays(1);

            if (start < end)
                return time >= start && time < end;

            return time >= start || time < end;
        }

        private static DateTime GetDayInYear(int year, SeasonRecordElementData day, DateTime calendarDate, bool isStartDate)
        {
            if (day.DateType == DateTypeEnum.OnTheXNumberXDayXMonth)
                return DateTimeManipulations.GetDateOfDayOfWeekOfMonth(year, day.DayAppearance, day.SelectedWeektDay, day.SelectedMonthName);

            return DateTimeManipulations.GetDateAccordinLeapYear(year, calendarDate.Month, calendarDate.Day, isStartDate);
        }
    }
}
