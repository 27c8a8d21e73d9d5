/*
 * Tells whether a quantity is voltage, current, both, or none.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesVoltageCurrentType : byte
    {
        Voltage,
        Current,
        VoltageAndCurrent,
        None
    }
}
