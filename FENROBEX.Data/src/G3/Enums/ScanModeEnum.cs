/*
 * Ushort code where On is 0 and Off is 1, so a default or zero value means On.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Software operation mode
    /// </summary>
    public enum ScanModeEnum : ushort
    {
        [LocalizedDescription("Common_G3_ScanMode_On", "On")]
        On = 0,
        [LocalizedDescription("Common_G3_ScanMode_Off", "Off")]
        Off = 1
    }
}
