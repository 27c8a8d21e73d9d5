/*
 * Declares the push server license file. On construction it takes its format version from
 * LicenseGlobals, and it holds a PushServerLicense, which has no members of its own.
 */
using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License.PushServer
{
    public class PushServerFile : LicenseFileBase
    {
        public PushServerFile()
        {
            LicenseFileVersion = LicenseGlobals.CurrentLicenseFileVersionPushServer;
        }

        public PushServerLicense PushServerLicense { get; set; }
    }

    public class PushServerLicense
    {
        public PushServerLicense() { }
    }
}
