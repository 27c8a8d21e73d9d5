using FENROBEX.Data.Component.Enum;
using System;
using System.Text;

namespace FENROBEX.Mobile.Data.Devices
{
	/// <summary>
	///     Contains all the needed data about a unit.
	///     Methods that parse the information as received 
	///     from the unit also reside here.
	/// </summary>
	public class DeviceInfo : IComparable
	{
	  private int _HashCode;
	  private string _IPAddress = "";
	  private string _UnitDescription = "";
	  private string _ProductType = "";
	  private string _SubnetMask = "";
	  private string _GatewayIP = "";
	  private string _IPMode = "";
	  private string _Firmware = "";
	  private string _Phy = "";
	  private string _Hardware = "";
	  private string _SerialNumber = "";
	  private short _NewMemberInGroup;
	  private Uri _SiteUri;
	  private Uri _SiteFTP;

		#region Properties
		/// <summary>
		///     A System generate int unique ID for the device
		///     used to transition in local database
		/// </summary>
		public long ID { get; set; }

		/// <summary>
		///     Unit credentials used to log into a device
		/// </summary>
		public string UserName { get; set; }
		public string Password { get; set; }
		public string AdminUserName { get; set; }
		public string AdminPassword { get; set; }
		/// <summary>
		///     Security connection parameters
		/// </summary>
		public bool IsUseSSL { get; set; }

		/// <summary>
		///     Is the device already connected:<br />
		///     Since S4, this properties will use for let system know which device should be connect when app init
		/// </summary>
		public bool IsConnectedAlready { get; set; }

		/// <summary>
		///     Is the device added by user:<br />
		///     Since S4, this properties will use for manual add device to scan result
		/// </summary>
		public bool IsAddedByUser { get; set; }

		/// <summary>
		///     Is the device enhanced security:<br />
		///     Since S4, this properties will use for indicate device enhanced security function
		/// </summary>
		public bool IsEnhancedSecurity { get; set; }

		/// <summary>
		///     Defines the groups to which the member belongs. The most significant nibble
		///     that is 0x8(Low Band width),0x0(Normal Bundwidth), and 0x4(High BandWidth). 
		///     The least significant bits are the number of the groups the device belongs to. 
		///     Data Type: Integer (16 bit).
		/// </summary>
		public short NewMemberInGroup
		{
			get { return _NewMemberInGroup; }
			set { _NewMemberInGroup = value; }
		}

		/// <summary>
		///     Used to ID device on list since multiple unit with same name
		/// </summary>
		public short NumOfSequenceTimesNotExistInNew { get; set; }

		public string IPAddress
		{
			get { return _IPAddress; }
			set { _IPAddress = value; }
		}

		public Uri Link
		{
			get { return _SiteUri; }
		}

		public Uri FTPLink
		{
			get { return _SiteFTP; }
		}

		public string UnitDescription
		{
			get { return _UnitDescription; }
			set { _UnitDescription = value; }
		}

		public string ProductType
		{
			get { return _ProductType; }
			set { _ProductType = value; }
		}

		/// <summary>
		/// Several model strings map onto one unit type. Anything unlisted, including null, maps to
		/// Unknown.
		/// </summary>
		public static ComponentUnitTypeEnum GetUnitType(string productType)
		{
			switch (productType)
			{
				case "G4400":
				case "G4100":
				case "G4410":
				case "G4420":
				case "G4430":
				case "5490":
					return ComponentUnitTypeEnum.PowerSentinel;
				case "G3500":
				case "G4500":
					return ComponentUnitTypeEnum.G4500;
				case "G5":
					return ComponentUnitTypeEnum.G5;
				case "Pure":
				case "Pure 3ph":
				case "Pure 3phase":
				case "G6_Poly":
					return ComponentUnitTypeEnum.Pure;
				case "Pure 1ph":
				case "Pure single phase":
				case "Pure single phase current":
				case "G6_Single":
					return ComponentUnitTypeEnum.Pure1Ph;
				default:
					return ComponentUnitTypeEnum.Unknown;
			}
		}

