namespace FENROBEX.Data.Configurations.Enums
{
    public enum  ModbusConnectionTypeEnum 
    {
        /// <summary>
        /// Values start at 1, so zero is not a defined member.
        /// </summary>
        RTU=1,
        ASCII=2, //not supported
        TCP=3 //not supported in gatewayconnection - it is switched in modbus app
    }
}
