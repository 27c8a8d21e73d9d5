using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the power factor mode
    /// </summary>
    public enum PowerFactorDisplayModeEnum
    {
        /// <summary>
        /// Load type of checking power factor
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_PowerFactorDisplayMode_Load", "Load")]
        Load = 0,

        /// <summary>
        /// Source type of checking power factor
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_PowerFactorDisplayMode_Source", "Source")]
        Source = 1,
        MeasuredOnLineFENROBEX,
        Numerical,
        // Names the server and other parts use.
        kActualDisplay,
        CapInd,
        Angle,
        Value,
        CAPACITIVE_POSITIVE_INDUCTIVE_NEGATIVE,
        Cap,
        Ind,
        Old,
        IDTFormat,
        CosPhi,
        PercentageOfCapInd,
        Normalized,
        Default,
        Calculated,
        PF_3Segment,
        HIDE_OPERATION,
        Compensation,
        NativeMeterDisplay,
        Gpin,
        Natural,
        WithoutSign,
        CapacitorInductor,
        Normal,
        Direction,
        CAP1_IND1,
        CAP2_IND2
    }

    /// <summary>
    /// Specifies list of the power factor minimum and maximum display options
    /// </summary>
    public enum PowerFactorMinMaxDisplayEnum
    {
        /// <summary>
        /// The min and max angle will be displayed
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_PowerFactorMinMaxDisplay_Angle", "By angle")]
        ByAngle = 0,

        /// <summary>
        /// The min and max chart will be displayed
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_PowerFactorMinMaxDisplay_Chart", "By chart")]
        ByChart = 1,
    }
}
