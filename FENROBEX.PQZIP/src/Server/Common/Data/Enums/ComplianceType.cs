/*
 * Compliance categories, with Invalid at 0 and Overall at 13. Values 1 to 12 share meaning with
 * CodeCompliancesType, but the two differ at 0.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum ComplianceType
    {
        Invalid,
        VoltageFrequency,
        VoltVariations,
        RapidVoltChange,
        VoltageDips,
        ShortVoltInterruptions,
        LongVoltInterruptions,
        OverVoltage,
        Transients,
        VoltageUnbalance,
        VoltageHarmonics,
        VoltageInterharmonics,
        FlickerSeverity,
        Overall
    }
}
