namespace FENROBEX.Data.Triggers.Schedule.Enums
{
    /// <summary>
    /// DayInterval is 0. The last two modes separate a fixed day number in the month from a
    /// non-fixed day in the month.
    /// </summary>
    public enum ScheduleModeEnum
    {
        DayInterval = 0,
        EveryWeekday,
        FixedDayInMonth,
        NotFixedDayInMonth,
        LastMonthDay,
        SpecificWeekDay,
        // Names the server and other parts use.
        DayReoccurrence,
        WeekDays,
        Monthly,
        DayInMonth
    }
}
