using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common.Enums
{
    /// <summary>
    /// Indicates the resolution type of a parameter (defined for each parameter in it's XML file)
    /// </summary>
    public enum ResolutionTypeGroup
    {
        None,

        LowResolution,

        HighResolution,

        WaveformResolution,

        /// <summary>
        /// Members take implicit values 0 to 4, so inserting one in the middle renumbers every
        /// later member.
        /// </summary>
        EnergyResolution,
        Standard
    }

    /// <summary>
    /// Byte-backed with implicit values; NotDefined is last (4), not 0, so a default-initialized
    /// field reads as OnlyFeeders.
    /// </summary>
    public enum GroupParameterMode : byte
    {
        /// <summary>
        /// Only feeder parameters
        /// </summary>
        OnlyFeeders,

        /// <summary>
        /// Only channel parameters
        /// </summary>
        OnlyChannels,

        /// <summary>
        /// Both channel and feeder parameters
        /// </summary>
        BothChannelAndFeeders,

        /// <summary>
        /// Only data access parameters (for example: Thd_PhaseAvr_Max, I_pos_Sag_Min, T1Count)
        /// </summary>
        Additional,

        /// <summary>
        /// not defined
        /// </summary>
        NotDefined,
        // Names the server and other parts use.
        NODENetwork,
        Channel,
        PQSystem,
    }
}
