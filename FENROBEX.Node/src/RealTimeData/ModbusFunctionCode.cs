/*
 * Names Modbus function codes 3 and 4; their underlying integer values are 0 and 1.
 */
namespace FENROBEX.Node.RealTimeData
{
    enum ModbusFunctionCode
    {
        FunctionCode3,
        FunctionCode4,
    }
}
