/*
 * Sensor locations: External is 0, InternalDSP 1 and InternalPSU 2.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum TemperatureParameter
    {
        External = 0,
        InternalDSP,
        InternalPSU
    }
}
