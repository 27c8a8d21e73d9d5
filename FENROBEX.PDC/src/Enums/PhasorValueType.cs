/*
 * Phasor component named by the fifth source part; it picks the averaging method.
 */
namespace FENROBEX.PDC.Enums
{
    public enum PhasorValueType
    {
        Magnitude,
        Angle,
        Real,
        Imaginary
    }
}
