/*
 * Ushort on/off code for the inhibit signal, with Disable as 0 and therefore the default value.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Inhibit Signal Feature
    /// </summary>
    public enum InhibitSignalEnum : ushort
    {
        [LocalizedDescription("Common_G3_InhibitSignal_Disable", "Disable")]
        Disable = 0,
        [LocalizedDescription("Common_G3_InhibitSignal_Enable", "Enable")]
        Enable = 1
    }
}
