/*
 * Two-value ushort code, Normal (0) or Opposite (1), each with a localization key and default
 * label.
 */
namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Enums for Internal CTRatio
    /// </summary>
    public enum InternalCTRatioEnum : ushort
    {
        [LocalizedDescription("Common_G3_InternalCTRatio_Normal", "Normal")]
        Normal = 0,
        [LocalizedDescription("Common_G3_InternalCTRatio_Opposite", "Opposite")]
        Opposite = 1
    }
}
