/*
 * Lists the time spans Day, Week and Month, each tagged with a translation key and a default
 * display text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Schedule.Enums
{
    public enum DateTimeResolution
    {
        [LocalizedDescriptionAttribute("Schedule_TaskLog_DaySelections", "Day")]
        Day,
        [LocalizedDescriptionAttribute("Schedule_TaskLog_WeekSelections", "Week")]
        Week,
        [LocalizedDescriptionAttribute("Schedule_TaskLog_MothSelections", "Month")]
        Month

    }

}
