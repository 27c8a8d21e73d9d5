/*
 * Builds electrical mapping snapshots from the network and feeder mapping caches together with
 * per-channel type, tag, name and unit data. GetElectricalConfigurationsMapping assembles a
 * time-sliced SystemElectricalMappingByTime in a fixed order: network maps, then feeder maps
 * grouped under their networks or kept apart when a feeder has no network, then channel types,
 * virtual-to-physical mappings, phases and names. The two measurement-parameter methods flatten
 * the same sources into plain dictionaries and lists. One uses the last values inside a time
 * window, the other the most recent values with no window. The last method tells whether a feeder
 * carries current-type tags in a window.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Description;

using Polly;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.PowerQuality;
using FENROBEX.Server;
using FENROBEX.Security;
#endregion using

namespace FENROBEX.Server.DataBase.Data
{
	public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
	{
		#region Load System Electrical Configurations

        /// <summary>
        /// Returns a time-sliced mapping for the window from startTime to endTime. Only two kinds
        /// of failure are absorbed locally: adding a no-network feeder map, and reading one
        /// channel's names. Any other exception is logged with its stack trace and rethrown, so the
        /// caller gets no partial result.
        /// </summary>
        public virtual SystemElectricalMappingByTime GetElectricalConfigurationsMapping(long startTime, long endTime)
        {
            // Refilled through the out parameter of each GetTagConfigurations call; the per-tag
            // dictionary stores whatever each call produced for its tag.
            ElectricalChannelDataListSortedByTime mapConfigurationEnum=null;
            // Receives each channel's STD_TAG history in the phase step near the end.
            IDConfigurationsSortedByTime<BaseValue> mapConfiguration = null;
            SystemElectricalMappingByTime result = new SystemElectricalMappingByTime();

            try
            {
                _log.DebugFormat("Entering GetElectricalConfigurationsMapping");

			

                // Network-level maps: for every ID the network cache knows, each tag's channel
                // list over the window is collected and passed on with null topology and null
                // times.
                foreach (uint feederID in _networkMappingCache.GetListOfElectricalID())
                {
                    TagsCollection tagsCollection = _networkMappingCache.GetTagsCollection(feederID);
                    List<TagConfigEnum> tags = tagsCollection.GetListOfTags();

                    Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime> mapConfigurationByTag = new Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime>();

                    foreach (TagConfigEnum tag in tags)
                    {
                        tagsCollection.GetTagConfigurations(tag, startTime, endTime, out mapConfigurationEnum);
                        // Add throws if GetListOfTags yields the same tag twice, which would end
                        // the whole method through the outer catch.
                        mapConfigurationByTag.Add(tag, mapConfigurationEnum);
                    }

                    foreach (MappingWithTimes mapWithTimes in InitMapAccordingToChannelsChanges(feederID, mapConfigurationByTag, null, null, null, feederID.ToString()))
                    {
                        result.AddNetworkMap(feederID, mapWithTimes);
                    }
                }

                // UpdateMappings
                Dictionary<uint, List<IDAndStartEndTimes>> networkToRelevantFeersByTime = new Dictionary<uint, List<IDAndStartEndTimes>>();
                // Keyed by feeder, this holds the clamped intervals in which the feeder is tagged
                // EmptyFeeder. The dictionary above is keyed by network and holds the feeders
                // attached to it with their times.
                Dictionary<uint, List<IDAndStartEndTimes>> feedersWithoutNetworkByTime = new Dictionary<uint, List<IDAndStartEndTimes>>();

                long startTimeToCheck, endTimeToCheck;
                List<IDAndStartEndTimes> relevantFeedersByTimesList, feedersWithoutNetworkByTimesList;
                IDAndStartEndTimes relevantFeeder;

                foreach (uint feeder in _feederMappingCache.GetListOfElectricalID())
                {
                    // Each availability interval touching the window is clamped to it; for
                    // example, an interval 100..500 with a window 200..400 is checked as 200..400.
                    foreach (ElectricalAvilableTimeInfo availTime in _feederMappingCache.GetAvilableTimesOfElectricalIDByTime(feeder, startTime, endTime))
                    {
                        startTimeToCheck = availTime.StartTime;
                        if (startTimeToCheck < startTime)
                            startTimeToCheck = startTime;

                        endTimeToCheck = availTime.EndTime;
                        if (endTimeToCheck > endTime)
                            endTimeToCheck = endTime;

                        // A non-empty feeder is attached to every network it belongs to inside the
                        // clamped interval, each with the sub-interval returned for that network.
                        if (availTime.TagType != ElectricalTagType.EmptyFeeder)
                        {
                            // This list first receives the feeder's network entries. The foreach
                            // keeps its own enumerator over it, so reusing the variable below for
                            // the per-network list does not change what is iterated.
                            if (_feederMappingCache.GetNetworkIDOfFeederByTime(feeder, startTimeToCheck, endTimeToCheck, out relevantFeedersByTimesList))
                            {
                                foreach (IDAndStartEndTimes relevantFeederAndTimes in relevantFeedersByTimesList)
                                {
                                    if (!networkToRelevantFeersByTime.TryGetValue(relevantFeederAndTimes.ID, out relevantFeedersByTimesList))
                                    {
                                        relevantFeedersByTimesList = new List<IDAndStartEndTimes>();
                                        networkToRelevantFeersByTime[relevantFeederAndTimes.ID] = relevantFeedersByTimesList;
                                    }

                                    // The stored entry pairs the feeder ID with the network
                                    // sub-interval, not with the clamped availability interval.
                                    relevantFeeder = new IDAndStartEndTimes(feeder, relevantFeederAndTimes.StartTime, relevantFeederAndTimes.EndTime);

                                    // List.Contains uses IDAndStartEndTimes equality, so whether a
                                    // repeated feeder and time pair is skipped depends on how that
                                    // type compares.
                                    if (!relevantFeedersByTimesList.Contains(relevantFeeder))
                                    {
                                        relevantFeedersByTimesList.Add(relevantFeeder);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!feedersWithoutNetworkByTime.TryGetValue(feeder, out feedersWithoutNetworkByTimesList))
                            {
                                feedersWithoutNetworkByTimesList = new List<IDAndStartEndTimes>();
                                feedersWithoutNetworkByTime[feeder] = feedersWithoutNetworkByTimesList;
                            }

                            // Empty-feeder intervals are appended with no duplicate check, unlike
                            // the network lists above.
                            feedersWithoutNetworkByTimesList.Add(new IDAndStartEndTimes(feeder, startTimeToCheck, endTimeToCheck));
                        }
                    }
                }

				// Feeders With Network
                List<TopologyAndStartEndTime> topologies;
                Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime> mapConfigurationByTagToTopologyChange;
                ElectricalChannelDataListSortedByTime getChannelsResult;

                // Feeder maps under networks: each recorded feeder interval is split by the
                // topologies in force during it. Each topology period gets its own tag-to-channels
                // dictionary, so a topology change starts a new set of maps.
                foreach (uint networkID in networkToRelevantFeersByTime.Keys)
                {
                    foreach (IDAndStartEndTimes relevantFeederWithTime in networkToRelevantFeersByTime[networkID])
                    {
                        // The returned bool is not checked; topologies is iterated as the call
                        // leaves it.
                        TryGetTopologiesAccordingToFeederIDByTime(relevantFeederWithTime.ID, relevantFeederWithTime.StartTime, relevantFeederWithTime.EndTime, out topologies);

                        foreach (TopologyAndStartEndTime topologyWithTime in topologies)
                        {
                            mapConfigurationByTagToTopologyChange = new Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime>();
                            foreach (TagConfigEnum tag in _feederMappingCache.GetTagsOfElectricalIDAcordingToTime(relevantFeederWithTime.ID, topologyWithTime.StartTime, topologyWithTime.EndTime))
                            {
                                // Channels are resolved through _configurationCacheChannel for the
                                // topology period only, not the whole feeder interval.
                                _feederMappingCache.GetChannels(relevantFeederWithTime.ID, tag, topologyWithTime.StartTime, topologyWithTime.EndTime, _configurationCacheChannel, out getChannelsResult);
                                mapConfigurationByTagToTopologyChange.Add(tag, getChannelsResult);
                            }

                            foreach (MappingWithTimes mapWithTimes in InitMapAccordingToChannelsChanges(relevantFeederWithTime.ID, mapConfigurationByTagToTopologyChange, topologyWithTime.Topology, topologyWithTime.StartTime, topologyWithTime.EndTime, relevantFeederWithTime.ID.ToString()))
                            {
                                result.AddFeederMapToNetwork(networkID, mapWithTimes);
                            }
                        }
                    }
                }

                // Same construction for feeders without a network. A failure in
                // AddFeederMapWithoutNetwork is logged at info level, and the loop moves on to the
                // next map instead of aborting the mapping.
                foreach (uint feederWithoutNetworkID in feedersWithoutNetworkByTime.Keys)
                {
                    foreach (IDAndStartEndTimes relevantFeederWithTime in feedersWithoutNetworkByTime[feederWithoutNetworkID])
                    {
                        TryGetTopologiesAccordingToFeederIDByTime(relevantFeederWithTime.ID, relevantFeederWithTime.StartTime, relevantFeederWithTime.EndTime, out topologies);

                        foreach (TopologyAndStartEndTime topologyWithTime in topologies)
                        {
                            mapConfigurationByTagToTopologyChange = new Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime>();
                            foreach (TagConfigEnum tag in _feederMappingCache.GetTagsOfElectricalIDAcordingToTime(relevantFeederWithTime.ID, topologyWithTime.StartTime, topologyWithTime.EndTime))
                            {
                                _feederMappingCache.GetChannels(relevantFeederWithTime.ID, tag, topologyWithTime.StartTime, topologyWithTime.EndTime, _configurationCacheChannel, out getChannelsResult);
                                mapConfigurationByTagToTopologyChange.Add(tag, getChannelsResult);
                            }

                            foreach (MappingWithTimes mapWithTimes in InitMapAccordingToChannelsChanges(relevantFeederWithTime.ID, mapConfigurationByTagToTopologyChange, topologyWithTime.Topology, topologyWithTime.StartTime, topologyWithTime.EndTime, relevantFeederWithTime.ID.ToString()))
                            {
                                try
                                {
                                    result.AddFeederMapWithoutNetwork(feederWithoutNetworkID, mapWithTimes);
                                }
                                catch (Exception ex)
                                {
                                    _log.InfoFormat("Err22 {0}", ex.Message);
                                }
                            }
                        }
                    }
                }

                // Channel types and virtual-to-physical channel mappings over the whole window are
                // attached only after all feeder maps are in place.
                Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> allChannels = GetAllChannelsAndThereTypes(startTime, endTime);
				result.InitChannelsTypes(allChannels);

				Dictionary<uint, ChannelMappingSortedByTime> allChannels2 = GetAllVirtualChannelMapping(startTime, endTime);
                result.VirtualToPhysicals = allChannels2;

				// Phase history per channel: each STD_TAG value is a byte holding a TagConfigEnum,
				// converted to a phase that keeps the value's start and end. Null and NoValue
				// entries leave gaps. A value that is not FENROBEXValue<byte> throws
				// InvalidCastException, which ends the method through the outer catch.
				foreach (uint channelId in _configurationCacheChannel.GetIDs())
				{
                    if (_configurationCacheChannel.TryGetIDConfigurations(channelId, StandardConfigurationEnum.STD_TAG, startTime, endTime, out mapConfiguration))
					{
                        PhaseSortedByTimes channelNumberAndPhaseInfo = new PhaseSortedByTimes();

                        foreach (ConfigurationValueAndTimes<BaseValue> item in mapConfiguration.ConfigurationsList)
						{
                            if ((item.Value != null) && (!(item.Value is NoValue)))
							{
                                PhaseMeasurementEnum channelPhase = TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)((FENROBEXValue<byte>)item.Value).Value);
                                channelNumberAndPhaseInfo.Add(new PhaseAndTimes(channelPhase, item.StartTime, item.EndTime));
							}
						}

                        // Added even when every entry was skipped, so a channel with only empty
                        // STD_TAG values gets an empty phase list.
                        result.AddChannelPhaseData(channelId, channelNumberAndPhaseInfo);
					}
				}

                // Names are produced for every channel that has type data, each in its own try
                // block so that one bad channel does not stop the rest.
                foreach (uint id in _channelToType.Keys)
                {
                    try
                    {
                        NameSortedByTime nameData = new NameSortedByTime();

                        if (_channelToName.ContainsKey(id))
                        {
                            // Each name value in the window is read as a string with its times.
                            // Null values leave gaps, so a channel whose names are all null ends
                            // up with an empty list.
                            foreach (ConfigurationValueAndTimes<BaseValue> name in _channelToName[id].Get(startTime, endTime).ConfigurationsList)
                            {
                                if (name.Value == null)
                                    continue;

                                string channelName = ((FENROBEXValue<string>)name.Value).Value;
                                nameData.Add(new NameAndTimes(channelName, name.StartTime, name.EndTime));
                            }
                        }
                        else
                        {
                            // A channel with no name history gets the default name followed by its
                            // ID for the whole window.
                            nameData.Add(new NameAndTimes(DEFAULT_CHANNEL_NAME + id, startTime, endTime));
                        }

                        result.AddChannelNameData(id, nameData);
                    }
                    catch (Exception ex)
                    {
                        // On any failure, for example a name value that is not a string, the
                        // partly filled list is dropped and the default name covers the whole
                        // window.
                        NameSortedByTime nameData = new NameSortedByTime();
                        nameData.Add(new NameAndTimes(DEFAULT_CHANNEL_NAME + id, startTime, endTime));
                        result.AddChannelNameData(id, nameData);
                    }
                }
                                
            }
            catch (Exception ex1)
            {
                _log.WarnFormat("Err55 {0} {1}", ex1.Message, ex1.StackTrace);
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
            return result;
        }

        /// <summary>
        /// Flattens the mapping over a window, keeping the last value inside the window for each
        /// channel and feeder. All outputs are created before the try, and the trailing empty catch
        /// swallows any failure. Callers therefore get non-null collections that may be only partly
        /// filled.
        /// </summary>
        public virtual void GetElectricalMappingForMeasurmentParameters(long startTime, long endTime, out Dictionary<uint, ChannelTypeEnum> channelsToTypes, out Dictionary<uint, uint> feederToNetwork, out Dictionary<uint, TopologyEnum> feederToTopology, out List<uint> feedersNotEmpty, out List<uint> feedersWithoutNetwork, out Dictionary<uint, TagConfigEnum> channelToTag, out Dictionary<uint, string> channelToName, out Dictionary<uint, string> channelToUnits, out HashSet<uint> allExistingChannels)
        {
            channelsToTypes = new Dictionary<uint, ChannelTypeEnum>();
            feederToNetwork = new Dictionary<uint, uint>();
            feederToTopology = new Dictionary<uint, TopologyEnum>();
            feedersNotEmpty = new List<uint>();
            feedersWithoutNetwork = new List<uint>();

            channelToTag = new Dictionary<uint, TagConfigEnum>();
            channelToName = new Dictionary<uint, string>();
            channelToUnits = new Dictionary<uint, string>();

            allExistingChannels = new HashSet<uint>();

            IDConfigurationsSortedByTime<BaseValue> res = null;
            FENROBEXValue<byte> tagData;
            TagConfigEnum tag;
            ConfigurationValueAndTimes<BaseValue> currentIsOnData;
            bool isOn;

            IDConfigurationsSortedByTime<BaseValue> allNames;
            FENROBEXValue<String> nameData;
            string name;
            bool nameIsDifined;

            ElectricalAvilableTimeInfo feederIDAvailableTimes;
            long startTimeToCheck, endTimeToCheck;

            TopologyEnum topology = default(TopologyEnum);
            uint relevantNetworkID = 0;

            try
            {
                // Channel types are taken as of endTime, not across the window.
                GetChannelsToTypeForElectricalMapping(endTime, channelsToTypes);

                foreach (KeyValuePair<uint, ChannelTypeEnum> kvp in channelsToTypes)
                {
                    // Line and digital channels get the tag of their last STD_TAG value in the
                    // window. If that value is not a byte value, the channel gets no tag. Virtual
                    // channels get TagConfigEnum.Virtual, and other types get no tag.
                    if (kvp.Value == ChannelTypeEnum.LineChannel || kvp.Value == ChannelTypeEnum.DigitalChannel)
                    {
                        _configurationCacheChannel.TryGetIDConfigurations(kvp.Key, StandardConfigurationEnum.STD_TAG, startTime, endTime, out res);
                        if (res != null && res.Count > 0)
                        {
                            tagData = res.GetLastItem().Value as FENROBEXValue<byte>;
                            if (tagData != null)
                            {
                                tag = (TagConfigEnum)tagData.Value;
                                channelToTag[kvp.Key] = tag;
                            }
                        }
                    }
                    else if (kvp.Value == ChannelTypeEnum.VirtualChannel)
                    {
                        channelToTag[kvp.Key] = TagConfigEnum.Virtual;
                    }
                }

                foreach (uint channelID in _channelToType.Keys)
                {
                    try
                    {
                        // A channel switched off at endTime gets no name entry. If the IsOn value
                        // is not a bool value, the as-cast yields null, and the resulting
                        // exception sends the channel to the catch, which gives it the default
                        // name.
                        if (_configurationCacheChannel.TryGetIDConfiugration(channelID, StandardConfigurationEnum.IsOn, endTime, out currentIsOnData) && !(currentIsOnData.Value as FENROBEXValue<bool>).Value)
                        {
                            continue;
                        }

                        // nameIsDifined set to true means no usable name was found, so the default
                        // name is needed.
                        nameIsDifined = false;
                        if (_channelToName.ContainsKey(channelID))
                        {
                            // Only the last item of the window's name list is used; a last item
                            // that is not a string value falls back to the default.
                            allNames = _channelToName[channelID].Get(startTime, endTime);
                            if (allNames != null && allNames.Count > 0)
                            {
                                nameData = allNames.GetLastItem().Value as FENROBEXValue<string>;
                                if (nameData != null)
                                {
                                    name = nameData.Value;
                                    channelToName[channelID] = name;
                                }
                                else
                                {
                                    nameIsDifined = true;
                                }
                            }
                            else
                            {
                                nameIsDifined = true;
                            }
                        }
                        else
                        {
                            nameIsDifined = true;
                        }

                        if (nameIsDifined)
                        {
                            channelToName[channelID] = DEFAULT_CHANNEL_NAME + channelID;
                        }
                    }
                    catch
                    {
                        channelToName[channelID] = DEFAULT_CHANNEL_NAME + channelID;
                    }
                }

                // Units are filled for the same window by the overload that takes times.
                InitChannelToUnitsInElectricalMapping(startTime, endTime, channelToUnits);

                foreach (uint feederID in _feederMappingCache.GetListOfElectricalID())
                {
                    // Only the feeder's last availability interval touching the window is
                    // considered, clamped to the window below.
                    feederIDAvailableTimes = _feederMappingCache.GetLastAvilableTimesOfElectricalIDByTime(feederID, startTime, endTime);

                    if (feederIDAvailableTimes != null)
                    {
                        startTimeToCheck = feederIDAvailableTimes.StartTime;
                        if (startTime > startTimeToCheck)
                            startTimeToCheck = startTime;

                        // The window ends at whichever is earlier: the feeder's availability end or
                        // endTime.
                        endTimeToCheck = feederIDAvailableTimes.EndTime;
                        if (endTime < endTimeToCheck)
                            endTimeToCheck = endTime;

                        // A non-empty feeder with a network in the clamped window maps to the last
                        // such network. Any other feeder, empty ones included, goes to
                        // feedersWithoutNetwork.
                        if (feederIDAvailableTimes.TagType != ElectricalTagType.EmptyFeeder)
                        {
                            if (_feederMappingCache.GetLastNetworkIDOfFeeder(feederID, startTimeToCheck, endTimeToCheck, out relevantNetworkID))
                            {
                                // Add throws if the feeder cache lists an ID twice, and the final
                                // catch would then leave every later feeder out.
                                feederToNetwork.Add(feederID, relevantNetworkID);
                            }
                            else
                            {
                                feedersWithoutNetwork.Add(feederID);
                            }
                        }
                        else
                        {
                            feedersWithoutNetwork.Add(feederID);
                        }
                        
                        // Topology is recorded for empty and non-empty feeders alike.
                        if (_feederMappingCache.GetLastRelevantTopologyOfFeederByTime(feederID, startTimeToCheck, endTimeToCheck, out topology))
                        {
                            feederToTopology[feederID] = topology;
                        }

                        // A feeder counts as not empty when it has any tag in the clamped window,
                        // whatever its availability tag type says.
                        if (_feederMappingCache.GetTagsOfElectricalIDAcordingToTime(feederID, startTimeToCheck, endTimeToCheck).Count != 0)
                        {

                            feedersNotEmpty.Add(feederID);
                        }
                    }
                }

                // Only line, digital and virtual channels are reported as existing; other channel
                // types are left out.
                foreach (KeyValuePair<uint, ChannelTypeEnum> kvp in channelsToTypes)
                {
                    if (kvp.Value == ChannelTypeEnum.LineChannel || kvp.Value == ChannelTypeEnum.DigitalChannel || kvp.Value == ChannelTypeEnum.VirtualChannel)
                    {
                        allExistingChannels.Add(kvp.Key);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Gives the same outputs as the windowed variant, but from the most recent configuration
        /// values with no time range. Outputs are created before the try, and the trailing empty
        /// catch swallows failures, so results are non-null but may be partial.
        /// </summary>
        public virtual void GetLastElectricalMappingForMeasurmentParameters(out Dictionary<uint, string> channelsToName, out Dictionary<uint, ChannelTypeEnum> channelsToTypes, out Dictionary<uint, uint> feederToNetwork, out Dictionary<uint, TopologyEnum> feederToTopology, out List<uint> feedersNotEmpty, out List<uint> feedersWithoutNetwork, out Dictionary<uint, TagConfigEnum> channelToTag, out Dictionary<uint, string> channelsToUnits, out HashSet<uint> allExistingChannels)
        {
            channelsToTypes = new Dictionary<uint, ChannelTypeEnum>();
            feederToNetwork = new Dictionary<uint, uint>();
            feederToTopology = new Dictionary<uint, TopologyEnum>();
            feedersNotEmpty = new List<uint>();
            feedersWithoutNetwork = new List<uint>();

            channelToTag = new Dictionary<uint, TagConfigEnum>();
            channelsToName = new Dictionary<uint, string>();
            channelsToUnits = new Dictionary<uint, string>();

            allExistingChannels = new HashSet<uint>();

            bool nameIsDifined;

            IDConfigurationsSortedByTime<BaseValue> allNames;
            FENROBEXValue<String> nameData;
            string name;

            IDConfigurationsSortedByTime<BaseValue> tagConfigurationValue;
            FENROBEXValue<byte> tagValue;
            TagConfigEnum tag;

            ElectricalAvilableTimeInfo feederIDAvailableTimes = null;
            TopologyAndStartEndTime relevantTopology = null;
            List<TagConfigEnum> tags = null;
            uint networkID = 0;

            try
            {
                // Unlike the windowed variant, channels are named whether or not they are switched
                // on. The name is taken from the first item of the most recent name data.
                foreach (uint channelID in _channelToType.Keys)
                {
                    try
                    {
                        nameIsDifined = false;
                        if (_channelToName.ContainsKey(channelID))
                        {
                            allNames = _channelToName[channelID].GetMostUpdated();
                            if (allNames != null && allNames.Count > 0)
                            {
                                nameData = allNames.GetFirstItem().Value as FENROBEXValue<string>;
                                if (nameData != null)
                                {
                                    name = nameData.Value;
                                    channelsToName[channelID] = name;
                                }
                                else
                                {
                                    nameIsDifined = true;
                                }
                            }
                            else
                            {
                                nameIsDifined = true;
                            }
                        }
                        else
                        {
                            nameIsDifined = true;
                        }

                        if (nameIsDifined)
                        {
                            // Without a usable name, a channel whose most recent type is
                            // VirtualDigitalInput gets the virtual digital default name, and any
                            // other channel gets the general default. If the type lookup itself
                            // throws, the catch still assigns the general default.
                            if ((_channelToType[channelID].GetMostUpdatedValue().Value as FENROBEXValue<byte>).Value == (byte)ChannelTypeEnum.VirtualDigitalInput)
                            {
                                channelsToName[channelID] = DEFAULT_VIRTUAL_DIGITAL_CHANNEL_NAME + channelID;
                            }
                            else
                            {
                                channelsToName[channelID] = DEFAULT_CHANNEL_NAME + channelID.ToString();
                            }
                        }
                    }
                    catch
                    {
                        channelsToName[channelID] = DEFAULT_CHANNEL_NAME + channelID;
                    }
                }

                InitChannelToUnitsInElectricalMapping(channelsToUnits);
                // Types come from the parameterless overload, whereas the windowed variant asks
                // for types as of endTime.
                GetChannelsToTypeForElectricalMapping(channelsToTypes);

                foreach (KeyValuePair<uint, ChannelTypeEnum> kvp in channelsToTypes)
                {
                    if (kvp.Value == ChannelTypeEnum.LineChannel || kvp.Value == ChannelTypeEnum.DigitalChannel)
                    {
                        // Each tag lookup has its own catch, so a failing channel is simply left
                        // without a tag.
                        try
                        {
                            if (_configurationCacheChannel.TryGetMostUpdatedConfigurationData(kvp.Key, StandardConfigurationEnum.STD_TAG, out tagConfigurationValue))
                            {
                                tagValue = tagConfigurationValue.GetLastItem().Value as FENROBEXValue<byte>;
                                if (tagValue != null)
                                {
                                    tag = (TagConfigEnum)tagValue.Value;
                                    channelToTag[kvp.Key] = tag;
                                }
                            }
                            continue;
                        }
                        catch { continue; }
                    }
                    else if (kvp.Value == ChannelTypeEnum.VirtualChannel)
                    {
                        channelToTag[kvp.Key] = TagConfigEnum.Virtual;
                        continue;
                    }
                }

                foreach (uint feederID in _feederMappingCache.GetListOfElectricalID())
                {
                    _feederMappingCache.GetLastAvilableTimesOfElectricalID(feederID, out feederIDAvailableTimes);
                    // Only feeders whose last availability interval is open-ended, ending at
                    // long.MaxValue, are reported. A feeder whose availability has ended is left
                    // out of every feeder collection.
                    if (feederIDAvailableTimes != null && feederIDAvailableTimes.EndTime == long.MaxValue)
                    {
                        if (feederIDAvailableTimes.TagType != ElectricalTagType.EmptyFeeder)
                        {
                            if (_feederMappingCache.GetMostUpdatedNetworkIDOfFeeder(feederID, out networkID))
                            {
                                feederToNetwork.Add(feederID, networkID);
                            }
                            else
                            {
                                feedersWithoutNetwork.Add(feederID);
                            }
                        }
                        else
                        {
                            feedersWithoutNetwork.Add(feederID);
                        }
                        
                        if (_feederMappingCache.GetMostUpdatedTopologyOfFeeder(feederID, out relevantTopology))
                        {
                            feederToTopology[feederID] = relevantTopology.Topology;
                        }

                        // A feeder counts as not empty only when the most recent tag lookup
                        // succeeds with at least one tag.
                        if (_feederMappingCache.GetMostUpdatedExsitingTag(feederID, out tags) && tags.Count != 0)
                        {
                            feedersNotEmpty.Add(feederID);
                        }
                    }
                }

                // Every typed channel is included whatever its type, whereas the windowed variant
                // keeps only line, digital and virtual channels.
                foreach (KeyValuePair<uint, ChannelTypeEnum> kvp in channelsToTypes)
                {
                    allExistingChannels.Add(kvp.Key);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns true as soon as any tag the feeder has in the window is a current-type tag, and
        /// false when there is none, including when the feeder has no tags at all.
        /// </summary>
        public bool IsFeederContainActiveCurrentChannels(long startTime, long endTime, uint feederID)
        {
            foreach (TagConfigEnum tag in _feederMappingCache.GetTagsOfElectricalIDAcordingToTime(feederID, startTime, endTime))
            {
                if (TagPhaseUtils.IsTagOfCurrentType(tag))
                {
                    return true;
                }
            }

            return false;
        }

		#endregion Load System Electrical Configurations
    }
}
