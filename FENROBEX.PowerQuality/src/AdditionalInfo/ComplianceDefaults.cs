/*
 * Supplies 5 as the default minor-tick count for trends, through a static getter.
 */
namespace FENROBEX.PowerQuality.AdditionalInfo
{
    internal class ComplianceDefaults
    {
        public static short NUM_OF_MINOR_TICKS_IN_TREND { get; } = 5;
    }
}
