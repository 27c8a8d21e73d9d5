/*
 * Lists ten parameter categories with explicit values 0 to 9, so reordering keeps their numbers.
 */
namespace FENROBEX.G4.Json.Enums
{
    public enum JsonParameterType
    {
        Common = 0,
        VoltageCurrentHarmonics = 1,
        PowerHarmonics=2,
        Phasor=3,
        DI=4,
        Relay=5,
        DO=6,
        Clamp=7,
        Configuration=8,
        Waveform=9,
    }
}
