/*
 * Four look-back periods, from hour to month, numbered implicitly 0 to 3.
 */
namespace FENROBEX.Mobile.Data.Enums
{
    public enum EventsBackTimePeriodMode
    {
        LastHour,
        LastDay,
        LastWeek,
        LastMonth
    }
}
