/*
 * Describes one device component: a Guid ID, a display name, an IP address, an electrical map of
 * feeders and topologies, and a unit type. The configuration constructor fills these from
 * looked-up configuration values. Any value that is not found stays unset. Equality compares ID,
 * name, IP and each feeder's topology, while the hash uses only the ID, so equal objects always
 * share a hash.
 */
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Mobile.Data {
    public class SolsaVel {
        private Guid key;
        List<EventClass> _supportedEvents;
        private ComponentUnitTypeEnum? _type;
        private string _strType;


        public string IP { get; private set; }
        public SystemElectricalMap SysElectricalMap { get; private set; }

        /// <summary>
        /// Leaves IP, SysElectricalMap and the unit type unset. UnitType then returns null until
        /// something assigns them.
        /// </summary>
        public SolsaVel(Guid id, string virtualName) {
            VirtualName = virtualName;
            ID = id;
            _supportedEvents = new List<EventClass>();
            EventsToRetrieve = new HashSet<EventClass>();

        }

        public SolsaVel(Guid key, ConfigurationParameterAndValueContainer values) {
            _supportedEvents = new List<EventClass>();
            EventsToRetrieve = new HashSet<EventClass>();
            ID = key;
            // The initial key string is always overwritten by the out parameter. If STD_NAME is
            // missing, VirtualName stays null rather than falling back to the key.
            string st = key.ToString();
            if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME, out st)) {
                VirtualName = st;
            }
            string elctMaping;
            if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.ELECTRICAL_MAPPING, out elctMaping)) {
                SysElectricalMap = new SystemElectricalMap(elctMaping);
            }
            var strType = string.Empty;
            if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.DeviceUnitType, out strType)) {
                ComponentUnitTypeEnum type;
                // Enum.TryParse accepts a member name or a numeric string, so a number that
                // matches no defined member still sets _type.
                if (Enum.TryParse(strType, out type)) {
                    _type = type;
                }
            }
            string ip = string.Empty;
            if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.IP, out ip)) {
                IP = ip;
            }
            // Keeps whatever the lookup wrote to strType, even when parsing failed. UnitType falls
            // back to this raw text.
            _strType = strType;
        }


        public ComponentUnitTypeEnum? ComponentUnitType {
            get {
                return _type;
            }
        }
        /// <summary>
        /// Returns the enum's description when a type was parsed, otherwise the raw configured
        /// string, which can be null or empty.
        /// </summary>
        public string UnitType {
            get {
                if (_type.HasValue)
                    return EnumHelper.Description(_type.Value);
                return _strType;
            }

        }

        /// <summary>
        /// Yields 30000 to 30012 without 30011, which is 12 values, followed by seven fixed codes:
        /// 19 values in all, in ascending order.
        /// </summary>
        IEnumerable<uint> GetEventClasses() {
            var toRetList = new List<uint>();
            for (uint evCls = 30000u; evCls <= 30012u; evCls++) {
                if (evCls == 30011u)
                    continue;
                try {
                    toRetList.Add(evCls);
                } catch {

                }
            }
            toRetList.Add(31000u);
            toRetList.Add(31001u);
            toRetList.Add(31002u);
            toRetList.Add(31003u);
            toRetList.Add(31004u);
            toRetList.Add(32000u);
            toRetList.Add(40000u);

            return toRetList;
        }

        public string VirtualName {
            get;
            set;
        }
        public Guid ID { get; set; }

        public uint SelectedFeederID {
            get;
            set;
        }

        public bool ShouldToBeRefreshed {
            get;
            set;
        }

        public HashSet<EventClass> EventsToRetrieve {
            get;
            set;
        }

        /// <summary>
        /// Copies from this instance into comp, not the other way round. The electrical map is
        /// shared by reference, and ID is not copied.
        /// </summary>
        public void CopyCompInfo(SolsaVel comp) {
            comp.IP = IP;
            comp.SysElectricalMap = SysElectricalMap;
            comp.VirtualName = VirtualName;
        }
        /// <summary>
        /// Requires the exact same runtime type, not just a subclass. Names and IPs are compared
        /// with null awareness: two nulls match, but null against a value fails.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            SolsaVel otherComponent = (SolsaVel)obj;
            if (otherComponent.ID.Equals(ID)) {
                if (otherComponent.VirtualName != null && VirtualName != null) {
                    if (!otherComponent.VirtualName.Equals(VirtualName))
                        return false;
                } else {
                    if (otherComponent.VirtualName != null && VirtualName == null)
                        return false;
                    if (otherComponent.VirtualName == null && VirtualName != null)
                        return false;
                }
                if (otherComponent.IP == null && IP != null)
                    return false;
                if (IP == null && otherComponent.IP != null)
                    return false;
                if (otherComponent.IP != null && IP != null && !otherComponent.IP.Equals(IP))
                    return false;
                // A missing SysElectricalMap matches only another missing one.
                if (SysElectricalMap == null || otherComponent.SysElectricalMap == null)
                    return SysElectricalMap == otherComponent.SysElectricalMap;
                var supFeders = SysElectricalMap.GetAvailableFeeders();
                var supFeders2 = otherComponent.SysElectricalMap.GetAvailableFeeders();
                foreach (var fdr in supFeders) {
                    if (!supFeders2.Contains(fdr))
                        return false;
                    // The TryGet results are not checked. A feeder that has no topology compares
                    // as the enum's default value.
                    TopologyEnum topology;
                    SysElectricalMap.TryGetTopologyByFeeder(fdr, out topology);
                    TopologyEnum topology2;
                    otherComponent.SysElectricalMap.TryGetTopologyByFeeder(fdr, out topology2);
                    if (topology != topology2)
                        return false;
                }
                // The loop proves only that this map's feeders are a subset of the other's. The
                // count check catches an extra feeder on the other side.
                if (supFeders.Count() != supFeders2.Count())
                    return false;
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses ID alone, which matches Equals because equal instances must have equal IDs.
        /// </summary>
        public override int GetHashCode() {
            return ID.GetHashCode();
        }
    }
}
