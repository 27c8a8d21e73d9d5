/*
 * Which statistic a value holds: base, min, max, average, sum, or min, max and average together.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesAttribute : byte
    {
        Base,
        Min,
        Max,
        Avg,
        Sum,
        MinMaxAvg
    }
}
