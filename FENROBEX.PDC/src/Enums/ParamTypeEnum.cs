/*
 * Measurement kinds parsed from the second dot-separated part of a source.
 */
namespace FENROBEX.PDC.Enums
{
    public enum ParamTypeEnum
    {
        Phasor,
        ROCOF,
        Frequency,
        Analog,
        Digital
    }
}
