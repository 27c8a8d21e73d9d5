// Written from its callers (frmMain's log-out commands; the original file is not in the sources): what a log
// out does after the user is logged out.
namespace FENROBEX.Client.Winform.UIElements.Security
{
    public enum LogOutOption
    {
        LogOut,
        LogOutAndDiscardCredentials,
        SwitchUser
    }
}
