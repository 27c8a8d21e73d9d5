/*
 * Lists four preset look-back spans, each with a translation key and an English default label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// wave fault location time period enumeration
    /// </summary>
    public enum FaultLocationTimePeriod
    {
        /// <summary>
        /// No values are explicit, so LastHour is 0 and LastMonth is 3. Reordering the members
        /// changes those numbers.
        /// </summary>
        [LocalizedDescription("Inf_RT_TimePeriod_LastHour", "Last hour")]
        LastHour,

        [LocalizedDescription("Inf_RT_TimePeriod_LastDay", "Last day")]
        LastDay,

        [LocalizedDescription("Inf_RT_TimePeriod_LastWeek", "Last week")]
        LastWeek,

        [LocalizedDescription("Inf_RT_TimePeriod_LastMonth", "Last month")]
        LastMonth
    }
}
