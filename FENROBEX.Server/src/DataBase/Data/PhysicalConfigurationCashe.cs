/*
 * Keeps channel configuration values by channel and time, and adds three stores to the component
 * cache: a time-sorted list of physical-units factors per channel, a separate collection for IO
 * and state parameters, and a set of channels found to be physical. Writes come through
 * SetConfiguration or, during initialisation, SetSpecialConfigurationsInEndOfList, and each
 * parameter is routed to the IO collection, the factor lists or the inherited channel store. A
 * feeder-ordered-list parameter also adds its channel to the physical set when the channel's
 * latest stored type is Physical or PhysicalPhasor. Reads combine the base cache and inherited
 * channel store with the IO collection and the factor lists, in an order that differs per method.
 * Two reader-writer locks guard the factor lists and the physical set, and the clear and dispose
 * methods reset these stores before handing over to the base.
 */
namespace FENROBEX.Server.DataBase.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
    using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
    using FENROBEX.Data.Configurations.Enums;

    /// <summary>
    /// Extends the component cache with physical-channel tracking and per-channel physical-units
    /// factors.
    /// </summary>
    public class PhysicalConfigurationCashe : ComponentConfigurationCache
    {
        /// <summary>
        /// Channel ID to its physical-units factor history. It is filled only by
        /// SetMultFactorToEndOfSortedList, which appends each value to the end of the channel's
        /// list, so the last item is the most recently appended one. It is guarded by
        /// _channelToMultFactorLock.
        /// </summary>
        private readonly Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> _channelToMultFactor;

        /// <summary>
        /// Holds the seven IO and state parameters routed by SetConfiguration and
        /// SetSpecialConfigurationsInEndOfList. It also holds tree ID and feeder-ordered-list
        /// entries that arrive as non electrical-map entries. No lock of this class is taken around
        /// it.
        /// </summary>
        private IDConfigurationCollection<BaseValue> _configurationCacheChannelIO;

        /// <summary>
        /// Channels classed as physical. Only UpdatePhysicalChannelList adds to it, and only
        /// ClearChannelMapping and ClearCache empty it, so a channel stays here until the next
        /// clear even if its type changes later. It is guarded by _physicalChannelsLock.
        /// </summary>
        private HashSet<uint> _physicalChannels;

        /// <summary>
        /// Guards every read and write of _channelToMultFactor in this class.
        /// </summary>
        private ReaderWriterLockSlim _channelToMultFactorLock;
        
        private ReaderWriterLockSlim _physicalChannelsLock;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalConfigurationCashe"/> class.
        /// </summary>
        public PhysicalConfigurationCashe()
        {
            _channelToMultFactor = new Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>>();
            // The name dictionary and its lock are inherited members, but they are created here
            // alongside this class's own stores.
            _channelToName = new Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>>();
            _physicalChannels = new HashSet<uint>();
            _channelToMultFactorLock = new ReaderWriterLockSlim();
            _channelToNameLock = new System.Threading.ReaderWriterLockSlim();
            _physicalChannelsLock = new ReaderWriterLockSlim();
            _configurationCacheChannelIO = new IDConfigurationCollection<BaseValue>();
        }

        /// <summary>
        /// The set mult factor to end of sorted list.
        /// </summary>
        /// <param name="channelID">
        /// The channel id.
        /// </param>
        /// <param name="startTime">
        /// The start time.
        /// </param>
        /// <param name="value">
        /// The mult value.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SetMultFactorToEndOfSortedList(uint channelID, long startTime, BaseValue value)
        {
            // A write lock is needed because the dictionary may gain a key and the channel's list
            // is changed.
            _channelToMultFactorLock.EnterWriteLock();
            try
            {

                // The first factor for a channel creates that channel's empty list.
                if (!_channelToMultFactor.ContainsKey(channelID))
                {
                    this._channelToMultFactor.Add(channelID, new IDConfigurationsSortedByTime<BaseValue>());
                }

                // Any exception from the append turns into a false result. The finally block still
                // releases the lock, and an empty list created just above stays in the dictionary.
                try
                {
                    _channelToMultFactor[channelID].AddToEndInSortedList(
                        new ConfigurationValueAndTimes<BaseValue>(value, startTime));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            finally
            {
                _channelToMultFactorLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Routes one channel parameter by its enum. The seven IO and state parameters go only to
        /// the IO collection. Every other parameter goes to the inherited channel store and then
        /// either updates the physical set or is handed to the base. Exceptions are rethrown, so
        /// the method either returns true or throws.
        /// </summary>
        public override bool SetConfiguration(ChannelConfiguration channelConfig, BaseValue value, long timeStamp)
        {
            try
            {
                // the io channel, and state channel configuration will be saved in the _configurationCacheChannelIO
                if (channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIOType
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIOTypeLetter
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelStateString
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelBinaryString
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelStateTypeString
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIONameString
                   || channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIODescriptionString)
                {
                    // The pair keeps the value together with the time it starts to apply.
                    ConfigurationValueAndTimes<BaseValue> valueAndTime = new ConfigurationValueAndTimes<BaseValue>(value, timeStamp);

                    this.SetConfigurationOfIOChannel(channelConfig, valueAndTime);
                    
                }
                else
                {
                    ConfigurationValueAndTimes<BaseValue> valueAndTime;
                    valueAndTime = new ConfigurationValueAndTimes<BaseValue>(value, timeStamp);

                    // The channel store receives every non-IO parameter, including the
                    // feeder-ordered list, before the branch below.
                    this._configurationCacheChannel.AddIDData(channelConfig.Channel, channelConfig.ParameterEnum, valueAndTime);

                    // The feeder-ordered-list parameter is not passed to base.SetConfiguration.
                    // Its only extra effect is the physical-set check.
                    if (channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelOrderedByFeederIDList)
                    {
                        // The channel is classed by the type already in _channelToType. If its
                        // type is stored only after this call, this call does not add the channel
                        // to the physical set.
                        UpdatePhysicalChannelList(channelConfig.Channel);
                    }
                    else
                    {
                        base.SetConfiguration(channelConfig, value, timeStamp);
                    }
                }
                
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }

       

        /// <summary>
        ///  Sets the value for a channel configuration parameter.
        /// </summary>
        /// <param name="channelConfig">
        /// The channel Config.
        /// </param>
        /// <param name="valueAndTime">
        /// The value and time.
        /// </param>
        /// <returns>
        /// True if set was successfull else false.
        /// </returns>
        public bool SetConfigurationOfIOChannel(ChannelConfiguration channelConfig,  ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            // Stores the pair under the channel and parameter enum in the IO collection. Failures
            // propagate, so the result is true whenever the method returns.
            try
            {
                _configurationCacheChannelIO.AddIDData(channelConfig.Channel, channelConfig.ParameterEnum, valueAndTime);
            }
            catch (Exception)
            {

                throw;
            }

            return true;
        }

        /// <summary>
        ///  Gets the most updated value for a channel configuration parameter.
        /// </summary>
        /// <param name="channelNumber">
        /// The channel number.
        /// </param>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="startTime">
        /// The start time.
        /// </param>
        /// <returns>
        /// True if get was successfull else false.
        /// </returns>
        public override bool TryGetMostUpdatedChannelConfiguration(
            uint channelNumber,
            StandardConfigurationEnum configuration,
            out BaseValue value,
            out long startTime)
        {
            // Defaults are set first, so a false result always leaves value null and startTime 0.
            value = null;
            startTime = 0;
            try
            {
                ConfigurationValueAndTimes<BaseValue> valueAndTime;

                // The IO collection is checked before the channel store, so an IO entry wins when
                // both hold the same parameter.
                if (this._configurationCacheChannelIO.TryGetIDConfigurations(channelNumber, configuration, out valueAndTime))
                {
                    value = valueAndTime.Value;
                    startTime = valueAndTime.StartTime;
                    return true;
                }

                if (this._configurationCacheChannel.TryGetIDConfigurations(
                    channelNumber,
                    configuration,
                    out valueAndTime))
                {
                    value = valueAndTime.Value;
                    startTime = valueAndTime.StartTime;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region Functions called by initialize_Cache



        /// <summary>
        /// The set special configurations in end of list.
        /// Channel Type , Value in physical units, Name of physical channel.
        /// did not use _configurationCacheChannelIO because the name and the type of the IO channel needs to be taken from the config file
        /// </summary>
        /// <param name="configurationsList">
        /// The configurations list.
        /// </param>
        protected override void SetSpecialConfigurationsInEndOfList(List<ConfigurationParamAndValueAndTime> configurationsList)
        {
            // Each entry must hold a ChannelConfiguration: the as-cast gives null for other types,
            // and reading ParameterEnum would then throw. Entries whose enum matches none of the
            // branches are skipped.
            foreach (var config in configurationsList)
            {
                var chConfig = config.ConfigParameterBase as ChannelConfiguration;
                if (chConfig.ParameterEnum == StandardConfigurationEnum.STD_TYPE)
                {
                    // STD_TYPE goes to the inherited type history instead of the channel store.
                    this.SetChannelTypeToEndOfSortedList(
                        chConfig.Channel,
                        config.ConfigValueAndTimes.StartTime,
                        config.ConfigValueAndTimes.Value);
                }
                else if (chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits)
                {
                    // The bool result of the append is not checked, so a failed factor append does
                    // not stop the loop.
                    this.SetMultFactorToEndOfSortedList(
                        chConfig.Channel,
                        config.ConfigValueAndTimes.StartTime,
                        config.ConfigValueAndTimes.Value);
                }
                else if (chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_NameOfChannel)
                {
                    this.SetNameOfChannelToEndSortedList(
                        chConfig.Channel,
                        config.ConfigValueAndTimes.StartTime,
                        config.ConfigValueAndTimes.Value);
                }
                else if (chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIOType
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIOTypeLetter
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelStateString
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelBinaryString
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelStateTypeString
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIONameString
                   || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelIODescriptionString)
                {
                    // The stored pair is passed as is, keeping the start time from the
                    // configuration list.
                    this.SetConfigurationOfIOChannel(chConfig, config.ConfigValueAndTimes);
                }

            }
        }
        #endregion

        #region Function called by ConfigurationStaticCache

        /// <summary>
        /// called by save functions in ConfigurationStaticCache
        /// </summary>
        protected override void SetConfigurationToBuildChannelAndElectricalMapCollection(bool isElectricalMapType, ChannelConfiguration chConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            // Electrical-map entries take the full SetConfiguration routing, including the
            // physical-set check. Other entries are kept only if they are tree ID or
            // feeder-ordered-list parameters, and only in the IO collection. So a non
            // electrical-map feeder-ordered list never adds a channel to the physical set.
            if (isElectricalMapType)
            {
                 SetConfiguration(chConfig, valueAndTime.Value, valueAndTime.StartTime);
            }
            else
            {
                if (chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelTreeID
                    || chConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelOrderedByFeederIDList)
                {
                    SetConfigurationOfIOChannel(chConfig, valueAndTime);
                }
            }
        }
        #endregion

        #region get channel configuration functions

        /// <summary>
        /// Returns the parameter's entries within the range. A non-empty base result wins. After
        /// that, the IO collection or the factor lists are used, as chosen below.
        /// </summary>
        public override IDConfigurationsSortedByTime<BaseValue> GetConfiguration(ChannelConfiguration channelConfiguration, long startTime, long endTime, bool lockUpdateLock = true)
        {
            // This starting value is replaced by the base result before it can be returned.
            IDConfigurationsSortedByTime<BaseValue> ress = new IDConfigurationsSortedByTime<BaseValue>();
            try
            {
                ress = base.GetConfiguration(channelConfiguration, startTime, endTime, lockUpdateLock);

                if (ress.Count > 0)
                {
                    return ress;
                }

                // Once a channel has any IO entry, every parameter for it is read from the IO
                // store, except the physical units factor of a physical channel, which is read
                // from its factors below.
                if (this._configurationCacheChannelIO.IsIDExists(channelConfiguration.Channel)
                    && !(this._physicalChannels.Contains(channelConfiguration.Channel) && channelConfiguration.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits))
                {
                    return _configurationCacheChannelIO.GetIDConfigurations(channelConfiguration.Channel, channelConfiguration.ParameterEnum, startTime, endTime);
                }
                else if( this._physicalChannels.Contains(channelConfiguration.Channel) && channelConfiguration.ParameterEnum== StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits)
                {
                    IDConfigurationCollectionByTime<BaseValue> tmp = null;
                    // TryGetMultFactor already limits the factors to the range. The line below
                    // takes the factor list back out of the returned collection.
                    if (TryGetMultFactor(channelConfiguration.Channel, startTime, endTime, out tmp))
                    {
                        bool res;
                        return tmp.GetInTimeRange(StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits, startTime, endTime, out res);
                    }
                    else
                    {
                        // With no factor in range, this branch returns null, while the last branch
                        // returns the base's empty result.
                        return null;
                    }

                }
               
                else
                {
                    // Neither store applies, so the base's empty result is returned.
                    return ress;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills channelConfig with every parameter of the channel in the range. Physical channels
        /// fall back only to their factor lists. Channels with IO entries fall back to the IO
        /// collection plus their type history.
        /// </summary>
        public override bool GetConfiguration(uint channelNumber, long startTime, long endTime, out IDConfigurationCollectionByTime<BaseValue> channelConfig)
        {
            channelConfig = null;
            try
            {
                if (base.GetConfiguration(channelNumber, startTime, endTime, out channelConfig))
                {
                    return true;
                }
                else
                {
                    // A physical channel never reaches the IO collection here, even when it has IO
                    // entries.
                    if (this._physicalChannels.Contains(channelNumber))
                    {
                        // TryGetMultFactor assigns a new collection in both cases, so a false
                        // result here still leaves channelConfig non-null and empty.
                        if (TryGetMultFactor(channelNumber, startTime, endTime, out channelConfig))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    else if (_configurationCacheChannelIO.GetIDs().Contains(channelNumber))
                    {
                        try
                        {
                            // A failing IO lookup is reported as false instead of thrown.
                            channelConfig = _configurationCacheChannelIO.GetIDConfigurations(channelNumber, startTime, endTime);
                        }
                        catch
                        {
                            return false;
                        }
                        IDConfigurationsSortedByTime<BaseValue> _type;
                        // The type entries in range are added under the ChannelType key, not
                        // STD_TYPE. If the IO lookup gave null, a new collection is created to
                        // hold them.
                        if (_channelToType.TryGetValue(channelNumber, out _type))
                        {
                            var _value = _type.Get(startTime, endTime);
                            if (_value.Count > 0)
                            {
                                if (channelConfig == null) { channelConfig = new IDConfigurationCollectionByTime<BaseValue>(); }
                                channelConfig.Add(StandardConfigurationEnum.ChannelConfiguration_ChannelType, _value);
                            }
                        }

                        // False only when neither the IO collection nor the type history gave a
                        // collection.
                        if (channelConfig == null)
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// A result equal to default(T) means not found, so a stored value equal to default (0,
        /// false) also triggers the fallbacks. For reference types, a null result from the base
        /// also triggers the fallbacks.
        /// </summary>
        public override T GetChannelConfigurationByTime<T>(uint channel, StandardConfigurationEnum configEnum, long timeStamp)
        {
            try
            {
                // The base result is kept unless it equals default(T), as the summary above
                // describes.
                T res = base.GetChannelConfigurationByTime<T>(channel, configEnum, timeStamp);
                if (EqualityComparer<T>.Default.Equals(res, default(T)))
                {
                    ConfigurationValueAndTimes<BaseValue> valueAndTime;
                    // The IO collection is checked first. The factor lists are used only when the
                    // IO collection has no entry at timeStamp and the channel is physical.
                    if (this._configurationCacheChannelIO.TryGetIDConfiugration(channel, configEnum, timeStamp, out valueAndTime))
                    {
                        // When the stored value is not an FENROBEXValue<T>, the default result is
                        // kept.
                        var _val_ = valueAndTime.Value as FENROBEXValue<T>;
                        if (_val_ != null)
                        {
                            res = _val_.Value;
                        }
                    }
                    else if (configEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits && _physicalChannels.Contains(channel))
                    {
                        BaseValue baseValue;
                        // The factor comes from TryGetMultFactor for the single timeStamp. If it
                        // is not a FENROBEXValue<T>, the default result is kept.
                        if (TryGetMultFactor(channel, timeStamp, out baseValue))
                        {
                            var _val_ = baseValue as FENROBEXValue<T>;
                            if (_val_ != null)
                            {
                                res = _val_.Value;
                            }

                        }
                    }
                }

                return res;


            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Lists the Standard-type channels assigned to feederID over time. For each interval in
        /// which the feeder exists, each Standard channel's intervals are checked against its
        /// FeederIDForGivenElectricalID entries. Every matching entry adds the overlap of the two
        /// intervals. The result is sorted before it is returned.
        /// </summary>
        public void GetChannelsOfVdc(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> result)
        {
            try
            {
                // Each item gives a start and end time during which the feeder is available in the
                // feeder mapping cache.
                var feederMapInfo = this._feederMappingCache.GetAvilableTimesOfElectricalIDByTime(feederID, startTime, endTime);

                result = new List<IDAndStartEndTimes>();

                for (int i = 0; i < feederMapInfo.Count; i++)
                {
                    var vdc_info = feederMapInfo[i];
                   
                    Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> tmp;
                    // tmp is keyed by channel ID. Each value's entries give the time intervals
                    // used for the feeder lookup below.
                    GetChannelsofTypeByTime(ChannelTypeEnum.Standard, vdc_info.StartTime, vdc_info.EndTime, out tmp);

                    foreach (var ch_info in tmp)
                    {
                        if (ch_info.Value.Count > 0)
                        {
                            foreach (var intrv in ch_info.Value.ConfigurationsList)
                            {
                                IDConfigurationsSortedByTime<BaseValue> tmpTime = null;

                                // Reads the channel's feeder assignments that fall within this
                                // interval from the inherited channel store.
                                _configurationCacheChannel.TryGetIDConfigurations(ch_info.Key, StandardConfigurationEnum.ChannelConfiguration_FeederIDForGivenElectricalID, intrv.StartTime, intrv.EndTime, out tmpTime);
                                if (tmpTime.Count > 0)
                                {
                                    foreach (var elem1 in tmpTime.ConfigurationsList)
                                    {
                                        var _res = elem1.Value as FENROBEXValue<uint>;
                                        if (_res != null)
                                        {
                                            // Entries whose value is not a FENROBEXValue<uint>, or
                                            // that name another feeder, add nothing.
                                            if (_res.Value == feederID)
                                            {
                                                // The added interval is the overlap of the
                                                // assignment and the channel interval. For example,
                                                // an interval of 100 to 200 and an assignment of 150
                                                // to 300 add channel times 150 to 200.
                                                var newStartTime = elem1.StartTime < intrv.StartTime ? intrv.StartTime : elem1.StartTime;
                                                var newEndTime = elem1.EndTime > intrv.EndTime ? intrv.EndTime : elem1.EndTime;
                                                result.Add(new IDAndStartEndTimes(ch_info.Key, newStartTime, newEndTime));
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                // Sort uses the default comparison of IDAndStartEndTimes.
                result.Sort();
            }
            catch
            {

                throw;
            }
        }
        #endregion



        /// <summary>
        /// Returns a copy taken under the read lock, so callers can enumerate it after the lock is
        /// released, and later additions do not affect it.
        /// </summary>
        public IEnumerable<uint> GetAllPhysicalChannels()
        {
            _physicalChannelsLock.EnterReadLock();
            try
            {
                return new List<uint>(_physicalChannels.ToList<uint>());
            }
            finally
            {
                _physicalChannelsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the physical channels that are enabled within the range, plus those that have no
        /// enabled entry at all. The set is held under the read lock for the whole scan.
        /// </summary>
        public IEnumerable<uint> GetPhysicalChannelsByTime(long startTime, long endTime)
        {
            var resultChannels = new List<uint>();
            _physicalChannelsLock.EnterReadLock();
            try
            {
                foreach (uint channel in this._physicalChannels)
                {
                    ConfigurationValueAndTimes<BaseValue> val;
                    // This lookup has no time argument, so it tells whether the channel has any
                    // enabled entry at all.
                    bool _isEnabled_exixts = this._configurationCacheChannel.TryGetIDConfigurations(channel, StandardConfigurationEnum.ChannelConfiguration_IsChannelEnabled, out val);
                    // A channel is included if it is enabled within the range, or if it has no
                    // enabled entry. For example, a channel with no IsChannelEnabled value is
                    // still returned.
                    if (this._configurationCacheChannel.IsChannelEnabled(channel, startTime, endTime) || _isEnabled_exixts==false)
                    {
                        resultChannels.Add(channel);
                    }
                }

                return resultChannels;
            }
            catch
            {
                throw;
            }
            finally
            {
                _physicalChannelsLock.ExitReadLock();
            }
        }


        public bool IsPhysicalChannel(uint channel)
        {
            _physicalChannelsLock.EnterReadLock();
            try
            {
                if (_physicalChannels.Contains(channel))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                _physicalChannelsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the physical channels whose most recent type byte equals channelType. Types that
        /// are not stored as FENROBEXValue&lt;byte&gt; never match.
        /// </summary>
        public IEnumerable<uint> GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum channelType)
        {

            var resultChannels = new List<uint>();
            // The type lock is held for the whole scan and released in the finally block.
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (var keyValue in _channelToType)
                {
                    if (_physicalChannels.Contains(keyValue.Key))
                    {
                       var last_val = keyValue.Value.GetMostUpdatedValue().Value as FENROBEXValue<byte>;
                       if (last_val != null && last_val.Value == (byte)channelType)
                       {
                           resultChannels.Add(keyValue.Key);
                       }
                    }
                }
            }
            catch
            {
                throw;
            }

            finally
            {
                _channelToTypeLock.ExitReadLock();
            }

            return resultChannels;
        }


        /// <summary>
        /// Gets the factors of a channel within the range, under the read lock, as a collection
        /// with a single ChannelValueInPhysicalUnits key. result is a new collection on every path,
        /// so it is empty, not null, when the method returns false.
        /// </summary>
        public bool TryGetMultFactor(uint channelID, long startTime, long endTime, out IDConfigurationCollectionByTime<BaseValue> result)
        {
            _channelToMultFactorLock.EnterReadLock();
            result = new IDConfigurationCollectionByTime<BaseValue>();

            try
            {
                

                if (!_channelToMultFactor.ContainsKey(channelID))
                {
                    return false;
                }

                try
                {
                    // Get returns the channel's factor entries for the range. An empty list gives
                    // false.
                    IDConfigurationsSortedByTime<BaseValue> valueList = _channelToMultFactor[channelID].Get(startTime, endTime);
                    if (valueList.Count > 0)
                    {
                        result.Add(StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits, valueList);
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
                _channelToMultFactorLock.ExitReadLock();
            }
        }


        /// <summary>
        /// Gets the factor that TryGetFirst finds in the channel's list for startTime. value is
        /// null when there is no list or no match.
        /// </summary>
        public bool TryGetMultFactor(uint channelID, long startTime, out BaseValue value)
        {
            _channelToMultFactorLock.EnterReadLock();
            try
            {
                value = null;
                if (!_channelToMultFactor.ContainsKey(channelID))
                {
                    return false;
                }

                try
                {
                    ConfigurationValueAndTimes<BaseValue> res;
                    if (_channelToMultFactor[channelID].TryGetFirst(startTime, out res))
                    {
                        value = res.Value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                _channelToMultFactorLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Looks up the channel's factor entry through TryGetNext for startTime. valueAndTime is
        /// null when the channel has no factor list.
        /// </summary>
        public bool TryGetNextMultFactor(uint channelID, long startTime, out ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelToMultFactorLock.EnterReadLock();
            try
            {
                valueAndTime = null;
                if (!_channelToMultFactor.ContainsKey(channelID))
                {
                    return false;
                }

                try
                {
                    if (_channelToMultFactor[channelID].TryGetNext(startTime, out valueAndTime))
                    {

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
            finally
            {
                _channelToMultFactorLock.ExitReadLock();
            }

        }

        /// <summary>
        /// The try get most updated mult factor.
        /// </summary>
        /// <param name="channel">
        /// The channel.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool TryGetMostUpdatedMultFactor(uint channel, out BaseValue value, out long timestamp)
        {
            _channelToMultFactorLock.EnterReadLock();
            try
            {
                value = null;
                timestamp = 0;
                if (!_channelToMultFactor.ContainsKey(channel))
                {
                    return false;
                }

                try
                {
                    var res = _channelToMultFactor[channel].GetLastItem();
                    if (res != null)
                    {
                        value = res.Value;
                        timestamp = res.StartTime;
                        return true;
                    }

                    return false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                _channelToMultFactorLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Sends a time lookup to the store that holds the parameter. Types, factors and names come
        /// from their own histories, and other channel parameters go through
        /// TryGetChannelConfigurationByTime. Network feeder parameters have their own lookup, and
        /// anything else goes to the base.
        /// </summary>
        public override bool TryGetConfiugrationByTime(ConfigurationParameterBase parameter, long timeStamp, out BaseValue value)
        {
            if (parameter is ChannelConfiguration)
            {
                var _conf = parameter as ChannelConfiguration;
                if (_conf.ParameterEnum == StandardConfigurationEnum.STD_TYPE)
                {
                    return TryGetChannelType(_conf.Channel, timeStamp, out value);
                }
                else if (_conf.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits)
                {
                    // Factors are read only from the factor lists here, never from the channel
                    // store or the IO collection.
                    return TryGetMultFactor(_conf.Channel, timeStamp, out value);
                }
                else if (_conf.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_NameOfChannel)
                {
                    return TryGetChannelName(_conf.Channel, timeStamp, out value);
                }
                else
                {
                    return TryGetChannelConfigurationByTime(_conf, timeStamp, out value);
                }
            }

            else if (parameter is NetworkFeederConfiguration)
            {
                var _conf = parameter as NetworkFeederConfiguration;
                return TryGetNetworkFeederConfigurationByTime(_conf, timeStamp, out value);

            }
            return base.TryGetConfiugrationByTime(parameter, timeStamp, out value);
        }

        /// <summary>
        /// Checks the channel store first and the IO collection only if the channel store has no
        /// value at timeStamp. For example, a value in both stores is read from the channel store.
        /// </summary>
        public override bool TryGetChannelConfigurationByTime(ChannelConfiguration channelConfig, long timeStamp, out BaseValue value)
        {
            value = null;
            try
            {
                ConfigurationValueAndTimes<BaseValue> valueAndTime;
                // The && stops early, so valueAndTime comes from whichever lookup succeeded first.
                if (!this._configurationCacheChannel.TryGetIDConfiugration(channelConfig.Channel, channelConfig.ParameterEnum, timeStamp, out valueAndTime)
                    && !this._configurationCacheChannelIO.TryGetIDConfiugration(channelConfig.Channel, channelConfig.ParameterEnum, timeStamp, out valueAndTime))
                {
                    return false;
                }

                value = valueAndTime.Value;
                return true;
            }
            catch
            {

                throw;
            }
        }


        /// <summary>
        /// Units factors come from the factor lists for any channel, even one that is not in the
        /// physical set. Every other parameter is handled by the base. On a false result from the
        /// factor branch, value stays null and nextTimeStamp stays long.MinValue.
        /// </summary>
        public override bool TryGetNextValOfChannelConfiguration(long newTimeStamp, ChannelConfiguration channelConfig, out BaseValue value, out long nextTimeStamp)
        {
            value = null;
            nextTimeStamp = long.MinValue;
            ConfigurationValueAndTimes<BaseValue> valueTime=null ;
            if (channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelConfiguration_ChannelValueInPhysicalUnits)
            {
                if(!this.TryGetNextMultFactor(channelConfig.Channel,newTimeStamp,out valueTime))
                {
                    return false;
                }
            }
            else
            {
                return base.TryGetNextValOfChannelConfiguration(newTimeStamp, channelConfig, out value, out nextTimeStamp);
            }
            value = valueTime.Value;
            nextTimeStamp = valueTime.StartTime;
            return true;
        }
        #region Cache Functions
        /// <summary>
        /// Each lock is taken and released in turn, not together. A reader between the steps can
        /// therefore see the factors cleared while the physical set is still filled. The IO
        /// collection is cleared without these locks, and the base is cleared last.
        /// </summary>
        public override void ClearChannelMapping()
        {
            _channelToMultFactorLock.EnterWriteLock();
            try
            {
                this._channelToMultFactor.Clear();
            }
            finally
            {
                this._channelToMultFactorLock.ExitWriteLock();
            }

            _physicalChannelsLock.EnterWriteLock();
            try
            {
                this._physicalChannels.Clear();
            }
            finally
            {
                this._physicalChannelsLock.ExitWriteLock();
            }

            this._configurationCacheChannelIO.Clear();

            base.ClearChannelMapping();
            
        }

        /// <summary>
        /// Resets this class's three stores in the same order as ClearChannelMapping, then clears
        /// the base cache.
        /// </summary>
        public override void ClearCache()
        {
            _channelToMultFactorLock.EnterWriteLock();
            try
            {
                this._channelToMultFactor.Clear();
            }
            finally
            {
                this._channelToMultFactorLock.ExitWriteLock();
            }

            _physicalChannelsLock.EnterWriteLock();
            try
            {
                this._physicalChannels.Clear();
            }
            finally
            {
                this._physicalChannelsLock.ExitWriteLock();
            }
            this._configurationCacheChannelIO.Clear();
            
            base.ClearCache();
        }

        /// <summary>
        /// Disposes this class's two locks and the IO collection before the base. The cache must
        /// not be used after this call.
        /// </summary>
        public override void Dispose()
        {
            _channelToMultFactorLock.Dispose();
            _physicalChannelsLock.Dispose();

            this._configurationCacheChannelIO.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// Classes a channel as physical from its latest stored type, not from the type in effect
        /// at any given time. A channel with no type entry is left out, and nothing is ever removed
        /// here.
        /// </summary>
        private void UpdatePhysicalChannelList(uint channelIDValue)
        {
            IDConfigurationsSortedByTime<BaseValue> _tmp;
            // TryGetValue leaves _tmp null when the channel has no type history. The null check
            // below then skips it.
            _channelToType.TryGetValue(channelIDValue,out _tmp);
            if(_tmp!=null)
            {
                // This throws when the latest type value is not an FENROBEXValue<byte>.
                ChannelTypeEnum _channelType =(ChannelTypeEnum) (_tmp.GetLastItem().Value as FENROBEXValue<byte>).Value;
                // For example, a latest type of PhysicalPhasor adds the channel, and Standard adds
                // nothing.
                if(_channelType ==ChannelTypeEnum.Physical|| _channelType == ChannelTypeEnum.PhysicalPhasor)
                {
                    _physicalChannelsLock.EnterWriteLock();
                    try
                    {
                        _physicalChannels.Add(channelIDValue);
                    }
                    finally
                    {
                        _physicalChannelsLock.ExitWriteLock();
                    }
                }
               
            }
            
        }
        #endregion


        #region set Physical Mapping

        /// <summary>
        /// Adds to channelsToTypes each channel enabled at endTime, or with no enabled value at
        /// that time, with its type at endTime. Physical and PhysicalPhasor channels already in the
        /// physical set are left out. Dictionary.Add throws if the caller's dictionary already
        /// holds the channel.
        /// </summary>
        protected override void GetChannelsToTypeForElectricalMapping(long endTime, Dictionary<uint, ChannelTypeEnum> channelsToTypes)
        {
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (var pair in _channelToType)
                {
                    ConfigurationValueAndTimes<BaseValue> val;
                   
                    // The || stops early, so the enabled flag is read only when an entry exists at
                    // endTime.
                    if (!this._configurationCacheChannel.TryGetIDConfiugration(pair.Key, StandardConfigurationEnum.ChannelConfiguration_IsChannelEnabled, endTime, out val) 
                        || (val.Value as FENROBEXValue<bool>).Value)
                    {

                        ConfigurationValueAndTimes<BaseValue> typeVal;
                        // Channels whose type list has no entry for endTime through TryGetFirst
                        // are skipped.
                        if (pair.Value.TryGetFirst(endTime, out typeVal))
                        {
                            var _type1 = (ChannelTypeEnum)(typeVal.Value as FENROBEXValue<byte>).Value;
                            // For example, a Physical channel in the set is omitted, while a
                            // Physical channel not in the set, or any Standard channel, is added.
                            if (!(_type1 == ChannelTypeEnum.Physical || _type1 == ChannelTypeEnum.PhysicalPhasor) || !_physicalChannels.Contains(pair.Key))
                            {
                                channelsToTypes.Add(pair.Key, _type1);
                            }

                        }

                    }
                }
            }
            finally
            {
                this._channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Same filtering as the overload above, but it uses each channel's latest type and does no
        /// enabled check.
        /// </summary>
        protected override void GetChannelsToTypeForElectricalMapping(Dictionary<uint, ChannelTypeEnum> channelsToTypes)
        {
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (var pair in _channelToType)
                {
                    var type = (ChannelTypeEnum)(pair.Value.GetMostUpdatedValue().Value as FENROBEXValue<byte>).Value;

                    if (!(type == ChannelTypeEnum.Physical  || type == ChannelTypeEnum.PhysicalPhasor) || !_physicalChannels.Contains(pair.Key))
                    {
                        channelsToTypes.Add(pair.Key, type);
                    }
                }
            }
            finally
            {
                this._channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Fills channelToUnits with each typed channel's latest IO name string within the range.
        /// Channels explicitly disabled at endTime are skipped, but channels with no enabled value
        /// are kept. The indexer overwrites existing keys, and an exception for one channel is
        /// swallowed so the loop goes on with the next.
        /// </summary>
        protected override void InitChannelToUnitsInElectricalMapping(long startTime, long endTime, Dictionary<uint, string> channelToUnits)
        {
            IDConfigurationsSortedByTime<BaseValue> _units = null;
            ConfigurationValueAndTimes<BaseValue> val;
            foreach (uint chan in _channelToType.Keys)
            {
                try
                {
                    if (this._configurationCacheChannel.TryGetIDConfiugration(chan, StandardConfigurationEnum.ChannelConfiguration_IsChannelEnabled, endTime, out val) && (val.Value as FENROBEXValue<bool>).Value == false)

                    {
                        continue;
                    }
                    // Only the IO collection is consulted. A channel with no IO name entry in the
                    // range gets no entry in channelToUnits.
                    if (_configurationCacheChannelIO.TryGetIDConfigurations(chan, StandardConfigurationEnum.ChannelConfiguration_ChannelIONameString,  startTime, endTime, out _units))
                    {
                        if (_units != null && _units.Count > 0)
                        {
                            // The last item in the range is used, and values that are not strings
                            // are ignored.
                            var tmpV = _units.GetLastItem().Value as FENROBEXValue<string>;
                            if (tmpV != null)
                            {
                                var tmp = tmpV.Value;

                                channelToUnits[chan] = tmp;
                            }
                           
                        }

                    }
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Same as the ranged overload, but it takes each channel's most recent IO name string and
        /// does no enabled check. Exceptions per channel are swallowed.
        /// </summary>
        protected override void InitChannelToUnitsInElectricalMapping(Dictionary<uint, string> channelsToUnits)
        {
            ConfigurationValueAndTimes<BaseValue> _units;
            foreach (uint chan in _channelToType.Keys)
            {
                try
                {
                    if (_configurationCacheChannelIO.TryGetIDConfigurations(chan, StandardConfigurationEnum.ChannelConfiguration_ChannelIONameString, out _units))
                    {
                        if (_units != null)
                        {
                            var tmpV = _units.Value as FENROBEXValue<string>;
                            if (tmpV != null)
                            {
                                var tmp = tmpV.Value;

                                channelsToUnits[chan] = tmp;
                            }

                            
                        }

                    }
                }
                catch
                {
                }
            }

        }
        #endregion
        
       
    }
}
