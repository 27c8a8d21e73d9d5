/*
 * Builds an in-memory lookup of networks, feeders and channels from an XML string and answers
 * queries about it. The constructor hands the XML to
 * XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap, which fills the forward maps through
 * out parameters. It then derives two reverse maps from them: feeder to network, and channel to
 * channel type. A null or empty string gives a map whose collections are all empty, so queries
 * return false or empty results. No member changes the map after construction, but several getters
 * return the internal lists and dictionaries themselves, so a caller that edits them edits this
 * map.
 */
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    public class SystemElectricalMap
    {
        /// <summary>
        /// Network Id, list of feeders id
        /// </summary>
        private Dictionary<uint, List<uint>> _networkWithFeedersMap = null;

        /// <summary>
        /// Feeder id is the key and network id is the value.
        /// </summary>
        private Dictionary<uint, uint> _feederNetworkMap = null;

        /// <summary>
        /// Feeders that belong to no network; the constructor also enters each of them in
        /// _feederNetworkMap under network 0.
        /// </summary>
        private List<uint> _feedersWithoutNetwork = null;


        /// <summary>
        /// Channel type to channels numbers
        /// </summary>
        private Dictionary<ChannelTypeEnum, List<uint>> _channelTypeToChannelMap = null;

        /// <summary>
        /// Key: Channel, Value: ChannelType.
        /// </summary>
        private Dictionary<uint, ChannelTypeEnum> _chanelToChanelTypeMap = null;

        /// <summary>
        /// Topology of each feeder, keyed by feeder id and read only by TryGetTopologyByFeeder.
        /// </summary>
        private Dictionary<uint, TopologyEnum> _feederTopology = null;

        /// <summary>
        /// Tag of each channel; GetChannelToTagMap returns this dictionary itself, not a copy.
        /// </summary>
        private Dictionary<uint, TagConfigEnum> _channelToTagMap = null;

        /// <summary>
        /// Display names by network id; GetNetworkName falls back to the id as text when a name is
        /// missing.
        /// </summary>
        private Dictionary<uint, string> _networkName = null;

        private Dictionary<uint, string> _feederName = null;

        /// <summary>
        /// Channel names have no fallback: TryGetChannelName simply reports false for an unnamed
        /// channel.
        /// </summary>
        private Dictionary<uint, string> _channelName = null;

        private Dictionary<uint, UnitBase> _channelToUnits = null;

        /// <summary>
        /// Filled by the parser and returned as a fresh list by GetAllExistingVirtualChannels,
        /// apart from the channel-type maps.
        /// </summary>
        private HashSet<uint> _allExistingChannels = null;

        /// <summary>
        /// Kept verbatim so GetXML can return the exact input; it is empty when the constructor got
        /// null or empty text.
        /// </summary>
        private string _xmlFormat = null;

        public SystemElectricalMap(string networksWithFeedersXmlStr)
        {
            // Empty input still creates every collection, so the getters below can use the fields
            // without null checks.
            if (string.IsNullOrEmpty(networksWithFeedersXmlStr))
            {
                _xmlFormat = string.Empty;
                _feederTopology = new Dictionary<uint, TopologyEnum>();
                _networkWithFeedersMap = new Dictionary<uint, List<uint>>();
                _feederNetworkMap = new Dictionary<uint, uint>();
                _channelTypeToChannelMap = new Dictionary<ChannelTypeEnum, List<uint>>();
                _chanelToChanelTypeMap = new Dictionary<uint, ChannelTypeEnum>();
                _networkName = new Dictionary<uint, string>();
                _feederName = new Dictionary<uint, string>();
                _feedersWithoutNetwork = new List<uint>();

                _channelToTagMap = new Dictionary<uint, TagConfigEnum>();
                _channelName = new Dictionary<uint, string>();
                _channelToUnits = new Dictionary<uint, UnitBase>();

                _allExistingChannels = new HashSet<uint>();

            }
            else
            {
                try
                {
                    _xmlFormat = networksWithFeedersXmlStr;

                    // The parser fills only the forward maps; _feederNetworkMap and
                    // _chanelToChanelTypeMap are not among its outputs and must be derived below.
                    XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap(networksWithFeedersXmlStr,
                                                                               out _feederTopology,
                                                                               out _networkWithFeedersMap,
                                                                               out _feedersWithoutNetwork,
                                                                               out _channelTypeToChannelMap,
                                                                               out _channelToTagMap,
                                                                               out _channelName,
                                                                               out _networkName,
                                                                               out _feederName,
                                                                               out _channelToUnits,
                                                                               out _allExistingChannels);

                    // Initialize other.
                    _feederNetworkMap = new Dictionary<uint, uint>();
                    // Inverts network to feeders. If a feeder is listed under two networks, the
                    // network enumerated last is the one kept.
                    foreach (var networkID in _networkWithFeedersMap.Keys)
                    {
                        foreach(var feederID in _networkWithFeedersMap[networkID])
                        {
                            _feederNetworkMap[feederID] = networkID;
                        }
                    }

                    // Runs after the networked loop, so 0 wins for any feeder that is also
                    // unassigned; e.g. unassigned feeder 7 gives GetFeederNetwork(7) == 0.
                    foreach(var feederWithoutNetworkID in _feedersWithoutNetwork)
                    {
                        _feederNetworkMap[feederWithoutNetworkID] = 0;
                    }

                    _chanelToChanelTypeMap = new Dictionary<uint, ChannelTypeEnum>();
                    // Inverts type to channels; a channel listed under two types keeps the type
                    // enumerated last.
                    foreach (var channelType in _channelTypeToChannelMap.Keys)
                    {
                        foreach(var channelNumber in _channelTypeToChannelMap[channelType])
                        {
                            _chanelToChanelTypeMap[channelNumber] = channelType;
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Feeders without a network are already keys in _feederNetworkMap, so the map alone counts
        /// every feeder once: 3 networked plus 2 unassigned feeders give 5.
        /// </summary>
        public int FeedersCount
        {
            get
            {
                return _feederNetworkMap.Count;
            }
        }
        public string GetXML()
        {
            return _xmlFormat;
        }

        /// <summary>
        /// The list handed out is the one stored in the map, not a copy.
        /// </summary>
        public bool TryGetFeeders(uint networkNumber,out List<uint> feeders) 
        {
            return _networkWithFeedersMap.TryGetValue(networkNumber, out feeders);
        }

        public Dictionary<uint, TagConfigEnum> GetChannelToTagMap()
        {
            return _channelToTagMap;
        }

        /// <summary>
        /// The id itself is the fallback name: feeder 17 with no name entry returns "17".
        /// </summary>
        public string GetFeederName(uint feederID)
        {
            string name = string.Empty;
            if (!_feederName.TryGetValue(feederID,out name))
            {
                name = feederID.ToString();
            }
            return name;
        }
        public bool TryGetFeederName(uint feederID, out string name)
        {
            return _feederName.TryGetValue(feederID, out name);
        }

        public bool TryGetNetwork(uint feeder, out uint network)
        {
            return _feederNetworkMap.TryGetValue(feeder, out network);
        }

        public  string GetNetworkName(uint networkID)
        {
            string name = string.Empty;
            if (!_networkName.TryGetValue(networkID, out name))
            {
                name = networkID.ToString();
            }
            return name;
        }
        public bool TryGetNetworkName(uint networkID, out string name)
        {
            return _networkName.TryGetValue(networkID, out name);
        }

        public bool TryGetChannelsByType(ChannelTypeEnum channelType, out List<uint> channels)
        {
            return _channelTypeToChannelMap.TryGetValue(channelType, out channels);
        }

        public bool TryGetChannelType(uint channelNumber, out ChannelTypeEnum channelType)
        {
            return _chanelToChanelTypeMap.TryGetValue(channelNumber, out channelType);
        }

        public bool TryGetChannelName(uint channel, out string name)
        {
            return _channelName.TryGetValue(channel,out name);
        }

        /// <returns> False if the feeder does not exist. </returns>
        public bool TryGetTopologyByFeeder(uint feeder,out TopologyEnum topology)
        {
            return _feederTopology.TryGetValue(feeder, out topology);
        }

        public IEnumerable<uint> GetAvailableNetworks()
        {
            // A snapshot list of the network keys; unassigned feeders are filed under 0 only in
            // the reverse map, so 0 does not appear here unless the parser put it in the networks
            // map.
            return _networkWithFeedersMap.Keys.ToList<uint>();
        }

        public IEnumerable<uint> GetAvailableFeeders()
        {
            // Unassigned feeders are already keys of _feederNetworkMap, so the set removes the
            // repeats: networked 3 and 4 plus unassigned 5 give {3, 4, 5}, not four entries.
            HashSet<uint> availableFeeders = new HashSet<uint>(new List<uint>().Concat(_feederNetworkMap.Keys.ToList<uint>()).Concat(_feedersWithoutNetwork));
            // A feeder id of 0 is dropped whichever source it came from.
            availableFeeders.Remove(0);

            return (availableFeeders);
        }

        public IEnumerable<uint> GetAvailableChannels()
        {
            // Only channels that have a channel type appear here.
            return _chanelToChanelTypeMap.Keys.ToList<uint>();
        }

        public IEnumerable<uint> GetAllExistingVirtualChannels()
        {
            // The null check covers a parser result of null, so callers always get a list.
            if (_allExistingChannels != null)
            {
                return (_allExistingChannels.ToList<uint>());
            }
            else
            {
                return new List<uint>();
            }

        }

        /// <summary>
        /// Concatenates the channels of ten channel types in this fixed order; channels of any
        /// other type are left out and no duplicates are removed.
        /// </summary>
        public List<uint> GetAvailableAnalogDigitalRelayChannels()
        {
            List<uint> list = new List<uint>();


            List<uint> tmpList = null;

            if (TryGetChannelsByType(ChannelTypeEnum.AnalogInputA, out  tmpList))
            {
                // A type that is absent, or mapped to null, adds nothing.
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }


            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.AnalogOutputA, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.AnalogInputV, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.AnalogOutputV, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.DigitalInput, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.VirtualDigitalInput, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.DigitalOutput, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.Relay, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.ElectricalFrequency, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }
            tmpList = null;
            if (TryGetChannelsByType(ChannelTypeEnum.Vdc, out tmpList))
            {
                if (tmpList != null)
                {
                    list.AddRange(tmpList);
                }
            }




            return list;
        }

        public bool IsEmpty()
        {
            // Feeders decide emptiness; a configuration whose networks list no feeders is still
            // reported empty.
            if (_feederNetworkMap.Count == 0 && _feedersWithoutNetwork.Count == 0)
            {
                return (true);
            }
            return (false);
        }

        /// <returns> Zero if the feeder does not exist in system.</returns>
        public uint GetFeederNetwork(uint feederID)
        {
            // Zero covers both an unassigned feeder and an unknown one; TryGetNetwork tells the
            // two apart.
            uint systemNetwork = 0;
            _feederNetworkMap.TryGetValue(feederID, out systemNetwork);
            return systemNetwork;
        }

        public bool TryGetChannelUnits(uint channel, out UnitBase units)
        {
            units = null;
            return _channelToUnits.TryGetValue(channel, out units);
        } 
        #endregion

    }
}
