/*
 * Short-backed main view choices: grid, phasor, harmonics, waveform as 0 to 3.
 */
namespace FENROBEX.Mobile.Data.RealTime.Enums
{
    public enum RealTimeMainSelectionType : short
    {
        Grid = 0,
        Phasor = 1,
        Harmonics = 2,
        Waveform = 3
    }
}
