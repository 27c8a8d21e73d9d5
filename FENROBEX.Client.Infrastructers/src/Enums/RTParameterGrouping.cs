using FENROBEX.Translator.Utils;
namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Real time parameter grouping
    /// </summary>
    public enum RTParameterGrouping
    {
        /// <summary>
        /// Grouping by channel
        /// </summary>
        [LocalizedDescription("Inf_RTParameterGrouping_ByChannel", "By channel")]
        ByChannel,

        /// <summary>
        /// Grouping by network and feeder
        /// </summary>
        [LocalizedDescription("Inf_RTParameterGrouping_ByNetworkFeeder", "By network/feeder")]
        ByNetworkFeeder,
    }
}
