/*
 * Byte codes for the temperature source: External, DSP or PSU.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeTemperatureType : byte
    {
        External,
        DSP,
        PSU
    }
}
