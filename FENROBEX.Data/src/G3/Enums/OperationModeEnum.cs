/*
 * Ushort code choosing automatic (0) or manual (1) operation, so the default value is Automatic;
 * both have localized labels.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Defines the Operational Mode Types
    /// </summary>
    public enum OperationModeEnum : ushort
    {
        [LocalizedDescription("Common_G3_OperationMode_Automatic", "Automatic")]
        Automatic = 0,
        [LocalizedDescription("Common_G3_OperationMode_Manual", "Manual")]
        Manual = 1
    }
}
