namespace FENROBEX.ModbusGateway
{
    /// <summary>
    /// Operation types of the gateway's own replies that OperationType does not hold; a reply record
    /// carries them cast to OperationType (the real-time start and stop replies).
    /// </summary>
    public enum OperationTypeCustom
    {
        RealTimeStartedAsync = 200001,
    }
}
