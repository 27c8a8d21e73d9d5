// Written from its caller (ucInstallSQLExpress; the original file is not in the sources): the Windows account the
// client runs under.
using System.Security.Principal;

namespace FENROBEX.Client.Winform
{
    public static class SecurityUtils
    {
        public static WindowsIdentity GetCurrentUserAccount()
        {
            return WindowsIdentity.GetCurrent();
        }
    }
}
