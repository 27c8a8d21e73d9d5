namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    /// <summary>
    ///  Enumerates Topology Base Channel Type
    /// </summary>
    public enum TopologyBaseChannelType
    {
        /// <summary>
        ///  Based on Voltages Only
        /// </summary>
        BasedOnVolagesOnly,

        /// <summary>
        ///  Based on currrents Only
        /// </summary>
        BasedOnCurrentsOnly,

        /// <summary>
        ///  Based on currrents and Voltages
        /// </summary>
        BasedOnVoltagesAndCurrents,

        NONE,
    }
}
