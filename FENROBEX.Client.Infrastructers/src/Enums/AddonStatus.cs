using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Addon status enum
    /// </summary>
    public enum AddonStatus
    {
        /// <summary>
        /// Each item carries a resource key and the English default shown when no translation
        /// exists.
        /// </summary>
        [LocalizedDescription("Inf_AddonStatus_Valid", "Valid")]
        Valid,
        [LocalizedDescription("Inf_AddonStatus_LicenceRequered", "License  required")]
        LicenceRequered,
        // Names the server and other parts use.
        Enabled,
        Disabled
    }
}
