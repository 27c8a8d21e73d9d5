/*
 * Four download schedule names, numbered implicitly 0 to 3.
 */
namespace FENROBEX.Data.DataFetcher.Utilities
{
    public enum Attributes
    {
       DownlloadSchedule,

        DownlloadScheduleDays,

        DownlloadScheduleStart,

        DownlloadScheduleEnd,

    }
}
