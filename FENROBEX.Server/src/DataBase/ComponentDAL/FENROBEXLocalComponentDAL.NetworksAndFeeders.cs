/*
 * Answers channel, network, feeder, nominal and topology queries from the shared configuration
 * cache in _configurationCache, and rebuilds that cache from stored configuration. Readers cast
 * the cache to ComponentConfigurationCache, or to PhysicalConfigurationCashe for the
 * physical-channel queries, and hold _configurationCacheLock's read lock only around the cache
 * call, releasing it in finally. The two Build*Configuration methods instead take the write lock,
 * then load, clear and refill the cache, so no reader sees a half-built mapping. The compliance
 * group joins the feeder-to-network mapping with each network's nominal and each feeder's topology
 * to form measurement point records. The remaining helpers regroup or flatten collections handed
 * to them and do not touch the cache.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.License;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.License;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        ///  builds the standard measurement parameters of the digital, relay, analog and custom channels
        /// </summary>
        /// <param name="digitalInputChannels"></param>
        /// <param name="digitalOutputChannels"></param>
        /// <param name="analogInputChannels"></param>
        /// <param name="analogOuptputChannels"></param>
        /// <param name="relayChannels"></param>
        /// <param name="customChannels"></param>
        /// <param name="allChannels"></param>
        public void BuildDigitalRelayAndAnalogParameters(long stratTime, long endTime, SyncInterval sync, out Dictionary<uint, List<StandardMeasurementParameter>> digitalInputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> digitalOutputChannels, out Dictionary<uint, List<StandardMeasurementParameter>> analogInputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> analogOuptputChannels, out Dictionary<uint, List<StandardMeasurementParameter>> relayChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> customChannels, out List<uint> allChannels)
        {
            // allChannels receives every channel ID from all six groups, in this order: digital
            // inputs, digital outputs, relays, analog inputs, analog outputs, custom. A channel
            // reported in two groups is listed twice.
            allChannels = new List<uint>();
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            // Only the GetAllChannelsTypes call runs under the read lock. The loops below
            // enumerate the returned sequences after the lock has been released.
            _configurationCacheLock.EnterReadLock();
            IEnumerable<uint> otherChannels,
            digitalInputs,
            digitalOutputs,
            analogInputs,
            analogOutput,
            relay,
            customChannel;
            try
            {
                cache.GetAllChannelsTypes(stratTime, endTime,
                    out otherChannels,
                    out digitalInputs,
                    out digitalOutputs,
                    out analogInputs,
                    out analogOutput,
                    out relay,
                    out customChannel);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }

            digitalInputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Each digital input gets two parameters in this order: a DataSum with average
            // calculation and a StatusOr with none. For inputs {3, 7}, the map gets keys 3 and 7,
            // each holding [DataSum, StatusOr], and allChannels gains 3 and 7. Dictionary.Add
            // throws if the same channel comes twice in one sequence.
            foreach (uint channel in digitalInputs)
            {
                ChannelMeasurementParameter dataParam = new ChannelMeasurementParameter(channel, Group.DigitalInput, sync, CalculationBase.Singal, QuantityEnum.DataSum, AvgCalculationType.Calculate);
                ChannelMeasurementParameter statusParam = new ChannelMeasurementParameter(channel, Group.DigitalInput, sync, CalculationBase.Singal, QuantityEnum.StatusOr, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(dataParam); commonTypes.Add(statusParam);
                allChannels.Add(channel);
                digitalInputChannels.Add(channel, commonTypes);
            }

            digitalOutputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Digital outputs use the same DataSum/StatusOr pair as the inputs, tagged
            // Group.DigitalOutput.
            foreach (uint channel in digitalOutputs)
            {
                ChannelMeasurementParameter dataParam = new ChannelMeasurementParameter(channel, Group.DigitalOutput, sync, CalculationBase.Singal, QuantityEnum.DataSum, AvgCalculationType.Calculate);
                ChannelMeasurementParameter statusParam = new ChannelMeasurementParameter(channel, Group.DigitalOutput, sync, CalculationBase.Singal, QuantityEnum.StatusOr, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(dataParam); commonTypes.Add(statusParam);
                allChannels.Add(channel);
                digitalOutputChannels.Add(channel, commonTypes);
            }

            relayChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Relays get the same DataSum/StatusOr pair, tagged Group.RELAY.
            foreach (uint channel in relay)
            {
                ChannelMeasurementParameter dataParam = new ChannelMeasurementParameter(channel, Group.RELAY, sync, CalculationBase.Singal, QuantityEnum.DataSum, AvgCalculationType.Calculate);
                ChannelMeasurementParameter statusParam = new ChannelMeasurementParameter(channel, Group.RELAY, sync, CalculationBase.Singal, QuantityEnum.StatusOr, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(dataParam); commonTypes.Add(statusParam);
                allChannels.Add(channel);
                relayChannels.Add(channel, commonTypes);
            }

            analogInputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Each analog input gets three parameters in the order QAVG, QMAX, QMIN. Only QAVG has
            // AvgCalculationType.Calculate; the extremes use None.
            foreach (uint channel in analogInputs)
            {
                ChannelMeasurementParameter avgParam = new ChannelMeasurementParameter(channel, Group.Analog, sync, CalculationBase.Singal, QuantityEnum.QAVG, AvgCalculationType.Calculate);
                ChannelMeasurementParameter maxParam = new ChannelMeasurementParameter(channel, Group.Analog, sync, CalculationBase.Singal, QuantityEnum.QMAX, AvgCalculationType.None);
                ChannelMeasurementParameter minParam = new ChannelMeasurementParameter(channel, Group.Analog, sync, CalculationBase.Singal, QuantityEnum.QMIN, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(avgParam); commonTypes.Add(maxParam);
                commonTypes.Add(minParam);
                allChannels.Add(channel);
                analogInputChannels.Add(channel, commonTypes);
            }

            analogOuptputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Analog outputs repeat the QAVG/QMAX/QMIN triple under Group.AnalogOutput.
            foreach (uint channel in analogOutput)
            {
                ChannelMeasurementParameter avgParam = new ChannelMeasurementParameter(channel, Group.AnalogOutput, sync, CalculationBase.Singal, QuantityEnum.QAVG, AvgCalculationType.Calculate);
                ChannelMeasurementParameter maxParam = new ChannelMeasurementParameter(channel, Group.AnalogOutput, sync, CalculationBase.Singal, QuantityEnum.QMAX, AvgCalculationType.None);
                ChannelMeasurementParameter minParam = new ChannelMeasurementParameter(channel, Group.AnalogOutput, sync, CalculationBase.Singal, QuantityEnum.QMIN, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(avgParam); commonTypes.Add(maxParam);
                commonTypes.Add(minParam);
                allChannels.Add(channel);
                analogOuptputChannels.Add(channel, commonTypes);
            }

            customChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            // Custom channels repeat the QAVG/QMAX/QMIN triple under Group.CUSTOM.
            foreach (uint channel in customChannel)
            {
                ChannelMeasurementParameter avgParam = new ChannelMeasurementParameter(channel, Group.CUSTOM, sync, CalculationBase.Singal, QuantityEnum.QAVG, AvgCalculationType.Calculate);
                ChannelMeasurementParameter maxParam = new ChannelMeasurementParameter(channel, Group.CUSTOM, sync, CalculationBase.Singal, QuantityEnum.QMAX, AvgCalculationType.None);
                ChannelMeasurementParameter minParam = new ChannelMeasurementParameter(channel, Group.CUSTOM, sync, CalculationBase.Singal, QuantityEnum.QMIN, AvgCalculationType.None);

                List<StandardMeasurementParameter> commonTypes = new List<StandardMeasurementParameter>();
                commonTypes.Add(avgParam); commonTypes.Add(maxParam);
                commonTypes.Add(minParam);
                allChannels.Add(channel);
                customChannels.Add(channel, commonTypes);
            }
        }

        /// <summary>
        /// Builds the collection of topologies sorted to list of their feeder IDs
        /// </summary>
        /// <param name="feederToTopologyMap"></param>
        /// <returns></returns>
        public Dictionary<TopologyEnum, List<uint>> BuildTopologyToFeederCollection(Dictionary<uint, TopologyEnum> feederToTopologyMap)
        {
            // Inverts the feeder-to-topology map. With topologies X and Y, {1:X, 2:Y, 3:X} becomes
            // {X:[1,3], Y:[2]}. The feeder order inside each list follows the input dictionary's
            // enumeration, and empty input gives an empty map.
            Dictionary<TopologyEnum, List<uint>> retTopologyToFeederMap = new Dictionary<TopologyEnum, List<uint>>();
            List<uint> feederList;
            foreach (var keyValuePair in feederToTopologyMap)
            {
                uint feederID = keyValuePair.Key;
                TopologyEnum topology = keyValuePair.Value;
                // The list is created and registered the first time a topology appears, so each
                // topology is a key only once. Later feeders append to that same list.
                if (!retTopologyToFeederMap.TryGetValue(topology, out feederList))
                {
                    feederList = new List<uint>();
                    retTopologyToFeederMap.Add(topology, feederList);
                }
                feederList.Add(feederID);
            }

            return retTopologyToFeederMap;
        }

        /// <summary>
        /// Builds the collection of the mapped feeders and the networks without feeders
        /// </summary>
        /// <param name="feederToNetwork"></param>
        /// <param name="networkWithoutFeederList"></param>
        /// <returns></returns>
        public HashSet<uint> BuildNetworkCollection(Dictionary<uint, uint> feederToNetwork, List<uint> networkWithoutFeederList)
        {
            // The set holds the keys of feederToNetwork, which are feeder IDs, together with the
            // IDs in networkWithoutFeederList. The HashSet removes repeats: {10→1, 11→1} with [2,
            // 10] gives {10, 11, 2}.
            HashSet<uint> outOfTimeNetworkSet = new HashSet<uint>();
            foreach (var keyValuePair in feederToNetwork)
                outOfTimeNetworkSet.Add(keyValuePair.Key);

            foreach (uint networkID in networkWithoutFeederList)
                outOfTimeNetworkSet.Add(networkID);

            return outOfTimeNetworkSet;
        }

        /// <summary>
        /// inner method that gets nominal between voltage and current configs
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public float GetNominalForParameter(MeasurementParameterBase param)
        {
            // Looks up the nominal over the full tick range 0 to long.MaxValue. The boolean result
            // of TryGetNominalConfig is not checked, so the value returned is whatever the cache
            // wrote to the out parameter.
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                float nominal;
                cache.TryGetNominalConfig(param, 0, long.MaxValue, out nominal);

                return nominal;
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the license's DatabaseSizeInMonthsOfContinueReading when LimitDatabaseSizeByTime
        /// is true, and -1 otherwise. For example, a limit of 12 months returns 12.
        /// </summary>
        public int DBLicenseLimitByDuration()
        {
            FENROBEXServerLicense license = FENROBEXLicenseManager.Instance.GetServerLicense();
            return license.LimitDatabaseSizeByTime == true ? license.DatabaseSizeInMonthsOfContinueReading : -1;
        }

        #region Compliance
        /// <summary>
        /// Produces one compliance record per feeder in the latest electrical mapping, pairing the
        /// feeder with its network, that network's most-updated nominal and the feeder's converted
        /// topology. Feeders whose network has no nominal are left out.
        /// </summary>
        public List<ComplianceMsrPointData> GetMostUpdatedMeasurementPoints()
        {
            uint measurementPointID = 1;
            TopologyEnum topology = TopologyEnum.Unknown;
            ComplianceMsrPointData msrPoint;
            List<ComplianceMsrPointData> retVal = new List<ComplianceMsrPointData>();
            Dictionary<uint, ChannelTypeEnum> feederToTypeMap = null;
            Dictionary<uint, uint> feederToNetwork = null;
            Dictionary<uint, TopologyEnum> feederToTopology = null;
            List<uint> feedList, networkListNoFeeder;
            Dictionary<uint, TagConfigEnum> channelToElectricalTag;
            Dictionary<uint, string> namesDic, currentChannelToSphereMap;
            HashSet<uint> currentGeneratedChannels;

            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            // Like the other readers here, the cache is read under _configurationCacheLock.
            _configurationCacheLock.EnterReadLock();
            try
            {
            // Of the nine outputs, only feederToNetwork and feederToTopology are used below.
            // Everything runs under the read lock because TryGetMostUpdatedNominalConfigOfNetwork
            // is also a cache call.
            cache.GetLastElectricalMappingForMeasurmentParameters(out namesDic, out feederToTypeMap, out feederToNetwork,
                out feederToTopology, out networkListNoFeeder, out feedList, out channelToElectricalTag,
                out currentChannelToSphereMap, out currentGeneratedChannels);

            foreach (var kvp in feederToNetwork)
            {
                uint feederID = kvp.Key;
                uint networkID = kvp.Value;

                double nominal;
                // The indexer throws KeyNotFoundException when a mapped feeder has no topology
                // entry. The exception leaves the method, and the finally still releases the lock.
                var toPol = feederToTopology[feederID];
                topology = PQZTopologyToComplianceTopology(toPol);
                // The topology is converted before the nominal check, so a skipped feeder still
                // went through the conversion.
                if (!cache.TryGetMostUpdatedNominalConfigOfNetwork(networkID, feederID, out nominal))
                    continue;

                msrPoint = new ComplianceMsrPointData(measurementPointID, feederID, networkID, nominal, topology);

                retVal.Add(msrPoint);
            }
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }

            return retVal;
        }

        /// <summary>
        /// get the network nominal of network and feeder at startTime - endTime
        /// </summary>
        /// <param name="networkID"></param>
        /// <param name="feederID"></param>
        /// <param name="startTimeTicks"></param>
        /// <param name="endTimeTicks"></param>
        /// <param name="networkNominal"></param>
        /// <returns></returns>
        public bool TryGetNetworkNominalOfNetworkInTimeStamp(uint networkID, uint feederID, long startTimeTicks, long endTimeTicks, out double networkNominal, bool isPreferLineToLine)
        {
            // networkNominal stays NaN on every false path. The cast and the cache call sit inside
            // the try, so any exception they raise also ends in false.
            networkNominal = double.NaN;
            try
            {
                List<ConfigurationValueAndTimes<BaseValue>> nominalConfigsByTime;
                // Fails when the cache finds no nominal configurations for this network and feeder
                // in the range, or when the list it returns is empty. isPreferLineToLine is passed
                // through to the cache unchanged.
                if (!(_configurationCache as ComponentConfigurationCache).TryGetNominalConfigurationsByTime(startTimeTicks, endTimeTicks,
                    networkID, feederID, out nominalConfigsByTime, isPreferLineToLine))
                    return false;
                if (nominalConfigsByTime.Count == 0)
                    return false;
                // Only the first configuration in the range is used. If its value is not a
                // FENROBEXValue<double>, the cast yields null, the next line throws, and the catch
                // turns that into false.
                var nominalValueFENROBEX = nominalConfigsByTime.First().Value as FENROBEXValue<double>;
                networkNominal = nominalValueFENROBEX.Value;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// get the compliance topology of the feeder at startTime - endTime: the topology the
        /// feeder had first in the range.
        /// </summary>
        public bool TryGetTopologyOfFeederInTimeStamp(uint feederID, long startTimeTicks, long endTimeTicks, out TopologyEnum complianceTopologyType)
        {
            // complianceTopologyType stays Unknown on failure. First() on an empty list throws
            // InvalidOperationException, which the catch turns into false, and the finally
            // releases the read lock on every path.
            complianceTopologyType = TopologyEnum.Unknown;
            _configurationCacheLock.EnterReadLock();
            try
            {
                List<FENROBEX.Data.Configurations.ElectricalMapping.TopologyAndStartEndTime> topologies;
                if (!(_configurationCache as ComponentConfigurationCache).TryGetTopologiesAccordingToFeederIDByTime(feederID, startTimeTicks, endTimeTicks, out topologies))
                    return false;
                // Only the earliest topology entry in the range is used, converted through
                // PQZTopologyToComplianceTopology.
                complianceTopologyType = PQZTopologyToComplianceTopology(topologies.First().Topology);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }

            return true;
        }

        /// <summary>
        /// get the network nominal of network and feeder and the compliance topology of the feeder
        /// at startTime - endTime; false when either is missing.
        /// </summary>
        public bool TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(uint networkID, uint feederID, long startTimeTicks, long endTimeTicks, out double networkNominal, out TopologyEnum complianceTopologyType, bool isPreferLineToLine)
        {
            // The && short-circuits: when the nominal lookup fails, the topology lookup is skipped
            // and complianceTopologyType stays Unknown. When the nominal succeeds but the topology
            // fails, the result is false even though networkNominal already holds the found value.
            complianceTopologyType = TopologyEnum.Unknown;
            return TryGetNetworkNominalOfNetworkInTimeStamp(networkID, feederID, startTimeTicks, endTimeTicks, out networkNominal, isPreferLineToLine)
                && TryGetTopologyOfFeederInTimeStamp(feederID, startTimeTicks, endTimeTicks, out complianceTopologyType);
        }

        /// <summary>
        /// get the network ids of feeder at startTime - endTime
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="networksAndTimes"></param>
        /// <returns></returns>
        public bool GetNetworkIDOfFeederByTime(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> networksAndTimes)
        {
            // The empty list is replaced by the out argument of the cache call, so the caller
            // receives what the cache assigned.
            networksAndTimes = new List<IDAndStartEndTimes>();

            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetNetworkIDOfFeeder(feederID, startTime, endTime, out networksAndTimes);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// get the last network id of feeder 
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="networkID"></param>
        /// <returns></returns>
        public bool GetNetworkIdOfFeederMostUpdated(uint feederID, out uint networkID)
        {
            // Delegates to the cache under the read lock. Both the boolean result and networkID
            // come straight from the cache.
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetNetworkIdOfFeederMostUpdated(feederID, out networkID);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Wraps the same cache call as GetLastNetworkForFeeder below, but hands the result back
        /// through an out parameter instead of a return value.
        /// </summary>
        public void GetLastNetworkIdOfFeeder(uint feederID, long startTime, long endTime, out uint networkID)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                networkID = cache.GetLastNetworkForFeeder(startTime, endTime, feederID);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Produces an XML string of the feeder-to-network map for the range, with each feeder's
        /// name. Only the mapping fetch runs under the lock; the name lookups run after it is
        /// released.
        /// </summary>
        public void GetFeedersToNetworksOfElectricalMappingByTime(long startTime, long endTime, out string feeedersNamesXML)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            Dictionary<uint, uint> feedersToNetworkMap;
            try
            {
                // The mapping returned reflects the requested range.
                cache.GetElectricalMappingFeederToNetwork(startTime, endTime, out feedersToNetworkMap);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
            Dictionary<uint, string> feedersNames = new Dictionary<uint, string>();
            foreach (uint feederID in feedersToNetworkMap.Keys)
            {
                // Asks for the last stored FeederName configuration of this feeder under
                // FENROBEXType.All.
                NetworkFeederConfiguration conf = new NetworkFeederConfiguration(StandardConfigurationEnum.FeederName, FENROBEXType.All, feederID, false);
                string feederName;
                // A feeder with no stored name falls back to its decimal ID, so feeder 17 is
                // written as "17".
                if (!TryGetLastConfiguration<string>(conf, out feederName))
                    feederName = feederID.ToString();

                feedersNames[feederID] = feederName;
            }

            // The XML is built from the mapping and the filled-in names, so every feeder key in
            // the mapping has a name entry.
            feeedersNamesXML = XMLSystemElectricalMappingUtils.WriteToXMLString(feedersToNetworkMap, feedersNames, true);
        }

        /// <summary>
        /// Returns the cache's last network for the feeder within the range, read under the read
        /// lock.
        /// </summary>
        public uint GetLastNetworkForFeeder(long startTime, long endTime, uint feederID)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetLastNetworkForFeeder(startTime, endTime, feederID);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The out dictionary is assigned by the cache call inside the try.
        /// </summary>
        public void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                cache.GetElectricalMappingFeederToNetwork(startTime, endTime, out feederToNetwork);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }
        #endregion Compliance

        /// <summary>
        /// Return frequency Nominal (0 returned if it is longer or has more channels than the given times
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="freqStartTime"></param>
        /// <param name="freqEndTime"></param>
        /// <returns></returns>
        public uint GetFrequncyChannelTypeByTime(long startTime, long endTime, out long freqStartTime, out long freqEndTime)
        {
            // Returns the cache's frequency channel type for the range, together with the start
            // and end times the cache reports through the out parameters.
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetFrequncyChannelTypeByTime(startTime, endTime, out freqStartTime, out freqEndTime);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns, for one channel type, the per-channel configurations sorted by time within the
        /// range, as produced by the cache.
        /// </summary>
        public void GetChannelTypeByTime(ChannelTypeEnum channelType, long startTime, long endTime, out Dictionary<uint, FENROBEX.Data.Configurations.ElectricalMapping.ByID.IDConfigurationsSortedByTime<BaseValue>> res)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                cache.GetChannelsofTypeByTime(channelType, startTime, endTime, out res);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the cache's map from each electrical channel to its type within the range.
        /// </summary>
        public Dictionary<uint, ChannelTypeEnum> GetAllElectricalChannelTypeByTime(long startTime, long endTime)
        {
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.GetAllElectricalChannelTypeByTime(startTime, endTime);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Get current nominal config from cache.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="feederID"></param>
        /// <param name="nominalConfigsByTime"></param>
        /// <returns></returns>
        public bool GetCurrentNominal(long startTime, long endTime, uint feederID, out List<ConfigurationValueAndTimes<BaseValue>> nominalConfigsByTime)
        {
            // Returns the cache's nominal current configurations for the feeder within the range,
            // along with the cache's success flag.
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.TryGetNominalCurrentConfigurationsByTime(startTime, endTime, feederID, out nominalConfigsByTime);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        public bool IsPhyscialChannel(uint channel)
        {
            // The as cast yields null when the cache is not a PhysicalConfigurationCashe. The next
            // call would then throw NullReferenceException, and the lock is still released by the
            // finally.
            PhysicalConfigurationCashe cache = _configurationCache as PhysicalConfigurationCashe;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cache.IsPhysicalChannel(channel);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        public IEnumerable<uint> GetAllPhysicalChannels()
        {
            PhysicalConfigurationCashe cache = _configurationCache as PhysicalConfigurationCashe;
            _configurationCacheLock.EnterReadLock();
            try
            {
                // Returns whatever sequence the cache hands back; it is read by the caller after
                // the lock has been released.
                return cache.GetAllPhysicalChannels();
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        public IEnumerable<uint> GetAllPhysicalChannels(long startTime, long endTime)
        {
            PhysicalConfigurationCashe cache = _configurationCache as PhysicalConfigurationCashe;
            _configurationCacheLock.EnterReadLock();
            try
            {
                // Unlike the overload without times, a cache that is not a
                // PhysicalConfigurationCashe yields an empty list here instead of an exception.
                if (cache != null)
                {
                    return cache.GetPhysicalChannelsByTime(startTime, endTime);
                }
                else
                {
                    return new List<uint>();
                }
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        public void BuildChannelConfiguration()
        {
            // The write lock shuts out every reader for the whole load, clear and rebuild. Loading
            // comes before ClearChannelMapping, so if GetAllChannelConfiguration throws, the
            // existing mapping is left untouched.
            _configurationCacheLock.EnterWriteLock();
            try
            {
                ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
                List<ConfigurationParamAndValueAndTime> configList = GetAllChannelConfiguration();
                cache.ClearChannelMapping();
                cache.BuildChannelConfigurationAndElectricalMapping(configList);
            }
            finally
            {
                _configurationCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// get all of the feeder as network 
        /// </summary>
        public void BuildNetworkFeederConfiguration()
        {
            // Loads the network rows (true) and then the feeder rows (false) before clearing
            // anything, so a failed load leaves the cache as it was. Networks are then replayed
            // into the cache before feeders, each row at its start time.
            _configurationCacheLock.EnterWriteLock();
            try
            {
                ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
                List<ConfigurationParamAndValueAndTime> networkConfigList = GetAllNetworkOrFeederConfiguration(true);
                List<ConfigurationParamAndValueAndTime> FeederConfigList = GetAllNetworkOrFeederConfiguration(false);
                cache.ClearFeederConfigurations();
                cache.ClearNetworkConfigurations();

                for (int i = 0; i < networkConfigList.Count; ++i)
                {
                    var item = networkConfigList[i];

                    var time = item.ConfigValueAndTimes;
                    var conf = item.ConfigParameterBase as NetworkFeederConfiguration;
                    try
                    {
                        // Each row is set on its own. A row whose parameter is not a
                        // NetworkFeederConfiguration, whose value is not a BaseValue, or which the
                        // cache rejects is caught and skipped, and the rest of the rows continue.
                        cache.SetConfiguration(conf, (BaseValue)time.Value, (long)time.StartTime);
                    }
                    catch { }
                }

                for (int i = 0; i < FeederConfigList.Count; ++i)
                {
                    var item = FeederConfigList[i];

                    var time = item.ConfigValueAndTimes;
                    var conf = item.ConfigParameterBase as NetworkFeederConfiguration;
                    try
                    {
                        // Feeder rows get the same per-row catch as the network rows, after all
                        // networks have been set.
                        cache.SetConfiguration(conf, (BaseValue)time.Value, (long)time.StartTime);
                    }
                    catch { }
                }
            }
            finally
            {
                _configurationCacheLock.ExitWriteLock();
            }
        }


        public HashSet<Guid> GetComponentsThatComposeChannels()
        {
            // Like the other readers here, this cache call is made under _configurationCacheLock.
            ComponentConfigurationCache cache = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                // The set of component GUIDs comes straight from the cache.
                return cache.GetComponentsThatComposeTheChannels();
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        protected List<FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.ParameterKeywordsAndFetchingMethod> GetParametersKeywords(List<FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.ParametersGroupData> parametersGroups)
        {
            List<FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.ParameterKeywordsAndFetchingMethod> retVal = new List<FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.ParameterKeywordsAndFetchingMethod>();
            // A null or empty group list returns an empty list. Otherwise the keywords of each
            // group are appended in group order, with no removal of duplicates.
            if (parametersGroups != null && parametersGroups.Count > 0)
            {
                foreach (FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.ParametersGroupData paramData in parametersGroups)
                    retVal.AddRange(GetParamsKeywordsFromGroup(paramData));
            }

            return retVal;
        }

        /// <summary>
        /// return true if the type is feeder. return false if the type is network
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static bool CheckChannelTypeIsNetwrokOrFeeder(BaseValue value)
        {
            // The stored channel type is held as a byte value, so it is unboxed as FENROBEXValue<byte>
            // before being cast to ChannelTypeEnum. The four feeder variants, line-to-line and
            // line-to-neutral in both plain and Real form, count as feeder, and every other type
            // counts as network.
            ChannelTypeEnum type = (ChannelTypeEnum)(value as FENROBEXValue<byte>).Value;
            if ((type == ChannelTypeEnum.LL_Feeder) || (type == ChannelTypeEnum.LN_Feeder)
                || (type == ChannelTypeEnum.RealLL_Feeder) || (type == ChannelTypeEnum.RealLN_Feeder))
            {
                return true;
            }
            return false;
        }
    }
}
