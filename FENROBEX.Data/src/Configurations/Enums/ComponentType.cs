namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    ///  Possible types or Roles of a Component
    /// </summary>
    public enum ComponentType : byte
    {
        /// <summary>
        ///  A Physical component is a BlackBox.
        /// </summary>
        Physical,

        /// <summary>
        ///  Asset can have several BlackBoxs and virtual components.
        /// </summary>
        Asset,

        /// <summary>
        ///  Virtual component can be several physical and virtual components.
        /// </summary>
        Virtual,

        /// <summary>
        ///  Direct Devices are hardware that provide Comtrade files and it is connected directly.
        /// </summary>
        DirectDevice,

        /// <summary>
        ///  None type has not configuration
        /// </summary>
        None,
        // Names the server and other parts use.
        COMP,
        COMPONENT_CTD_100_PROCESS_DATA_MANAGER_BASE,
        Collector900,
        Collector1800,
        DemoCollector900,
        PQTV,
        Device
    }
}
