/*
 * Answers time-based questions about channels, networks and feeders from several keyed,
 * time-stamped stores: it sorts channels by type, finds channels of a given type, and reads a
 * channel's type or name at or after a time. It also reads the latest, time-bound, first and next
 * values of channel, network and feeder parameters. Channel types live in _channelToType and
 * channel names in _channelToName, each under its own lock, which is taken for reading and
 * released in a finally block. Other channel parameters come from _configurationCacheChannel, and
 * network and feeder parameters come from _networksConfigurations or _feedersConfigurations. Type
 * values are expected to be FENROBEXValue<byte> and are cast to ChannelTypeEnum or compared with
 * its numeric value. Error handling differs by method: some swallow exceptions and return false or
 * a partial result, while others rethrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.ElectricalMapping;
using System.Dynamic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;

namespace FENROBEX.Server.DataBase.Data
{
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
        /// <summary>
        /// Sorts channels into seven sets using every type entry that Get returns for the range, so
        /// one channel can appear in several sets. For example, a channel whose entries in the
        /// range are DigitalInput and then Relay is added to both digitalInput and rellay. Because
        /// the sets are HashSets, a channel with several entries of the same type is stored only
        /// once. Every out parameter is assigned before the lock is taken, so each is an empty set,
        /// not null, when nothing matches.
        /// </summary>
        public virtual void GetAllChannelsTypes(long startTime, long endTime, out IEnumerable<uint> electricalChannels, out IEnumerable<uint> digitalInput, out IEnumerable<uint> digitalOutput,
                                                 out IEnumerable<uint> analogInput, out IEnumerable<uint> analogOutput, out IEnumerable<uint> rellay, out IEnumerable<uint> custom)
        {
            // The out parameters are declared as IEnumerable but created as HashSet<uint>. The
            // switch below depends on this when it casts them back with as before calling Add.
            electricalChannels = new HashSet<uint>();
            digitalInput = new HashSet<uint>();
            digitalOutput = new HashSet<uint>();
            analogInput = new HashSet<uint>();
            analogOutput = new HashSet<uint>();
            rellay = new HashSet<uint>();
            custom = new HashSet<uint>();

            // The read lock is held for the whole enumeration of _channelToType. The finally block
            // releases it even if Get throws, since that exception is not inside the per-entry
            // catch.
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    // Only entries that Get returns for the range are classified. A channel with
                    // no entry in the range adds nothing to any set.
                    IEnumerable<ConfigurationValueAndTimes<BaseValue>> configsInTimeFrame = kvp.Value.Get(startTime, endTime).ConfigurationsList;
                    foreach (ConfigurationValueAndTimes<BaseValue> configValAndTime in configsInTimeFrame)
                    {
                        // Any failure for one configuration entry, including a value that is not a
                        // FENROBEXValue<byte> or a type that hits the default branch, is swallowed here
                        // and only that entry is skipped.
                        try
                        {
                            // If the value is not a FENROBEXValue<byte>, the as cast gives null
                            // and reading .Value throws, which the catch below turns into a
                            // skipped entry.
                            switch ((ChannelTypeEnum)(configValAndTime.Value as FENROBEXValue<byte>).Value)
                            {
                                case ChannelTypeEnum.Current:
                                case ChannelTypeEnum.Voltage:
                                case ChannelTypeEnum.Frequency:
                                    (electricalChannels as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.DigitalInput:
                                case ChannelTypeEnum.VirtualI:
                                    (digitalInput as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.DigitalOutput:
                                    (digitalOutput as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.AnalogInput:
                                case ChannelTypeEnum.AnalogInputPosStep:
                                case ChannelTypeEnum.AnalogInputNegStep:
                                case ChannelTypeEnum.VirtualITimeAvg:
                                    (analogInput as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.AnalogOutput:
                                case ChannelTypeEnum.AnalogOutputBack:
                                    (analogOutput as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.Relay:
                                    (rellay as HashSet<uint>).Add(kvp.Key);
                                    break;
                                case ChannelTypeEnum.Custom:
                                    (custom as HashSet<uint>).Add(kvp.Key);
                                    break;
                                // Here continue moves to the next configuration entry of the same
                                // channel, not to the next channel, and this entry adds the
                                // channel to no set.
                                case ChannelTypeEnum.NotExists:
                                    continue;
                                default:
                                    throw new NotSupportedException();
                            }
                        }
                        catch { }
                    }
                }
            }
            finally
            {
                // Paired with the EnterReadLock above. Leaving it out would keep the lock held
                // after the method returns or throws.
                _channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Classifies each channel by its most recent type only, with no time range. Unlike the
        /// ranged overload, nothing here is caught. An unknown type, or a value that is not a
        /// FENROBEXValue&lt;byte&gt;, throws out of the loop, and the lock is still released by finally.
        /// </summary>
        public virtual void GetAllChannelsTypes(
            out IEnumerable<uint> electricalChannels,
            out IEnumerable<uint> digitalInput,
            out IEnumerable<uint> digitalOutput,
            out IEnumerable<uint> analogInput,
            out IEnumerable<uint> analogOutput,
            out IEnumerable<uint> rellay,
            out IEnumerable<uint> custom
            )
        {
            electricalChannels = new HashSet<uint>();
            digitalInput = new HashSet<uint>();
            digitalOutput = new HashSet<uint>();
            analogInput = new HashSet<uint>();
            analogOutput = new HashSet<uint>();
            rellay = new HashSet<uint>();
            custom = new HashSet<uint>();

            // This overload takes the same lock as the ranged overload and holds it across the
            // whole loop.
            _channelToTypeLock.EnterReadLock();
            try
            {

                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    // Each channel is judged by the single entry that GetMostUpdatedValue()
                    // returns, so each channel lands in at most one set. A channel with entries
                    // DigitalInput and then Relay goes only into the set for whichever entry is
                    // returned.
                    switch ((ChannelTypeEnum)((kvp.Value.GetMostUpdatedValue().Value) as FENROBEXValue<byte>).Value)
                    {
                        case ChannelTypeEnum.Frequency:
                        case ChannelTypeEnum.Current:
                        case ChannelTypeEnum.Voltage:
                            (electricalChannels as HashSet<uint>).Add(kvp.Key);
                            break;
                        case ChannelTypeEnum.DigitalInput:
                        case ChannelTypeEnum.VirtualI:
                            (digitalInput as HashSet<uint>).Add(kvp.Key);
                            break;
                        case ChannelTypeEnum.DigitalOutput:
                            (digitalOutput as HashSet<uint>).Add(kvp.Key);
                            break;
                        // Analog input kinds map as in the ranged overload. NotExists channels
                        // are left out of every set.
                        case ChannelTypeEnum.AnalogInput:
                        case ChannelTypeEnum.AnalogInputPosStep:
                        case ChannelTypeEnum.AnalogInputNegStep:
                        case ChannelTypeEnum.VirtualITimeAvg:
                            (analogInput as HashSet<uint>).Add(kvp.Key);
                            break;
                        case ChannelTypeEnum.NotExists:
                            break;
                        case ChannelTypeEnum.AnalogOutput:
                        case ChannelTypeEnum.AnalogOutputBack:
                            (analogOutput as HashSet<uint>).Add(kvp.Key);
                            break;
                        case ChannelTypeEnum.Relay:
                            (rellay as HashSet<uint>).Add(kvp.Key);
                            break;
                        case ChannelTypeEnum.Custom:
                            (custom as HashSet<uint>).Add(kvp.Key);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the key of the first channel, in dictionary enumeration order, whose entry from
        /// TryGetFirst(endTime) is Frequency, and reports that entry's start and end times. The
        /// lookup is keyed on endTime alone. When no channel matches or anything throws, it returns
        /// 0 and both out times are 0.
        /// </summary>
        public virtual uint GetFrequncyChannelTypeByTime(long startTime, long endTime, out long freqStartTime, out long freqEndTime)
        {
            freqStartTime = 0;
            freqEndTime = 0;
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    ConfigurationValueAndTimes<BaseValue> valueAndTime;
                    // The && short-circuits, so a channel without an entry skips the cast. A
                    // non-byte value makes the cast null, and the exception this raises ends the
                    // whole scan through the catch below, so the method returns 0 rather than
                    // checking the remaining channels.
                    if (kvp.Value.TryGetFirst(endTime, out valueAndTime) && (valueAndTime.Value as FENROBEXValue<byte>).Value == (uint)ChannelTypeEnum.Frequency)
                    {
                        freqStartTime = valueAndTime.StartTime;
                        freqEndTime = valueAndTime.EndTime;
                        // Returning from inside try still runs the finally block, so the read lock
                        // is released on a match.
                        return kvp.Key;
                    }
                }
            }
            catch { }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
            // Reached when no channel matches or after the empty catch has swallowed an exception.
            return 0;
        }

        /// <summary>
        /// Builds, per channel, a new collection that holds only the range entries whose type
        /// equals channelType; channels with no match get no key. For example, a channel 5 with
        /// entries Voltage, Current and Voltage in range, queried for Voltage, gives res[5] with
        /// the two Voltage entries. The lock is entered before res is created and before try, and
        /// the finally block releases it.
        /// </summary>
        public virtual void GetChannelsofTypeByTime(ChannelTypeEnum channelType, long startTime, long endTime, out Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> res)
        {
            _channelToTypeLock.EnterReadLock();
            res = new Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>>();
            try
            {
                foreach (uint channel in _channelToType.Keys)
                {
                    IDConfigurationsSortedByTime<BaseValue> channelTypesList = _channelToType[channel].Get(startTime, endTime);
                    if (channelTypesList.Count > 0)
                    {
                        foreach (ConfigurationValueAndTimes<BaseValue> valueAndTime in channelTypesList.ConfigurationsList)
                        {
                            FENROBEXValue<byte> value = valueAndTime.Value as FENROBEXValue<byte>;
                            // A value that is not a FENROBEXValue<byte> is skipped instead of throwing.
                            if (value != null && value.Value == (uint)channelType)
                            {
                                IDConfigurationsSortedByTime<BaseValue> configurationOfChannelType;
                                // The collection for a channel is created on its first matching
                                // entry, which is why channels with no match never appear in res.
                                if (!res.TryGetValue(channel, out configurationOfChannelType))
                                {
                                    configurationOfChannelType = new IDConfigurationsSortedByTime<BaseValue>();
                                    res[channel] = configurationOfChannelType;
                                }
                                // Entries are appended in the order ConfigurationsList yields
                                // them, and no re-sort is done here.
                                configurationOfChannelType.AddToEndInSortedList(valueAndTime);
                            }

                        }
                    }
                }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Maps each channel whose entry from TryGetFirst(endTime) is Voltage or Current to that
        /// type. Frequency is left out even though GetAllChannelsTypes groups it with the
        /// electrical sets. The catch is empty and res is returned after finally, so an exception
        /// such as one from a non-byte value ends the scan and returns the channels collected so
        /// far.
        /// </summary>
        public virtual Dictionary<uint, ChannelTypeEnum> GetAllElectricalChannelTypeByTime(long startTime, long endTime)
        {
            Dictionary<uint, ChannelTypeEnum> res = new Dictionary<uint, ChannelTypeEnum>();

            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    ConfigurationValueAndTimes<BaseValue> valueAndTime;
                    if (kvp.Value.TryGetFirst(endTime, out valueAndTime))
                    {
                        ChannelTypeEnum typeOfChannel = (ChannelTypeEnum)(valueAndTime.Value as FENROBEXValue<byte>).Value;
                        if (typeOfChannel == ChannelTypeEnum.Voltage || typeOfChannel == ChannelTypeEnum.Current)
                        {
                            // Add cannot meet a duplicate key here, because each channel key is
                            // visited once.
                            res.Add(kvp.Key, typeOfChannel);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
            return res;
        }

        /// <summary>
        /// Lists the channels, in enumeration order, whose entry from
        /// GetMostUpdatedValue(timeStamp) has type channelType. A non-byte value fails the null
        /// check and is skipped. The catch only rethrows, so other exceptions reach the caller
        /// after finally has released the lock.
        /// </summary>
        public virtual IEnumerable<uint> GetChannelByType(ChannelTypeEnum channelType, long timeStamp)
        {
            List<uint> channels = new List<uint>();
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    FENROBEXValue<byte> value = kvp.Value.GetMostUpdatedValue(timeStamp).Value as FENROBEXValue<byte>;
                    if (value != null && value.Value == (uint)channelType)
                    {
                        channels.Add(kvp.Key);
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
            return channels;

        }

        /// <summary>
        /// Reports the first channel in dictionary enumeration order whose value from
        /// GetMostUpdatedValue() matches. When several channels match, that order decides which one
        /// is returned. On false, channel stays 0.
        /// </summary>
        public virtual bool TryGetMostUpdateChannelByType(ChannelTypeEnum channelType, out uint channel)
        {
            channel = 0;
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    FENROBEXValue<byte> value = kvp.Value.GetMostUpdatedValue().Value as FENROBEXValue<byte>;
                    if (value != null && value.Value == (uint)channelType)
                    {
                        channel = kvp.Key;
                        return true;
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
            return false;
        }

        /// <summary>
        /// Reads Count directly, without the read lock the other type readers take. It returns true
        /// only when _channelToType has no channel key at all.
        /// </summary>
        public virtual bool IsChannelsTypeEmpty()
        {
            return _channelToType.Count == 0;
        }

        /// <summary>
        /// Returns the value of the entry found by TryGetLast with startTime for the channel. An
        /// unknown channel gives false and a null value, so callers need not check that the channel
        /// exists first. The inner catch only rethrows.
        /// </summary>
        public virtual bool TryGetChannelType(uint channelID, long startTime, out BaseValue value)
        {
            _channelToTypeLock.EnterReadLock();
            try
            {
                // value is set before the existence check so that every return path leaves the out
                // parameter assigned, as C# requires.
                value = null;
                if (!_channelToType.ContainsKey(channelID))
                    return false;

                try
                {
                    ConfigurationValueAndTimes<BaseValue> configurationValueAndTime;
                    if (_channelToType[channelID].TryGetLast(startTime, out configurationValueAndTime))
                    {
                        value = configurationValueAndTime.Value;
                        return true;
                    }
                    return false;
                }
                catch
                { throw; }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }

        }

        /// <summary>
        /// Works like TryGetChannelType but calls TryGetNext and returns the whole entry with its
        /// times, which TryGetNextValOfChannelConfiguration reads for StartTime. valueAndTime is
        /// null for an unknown channel; otherwise it holds whatever TryGetNext wrote.
        /// </summary>
        public virtual bool TryGetNextChannelType(uint channelID, long startTime, out ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelToTypeLock.EnterReadLock();
            try
            {
                valueAndTime = null;
                if (!_channelToType.ContainsKey(channelID))
                    return false;

                try
                {
                    if (_channelToType[channelID].TryGetNext(startTime, out valueAndTime))
                        return true;

                    return false;
                }
                catch
                { throw; }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns, per channel, the collection that Get produced for the range, keeping only
        /// channels with at least one entry. Unlike GetChannelsofTypeByTime it does no type
        /// filtering and never reads the values, so non-byte values pass through unchecked.
        /// </summary>
        public virtual Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> GetAllChannelsAndThereTypes(long startTime, long endTime)
        {
            Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> res = new Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>>();
            _channelToTypeLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
                {
                    IDConfigurationsSortedByTime<BaseValue> typeValuesAndTimeInRange = kvp.Value.Get(startTime, endTime);
                    if (typeValuesAndTimeInRange.Count > 0)
                    {
                        res.Add(kvp.Key, typeValuesAndTimeInRange);
                    }

                }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
            return res;
        }

        /// <summary>
        /// feederID is checked before the try, so 0 throws a plain Exception to the caller instead
        /// of returning false. A null or empty result from _feederMappingCache, or any exception it
        /// raises, gives false.
        /// </summary>
        public virtual bool TryGetTopologiesAccordingToFeederIDByTime(uint feederID, long startTime, long endTime, out List<TopologyAndStartEndTime> topologies)
        {
            if (feederID < 1)
                throw new Exception("for valid feeder id insert number bigger then 0.");
            try
            {
                _feederMappingCache.GetTopologiesOfFeederByTime(feederID, startTime, endTime, out topologies);
                if (topologies == null || topologies.Count == 0)
                    return false;

                return true;
            }
            catch
            {

                // The call that threw may not have assigned topologies, so it is set here before
                // returning from the catch.
                topologies = null;
                return false;
            }
        }

        /// <summary>
        /// Copies _componentsOfChannels into a new HashSet, so changes a caller makes to the result
        /// do not reach the cache's own collection. No lock is taken for the copy.
        /// </summary>
        public HashSet<Guid> GetComponentsThatComposeTheChannels()
        {
            return new HashSet<Guid>(_componentsOfChannels);
        }

        /// <summary>
        /// Keeps Voltage and Current channels whose tag is a line-to-neutral or phase tag. Type is
        /// judged by the first entry in range, and the tag is read at startTime. This method holds
        /// the read lock on _channelToType while scanning. A non-byte type value gives null and throws on .Value.
        /// </summary>
        public virtual HashSet<uint> GetVoltageCurrentChannelsForStage1(long startTime, long endTime)
        {
            HashSet <uint>channels = new HashSet<uint>();
            _channelToTypeLock.EnterReadLock();
            try
            {

            foreach (KeyValuePair<uint, IDConfigurationsSortedByTime<BaseValue>> kvp in _channelToType)
            {
                IDConfigurationsSortedByTime<BaseValue> channelTypesList = kvp.Value.Get(startTime, endTime);
                if (channelTypesList.Count > 0)
                {
                    // The as cast gives null for a non-byte value, so the next line's .Value
                    // throws out of the method after finally has released the lock.
                    FENROBEXValue<byte> value = channelTypesList.GetFirstItem().Value as FENROBEXValue<byte>;
                    if (value.Value == (uint)ChannelTypeEnum.Voltage || value.Value == (uint)ChannelTypeEnum.Current)
                    {
                        // The tag is read at startTime only and cast from byte to TagConfigEnum.
                        // Any tag not listed in the switch falls through without a default branch,
                        // so that channel is not added.
                        TagConfigEnum tag = (TagConfigEnum)GetChannelConfigurationByTime<byte>(kvp.Key, StandardConfigurationEnum.TAG_CONFIG, startTime);
                        switch (tag)
                        {
                            case TagConfigEnum.L1N:
                            case TagConfigEnum.L2N:
                            case TagConfigEnum.L3N:
                            case TagConfigEnum.Phase1:
                            case TagConfigEnum.Phase2:
                            case TagConfigEnum.Phase3:
                                channels.Add(kvp.Key);
                                break;
                        }
                    }
                }
            }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
            return channels;
        }

        /// <summary>
        /// Reads names from _channelToName under _channelToNameLock, a lock separate from the type
        /// lock. It looks up with TryGetFirst, where TryGetChannelType uses TryGetLast. An unknown
        /// channel gives false and a null value.
        /// </summary>
        public virtual bool TryGetChannelName(uint channelID, long startTime, out BaseValue value)
        {
            _channelToNameLock.EnterReadLock();
            try
            {
                value = null;
                if (!_channelToName.ContainsKey(channelID))
                    return false;


                try
                {
                    ConfigurationValueAndTimes<BaseValue> configurationValueAndTime;
                    if (_channelToName[channelID].TryGetFirst(startTime, out configurationValueAndTime))
                    {
                        value = configurationValueAndTime.Value;
                        return true;
                    }
                    return false;
                }
                catch
                { throw; }
            }
            finally
            {
                _channelToNameLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The name counterpart of TryGetNextChannelType, using the same steps on _channelToName
        /// and _channelToNameLock.
        /// </summary>
        public virtual bool TryGetNextChannelName(uint channelID, long startTime, out ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelToNameLock.EnterReadLock();
            try
            {
                valueAndTime = null;
                if (!_channelToName.ContainsKey(channelID))
                    return false;

                try
                {
                    if (_channelToName[channelID].TryGetNext(startTime, out valueAndTime))
                        return true;

                    return false;
                }
                catch
                { throw; }
            }
            finally
            {
                _channelToNameLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Dispatches by runtime class: ChannelConfiguration goes to the channel store,
        /// NetworkFeederConfiguration goes to the network or feeder store, and anything else goes
        /// to the base class. A null parameter fails both is tests and so reaches the base call.
        /// </summary>
        public override bool TryGetConfiguration(ConfigurationParameterBase parameter, out BaseValue value, out long startTime)
        {

            if (parameter is ChannelConfiguration)
            {
                ChannelConfiguration channelConfig = parameter as ChannelConfiguration;
                return TryGetMostUpdatedChannelConfiguration(channelConfig, out value, out startTime);
            }
            else if (parameter is NetworkFeederConfiguration)
            {
                NetworkFeederConfiguration netFeedConfig = parameter as NetworkFeederConfiguration;
                return TryGetMostUpdatedNetworkFeederConfiguration(netFeedConfig, out value, out startTime);
            }
            else
                return base.TryGetConfiguration(parameter, out value, out startTime);
        }

        public bool TryGetMostUpdatedChannelConfiguration(ChannelConfiguration config, out BaseValue value, out long startTime)
        {
            // config is dereferenced here, so it must not be null; its Channel and ParameterEnum
            // choose the entry.
            return TryGetMostUpdatedChannelConfiguration(config.Channel, config.ParameterEnum, out value, out startTime);
        }

        /// <summary>
        /// Reads the entry that _configurationCacheChannel's TryGetIDConfigurations returns for the
        /// channel and parameter. Any exception is turned into false, with value null and startTime
        /// 0, the same as an unknown channel or a missing parameter.
        /// </summary>
        public virtual bool TryGetMostUpdatedChannelConfiguration(uint channelNumber, StandardConfigurationEnum configuration, out BaseValue value, out long startTime)
        {
            value = null;
            startTime = 0;
            try
            {
                // An unknown channel returns false here before the parameter lookup runs.
                if (!_configurationCacheChannel.IsIDExists(channelNumber))
                    return false;
                ConfigurationValueAndTimes<BaseValue> configValAndTime;
                if (!_configurationCacheChannel.TryGetIDConfigurations(channelNumber, configuration, out configValAndTime))
                    return false;

                value = configValAndTime.Value;
                startTime = configValAndTime.StartTime;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the entry for the parameter at timeStamp. The catch only rethrows, so unlike
        /// TryGetMostUpdatedChannelConfiguration, errors reach the caller.
        /// </summary>
        public virtual bool TryGetChannelConfigurationByTime(ChannelConfiguration channelConfig, long timeStamp, out BaseValue value)
        {
            value = null;
            try
            {
                ConfigurationValueAndTimes<BaseValue> configValAndTime;
                if (!_configurationCacheChannel.TryGetIDConfiugration(channelConfig.Channel, channelConfig.ParameterEnum, timeStamp, out configValAndTime))
                    return false;

                value = configValAndTime.Value;
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// There is no try block, so exceptions from the store propagate. On false, value is null
        /// and timeStamp stays Int64.MinValue; on success, timeStamp is the first entry's
        /// StartTime.
        /// </summary>
        public virtual bool TryGetFirstValOfChannelConfiguration(ChannelConfiguration channelConfig, out BaseValue value, out long timeStamp)
        {
            value = null;
            timeStamp = Int64.MinValue;
            ConfigurationValueAndTimes<BaseValue> configValAndTime;
            if (!_configurationCacheChannel.TryGetIDConfiugrationFirstValOfConf(channelConfig.Channel, channelConfig.ParameterEnum, out configValAndTime))
                return false;

            value = configValAndTime.Value;
            timeStamp = configValAndTime.StartTime;
            return true;
        }

        /// <summary>
        /// Finds the entry after newTimeStamp. CHANNEL_TYPE goes to the type dictionary and
        /// ChannelName to the name dictionary, each under its own lock; every other parameter goes
        /// to _configurationCacheChannel. On false, value is null and nextTimeStamp is
        /// Int64.MinValue, the same miss value as TryGetFirstValOfChannelConfiguration.
        /// </summary>
        public virtual bool TryGetNextValOfChannelConfiguration(long newTimeStamp, ChannelConfiguration channelConfig, out BaseValue value, out long nextTimeStamp)
        {
            value = null;
            nextTimeStamp = Int64.MinValue;
            ConfigurationValueAndTimes<BaseValue> configValAndTime = null;
            if (channelConfig.ParameterEnum == StandardConfigurationEnum.CHANNEL_TYPE)
            { 
                if (!TryGetNextChannelType(channelConfig.Channel, newTimeStamp, out configValAndTime))
                    return false;
            }
            else if (channelConfig.ParameterEnum == StandardConfigurationEnum.ChannelName)
            {

                if (!TryGetNextChannelName(channelConfig.Channel, newTimeStamp, out configValAndTime))
                    return false;
            }
            else if (!_configurationCacheChannel.TryGetNextIDConfiugration(channelConfig.Channel,
                                              channelConfig.ParameterEnum, newTimeStamp, out configValAndTime))
                return false;

            // Reached only after one of the three lookups returned true, so configValAndTime was
            // set by that call.
            value = configValAndTime.Value;
            nextTimeStamp = configValAndTime.StartTime;
            return true;
        }

        /// <summary>
        /// Runs the same TryGetIDConfiugration lookup at timeStamp as
        /// TryGetChannelConfigurationByTime and returns only the value. Errors are rethrown.
        /// </summary>
        public virtual bool TryGetFirstOccuranceOfChannelConfiguration(ChannelConfiguration channelConfig, long timeStamp, out BaseValue value)
        {
            value = null;
            try
            {
                ConfigurationValueAndTimes<BaseValue> configValAndTime;
                if (!_configurationCacheChannel.TryGetIDConfiugration(channelConfig.Channel, channelConfig.ParameterEnum, timeStamp, out configValAndTime))
                    return false;

                value = configValAndTime.Value;
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// IsNetworkConfig chooses between the network and feeder stores, and both are keyed by
        /// NetworkFeederID and ParameterEnum. The lookup is at timeStamp, and the catch only
        /// rethrows.
        /// </summary>
        protected virtual bool TryGetNetworkFeederConfigurationByTime(NetworkFeederConfiguration netFeedConfig, long timeStamp, out BaseValue value)
        {
            value = null;
            try
            {
                ConfigurationValueAndTimes<BaseValue> configValAndTime;

                if (netFeedConfig.IsNetworkConfig)
                {
                    if (!_networksConfigurations.TryGetIDConfiugration(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, timeStamp, out configValAndTime))
                        return false;
                }
                else
                {
                    if (!_feedersConfigurations.TryGetIDConfiugration(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, timeStamp, out configValAndTime))
                        return false;
                }

                value = configValAndTime.Value;
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same network-or-feeder routing but calls TryGetNextIDConfiugration and reports
        /// the found entry's StartTime. With no try block, exceptions propagate; on false,
        /// nextTimeStamp stays Int64.MinValue.
        /// </summary>
        public virtual bool TryGetNextValOfNetFeederConfiguration(long newTimeStamp, NetworkFeederConfiguration netFeederConfig, out BaseValue value, out long nextTimeStamp)
        {
            value = null;
            nextTimeStamp = Int64.MinValue;
            ConfigurationValueAndTimes<BaseValue> configValAndTime = null;

            if (netFeederConfig.IsNetworkConfig)
            {
                if (!_networksConfigurations.TryGetNextIDConfiugration(netFeederConfig.NetworkFeederID,
                                                      netFeederConfig.ParameterEnum, newTimeStamp, out configValAndTime))
                    return false;
            }
            else if (!_feedersConfigurations.TryGetNextIDConfiugration(netFeederConfig.NetworkFeederID,
                                                          netFeederConfig.ParameterEnum, newTimeStamp, out configValAndTime))
                return false;

            value = configValAndTime.Value;
            nextTimeStamp = configValAndTime.StartTime;
            return true;
        }

        /// <summary>
        /// The latest-value lookup that TryGetConfiguration uses for network and feeder parameters.
        /// As in TryGetMostUpdatedChannelConfiguration, any exception becomes false with value null
        /// and startTime 0.
        /// </summary>
        protected virtual bool TryGetMostUpdatedNetworkFeederConfiguration(NetworkFeederConfiguration netFeedConfig, out BaseValue value, out long startTime)
        {

            value = null;
            startTime = 0;
            try
            {
                ConfigurationValueAndTimes<BaseValue> configValAndTime;

                if (netFeedConfig.IsNetworkConfig)
                {
                    if (!_networksConfigurations.TryGetIDConfigurations(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, out configValAndTime))
                        return false;
                }
                else
                {
                    if (!_feedersConfigurations.TryGetIDConfigurations(netFeedConfig.NetworkFeederID, netFeedConfig.ParameterEnum, out configValAndTime))
                        return false;
                }

                value = configValAndTime.Value;
                startTime = configValAndTime.StartTime;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
