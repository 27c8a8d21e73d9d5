/*
 * Builds lookup tables of measurement parameters for one component from the time-based system
 * electrical mapping given to the constructor. The constructor stores the mapping and fills the
 * tables at once through InitData and InitParameters, so the public query methods afterwards only
 * read dictionaries. There are three groups of tables: per-network and per-feeder sets of
 * NetworkFeederMeasurementParameter, a network-to-feeders index, and a group-to-channel set of
 * ChannelMeasurementParameter. The network and feeder queries merge the network's set with the
 * feeder's set, and the channel queries go through the group map. AddNetworkFeederParameter adds
 * single parameters into the same network and feeder dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FENROBEX.Data.Common;
using FENROBEX.AddOn.TaskUI;
using TelroLor;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.ParametersSelection;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

using FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.ParametersSelection;
using System.Windows.Controls;
using System.AddIn;
using FENROBEX.Tasks.ExportComtradeTaskUI.Data;

using System.Windows.Input;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Tasks.ExportComtradeTaskUI.Properties;
using FENROBEX.AddOn.TaskUI;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Events;

using FENROBEX.Data.Measurements;
using TelroLor;
using FENROBEX.AddOn.TaskUI;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using System.Runtime.InteropServices;
using FENROBEX.Tasks.ExportComtradeTaskUI.Properties;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Data
{
    public class ComponentParameterContainerExportWizardComtrade
    {
        /// <summary>
        /// InitParameters reads this mapping once during construction, and
        /// AddNetworkFeederParameter consults it again later.
        /// </summary>
        private SystemElectricalMappingByTime _systemMapping;

        /// <summary>
        /// Maps a network number to the feeder numbers under it. Its keys are the network list
        /// returned by GetNetworkNumbers.
        /// </summary>
        private Dictionary<uint, HashSet<uint>> _feedersOfNetwork = new Dictionary<uint, HashSet<uint>>();
        /// <summary>
        /// InitParameters only ever creates the GenericGroups and DIGITAL keys, for analog and
        /// digital channels respectively.
        /// </summary>
        private Dictionary<Group, HashSet<ChannelMeasurementParameter>> _groupToChannelParameterMapping = new Dictionary<Group, HashSet<ChannelMeasurementParameter>>();
        /// <summary>
        /// Holds network-level parameters keyed by network number: one per voltage tag, plus
        /// N/UAB/UBC and S0/P0/Q0 entries that depend on the topology.
        /// </summary>
        private Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>> _networkParameterMapping = new Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>>();
        /// <summary>
        /// Keyed by feeder number alone, not by network, so equal feeder numbers under different
        /// networks share one set.
        /// </summary>
        private Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>> _feederParameterMapping = new Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>>();

        #region ctor

        /// <summary>
        /// The map must be non-null, because InitParameters dereferences it directly. The
        /// properties are set before InitData runs.
        /// </summary>
        public ComponentParameterContainerExportWizardComtrade(Guid compID,  PQZStatus pqzStatus, SystemElectricalMappingByTime map)
        {
            CompID = compID;
            Status = pqzStatus;

            _systemMapping = map;

            InitData();
        }

        #endregion

        public Guid CompID { get; private set; }
        public PQZStatus Status { get; private set; }

        /// <summary>
        /// Returns the dictionary's live key collection, not a copy.
        /// </summary>
        public IEnumerable<uint> GetNetworkNumbers()
        {
            return _feedersOfNetwork.Keys;
        }

        /// <summary>
        /// For an unknown network, TryGetValue overwrites the local with null. In that case the
        /// caller receives null, not the empty set created just above.
        /// </summary>
        public IEnumerable<uint> GetFeederNumbersByNetwork(uint networkNumber)
        {
            var feederNumbers = new HashSet<uint>();
            _feedersOfNetwork.TryGetValue(networkNumber, out feederNumbers);
            return feederNumbers;
        }

        /// <summary>
        /// Returns the union of the groups found in the network's set and the feeder's set, with
        /// duplicates removed. Unknown numbers add nothing, so the result can be empty.
        /// InitParameters gives every parameter Group.MainFrequencyAndVoltage, so for initial data
        /// the result holds at most that one group.
        /// </summary>
        public IEnumerable<Group> GetParametersGroups(uint networkNumber, uint feederNumber)
        {
            var groups = new HashSet<Group>();

            HashSet<NetworkFeederMeasurementParameter> networkParameters;
            if (_networkParameterMapping.TryGetValue(networkNumber, out networkParameters))
            {
                foreach (var networkMeasurementParameter in networkParameters)
                {
                    groups.Add(networkMeasurementParameter.Group);
                }
            }

            HashSet<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (var feederMeasurementParameter in feederParameters)
                {
                    groups.Add(feederMeasurementParameter.Group);
                }
            }

            return groups;
        }

        /// <summary>
        /// Merges the phases of the network and feeder sets into one set. For example, network
        /// phases {N, UAB} and feeder phases {N} give {N, UAB}, with N appearing only once.
        /// </summary>
        public IEnumerable<PhaseMeasurementEnum> GetParametersPhases(uint networkNumber, uint feederNumber)
        {
            var phases = new HashSet<PhaseMeasurementEnum>();

            HashSet<NetworkFeederMeasurementParameter> networkParameters;
            if (_networkParameterMapping.TryGetValue(networkNumber, out networkParameters))
            {
                foreach (var networkMeasurementParameter in networkParameters)
                {
                    phases.Add(networkMeasurementParameter.Phase);
                }
            }

            HashSet<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (var feederMeasurementParameter in feederParameters)
                {
                    phases.Add(feederMeasurementParameter.Phase);
                }
            }

            return phases;
        }

        /// <summary>
        /// The network set is searched before the feeder set, and the first phase match is
        /// returned. If both sets contain the phase, the network-level parameter wins. If several
        /// network parameters share a phase, HashSet order decides which one is returned. Returns
        /// null when nothing matches.
        /// </summary>
        public NetworkFeederMeasurementParameter GetSelectedNetworkFeederParameter(uint networkNumber, uint feederNumber,
            PhaseMeasurementEnum phase)
        {
            HashSet<NetworkFeederMeasurementParameter> networkParameters;
            if (_networkParameterMapping.TryGetValue(networkNumber, out networkParameters))
            {
                foreach (var networkMeasurementParameter in networkParameters)
                {
                    if (networkMeasurementParameter.Phase == phase)
                    {
                        return networkMeasurementParameter;
                    }
                }
            }

            HashSet<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (var feederMeasurementParameter in feederParameters)
                {
                    if (feederMeasurementParameter.Phase == phase)
                    {
                        return feederMeasurementParameter;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// ToList copies the keys, so the caller gets a snapshot that later additions do not
        /// change.
        /// </summary>
        public IEnumerable<Group> GetSupportedChannelParametersGroups()
        {
            return _groupToChannelParameterMapping.Keys.ToList();
        }
        /// <summary>
        /// Collects the distinct channel numbers in the group. An unknown group yields an empty
        /// set, because the out variable here is separate from channelNumbers.
        /// </summary>
        public IEnumerable<uint> GetSupportedChannelParametersByGroup(Group group)
        {
           var channelNumbers = new HashSet<uint>();

            HashSet<ChannelMeasurementParameter> channelParameters;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channelParameters))
            {
                foreach (var channelParameter in channelParameters)
                {
                    channelNumbers.Add(channelParameter.ChannelNumber);
                }
            }

            return channelNumbers;
        }

        /// <summary>
        /// The loop never breaks, so the last matching parameter in HashSet order is returned.
        /// Returns null if the group or channel is absent.
        /// </summary>
        public ChannelMeasurementParameter GetSelectedChannelParameter(Group group, uint channelNumber)
        {
            ChannelMeasurementParameter channelParameter = null;

            HashSet<ChannelMeasurementParameter> parameters;
            if (_groupToChannelParameterMapping.TryGetValue(group, out parameters))
            {
                foreach (var channelParam in parameters)
                {
                    if (channelParam.ChannelNumber == channelNumber)
                    {
                        channelParameter = channelParam;
                    }
                }
            }

            return channelParameter;
        }
        private void InitData()
        {
            InitParameters();
        }

        /// <summary>
        /// Makes two passes. The first goes over networks and their feeders and fills the network,
        /// feeder and network-to-feeder tables. The second goes over channel types and fills the
        /// group map.
        /// </summary>
        private void InitParameters()
        {
            foreach (var network in _systemMapping.NetworkMapping)
            {
                HashSet<NetworkFeederMeasurementParameter> networkParameters;
                // Reuses an existing set for this network number, or creates and registers a new
                // one.
                if (!_networkParameterMapping.TryGetValue(network.Key, out networkParameters))
                {
                    networkParameters = new HashSet<NetworkFeederMeasurementParameter>();
                    _networkParameterMapping.Add(network.Key, networkParameters);
                }

                var feeders = new HashSet<uint>();
                // Dictionary.Add throws if this network key is already present in
                // _feedersOfNetwork.
                _feedersOfNetwork.Add(network.Key, feeders);
                foreach (var feeder in network.Value.FeederCollection)
                {
                    // The topology comes from the feeder's first sorted map. First throws on an
                    // empty list, and a mapping that is not a FeederMap makes the "as" cast null
                    // before FeederTopology is read.
                    var topolody = (feeder.Value.SortedFeederMapList.First().Mapping as FeederMap).FeederTopology;

                    feeders.Add(feeder.Key);
                    HashSet<NetworkFeederMeasurementParameter> feederParameters;
                    if (!_feederParameterMapping.TryGetValue(feeder.Key, out feederParameters))
                    {
                        feederParameters = new HashSet<NetworkFeederMeasurementParameter>();
                        _feederParameterMapping.Add(feeder.Key, feederParameters);
                    }

                    // This runs once for every feeder of the network, so the network's voltage
                    // parameters are built again for each feeder. Whether the repeats collapse
                    // depends on the equality that NetworkFeederMeasurementParameter provides to
                    // the HashSet.
                    foreach (var networkMap in network.Value.SortedNetworkMapList)
                    {
                        foreach (var tag in (networkMap.Mapping as NetworkMap).VoltageTags.Keys)
                        {
                            // Each voltage tag key is turned into a phase, and one network-level
                            // parameter is created per tag, with the fixed interval, calculation
                            // base and quantity used throughout this method.
                            var phase = TagPhaseUtils.ConvertTagToPhase(tag);
                            var parameter = new NetworkFeederMeasurementParameter(1, network.Key, 1, phase, Group.MainFrequencyAndVoltage,
                                new SyncInterval(IntervalSynchronized.S10),
                                CalculationBase.CyclesN,
                                QuantityEnum.AbsoluteValue);
                            networkParameters.Add(parameter);
                        }
                    }

                    // Both three-phase topologies add N, UAB and UBC parameters to the network
                    // set.
                    if (topolody == TopologyEnum.ThreePhase4Wire || topolody == TopologyEnum.ThreePhase3Wire)
                    {
                        var par = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.N, Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);

                        networkParameters.Add(par);

                        var par1 = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.UAB, Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);
                        networkParameters.Add(par1);

                        var par2 = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.UBC, Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);
                        networkParameters.Add(par2);
                    }

                    // Current tags from every map of the feeder produce feeder-level parameters.
                    // These are still built with network.Key and the MainFrequencyAndVoltage
                    // group.
                    foreach (var feederMap in feeder.Value.SortedFeederMapList)
                    {
                        foreach (var tag in (feederMap.Mapping as FeederMap).CurrentTagList.Keys)
                        {
                            var phase = TagPhaseUtils.ConvertTagToPhase(tag);
                            var parameter = new NetworkFeederMeasurementParameter(1, network.Key, 1, phase, Group.MainFrequencyAndVoltage,
                                new SyncInterval(IntervalSynchronized.S10),
                                CalculationBase.CyclesN,
                                QuantityEnum.AbsoluteValue);
                            feederParameters.Add(parameter);
                        }
                    }

                    // Only the four-wire topology adds the S0, P0 and Q0 parameters, and they go
                    // into the network set, not the feeder set.
                    if (topolody == TopologyEnum.ThreePhase4Wire)
                    {
                        var par = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.S0,
                            Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);

                        networkParameters.Add(par);

                        var par1 = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.P0,
                            Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);

                        networkParameters.Add(par1);

                        var par2 = new NetworkFeederMeasurementParameter(1, network.Key, 1, PhaseMeasurementEnum.Q0,
                            Group.MainFrequencyAndVoltage,
                            new SyncInterval(IntervalSynchronized.S10),
                            CalculationBase.CyclesN,
                            QuantityEnum.AbsoluteValue);

                        networkParameters.Add(par2);
                    }
                }
            }

            // The channel type is read from the first entry of each channel's sorted list. Analog
            // channels go to GenericGroups and digital channels to DIGITAL. Any other type matches
            // no case and adds nothing.
            foreach (var channelTypes in _systemMapping.ChannelTypeMapping)
            {
                var channelType = channelTypes.Value.SortedList.First().Type;

                switch (channelType)
                {
                    case ChannelTypeEnum.Analog:
                        var parameter = new ChannelMeasurementParameter(channelTypes.Key, Group.GenericGroups, 
                           new SyncInterval(IntervalSynchronized.S10), 
                            CalculationBase.CyclesN, 
                            QuantityEnum.AbsoluteValue, AvgCalculationType.Arithmetic);

                        HashSet<ChannelMeasurementParameter> channelParameters;
                        // The group's set is created lazily on the first channel of that type, and
                        // later channels are added to the same set.
                        if (!_groupToChannelParameterMapping.TryGetValue(Group.GenericGroups, out channelParameters))
                        {
                            channelParameters = new HashSet<ChannelMeasurementParameter>();
                            _groupToChannelParameterMapping.Add(Group.GenericGroups, channelParameters);
                        }

                        channelParameters.Add(parameter);
                        break;
                    case ChannelTypeEnum.Digital:
                        var parameter1 = new ChannelMeasurementParameter(channelTypes.Key, Group.DIGITAL, 
                            new SyncInterval(IntervalSynchronized.S10), 
                            CalculationBase.CyclesN, 
                            QuantityEnum.AbsoluteValue, AvgCalculationType.Arithmetic);

                        HashSet<ChannelMeasurementParameter> channelParameters1;
                        if (!_groupToChannelParameterMapping.TryGetValue(Group.DIGITAL, out channelParameters1))
                        {
                            channelParameters1 = new HashSet<ChannelMeasurementParameter>();
                            _groupToChannelParameterMapping.Add(Group.DIGITAL, channelParameters1);
                        }

                        channelParameters1.Add(parameter1);
                        break;
                }
            }
        }

        /// <summary>
        /// Ignores anything that is not a NetworkFeederMeasurementParameter. A network number of 0
        /// sends the parameter down the feeder path, and any other value sends it to the network
        /// set.
        /// </summary>
        private void AddNetworkFeederParameter(MeasurementParameterBase param)
        {
            var paramNetwork = param as NetworkFeederMeasurementParameter;
            if (paramNetwork == null) return;

            if (paramNetwork.NetworkNumber == 0)
            {
                // Without a mapping, or with an empty one, the feeder's network cannot be
                // resolved, so the parameter is dropped.
                if (_systemMapping == null || _systemMapping.IsEmpty())
                    return;
                    
                uint networkNr;
                // If TryGetNetwork finds nothing for the feeder number, the parameter is dropped.
                // Otherwise it goes into the feeder dictionary under the number TryGetNetwork
                // returned, and a new set is created if none exists.
                if (_systemMapping.TryGetNetwork(paramNetwork.FeederNumber, out networkNr))
                {
                    if (!_feederParameterMapping.ContainsKey(networkNr))
                        _feederParameterMapping[networkNr] = new HashSet<NetworkFeederMeasurementParameter>() { paramNetwork };
                    else
                        _feederParameterMapping[networkNr].Add(paramNetwork);
                }
            }
            else
            {
                // Creates the network's set holding this parameter when the key is missing, or
                // adds the parameter to the existing set.
                if (!_networkParameterMapping.ContainsKey(paramNetwork.NetworkNumber))
                    _networkParameterMapping[paramNetwork.NetworkNumber] = new HashSet<NetworkFeederMeasurementParameter>() { paramNetwork };
                else
                    _networkParameterMapping[paramNetwork.NetworkNumber].Add(paramNetwork);
            }
        }
    }
}
