/*
 * Byte codes for compliance categories. Values 1 to 12 match ComplianceType by meaning, but here 0
 * is the overall result, while in ComplianceType 0 is Invalid and Overall is 13.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeCompliancesType : byte
    {
        OverAll = 0,
        Frequency = 1,
        VoltVariation = 2,
        RapidVoltChange = 3,
        VoltDips = 4,
        ShortVoltInterruptions = 5,
        LongVoltInterruptions = 6,
        TemporaryOverVoltage = 7,
        TransientOverVoltage = 8,
        VoltageUnbalance = 9,
        VoltageHarmonic = 10,
        InterHarmonicVoltageHarmonic = 11,
        FlickerSeverity = 12,
    }
}
