namespace FENROBEX.Server.Common.Data.Enums
{
    /// <summary>
    /// Invalid is zero, so an uninitialised value reads as Invalid.
    /// </summary>
    public enum  ComplianceType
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
