/*
 * Lists time resolution units, Nanosecond 0 to None 15; values don't track duration, as
 * Microsecond 5 comes after TenMicrosecond 3.
 */
namespace FENROBEX.CommonUI.Utils
{
    public enum TimeResolutionType
    {
        Nanosecond,
        TenNanosecond,
        HundredNanosecond,
        TenMicrosecond,
        HundredMicrosecond,
        Microsecond,
        TenMillisecond,
        HundredMillisecond,
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year,
        None
    }
}
