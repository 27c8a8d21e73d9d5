/*
 * Lists the periods a logged-entry filter can choose, from any time through fixed windows of hours
 * or days to a custom range; each value carries a LocalizedDescription with a resource key and a
 * default English label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.SystemModule.Enums
{
    public enum LoggedPeriodType
    {
        [LocalizedDescription("System_LoggedPeriodType_AnyTime", "Any time")]
        AnyTime,
        [LocalizedDescription("System_LoggedPeriodType_LastHour", "Last hour")]
        LastHour,
        [LocalizedDescription("System_LoggedPeriodType_Last12Hour", "Last 12 hours")]
        Last12Hour,
        [LocalizedDescription("System_LoggedPeriodType_LastDay", "Last day")]
        LastDay,
        [LocalizedDescription("System_LoggedPeriodType_Last7Day", "Last 7 days")]
        Last7Day,
        [LocalizedDescription("System_LoggedPeriodType_Last30Day", "Last 30 days")]
        Last30Day,
        [LocalizedDescription("System_LoggedPeriodType_CustomRange", "Custom range")]
        CustomRange
    }
}
