/*
 * Lists compliance categories, then measurement periods and aggregation intervals, in one
 * int-backed enum; members number implicitly, so inserting one shifts every later value.
 */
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
        Overall,
        /// <summary>
        /// Period and aggregation members follow the categories: Overall is 13, so Period10mS is 14
        /// and Harmonics3Sec is 25.
        /// </summary>
        Period10mS,
        Period200mS,
        Period3S,
        Aggregate10mS,
        Aggregate150_180Cycle,
        Aggregate12CycleCycleShift,
        Aggregate200mS,
        Aggregate200mSCycleShift,
        Aggregate3S,
        Aggregate3SCycleShift,
        AggregateWeeklyPQCompliance,
        Harmonics3Sec
    }
}
