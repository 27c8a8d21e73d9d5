/*
 * Collects the Min and Max measurement parameters that one component supports, and answers
 * step-by-step selection queries over them. For channel parameters the steps are group, channel,
 * calculation base and quantity. For network and feeder parameters they are network, feeder,
 * group, phase, calculation base and quantity. Either constructor fills the same five dictionaries
 * through AddChannelParameter and AddNetworkFeederParameter, and after construction the query
 * methods only read them. Feeder parameters need the electrical map to find their network, so the
 * map is always set before any parameter is added. Frequency parameters are stored by phase alone,
 * so they are offered under whichever network and feeder is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Data
{
    /// <summary>
    /// Holds the Min and Max parameters one component supports, split into four lookups: channel
    /// parameters by group, network parameters by network number, feeder parameters by their
    /// resolved network number, and frequency parameters by phase. The query methods are meant to
    /// be called in order, each narrowing by the choice made in the step before.
    /// </summary>
    public class ComponentAvailableParametersContainerComtrade
    {

        #region Members

        
        /// <summary>
        /// Channel parameters keyed by their Group. Each list keeps insertion order and duplicates,
        /// and GetSelectedChannelParameter depends on that order because it returns the last match.
        /// </summary>
        private Dictionary<Group, List<ChannelMeasurementParameter>> _groupToChannelParameterMapping;

        
        /// <summary>
        /// Network-level parameters, meaning those with a non-zero NetworkNumber, keyed by that
        /// number. Their feeder number is never compared in the queries below.
        /// </summary>
        private Dictionary<uint, List<NetworkFeederMeasurementParameter>> _networkNumberToNetworkParameterMapping;
        /// <summary>
        /// Feeder-level parameters, meaning those with NetworkNumber 0, keyed by the network that
        /// the electrical map gives for their feeder number. A parameter whose feeder the map
        /// cannot resolve is never stored here.
        /// </summary>
        private Dictionary<uint, List<NetworkFeederMeasurementParameter>> _networkNumberToFeederParameterMapping;
        /// <summary>
        /// MeasuredFrequency parameters keyed by phase. Each set holds only entries whose Phase
        /// equals the key, because AddNetworkFeederParameter uses Phase as the key.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>> _phaseToFrequencyParametersMapping;
        /// <summary>
        /// MeasuredFrequencyByPhase parameters keyed by phase, filled and queried the same way as
        /// the MeasuredFrequency map.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>> _phaseToFrequencyByPhaseParametersMapping;
        /// <summary>
        /// Electrical map of networks, feeders and channels. It resolves a feeder parameter's
        /// network, lists the feeders of a network for
        /// GetSupportedNetworkFeederParametersFeederNumbers, and gives channel types for
        /// TryGetChannelType.
        /// </summary>
        private SystemElectricalMap _networksFeedersAndChannelsMap;

        #endregion

        #region Props

        /// <summary>
        /// The SerevrKey - KKey of the parent server of the component, used to discover the parent server and perform queries on it
        /// </summary>
        public ServerCompositeKeyCUI SerevrKey { get; private set; }

        /// <summary>
        /// The unique identifier of the component - NOT the UNIT ID!
        /// </summary>
        public Guid CompID { get; private set; }

        /// <summary>
        /// The status of the component - idle, connecting, ...
        /// </summary>
        public PQZStatus Status { get; private set; }

        #endregion

        #region cTor

        /// <summary>
        /// Builds the container from the component's configuration. The key, ID and status are
        /// stored first, then InitData builds the electrical map from the configuration and fills
        /// the parameter maps.
        /// </summary>
        public ComponentAvailableParametersContainerComtrade(ServerCompositeKeyCUI parentServerKey, Guid compID, PQZStatus pqzStatus, ConfigurationParameterAndValueContainer configs)
        {
            SerevrKey = parentServerKey;
            CompID = compID;
            Status = pqzStatus;
            InitData(configs);
        }
        /// <summary>
        /// Builds the container from an electrical map and a parameter list that already exist. If
        /// the map passed in is null or empty, every feeder-level parameter (NetworkNumber 0) is
        /// dropped. Channel, network-level and frequency parameters are still stored.
        /// </summary>
        public ComponentAvailableParametersContainerComtrade(ServerCompositeKeyCUI parentServerKey, Guid compID, PQZStatus pqzStatus, SystemElectricalMap networkMapping, IEnumerable<MeasurementParameterBase> parameters)
        {
            SerevrKey = parentServerKey;
            CompID = compID;
            Status = pqzStatus;
            // The map must be stored before InitParameters runs, because AddNetworkFeederParameter
            // reads this field while sorting feeder parameters.
            _networksFeedersAndChannelsMap = networkMapping;
            InitParameters(parameters);
        }
        

      
        #endregion

        #region Init

        private void InitData(ConfigurationParameterAndValueContainer configs)
        {
            // The electrical map must be built before the parameters are added, because feeder
            // parameters need it to resolve their network.
            InitNetworkFeederMapping(configs);
            InitParameters(configs);
        }

        

        private void InitNetworkFeederMapping(ConfigurationParameterAndValueContainer configs)
        {
            
            // The electrical mapping comes from the configuration as an XML string, and
            // SystemElectricalMap is constructed from it.
            string xml = configs.GetConfigurationValue<string>(StandardConfigurationEnum.MeasuredSystemMapping);
            _networksFeedersAndChannelsMap = new SystemElectricalMap(xml);
        }

        private void InitParameters(ConfigurationParameterAndValueContainer configs)
        {
            // All five maps are created again on each call, so after this method they hold only
            // the parameters read here.
            _groupToChannelParameterMapping = new Dictionary<Group, List<ChannelMeasurementParameter>>();
            _networkNumberToNetworkParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _networkNumberToFeederParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyByPhaseParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();

            // The supported parameters come as a list of strings. Each string is expanded into
            // parameter objects below.
            var supportedParamsStrLst = configs.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.SupportedParameters); 
            // This value is read but not used by this method.
            var exceptedParamsStr = configs.GetConfigurationValue<string>(StandardConfigurationEnum.ExpectedParameters); 

            // With no supported parameters the maps stay empty, not null, so every query returns
            // an empty result instead of throwing.
            if (supportedParamsStrLst == null || supportedParamsStrLst.Count == 0)
                return;

            // The strings are copied into a plain list before they are expanded.
            var supportedParamsStrList = new List<string>(supportedParamsStrLst);


            var supportedParmeters = new List<MeasurementParameterBase>();
            // A single string can expand into several parameters, so all of them are gathered
            // first and filtered by quantity afterwards.
            foreach (string paramStr in supportedParamsStrList)
            {
                var tmpParams = MeasurementParameterFactory.GenerateListOfMeasurementParameters(paramStr);
                supportedParmeters.AddRange(tmpParams);
            }


            // The filter runs on the expanded parameters, not on the strings. A string that
            // expands into, say, a Min, a Max and another quantity therefore contributes only its
            // Min and Max parameters.
            foreach (var param in supportedParmeters)
            {
                // Only Min and Max quantities are kept, so every query below can return only those
                // two quantities, and a parameter of any other quantity is never selectable.
                if (param.Quantity == QuantityEnum.QMIN || param.Quantity == QuantityEnum.QMAX)
                {
                    // A parameter that is neither a channel nor a network/feeder parameter is
                    // ignored.
                    if (param is ChannelMeasurementParameter)
                        AddChannelParameter(param);
                    else if (param is NetworkFeederMeasurementParameter)
                        AddNetworkFeederParameter(param);
                }                
            }
        }

        /// <summary>
        /// Same filtering as the configuration-based overload, but from a list of parameters that
        /// is already built. The electrical map must already be set, which the second constructor
        /// does before calling this.
        /// </summary>
        private void InitParameters(IEnumerable<MeasurementParameterBase> parameters)
        {
            // The maps are reset here as well, so this overload leaves them holding exactly the
            // parameters passed in.
            _groupToChannelParameterMapping = new Dictionary<Group, List<ChannelMeasurementParameter>>();
            _networkNumberToNetworkParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _networkNumberToFeederParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyByPhaseParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();

            // The input is enumerated only once, so a one-pass sequence can be used.
            foreach (var param in parameters)
            {
                if (param.Quantity == QuantityEnum.QMIN || param.Quantity == QuantityEnum.QMAX)
                {
                    if (param is ChannelMeasurementParameter)
                        AddChannelParameter(param);
                    else if (param is NetworkFeederMeasurementParameter)
                        AddNetworkFeederParameter(param);
                }
            }
        }

        /// <summary>
        /// Appends a channel parameter to the list for its Group, creating the list the first time
        /// that group is seen.
        /// </summary>
        private void AddChannelParameter(MeasurementParameterBase param)
        {
            // The callers check the type before calling, so this guard only returns silently when
            // a parameter of another type is passed in.
            ChannelMeasurementParameter channel_param = param as ChannelMeasurementParameter;
            if (channel_param == null)
                return;

            // Two Max parameters for channels 1 and 2 in the same group give one key whose list
            // has two entries. The same parameter added twice appears twice in the list.
            if (!_groupToChannelParameterMapping.ContainsKey(channel_param.Group))
                _groupToChannelParameterMapping[channel_param.Group] = new List<ChannelMeasurementParameter>() { channel_param };
            else
                _groupToChannelParameterMapping[channel_param.Group].Add(channel_param);
        }

        

        /// <summary>
        /// Sends a network or feeder parameter to exactly one of four maps. The group check comes
        /// first, so a frequency parameter goes to a phase map whatever its network or feeder
        /// number. Other parameters are then split on NetworkNumber: 0 means feeder-level and
        /// anything else means network-level.
        /// </summary>
        private void AddNetworkFeederParameter(MeasurementParameterBase param)
        {
            NetworkFeederMeasurementParameter networkFeederParam = param as NetworkFeederMeasurementParameter;
            if (networkFeederParam == null)
                return;
            
            // Frequency parameters are keyed by phase only, not by network or feeder, so the
            // frequency query methods offer them for every network and feeder the user picks. They
            // are held in hash sets, so an equal parameter listed twice is stored once, while the
            // network and feeder lists keep duplicates.
            if (networkFeederParam.Group == Group.MeasuredFrequency)
            {
                if (!_phaseToFrequencyParametersMapping.ContainsKey(networkFeederParam.Phase))
                    _phaseToFrequencyParametersMapping[networkFeederParam.Phase] = new HashSet<NetworkFeederMeasurementParameter>() { networkFeederParam };
                else
                    _phaseToFrequencyParametersMapping[networkFeederParam.Phase].Add(networkFeederParam);
            }
            else if (networkFeederParam.Group == Group.MeasuredFrequencyByPhase)
            {
                if (!_phaseToFrequencyByPhaseParametersMapping.ContainsKey(networkFeederParam.Phase))
                    _phaseToFrequencyByPhaseParametersMapping[networkFeederParam.Phase] = new HashSet<NetworkFeederMeasurementParameter>() { networkFeederParam };
                else
                    _phaseToFrequencyByPhaseParametersMapping[networkFeederParam.Phase].Add(networkFeederParam);
            }
            else if (networkFeederParam.NetworkNumber == 0)
            {
                // Without a usable map there is no way to place a feeder parameter under a
                // network, so it is dropped and not stored anywhere.
                if (_networksFeedersAndChannelsMap == null || _networksFeedersAndChannelsMap.IsEmpty())
                    return;

                uint network;
                // For example, a parameter with network 0 and feeder 3, where the map places
                // feeder 3 in network 1, is stored under key 1. If the map does not know feeder 3,
                // the parameter is dropped.
                if (_networksFeedersAndChannelsMap.TryGetNetwork(networkFeederParam.FeederNumber, out network))
                {
                    if (!_networkNumberToFeederParameterMapping.ContainsKey(network))
                        _networkNumberToFeederParameterMapping[network] = new List<NetworkFeederMeasurementParameter>() { networkFeederParam };
                    else
                        _networkNumberToFeederParameterMapping[network].Add(networkFeederParam);
                }
            }
            else
            {
                // For example, a parameter with NetworkNumber 2 is stored under key 2, and its
                // FeederNumber is kept but never used to filter it.
                if (!_networkNumberToNetworkParameterMapping.ContainsKey(networkFeederParam.NetworkNumber))
                    _networkNumberToNetworkParameterMapping[networkFeederParam.NetworkNumber] = new List<NetworkFeederMeasurementParameter>() { networkFeederParam };
                else
                    _networkNumberToNetworkParameterMapping[networkFeederParam.NetworkNumber].Add(networkFeederParam);
            }
        }

        #endregion

        #region 3 wide Column Selection Options

        /// <summary>
        /// First step of the channel selection: the groups that have at least one Min or Max
        /// channel parameter. They come back in the dictionary's enumeration order.
        /// </summary>
        public IEnumerable<Group> GetSupportedChannelParametersGroups()
        {
            // Returns a copy of the keys, so later changes to the map do not change the result.
            return _groupToChannelParameterMapping.Keys.ToList();
        }

		/// <summary>
		/// Second step: the distinct channel numbers stored under the group. A group that is not
		/// stored gives an empty set, not null.
		/// </summary>
		public IEnumerable<uint> GetSupportedChannelParametersByGroup(Group group)
		{
		    // A hash set removes repeats, because one channel usually has several parameters, for
		    // example Min and Max, in the same group.
		    var channels = new HashSet<uint>();

            List<ChannelMeasurementParameter> allChannelsParams;
            if (_groupToChannelParameterMapping.TryGetValue(group, out allChannelsParams))
            {
                foreach (ChannelMeasurementParameter channelParam in allChannelsParams)
                {
                    channels.Add(channelParam.ChannelNumber);
                }
            }

		    return channels;
        }

        /// <summary>
        /// Third step: the distinct calculation bases of the parameters with this group and channel
        /// number. An unknown group or channel gives an empty set.
        /// </summary>
        public IEnumerable<CalculationBase> GetSupportedChannelParametersBases(Group group, uint channelNumber)
        {
            var supportedCalcBases = new HashSet<CalculationBase>();

            List<ChannelMeasurementParameter> allChannelsParams;
            if (_groupToChannelParameterMapping.TryGetValue(group, out allChannelsParams))
            {
                foreach (ChannelMeasurementParameter channelParam in allChannelsParams)
                {
                    if (channelParam.ChannelNumber == channelNumber)
                    {
                        supportedCalcBases.Add(channelParam.CalcultionBase);
                    }
                }
            }
            return supportedCalcBases;
        }
        /// <summary>
        /// Fourth step: the quantities for group, channel and base. For example, if channel 4 in a
        /// group has only a Max parameter on a given base, only QMAX is returned for that base.
        /// </summary>
        public IEnumerable<QuantityEnum> GetSuppoterChannelParametersQuantityTypes(Group group, uint channelNumber, CalculationBase calculationBase)
        {
            var supportedQuantities = new HashSet<QuantityEnum>();

            List<ChannelMeasurementParameter> allChannelsParams;
            if (_groupToChannelParameterMapping.TryGetValue(group, out allChannelsParams))
            {
                foreach (ChannelMeasurementParameter channelParam in allChannelsParams)
                {
                    if (channelParam.ChannelNumber == channelNumber && channelParam.CalcultionBase == calculationBase)
                    {
                        supportedQuantities.Add(channelParam.Quantity);
                    }
                }
            }
            return supportedQuantities;
        }

        /// <summary>
        /// Final step: turns the four choices into the stored parameter object, matching group,
        /// channel number, calculation base and quantity.
        /// </summary>
        public ChannelMeasurementParameter GetSelectedChannelParameter(Group group, uint channelNumber, CalculationBase calculationBase, QuantityEnum quantity)
        {
            ChannelMeasurementParameter param = null;

            List<ChannelMeasurementParameter> allChannelsParams;
            if (_groupToChannelParameterMapping.TryGetValue(group, out allChannelsParams))
            {
                // The loop does not stop at a match, so when several parameters match, the last
                // one is returned. Returns null when nothing matches.
                foreach (ChannelMeasurementParameter channelParam in allChannelsParams)
                {
                    if (channelParam.ChannelNumber == channelNumber && channelParam.CalcultionBase == calculationBase && channelParam.Quantity == quantity)
                        param = channelParam;
                }
            }

            return param;
        }
        
        /// <summary>
        /// Passes the lookup to the electrical map. The result and the out value are whatever the
        /// map returns for that channel number.
        /// </summary>
        public bool TryGetChannelType(uint channelNumber, out ChannelTypeEnum channelType)
        {
            // This throws if the electrical map is null.
            return _networksFeedersAndChannelsMap.TryGetChannelType(channelNumber, out channelType);
        }

        /// <summary>
        /// First step of the network and feeder selection: the union of the keys of the
        /// network-level and feeder-level maps. For example, network parameters under 1 and feeder
        /// parameters under 1 and 2 give {1, 2}. Frequency parameters have no network key, so a
        /// component with only frequency parameters offers no network here.
        /// </summary>
        public IEnumerable<uint> GetSupportedNetworkFeederParametersNetworkNumbers()
        {
            var networks = new HashSet<uint>();

            // A network number can appear in both maps. Adding to the hash set keeps it once.
            foreach (uint networkNum in _networkNumberToNetworkParameterMapping.Keys)
            {
                networks.Add(networkNum);
            }

            foreach (uint networkNum in _networkNumberToFeederParameterMapping.Keys)
            {
                networks.Add(networkNum);
            }

            return networks;
        }

        /// <summary>
        /// Second step: the feeders offered for a network. If the network has no stored parameters
        /// of either kind, the map is not asked and the result is empty.
        /// </summary>
        public IEnumerable<uint> GetSupportedNetworkFeederParametersFeederNumbers(uint networkNumber)
        {
            var feeders = new HashSet<uint>();

            List<uint> allNetworksFeeders;
            // Feeders are taken from the electrical map, not from the parameters, so every feeder
            // the map lists for the network is offered. For network-level parameters this does not
            // check that a parameter exists for each feeder.
            if (_networkNumberToNetworkParameterMapping.ContainsKey(networkNumber) && _networksFeedersAndChannelsMap.TryGetFeeders(networkNumber, out allNetworksFeeders))
            {
                foreach (uint feeder in allNetworksFeeders)
                {
                    feeders.Add(feeder);
                }
            }

            // This branch asks the map for the same network's feeders, so it only adds feeders
            // when the network has feeder-level parameters and no network-level ones. Every feeder
            // the map lists is offered, including feeders without a parameter of their own.
            List<uint> allFeedersFeeders;
            if (_networkNumberToFeederParameterMapping.ContainsKey(networkNumber) && _networksFeedersAndChannelsMap.TryGetFeeders(networkNumber, out allFeedersFeeders))
            {
                foreach (uint feeder in allFeedersFeeders)
                {
                    feeders.Add(feeder);
                }
            }

            return feeders;
        }

        /// <summary>
        /// Third step: the groups available for the chosen network and feeder, merged from the
        /// network-level, feeder-level and frequency maps into one set.
        /// </summary>
        public IEnumerable<Group> GetSupportednetworkFeederParametersGroups(uint networkNumber, uint feederNumber)
        {
            var supportedGroups = new HashSet<Group>();

            // Network-level parameters apply to every feeder of the network, so they are not
            // filtered by feeder number.
            List<NetworkFeederMeasurementParameter> networkParams;
            if (_networkNumberToNetworkParameterMapping.TryGetValue(networkNumber, out networkParams))
            {
                foreach (NetworkFeederMeasurementParameter netParam in networkParams)
                {
                    supportedGroups.Add(netParam.Group);
                }
            }

            // Feeder-level parameters count only when their own feeder number equals the chosen
            // feeder. For example, on network 1 a voltage parameter stored for feeder 3 shows its
            // group only when feeder 3 is chosen.
            List<NetworkFeederMeasurementParameter> feederParams;
            if (_networkNumberToFeederParameterMapping.TryGetValue(networkNumber, out feederParams))
            {
                foreach (NetworkFeederMeasurementParameter feedParam in feederParams)
                {
                    if (feedParam.FeederNumber == feederNumber)
                    {
                        supportedGroups.Add(feedParam.Group);
                    }
                }
            }

            // The frequency groups are added whenever any frequency parameter exists, whatever
            // network and feeder were passed.
            if (_phaseToFrequencyParametersMapping.Count > 0)
            {
                supportedGroups.Add(Group.MeasuredFrequency);
            }

            if (_phaseToFrequencyByPhaseParametersMapping.Count > 0)
            {
                supportedGroups.Add(Group.MeasuredFrequencyByPhase);
            }

            return supportedGroups;
        }

        /// <summary>
        /// Fourth step: the phases of the chosen group. It merges phases from network-level
        /// parameters of the group, from feeder-level parameters of the chosen feeder and group,
        /// and, for the two frequency groups, every phase key of the matching frequency map.
        /// </summary>
        public IEnumerable<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(uint networkNumber, uint feederNumber, Group group)
        {
            var supportedPhases = new HashSet<PhaseMeasurementEnum>();

            List<NetworkFeederMeasurementParameter> networkParams;
            if (_networkNumberToNetworkParameterMapping.TryGetValue(networkNumber, out networkParams))
            {
                foreach (NetworkFeederMeasurementParameter netParam in networkParams)
                {
                    if (netParam.Group == group)
                    {
                        supportedPhases.Add(netParam.Phase);
                    }
                }
            }

            List<NetworkFeederMeasurementParameter> feederParams;
            if (_networkNumberToFeederParameterMapping.TryGetValue(networkNumber, out feederParams))
            {
                foreach (NetworkFeederMeasurementParameter feedParam in feederParams)
                {
                    if (feedParam.FeederNumber == feederNumber && feedParam.Group == group)
                    {
                        supportedPhases.Add(feedParam.Phase);
                    }
                }
            }

            // The network and feeder arguments are not used for frequency groups. Any phase that
            // has a frequency parameter is offered.
            if (group == Group.MeasuredFrequency)
            {
                foreach (var phaseFreqParam in _phaseToFrequencyParametersMapping.Keys)
                {
                    supportedPhases.Add(phaseFreqParam);
                }
            }

            if (group == Group.MeasuredFrequencyByPhase)
            {
                foreach (var phaseFreqByPhaseParam in _phaseToFrequencyByPhaseParametersMapping.Keys)
                {
                    supportedPhases.Add(phaseFreqByPhaseParam);
                }
            }

            return supportedPhases;
        }


        /// <summary>
        /// Fifth step: the calculation bases for network, feeder, group and phase, taken from the
        /// same three sources as the phase step. A source that does not match adds nothing.
        /// </summary>
        public IEnumerable<CalculationBase> GetSupportedNetworkFeederParametersBases(uint networkNumber, uint feederNumber, Group group, PhaseMeasurementEnum phase)
        {
            var supportedCalcBases = new HashSet<CalculationBase>();

            List<NetworkFeederMeasurementParameter> networkParams;
            if (_networkNumberToNetworkParameterMapping.TryGetValue(networkNumber, out networkParams))
            {
                foreach (NetworkFeederMeasurementParameter netParam in networkParams)
                {
                    if (netParam.Group == group && netParam.Phase == phase)
                    {
                        supportedCalcBases.Add(netParam.CalcultionBase);
                    }
                }
            }

            List<NetworkFeederMeasurementParameter> feederParams;
            if (_networkNumberToFeederParameterMapping.TryGetValue(networkNumber, out feederParams))
            {
                foreach (NetworkFeederMeasurementParameter feedParam in feederParams)
                {
                    if (feedParam.FeederNumber == feederNumber && feedParam.Group == group && feedParam.Phase == phase)
                    {
                        supportedCalcBases.Add(feedParam.CalcultionBase);
                    }
                }
            }

            // Only the frequency map for the chosen group is read, and only its entry for the
            // chosen phase. Network and feeder do not narrow it.
            HashSet<NetworkFeederMeasurementParameter> phaseFreqParams;
            if (group == Group.MeasuredFrequency && _phaseToFrequencyParametersMapping.TryGetValue(phase, out phaseFreqParams))
            {
                foreach (var phaseFreqParam in phaseFreqParams)
                {
                    // The phase check repeats the dictionary key, so it always holds for entries
                    // stored in this set.
                    if (phaseFreqParam.Phase == phase)
                    {
                        supportedCalcBases.Add(phaseFreqParam.CalcultionBase);
                    }
                }
            }

            HashSet<NetworkFeederMeasurementParameter> phaseFreqByPhaseParams;
            if (group == Group.MeasuredFrequencyByPhase && _phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out phaseFreqByPhaseParams))
            {
                foreach (var phaseFreqByPhaseParam in phaseFreqByPhaseParams)
                {
                    if (phaseFreqByPhaseParam.Phase == phase)
                    {
                        supportedCalcBases.Add(phaseFreqByPhaseParam.CalcultionBase);
                    }
                }
            }
            return supportedCalcBases;
        }

        /// <summary>
        /// Sixth step: the quantities for the full set of choices so far. The frequency sets are
        /// searched only when the group is one of the two frequency groups.
        /// </summary>
        public IEnumerable<QuantityEnum> GetSupportedNetworkFeederParametersQuantities(uint networkNumber, uint feederNumber, Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase)
        {
            var supportedQuantities = new HashSet<QuantityEnum>();

            List<NetworkFeederMeasurementParameter> networkParams;
            if (_networkNumberToNetworkParameterMapping.TryGetValue(networkNumber, out networkParams))
            {
                foreach (NetworkFeederMeasurementParameter netParam in networkParams)
                {
                    if (netParam.Group == group && netParam.Phase == phase && netParam.CalcultionBase == calculationBase)
                    {
                        supportedQuantities.Add(netParam.Quantity);
                    }
                }
            }

            List<NetworkFeederMeasurementParameter> feederParams;
            if (_networkNumberToFeederParameterMapping.TryGetValue(networkNumber, out feederParams))
            {
                foreach (NetworkFeederMeasurementParameter feedParam in feederParams)
                {
                    // A feeder-level parameter must match its feeder number and all four other
                    // choices, while network-level parameters above skip the feeder check.
                    if (feedParam.FeederNumber == feederNumber && feedParam.Group == group && feedParam.Phase == phase && feedParam.CalcultionBase == calculationBase)
                    {
                        supportedQuantities.Add(feedParam.Quantity);
                    }
                }
            }

            // As in the base step, frequency parameters are matched on phase and calculation base
            // only, whatever network and feeder are chosen.
            HashSet<NetworkFeederMeasurementParameter> phaseFreqParams;
            if (group == Group.MeasuredFrequency && _phaseToFrequencyParametersMapping.TryGetValue(phase, out phaseFreqParams))
            {
                foreach (var phaseFreqParam in phaseFreqParams)
                {
                    if (phaseFreqParam.Phase == phase && phaseFreqParam.CalcultionBase == calculationBase)
                    {
                        supportedQuantities.Add(phaseFreqParam.Quantity);
                    }
                }
            }

            HashSet<NetworkFeederMeasurementParameter> phaseFreqByPhaseParams;
            if (group == Group.MeasuredFrequencyByPhase && _phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out phaseFreqByPhaseParams))
            {
                foreach (var phaseFreqByPhaseParam in phaseFreqByPhaseParams)
                {
                    if (phaseFreqByPhaseParam.Phase == phase && phaseFreqByPhaseParam.CalcultionBase == calculationBase)
                    {
                        supportedQuantities.Add(phaseFreqByPhaseParam.Quantity);
                    }
                }
            }
            return supportedQuantities;
        }

        /// <summary>
        /// The lookup order is network-level, then feeder-level, then frequency, and the first
        /// match is returned. Returns null when nothing matches.
        /// </summary>
        public NetworkFeederMeasurementParameter GetSelectedNetworkFeederParameter(uint networkNumber,
            uint feederNumber, Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Because network-level parameters are searched first, a network-level parameter and a
            // feeder-level parameter that match the same group, phase, base and quantity on one
            // network always resolve to the network-level one.
            List<NetworkFeederMeasurementParameter> networkParams;
            if (_networkNumberToNetworkParameterMapping.TryGetValue(networkNumber, out networkParams))
            {
                foreach (NetworkFeederMeasurementParameter netParam in networkParams)
                {
                    if (netParam.Group == group && netParam.Phase == phase && netParam.CalcultionBase == calculationBase && netParam.Quantity == quantity)
                    {
                        return netParam;
                    }
                }
            }

            // The feeder-level lookup is reached only when no network-level parameter matched.
            // Here the feeder number must also be equal.
            List<NetworkFeederMeasurementParameter> feederParams;
            if (_networkNumberToFeederParameterMapping.TryGetValue(networkNumber, out feederParams))
            {
                foreach (NetworkFeederMeasurementParameter feedParam in feederParams)
                {
                    if (feedParam.FeederNumber == feederNumber && feedParam.Group == group && feedParam.Phase == phase && feedParam.CalcultionBase == calculationBase && feedParam.Quantity == quantity)
                    {
                        return feedParam;
                    }
                }
            }

            // When several equal matches could exist in a hash set, which one is returned depends
            // on the set's enumeration order.
            HashSet<NetworkFeederMeasurementParameter> phaseFreqParams;
            if (group == Group.MeasuredFrequency && _phaseToFrequencyParametersMapping.TryGetValue(phase, out phaseFreqParams))
            {
                foreach (var phaseFreqParam in phaseFreqParams)
                {
                    if (phaseFreqParam.Phase == phase && phaseFreqParam.CalcultionBase == calculationBase && phaseFreqParam.Quantity == quantity)
                    {
                        return phaseFreqParam;
                    }
                }
            }

            HashSet<NetworkFeederMeasurementParameter> phaseFreqByPhaseParams;
            if (group == Group.MeasuredFrequencyByPhase && _phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out phaseFreqByPhaseParams))
            {
                foreach (var phaseFreqByPhaseParam in phaseFreqByPhaseParams)
                {
                    if (phaseFreqByPhaseParam.Phase == phase && phaseFreqByPhaseParam.CalcultionBase == calculationBase && phaseFreqByPhaseParam.Quantity == quantity)
                    {
                        return phaseFreqByPhaseParam;
                    }
                }
            }
            // Nothing matched in any of the maps, including the case where the network is unknown
            // and the group is not a frequency group.
            return null;
        }

        #endregion

    }
}
