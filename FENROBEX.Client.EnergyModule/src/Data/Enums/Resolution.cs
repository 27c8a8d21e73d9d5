/*
 * Time periods for energy queries and their comparisons. Every member has a localization key and
 * fallback label except the trailing Minute, Hour and None. Plain period lengths, presets relative
 * to now, and compare-to offsets sit side by side, told apart only by their names and labels.
 * Values are implicit ordinals, so adding or moving a member renumbers every member after it.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum Resolution
    {
        /// <summary>
        /// Day is 0 and therefore the value of default(Resolution); Day through Custom hold 0 to 4.
        /// </summary>
        [LocalizedDescription("Energy_Resolution_Day", "Day")]
        Day,             
        [LocalizedDescription("Energy_Resolution_Week", "Week")]
        Week,            
        [LocalizedDescription("Energy_Resolution_Month", "Month")]
        Month,           
        [LocalizedDescription("Energy_Resolution_Year", "Year")]
        Year,
        [LocalizedDescription("Energy_Resolution_Custom", "Custom")]
        Custom,
        [LocalizedDescription("Energy_Resolution_Today", "Today")]
        Today,           
        [LocalizedDescription("Energy_Resolution_Yesterday", "Yesterday")]
        Yesterday,
        /// <summary>
        /// CompareTo (7) comes just before the members labelled as comparison ranges, such as
        /// previous day or same day last year.
        /// </summary>
        [LocalizedDescription("Energy_Resolution_CompareTo", "Compare to")]
        CompareTo,
        [LocalizedDescription("Energy_Resolution_PreviousDay", "Previous day")]
        PreviousDay,
        [LocalizedDescription("Energy_Resolution_SameDayLastWeek", "Same day last week")]
        SameDayLastWeek,
        [LocalizedDescription("Energy_Resolution_SameDayLastYear", "Same day last year")]
        SameDayLastYear,
        [LocalizedDescription("Energy_Resolution_SameDayOfWeekLastYear", "Same day of week last year")]
        SameDayOfWeekLastYear,
        /// <summary>
        /// Last7Days (12) through LastYear (20) are labelled as ranges relative to the current
        /// date.
        /// </summary>
        [LocalizedDescription("Energy_Resolution_Last7Days", "Last 7 days")]
        Last7Days,
        [LocalizedDescription("Energy_Resolution_ThisWeek", "This week")]
        ThisWeek,
        [LocalizedDescription("Energy_Resolution_LastWeek", "Last week")]
        LastWeek,
        [LocalizedDescription("Energy_Resolution_Last30Days", "Last  30 days")]
        Last30Days,
        [LocalizedDescription("Energy_Resolution_ThisMonth", "This month")]
        ThisMonth,
        [LocalizedDescription("Energy_Resolution_LastMonth", "Last month")]
        LastMonth,
        [LocalizedDescription("Energy_Resolution_Last12Month", "Last 12 month")]
        Last12Month,
        [LocalizedDescription("Energy_Resolution_ThisYear", "This year")]
        ThisYear,
        [LocalizedDescription("Energy_Resolution_LastYear", "Last year")]
        LastYear,
        /// <summary>
        /// PreviousPeriod through WeeksAgo52 (21 to 24) carry comparison-style labels again;
        /// CustomPeriod (25) is displayed as Time range.
        /// </summary>
        [LocalizedDescription("Energy_Resolution_PreviousPeriod", "Previous period")]
        PreviousPeriod,
        [LocalizedDescription("Energy_Resolution_FourWeekAgo", "Four week ago")]
        FourWeekAgo,
        [LocalizedDescription("Energy_Resolution_PreviousYear", "Previous year")]
        PreviousYear,
        [LocalizedDescription("Energy_Resolution_WeeksAgo52", "52 weeks ago")]
        WeeksAgo52,
        [LocalizedDescription("Energy_Resolution_CustomPeriod", "Time range")]
        CustomPeriod,
        // Names the server and other parts use.
        Minute,
        Hour,
        /// <summary>
        /// None is 28, not 0, so an unset field reads as Day rather than None.
        /// </summary>
        None
    }
}
