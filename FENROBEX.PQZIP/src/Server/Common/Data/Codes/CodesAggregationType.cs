/*
 * Byte codes for aggregation intervals. Values follow declaration order, not length: OneMonth
 * comes before OneWeek and OneMinute is 15, so comparing codes does not compare durations.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesAggregationType : byte
    {
        Automatic = 0,
        Base,
        TenMinutes,
        TwoHours,
        BaseClassA,
        ThreeSeconds,
        TenSeconds,
        FiveMinutes,
        FifteenMinutes,
        ThirtyMinutes,
        OneHour,
        OneDay,
        OneMonth,
        OneWeek,
        OneYear,
        OneMinute
    }
}
