/*
 * A license file for a device: it stamps the current device file version over the base defaults
 * and carries the device feature set.
 */
using FENROBEX.Data.License.Common;

namespace FENROBEX.Data.License.Device
{
    public class DeviceLicenseFile : LicenseFileBase
    {
        public DeviceLicenseFile()
        {
            LicenseFileVersion = LicenseGlobals.CurrentLicenseFileVersionDevice;
        }

        public DeviceLicense DeviceLicense { get; set; }
    }
}
