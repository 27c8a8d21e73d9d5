/*
 * Declares small code enums whose members have fixed integer values, plus a mutable holder that
 * describes a device in a session. The holder needs a type and a name at construction, keeps an ID
 * of -1 unless one is given, and takes its optional text fields through properties.
 */
using System;
using System.Xml.Serialization;

namespace FENROBEX.Node.Common
{
    public enum DeviceType { Unknown = 0, G4000 = 1 };
    public enum DeviceTopology { Unknown = 0, Topology1 = 1 };
    public enum DeviceGrounding { Unknown = 0, Grounding1 = 1 };
    public enum SessionType { Unknown = 0, SessionType1 = 1 };
    /// <summary>
    /// Numbers the time units in order of increasing span, from Hours (2) up to Years (6).
    /// </summary>
    public enum EnergyGrouping { Unknown = 0, DatabaseDefault = 1, Hours=2, Days=3, Weeks=4, Months=5, Years=6 };

    public class SessionDeviceInfo
    {
        private int _ID;
        private DeviceType _Type;
        private string _Name;
        private string _Description;
        private string _SerialNumber;
        private string _HardwareVersion;
        private string _SoftwareVersion;
        
        public SessionDeviceInfo(DeviceType type, string name)
        {
            // -1 marks an ID that was not supplied; the three-argument constructor chains to this
            // one and then overwrites it.
            this._ID = -1;
            this._Type = type;
            this._Name = name;
        }

        public SessionDeviceInfo(int id, DeviceType type, string name) : this(type, name)
        {
            this._ID = id;
        }

        public int ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        public DeviceType Type
        {
            get { return this._Type; }
            set { this._Type = value; }
        }

        public string Name
        {
            get { return this._Name; }
            set { this._Name = value; }
        }

        public string Description
        {
            get { return this._Description; }
            set { this._Description = value; }
        }

        public string SerialNumber
        {
            get { return this._SerialNumber; }
            set { this._SerialNumber = value;
                // Values longer than 50 characters are cut to their first 50, so a 60-character
                // serial keeps characters 0 to 49. Null passes through unchanged.
                if (_SerialNumber != null && _SerialNumber.Length > 50)
                {
                    _SerialNumber = _SerialNumber.Substring(0, 50);
                }
                
            }
        }

        public string HardwareVersion
        {
            get { return this._HardwareVersion; }
            set { this._HardwareVersion = value; }
        }

        public string SoftwareVersion
        {
            get { return this._SoftwareVersion; }
            set { this._SoftwareVersion = value; }
        }

    }
}
