using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Server configurations groups statuses
    /// </summary>
    public enum ConfigurationGroupState
    {
        /// <summary>
        /// all configurations in group are valid
        /// </summary>
        [LocalizedDescription("Inf_ConfigurationGroupState_Valid", "Configurations are valid")]
        Valid,
        /// <summary>
        /// one of server configurations is invalid
        /// </summary>
        [LocalizedDescription("Inf_ConfigurationGroupState_Error", "There are errors")]
        Error,
        /// <summary>
        /// The license states come after Valid and Error, so those two keep the values 0 and 1.
        /// </summary>
        [LocalizedDescription("Inf_ConfigurationGroupState_LicenseExpired", "License expired!")]
        LicenseExpired,
        [LocalizedDescription("Inf_ConfigurationGroupState_LicenseMaintenanceExpired", "License maintenance expired!")]
        LicenseMaintenanceExpired,
        // Names the server and other parts use.
        LicenseNotAcceptable,
        MaintenanceExpiredLicenseAcceptable
    }
}
