/*
 * Carries five inputs together as one struct value: the identifier-to-channel mapping, a
 * parameter, the topology, per-channel configurations keyed by int, and a base signal container.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Data
{
    public struct BuildSignalsFunctionContainer
    {
        public ElectricalToChannelsCollection ElectricalToChannels;
        public NetworkFeederMeasurementParameter Parameter;
        public TopologyEnum Topology;
        /// <summary>
        /// Copying the struct copies only references, so all copies share this dictionary and the
        /// same ElectricalToChannelsCollection.
        /// </summary>
        public Dictionary<int, ConfigurationsOfChannel> ConfigurationsOfChannels;
        public ChannelBaseDataContainer BaseSignalsContainer;

        /// <summary>
        /// Assigns the arguments as given, with no validation; a default-constructed instance
        /// instead leaves every reference field null.
        /// </summary>
        public BuildSignalsFunctionContainer(ElectricalToChannelsCollection electricalToChannels, NetworkFeederMeasurementParameter parameter, TopologyEnum topology, Dictionary<int, ConfigurationsOfChannel> configurationsOfChannels, ChannelBaseDataContainer baseSignalsContainer)
        {
            this.ElectricalToChannels = electricalToChannels;
            this.Parameter = parameter;
            this.Topology = topology;
            this.ConfigurationsOfChannels = configurationsOfChannels;
            this.BaseSignalsContainer = baseSignalsContainer;
        }
    }
}
