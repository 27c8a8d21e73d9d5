/*
 * Ushort codes for Error5 handling, using the same values 0 to 2 as Error3ModeEnum.
 */
namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the availables Error5Mode for G3 Device
    /// </summary>
    public enum Error5ModeEnum : ushort
    {
        /// <summary>
        /// Resource keys here use the Error5disable prefix, so their translations are looked up
        /// separately from Error3ModeEnum's.
        /// </summary>
        [LocalizedDescription("Common_G3_Error5disable_FullOperation", "Full operation")]
        FullOperation = 0,
        [LocalizedDescription("Common_G3_Error5disable_TestModeOnly", "Test mode only")]
        TestModeOnly = 1,
        [LocalizedDescription("Common_G3_Error5disable_Disable", "Disable")]
        Disable = 2
    }
}
