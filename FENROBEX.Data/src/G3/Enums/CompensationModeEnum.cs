/*
 * Ushort codes for how compensation is shared, each paired with a localization key and a default
 * label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Defines the different Compensation Modes
    /// </summary>
    public enum CompensationModeEnum : ushort
    {
        /// <summary>
        /// As value 0 this is what a default-initialized CompensationModeEnum field holds.
        /// </summary>
        [LocalizedDescription("Common_G3_CompensationMode_FullLoadControl", "Full load control")]
        FullLoadControl = 0,
        [LocalizedDescription("Common_G3_CompensationMode_LoadSharing", "Load sharing")]
        LoadSharing = 1,
        [LocalizedDescription("Common_G3_CompensationMode_Cascade", "Cascade")]
        Cascade = 2
    }
}
