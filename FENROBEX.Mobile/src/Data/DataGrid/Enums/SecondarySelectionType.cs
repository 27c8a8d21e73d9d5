/*
 * Short-backed selection codes with explicit values from 0 to 21, covering grid, phasor, harmonic
 * and waveform views. Because the numbers are written out, any stored or compared value keeps its
 * meaning even if members are reordered.
 */
namespace FENROBEX.Mobile.Data.DataGrid.Enums
{
    public enum SecondarySelectionType : short
    {
        RMSGrid = 0,
        THDGrid = 1,
        PowerAmpGrid = 2,
        PowerFactorGrid = 3,
        HarmonicGrid = 4,
        HarmonicCurrentGrid = 5,
        PhasorVoltage = 6,
        PhasorCurrents = 7,
        PhasorVoltageAndCurrents = 8,
        PhasorNotSelectedElectrical = 9,
        PhasorNormalizeVoltage = 10,
        PhasorNormalizeCurrents = 11,
        PhasorNormalizeVoltageAndCurrents = 12,
        PhasorNormalizeNotSelectedElectrical = 13,
        HarmonicVoltage = 14,
        HarmonicCurrents = 15,
        HarmonicVoltageWithoutFundamental = 16,
        HarmonicCurrentWithoutFundamental = 17,
        WaveformCharts = 18,
        // Names the app uses elsewhere.
        None = 19,
        PqGrid = 20,
        HarmonicDistortionGrid = 21
    }
}
