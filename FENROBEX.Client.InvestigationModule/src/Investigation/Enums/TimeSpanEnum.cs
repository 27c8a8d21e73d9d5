/*
 * Fixed interval lengths from one second to one year, each labelled with a leading "1". The keys
 * use the prefix Investigation_IntervalEnum, not the enum's own name, so a search for TimeSpanEnum
 * will not find them.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum TimeSpanEnum {
        [LocalizedDescription("Investigation_IntervalEnum_Second", "1 Second")]
        Second,
        [LocalizedDescription("Investigation_IntervalEnum_Minute", "1 Minute")]
        Minute,
        [LocalizedDescription("Investigation_IntervalEnum_Hour", "1 Hour")]
        Hour,
        [LocalizedDescription("Investigation_IntervalEnum_Day", "1 Day")]
        Day,
        [LocalizedDescription("Investigation_IntervalEnum_Week", "1 Week")]
        Week,
        [LocalizedDescription("Investigation_IntervalEnum_Month", "1 Month")]
        Month,
        [LocalizedDescription("Investigation_IntervalEnum_Year", "1 Year")]
        Year
    }
}
