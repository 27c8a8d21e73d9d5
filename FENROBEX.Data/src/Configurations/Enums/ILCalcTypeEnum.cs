namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// The ordinals 0, 1 and 2 differ from the TRM codes 0, 5 and 10 in the member comments, so
    /// conversion must map each one explicitly.
    /// </summary>
    public enum ILCalcTypeEnum : byte
    {
        /// <summary>
        /// Calc TRM Code: 0
        /// </summary>
        AutoTotal,

        /// <summary>
        /// Calc TRM Code: 5
        /// </summary>
        AutoByPhase,

        /// <summary>
        /// Calc TRM Code: 10
        /// </summary>
        Manual,
        Total,
        ByPhase,
        TotalCurrentMinusILN,
        Sum,
        // Names the server and other parts use.
        ConvertPowerDataToCurrent,
        FixedRatedCurrent,
        Avg,
        NotNeedCalc,
        SelfCalc,
        Predominant,
        AllPhases
    }
}
