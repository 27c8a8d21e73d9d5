/*
 * Ushort code for what starts compensation: a kVAr threshold (0) or an external signal (1), each
 * with a localized label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// StartupCompensationEnum
    /// </summary>
    public enum StartupCompensationEnum : ushort
    {
        [LocalizedDescription("Common_G3_StartupCompensation_KVAR", "kVAr Threshold")]
        KVAR = 0,
        [LocalizedDescription("Common_G3_StartupCompensation_EXTERNAL", "External signal")]
        EXTERNAL = 1
    }
}
