/*
 * A secret code for a device that adds a MAC address, CPU ID, revision, serial number and
 * activation flag to the base fields.
 */
using FENROBEX.Data.License.Common;
using System;

namespace FENROBEX.Data.License.Device
{
    public class DeviceSecretCode : SecretCodeBase
    {
        public string MacAddress { get; set; }
        public string CPUID { get; set; }
        public string DeviceRevision { get; set; }
        public string DeviceSerial { get; set; }
        public bool IsActivated { get; set; }

        public DeviceSecretCode(string uniqueID) : base(uniqueID)
        {
        }        
                
        /// <summary>
        /// Equality still depends only on UniqueID, so two codes with the same ID but different
        /// hardware fields compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() + MacAddress.GetHashCode() + CPUID.GetHashCode() + DeviceRevision.GetHashCode() + DeviceSerial.GetHashCode() + IsActivated.GetHashCode();
        }
    }
}
