/*
 * Numbers the aggregation intervals with codes 0x00 to 0x0F; the codes are not in time order, so
 * OneMinute is 0x0F, after OneYear at 0x0E.
 */
namespace FENROBEX.Server.MathProcessor.Enums
{
    public enum CodesAggregationType
    {
        Automatic = 0x00,
        Base = 0x01,
        TenMinutes = 0x02,
        TwoHours = 0x03,
        BaseClassA = 0x04,
        ThreeSeconds = 0x05,
        TenSeconds = 0x06,
        FiveMinutes = 0x07,
        FifteenMinutes = 0x08,
        ThirtyMinutes = 0x09,
        OneHour = 0x0A,
        OneDay = 0x0B,
        OneMonth = 0x0C,
        OneWeek = 0x0D,
        OneYear = 0x0E,
        OneMinute = 0x0F
    }
}
