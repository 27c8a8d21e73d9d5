/*
 * Names of trigger settings: schedule, immediate and event configurations, event margins, time
 * offsets, data duration, recurrence by day, week, month and year, and run times. Values are
 * implicit, from 0 upward.
 */
namespace FENROBEX.Data.Triggers
{
    public enum Property
    {
        ScheduleTriggerConfigurations,
        ImmediateTriggerConfigurations,
        EventTriggerConfigurations,
        SelectedEvents,
        PreMargin,
        PostMargin,
        EventsSelectedToEventsLog,
        GMTOffset,
        GMTStartTimeOffset,
        TriggerEndTime,
        ShiftFromExecution,
        DataDurationAccordingToType,
        DataDurationType,
        ScheduleTriggerTypeConfigurations,
        ScheduleTriggerType,
        Trigger,
        Type,
        TimeAfterRoundHour,
        TimeSinceMidnight,
        Mode,
        DayReoccurrence,
        IsWeekStartOnSunday,
        WeekDayCount,
        WeekDay,
        WeeklyReoccurrence,
        DayInMonth,
        MonthlyReoccurrence,
        IsLastDayInMonth,
        NumberOfOccurrenceInMonth,
        YearlyReoccurrence,
        /// <summary>
        /// Month names a setting here; its value 30 is unrelated to the month numbers in MonthEnum.
        /// </summary>
        Month,
        DoRunNow,
        RunningTime,
        DataStartTime,
        DataEndTime,
        TaskStartTime,
        IsRunningTimeNow,
        CustomEvents,
        CustomEvent,
        EventConfigID,
        EventClass
    }
}