		/// <summary>
		/// This is not the inverse of GetUnitType: each type returns one representative model, and
		/// Unknown falls back to "G4420".
		/// </summary>
		public static string GetProductType(ComponentUnitTypeEnum componentUnitTypeEnum)
		{
			switch (componentUnitTypeEnum)
			{
				case ComponentUnitTypeEnum.PowerSentinel:
					return "G4420";
				case ComponentUnitTypeEnum.G4500:
					return "G4500";
				case ComponentUnitTypeEnum.G5:
					return "G5";
				case ComponentUnitTypeEnum.Pure:
					return "Pure 3ph";
				case ComponentUnitTypeEnum.Pure1Ph:
					return "Pure 1ph";
				default:
					return "G4420";
			}
		}

		public string SubnetMask
		{
			get { return _SubnetMask; }
		}

		public string PHY
		{
			get { return _Phy; }
		}

		public string GatewayIP
		{
			get { return _GatewayIP; }
		}

		public string IPMode
		{
			get { return _IPMode; }
		}

		public string Firmware
		{
			get { return _Firmware; }
		}

		public string Hardware
		{
			get { return _Hardware; }
		}

		public string SerialNumber
		{
			get { return _SerialNumber; }
			set { _SerialNumber = value; }
		}

		#endregion

		#region Constructor / Create

		/// <summary>
		///     DEFAULT constructor -- does nothing
		/// </summary>
		public DeviceInfo()
		{
		}

		/// <summary>
		///     Secondary constructor - creates a unit instance based on minimal data
		///     that is stored in the database
		/// </summary>
		/// <param name="userName">Username</param>
		/// <param name="password">Password</param>
		/// <param name="ip">IP address of Unit</param>
		/// <param name="serialNum">Serial number</param>
		/// <param name="unitDescription">Unit description</param>
		/// <param name="productType">Product type</param>
		public DeviceInfo(string userName, string password, string ip, string serialNum,
			string unitDescription, string productType)
		{
			UserName = userName;
			Password = password;
			_IPAddress = ip;
      _SerialNumber = serialNum;
      _ProductType = productType;
      _UnitDescription = unitDescription;

    }

		/// <summary>
		///     Creates the unit entry with the data parsed from the
		///     string obtained from the device
		/// </summary>
		/// <param name="data">data list as received from the device</param>
		/// <returns>Unit Instance</returns>
		public static DeviceInfo Create(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data is null");
			}
			// Packets shorter than 31 bytes are rejected because the fixed header, IP block and
			// serial number take bytes 0 to 30 and the text fields start at 31.
			if (data.Length < 31)
			{
				throw new ArgumentNullException("data length is too short");
			}

			DeviceInfo info = new DeviceInfo();
			// Byte 12 packs several flags: the whole byte picks PHY, the low nibble the IP mode,
			// and for G5 units the high two bits a port suffix.
			if (data[12] <= 0x2)
			{
				info._Phy = "Main";
			}
			else
			{
				info._Phy = "LCD";
			}

			// Only the low nibble decides the mode, so 0x41 and 0x01 both read as DHCP.
			byte ipmode = (byte) (data[12] & 0x0F);
			if (ipmode == 0x0)
			{
				info._IPMode = "Fixed";
			}
			else if (ipmode == 0x1)
			{
				info._IPMode = "DHCP";
			}
			else
			{
				info._IPMode = "Mixed";
			}

			// Save HashCode for CompareTo()
			info._HashCode = Int32.Parse(data[14].ToString() + data[15].ToString() + data[16].ToString());

			info._IPAddress = data[13].ToString() + "." + data[14].ToString() + "." + data[15].ToString() + "."
			                  + data[16].ToString();

			info._SubnetMask = data[17].ToString() + "." + data[18].ToString() + "." + data[19].ToString() + "."
			                   + data[20].ToString();

			info._GatewayIP = data[21].ToString() + "." + data[22].ToString() + "." + data[23].ToString() + "."
			                  + data[24].ToString();

