namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    /// <summary>
    /// The electrical tag type that we have in the configuration file.
    /// </summary>
    public enum ElectricalTagType
    {
        /// <summary>
        /// The voltage and current tag
        /// </summary>
        VoltageAndCurrent,
        /// <summary>
        /// The current tag
        /// </summary>
        Current,
        /// <summary>
        /// The voltage tag
        /// </summary>
        Voltage,
        // Names the server and other parts use.
        EmptyFeeder
    }
}
