/*
 * LicenseOK is explicitly zero, and the remaining results follow implicitly as 1 through 6.
 */
namespace FENROBEX.Server.Managers.License
{
    public enum LicenseResult
    {
        LicenseOK = 0,
        LicenseInvalid,
        LicenseNotInstalled,
        LicenseExpired,
        LicenseNotPermitted,
        NoNeedForLicenseRequested,
        LicenseNoMaintanence,
    }

}