			info._SerialNumber = String.Format("{0:X2}.{1:X2}.{2:X2}.{3:X2}.{4:X2}.{5:X2}",
				data[25], data[26], data[27], data[28], data[29], data[30]);

			// Text after byte 31 holds null-separated fields in the order description, product
			// type, firmware and hardware.
			String descriptions = Encoding.UTF8.GetString(data, 31, data.Length - 31);
			String[] descriptionArr = descriptions.Split('\0');

			// Fewer than four null-separated fields throws IndexOutOfRangeException. The broadcast
			// loop catches and logs it.
			info._UnitDescription = descriptionArr[0];
			info._ProductType = descriptionArr[1];

			// The port suffix is appended to IPMode only for product types starting with "G5", and
			// high-bit values outside the four listed add nothing.
			if (info._ProductType.StartsWith("G5"))
			{
				byte virtualPhaseValue = 0xF0;
				byte virtualPhase = (byte)(data[12] & virtualPhaseValue);
				if (virtualPhase == 0x00)
				{
					info._IPMode += "|SPF1";
				}
				else if (virtualPhase == 0x40)
				{
					info._IPMode += "|SPF2";
				}
				else if (virtualPhase == 0x80)
				{
					info._IPMode += "|USB0";
				}
				else if (virtualPhase == 0xC0)
				{
					info._IPMode += "|USB1";
				}
			}

			info._Firmware = descriptionArr[2];
			info._Hardware = descriptionArr[3];

			// The links are built only from parsed data, so units created through the constructors
			// keep both Uri properties null.
			info._SiteUri = new Uri(String.Format("{0}{1}", "http://", info._IPAddress));
			info._SiteFTP = new Uri(String.Format("{0}{1}", "ftp://", info._IPAddress));

			return info;
		}

		#endregion

		#region DeepCopy

		/// <summary>
		/// Copies only the parsed network and identity fields. Credentials, flags, ID, hash and
		/// links stay as they were.
		/// </summary>
		public void CopyDeviceInfo(DeviceInfo deviceInfo)
		{
			_Firmware = deviceInfo.Firmware;
			_GatewayIP = deviceInfo.GatewayIP;
			_Hardware = deviceInfo.Hardware;
			_IPAddress = deviceInfo.IPAddress;
			_IPMode = deviceInfo.IPMode;
			_Phy = deviceInfo.PHY;
			_ProductType = deviceInfo.ProductType;
			_SerialNumber = deviceInfo.SerialNumber;
			_SubnetMask = deviceInfo.SubnetMask;
			_UnitDescription = deviceInfo.UnitDescription;
		}

		#endregion

		#region CompareTo

		/// <summary>
		/// Orders by the stored hash in descending order. A non-DeviceInfo argument throws
		/// InvalidCastException.
		/// </summary>
		public int CompareTo(Object o)
		{
			DeviceInfo unit = (DeviceInfo) o;
      if (_HashCode == unit._HashCode)
      {
        return 0;
      }
      else
      {
        return _HashCode > unit._HashCode ? -1 : 1;
      }
		}

        #endregion

        #region Equals and GetHashCode

        /// <summary>
        /// Equality compares every parsed text field but not the hash or credentials. Broadcast
        /// discovery relies on it to drop duplicate replies.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o is DeviceInfo)
            {
                DeviceInfo info = o as DeviceInfo;

                if (info._IPAddress.Equals(_IPAddress) && info._GatewayIP.Equals(_GatewayIP)
                    && info._Hardware.Equals(_Hardware) && info._Firmware.Equals(_Firmware) && info._IPMode.Equals(_IPMode) 
                    && info._Phy.Equals(_Phy) && info._ProductType.Equals(_ProductType) && info._SerialNumber.Equals(_SerialNumber)
                    && info._SubnetMask.Equals(_SubnetMask) && info._UnitDescription.Equals(_UnitDescription))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Units made by a constructor rather than Create keep a hash of 0, so they all share one
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this._HashCode;
        }

        #endregion
    }
}
