using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.ElectricalMapping;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// Time-indexed electrical configuration for the whole system, keyed by network ID, feeder ID
    /// or channel ID.
    /// </summary>
    public class SystemElectricalMappingByTime
    {
        #region Properties

        public Dictionary<uint, NetworkMappingSortedByTime> NetworkMapping { get; set; }


        public Dictionary<uint, FeederMappingSortedByTime> FeedersWithoutNetworksByTime { get; set; }

        /// <summary>
        /// channel type by time for each channel
        /// </summary>
        public Dictionary<uint, ChannelTypesSortedByTime> ChannelTypeMapping { get; set; }

        /// <summary>
        /// channel mappingswith phase by time for each channel
        /// </summary>
        public Dictionary<uint, PhaseSortedByTimes> ChannelToPhaseMapping { get; set; }

        /// <summary>
        /// virtual channels to others channels (for computed channels)
        /// </summary>
        public Dictionary<uint, ChannelMappingSortedByTime> VirtualToPhysicals { get; set; }


        /// <summary>
        /// naming configuration by time 
        /// </summary>
        public Dictionary<uint, NameSortedByTime> ChannelToName { get; set; }


        #endregion

        #region Construction

        /// <summary>
        /// ctor
        /// </summary>
        public SystemElectricalMappingByTime()
        {
            this.NetworkMapping = new Dictionary<uint, NetworkMappingSortedByTime>();
            this.ChannelTypeMapping = new Dictionary<uint, ChannelTypesSortedByTime>();
            this.ChannelToPhaseMapping = new Dictionary<uint, PhaseSortedByTimes>();
            this.VirtualToPhysicals = new Dictionary<uint, ChannelMappingSortedByTime>();
            this.FeedersWithoutNetworksByTime = new Dictionary<uint, FeederMappingSortedByTime>();
            this.ChannelToName = new Dictionary<uint, NameSortedByTime>();
        }

        /// <summary>
        /// add channel id and its naming configuration to map
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="nameAndTimes"></param>
        public void AddChannelNameData(uint channel, NameSortedByTime nameAndTimes)
        {
            // The AddChannel methods use Dictionary.Add, so a channel ID that is already present
            // throws ArgumentException rather than merging.
            this.ChannelToName.Add(channel, nameAndTimes);
        }

        /// <summary>
        /// add channel id and its phase configuration
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="phasesAndTimes"></param>
        public void AddChannelPhaseData(uint channel, PhaseSortedByTimes phasesAndTimes)
        {
            this.ChannelToPhaseMapping.Add(channel, phasesAndTimes);
        }

        /// <summary>
        /// add channel id and its types
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="types"></param>
        public void AddChannelType(uint channelID, ChannelTypesSortedByTime types)
        {
            this.ChannelTypeMapping.Add(channelID, types);
        }

        /// <summary>
        /// add channel id and its virtual channels, and factors
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="physicalAndFactor"></param>
        public void AddVirtualToPhysical(uint channelID, ChannelMappingSortedByTime physicalAndFactor)
        {
            this.VirtualToPhysicals.Add(channelID, physicalAndFactor);
        }



        /// <summary>
        /// init chanel types dic
        /// </summary>
        /// <param name="mappingOfChannelsTypes"></param>
        public void InitChannelsTypes(Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> mappingOfChannelsTypes)
        {
            foreach (var item in mappingOfChannelsTypes)
            {
                ChannelTypesSortedByTime currentChannelTypes = new ChannelTypesSortedByTime();

                var channelConfigurationWithTimes = item.Value.ConfigurationsList;
                for (int i = 0; i < channelConfigurationWithTimes.Count; i++)
                {
                    ConfigurationValueAndTimes<BaseValue> cfgValWithTimes = channelConfigurationWithTimes[i];

                    // Assumes every value is an FENROBEXValue<byte>. Any other type makes the "as"
                    // cast return null, and reading Value then throws.
                    byte value = (cfgValWithTimes.Value as FENROBEXValue<byte>).Value;
                    // The byte is cast straight to the enum with no range check, so unknown
                    // numbers pass through as undefined enum values.
                    ChannelTypeAndTimes currnetCfg = new ChannelTypeAndTimes((ChannelTypeEnum)value, cfgValWithTimes.StartTime, cfgValWithTimes.EndTime);
                    currentChannelTypes.Add(currnetCfg);
                }

                // Throws if the channel already has types, including types added earlier through
                // AddChannelType.
                this.ChannelTypeMapping.Add(item.Key, currentChannelTypes);

            }
        }

        /// <summary>
        /// add network mapping and its time to existing network map
        /// </summary>
        /// <param name="netID"></param>
        /// <param name="networkMappingWithTime"></param>
        public void AddNetworkMap(uint netID, MappingWithTimes networkMappingWithTime)
        {
            if (networkMappingWithTime == null)
            {
                throw new ArgumentNullException("networkMappingWithTime");
            }
            if (!this.NetworkMapping.ContainsKey(netID))
            {
                // Creates the network entry on first use, so feeders and network maps can arrive
                // in any order.
                this.NetworkMapping.Add(netID, new NetworkMappingSortedByTime());
            }
            this.NetworkMapping[netID].AddNetworkMap(networkMappingWithTime);
        }

        /// <summary>
        /// add feeder mapping and its time to existing network map
        /// </summary>
        /// <param name="netID"></param>
        /// <param name="feederMappingWithTime"></param>
        public void AddFeederMapToNetwork(uint netID, MappingWithTimes feederMappingWithTime)
        {
            if (feederMappingWithTime == null)
            {
                throw new ArgumentNullException("feederMappingWithTime");
            }
            if (!this.NetworkMapping.ContainsKey(netID))
            {
                this.NetworkMapping.Add(netID, new NetworkMappingSortedByTime());
            }
            this.NetworkMapping[netID].AddFeederMap(feederMappingWithTime);
        }


        /// <summary>
        /// add feeder without network map
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="feederMappingWithTime"></param>
        public void AddFeederMapWithoutNetwork(uint feederID, MappingWithTimes feederMappingWithTime)
        {
            if (feederMappingWithTime == null)
            {
                throw new ArgumentNullException("feederMappingWithTime");
            }

            FeederMappingSortedByTime feeder;
            if (!this.FeedersWithoutNetworksByTime.TryGetValue(feederID, out feeder))
            {
                feeder = new FeederMappingSortedByTime();
                this.FeedersWithoutNetworksByTime[feederID] = feeder;
            }
            // The result of TryAdd is discarded, so a duplicate start time or a null mapping is
            // dropped without notice. Null was already rejected above.
            feeder.TryAdd(feederMappingWithTime);
        }

        #endregion

        #region METHODS

        public override bool Equals(object obj)
        {
            SystemElectricalMappingByTime other = obj as SystemElectricalMappingByTime;
            if (other == null)
            {
                return false;
            }


            // Only NetworkMapping is compared; the channel dictionaries and the feeders without a
            // network do not affect equality.
            if (other.NetworkMapping.Count != this.NetworkMapping.Count)
            {
                return false;
            }

            foreach (uint key in other.NetworkMapping.Keys.ToList())
            {
                if (!NetworkMapping.ContainsKey(key))
                {
                    return false;
                }

                if (!NetworkMapping[key].Equals(other.NetworkMapping[key]))
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// get all feeders that has the specific network number
        /// </summary>
        /// <param name="networkNumber"></param>
        /// <param name="feeders">feeders that has the spesific network</param>
        /// <returns>true if the network has related feeders</returns>
        public bool TryGetFeedersWithNetwork(uint networkNumber, out List<uint> feeders)
        {
            feeders = null;
            NetworkMappingSortedByTime networks;
            if (!this.NetworkMapping.TryGetValue(networkNumber, out networks))
            {
                return false;
            }

            // Returns the feeder IDs ever attached to the network, across all times, not just the
            // current ones.
            feeders = networks.FeederCollection.Keys.ToList();

            return true;
        }

        /// <summary>
        /// get the network that the feeder is (or was) attached to
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="networkNumber">the feeder's network</param>
        /// <returns>true if a network has the feeder</returns>
        public bool TryGetNetwork(uint feederID, out uint networkNumber)
        {
            foreach (KeyValuePair<uint, NetworkMappingSortedByTime> network in this.NetworkMapping)
            {
                if (network.Value.FeederCollection.ContainsKey(feederID))
                {
                    networkNumber = network.Key;
                    return true;
                }
            }

            networkNumber = 0;
            return false;
        }

        /// <summary>
        /// if the mapping is empty
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Looks only at the network mappings, so channel or network-less feeder data alone
            // still counts as empty.
            return this.NetworkMapping.Count == 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        #endregion
    }
}
