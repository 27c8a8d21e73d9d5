/*
 * Byte-coded; NotDefined, value zero, applies no voltage or current phase check.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    internal enum VoltageCurrentEnum:byte
    {
        NotDefined,
        Voltage,
        Current
    }
}
