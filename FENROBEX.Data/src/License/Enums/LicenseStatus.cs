using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.License.Enums
{
    /// <summary>
    /// Values are implicit in byte order: Valid is 0, so the default value means valid. Reordering
    /// the members changes the stored meaning.
    /// </summary>
    public enum LicenseStatus : byte
    {
        /// <summary>
        /// "Valid"
        /// </summary>
        [LocalizedDescription("Common_LicenseStatus_Valid", "Valid")]
        Valid,
        /// <summary>
        /// "Not installed"
        /// </summary>
        [LocalizedDescription("Common_LicenseStatusNotInstalled", "Not installed")]
        NotInstalled,
        /// <summary>
        /// "Invalid"
        /// </summary>
        [LocalizedDescription("Common_LicenseStatus_Invalid", "Invalid")]
        Invalid,
        /// <summary>
        /// "Expired"
        /// </summary>
        [LocalizedDescription("Common_LicenseStatus_Expired", "Expired")]
        Expired,
        /// <summary>
        /// "NoMaintanence"
        /// </summary>
        [LocalizedDescription("Common_LicenseStatus_NoMaintanence", "The version of athe current software is higher than the version defined in license")]
        NoMaintanence,
        // Names the server and other parts use.
        Grace
    }
}
