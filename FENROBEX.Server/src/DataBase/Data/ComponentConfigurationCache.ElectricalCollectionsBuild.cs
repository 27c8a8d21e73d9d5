/*
 * Part of the component configuration cache that handles the electrical map: it reads nominal
 * current and voltage thresholds for feeders and networks, builds and validates the network and
 * feeder collections, and keeps the per-channel mapping of physical channels, factors and
 * component GUIDs. Nominal lookups try a fixed order of tags until one yields channels, then read
 * each channel's CHNominalThreshold over that channel's time range; voltage values may be scaled
 * by √3 according to the feeder topology. Channel configurations are first gathered into temporary
 * feeder and network lists, which are consumed and cleared when the collections are built. Shared
 * dictionaries are guarded by their own ReaderWriterLockSlim-style locks, and the clear and
 * dispose methods reset or release all of them. The private merging helpers fold per-tag channel
 * intervals into non-overlapping time segments for network maps.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// cache for all components configurations
    /// </summary>
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
        #region Public methods

        /// <summary>
        /// Collects nominal current thresholds for a feeder. The method returns true only when at
        /// least one threshold was found; any exception also yields false.
        /// </summary>
        public virtual bool TryGetNominalCurrentConfigurationsByTime(long startTime, long endTime, uint feederID, out List<ConfigurationValueAndTimes<BaseValue>> nominalConfigsByTime)
        {
            // The out list is created before the try, so callers always receive a non-null list,
            // even on false. After an exception it can still hold entries added before the
            // failure.
            nominalConfigsByTime = new List<ConfigurationValueAndTimes<BaseValue>>();
            try
            {
                List<IDAndStartEndTimes> channels;

                // The tags are tried in a fixed order: long-period RMS current, then short-period,
                // then CurrentIn. The first tag that yields channels wins, and later tags are not
                // consulted. Network ID 0 is passed with the feeder ID.
                if (!GetChannelsAccordingToElectricalConfiguration(0, feederID, TagConfigEnum.CurrentRMS_LongPeriod, startTime, endTime, out channels, true))
                {
                    if (!GetChannelsAccordingToElectricalConfiguration(0, feederID, TagConfigEnum.CurrentRMS_ShortPeriod, startTime, endTime, out channels, true))
                    {
                        if (!GetChannelsAccordingToElectricalConfiguration(0, feederID, TagConfigEnum.CurrentIn, startTime, endTime, out channels, true))
                        {
                            return false;
                        }
                    }
                }

                for (int i = 0; i < channels.Count; i++)
                {
                    IDAndStartEndTimes iDAndStartEndTime = channels[i];

                    ChannelConfiguration nominalConfiguration = new ChannelConfiguration(StandardConfigurationEnum.CHNominalThreshold, FENROBEXType.REAL8, iDAndStartEndTime.ID);

                    // The search window is the interval during which this channel carried the
                    // chosen tag, so thresholds outside that interval are not returned.
                    IDConfigurationsSortedByTime<BaseValue> configList = GetConfiguration(nominalConfiguration, iDAndStartEndTime.StartTime, iDAndStartEndTime.EndTime, true);

                    if (configList != null && configList.Count > 0)
                    {
                        List<ConfigurationValueAndTimes<BaseValue>> configsList = configList.ConfigurationsList;
                        for (int k = 0; k < configsList.Count; k++)
                        {
                            // Current thresholds are copied without scaling, and only each entry's
                            // start time is kept.
                            nominalConfigsByTime.Add(new ConfigurationValueAndTimes<BaseValue>(configsList[k].Value, configsList[k].StartTime));
                        }
                    }
                }
                // Finding channels is not enough: if none of them has a threshold configured in
                // its window, the result is false.
                if (nominalConfigsByTime.Count == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Collects nominal voltage thresholds for a network and scales each one by a factor that
        /// depends on which tag supplied the channels and on the feeder topology in force at that
        /// time. isPreferLineToLine changes both the tag order and the scaling rule.
        /// </summary>
        public virtual bool TryGetNominalConfigurationsByTime(long startTime, long endTime, uint networkID, uint feederID, out List<ConfigurationValueAndTimes<BaseValue>> nominalConfigsByTime, bool isPreferLineToLine)
        {
            nominalConfigsByTime = new List<ConfigurationValueAndTimes<BaseValue>>();

            // The flag is true when the channels came from the Dips, Surges or RapidVoltageChanges
            // tags, and false when they came from one of the RMS or IN tags. It selects the
            // scaling factor below.
            bool isUsedToPhaseToNeutral = false;
            try
            {
                List<IDAndStartEndTimes> channels;
                // In the default order, the RMS long-period, RMS short-period and IN tags come
                // first, each followed by its phase-to-phase variant. The Dips, Surges and
                // RapidVoltageChanges tags are used only as fallbacks.
                if (!isPreferLineToLine)
                {
                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_LongPeriod, startTime, endTime, out channels, true))
                    {
                        if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_LongPeriod_PhaseToPhase, startTime, endTime, out channels, true))
                        {
                            if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_ShortPeriod, startTime, endTime, out channels, true))
                            {
                                if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_ShortPeriod_PhaseToPhase, startTime, endTime, out channels, true))
                                {
                                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.IN, startTime, endTime, out channels, true))
                                    {
                                        if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.In_PhaseToPhase, startTime, endTime, out channels, true))
                                        {
                                            // The flag is set before the Dips attempt and stays
                                            // true for the Surges and RapidVoltageChanges
                                            // fallbacks as well.
                                            isUsedToPhaseToNeutral = true;
                                            if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.Dips, startTime, endTime, out channels, true))
                                            {
                                                if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.Surges, startTime, endTime, out channels, true))
                                                {
                                                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RapidVoltageChanges, startTime, endTime, out channels, true))
                                                    {
                                                        return false; // not exist with this tag in full volage channels
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else // prefer line to line nominal voltage return false if it not exist in full phase
                {
                    // In the preferred order, the Dips, Surges and RapidVoltageChanges tags are
                    // tried first. The RMS and IN tags are used only if none of those yields
                    // channels.
                    isUsedToPhaseToNeutral = true;
                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.Dips, startTime, endTime, out channels, true))
                    {
                        if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.Surges, startTime, endTime, out channels, true))
                        {
                            if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RapidVoltageChanges, startTime, endTime, out channels, true))
                            {
                                // The flag is reset because every tag tried from here on belongs
                                // to the RMS or IN group.
                                isUsedToPhaseToNeutral = false;
                                if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_LongPeriod, startTime, endTime, out channels, true))
                                {
                                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_LongPeriod_PhaseToPhase, startTime, endTime, out channels, true))
                                    {
                                        if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_ShortPeriod, startTime, endTime, out channels, true))
                                        {
                                            if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.RMS_ShortPeriod_PhaseToPhase, startTime, endTime, out channels, true))
                                            {
                                                if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.IN, startTime, endTime, out channels, true))
                                                {
                                                    if (!GetChannelsAccordingToElectricalConfiguration(networkID, 0, TagConfigEnum.In_PhaseToPhase, startTime, endTime, out channels, true))
                                                    {
                                                        return false; // not exist with this tag in full voltage channels
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }

                            }

                        }

                    }
                }


                for (int i = 0; i < channels.Count; i++)
                {
                    IDAndStartEndTimes iDAndStartEndTimes = channels[i];
                    List<TopologyAndStartEndTime> feedersTopologyList;
                    // The feeder's topology periods inside the channel interval are each searched
                    // separately, so the scaling can change when the topology changes.
                    TryGetTopologiesAccordingToFeederIDByTime(feederID, iDAndStartEndTimes.StartTime, iDAndStartEndTimes.EndTime, out feedersTopologyList);

                    ChannelConfiguration nominalConfiguration = new ChannelConfiguration(StandardConfigurationEnum.CHNominalThreshold, FENROBEXType.REAL8, iDAndStartEndTimes.ID);
                    for (int j = 0; j < feedersTopologyList.Count; j++)
                    {
                        TopologyAndStartEndTime topology = feedersTopologyList[j];
                        TopologyEnum topolofy = topology.Topology;

                        long startTimeForSearch = topology.StartTime;
                        long endTimeForSearch = topology.EndTime;

                        // The search window is the overlap of the channel interval and the
                        // topology interval. For example, channel [100,500] and topology [0,300]
                        // give a search of [100,300].
                        if (iDAndStartEndTimes.StartTime >= topology.StartTime)
                        {
                            startTimeForSearch = iDAndStartEndTimes.StartTime;
                        }
                        if (iDAndStartEndTimes.EndTime <= topology.EndTime)
                        {
                            endTimeForSearch = iDAndStartEndTimes.EndTime;
                        }

                        IDConfigurationsSortedByTime<BaseValue> configList = GetConfiguration(nominalConfiguration, startTimeForSearch, endTimeForSearch, true);

                        if (configList != null && configList.Count > 0)
                        {
                            List<ConfigurationValueAndTimes<BaseValue>> configsList = configList.ConfigurationsList;

                            // Factors: if line-to-line is not preferred, RMS/IN channels on WYE or
                            // DELTA are multiplied by √3, and Dips-group channels on a
                            // single-phase L1/L2/L3 topology are multiplied by 1/√3. If
                            // line-to-line is preferred, RMS/IN channels get √3 on every topology.
                            // All other cases use 1.
                            double factor = 1;
                            if (!isPreferLineToLine)
                            {
                                if (!isUsedToPhaseToNeutral)
                                {
                                    if (topolofy == TopologyEnum.WYE || topolofy == TopologyEnum.DELTA)
                                    {
                                        // Example: a stored 100 becomes about 173.2.
                                        factor = Math.Sqrt(3);
                                    }
                                }
                                else if (topolofy == TopologyEnum.SinglePhase_L1 || topolofy == TopologyEnum.SinglePhase_L2 || topolofy == TopologyEnum.SinglePhase_L3)
                                {
                                    // Example: a stored 173.2 becomes about 100.
                                    factor = 1 / Math.Sqrt(3);
                                }
                            }
                            else
                            {
                                if (!isUsedToPhaseToNeutral)
                                {
                                    // When line-to-line is preferred, Dips-group values keep
                                    // factor 1, and RMS/IN values get √3 whatever the topology.
                                    factor = Math.Sqrt(3);
                                }
                            }

                            for (int k = 0; k < configsList.Count; k++)
                            {
                                // The stored value must be a FENROBEXValue<double>. Any other type
                                // throws here, and the outer catch then turns the whole call into
                                // false.
                                double v = ((configsList[k].Value) as FENROBEXValue<double>).Value;
                                v *= factor;
                                // The scaled value is stored as a new REAL8 value, and only the
                                // start time of the original entry is carried over.
                                nominalConfigsByTime.Add(new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<double>(v, FENROBEXType.REAL8), configsList[k].StartTime));
                            }
                        }

                    }

                }

                // The result is false when no topology window held any threshold, even though
                // channels were found.
                if (nominalConfigsByTime.Count == 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the networks and feeders collections, and validate the configured values between each 
        /// electrical map both networks and feeders by this builds
        /// </summary>
        /// <returns></returns>
        public bool BuildElectricalCollectionsAndValidateConfigurations()
        {
            // Both builds read the temporary configuration lists, so they must run before those
            // lists are cleared below.
            _networkMappingCache.BuildNetworkCollection(_tempNetworkConfigurationsList, _configurationCacheChannel);

            _feederMappingCache.BuildFeederCollection(_tempFeederConfigurationsList, _configurationCacheChannel);

            // After this point, the temporary lists are empty. Calling the method again without
            // refilling them builds from empty input.
            ClearTempfeederCollection();

            ClearTempNetworkCollection();

            // The networks are validated first. If any network map fails, the method returns false
            // without checking the feeders.
            if (!CheckNetworkCollection())
            { // if one of the Network map not valid
                return false;
            }

            // Only the feeder check is guarded. Exceptions from the builds or from the network
            // check propagate to the caller.
            try
            {
                if (!CheckFeederCollectionAndInitRelatedNetworks())
                { // if one of the Feeder map not valid
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }


        public void ClearFeederConfigurations()
        {
            _feedersConfigurations.Clear();
        }

        public void ClearNetworkConfigurations()
        {
            _networksConfigurations.Clear();
        }

        /// <summary>
        /// Resets everything derived from channel mapping: the temporary lists, both mapping
        /// caches, the channel configuration cache, the channel type and name tables, the frequency
        /// channels and the virtual channel mapping. The feeder and network configuration
        /// collections are left intact.
        /// </summary>
        public virtual void ClearChannelMapping()
        {
            ClearTempfeederCollection();
            ClearTempNetworkCollection();
            _feederMappingCache.Clear();
            _networkMappingCache.Clear();
            _configurationCacheChannel.Clear();

            _channelToTypeLock.EnterWriteLock();
            _channelToType.Clear();
            _channelToTypeLock.ExitWriteLock();

            _frequencyChannelByTime.Clear();

            _channelToNameLock.EnterWriteLock();
            _channelToName.Clear();
            _channelToNameLock.ExitWriteLock();
            _channelMappingLock.EnterWriteLock();
            try
            {
                // _channelsMapping is cleared only if it exists. The write lock is released in
                // finally even if clearing throws.
                if (_channelsMapping != null)
                {
                    _channelsMapping.Clear();
                }
            }
            finally
            {
                _channelMappingLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Does a full reset. On top of the mapping state, it clears the feeder and network
        /// configuration collections and the temporary lists (each under its own write lock). The
        /// base cache is cleared last.
        /// </summary>
        public override void ClearCache()
        {
            _configurationCacheChannel.Clear();

            _feederMappingCache.Clear();
            _networkMappingCache.Clear();
            _feedersConfigurations.Clear();
            _networksConfigurations.Clear();

            _tempFeederLock.EnterWriteLock();
            _tempFeederConfigurationsList.Clear();
            _tempFeederLock.ExitWriteLock();

            _tempNetworkLock.EnterWriteLock();
            _tempNetworkConfigurationsList.Clear();
            _tempNetworkLock.ExitWriteLock();

            _channelToTypeLock.EnterWriteLock();
            _channelToType.Clear();
            _channelToTypeLock.ExitWriteLock();

            _channelToNameLock.EnterWriteLock();
            _channelToName.Clear();
            _channelToNameLock.ExitWriteLock();

            _frequencyChannelByTime.Clear();

            _channelMappingLock.EnterWriteLock();
            try
            {
                _channelsMapping.Clear();
            }
            finally
            {
                _channelMappingLock.ExitWriteLock();
            }
            base.ClearCache();
        }

        public override void Dispose()
        {
            // Releases the configuration collections and mapping caches first and then the locks,
            // so nothing is released while its lock is still needed here. The base class is
            // disposed last.
            _networksConfigurations.Dispose();
            _feedersConfigurations.Dispose();

            _feederMappingCache.Dispose();
            _networkMappingCache.Dispose();
            _configurationCacheChannel.Dispose();

            _tempFeederLock.Dispose();
            _tempNetworkLock.Dispose();

            _channelToTypeLock.Dispose();
            _channelToNameLock.Dispose();
            _channelMappingLock.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Empty here. As a virtual member, it lets a derived cache fill the channel-to-units table
        /// for a time range.
        /// </summary>
        protected virtual void InitChannelToUnitsInElectricalMapping(long startTime, long endTime, Dictionary<UInt32, String> channelToUnits)
        {

        }

        /// <summary>
        /// Empty here. This is the overridable variant of the units hook that takes no time range.
        /// </summary>
        protected virtual void InitChannelToUnitsInElectricalMapping(Dictionary<UInt32, String> channelsToUnits)
        {

        }

        /// <summary>
        /// Fills channelsToTypes with the type of each channel that exists and is not deleted at
        /// endTime. The read lock is held for the whole walk.
        /// </summary>
        protected virtual void GetChannelsToTypeForElectricalMapping(long endTime, Dictionary<uint, ChannelTypeEnum> channelsToTypes)
        {
            try
            {
                _channelToTypeLock.EnterReadLock();
                foreach (var pair in _channelToType)
                {
                    ConfigurationValueAndTimes<BaseValue> isDelete;
                    // A channel is included only when it has a PQSTAG_CHANNELDELETED entry at
                    // endTime whose boolean is false. Channels with no such entry are skipped too.
                    if (_configurationCacheChannel.TryGetIDConfiugration(pair.Key, StandardConfigurationEnum.PQSTAG_CHANNELDELETED, endTime, out isDelete) && !(isDelete.Value as FENROBEXValue<bool>).Value)
                    {
                        ConfigurationValueAndTimes<BaseValue> valueAndTime;
                        // The type is taken from the entry found at endTime. If none exists, the
                        // channel is left out.
                        if (pair.Value.TryGetFirst(endTime, out valueAndTime))
                        {
                            ChannelTypeEnum channelType = (ChannelTypeEnum)(valueAndTime.Value as FENROBEXValue<byte>).Value;
                            // Dictionary.Add throws if the caller's dictionary already contains
                            // this channel.
                            channelsToTypes.Add(pair.Key, channelType);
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
        /// Time-independent variant: it takes each channel's most recent type and does not look at
        /// the deleted flag.
        /// </summary>
        protected virtual void GetChannelsToTypeForElectricalMapping(Dictionary<uint, ChannelTypeEnum> channelsToTypes)
        {
            try
            {
                _channelToTypeLock.EnterReadLock();
                foreach (var pair in _channelToType)
                {
                    // The stored value must be a FENROBEXValue<byte>, and its byte is cast to
                    // ChannelTypeEnum.
                    ChannelTypeEnum channelType = (ChannelTypeEnum)(pair.Value.GetMostUpdatedValue().Value as FENROBEXValue<byte>).Value;
                    channelsToTypes.Add(pair.Key, channelType);
                }
            }
            finally
            {
                _channelToTypeLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Routes CHType and CHName entries to the helpers that append them to the end of the
        /// per-channel sorted lists. All other parameters are ignored.
        /// </summary>
        protected virtual void SetSpecialConfigurationsInEndOfList(List<ConfigurationParamAndValueAndTime> configurationsList)
        {
            foreach (var config in configurationsList)
            {
                // Every element must carry a ChannelConfiguration. Any other parameter type gives
                // null here, and the next line throws.
                ChannelConfiguration chConfig = config.ConfigParameterBase as ChannelConfiguration;

                if (chConfig.ParameterEnum == StandardConfigurationEnum.CHType)
                {
                    SetChannelTypeToEndOfSortedList(chConfig.Channel, config.ConfigValueAndTimes.StartTime, config.ConfigValueAndTimes.Value);
                }
                else if (chConfig.ParameterEnum == StandardConfigurationEnum.CHName)
                {
                    SetNameOfChannelToEndSortedList(chConfig.Channel, config.ConfigValueAndTimes.StartTime, config.ConfigValueAndTimes.Value);
                }
            }
        }


        protected bool CheckChannelTypeIsInElectricalMap(BaseValue value)
        {
            // The value must be a FENROBEXValue<byte> holding a channel type. Only full-phase voltage,
            // full-phase current, received single-phase, neutral and ground channels belong to the
            // electrical map.
            ChannelTypeEnum channelTypeEnum = (ChannelTypeEnum)(value as FENROBEXValue<byte>).Value;
            if ((ChannelTypeEnum.ChannelType_FullPhaseVoltage == channelTypeEnum || ChannelTypeEnum.ChannelType_FullPhaseCurrent == channelTypeEnum || ChannelTypeEnum.ChannelType_ReceivedSinglePhase == channelTypeEnum ||
                ChannelTypeEnum.ChannelType_Neutral == channelTypeEnum || ChannelTypeEnum.ChannelType_Ground == channelTypeEnum))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Stores the value only for channel types that belong to the electrical map. The value's
        /// start time is passed, but not its end time.
        /// </summary>
        protected virtual void SetConfigurationToBuildChannelAndElectricalMapCollection(bool isElectricalMapType, ChannelConfiguration chConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            if (isElectricalMapType)
            {

                SetConfiguration(chConfig, valueAndTime.Value, valueAndTime.StartTime);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Records, under the mapping write lock, which component GUID a virtual channel maps to
        /// for the given time range.
        /// </summary>
        protected void UpdateCompGuidInVirtualToPhysicalChannelMap(ChannelConfiguration channelConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelMappingLock.EnterWriteLock();
            try
            {
                uint channelID = channelConfig.Channel;

                ChannelMappingSortedByTime channelInfo;
                // The channel entry is created on first use, even when the value turns out not to
                // be a string and nothing is added to it.
                if (!_channelsMapping.TryGetValue(channelID, out channelInfo))
                {
                    channelInfo = new ChannelMappingSortedByTime();
                    _channelsMapping.Add(channelID, channelInfo);
                }

                FENROBEXValue<string> value = valueAndTime.Value as FENROBEXValue<string>;

                // A string that is not in GUID format makes the Guid constructor throw
                // FormatException. The finally still releases the lock.
                Guid compGuid = value != null ? new Guid(value.Value) : Guid.Empty;
                bool validGuid = compGuid != Guid.Empty;

                // A string that parses to Guid.Empty is still stored, with the valid flag set to
                // false.
                if (value != null)
                {
                    channelInfo.AddCompGuid(channelConfig.ParameterEnum, compGuid, valueAndTime.StartTime, valueAndTime.EndTime, validGuid);
                }

                if (validGuid)
                {
                    // Only non-empty GUIDs are registered in the set of components that own
                    // channels.
                    _componentsOfChannels.Add(compGuid);
                }
            }
            finally
            {
                _channelMappingLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Records the physical channel number that a virtual channel parameter points to for the
        /// given time range.
        /// </summary>
        protected void UpdateChannelInVirtualChannelMap(ChannelConfiguration channelConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelMappingLock.EnterWriteLock();
            try
            {
                uint channelID = channelConfig.Channel;

                ChannelMappingSortedByTime channelInfo;
                if (!_channelsMapping.TryGetValue(channelID, out channelInfo))
                {
                    channelInfo = new ChannelMappingSortedByTime();
                    _channelsMapping.Add(channelID, channelInfo);
                }

                // Values that are not FENROBEXValue<uint> are ignored silently.
                FENROBEXValue<uint> value = valueAndTime.Value as FENROBEXValue<uint>;
                if (value != null)
                {
                    channelInfo.AddPhysicalChannel(channelConfig.ParameterEnum, value.Value, valueAndTime.StartTime, valueAndTime.EndTime);
                }
            }
            finally
            {
                _channelMappingLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Records the float factor for a virtual channel parameter over the given time range.
        /// </summary>
        protected void UpdateFactorInVirtualChannelMap(ChannelConfiguration channelConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelMappingLock.EnterWriteLock();
            try
            {
                uint channelID = channelConfig.Channel;

                ChannelMappingSortedByTime channelInfo;
                if (!_channelsMapping.TryGetValue(channelID, out channelInfo))
                {
                    channelInfo = new ChannelMappingSortedByTime();
                    _channelsMapping.Add(channelID, channelInfo);
                }

                // Values that are not FENROBEXValue<float> are ignored silently.
                FENROBEXValue<float> value = valueAndTime.Value as FENROBEXValue<float>;
                if (value != null)
                {
                    channelInfo.AddFactor(channelConfig.ParameterEnum, value.Value, valueAndTime.StartTime, valueAndTime.EndTime);
                }
            }
            finally
            {
                _channelMappingLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The list is re-sorted after every insert, so readers under the lock always see it in
        /// ChannelConfigurationStruct order.
        /// </summary>
        private void InsertTempFeederConfiguration(ChannelConfiguration channelConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _tempFeederLock.EnterWriteLock();
            try
            {
                _tempFeederConfigurationsList.Add(new ChannelConfigurationStruct(channelConfig.Channel, channelConfig.ParameterEnum, valueAndTime));
                _tempFeederConfigurationsList.Sort();
            }
            finally
            {
                _tempFeederLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Network counterpart of the feeder insert: it adds the entry, then re-sorts the whole
        /// list under the network lock.
        /// </summary>
        private void InsertTempNetworkConfiguration(ChannelConfiguration channelConfig, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _tempNetworkLock.EnterWriteLock();
            try
            {
                _tempNetworkConfigurationsList.Add(new ChannelConfigurationStruct(channelConfig.Channel, channelConfig.ParameterEnum, valueAndTime));
                _tempNetworkConfigurationsList.Sort();
            }
            finally
            {
                _tempNetworkLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Turns per-tag channel intervals into time-stamped maps. With no topology, it builds one
        /// NetworkMap per merged time segment; with a topology, it builds a single FeederMap for
        /// [startTime,endTime].
        /// </summary>
        private List<MappingWithTimes> InitMapAccordingToChannelsChanges(uint id, Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime> relevantChannelsTemp, TopologyEnum? topology, long? startTime, long? endTime, string name)
        {
            List<MappingWithTimes> result = new List<MappingWithTimes>();
            // Merges the intervals of all tags into non-overlapping segments, each carrying every
            // tag and channel active during that segment.
            List<IDsAndStartEndTimes> voltageDataAddTimes = CombineAllTags(relevantChannelsTemp);

            if (topology == null)
            {
                for (int i = 0; i < voltageDataAddTimes.Count; i++)
                {
                    NetworkMap networkMap = new NetworkMap(id);
                    foreach (TagConfigEnum tag in voltageDataAddTimes[i].TagsAndIDs.Keys)
                    {
                        // Each segment gets a fresh NetworkMap, so channel lists are never shared
                        // between segments.
                        HashSet<uint> channels = voltageDataAddTimes[i].TagsAndIDs[tag];
                        List<uint> channelList;
                        if (!networkMap.VoltageTags.TryGetValue(tag, out channelList))
                        {
                            channelList = new List<uint>();
                            networkMap.VoltageTags.Add(tag, channelList);
                        }
                        foreach (uint channelID in channels)
                        {
                            channelList.Add(channelID);
                        }
                    }
                    result.Add(new MappingWithTimes(voltageDataAddTimes[i].StartTime, voltageDataAddTimes[i].EndTime, networkMap, name));
                }
            }
            else
            {
                FeederMap feederMap = new FeederMap(id);
                // The feeder path requires topology, startTime and endTime to be non-null. The
                // casts throw InvalidOperationException otherwise.
                feederMap.FeederTopology = (TopologyEnum)topology;

                foreach (var pairMap in relevantChannelsTemp)
                {
                    // For each tag, only the channels within [startTime,endTime] are listed, in
                    // the order of the sorted copy.
                    ElectricalChannelDataListSortedByTime channelsByTimes = pairMap.Value.Get((long)startTime, (long)endTime);
                    List<uint> channelList = new List<uint>();
                    List<IDAndStartEndTimes> channels = channelsByTimes.SortedDataCopy;
                    foreach (IDAndStartEndTimes idAndDuration in channels)
                    {
                        channelList.Add(idAndDuration.ID);
                    }
                    feederMap.CurrentTagList.Add(pairMap.Key, channelList);
                }
                // The feeder mapping is labelled with the id's decimal text, and the name argument
                // is not used on this path.
                result.Add(new MappingWithTimes((long)startTime, (long)endTime, feederMap, id.ToString()));
            }
            return result;
        }

        /// <summary>
        /// Folds the tags one at a time. The first tag is merged with an empty list and therefore
        /// copied as is, and each later tag is merged into the running result.
        /// </summary>
        private List<IDsAndStartEndTimes> CombineAllTags(Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime> relevantVoltageChannelsTemp)
        {
            List<IDsAndStartEndTimes> reasult = new List<IDsAndStartEndTimes>();
            foreach (KeyValuePair<TagConfigEnum, ElectricalChannelDataListSortedByTime> pair in relevantVoltageChannelsTemp)
            {
                List<IDsAndStartEndTimes> newItems = ConvertToIdsAndStartEndTimes(pair.Key, pair.Value);
                reasult = CombineChannelsAccordingToTime(newItems, reasult);
            }
            return reasult;
        }

        /// <summary>
        /// Creates one item per channel interval, each holding just this tag and that channel ID.
        /// </summary>
        private List<IDsAndStartEndTimes> ConvertToIdsAndStartEndTimes(TagConfigEnum tag, ElectricalChannelDataListSortedByTime listChannels)
        {
            List<IDsAndStartEndTimes> listData = new List<IDsAndStartEndTimes>();
            List<IDAndStartEndTimes> sortedList = listChannels.SortedDataCopy;
            for (int i = 0; i < sortedList.Count; i++)
            {
                IDsAndStartEndTimes item = new IDsAndStartEndTimes(sortedList[i].StartTime, sortedList[i].EndTime);
                item.AddChannels(tag, sortedList[i].ID);
                listData.Add(item);
            }
            return listData;
        }

        private List<IDsAndStartEndTimes> CombineChannelsAccordingToTime(List<IDsAndStartEndTimes> newItems, List<IDsAndStartEndTimes> oldReasult)
        {
            List<IDsAndStartEndTimes> reasult = new List<IDsAndStartEndTimes>();
            // If both lists are empty, the result is empty. If one list is empty, the result holds
            // the other list's items (the same instances, not copies).
            if (newItems.Count != 0 || oldReasult.Count != 0)
            {
                if (newItems.Count == 0)
                {
                    reasult.AddRange(oldReasult);
                }
                else if (oldReasult.Count == 0)
                {
                    reasult.AddRange(newItems);
                }
                else
                {
                    // The interval merge runs only when both sides have items.
                    List<IDsAndStartEndTimes> startEndIndexes = GetStartEndIndexes(newItems, oldReasult);
                    reasult = GetCombinedData(startEndIndexes, newItems, oldReasult);
                }
            }
            return reasult;
        }

        /// <summary>
        /// Merges two interval lists. For each new item, startEndIndexes gives the range of
        /// overlapping old items, with StartTime −1 meaning no overlap. Old items are then
        /// re-emitted minus the spans already covered.
        /// </summary>
        private List<IDsAndStartEndTimes> GetCombinedData(List<IDsAndStartEndTimes> startEndIndexes, List<IDsAndStartEndTimes> newItems, List<IDsAndStartEndTimes> oldReasult)
        {
            List<IDsAndStartEndTimes> combinedReasult = new List<IDsAndStartEndTimes>();
            // Holds one list per old item, in which GetCombinedDataTime records the spans of that
            // old item already covered by combined output. These are read below in ascending
            // order.
            List<List<IDsAndStartEndTimes>> idxCleared = new List<List<IDsAndStartEndTimes>>();

            for (int i = 0; i < oldReasult.Count; i++)
            {
                idxCleared.Add(new List<IDsAndStartEndTimes>());
            }

            for (int i = 0; i < newItems.Count; i++)
            {
                // A new item that overlaps nothing is copied through unchanged.
                if (startEndIndexes[i].StartTime == -1)
                {
                    combinedReasult.Add(new IDsAndStartEndTimes(newItems[i].StartTime, newItems[i].EndTime, newItems[i].TagsAndIDs));
                }
                else
                {
                    // Here StartTime and EndTime hold indexes into oldReasult, not times.
                    int stratIdx = (int)startEndIndexes[i].StartTime;
                    int endIdx = (int)startEndIndexes[i].EndTime;

                    GetCombinedDataTime(ref combinedReasult, newItems[i], oldReasult, stratIdx, endIdx, ref idxCleared);
                }
            }

            for (int i = 0; i < idxCleared.Count; i++)
            {
                List<IDsAndStartEndTimes> idxClearedI = (idxCleared[i]);
                // An old item with no covered spans is emitted whole.
                if (idxClearedI.Count == 0)
                {
                    combinedReasult.Add(new IDsAndStartEndTimes(oldReasult[i].StartTime, oldReasult[i].EndTime, oldReasult[i].TagsAndIDs));
                }
                else
                {
                    // The uncovered gaps are emitted. For example, old [0,100] with covered
                    // [20,40] and [60,80] yields [0,20], [40,60] and [80,100]. A covered span that
                    // starts at 0 produces no empty leading piece.
                    long start = oldReasult[i].StartTime;
                    for (int j = 0; j < idxClearedI.Count; j++)
                    {
                        if (start < idxClearedI[j].StartTime)
                        {
                            combinedReasult.Add(new IDsAndStartEndTimes(start, idxClearedI[j].StartTime, oldReasult[i].TagsAndIDs));
                        }
                        start = idxClearedI[j].EndTime;
                    }
                    if (start < oldReasult[i].EndTime)
                    {
                        combinedReasult.Add(new IDsAndStartEndTimes(start, oldReasult[i].EndTime, oldReasult[i].TagsAndIDs));
                    }
                }
            }

            // The pieces were appended in processing order, so the final sort restores
            // IDsAndStartEndTimes ordering.
            combinedReasult.Sort();
            return combinedReasult;
        }
        #endregion
    }
}
