/*
 * Two periods for fixed charges: Day is 0 and Month is 1. Both labels come from scheduling
 * localization keys.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ChargeFixUnitsEnum
    {
        [LocalizedDescription("Schedule_TaskLog_DaySelections", "Day")]
        Day,
        [LocalizedDescription("Schedule_TaskLog_MothSelections", "Month")]
        Month,
    }
}
