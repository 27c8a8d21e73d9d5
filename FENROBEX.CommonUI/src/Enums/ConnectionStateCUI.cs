/*
 * Connection states with localized labels for display. NotDefined is 0, so an unset field holds
 * it. FailToConnect shares its translation key with the PQZStatus texts instead of having a
 * connection-state key of its own.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum ConnectionStateCUI
    {
        [LocalizedDescription("Common_ConnectionState_NotDefined", "Not defined")]
        NotDefined,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_CONNECT", "Failed to connect")]
        FailToConnect,
        [LocalizedDescription("Common_ConnectionState_Loggedin", "Logged in")]
        LoggedIn,
        [LocalizedDescription("Common_ConnectionState_AuthenticationRequired", "Authentication required")]
        AuthenticationRequired,
        [LocalizedDescription("Common_ConnectionState_LicenceRequired", "Licence required")]
        LicenceRequired,
        [LocalizedDescription("Common_ConnectionState_NoDataBase", "No dataBase")]
        NoDataBase
    }
}
