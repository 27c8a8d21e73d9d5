using FENROBEX.Translator.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// We can not use DataFetchType because #2 sent as SendConfigurationFrame2 and when the DataFetchTye=0 meaning Pull and #2 is optional - it does not mean we can not send it
    /// we have config frame that say data is floating point, Analog scalling etc...
    /// </summary>
    public enum PMUCommandTypeEnum:byte
    {
        /// <summary>
        /// Values start at 1 and rise in steps of one, so SendConfigurationFrame2 is 5; zero is not
        /// a defined command.
        /// </summary>
        [LocalizedDescription("Common_PMUCommandTypeEnum_DisableRealTimeData", "Disable Data")]
        DisableRealTimeData = 1,

        [LocalizedDescription("Common_PMUCommandTypeEnum_EnableRealTimeData", "Enable Data")]
        EnableRealTimeData,

        [LocalizedDescription("Common_PMUCommandTypeEnum_SendHeaderFrame", "Send Header")]
        SendHeaderFrame,
       
        /// <summary>
        /// Frame 1 and frame 2 are separate commands, so sending one never implies the other.
        /// </summary>
        [LocalizedDescription("Common_PMUCommandTypeEnum_SendConfigurationFrame1", "Send Configuration Frame 1")]
        SendConfigurationFrame1,

        [LocalizedDescription("Common_PMUCommandTypeEnum_SendConfigurationFrame2", "Send Configuration Frame 2")]
        SendConfigurationFrame2,
        VersionCheck,
        GetStatisticsInfo

    }
}
