/*
 * Time ranges a user can pick, each with a LocalizedDescription key and label. Three labels name
 * rolling spans rather than calendar units: LastMonth shows "Last 30 days", LastWeek "Last 7 days"
 * and Yesterday "Last 24 hours". All is first and so has value 0; inserting a member shifts the
 * values of those after it.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum TimeIntervalType {
        [LocalizedDescription("Investigation_TimeIntervalType_All", "All")]
        All,

        [LocalizedDescription("Investigation_TimeIntervalType_SelectedInterval", "Selected interval")]
        SelectedInterval,

        [LocalizedDescription("Investigation_TimeIntervalType_ThisMonth", "This month")]
        ThisMonth,

        [LocalizedDescription("Investigation_TimeIntervalType_ThisWeek", "This week")]
        ThisWeek,

        [LocalizedDescription("Investigation_TimeIntervalType_Today", "Today")]
        Today,

        [LocalizedDescription("Investigation_TimeIntervalType_LastMonth", "Last 30 days")]
        LastMonth,

        [LocalizedDescription("Investigation_TimeIntervalType_LastWeek", "Last 7 days")]
        LastWeek,

        [LocalizedDescription("Investigation_TimeIntervalType_Yesterday", "Last 24 hours")]
        Yesterday,

        [LocalizedDescription("Investigation_TimeIntervalType_LastHour", "Last hour")]
        LastHour,

        [LocalizedDescription("Investigation_TimeIntervalType_RealTime", "Real time")]
        RealTime
    }
}
