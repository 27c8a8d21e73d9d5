// Stand-in for Quartz.NET 2.x: the registry serves Quartz only from 3.x on, whose API differs.
// Calendars that leave times out of a trigger's schedule.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quartz.Impl.Calendar
{
    /// <summary>
    /// Includes every time its base calendar (if any) includes; subclasses leave out more.
    /// Times are judged in TimeZone (local unless set).
    /// </summary>
    [Serializable]
    public class BaseCalendar : ICalendar
    {
        private ICalendar calendarBase;
        private string description;
        private TimeZoneInfo timeZone;

        public BaseCalendar()
        {
        }

        public BaseCalendar(ICalendar baseCalendar)
        {
            calendarBase = baseCalendar;
        }

        public ICalendar CalendarBase
        {
            get { return calendarBase; }
            set { calendarBase = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public TimeZoneInfo TimeZone
        {
            get { return timeZone ?? (timeZone = TimeZoneInfo.Local); }
            set { timeZone = value; }
        }

        public virtual bool IsTimeIncluded(DateTimeOffset timeUtc)
        {
            return calendarBase == null || calendarBase.IsTimeIncluded(timeUtc);
        }

        /// <summary>The first included time at or after the given one.</summary>
        public virtual DateTimeOffset GetNextIncludedTimeUtc(DateTimeOffset timeUtc)
        {
            return calendarBase == null ? timeUtc : calendarBase.GetNextIncludedTimeUtc(timeUtc);
        }

        /// <summary>The wall-clock day of the time in TimeZone.</summary>
        protected DateTime LocalDate(DateTimeOffset timeUtc)
        {
            return TimeZoneInfo.ConvertTime(timeUtc, TimeZone).Date;
        }

        /// <summary>The UTC time at which the given wall-clock day starts in TimeZone.</summary>
        protected DateTimeOffset StartOfDay(DateTime localDate)
        {
            DateTime local = DateTime.SpecifyKind(localDate.Date, DateTimeKind.Unspecified);
            while (TimeZone.IsInvalidTime(local))
            {
                local = local.AddMinutes(30);
            }
            return new DateTimeOffset(local, TimeZone.GetUtcOffset(local)).ToUniversalTime();
        }

        /// <summary>Steps day by day from the given time until both this calendar and its base include it.</summary>
        protected DateTimeOffset NextIncludedDay(DateTimeOffset timeUtc, Func<DateTime, bool> dayExcluded)
        {
            DateTimeOffset time = NextIncludedByBase(timeUtc);
            for (int i = 0; i < 366 * 10 && dayExcluded(LocalDate(time)); i++)
            {
                time = NextIncludedByBase(StartOfDay(LocalDate(time).AddDays(1)));
            }
            return time;
        }

        private DateTimeOffset NextIncludedByBase(DateTimeOffset timeUtc)
        {
            return calendarBase == null ? timeUtc : calendarBase.GetNextIncludedTimeUtc(timeUtc);
        }

        public virtual object Clone()
        {
            BaseCalendar copy = (BaseCalendar)MemberwiseClone();
            if (calendarBase != null)
            {
                copy.calendarBase = (ICalendar)calendarBase.Clone();
            }
            return copy;
        }
    }

    /// <summary>Leaves out whole days (holidays), given by date.</summary>
    [Serializable]
    public class HolidayCalendar : BaseCalendar
    {
        private SortedSet<DateTime> dates = new SortedSet<DateTime>();

        public HolidayCalendar()
        {
        }

        public HolidayCalendar(ICalendar baseCalendar) : base(baseCalendar)
        {
        }

        public void AddExcludedDate(DateTime excludedDateUtc)
        {
            dates.Add(excludedDateUtc.Date);
        }

        public override bool IsTimeIncluded(DateTimeOffset timeUtc)
        {
            return base.IsTimeIncluded(timeUtc) && !dates.Contains(LocalDate(timeUtc));
        }

        public override DateTimeOffset GetNextIncludedTimeUtc(DateTimeOffset timeUtc)
        {
            return NextIncludedDay(timeUtc, day => dates.Contains(day));
        }

        public override object Clone()
        {
            HolidayCalendar copy = (HolidayCalendar)base.Clone();
            copy.dates = new SortedSet<DateTime>(dates);
            return copy;
        }
    }
}
