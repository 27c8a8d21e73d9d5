using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Interface to get Configurations from DB
    /// </summary>
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
        //All other configuration own collection for Channels are defined in this base class ConfigurationCacheBase

        protected IDConfigurationCollection<FENROBEX.Data.Common.Values.BaseValue> _networksConfigurations;      //0
        /// <summary>
        /// The numbers in these field comments only number the caches; the code shown does not
        /// depend on them.
        /// </summary>
        protected IDConfigurationCollection<FENROBEX.Data.Common.Values.BaseValue> _feedersConfigurations;        //1
        protected IDConfigurationCollection<FENROBEX.Data.Common.Values.BaseValue> _configurationCacheChannel;    //2

        protected ElectricalCollection _networkMappingCache;                                                 //3
        protected ElectricalCollection _feederMappingCache;                                                  //4

        /// <summary>
        /// Maps a channel id to its type values over time. The type decides whether a channel's
        /// configuration enters the electrical mapping.
        /// </summary>
        protected Dictionary<uint, IDConfigurationsSortedByTime<FENROBEX.Data.Common.Values.BaseValue>> _channelToType;                                 //5
        /// <summary>
        /// Holds one entry per time a channel became a frequency channel. The value is the channel
        /// id, sorted by start time.
        /// </summary>
        protected IDConfigurationsSortedByTime<FENROBEX.Data.Common.Values.BaseValue> _frequencyChannelByTime;                                          //6
        protected Dictionary<uint, IDConfigurationsSortedByTime<FENROBEX.Data.Common.Values.BaseValue>> _channelToName;                                 //7

        /// <summary>
        /// Maps a virtual channel to its physical channels and parent components over time. Its
        /// keys are the set of virtual channels used by the enabled-channel queries.
        /// </summary>
        protected Dictionary<uint, ChannelMappingSortedByTime> _channelsMapping;                                                                  //8

        protected HashSet<Guid> _componentsOfChannels;                                                                                      //9

        /// <summary>
        /// These lists collect network and feeder id assignments until the electrical collections
        /// are built. Each one has its own lock.
        /// </summary>
        protected List<ChannelConfigurationStruct> _tempNetworkConfigurationsList;
        protected List<ChannelConfigurationStruct> _tempFeederConfigurationsList;

        protected ReaderWriterLockSlim _channelMappingLock;
        protected ReaderWriterLockSlim _tempNetworkLock;
        protected ReaderWriterLockSlim _tempFeederLock;
        protected ReaderWriterLockSlim _channelToTypeLock;
        protected ReaderWriterLockSlim _channelToNameLock;

        /// <summary>
        /// Prefix used to build default channel names.
        /// </summary>
        private const  string DEFAULT_CHANNEL_NAME = "Channel ";
        private const string DEFAULT_VIRTUAL_DIGITAL_CHANNEL_NAME = "Virtual Digital ";

        public ComponentConfigurationCache() : base()
        {
            _networksConfigurations = new IDConfigurationCollection<BaseValue>();
            _feedersConfigurations = new IDConfigurationCollection<BaseValue>();
            _configurationCacheChannel = new IDConfigurationCollection<BaseValue>();

            _networkMappingCache = new ElectricalCollection();
            _feederMappingCache = new ElectricalCollection();

            _tempNetworkConfigurationsList = new List<ChannelConfigurationStruct>();
            _tempFeederConfigurationsList = new List<ChannelConfigurationStruct>();

            _channelToType = new Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>>();
            _frequencyChannelByTime = new IDConfigurationsSortedByTime<BaseValue>();

            _channelToName = new Dictionary<uint, IDConfigurationsSortedByTime<FENROBEX.Data.Common.Values.BaseValue>>();

            _channelsMapping = new Dictionary<uint, ChannelMappingSortedByTime>();

            _componentsOfChannels = new HashSet<Guid>();

            // Each time-sorted cache has its own lock, so loading types does not block name or
            // mapping readers. _channelToType and _frequencyChannelByTime share _channelToTypeLock
            // because they are always written together.
            _tempNetworkLock = new ReaderWriterLockSlim();
            _tempFeederLock = new ReaderWriterLockSlim();
            _channelToTypeLock = new ReaderWriterLockSlim();
            _channelToNameLock = new ReaderWriterLockSlim();

            _channelMappingLock = new ReaderWriterLockSlim();
        }

        #region SetConfigruations

        /// <summary>
        /// Set configuration
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value">null to remove configuration</param>
        /// <param name="timestamp"></param>
        /// <returns>true succeess else faild</returns>
        public override bool SetConfiguration(ConfigurationParameterBase parameter, FENROBEX.Data.Common.Values.BaseValue value, long timestamp)
        {
            // A null value means "remove", but channel and network/feeder settings cannot be
            // removed this way, so they fail here; any other parameter with a null value goes on
            // to the overloads below.
            if (value == null)
            {
                if (parameter is ChannelConfiguration || parameter is NetworkFeederConfiguration)
                {
                    return false;
                }
            }
            #region StandardConfiguration - New channel cache + old DB tables
            if (parameter is StandardConfiguration)
            {
                return SetConfiguration((parameter as StandardConfiguration), value, timestamp);
            }
            #endregion

            #region CustomConfiguration
            else
            {
                // Anything that is not a StandardConfiguration is cast with "as", so a parameter
                // that is not a CustomConfiguration either reaches the base as null.
                return (base.SetConfiguration(parameter as CustomConfiguration, value, timestamp));
            }
            #endregion
        }

        /// <summary>
        /// Set configuration
        /// </summary>
        /// <param name="standardConfig"></param>
        /// <param name="value">null to remove configuration</param>
        /// <param name="timestamp"></param>
        /// <returns>true succeess else faild</returns>
        public override bool SetConfiguration(StandardConfiguration standardConfig, FENROBEX.Data.Common.Values.BaseValue value, long timestamp)
        {
            if (standardConfig is ChannelConfiguration)
            {
                return SetConfiguration(standardConfig as ChannelConfiguration, value, timestamp);
            }
            if (standardConfig is NetworkFeederConfiguration)
            {
                return SetConfiguration(standardConfig as NetworkFeederConfiguration, value, timestamp);
            }
            return base.SetConfiguration(standardConfig, value, timestamp);
        }

        /// <summary>
        /// Set Channel Configuration - add to collection and add to mapping collection if needed
        /// </summary>
        /// <param name="channelConfig"></param>
        /// <param name="value"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public virtual bool SetConfiguration(ChannelConfiguration channelConfig, BaseValue value, long timeStamp)
        {
            try
            {
                #region Add to Channel Configuration
                // The value is stored in the general channel collection first, for every
                // parameter. The branches below only add the derived network, feeder or
                // virtual-mapping data.
                ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, timeStamp);
                _configurationCacheChannel.AddIDData(channelConfig.Channel, channelConfig.ParameterEnum, valueAndTimes);

                #region Add to Electrical Configuration
                // Network and feeder ids are held in temporary lists until
                // BuildElectricalCollectionsAndValidateConfigurations builds the electrical
                // collections from them.
                if (channelConfig.ParameterEnum == StandardConfigurationEnum.SetNetworkIdChannel)
                {
                    //Empty Network Configuration
                    InsertTempNetworkConfiguration(channelConfig, valueAndTimes);
                }
                else if (channelConfig.ParameterEnum == StandardConfigurationEnum.SetFeederIdChannel)
                {
                    InsertTempFeederConfiguration(channelConfig, valueAndTimes);
                }
                else if (channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalChannelChannel1 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalChannelChannel2 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalChannelChannel3 ||
                         channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalChannelChannel4)
                {
                    // Multiple channel can be double in different positions in _channelsMapping
                    // Single channel can be in one position because user choose it at one time
                    UpdateFactorInVirtualChannelMap(channelConfig, valueAndTimes);
                }
                else if (channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalFactorChannel1 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalFactorChannel2 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalFactorChannel3 ||
                         channelConfig.ParameterEnum == StandardConfigurationEnum.VirtualDigitalFactorChannel4)
                {
                    // Multiple channel can be double in different positions in _channelsMapping
                    // Single channel can be in one position because user choose it at one time
                    UpdateChannelInVirtualChannelMap(channelConfig, valueAndTimes);
                }
                else if (channelConfig.ParameterEnum == StandardConfigurationEnum.ParentVirtualChannel1 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.ParentVirtualChannel2 ||
                        channelConfig.ParameterEnum == StandardConfigurationEnum.ParentVirtualChannel3 ||
                         channelConfig.ParameterEnum == StandardConfigurationEnum.ParentVirtualChannel4)
                {
                    // Multiple channel can be double in different positions in _channelsMapping
                    // Single channel can be in one position because user choose it at one time
                    UpdateCompGuidInVirtualToPhysicalChannelMap(channelConfig, valueAndTimes);
                }
                #endregion
                #endregion
            }
            catch
            {
                // Rethrowing keeps the original stack trace, so any failure reaches the caller and
                // true is returned only when every step succeeded.
                throw;
            }
            return true;
        }

        /// <summary>
        /// Set Network/Feeder Configuration
        /// </summary>
        /// <param name="netFeedConfig"></param>
        /// <param name="value"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public bool SetConfiguration(NetworkFeederConfiguration netFeedConfig, BaseValue value, long timeStamp)
        {
            try
            {
                // One value/time pair is stored under the network or the feeder id, chosen by
                // IsNetworkConfig; the same id number can exist in both collections without
                // clashing.
                ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, timeStamp);
                if (netFeedConfig.IsNetworkConfig)
                {
                    _networksConfigurations.AddIDData(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, valueAndTimes);
                }
                else
                {
                    _feedersConfigurations.AddIDData(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, valueAndTimes);
                }

            }
            catch
            {
                throw;
            }
            return true;

        }
        #endregion

        #region Set ChannelConfigurations - load from DB

        /// <summary>
        /// Load Type from DB
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="startTime"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetChannelType(uint channelID, long startTime, BaseValue value)
        {
            _channelToTypeLock.EnterWriteLock();
            try
            {
                if (!_channelToType.ContainsKey(channelID))
                {
                    // The per-channel entry is created before the inner try, so it stays in the
                    // dictionary, possibly empty, even when adding the value fails.
                    _channelToType.Add(channelID, new IDConfigurationsSortedByTime<BaseValue>());
                }
                try
                {
                    IDConfigurationsSortedByTime<BaseValue> configurationByTime = _channelToType[channelID];
                    ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, startTime);
                    configurationByTime.AddAndRemove(valueAndTimes);

                    // The value must be an FENROBEXValue<byte>. Any other type makes "as" return
                    // null, the dereference throws, and the catch below returns false. By then the
                    // type has already been added for the channel, so the frequency list is the
                    // only thing skipped.
                    if ((value as FENROBEXValue<byte>).Value == (byte)ChannelTypeEnum.ElectricalFrequency)
                    {
                        // A frequency channel is also recorded in the shared time-sorted list, so
                        // the frequency channel in force at any time can be found without scanning
                        // every channel type.
                        _frequencyChannelByTime.AddAtRightPlaceInSortedList(new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<uint>(channelID, FENROBEXType.UINT4), startTime));
                    }

                    return true;
                }
                catch
                {
                    // Failures are reported by the return value, not thrown. The finally below
                    // still releases the write lock.
                    return false;
                }
            }
            finally
            {
                _channelToTypeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Load Type from DB - insert the value to the SortedList in the right place
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="startTime"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetChannelTypeInRightPosition(uint channelID, long startTime, BaseValue value)
        {
            _channelToTypeLock.EnterWriteLock();
            try
            {
                if (!_channelToType.ContainsKey(channelID))
                {
                    _channelToType.Add(channelID, new IDConfigurationsSortedByTime<BaseValue>());
                }
                try
                {
                    IDConfigurationsSortedByTime<BaseValue> configurationByTime = _channelToType[channelID];
                    ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, startTime);
                    // This insert searches for the position by start time, so rows may arrive in
                    // any order, at the cost of a search per row.
                    configurationByTime.AddAtRightPlaceInSortedList(valueAndTimes);

                    if ((value as FENROBEXValue<byte>).Value == (byte)ChannelTypeEnum.ElectricalFrequency)
                    {
                        _frequencyChannelByTime.AddAtRightPlaceInSortedList(new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<uint>(channelID, FENROBEXType.UINT4), startTime));
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                _channelToTypeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Load Type from DB. Insert the value to the last place in the SortedList.
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="startTime"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetChannelTypeToEndOfSortedList(uint channelID, long startTime, BaseValue value)
        {
            _channelToTypeLock.EnterWriteLock();
            try
            {
                if (!_channelToType.ContainsKey(channelID))
                {
                    _channelToType.Add(channelID, new IDConfigurationsSortedByTime<BaseValue>());
                }
                try
                {
                    // The original type byte is kept here on purpose. The frequency check further
                    // down tests this byte, not the possibly replaced value.
                    byte channelType = (value as FENROBEXValue<byte>).Value;

                    // work around - changing the channel type from MillAmpTransformer to Current
                    if (channelType == (byte)ChannelTypeEnum.MillAmpTransformer)
                    {
                        // A MillAmpTransformer channel is stored as Current, so everything that
                        // reads the type back sees Current for it.
                        value = new FENROBEXValue<byte>((byte)ChannelTypeEnum.ElectricalCurrent, value.Type);
                    }

                    IDConfigurationsSortedByTime<BaseValue> configurationByTime = _channelToType[channelID];
                    ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, startTime);
                    // This appends without searching. The list stays ordered only if rows arrive
                    // in ascending start time; use SetChannelTypeInRightPosition for rows out of
                    // order.
                    configurationByTime.AddToEndInSortedList(valueAndTimes);

                    if (channelType == (byte)ChannelTypeEnum.ElectricalFrequency)
                    {
                        // The frequency list is still sorted by insertion, even though the type
                        // list above is only appended.
                        _frequencyChannelByTime.AddAtRightPlaceInSortedList(new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<uint>(channelID, FENROBEXType.UINT4), startTime));
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                _channelToTypeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Load Channel Name from DB. Insert the value to the last place in the SortedList.
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="startTime"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetNameOfChannelToEndSortedList(uint channelID, long startTime, BaseValue value)
        {
            _channelToNameLock.EnterWriteLock();
            try
            {
                if (!_channelToName.ContainsKey(channelID))
                {
                    _channelToName.Add(channelID, new IDConfigurationsSortedByTime<BaseValue>());
                }
                try
                {
                    IDConfigurationsSortedByTime<BaseValue> configurationByTime = _channelToName[channelID];
                    ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, startTime);
                    // This also appends, so names must be loaded in ascending start time to keep
                    // the list ordered.
                    configurationByTime.AddToEndInSortedList(valueAndTimes);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                _channelToNameLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Load Channel Configuration (from configuration tables) and put in the right place in the ID-Sorted list
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="configurationEnum"></param>
        /// <param name="startTime"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetChannelInRightPosition(uint channelID, StandardConfigurationEnum configurationEnum, long startTime, BaseValue value)
        {
            ConfigurationValueAndTimes<BaseValue> valueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, startTime);
            // No lock of this class is taken here; this call, like the other
            // _configurationCacheChannel calls, uses no lock shown in this class.
            return _configurationCacheChannel.AddIDDataAtRightPlace(channelID, configurationEnum, valueAndTimes);
        }
        #endregion

        #region GetConfigruations
        /// <summary>
        /// Build channels collection for build the electrical configuration:
        /// Add all config given by the list to collection and update general params
        /// Copy to ElectricalCollection for Mapping
        /// Validate data
        /// </summary>
        /// <param name="configurationsList"></param>
        public virtual void BuildChannelConfigurationAndElectricalMapping(List<ConfigurationParamAndValueAndTime> configurationsList)
        {
            //Configuration Cache is containing all configuration, not queried from DB by time
            SetSpecialConfigurationsInEndOfList(configurationsList);

            // SetSpecialConfigurationsInEndOfList runs before this loop, so the loop goes through
            // the list in the order that call leaves it.
            for (int i = 0; i < configurationsList.Count; i++)
            {
                ConfigurationParamAndValueAndTime configParamAndValueAndTime = configurationsList[i];
                ConfigurationValueAndTimes<BaseValue> configValueAndTimes = configParamAndValueAndTime.ConfigValueAndTimes;
                // A parameter that is not a ChannelConfiguration gives null here. The dereference
                // below then throws, and the empty catch skips that entry.
                ChannelConfiguration channelConfig = (configParamAndValueAndTime.ConfigParameterBase as ChannelConfiguration);
                try
                {
                    bool isElectricalMap = false;

                    BaseValue value;
                    // An entry is used only if the channel has a known type at the entry's start
                    // time; otherwise it is dropped without notice.
                    if (TryGetChannelType(channelConfig.Channel, configValueAndTimes.StartTime, out value))
                    {
                        // The channel type decides whether the entry also feeds the electrical
                        // (network/feeder) mapping or only the channel collection.
                        isElectricalMap = CheckChannelTypeIsInElectricalMap(value);
                        SetConfigurationToBuildChannelAndElectricalMapCollection(isElectricalMap,
                                                                              channelConfig,
                                                                              configValueAndTimes);
                    }
                }
                catch
                {
                }
            }

            //Build the electrical collection and validate configurations
            BuildElectricalCollectionsAndValidateConfigurations();
        }

        /// <summary>
        /// Get The most update channel configuration
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="channel"></param>
        /// <param name="configEnum"></param>
        /// <returns></returns>
        public virtual T GetChannelMostUpdateConfiguration<T>(uint channel, StandardConfigurationEnum configEnum)
        {
            BaseValue baseValue;
            long updateTimeStamp;
            try
            {
                if (!TryGetMostUpdatedChannelConfiguration(channel, configEnum, out baseValue, out updateTimeStamp))
                {
                    // default(T) is returned both when nothing is stored and when the stored value
                    // is not an FENROBEXValue<T>. Callers cannot tell these apart from a stored
                    // default, for example 0 or false.
                    return default(T);
                }
                else
                {
                    var typedValue = baseValue as FENROBEXValue<T>;
                    if (typedValue != null)
                        return typedValue.Value;
                }
            }
            catch
            {
                throw;
            }
            return default(T);
        }

        /// <summary>
        /// An unknown channel or any exception gives an empty collection, never null.
        /// </summary>
        public virtual IDConfigurationsSortedByTime<FENROBEX.Data.Common.Values.BaseValue> GetConfiguration(ChannelConfiguration channelConfiguration, long startTime, long endTime, bool lockUpdateLock = true)
        {
            IDConfigurationsSortedByTime<BaseValue> channelConfigurationsByTimeRange = new IDConfigurationsSortedByTime<BaseValue>();
            try
            {
                // The existence check lets an unknown channel return the empty result without
                // asking the collection.
                if (_configurationCacheChannel.IsIDExists(channelConfiguration.Channel))
                {
                    return _configurationCacheChannel.GetIDConfigurations(channelConfiguration.Channel, channelConfiguration.ParameterEnum, startTime, endTime);
                }
                else
                {
                    return channelConfigurationsByTimeRange;
                }
            }
            catch
            {
                return channelConfigurationsByTimeRange;
            }
        }

        public virtual bool GetConfiguration(uint channelNumber, long startTime, long endTime, out IDConfigurationCollectionByTime<BaseValue> channelConfig)
        {
            // On every false return the out value is null, including when the lookup throws.
            channelConfig = null;
            try
            {
                if (_configurationCacheChannel.IsIDExists(channelNumber))
                {
                    //get configuration from collection.
                    try
                    {
                        channelConfig = _configurationCacheChannel.GetIDConfigurations(channelNumber, startTime, endTime);
                    }
                    catch
                    {
                        return false;
                    }
                    // A null result from the collection is treated the same as a missing channel.
                    if (channelConfig == null)
                        return false;
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Get the channel configuration valid at the given time
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="configEnum"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public virtual T GetChannelConfigurationByTime<T>(uint channel, StandardConfigurationEnum configEnum, long timeStamp)
        {
            ConfigurationValueAndTimes<BaseValue> baseValueAndTime;
            try
            {
                // The value returned is the one in force at timeStamp. As above, a missing value
                // and a type mismatch both give default(T).
                if (!_configurationCacheChannel.TryGetIDConfiugration(channel, configEnum, timeStamp, out baseValueAndTime))
                {
                    return default(T);
                }
                else
                {
                    var typedValue = baseValueAndTime.Value as FENROBEXValue<T>;
                    if (typedValue != null)
                        return typedValue.Value;
                }
            }
            catch
            {
                throw;
            }
            return default(T);
        }

        /// <summary>
        /// Return list of virtual channels that are enabled.
        /// </summary>
        public virtual IEnumerable<uint> GetAllEnabledVirtualChannels()
        {
            List<uint> enabledVirtualChannelList = new List<uint>();
            // The read lock keeps the keys of _channelsMapping stable while they are read. The
            // enabled check itself runs against _configurationCacheChannel.
            _channelMappingLock.EnterReadLock();
            try
            {
                //Loop for each virtual channel in _channelsMapping
                foreach (var channelKey in new List<uint>(_channelsMapping.Keys))
                {
                    // Only channels that appear in the virtual mapping are considered, so physical
                    // channels are never returned here, whatever their enabled state.
                    if (_configurationCacheChannel.IsChannelEnabled(channelKey))
                    {
                        enabledVirtualChannelList.Add(channelKey);
                    }
                }
            }
            finally
            {
                _channelMappingLock.ExitReadLock();
            }

            return enabledVirtualChannelList;
        }

        /// <summary>
        /// Return list of virtual channel that their available days are in the query days (Custom or specific days) and they are enabled.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public virtual IEnumerable<uint> GetAllEnabledVirtualChannels(long startTime, long endTime)
        {
            List<uint> enabledVirtualChannelList = new List<uint>();
            _channelMappingLock.EnterReadLock();
            try
            {
                //Loop for each virtual channel in _channelsMapping
                foreach (var channelKey in new List<uint>(_channelsMapping.Keys))
                {
                    // Same as the overload above, but a channel counts as enabled only if the
                    // check over [startTime, endTime] succeeds.
                    if (_configurationCacheChannel.IsChannelEnabled(channelKey, startTime, endTime))
                    {
                        enabledVirtualChannelList.Add(channelKey);
                    }
                }
            }
            finally
            {
                _channelMappingLock.ExitReadLock();
            }

            return enabledVirtualChannelList;
        }

        /// <summary>
        /// Return map of virtual channel to physical channels with their parent virtual components in query range.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns>Dictionary of virtual channel to physical channels with their parent virtual components in query range</returns>
        public Dictionary<uint, ChannelMappingSortedByTime> GetAllVirtualChannelMapping(long startTime, long endTime)
        {
            var allVirtualChannelMap = new Dictionary<uint, ChannelMappingSortedByTime>();
            _channelMappingLock.EnterReadLock();
            try
            {
                //Loop for each virtual channel in _channelsMapping
                foreach (var virtualChannelKeyValue in _channelsMapping)
                {
                    // The result of Get is stored as is in the returned dictionary.
                    var listOfChannelMapping = virtualChannelKeyValue.Value.Get(startTime, endTime);
                    // Virtual channels with no mapping in the range are left out, so a key in the
                    // result always has at least one mapping.
                    if (listOfChannelMapping.Count > 0)
                    {
                        allVirtualChannelMap.Add(virtualChannelKeyValue.Key, listOfChannelMapping);
                    }
                }
            }
            finally
            {
                _channelMappingLock.ExitReadLock();
            }
            return allVirtualChannelMap;
        }

        /// <summary>
        /// Get the mapping of the given virtual channel in query range.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="virtualChannel"></param>
        /// <param name="mapChannelsByTime"></param>
        /// <returns>true if a mapping exists in query range</returns>
        public bool TryGetChannelsMappingByTime(long startTime, long endTime, uint virtualChannel, out ChannelMappingSortedByTime mapChannelsByTime)
        {
            _channelMappingLock.EnterReadLock();
            try
            {
                // An unmapped channel gets an empty mapping rather than null, so callers can use
                // the out value without a null check.
                if (!_channelsMapping.ContainsKey(virtualChannel))
                {
                    mapChannelsByTime = new ChannelMappingSortedByTime();
                    return false;
                }
                try
                {
                    mapChannelsByTime = _channelsMapping[virtualChannel].Get(startTime, endTime);
                    // A channel that has mappings, but none in the range, also returns false,
                    // again with a usable empty result.
                    if (mapChannelsByTime.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    throw;
                }
            }
            finally
            {
                _channelMappingLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Return the last mapping of each virtual channel.
        /// </summary>
        /// <returns>Dictionary of virtual channel to its last mapping</returns>
        public Dictionary<uint, ChannelMappingStartEndTime> GetLastChannelsMapping()
        {
            var lastVirtualChannelMap = new Dictionary<uint, ChannelMappingStartEndTime>();
            _channelMappingLock.EnterReadLock();
            try
            {
                //Loop for each virtual channel in _channelsMapping
                foreach (var virtualChannelKeyValue in _channelsMapping)
                {
                    // Each virtual channel gives one entry, the last item of its time-sorted
                    // mapping. Channels are not filtered by time here.
                    var listOfChannelMapping = virtualChannelKeyValue.Value.GetLastItem();
                    // The indexer is used rather than Add. Keys from _channelsMapping are unique
                    // anyway, so nothing is overwritten.
                    lastVirtualChannelMap[virtualChannelKeyValue.Key] = listOfChannelMapping;
                }
            }
            finally
            {
                _channelMappingLock.ExitReadLock();
            }
            return lastVirtualChannelMap;
        }
        #endregion
    }
}
