/*
 * A calendar that chains to a base calendar, tests whether a UTC time is included, and finds the
 * next included time.
 */
using System;

namespace Quartz
{
    public interface ICalendar
        : ICloneable
    {
        string Description { get; set; }

        ICalendar CalendarBase { get; set; }

        bool IsTimeIncluded(DateTimeOffset timeUtc);
        DateTimeOffset GetNextIncludedTimeUtc(DateTimeOffset timeUtc);
    }
}
