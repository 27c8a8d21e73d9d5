/*
 * Enumerates the license activation choices, each tagged with a resource key and English fallback
 * text.
 */
namespace FENROBEX.Client.CoreModule.Enums
{
    public enum LicenseActivationMode
    {
        [FENROBEX.Translator.Utils.LocalizedDescription("Core_License_ActivationType_Online", "On-line by downloading the license")]
        Online = 0,
        [FENROBEX.Translator.Utils.LocalizedDescription("Core_License_ActivationType_Offline", "By email (no internet connection)")]
        Offline = 1,
        [FENROBEX.Translator.Utils.LocalizedDescription("Core_License_ActivationType_ContinueWithExpressMode", "Continue with Express mode")]
        ContinueWithExpressMode = 2,
    }
}
