/*
 * Temperature sources numbered 0 to 2: external, internal DSP, internal PSU.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum TemperatureParameter
    {
        External = 0,
        InternalDSP = 1,
        InternalPSU = 2
    }
}
