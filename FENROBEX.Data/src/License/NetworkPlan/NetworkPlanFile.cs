/*
 * Declares the network plan license file. On construction it takes its format version from
 * LicenseGlobals, and it holds a NetworkPlanLicense, which has no members of its own.
 */
using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License.NetworkPlan
{
    public class NetworkPlanFile : LicenseFileBase
    {
        public NetworkPlanFile()
        {
            LicenseFileVersion = LicenseGlobals.CurrentLicenseFileVersionNetworkPlan;
        }

        public NetworkPlanLicense NetworkPlanLicense { get; set; }
    }

    public class NetworkPlanLicense
    {
        public NetworkPlanLicense() { }
    }
}
