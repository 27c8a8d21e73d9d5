/*
 * Describes a networked device by five strings and converts it to and from a single '#'-separated
 * line in the order IP, name, type, firmware, serial number.
 */
using System;

namespace FENROBEX.Data.Device
{
	public class PhysicalDevice
	{
		private const char DELIMETER = '#';

		public PhysicalDevice (string ip, string name, string deviceType, string firmware, string serialNumber)
		{
			this.IP = ip;
			this.Name = name;
			this.DeviceType = deviceType;
			this.Firmware = firmware;
			this.SerialNumber = serialNumber;
		}

		public string IP {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public string DeviceType {
			get;
			set;
		}

		public string Firmware {
			get;
			set;
		}

		public string SerialNumber {
			get;
			set;
		}

		public override string ToString ()
		{
			// The line parses back to an equal device only when no field contains '#'; null fields
			// render as empty.
			return $"{this.IP}{PhysicalDevice.DELIMETER}{this.Name}{PhysicalDevice.DELIMETER}{this.DeviceType}{PhysicalDevice.DELIMETER}{this.Firmware}{PhysicalDevice.DELIMETER}{this.SerialNumber}";
		}

		public static bool TryParseDevice (string value, out PhysicalDevice device)
		{
			device = null;
			if (string.IsNullOrEmpty (value))
				return false;

			// Fewer than five parts fail, and parts beyond the fifth are ignored: "a#b#c#d#e#f"
			// gives serial number "e" and drops "f".
			string[] res = value.Split (new char[]{ PhysicalDevice.DELIMETER });
			if (res == null || res.Length < 5) {
				return false;
			}

			device = new PhysicalDevice (res[0], res[1], res[2], res[3], res[4]);
			return true;
		}

		public override int GetHashCode ()
		{
			// Hashing and equality cover all five fields and need each one to be non-null, or they
			// throw.
			return this.IP.GetHashCode () ^ this.Name.GetHashCode () ^ this.DeviceType.GetHashCode () ^ this.Firmware.GetHashCode () ^ this.SerialNumber.GetHashCode();
		}
		public override bool Equals (object obj)
		{
			var item = obj as PhysicalDevice;
			if (item == null)
				return false;
			if (!item.IP.Equals (this.IP))
				return false;
			if (!item.Name.Equals (this.Name))
				return false;
			if (!item.DeviceType.Equals (this.DeviceType))
				return false;
			if (!item.Firmware.Equals (this.Firmware))
				return false;
			if (!item.SerialNumber.Equals (this.SerialNumber))
				return false;
			return true;
		}
	}
}
