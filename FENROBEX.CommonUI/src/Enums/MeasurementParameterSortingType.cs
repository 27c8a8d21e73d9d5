using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the possible options of sorting measurement parameters
    /// </summary>
    public enum MeasurementParameterSortingType
    {
       /// <summary>
        /// All
       /// </summary>
        [LocalizedDescriptionAttribute("Common_All", "All")]
        All = 0,

        /// <summary>
        /// By Network/Feeder parameter heirarchy
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Logical", "Logical")]
        ByNetworkFeeder = 1,

        /// <summary>
        /// By channel
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Channel", "Channel")]
        ByChannel = 2,

        /// <summary>
        ///  Additional
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Additional", "Additional")]
        ByAdditional = 3,
        None,
        Unspecified,
        Upstream,
        Phases,
        Custom,
        // Names the server and other parts use.
        FeederNetwork,
        Channel,
        NetworkFeeder,
        Default,
        ChannelOnly,
        NetworkAndFeederOnly,
        CustomOnly,
        NoSort,
        DontSort,
        Undefined,
        ParamByChannels,
        ParamByFeeders,
        ParamCustom,
        NoSorting,
        Channels,
        SortByLocationAndPhases,
        ChooseCustomParameters,
        ParameterSortedByPhaseFirst,
        DisplayAll,
        DisplayPerChannel,
        DisplayPerNetworkFeeder,
        DisplayCustomParameters,
        SortedByFeederNetwork,
        SortedByChannel,
        SortedByCustomGroups,
        ByFeedersNetwork,
        ByChannels,
        ByCustom,
        Type,
        Sequence,
        Waveform,
        Digital,
        ByCustomGroup,
        NoSpecificSort
    }
}
