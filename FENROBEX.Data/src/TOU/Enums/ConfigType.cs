/*
 * Kinds of calendar configuration item, numbered from CalendarName at 0 in the order declared.
 * SeasonsAndSpecialDays ends the list at 10, and SeasonAndSpecialDays is a different member at 8.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum ConfigType
    {
        CalendarName=0,
        UtilityCompanyName,
        Description,
        EffectiveStartDate,
        EffectiveEndDate,
        WeekStartsAt,
        SeasonRemoved,
        // Names the server and other parts use.
        Calendar,
        SeasonAndSpecialDays,
        Season,
        SeasonsAndSpecialDays
    }
}
