/*
 * Modes for the base of a calculation. Only Auto and Manual have localized descriptions; the
 * members from UndefinedBase onward carry none.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum CalculationBaseMode
    {
        [LocalizedDescription("Investigation_CalculationBaseMode_Auto", "Auto")]
        Auto,
        [LocalizedDescription("Investigation_CalculationBaseMode_Manual", "Manual")]
        Manual,
        UndefinedBase,
        Calculate,
        // Names the server and other parts use.
        WaveformOrLastPeriodRMS,
        RmsValueBasedCalculation,
        Automatic,
        Off,
        USER_DEFINED,
        Sequential
    }
}
