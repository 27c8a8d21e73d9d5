/*
 * Carries a device's unit type, hardware and software version strings, and site name, all publicly
 * settable after construction. Equality compares the four fields in that order and stops at the
 * first mismatch. Hashing uses only SWVersion, which stays consistent with Equals because equal
 * objects must share it.
 */
using System;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Component.Enum;

namespace FENROBEX.Data.RecordsContainer
{
    public class IdentifyDeviceResponse
    {

        public ComponentUnitTypeEnum DeviceUnitType { get; set; }
        public string HWVersion { get; set; }
        public string SWVersion { get; set; }
        public string SiteName { get; set; }

        public IdentifyDeviceResponse
            (
                ComponentUnitTypeEnum deviceUnitType,
                string hwVersion,
                string swVersion,
                string siteName
            )
        {
            DeviceUnitType = deviceUnitType;
            HWVersion = hwVersion;
            SWVersion = swVersion;
            SiteName = siteName;
        }

        public override bool Equals(object obj)
        {
            IdentifyDeviceResponse idDeviceResponse = obj as IdentifyDeviceResponse;

            if (idDeviceResponse == null)
            {
                return false;
            }

            if (!DeviceUnitType.Equals(idDeviceResponse.DeviceUnitType))
            {
                return false;
            }

            // String Equals here is ordinal and case-sensitive and is called on this instance's
            // value, so this HWVersion, SWVersion and SiteName must be non-null; a null on the
            // other side just gives false.
            if (!HWVersion.Equals(idDeviceResponse.HWVersion))
            {
                return false;
            }

            if (!SWVersion.Equals(idDeviceResponse.SWVersion))
            {
                return false;
            }

            if (!SiteName.Equals(idDeviceResponse.SiteName))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Changing SWVersion changes the hash, so it should not be changed while the instance
            // is a dictionary key or sits in a hash set.
            return SWVersion.GetHashCode();
        }
    }
}
