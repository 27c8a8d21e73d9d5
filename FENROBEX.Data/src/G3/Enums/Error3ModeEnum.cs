/*
 * Three ushort codes with localized labels; same values and default texts as Error5ModeEnum, but
 * with their own resource keys.
 */
namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Error3ModeEnum enum
    /// </summary>
    public enum Error3ModeEnum : ushort
    {
        [LocalizedDescription("Common_G3_Error3Mode_FullOperation", "Full operation")]
        FullOperation = 0,
        [LocalizedDescription("Common_G3_Error3Mode_TestModeOnly", "Test mode only")]
        TestModeOnly = 1,
        [LocalizedDescription("Common_G3_Error3Mode_Disable", "Disable")]
        Disable = 2
    }
}
