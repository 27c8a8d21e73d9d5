/*
 * Turns stored channel, feeder and network electrical mappings into ChannelTopology,
 * ChannelFeederID, GlobalFeederType and feeder-type configuration entries, grouped by the time
 * each one takes effect, and starts background binary-data fetches for physical components.
 * GetFeederOfChannelConfSorted reduces time-stamped ChannelFeederID entries to per-key change
 * histories, the form AddChTopologyOfChangedCh reads to look up the topology in force just before
 * each change. AddChTopologyFromFeederTopologyType makes three passes over one electrical mapping
 * snapshot, handing each feeder's topology timeline to the two Build helpers. Those helpers append
 * into a shared time-keyed result map that is passed by reference. FetchBinaryDataOpp walks the
 * components behind a busy flag and hands each one needing data to FetchBinaryData, which starts a
 * task without waiting for it.
 */
using Common.Logging;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.PQZBinary;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {

        #region PrivateMethods

        /// <summary>
        /// generates standardConf.ChannelTopology configuration parameters for addtional channels that they don't have topology before conf change
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="feederIDToChIDMap"></param>
        /// <returns></returns>
        private Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> AddChTopologyOfChangedCh(FENROBEXPhysicalComponent localComp, Dictionary<uint, List<Tuple<PQZDateTime, uint>>> feederIDToChIDMap)
        {
            // Result map from change time to the topology entries made for that time; it stays
            // empty when the input map is empty.
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> dateTimeToAddedChTopologyConfContainerMap = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            if (0 < feederIDToChIDMap.Count)
            {
                Dictionary<uint, ChannelTypeEnum> chIDToChannelTypeMap;
                Dictionary<uint, uint> chIDToTopologyMap;
                Dictionary<uint, TopologyEnum> chIDToTopologyMapInThisConf;
                TopologyEnum topology;
                // The ChannelTopology parameter descriptor is looked up once and reused for every
                // entry built below.
                StandardConfiguration standardConfChTopology = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelTopology);


                ConfigurationParameterAndValueContainer singleConfsAndVals;


                // Cache of the topology map per change time, so each distinct change time triggers
                // one mapping query however many entries share it.
                Dictionary<PQZDateTime, Dictionary<uint, TopologyEnum>> dateTimeToCurFeederToChIDToTopologyMap = new Dictionary<PQZDateTime, Dictionary<uint, TopologyEnum>>();

                //fill missing tagging topologies for additional channels
                foreach (KeyValuePair<uint, List<Tuple<PQZDateTime, uint>>> feeder in feederIDToChIDMap)
                {
                    uint curFeederID = feeder.Key;
                    foreach (var dateAndCh in feeder.Value)
                    {
                        PQZDateTime change = dateAndCh.Item1;
                        uint chID = dateAndCh.Item2;
                        // On a cache miss the mapping is queried and its topology map stored for
                        // later entries with the same change time.
                        if (!dateTimeToCurFeederToChIDToTopologyMap.TryGetValue(change, out chIDToTopologyMapInThisConf))
                        {
                            // The query window runs from one tick before the change up to the
                            // change tick, which selects the mapping in force just before the
                            // change. For example, a change at tick 1000 queries ticks 999 to
                            // 1000.
                            long queryTicks = change.TicksTelroLor - 1;
                            long timeEnd = queryTicks + 1;
                            localComp.GetElectricalMappingInTimeRange(queryTicks, timeEnd, out chIDToChannelTypeMap, out chIDToTopologyMapInThisConf, out chIDToTopologyMap);
                            dateTimeToCurFeederToChIDToTopologyMap.Add(change, chIDToTopologyMapInThisConf);
                        }

                        // The topology is looked up by the outer dictionary key. An entry whose
                        // key has no topology at that time produces nothing.
                        if (chIDToTopologyMapInThisConf.TryGetValue(curFeederID, out topology))
                        {
                            // The new ChannelTopology parameter targets the ID carried in Item2 of
                            // the tuple, not the outer key.
                            ChannelConfiguration ch = new ChannelConfiguration(standardConfChTopology, chID);
                            // The value is parsed from the enum member's name text.
                            BaseValue bValue = ConfigurationParametersUtils.GetConfigurationValue(standardConfChTopology.ParameterType, topology.ToString());
                            ConfigurationParameterAndValue conf = new ConfigurationParameterAndValue(ch, bValue);
                            // A container is created for a change time only when its first entry
                            // is added, so times that produce no entries never appear in the
                            // result.
                            if (!dateTimeToAddedChTopologyConfContainerMap.TryGetValue(change, out singleConfsAndVals))
                            {
                                singleConfsAndVals = new ConfigurationParameterAndValueContainer();
                                dateTimeToAddedChTopologyConfContainerMap.Add(change, singleConfsAndVals);
                            }
                            singleConfsAndVals.Add(conf);
                        }
                    }
                }
            }
            return dateTimeToAddedChTopologyConfContainerMap;
        }
        /// <summary>
        /// Convert from FeederToMappingsByTimeMap to feederMapsByChToMapsByTimes
        /// </summary>
        /// <param name="confThatNeedToBeHandeledSperately"></param>
        /// <returns></returns>
        private Dictionary<uint, List<Tuple<PQZDateTime, uint>>> GetFeederOfChannelConfSorted(Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confThatNeedToBeHandeledSperately)
        {
            // Keyed by chConf.Channel. Each list holds (time, feeder ID) pairs in ascending time
            // order.
            Dictionary<uint, List<Tuple<PQZDateTime, uint>>> feederIDToChIDMap = new Dictionary<uint, List<Tuple<PQZDateTime, uint>>>();

            // Sorting by time ascending keeps every list chronological, so the Last() comparison
            // below always sees the feeder recorded for the previous time.
            List<KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer>> confThatNeedToBeHandeledSperatelySortedByDates = confThatNeedToBeHandeledSperately.OrderBy(x => x.Key).ToList();
            for (int i = 0; i < confThatNeedToBeHandeledSperatelySortedByDates.Count; i++)
            {
                KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> curDatetimeToFeederConfContainerMap = confThatNeedToBeHandeledSperatelySortedByDates[i];
                foreach (ConfigurationParameterAndValue confAndVal in curDatetimeToFeederConfContainerMap.Value)
                {
                    StandardConfiguration standardConfiguration = confAndVal.ConfigurationParameter as StandardConfiguration;

                    // Only ChannelFeederID entries take part. All other parameters in the
                    // containers are ignored.
                    if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.ChannelFeederID)
                    {
                        // ChannelFeederID parameters must be ChannelConfiguration instances here,
                        // because this cast throws for any other type.
                        ChannelConfiguration chConf = (ChannelConfiguration)standardConfiguration;
                        // A value that is not a FENROBEXValue<uint> is skipped silently, so that
                        // channel gets no feeder history from this entry.
                        if (confAndVal.ConfigurationValue is FENROBEXValue<uint> chFeederIDValue)
                        {
                            List<Tuple<PQZDateTime, uint>> feederIDList;
                            uint curFeederID = chFeederIDValue.Value;
                            // The first sighting of a channel starts its list with the current
                            // time and feeder.
                            if (!feederIDToChIDMap.TryGetValue(chConf.Channel, out feederIDList))
                            {
                                feederIDList = new List<Tuple<PQZDateTime, uint>>();
                                feederIDList.Add(new Tuple<PQZDateTime, uint>(confThatNeedToBeHandeledSperatelySortedByDates[i].Key, curFeederID));
                                feederIDToChIDMap.Add(chConf.Channel, feederIDList);
                            }
                            else if (feederIDList.Last().Item2 != curFeederID)
                            {
                                feederIDList.Add(new Tuple<PQZDateTime, uint>(confThatNeedToBeHandeledSperatelySortedByDates[i].Key, curFeederID));
                            }
                        }
                    }
                }
            }
            return feederIDToChIDMap;
        }

        /// <summary>
        /// generates standardConf.ChannelTopology configuration parameters for channels that tagging and Feeder topology exists for them
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="requestStart"></param>
        /// <param name="requestEnd"></param>
        /// <param name="feederIDToTopologyMap"></param>
        /// <returns></returns>
        private Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> AddChTopologyFromFeederTopologyType(FENROBEXPhysicalComponent localComp, PQZDateTime requestStart, PQZDateTime requestEnd, Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederIDToTopologyMap)
        {
            // Result map from effective time to the entries produced by all three passes below.
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> dateTimeToAddedChTopologyConfContainerMap = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            if (0 < feederIDToTopologyMap.Count)
            {
                Dictionary<ConfigurationParameterBase, BaseValue> recentInsertedParameterToValue = new Dictionary<ConfigurationParameterBase, BaseValue>();
                StandardConfiguration standardConfiguration = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelTopology);
                // One electrical mapping snapshot for the whole request range is loaded and shared
                // by all three passes.
                SystemElectricalMappingByTime allFeedersAndNetworksMapping = localComp.GetElectricalConfigurationsMapping(requestStart.TicksTelroLor, requestEnd.TicksTelroLor);

                // The copy uses new lists holding the same tuples. The Build helpers remove
                // matched pairs from the copy while iterating the original lists, so the caller's
                // map is never modified.
                Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederIDToTopologyMapTemp = new Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>>();
                foreach (var feederKey in feederIDToTopologyMap)
                {
                    List<Tuple<PQZDateTime, TopologyEnum>> dateToTopologyList = new List<Tuple<PQZDateTime, TopologyEnum>>();
                    foreach (var dateToTopology in feederKey.Value)
                    {
                        dateToTopologyList.Add(new Tuple<PQZDateTime, TopologyEnum>(dateToTopology.Item1, dateToTopology.Item2));
                    }
                    feederIDToTopologyMapTemp.Add(feederKey.Key, dateToTopologyList);
                }
                // Pass one covers feeders that belong to a network and builds entries from their
                // current tags.
                foreach (KeyValuePair<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feeder in feederIDToTopologyMap)
                {
                    uint feederID = feeder.Key;
                    List<Tuple<PQZDateTime, TopologyEnum>> topologyList = feeder.Value;

                    // A feeder found in several networks is processed once per network, so its
                    // channels can receive an entry from each.
                    foreach (KeyValuePair<uint, NetworkMappingSortedByTime> network in allFeedersAndNetworksMapping.NetworkMapping)
                    {
                        FeederMappingSortedByTime tempFeederMap;
                        if (network.Value.FeederCollection.TryGetValue(feederID, out tempFeederMap))
                        {
                            BuildChTopologyFromSpecificFeederTopology(feederID, tempFeederMap, feederIDToTopologyMapTemp, topologyList, standardConfiguration, allFeedersAndNetworksMapping.ChannelToPhaseMapping, ref recentInsertedParameterToValue, ref dateTimeToAddedChTopologyConfContainerMap);
                        }
                    }
                }
                // The copy is rebuilt so that removals made in the previous pass do not carry into
                // this one.
                feederIDToTopologyMapTemp = new Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>>();
                foreach (var feederKey in feederIDToTopologyMap)
                {
                    List<Tuple<PQZDateTime, TopologyEnum>> dateToTopologyList = new List<Tuple<PQZDateTime, TopologyEnum>>();
                    foreach (var dateToTopology in feederKey.Value)
                    {
                        dateToTopologyList.Add(new Tuple<PQZDateTime, TopologyEnum>(dateToTopology.Item1, dateToTopology.Item2));
                    }
                    feederIDToTopologyMapTemp.Add(feederKey.Key, dateToTopologyList);
                }
                // Pass two covers feeders that are not attached to any network.
                foreach (KeyValuePair<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feeder in feederIDToTopologyMap)
                {
                    uint feederID = feeder.Key;
                    FeederMappingSortedByTime tempFeederMap;
                    List<Tuple<PQZDateTime, TopologyEnum>> topologyList = feeder.Value;
                    if (allFeedersAndNetworksMapping.FeedersWithoutNetworksByTime.TryGetValue(feederID, out tempFeederMap))
                    {
                        BuildChTopologyFromSpecificFeederTopology(feederID, tempFeederMap, feederIDToTopologyMapTemp, topologyList, standardConfiguration, allFeedersAndNetworksMapping.ChannelToPhaseMapping, ref recentInsertedParameterToValue, ref dateTimeToAddedChTopologyConfContainerMap);
                    }
                }

                //for network topologies we do the same thing
                feederIDToTopologyMapTemp = new Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>>();
                // Pass three builds voltage-channel entries from network mappings, again starting
                // from a fresh copy.
                foreach (var feederKey in feederIDToTopologyMap)
                {
                    List<Tuple<PQZDateTime, TopologyEnum>> dateToTopologyList = new List<Tuple<PQZDateTime, TopologyEnum>>();
                    foreach (var dateToTopology in feederKey.Value)
                    {
                        dateToTopologyList.Add(new Tuple<PQZDateTime, TopologyEnum>(dateToTopology.Item1, dateToTopology.Item2));
                    }
                    feederIDToTopologyMapTemp.Add(feederKey.Key, dateToTopologyList);
                }
                foreach (KeyValuePair<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feeder in feederIDToTopologyMap)
                {
                    uint feederID = feeder.Key;
                    List<Tuple<PQZDateTime, TopologyEnum>> topologyList = feeder.Value;

                    foreach (KeyValuePair<uint, NetworkMappingSortedByTime> network in allFeedersAndNetworksMapping.NetworkMapping)
                    {
                        FeederMappingSortedByTime tempFeederMap;
                        NetworkMappingSortedByTime tempNetworkMap = network.Value;
                        if (network.Value.FeederCollection.TryGetValue(feederID, out tempFeederMap))
                        {
                            // Only a feeder with no feeder-mapping entries in this network falls
                            // back to the network's voltage tags. A feeder handled through its
                            // current tags in pass one is therefore not tagged again here.
                            if (tempFeederMap.SortedFeederMapList == null || tempFeederMap.SortedFeederMapList.Count == 0)
                            {
                                BuildNetChTopologyFromSpecificFeederTopology(feederID, tempNetworkMap, feederIDToTopologyMapTemp, topologyList, standardConfiguration, ref dateTimeToAddedChTopologyConfContainerMap);
                            }
                        }
                    }
                }
            }
            return dateTimeToAddedChTopologyConfContainerMap;
        }

        /// <summary>
        /// Applies each (time, topology) pair of one feeder to the current-tagged channels of every
        /// feeder mapping active from that time until the next pair takes over. Entries are added
        /// to dateTimeToConfContainerMap. confToValMap is accepted but not touched.
        /// </summary>
        private void BuildChTopologyFromSpecificFeederTopology(uint feederID, FeederMappingSortedByTime feederMappingSortedByTime, Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederIDToTopologyMapTemp, List<Tuple<PQZDateTime, TopologyEnum>> dateToTopologyList,
            StandardConfiguration stdConf, Dictionary<uint, PhaseSortedByTimes> channelToPhaseMapping, ref Dictionary<ConfigurationParameterBase, BaseValue> confToValMap, ref Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> dateTimeToConfContainerMap)
        {
            // An index loop is used because the decision for a mapping needs the next pair's time.
            for (int i = 0; i < dateToTopologyList.Count; i++)
            {
                Tuple<PQZDateTime, TopologyEnum> dateToTopology = dateToTopologyList[i];
                PQZDateTime queryDatetime = dateToTopology.Item1;
                long queryTicks = dateToTopology.Item1.TicksTelroLor;
                TopologyEnum topology = dateToTopology.Item2;
                bool addedSomeThing = false;
                foreach (MappingWithTimes curMapping in feederMappingSortedByTime.SortedFeederMapList)
                {
                    // Mappings that ended at or before the pair's time are ignored.
                    if (curMapping.EndTime > queryTicks)
                    {
                        // A mapping that starts after this pair is skipped when the next pair
                        // begins at or before its start. For pairs at 100 and 200 and a mapping
                        // starting at 250, only the pair at 200 applies, while a mapping from 150
                        // to 250 gets both pairs.
                        if (queryTicks < curMapping.StartTime)
                        {
                            if (i + 1 < dateToTopologyList.Count)
                            {
                                if (dateToTopologyList[i + 1].Item1.TicksTelroLor <= curMapping.StartTime)
                                {
                                    continue;
                                }
                            }
                        }
                        ConfigurationParameterAndValueContainer confAndValContainer;
                        // Mapping must be a FeederMap here, because the loop below reads
                        // CurrentTagList from the cast result.
                        FeederMap feederMap = curMapping.Mapping as FeederMap;
                        foreach (var tagTypeToChIDs in feederMap.CurrentTagList)
                        {
                            var tagType = tagTypeToChIDs.Key;
                            // Only current tag kinds produce entries. All other tag kinds fall to
                            // the empty default case.
                            switch (tagType)
                            {
                                case TagConfigEnum.I_L:
                                case TagConfigEnum.I_LL:
                                case TagConfigEnum.I_LLL:
                                case TagConfigEnum.I_LLLN:
                                case TagConfigEnum.VariSTG_I_L:
                                case TagConfigEnum.VariSTG_I_LL:
                                case TagConfigEnum.VariSTG_I_LLL:
                                case TagConfigEnum.VariSTG_I_LLLN:
                                case TagConfigEnum.I_LN:
                                case TagConfigEnum.I_LLN:
                                case TagConfigEnum.I_LLLLN:
                                    {
                                        // The flag is set as soon as a current tag kind is
                                        // present, even when its channel list is empty.
                                        addedSomeThing = true;
                                        foreach (uint chID in tagTypeToChIDs.Value)
                                        {
                                            PQZDateTime tempDateTime = queryDatetime;
                                            PhaseSortedByTimes phaseSortedByTimes;
                                            if (channelToPhaseMapping.TryGetValue(chID, out phaseSortedByTimes))
                                            {
                                                // When the channel's first phase mapping starts
                                                // after the pair's time, the entry is dated at that
                                                // start instead. For example, a pair at 100 for a
                                                // phase history starting at 180 is dated 180. The
                                                // history's SortedList must not be empty, or First()
                                                // throws.
                                                if (queryDatetime.TicksTelroLor < phaseSortedByTimes.SortedList.First().StartTime)
                                                {
                                                    tempDateTime = new PQZDateTime(phaseSortedByTimes.SortedList.First().StartTime);
                                                }
                                            }
                                            // Entries are grouped under their effective time. A
                                            // channel matched by several mappings receives one
                                            // entry per mapping.
                                            if (!dateTimeToConfContainerMap.TryGetValue(tempDateTime, out confAndValContainer))
                                            {
                                                confAndValContainer = new ConfigurationParameterAndValueContainer();
                                                dateTimeToConfContainerMap.Add(tempDateTime, confAndValContainer);
                                            }

                                            ChannelConfiguration confParam = new ChannelConfiguration(stdConf, chID);
                                            // Here the value text is the enum's numeric byte
                                            // value, for example "1", not its member name.
                                            BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(stdConf.ParameterType, ((byte)topology).ToString());
                                            ConfigurationParameterAndValue conf = new ConfigurationParameterAndValue(confParam, confValue);
                                            confAndValContainer.Add(conf);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                    }
                }
                // Once a pair has been applied, it is removed from the copy, and the feeder key is
                // dropped when its list empties.
                if (addedSomeThing)
                {
                    if (feederIDToTopologyMapTemp.ContainsKey(feederID))
                    {
                        // List.Remove uses equality. Tuple equality compares both items, so the
                        // first pair equal to this one is removed.
                        feederIDToTopologyMapTemp[feederID].Remove(dateToTopology);
                        if (feederIDToTopologyMapTemp[feederID].Count == 0)
                        {
                            feederIDToTopologyMapTemp.Remove(feederID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Network counterpart of the feeder helper. It applies each (time, topology) pair to the
        /// voltage-tagged channels of the network mappings active in the same window, and also tags
        /// those channels with the feeder ID.
        /// </summary>
        private void BuildNetChTopologyFromSpecificFeederTopology(uint feederID, NetworkMappingSortedByTime netMappingSortedByTime, Dictionary<uint, List<Tuple<PQZDateTime, TopologyEnum>>> feederIDToTopologyMapTemp, List<Tuple<PQZDateTime, TopologyEnum>> dateToTopologyList,
            StandardConfiguration stdConf, ref Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> dateTimeToConfContainerMap)
        {
            // The ChannelFeederID descriptor is fetched once per call and used for every voltage
            // channel.
            StandardConfiguration stdConfFeederID = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelFeederID);

            for (int i = 0; i < dateToTopologyList.Count; i++)
            {
                Tuple<PQZDateTime, TopologyEnum> dateToTopology = dateToTopologyList[i];
                PQZDateTime queryDatetime = dateToTopology.Item1;
                long queryTicks = dateToTopology.Item1.TicksTelroLor;
                TopologyEnum topology = dateToTopology.Item2;
                bool addedSomeThing = false;
                // Window selection matches the feeder helper: mappings ended by the pair's time
                // are ignored, and later ones are left to the next pair when that pair starts at
                // or before them.
                foreach (MappingWithTimes curMapping in netMappingSortedByTime.SortedNetworkMapList)
                {
                    if (curMapping.EndTime > queryTicks)
                    {
                        if (queryTicks < curMapping.StartTime)
                        {
                            if (i + 1 < dateToTopologyList.Count)
                            {
                                if (dateToTopologyList[i + 1].Item1.TicksTelroLor <= curMapping.StartTime)
                                {
                                    continue;
                                }
                            }
                        }
                        ConfigurationParameterAndValueContainer confAndValContainer;
                        // Mapping must be a NetworkMap here, because VoltageTags is read from the
                        // cast result.
                        NetworkMap networkMap = curMapping.Mapping as NetworkMap;
                        foreach (var tagTypeToChIDs in networkMap.VoltageTags)
                        {
                            var tagType = tagTypeToChIDs.Key;
                            // Only the listed voltage tag kinds produce entries. All other kinds
                            // fall to the empty default case.
                            switch (tagType)
                            {
                                case TagConfigEnum.LN:
                                case TagConfigEnum.LLLN:
                                case TagConfigEnum.VariSTG_LN:
                                case TagConfigEnum.VariSTG_LLLN:
                                case TagConfigEnum.VariSTG_LLN:
                                case TagConfigEnum.VariSTG_LLLLN:
                                case TagConfigEnum.VariSTG_LLNN:
                                case TagConfigEnum.VariSTG_LLLLNN:
                                case TagConfigEnum.LNN:
                                case TagConfigEnum.LLLNN:
                                case TagConfigEnum.LLNN:
                                case TagConfigEnum.LLLLNN:
                                    {
                                        addedSomeThing = true;
                                        foreach (uint chID in tagTypeToChIDs.Value)
                                        {
                                            // There is no phase-history adjustment here, so
                                            // entries are always dated at the pair's own time.
                                            if (!dateTimeToConfContainerMap.TryGetValue(queryDatetime, out confAndValContainer))
                                            {
                                                confAndValContainer = new ConfigurationParameterAndValueContainer();
                                                dateTimeToConfContainerMap.Add(queryDatetime, confAndValContainer);
                                            }
                                            {
                                                ChannelConfiguration confParam = new ChannelConfiguration(stdConf, chID);
                                                BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(stdConf.ParameterType, topology.ToString());
                                                ConfigurationParameterAndValue conf = new ConfigurationParameterAndValue(confParam, confValue);
                                                confAndValContainer.Add(conf);
                                            }
                                            {
                                                ChannelConfiguration confParam = new ChannelConfiguration(stdConfFeederID, chID);
                                                // The feeder ID is passed as decimal text, for
                                                // example feeder 12 gives "12".
                                                BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(stdConfFeederID.ParameterType, feederID.ToString());
                                                ConfigurationParameterAndValue conf = new ConfigurationParameterAndValue(confParam, confValue);
                                                confAndValContainer.Add(conf);
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                    }
                }
                // A pair that matched a voltage tag kind is removed from the copy, exactly as in
                // the feeder helper.
                if (addedSomeThing)
                {
                    if (feederIDToTopologyMapTemp.ContainsKey(feederID))
                    {
                        feederIDToTopologyMapTemp[feederID].Remove(dateToTopology);
                        if (feederIDToTopologyMapTemp[feederID].Count == 0)
                        {
                            feederIDToTopologyMapTemp.Remove(feederID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// add configurations Enum.CHANNEL_STATE, Enum.FEEDER Type and Enum.CHANNEL_TOPOLOGY that version is 5 or higher
        /// </summary>
        /// <param name="fetchConfInfo"></param>
        /// <param name="curEnabledCh"></param>
        /// <param name="notExistTopologiesForChSet"></param>
        /// <param name="phyConSet"></param>
        /// <param name="chConf"></param>
        /// <param name="confAndVal"></param>
        /// <param name="confsAndVals"></param>
        private void AddPHYAndPQZIPTypeConf(FetchConfsInfo fetchConfInfo, HashSet<uint> curEnabledCh, HashSet<uint> notExistTopologiesForChSet, HashSet<ConfigurationParameterBase> phyConSet, ChannelConfiguration chConf, ConfigurationParameterAndValue confAndVal, ref ConfigurationParameterAndValueContainer confsAndVals)
        {
            // Appends extra entries derived from one channel parameter. Enabled channel states add
            // a default topology or a GlobalFeederType, and channel types add a remapped type
            // code. The two sets passed in are updated so that each of those extras is added at
            // most once.
            BaseValue confValue;
            ConfigurationParameterAndValue conf;
            // Only ChannelState entries for channels in curEnabledCh take this branch. The value
            // must be a FENROBEXValue<bool>, or the cast below throws.
            if (chConf.ParameterEnum == StandardConfigurationEnum.ChannelState && curEnabledCh.Contains(chConf.Channel))
            {
                if (((FENROBEXValue<bool>)confAndVal.ConfigurationValue).Value)
                {
                    // Channels 1 to 32 take this branch and higher numbers take the next one, so
                    // channel 32 gets a topology entry and channel 33 a feeder-type entry.
                    if (chConf.Channel <= 32)
                    {
                        if (notExistTopologiesForChSet.Contains(chConf.Channel))
                        {
                            // A channel still listed as lacking a topology receives the value 1.
                            // It is then removed from the set so that later calls do not add the
                            // entry again.
                            ChannelConfiguration conf278 = new ChannelConfiguration((StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelTopology), chConf.Channel);
                            confValue = ConfigurationParametersUtils.GetConfigurationValue(conf278.ParameterType, ((byte)1).ToString());
                            conf = new ConfigurationParameterAndValue(conf278, confValue);
                            confsAndVals.Add(conf);
                            notExistTopologiesForChSet.Remove(chConf.Channel);
                        }
                    }
                    if (32 < chConf.Channel)
                    {
                        StandardConfiguration standardConfigurationObj = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GlobalFeederType);
                        ChannelConfiguration chConfTemp = new ChannelConfiguration(standardConfigurationObj, chConf.Channel);
                        // A new ChannelConfiguration is created on each call, so this duplicate
                        // check depends on how ChannelConfiguration defines equality.
                        if (!phyConSet.Contains(chConfTemp))
                        {
                            // The value is the channel's own number as text, for example channel
                            // 40 gives "40". The parameter is then recorded so that it is added
                            // once.
                            BaseValue confValueTemp = ConfigurationParametersUtils.GetConfigurationValue(standardConfigurationObj.ParameterType, chConfTemp.Channel.ToString());
                            ConfigurationParameterAndValue confTemp = new ConfigurationParameterAndValue(chConfTemp, confValueTemp);
                            confsAndVals.Add(confTemp);
                            phyConSet.Add(chConfTemp);
                        }
                    }
                }
            }
            else if (chConf.ParameterEnum == StandardConfigurationEnum.CHANNEL_TYPE)
            {
                // Any source code not listed in the switch leaves the value at 0. For example,
                // source 9 becomes 4 and source 7 becomes 2.
                byte value = 0;
                switch (((FENROBEXValue<byte>)confAndVal.ConfigurationValue).Value)
                {
                    case 0://Volatge
                    case 1:
                        {
                            value = 0;
                            break;
                        }
                    case 2://Volatge RMS', 'Vrms'
                    case 9://Volatge DC
                        {
                            value = 4;
                            break;
                        }
                    case 3://Current RMS', 'Irms'
                    case 4://'Current Instantaneous'
                    case 7://Calc Current
                        {
                            value = 2;
                            break;
                        }
                    case 5://'Power Active', Watt
                    case 6://'Power Reactive', VAR
                    case 8://'Frequency'
                    case 10://'Power Active Harmonic', Watt
                    case 11://'Power Reactive Harmonic', VAR
                        {
                            value = 3;
                            break;
                        }
                }
                // The value is parsed with the ChannelFeederType parameter's type, while the new
                // pair reuses chConf, the CHANNEL_TYPE parameter, as its parameter.
                BaseValue confValue278 = ConfigurationParametersUtils.GetConfigurationValue(((StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelFeederType)).ParameterType, value.ToString());
                ConfigurationParameterAndValue conf278 = new ConfigurationParameterAndValue(chConf, confValue278);
                confsAndVals.Add(conf278);
            }
        }
        #endregion PrivateMethods

        #region OverridingMethods

        /// <summary>
        /// Walks the physical components and starts a background fetch for each one that needs
        /// binary data. A busy flag keeps overlapping calls from running a second walk.
        /// </summary>
        private void FetchBinaryDataOpp()
        {
            // If a walk is already in progress, the call returns at once without doing anything.
            if (!_currentlyFetchingBinary)
            {
                _currentlyFetchingBinary = true;
                try
                {
                    foreach (FENROBEXPhysicalComponent localComp in SolsaVelsManager.Instance.GetPhysicalComponents(false))
                    {
                        // Exceptions for one component are swallowed so that the remaining
                        // components are still visited.
                        try
                        {
                            // The stop status is checked before each component. Once the service
                            // is stopping, no further fetches start, but tasks already started
                            // keep running.
                            if (_serviceStatus == FENROBEXServiceStatusEnum.Stopping)
                            {
                                break;
                            }
                            if (IsComponentNeedToFetchBinaryData(localComp))
                            {
                                FetchBinaryData(localComp);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception outside the per-component handler ends the walk, and the
                    // finally block below still clears the flag.
                    return;
                }
                finally
                {
                    // Runs on normal completion, break and return alike, so the next call can
                    // start a new walk.
                    _currentlyFetchingBinary = false;
                }
            }
        }
        /// <summary>
        /// Marks the component as fetching and runs FetchBinaryDataTask on a task without waiting,
        /// so the component loop moves on immediately.
        /// </summary>
        private void FetchBinaryData(FENROBEXPhysicalComponent comp)
        {
            // The flag is set on the calling thread before the task starts, so it is already true
            // when this method returns.
            comp.IsComponentFetchingBinaryData = true;
            // The returned task is not kept or awaited, so exceptions raised inside
            // FetchBinaryDataTask are not observed here.
            Task.Factory.StartNew(() => FetchBinaryDataTask(comp));
        }
        #endregion OverridingMethods
    }
}
