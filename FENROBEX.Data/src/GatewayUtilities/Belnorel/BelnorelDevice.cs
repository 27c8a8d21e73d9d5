/*
 * Holds a device name and integer ID, with equality and hash code taken from the ID alone. Two
 * devices with the same ID and different names therefore count as the same dictionary key.
 */
using System;

namespace FENROBEX.Data.GatewayUtilities.Belnorel
{
    /// <summary>
    /// BelnorelDevice 
    /// </summary>
    public class BelnorelDevice
    {
        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// Device ID
        /// </summary>
        public int DeviceID { get; private set; }

        public BelnorelDevice(string deviceName, int deviceID)
        {
            DeviceName = deviceName;
            DeviceID = deviceID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            BelnorelDevice device = (BelnorelDevice)obj;

            // DeviceName takes no part in the comparison.
            if (DeviceID.Equals(device.DeviceID))
            {
                return true;
            }
              return false;
        }

        public override int GetHashCode()
        {
            return DeviceID.GetHashCode();
        }

    }
}
