/*
 * Pairs a server connection state with a license-expired flag; a new instance starts as LoggedIn
 * and not expired.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class ConnectionStateAndLicenseStatus
    {
        public ConnectionStateAndLicenseStatus()
        {
            ConnectionState = ConnectionState.LoggedIn;
        }

        public ConnectionState ConnectionState { get; set; }

        public bool IsExpired { get; set; }
    }
}
