/*
 * A trigger that repeats every RepeatInterval of RepeatIntervalUnit in a time zone, counting its
 * firings, with read-only daylight-saving hour settings.
 */
using System;

using Quartz.Spi;

namespace Quartz
{
    public interface ICalendarIntervalTrigger : ITrigger
    {
        IntervalUnit RepeatIntervalUnit { get; set; }

        int RepeatInterval { get; set; }

        int TimesTriggered { get; set; }

        TimeZoneInfo TimeZone { get; }

        bool PreserveHourOfDayAcrossDaylightSavings { get; }

        bool SkipDayIfHourDoesNotExist { get; }
    }
}
