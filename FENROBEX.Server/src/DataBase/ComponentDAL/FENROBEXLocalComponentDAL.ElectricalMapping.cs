/*
 * Reads electrical mapping and channel lists from the shared configuration cache and, in the
 * overloads that produce XML, looks up the last stored name of each feeder and network before
 * writing everything into one XML string. Every cache access follows the same pattern: cast
 * _configurationCache to the expected cache type, enter the read lock of _configurationCacheLock,
 * call the cache, and release the lock in a finally block so an exception from the cache does not
 * leave it held. The time-range methods pass startTime and endTime to the cache, while the "last"
 * methods ask it for the latest mapping without a time. BuildNotElectricalChannelParameters turns
 * the cache's per-category channel lists into parameter name strings and adds them to a set the
 * caller supplies.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    #region Using Directive

    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.Utilities;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Server.DataBase.Data;
    using FENROBEX.Server.DataBase.DAL;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    #endregion

    /// <summary>
    /// Component DAL class.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region Mapping

        /// <summary>
        /// Gets the electrical mapping in time range.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="elrctricalChannels">The elrctrical channels.</param>
        /// <param name="feederToNetwork">The feeder to network.</param>
        /// <param name="feederToTopology">The feeder to topology.</param>
        /// <param name="networkToFeederAndFeedersWithoutNetXMLMapping">The network to feeder and feeders without net XML mapping.</param>
        /// <param name="feedersNotEmpty">The feeders not empty.</param>
        /// <param name="feedersWithoutNetwork">The feeders without network.</param>
        public void GetElectricalMappingInTimeRange(long startTime, long endTime, out Dictionary<uint, ChannelTypeEnum> elrctricalChannels, out Dictionary<uint, uint> feederToNetwork, 
            out Dictionary<uint, TopologyEnum> feederToTopology, out string networkToFeederAndFeedersWithoutNetXMLMapping,out List<uint> feedersNotEmpty,out List<uint> feedersWithoutNetwork)
        {
            // Created here and filled from channelTypes only after the lock is released, so the
            // caller receives a dictionary that is a separate instance from channelTypes.
            elrctricalChannels = new Dictionary<uint, ChannelTypeEnum>();
            Dictionary<uint, ChannelTypeEnum> channelTypes;
            Dictionary<uint, TagConfigEnum> channelTags;
            Dictionary<uint, string> networkIdToNetworkName,feederIdToFeederName;
            HashSet<uint> parentsAndBuses;
            // The method needs _configurationCache to be a ComponentConfigurationCache; with any
            // other type the as cast yields null, the call inside the try throws
            // NullReferenceException, and the finally still releases the lock.
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            // A read lock lets other readers run at the same time but keeps a writer out, so the
            // cache cannot change while all of the out values are being read in one call.
            _configurationCacheLock.EnterReadLock();
            try
            {
                // This single cache call fills every collection the method uses; feederToNetwork,
                // feederToTopology, feedersNotEmpty and feedersWithoutNetwork are passed on to the
                // caller unchanged.
                cachedConfig.GetElectricalMappingForMeasurmentParameters(startTime, endTime, out channelTypes, out feederToNetwork, out feederToTopology, out feedersNotEmpty, out feedersWithoutNetwork, out channelTags, out networkIdToNetworkName, out feederIdToFeederName, out parentsAndBuses);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
            

            // Name lookups run after the lock is released, so TryGetLastConfiguration is never
            // called while the cache read lock is held.
            Dictionary<uint, string> networkIdToLastNetworkName = new Dictionary<uint, string>();
            Dictionary<uint, string> feederIdToLastFeederName = new Dictionary<uint, string>();
            foreach (KeyValuePair<uint, uint> currFeeder2Net in feederToNetwork)
            {
                // The feeder lookup uses the feeder id with false as the last argument; the
                // network lookup below uses the network id with true, and that flag is the only
                // difference between the two requests for the same NetworkFeederName setting.
                NetworkFeederConfiguration netFeederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, currFeeder2Net.Key, false);
                string lastFeederName;
                if (!TryGetLastConfiguration(netFeederConfiguration, out lastFeederName))
                {
                    // When no stored name is found, the feeder id is used as a fallback, for
                    // example feeder 7 becomes "Feeder 7".
                    lastFeederName = "Feeder " + currFeeder2Net.Key.ToString();
                }
                // The indexer is used instead of Add, so if the same id is written again by the
                // loop over feeders without a network, the entry is overwritten rather than
                // throwing.
                feederIdToLastFeederName[currFeeder2Net.Key] = lastFeederName;

                // Several feeders can share one network, so each network is looked up only once;
                // for example, if feeders 3 and 4 both map to network 10, only the first of them
                // triggers a lookup for 10.
                if (!networkIdToLastNetworkName.ContainsKey(currFeeder2Net.Value))
                {            
                    NetworkFeederConfiguration networkConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, currFeeder2Net.Value, true);
                    string lastNetworkName;
                    if (!TryGetLastConfiguration(networkConfiguration, out lastNetworkName))
                    {
                        // The fallback uses the same "Feeder " prefix with the network id, for
                        // example network 10 becomes "Feeder 10".
                        lastNetworkName = "Feeder " + currFeeder2Net.Value.ToString();
                    }
                    networkIdToLastNetworkName[currFeeder2Net.Value] = lastNetworkName;
                }
            }


            // Feeders that are not keys in feederToNetwork still need a display name for the XML.
            // They get a feeder lookup only, with the same fallback text.
            foreach (uint feederWithoutNetwork in feedersWithoutNetwork)
            {
                NetworkFeederConfiguration netFeederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, feederWithoutNetwork, false);
                string lastFeederName;
                if (!TryGetLastConfiguration(netFeederConfiguration, out lastFeederName))
                {
                    lastFeederName = "Feeder " + feederWithoutNetwork.ToString();
                }
                feederIdToLastFeederName[feederWithoutNetwork] = lastFeederName;
            }

            // Copies every channel type without filtering, unlike the shorter overloads below. Add
            // cannot hit a duplicate key here because the keys come from another dictionary.
            foreach (KeyValuePair<uint, ChannelTypeEnum> currType in channelTypes)
            {
                elrctricalChannels.Add(currType.Key, currType.Value);
            }


            // The XML combines the cache's names (networkIdToNetworkName, feederIdToFeederName)
            // with the last-configured names resolved above. The final argument is true in both
            // XML-producing methods.
            networkToFeederAndFeedersWithoutNetXMLMapping = XMLSystemElectricalMappingUtils.
                WriteToXMLString(networkIdToNetworkName, elrctricalChannels, feederToTopology, feederToNetwork, feedersWithoutNetwork, channelTags, networkIdToLastNetworkName, 
                feederIdToLastFeederName, feederIdToFeederName, parentsAndBuses, true);
        }



        /// <summary>
        /// Gets the last electrical mapping.
        /// </summary>
        /// <param name="electricalChannels">The electrical channels.</param>
        /// <param name="feederToNetwork">The feeder to network.</param>
        /// <param name="feederToTopology">The feeder to topology.</param>
        /// <param name="networkToFeederAndFeedersWithoutNetXMLMapping">The network to feeder and feeders without net XML mapping.</param>
        /// <param name="feedersNotEmpty">The feeders not empty.</param>
        /// <param name="feedersWithoutNetwork">The feeders without network.</param>
        public void GetLastElectricalMapping(out Dictionary<uint, ChannelTypeEnum> electricalChannels, out Dictionary<uint, uint> feederToNetwork,
            out Dictionary<uint, TopologyEnum> feederToTopology, out string networkToFeederAndFeedersWithoutNetXMLMapping,out List<uint> feedersNotEmpty,out List<uint> feedersWithoutNetwork)
        {
            // Follows the same steps as the time-range overload but reads the latest mapping. The
            // fallback names are the bare ids, without the "Feeder " prefix.
            electricalChannels = new Dictionary<uint, ChannelTypeEnum>();
            Dictionary<uint, ChannelTypeEnum> channelTypes;
            Dictionary<uint, TagConfigEnum> channelTags;
            Dictionary<uint, string> networkIdToNetworkName, feederIdToFeederName;
            HashSet<uint> parentsAndBuses;
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                // No time arguments are passed. The out parameters come in a different order from
                // the time-range cache call, with networkIdToNetworkName first.
                cachedConfig.GetLastElectricalMappingForMeasurmentParameters(out networkIdToNetworkName, out channelTypes, out feederToNetwork, out
                    feederToTopology,out feedersNotEmpty,out feedersWithoutNetwork, out channelTags, out feederIdToFeederName, out parentsAndBuses);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }


            Dictionary<uint, string> networkIdToLastNetworkName = new Dictionary<uint, string>();
            Dictionary<uint, string> feederIdToLastFeederName = new Dictionary<uint, string>();
            foreach (KeyValuePair<uint, uint> currFeeder2Net in feederToNetwork)
            {
                NetworkFeederConfiguration netFeederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, currFeeder2Net.Key, false);
                string lastFeederName;
                if (!TryGetLastConfiguration(netFeederConfiguration, out lastFeederName))
                {
                    // The fallback here is just the id text, so feeder 7 with no stored name
                    // becomes "7", not "Feeder 7".
                    lastFeederName = currFeeder2Net.Key.ToString();
                }
                feederIdToLastFeederName[currFeeder2Net.Key] = lastFeederName;

                if (!networkIdToLastNetworkName.ContainsKey(currFeeder2Net.Value))
                {               
                    NetworkFeederConfiguration networkConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, currFeeder2Net.Value, true);
                    string lastNetworkName;
                    if (!TryGetLastConfiguration(networkConfiguration, out lastNetworkName))
                    {
                        // A network with no stored name is likewise named by its bare id, for
                        // example "10".
                        lastNetworkName = currFeeder2Net.Value.ToString();
                    }
                    networkIdToLastNetworkName[currFeeder2Net.Value] = lastNetworkName;
                }
            }


            foreach (uint feederWithoutNetwork in feedersWithoutNetwork)
            {
                NetworkFeederConfiguration netFeederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, feederWithoutNetwork, false);
                string lastFeederName;
                if (!TryGetLastConfiguration(netFeederConfiguration, out lastFeederName))
                {
                    // Feeders without a network use the same bare-id fallback as those with one.
                    lastFeederName = feederWithoutNetwork.ToString();
                }
                feederIdToLastFeederName[feederWithoutNetwork] = lastFeederName;
            }

           


            foreach (KeyValuePair<uint, ChannelTypeEnum> currType in channelTypes)
            {
                electricalChannels.Add(currType.Key, currType.Value);
            }

            // Receives the same kinds of inputs as the time-range method, so both produce XML of
            // the same form for different configuration snapshots.
            networkToFeederAndFeedersWithoutNetXMLMapping = XMLSystemElectricalMappingUtils.
                WriteToXMLString(networkIdToNetworkName, electricalChannels, feederToTopology, feederToNetwork, feedersWithoutNetwork, channelTags, networkIdToLastNetworkName,
                feederIdToLastFeederName, feederIdToFeederName, parentsAndBuses,true);
        }

        /// <summary>
        /// This overload gets the same cache data as the XML version but skips name resolution and
        /// XML. It also returns only the electrical channel types, not every type.
        /// </summary>
        public void GetElectricalMappingInTimeRange(long startTime, long endTime, out Dictionary<uint, ChannelTypeEnum> elrctricalChannels, out Dictionary<uint, uint> feederToNetwork,
        out Dictionary<uint, TopologyEnum> feederToTopology, out List<uint> feedersWithoutNetwork, out List<uint> feedersNotEmpty)
        {
            elrctricalChannels = new Dictionary<uint, ChannelTypeEnum>();
            Dictionary<uint, ChannelTypeEnum> channelTypes;
            Dictionary<uint, TagConfigEnum> channelTags;
            Dictionary<uint, string> networkIdToNetworkName, feederIdToFeederName;
            HashSet<uint> parentsAndBuses;
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                cachedConfig.GetElectricalMappingForMeasurmentParameters(startTime, endTime, out channelTypes, out feederToNetwork, out feederToTopology, out feedersNotEmpty, out feedersWithoutNetwork, out channelTags, out networkIdToNetworkName, out feederIdToFeederName, out parentsAndBuses);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }


            // Only current, voltage and voltage-or-current channels are copied. Any other type
            // from the cache, such as ENERGY_SMI, is left out of elrctricalChannels.
            foreach (KeyValuePair<uint, ChannelTypeEnum> currType in channelTypes)
            {
                if (currType.Value == ChannelTypeEnum.ElectricalCurrent || currType.Value == ChannelTypeEnum.ElectricalVoltage || currType.Value == ChannelTypeEnum.ElectricalVoltageOrCurrent)
                {
                    elrctricalChannels.Add(currType.Key, currType.Value);
                }
            }
        }

        /// <summary>
        /// Counterpart of the filtering overload for the latest mapping. Note the parameter order:
        /// feederToTopology comes before feederToNetwork, unlike the public methods.
        /// </summary>
        private void GetLastElectricalMapping(out Dictionary<uint, ChannelTypeEnum> electricalChannels, out Dictionary<uint, TopologyEnum> feederToTopology, out Dictionary<uint, uint> feederToNetwork,out List<uint> feedersWithoutNetworkList,out List<uint> feedersNotEmpty)
        {
            electricalChannels = new Dictionary<uint, ChannelTypeEnum>();
            Dictionary<uint, ChannelTypeEnum> channelTypes;
            Dictionary<uint, TagConfigEnum> channelTags;
            Dictionary<uint, string> networkIdToNetworkName, feederIdToFeederName;
            HashSet<uint> parentsAndBuses;
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
           _configurationCacheLock.EnterReadLock();
            try
            {
                cachedConfig.GetLastElectricalMappingForMeasurmentParameters(out networkIdToNetworkName, out channelTypes, out feederToNetwork, out
                   feederToTopology, out feedersNotEmpty, out feedersWithoutNetworkList, out channelTags, out feederIdToFeederName, out parentsAndBuses);

            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }


            foreach (KeyValuePair<uint, ChannelTypeEnum> currType in channelTypes)
            {
                // Applies the same three-type filter as the time-range version, with the
                // comparisons in a different order; the result is the same.
                if (currType.Value == ChannelTypeEnum.ElectricalCurrent || currType.Value == ChannelTypeEnum.ElectricalVoltageOrCurrent ||currType.Value ==ChannelTypeEnum.ElectricalVoltage)
                {
                    electricalChannels.Add(currType.Key, currType.Value);
                }
            }
        }


        /// <summary>
        /// Gets the voltage current channels for stage1.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <returns>HashSet{System.UInt32}.</returns>
        public HashSet<uint> GetVoltageCurrentChannelsForStage1(long startTime, long endTime)
        {
            // The lock is held only for the cache call. The set the cache returns is handed to the
            // caller as is.
            HashSet<uint> voltCurrentChannels;

            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                voltCurrentChannels = cachedConfig.GetVoltageCurrentChannelsForStage1(startTime, endTime);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
            return voltCurrentChannels;
        }


        /// <summary>
        /// Gets the physical channels by type most updated
        /// </summary>
        public IEnumerable<uint> GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum channelType)
        {
            // This method reads the cache as a PhysicalConfigurationCashe, not a
            // ComponentConfigurationCache, so it depends on the cache being that type.
            PhysicalConfigurationCashe cachedConfig = _configurationCache as PhysicalConfigurationCashe;
            _configurationCacheLock.EnterReadLock();
            try
            {
                // The return expression is evaluated before the finally block runs, so the lock is
                // released only after the cache call has returned its value.
                return cachedConfig.GetPhysicalChannelsByTypeMostUpdated(channelType);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Hold the most recent virtual channels. work without time
        /// </summary>
        /// <returns></returns>
        public IEnumerable<uint> GetAllEnabledVirtualChannels()
        {
            // Takes no time argument; what it returns depends entirely on the cache's current
            // state.
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cachedConfig.GetAllEnabledVirtualChannels();
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets all enabled virtual channels by time.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>IEnumerable{System.UInt32}.</returns>
        public IEnumerable<uint> GetAllEnabledVirtualChannelsByTime(long timestamp)
        {
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            try
            {
                return cachedConfig.GetAllEnabledVirtualChannels();
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Inverts feederToTopology into topology-to-feeders lists. For example, {1: A, 2: B, 3: A}
        /// becomes {A: [1, 3], B: [2]}. Feeders appear in each list in the order the dictionary
        /// enumerates them, and only topologies that some feeder uses get a key.
        /// </summary>
        private void BuildNewFeederMapping(Dictionary<uint, uint> feederToNetwork, Dictionary<uint, TopologyEnum> feederToTopology, out Dictionary<TopologyEnum, List<uint>> toplogyToFeederList)
        {
            toplogyToFeederList = new Dictionary<TopologyEnum, List<uint>>();
            foreach (KeyValuePair<uint, TopologyEnum> currFeederTopology in feederToTopology)
            {
                List<uint> feederList;
                if (!toplogyToFeederList.TryGetValue(currFeederTopology.Value, out feederList))
                {
                    feederList = new List<uint>();
                    toplogyToFeederList.Add(currFeederTopology.Value, feederList);
                }
                feederList.Add(currFeederTopology.Key);
            }
        }


        /// <summary>
        /// Adds parameter names to the caller's set. Because it is a HashSet, a name that is
        /// already present, or is added twice here, is kept only once.
        /// </summary>
        private void BuildNotElectricalChannelParameters(long stratTime, long endTime, Dictionary<uint, ChannelTypeEnum> electricalChannels, ref HashSet<string> parameters)
        {
            ComponentConfigurationCache cachedConfig = _configurationCache as ComponentConfigurationCache;
            _configurationCacheLock.EnterReadLock();
            IEnumerable<uint> SMIChannels;
            IEnumerable<uint> OMIChannels;
            IEnumerable<uint> NomRangeChannels;
            IEnumerable<uint> onlyFastSignedChannel;
            IEnumerable<uint> onlyFastUnsignedChannel;
            IEnumerable<uint> recurrentChannels;
            IEnumerable<uint> smiUsmiChannels;
            try
            {
                // One cache call returns seven channel categories for the time range, and each
                // category feeds one of the loops below.
                cachedConfig.GetAllChannelsTypes(stratTime, endTime, out SMIChannels, out onlyFastUnsignedChannel, out onlyFastSignedChannel, out NomRangeChannels, out recurrentChannels, out smiUsmiChannels, out OMIChannels);
            }
            finally
            {
                _configurationCacheLock.ExitReadLock();
            }
            List<uint> electricalChannelList = new List<uint>();
            // With null electricalChannels the list stays empty, so every nominal-range channel
            // takes the technical_measurements branch below.
            if (electricalChannels != null)
            {
                // Only channels typed ENERGY_SMI are counted as electrical for the nominal-range
                // choice; other electrical types are ignored here.
                electricalChannelList = electricalChannels.Where(x => x.Value == ChannelTypeEnum.ENERGY_SMI).Select(x => x.Key).ToList<uint>();
            }

            foreach (uint uFastUnSignedChannel in onlyFastUnsignedChannel)
            {
                // Every name has the form "STD_" + group text + "_" + CalculationBase.None text +
                // "_CH_" + channel id + a suffix constant. For channel 5, this gives the
                // harmonic_percentage group text, then "_CH_5", then MIN_MAX_SAMPLE_QUTNTITY.
                string smiChannel = "STD_" + Group.harmonic_percentage.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uFastUnSignedChannel + MIN_MAX_SAMPLE_QUTNTITY;
                parameters.Add(smiChannel);
            }

            foreach (uint fastSignedChannel in onlyFastSignedChannel)
            {
                string smiChannel = "STD_" + Group.harmonic_neumeric.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + fastSignedChannel + MIN_MAX_SAMPLE_QUTNTITY;
                parameters.Add(smiChannel);
            }

            foreach (uint uSMIUSMIChannel in smiUsmiChannels)
            {
                string smiChannel = "STD_" + Group.harmonic_sign.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uSMIUSMIChannel + MIN_MAX_SAMPLE_QUTNTITY;
                parameters.Add(smiChannel);
            }

            // recurrent in nominal range
            foreach (uint uRecurrentChannel in NomRangeChannels)
            {
                // Contains on a List is a linear scan, so this check costs time proportional to
                // the number of ENERGY_SMI channels for each nominal-range channel.
                if (electricalChannelList.Contains(uRecurrentChannel))
                {
                    string smiChannel = "STD_" + Group.power_smi.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uRecurrentChannel + MIN_MAX_AVG_SAMPLE_QUTNTITY;
                    parameters.Add(smiChannel);

                    // This name does not depend on the channel id. However many ENERGY_SMI
                    // nominal-range channels there are, the set keeps it once.
                    smiChannel = "STD_" + Group.power_smi.ToString() + "_" + CalculationBase.None.ToString() + "_UFREQUENCY_SRC_1#QMIN#QMAX#QAVG#QSAMPLE";
                    parameters.Add(smiChannel);
                }
                else
                {
                    // Nominal-range channels that are not ENERGY_SMI get the
                    // technical_measurements group with the min/max/avg/sample suffix.
                    string smiChannel = "STD_" + Group.technical_measurements.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uRecurrentChannel + MIN_MAX_AVG_SAMPLE_QUTNTITY;
                    parameters.Add(smiChannel);
                }
            }

            // The recurrentChannels category is written under the
            // technical_measurements_non_nominal group, whatever the loop variable's name
            // suggests.
            foreach (uint uNonNomRangeChannel in recurrentChannels)
            {
                string smiChannel = "STD_" + Group.technical_measurements_non_nominal.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uNonNomRangeChannel + MIN_MAX_AVG_SAMPLE_QUTNTITY;
                parameters.Add(smiChannel);
            }


            // OMIChannels are written under the e_flicker group with the same min/max/avg/sample
            // suffix as the nominal-range channels.
            foreach (uint uSmoothingChannel in OMIChannels)
            {
                string smiChannel = "STD_" + Group.e_flicker.ToString() + "_" + CalculationBase.None.ToString() + "_CH_" + uSmoothingChannel + MIN_MAX_AVG_SAMPLE_QUTNTITY;
                parameters.Add(smiChannel);
            }

        }
        #endregion

    }
}
