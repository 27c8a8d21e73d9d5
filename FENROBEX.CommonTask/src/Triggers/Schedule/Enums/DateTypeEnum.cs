/*
 * Schedule repeat periods, numbered from Hourly 0 up to Yearly 4.
 */
namespace FENROBEX.Data.Triggers.Schedule.Enums
{
    public enum DateTypeEnum
    {
        Hourly = 0,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
