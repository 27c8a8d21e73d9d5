namespace FENROBEX.Data.TOU.Enums
{
    /// <summary>
    /// CalendarDate is 0 and OnTheXNumberXDayXMonth is 1.
    /// </summary>
    public enum DateTypeEnum
    {
        CalendarDate,
        OnTheXNumberXDayXMonth,
        // Names the server and other parts use.
        DayAndMonth,
        ByDay,
        ByWeekday
    }
}
