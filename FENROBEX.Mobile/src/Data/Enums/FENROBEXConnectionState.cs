/*
 * Short-backed connection and login states numbered implicitly from 0, so inserting a member
 * shifts every later value.
 */
namespace FENROBEX.Mobile.Data.Enums
{
    public enum FENROBEXConnectionState : short
    {
        UserLogout,
        FailedToConnectDueToWrongCradentials,
        NotConnected,
        Connected,
        AutothicationNeeded,
        FailedToConnect,
        LicenseRequired,
        // Names the app uses elsewhere.
        CredentialsMissing,
        LogoutOrNotConnected
    }
}
