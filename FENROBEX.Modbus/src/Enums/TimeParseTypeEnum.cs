namespace FENROBEX.Modbus.Enums
{
    /// <summary>
    /// How a Modbus gateway reads the device time stamp of a reply; it is configured by name
    /// (Enum.TryParse of the gateway's time parse type setting). OptimStandard and
    /// OptimStandardReverse read the device clock registers in their two byte layouts; None takes
    /// the host's time; Full reads a complete date and time from the device.
    /// </summary>
    public enum TimeParseTypeEnum
    {
        default_type = 0,
        None,
        OptimStandard,
        OptimStandardReverse,
        Full,
        Unknown,
    }
}
