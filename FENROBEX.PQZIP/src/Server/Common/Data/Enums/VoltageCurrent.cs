/*
 * Selects voltage (0) or current (1), stored as an int.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum VoltageCurrent : int
    {
        Voltage = 0,
        Current = 1
    }
}
