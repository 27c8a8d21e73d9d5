/*
 * Units for a task's data duration. The first five, Minutes 0 through Month 4, carry a resource
 * key and fallback text for display, while Custom 5 and Months 6 carry none. Month and Months are
 * distinct values, so a comparison must pick one of them.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Tasks.Enums
{
    public enum DataDurationLength
    {
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_DataDuration_Mintues", "Minutes")]
        Minutes = 0,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_DataDuration_Hours", "Hours")]
        Hours,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_DataDuration_Days", "Days")]
        Days,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_DataDuration_Weeks", "Weeks")]
        Weeks,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_DataDuration_Month", "Month")]
        Month,
        Custom,
        // Names the server and other parts use.
        Months
    }
}
