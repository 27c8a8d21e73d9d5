/*
 * Keeps a two-way lookup between signal identifiers and channel numbers in two dictionaries that
 * Add fills together. The identifier side relies on SignalIdentifier's Equals and GetHashCode, so
 * equal identifiers built separately reach the same entry.
 */
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Data
{
    public class ElectricalToChannelsCollection
    {
        Dictionary<SignalIdentifier, uint> _mapping;
        /// <summary>
        /// Reverse map from a channel number back to the identifier most recently added for it.
        /// </summary>
        Dictionary<uint, SignalIdentifier> _channelToElectricalMap;

        public ElectricalToChannelsCollection()
        {
            _mapping = new Dictionary<SignalIdentifier, uint>();
            _channelToElectricalMap = new Dictionary<uint, SignalIdentifier>();
        }

        /// <summary>
        /// Both dictionaries are handed out directly, so changes made through these properties
        /// bypass Add and affect only the map that was changed.
        /// </summary>
        public Dictionary<uint, SignalIdentifier> ChannelToelectricalMap { get { return _channelToElectricalMap; } }

        public Dictionary<SignalIdentifier, uint> Mapping { get { return _mapping; } }

        /// <summary>
        /// Counts only the identifier-to-channel map.
        /// </summary>
        public int Count { get { return _mapping.Count; } }

        /// <summary>
        /// Indexer assignment overwrites an existing key instead of throwing, in both maps.
        /// </summary>
        public void Add(SignalIdentifier electricalConfigs, uint channelID)
        {
            _mapping[electricalConfigs] = channelID;

            _channelToElectricalMap[channelID] = electricalConfigs;
        }

        /// <summary>
        /// Same as the uint overload, using channelValue.ID as the channel number.
        /// </summary>
        public void Add(SignalIdentifier electricalConfigs, IDAndStartEndTimes channelValue)
        {
            _mapping[electricalConfigs] = channelValue.ID;

            _channelToElectricalMap[channelValue.ID] = electricalConfigs;
        }

        public bool TryGet(SignalIdentifier electricalConfigs, out uint channelID)
        {

            channelID = 0;

                return _mapping.TryGetValue(electricalConfigs, out channelID);
            
        }

        /// <summary>
        /// On a miss, electricalConfig is set to null by TryGetValue.
        /// </summary>
        public bool TryGet(uint channelID, out SignalIdentifier electricalConfig)
        {
            
                return _channelToElectricalMap.TryGetValue(channelID, out electricalConfig);
            
        }

        public bool isExists(SignalIdentifier electricalConfigs)
        {

                return !(_mapping.ContainsKey(electricalConfigs));
           
        }


    }
}
