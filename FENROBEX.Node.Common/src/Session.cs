/*
 * Holds the descriptive fields of one measurement session: id, name, description, type, device,
 * location, time range, grounding, topology, voltage bus level and installed power capacity. Every
 * member is a plain get/set property with no checks. Any value, including null references or a
 * start time after the end time, is stored exactly as given.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System;

namespace FENROBEX.Node.Common
{
    public class Session 
    {
        /// <summary>
        /// Stays 0 unless the id constructor or the ID setter assigns it.
        /// </summary>
        private long _ID;
        private String _Name;
        private String _Description;
        private SessionType _Type;
        private SessionDeviceInfo _Device;
        private MeasurementLocation _Location;
		private DeviceGrounding _Grounding;
		private DeviceTopology _Topology;
		private float _VoltageBusLevel;
		private int _InstalledPowerCapacity;
		/// <summary>
		/// The default range runs from Int64.MinValue to Int64.MaxValue, but both constructors
		/// overwrite it with their arguments.
		/// </summary>
		private Int64 _StartTime = Int64.MinValue;
        private Int64 _EndTime = Int64.MaxValue;

        /// <summary>
        /// Runs the other constructor first for every field except the id, then stores the id.
        /// </summary>
        public Session(long id, String name, SessionType type, SessionDeviceInfo device, MeasurementLocation location, Int64 startTime, Int64 endTime, DeviceGrounding grounding, DeviceTopology topology, float voltageBusLevel, int installedPowerCapacity) : this(name, type, device, location, startTime, endTime, grounding, topology, voltageBusLevel, installedPowerCapacity)
        {
            _ID = id;
        }
        /// <summary>
        /// Description is not a parameter of either constructor, so it stays null until set.
        /// </summary>
        public Session(String name, SessionType type, SessionDeviceInfo device, MeasurementLocation location, Int64 startTime, Int64 endTime, DeviceGrounding grounding, DeviceTopology topology, float voltageBusLevel, int installedPowerCapacity)
        {
            _Name = name;
            _Type = type;
            _Device = device;
            _Location = location;
            _StartTime = startTime;
			_EndTime = endTime;
			_Grounding = grounding;
			_Topology = topology;
			_VoltageBusLevel = voltageBusLevel;
			_InstalledPowerCapacity = installedPowerCapacity;
        }
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }
        public SessionType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }
        public SessionDeviceInfo Device
        {
            get
            {
                return _Device;
            }
            set
            {
                _Device = value;
            }
        }
        public MeasurementLocation Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;
            }
        }
        public Int64 StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
            }
        }
        public Int64 EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }
		public DeviceGrounding Grounding
		{
			get{
				return _Grounding;
			}
			set{
				_Grounding = value;
			}
		}
		public DeviceTopology Topology
		{
			get{return _Topology;}
			set{_Topology = value;}
		}
		public float VoltageBusLevel
		{
			get{return _VoltageBusLevel;}
			set{_VoltageBusLevel = value;}
		}
		public int InstalledPowerCapacity
		{
			get{return _InstalledPowerCapacity;}
			set{_InstalledPowerCapacity = value;}
		}
    }
}
