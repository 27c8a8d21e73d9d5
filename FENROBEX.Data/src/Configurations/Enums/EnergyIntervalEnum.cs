/*
 * Lists energy interval choices in a byte-backed enum, where values are positions and not minute
 * counts. The first ten members carry localized labels and the rest are plain names. Every value
 * must stay within 0 to 255.
 */
using FENROBEX.Translator.Utils;
using System.Linq;
using FENROBEX.Translator;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Value is n minutes received from GUI Configuration, TRM Config
    /// </summary>
    public enum EnergyIntervalEnum : byte 
    {

        /// <summary>
        /// Minute1 is fixed at 0 and the members after it count up by one, so Minute5 is 1 and
        /// Minute15 is 3, not 5 or 15.
        /// </summary>
        [LocalizedDescription("Common_EnergyIntervalEnum_Minute1", "1 min")]
        Minute1 = 0,
        [LocalizedDescription("Common_EnergyIntervalEnum_Minute5", "5 min")]
        Minute5,
        [LocalizedDescription("Common_EnergyIntervalEnum_Minute10", "10 min")]
        Minute10,
        [LocalizedDescription("Common_EnergyIntervalEnum_Minute15", "15 min")]
        Minute15,
        [LocalizedDescription("Common_EnergyIntervalEnum_Minute30", "30 min")]
        Minute30,
        [LocalizedDescription("Common_EnergyIntervalEnum_Hour1", "1 hour")]
        Hour1,
        [LocalizedDescription("Common_EnergyIntervalEnum_Hour2", "2 hour")]
        Hour2,
        [LocalizedDescription("Common_EnergyIntervalEnum_Day1", "1 day")]
        Day1,
        [LocalizedDescription("Common_EnergyIntervalEnum_Week1", "1 week")]
        Week1,
        /// <summary>
        /// Month1 ends the labelled range at 9.
        /// </summary>
        [LocalizedDescription("Common_EnergyIntervalEnum_Month1", "1 month")]
        Month1,
        // Names the server and other parts use.
        Interval_15Minute,
        /// <summary>
        /// Minute follows Interval_15Minute, which is 10, so Minute is 11; inserting a member
        /// anywhere here renumbers everything below it.
        /// </summary>
        Minute,
        _5Min,
        _10Min,
        _15Min,
        _30Min,
        Hourly,
        _2Hourly,
        Daily,
        Weekly,
        BillingMonth,
        EnergyHourInterval,
        EnergyDayInterval,
        EnergyMonthInterval,
        MiniteOne,
        MiniteFive,
        MinuteTen,
        MiniteFifteen,
        MiniteThirty,
        Hour,
        Hour2_NotDisplay,
        Monthly,
        Interval1Min,
        Interval1Hour,
        _1minute,
        _5minutes,
        _10minutes,
        _15minutes,
        _30minutes,
        _1hour,
        _2hours,
        _1day,
        _1week,
        _1month,
        Day,
        Month,
        Year,
        Type,
        None,
        NotPossible,
        FiveMinute,
        TenMinute,
        FifteenMinute,
        ThirtyMinute,
        OneHour,
        TwoHours,
        ThreeHours,
        SixHours,
        OneDay,
        /// <summary>
        /// FifteenMin, the last member, is 59.
        /// </summary>
        FifteenMin
    }
}
