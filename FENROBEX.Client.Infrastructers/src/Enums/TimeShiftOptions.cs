/*
 * Directions for shifting time. Only Forward (0) and Back (1) carry a resource key and label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum TimeShiftOptions
    {
        [LocalizedDescription("Inf_TimeShiftOptions_Forward", "Forward")]
        Forward,
        [LocalizedDescription("Inf_TimeShiftOptions_Back", "Back")]
        Back,
        TimeInAdvance,
        TimeLate
    }
}
