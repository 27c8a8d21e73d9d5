namespace FENROBEX.Modbus.Enums
{
    /// <summary>
    /// The exceptions a Modbus device reports in an error reply (codes 01 to 08, 0A and 0B);
    /// ModbusGatewayUtils maps each received code to a member and throws with its name.
    /// </summary>
    public enum ModbusExceptionEnum
    {
        IllegalFunction = 0,
        IllegalDataAddress = 1,
        IllegalDataValue = 2,
        SlaveDeviceFailure = 3,
        Acknowledge = 4,
        SlaveDeviceBusy = 5,
        NegativeAcknowledge = 6,
        MemoryParityError = 7,
        GatewayPathUnavailable = 8,
        GatewayTargetDeviceFailedToResponse = 9,
    }
}
