/*
 * Preset spans for reporting data availability, stored as a byte with values 0 (ThisMonth) to 5
 * (Last24Hours). The members come in pairs for each span, a calendar period followed by a rolling
 * window: This month/Last 30 days, This week/Last 7 days, Today/Last 24 hours.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.System
{
    public enum DataAvailabilityDurationEnum : byte
    {
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_ThisMonth", "This month")]
        ThisMonth,
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_Last30Days", "Last 30 days")]
        Last30Days,
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_ThisWeek", "This week")]
        ThisWeek,
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_Last7Days", "Last 7 days")]
        Last7Days,
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_Today", "Today")]
        Today,
        [LocalizedDescription("Inf_DataAvailabilityDurationEnum_Last24Hours", "Last 24 Hours")]
        Last24Hours        
    }
}
