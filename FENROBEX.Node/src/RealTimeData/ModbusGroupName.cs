/*
 * Names the Modbus value groups: RMS, THD, power and three I/O kinds.
 */
namespace FENROBEX.Node.RealTimeData
{
    public enum ModbusGroupName
    {
        RMS,
        THD,
        Power,
        IO_RELAY,
        IO_DIGITAL_OUTPUT,
        IO_DIGITAL_INPUT
    }
}
