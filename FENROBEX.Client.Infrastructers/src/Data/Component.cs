/*
 * Holds one component's configuration as parameter-keyed entries in a single container and derives
 * its identity, capabilities and positions from those entries. Every write to the container takes
 * _configurationLock. GetConfigurationValue and TryGetConfigurationValue also take it, and
 * capability properties such as SupportRealtimeParametersOverview and IsWritable read through
 * them. SetGeographicLocation stores geographic coordinates as a two-number list, and
 * GetGeographycLocation reads them back. Line diagram positions are parsed from an XML string on
 * each query. Channel and feeder maps live in plain settable properties beside the container.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.LineDiagram;
using FENROBEX.Data.LineDiagram.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace FENROBEX.Client.Infrastructers.Data
{
    public partial class Component
    {
        /// <summary>
        /// Maps a feeder number to its topology; it starts empty and the public setter can replace
        /// it as a whole.
        /// </summary>
        public Dictionary<UInt32, TopologyEnum> FeederToTopologyMap { get; set; } = new Dictionary<uint, TopologyEnum>();

        /// <summary>
        /// When parentServer is null, ParentServerKey stays at its default. A supplied container is
        /// not kept itself; a new container is built from it, and null starts an empty one.
        /// </summary>
        public Component(Guid compID, Server parentServer, ConfigurationParameterAndValueContainer configurations = null)
        {
            this.ID = compID;
            if (parentServer != null)
            {
                this.ParentServerKey = parentServer.GetServerCompositeKey();
            }
            if (configurations == null)
            {
                this._configuration = new ConfigurationParameterAndValueContainer();
            }
            else
            {
                this._configuration = new ConfigurationParameterAndValueContainer(configurations);
            }
            this._configurationLock = new object();
        }
        public Guid ID { get; set; }
        public ServerCompositeKey ParentServerKey { get; private set; }
        public Boolean SupportOpenWebWithSession()
        {
            ComponentUnitTypeEnum componenttype = ComponentUnitTypeEnum.NotAvailable;
            if (this.TryGetUnitType(out componenttype))
            {
                if (componenttype == ComponentUnitTypeEnum.SIGRA_ESMRateType || componenttype == ComponentUnitTypeEnum.SIGRA_ESMGradeType)
                {
                    String FENROBEXVersion;
                    Version VerOfFENROBEX;
                    if (this.TryGetConfigurationValue<String>(StandardConfigurationEnum.FENROBEXVersion, out FENROBEXVersion))
                    {
                        if (Version.TryParse(FENROBEXVersion, out VerOfFENROBEX))
                        {
                            if (VerOfFENROBEX >= new Version(1, 1, 0, 0))
                            {

                                return true;

                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Parameter-keyed configuration entries; the setters replace them entry by entry and
        /// ClearData empties them.
        /// </summary>
        private ConfigurationParameterAndValueContainer _configuration;
        /// <summary>
        /// Guards _configuration; every write and the general getters lock on it.
        /// </summary>
        private Object _configurationLock;

        /// <summary>
        /// Returns the stored entry, or null when the parameter is absent; the lookup runs under
        /// the lock.
        /// </summary>
        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase parameterBase)
        {
            ConfigurationParameterAndValue conf = null;
            lock (this._configurationLock)
            {
                this._configuration.TryGetValue(parameterBase, out conf);
            }
            return conf;
        }
        /// <summary>
        /// Needs a non-empty FENROBEXComUnit string; an explicit IsRealtimeParametersSupport value
        /// then wins over the instrument type and writability checks.
        /// </summary>
        public Boolean SupportRealtimeParametersOverview
        {
            get
            {
                // check support config com:
                var parameter = GetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.FENROBEXComUnit, FENROBEXType.STRING));
                // Without a FENROBEXComUnit entry, neither the override below nor the instrument
                // checks are consulted.
                if (parameter == null)
                {
                    return false;
                }
                string sputar = string.Empty;
                // A value that is not a string value leaves sputar empty, which fails the final
                // check below.
                FENROBEXValue<string> v = parameter.ConfigurationValue as FENROBEXValue<string>;
                if (v != null)
                {
                    sputar = v.Value;
                }
                // The override applies as soon as the FENROBEXComUnit entry exists, even if its
                // string is empty; a stored false disables support outright.
                var isRealtimeParametersSupport = this.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.IsRealtimeParametersSupport, out Boolean isRealtimeParams);
                if (isRealtimeParametersSupport) // operation manual can override parameterfile
                {
                    return isRealtimeParams;
                }

                string investigationsupport;
                // Without an override, support needs four things: an instrument type, a non-empty
                // com unit string, an instrument type not containing "Investigate" (ordinal,
                // case-sensitive match), and IsWritable.
                return this.TryGetConfigurationValue<String>(StandardConfigurationEnum.InstrumentType, out investigationsupport)
                    && String.IsNullOrEmpty(sputar) == false
                    && investigationsupport.Contains("Investigate") == false
                    && this.IsWritable == true;

            }
        }

        /// <summary>
        /// Reads RemoteComponentID straight from the container and parses the second '$'-separated
        /// segment as a Guid. A value without '$' yields one segment and returns false; segments
        /// after the second are ignored.
        /// </summary>
        public Boolean TryGetRemoteComponent(out  Guid id)
        {
            id = Guid.Empty;
            string remoteComponenteconfig;
            if(  this._configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.RemoteComponentID, out remoteComponenteconfig))
            {
                if (string.IsNullOrEmpty(remoteComponenteconfig))
                {
                    return false;
                }
                string[] spilted = remoteComponenteconfig.Split('$');
                if (spilted!=null && spilted.Length >1 && Guid.TryParse(spilted[1], out Guid compId))
                {
                    id = compId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same com unit and instrument type checks as SupportRealtimeParametersOverview, but with
        /// no override setting and no IsWritable requirement.
        /// </summary>
        public Boolean SupportRealtimeParametersChart
        {
            get
            {
                // check support config com:
                var parameter = GetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.FENROBEXComUnit, FENROBEXType.STRING));
                if (parameter == null)
                {
                    return false;
                }
                string sputar = string.Empty;
                FENROBEXValue<string> v = parameter.ConfigurationValue as FENROBEXValue<string>;
                if (v != null)
                {
                    sputar = v.Value;
                }

                return this.TryGetConfigurationValue<String>(StandardConfigurationEnum.InstrumentType, out String investigationsupport)
                    && String.IsNullOrEmpty(sputar) == false
                    && investigationsupport.Contains("Investigate") == false;
            }
        }

        /// <summary>
        /// False when IsWebServerSupport is missing or cannot be read as a Boolean; otherwise its
        /// stored value.
        /// </summary>
        public Boolean SupportWebSite
        {
            get
            {
                if (false == this.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.IsWebServerSupport, out Boolean webSitesupport))
                {
                    return false;
                }

                return webSitesupport;
            }
        }

        /// <summary>
        /// Locks and delegates to the container's typed lookup; value is whatever that lookup
        /// assigns, including when it returns false.
        /// </summary>
        public Boolean TryGetConfigurationValue<T>(StandardConfigurationEnum configuration, out T value)
        {
            Boolean result = true;
            lock (this._configurationLock)
            {
                result = this._configuration.TryGetConfigurationValue<T>(configuration, out value);
            }
            return result;
        }
        /// <summary>
        /// Wraps value in a new entry with PQZStatus.OK, replacing any entry already stored for
        /// parameterBase.
        /// </summary>
        public void SetConfigurationValue(ConfigurationParameterBase parameterBase, BaseValue value)
        {
            if (parameterBase == null)
            {
                throw new ArgumentNullException("parameterBase");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (this._configurationLock)
            {
                this._configuration[parameterBase] = new ConfigurationParameterAndValue(parameterBase, value, PQZStatus.OK);
            }
        }
        /// <summary>
        /// Keyed by the entry's own ConfigurationParameter, so an entry for a parameter already
        /// present replaces it.
        /// </summary>
        public void SetConfiguration(ConfigurationParameterAndValue paramAndvalue)
        {
            if (paramAndvalue == null)
            {
                throw new ArgumentNullException("paramAndvalue");
            }
            lock (this._configurationLock)
            {
                this._configuration[paramAndvalue.ConfigurationParameter] = paramAndvalue;
            }
        }
        public void RemoveConfiguration(ConfigurationParameterBase parameter)
        {
            lock (this._configurationLock)
            {
                this._configuration.Remove(parameter);
            }
        }
        public void RemoveConfigurationRange(IEnumerable<ConfigurationParameterBase> parameters)
        {
            lock (this._configurationLock)
            {
                this._configuration.RemoveRange(parameters);
            }
        }
        /// <summary>
        /// Stores each value under its dictionary key, not under the value's
        /// ConfigurationParameter. The whole batch is written inside one lock, so locked readers
        /// see either none or all of it.
        /// </summary>
        public void SetConfigurationParameterAndValueRange(Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue> properties)
        {
            lock (this._configurationLock)
            {
                foreach (var item in properties)
                {
                    this._configuration[item.Key] = item.Value;
                }
            }
        }
        /// <summary>
        /// A null container is ignored; otherwise each entry is keyed by its own
        /// ConfigurationParameter, overwriting matching entries.
        /// </summary>
        public void SetConfigurationParameterAndValueRange(ConfigurationParameterAndValueContainer configurations)
        {
            if (configurations == null)
            {
                return;
            }
            lock (this._configurationLock)
            {
                foreach (ConfigurationParameterAndValue item in configurations)
                {
                    this._configuration[item.ConfigurationParameter] = item;
                }
            }
        }
        /// <summary>
        /// Uses STD_NAME when it is a non-empty string; otherwise falls back to GetDefaultName,
        /// which returns the ID text unless a subclass overrides it.
        /// </summary>
        public String GetVirtualName()
        {
            String temp;
            lock (this._configurationLock)
            {
                this._configuration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_NAME, out temp);
            }
            if (String.IsNullOrEmpty(temp))
            {
                temp = this.GetDefaultName();
            }
            return temp;
        }
        public IEnumerable<ConfigurationParameterBase> GetAllConfigurationParameters()
        {
            IEnumerable<ConfigurationParameterBase> allparameters;
            lock (this._configurationLock)
            {
                allparameters = this._configuration.GetAllConfigurationsParameter();
            }
            return allparameters;
        }
        /// <summary>
        /// Builds a new container from the current one while the lock is held, so callers get a
        /// separate container object.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetParameterAndValueContainer()
        {
            ConfigurationParameterAndValueContainer copy = null;
            lock (this._configurationLock)
            {
               copy = new ConfigurationParameterAndValueContainer(this._configuration);
            }
            return copy;
        }

        /// <summary>
        /// Needs a list value with at least two numbers: index 0 is latitude and index 1 longitude,
        /// the order SetGeographicLocation writes. Extra numbers are ignored, and anything else
        /// gives ComponentLocation.Empty.
        /// </summary>
        public ComponentLocation GetGeographycLocation()
        {
            var location = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSCoordinates));
            if (location != null)
            {
                var valuecontainer = location.ConfigurationValue as FENROBEXValue<ListValuesContainer<Double>>;
                if (valuecontainer != null && valuecontainer.Value != null && valuecontainer.Value.Count > 1)
                {
                    List<Double> values = new List<Double>(valuecontainer.Value);

                    var latitude = values[0];// we know it by now;
                    var longitude = values[1];
                    return new ComponentLocation(latitude, longitude);
                }
            }
            return FENROBEX.Client.Infrastructers.ViewModels.Overview.ComponentLocation.Empty;
        }

        public Dictionary<Guid, LineDiagramLocation> GetLineDiagramLocations()
        {
            Dictionary<Guid, LineDiagramLocation> locationInLDs = new Dictionary<Guid, LineDiagramLocation>();
            var location = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LineDiagramsPosition));
            // A missing value, or one whose text is "NoValue", means no positions; otherwise the
            // text is parsed as XML.
            if (location != null && location.ConfigurationValue != null && location.ConfigurationValue.ToString() != "NoValue")
            {

                var locations = ComponentLineDiagramXMLUtility.ReadComponentLocations(location.ConfigurationValue.ToString());

                if (locations != null)
                {
                    foreach (var loc in locations)
                    {

                        // Each parsed entry becomes a location keyed by its line diagram ID, with
                        // the two tuple items passed through in order.
                        locationInLDs.Add(loc.Key, new LineDiagramLocation(loc.Key, loc.Value.Item1, loc.Value.Item2));

                    }

                }

            }
            return locationInLDs;
        }

        /// <summary>
        /// Parses the stored XML on every call and scans it for lineDiagramID. Returns
        /// LineDiagramLocation.Empty when the value is absent, is "NoValue" or has no matching ID.
        /// </summary>
        public LineDiagramLocation GetLineDiagramLocation(Guid lineDiagramID)
        {
            var location = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LineDiagramsPosition));
            if (location != null && location.ConfigurationValue != null && location.ConfigurationValue.ToString() != "NoValue")
            {

                var locations = ComponentLineDiagramXMLUtility.ReadComponentLocations(location.ConfigurationValue.ToString());

                if (locations != null)
                {
                    foreach (var loc in locations)
                    {

                        if (loc.Key == lineDiagramID)
                        {
                            return new LineDiagramLocation(lineDiagramID, loc.Value.Item1, loc.Value.Item2);
                        }
                    }

                }

            }
            return LineDiagramLocation.Empty;
        }
        public bool HasLineDiagramLocations()
        {
            var location = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LineDiagramsPosition));
            if (location != null && location.ConfigurationValue != null && location.ConfigurationValue.ToString() != "NoValue")
            {

                var locations = ComponentLineDiagramXMLUtility.ReadComponentLocations(location.ConfigurationValue.ToString());

                // True only when parsing yields at least one position.
                return locations != null && locations.Count > 0;


            }
            return false;
        }

        /// <summary>
        /// Writable only when InstrumnetState holds a byte value equal to 2; a missing entry or a
        /// value of another type gives false. Subclasses may override this.
        /// </summary>
        public virtual Boolean IsWritable
        {
            get
            {
                Boolean result = false;

                var aoa = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.InstrumnetState));

                if (aoa == null)
                {
                    return false;
                }

                FENROBEXValue<byte> v = aoa.ConfigurationValue as FENROBEXValue<byte>;
                if (v != null)
                {
                    try
                    {
                        result = v.Value == 2;
                    }
                    catch (Exception)
                    {
                    }
                }
                return result;
            }

        }
        /// <summary>
        /// Removes every configuration entry under the lock; ID, ParentServerKey and the channel
        /// maps are left as they are.
        /// </summary>
        public void ClearData()
        {
            lock(this._configurationLock) {
                this._configuration.Clear();
            }
        }
        protected virtual String GetDefaultName()
        {
            return ID.ToString();
        }

        /// <summary>
        /// Stores latitude then longitude as a VREAL8 list under GPSCoordinates, replacing any
        /// earlier coordinates; GetGeographycLocation reads them back in that order.
        /// </summary>
        public void SetGeographicLocation(ComponentLocation componentLocation)
        {
            FENROBEXValue<ListValuesContainer<double>> loationewValue = new FENROBEXValue<ListValuesContainer<double>>(new ListValuesContainer<double>(new List<double>() { componentLocation.Latitude, componentLocation.Longitude }), FENROBEXType.VREAL8);
            var configurationparamter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSCoordinates);
            lock (_configurationLock)
            {
                var newparamandValue = new ConfigurationParameterAndValue(configurationparamter, loationewValue);
                _configuration[configurationparamter] = newparamandValue;

            }
        }
        /// <summary>
        /// Parses the ChannelsToName XML into feeder number to name-and-network tuples and keeps
        /// only the name; returns an empty map when the setting is missing.
        /// </summary>
        public Dictionary<UInt32, String> GetFeedersAndNames()
        {
            Dictionary<UInt32, String> feders = new Dictionary<uint, String>();
            String channelsConfiguration;
            if (this.TryGetConfigurationValue<String>(StandardConfigurationEnum.ChannelsToName, out channelsConfiguration))
            {
                Dictionary<UInt32, Tuple<String, UInt32>> feedersAndNames;
                FENROBEX.Data.Configurations.Utilities.XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(channelsConfiguration, out feedersAndNames);
                foreach (var feerderkvp in feedersAndNames)
                {
                    feders[feerderkvp.Key] = feerderkvp.Value.Item1;
                }

            }
            return feders;

        }

        /// <summary>
        /// Returns the ChannelsToNames instance itself, not a copy, so a caller's changes show up
        /// in the property; returns a new empty map when it is null.
        /// </summary>
        public Dictionary<UInt32, String> GetChannelsAndNames()
        {
            if (ChannelsToNames != null)
            {
                return ChannelsToNames;
            }
            Dictionary<UInt32, String> c = new Dictionary<uint, string>();
            return c;
        }

        /// <summary>
        /// The stored byte is cast straight to the enum, so a byte with no named member still comes
        /// back as a value; null when the setting is missing.
        /// </summary>
        public DataBaseStatus? DataBaseStatus
        {
            get
            {
                if (this._configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_DATA_BASE_STATUS, out Byte valueOfstatusDB))
                {
                    return (DataBaseStatus)valueOfstatusDB;
                }
                return null;
            }
        }
        /// <summary>
        /// False when STD_COMPONENT_TYPE is missing or cannot be read as a byte.
        /// </summary>
        public Boolean IsPushComponent()
        {
            if (!this._configuration.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_COMPONENT_TYPE, out var valueComponetType))
            {
                return false;
            }
            return valueComponetType == 1; // push type
        }

        /// <summary>
        /// These channel maps are plain settable properties kept outside the configuration
        /// container and its lock; they may be null until set.
        /// </summary>
        public System.Collections.Generic.Dictionary<uint, ChannelTypeEnum> Channels { get; set; }
        public System.Collections.Generic.Dictionary<uint, string> ChannelsToNames { get; set; }
        
        public System.Collections.Generic.Dictionary<uint, UnitBase> ChannelsToUnits { get; set; }

        /// <summary>
        /// Parses InstrumentType as a ComponentUnitTypeEnum and asks AttributeHelper whether that
        /// type is an investigation. Unparsable text gives false, and any exception is logged and
        /// gives false.
        /// </summary>
        public bool IsInvestigation()
        {
            string type = String.Empty;
            if (this._configuration.TryGetConfigurationValue<String>(StandardConfigurationEnum.InstrumentType, out type))
            {
                try
                {
                    if (Enum.TryParse(type, out ComponentUnitTypeEnum item))
                    {
                        return AttributeHelper.IsComponentInvestigation(item);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            return false;
        }

        /// <summary>
        /// The unit type is the instrument type configuration parsed as ComponentUnitTypeEnum;
        /// false when the configuration is missing or does not parse.
        /// </summary>
        public Boolean TryGetUnitType(out ComponentUnitTypeEnum unitType)
        {
            unitType = ComponentUnitTypeEnum.NotAvailable;
            String itemValue;
            // Enum.TryParse also accepts numeric text, so a digit string succeeds even when it
            // names no member.
            return this.TryGetUnitTypeString(out itemValue) && Enum.TryParse(itemValue, out unitType);
        }

        /// <summary>
        /// Returns true with the raw InstrumentType text whenever the setting can be read as a
        /// string; unitType stays empty otherwise.
        /// </summary>
        public Boolean TryGetUnitTypeString(out String unitType)
        {
            unitType = string.Empty;
            String itemValue = string.Empty;

            if (this._configuration.TryGetConfigurationValue<String>(StandardConfigurationEnum.InstrumentType, out itemValue))
            {
                try
                {
                    unitType = itemValue;
                    return true;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            return false;
        }

        /// <summary>
        /// True when the component has at least one line diagram position or a non-empty geographic
        /// location.
        /// </summary>
        public Boolean DoesHaveCoordinates()
        {

            var geoLocation = this.GetGeographycLocation();
            var location = this.HasLineDiagramLocations() || !geoLocation.IsEmpty;
            return location;
        } 
    }
}
