using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Autheticated type enum
    /// </summary>
    public enum AuthenticationType : byte
    {
        /// <summary>
        /// Backed by a byte with explicit values, so the numbers stay fixed if the order changes.
        /// </summary>
        [LocalizedDescription("Inf_AuthenticationType_WindowsUser", "Windows user")]
        WindowsUser = 0,
        [LocalizedDescription("Inf_AuthenticationType_PqscadaUser", "Pqscada user")]
        PqscadaUser = 1,
        DOMAIN,
        // Names the server and other parts use.
        Fenrobex,
        Windows
    }
}
