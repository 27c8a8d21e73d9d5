namespace FENROBEX.Server.Components.Enums
{
    /// <summary>
    /// Represents the possible aprroaches component can use to request the data from device
    /// or gateway
    /// </summary>
    public enum DeviceGatewayRequestAproach
    {
        /// <summary>
        /// Directly from (to) device over the appropriate port (depending on the device GUID) in
        /// the command line.
        /// </summary>
        RequestDevice,
        /// <summary>
        /// Directly from (to) gateway over the appropriate port (depending on the gateway GUID)
        /// in the command line.
        /// </summary>
        RequestGatewayDirectly,
        /// <summary>
        /// Directly from device over port 4 in command. This type is suitable to request device
        /// configurations. (It is also possible to use component ID as port (always '0'or '1') 
        /// but SetDeviceConfiguration is recommended)
        /// </summary>
        SetDeviceConfiguration
    }
}
