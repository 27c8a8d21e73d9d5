using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Permissions
{
    /// <summary>
    /// Values are explicit. None (0) doubles as the error result, so callers must check for it
    /// before using the provider.
    /// </summary>
    public enum AuthenticationProviderType
    {
        /// <summary>
        /// Null object.
        /// When asking for authentication provider type, None type is returned only in case of error.
        /// </summary>
        [LocalizedDescriptionAttribute("Setup_AuthenticationProviderType_None", "None")]
        None = 0,
        /// <summary>
        /// The display text begins with a '&gt;' character, which appears in whatever is shown to
        /// the user.
        /// </summary>
        [LocalizedDescriptionAttribute("Setup_AuthenticationProviderType_PQSCADA", ">PQSCADA Sapphire authentication")]
        PQSCADA = 1,
        [LocalizedDescriptionAttribute("Setup_AuthenticationProviderType_Domain", "Active Directory authentication")]
        Domain = 2,
        [LocalizedDescriptionAttribute("Setup_AuthenticationProviderType_ServerLocalMachine", "Local user authentication")]
        ServerLocalMachine = 3,
        // Names the server and other parts use.
        ActiveDirectory = 4,
        LocalProvider = 5,
        MasterAdmin = 6,
        ActiveDirectoryProvider = 7,
        LocalMachineProvider = 8,
        InternalDB = 9,
        Kerberos = 10,
        NotDefined = 11,
        ActiveDirectoryLDP = 12,
        NoValid = 13,
        PQSCADASecurityManager = 14,
        Unknow = 15,
        ADLocalMachine = 16,
        FENROBEX = 17,
        WindowsUser = 18,
    }
}
