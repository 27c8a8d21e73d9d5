using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels
{
    /// <summary>
    /// Holds channels keyed by channel index together with a component ID, so the same index can
    /// appear once for each component. A lookup without a component ID uses Guid.Empty.
    /// </summary>
    public class ChannelBaseDataContainer
    {
        private readonly Dictionary<Tuple<uint, Guid>, ChannelDataBase> _channelsCollection;

        public int NumOfChannels { get { return _channelsCollection.Count; } }
         
        public ChannelBaseDataContainer()
        {
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, ChannelDataBase>();
        }

        /// <summary>
        /// The passed dictionary is not read, so the container always starts empty.
        /// </summary>
        public ChannelBaseDataContainer(Dictionary<uint, ChannelDataBase> channels)
        {
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, ChannelDataBase>();
        }

        public ChannelBaseDataContainer(ChannelBaseDataContainer channels)
        {
            // Copies the key/value pairs only, so both containers share the same channel objects.
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, ChannelDataBase>(channels._channelsCollection);
        }

        public bool TryGetChannel(uint index, out ChannelDataBase Channel, Guid? inputCompID = null)
        {
            Guid tmpComponentID = Guid.Empty;
            if (inputCompID != null && inputCompID.HasValue)
                tmpComponentID = inputCompID.Value;

            Tuple<uint, Guid> _index = new Tuple<uint, Guid>(index, tmpComponentID);


            // The key is a Tuple, so it matches by value, not by reference: a new tuple with the
            // same index and component finds the stored channel.
            if (_channelsCollection.TryGetValue(_index, out Channel))
                return true;

            Channel = null;
            return false;
        }

        public bool IsChannelExist(uint index, Guid? inputCompID = null)
        {
            Guid tmpComponentID = Guid.Empty;
            if (inputCompID != null && inputCompID.HasValue)
                tmpComponentID = inputCompID.Value;

            Tuple<uint, Guid> _index = new Tuple<uint, Guid>(index, tmpComponentID);

            if (_channelsCollection.ContainsKey(_index))
                return true;

            return false;
        }

        public void RemoveChannel(uint index, Guid? inputCompID = null)
        {
            Guid tmpComponentID = Guid.Empty;
            if (inputCompID != null && inputCompID.HasValue)
                tmpComponentID = inputCompID.Value;

            Tuple<uint, Guid> _index = new Tuple<uint, Guid>(index, tmpComponentID);

            _channelsCollection.Remove(_index);
        }

        /// <summary>
        /// An existing key is left untouched, so a second add with the same index and component is
        /// silently ignored and does not replace the channel.
        /// </summary>
        public void AddChannel(uint index, Guid compID, ChannelDataBase Channel)
        {
            Tuple<uint, Guid> _index = new Tuple<uint, Guid>(index, compID);

            if (!_channelsCollection.ContainsKey(_index))
                _channelsCollection.Add(_index, Channel);
        }

        public List<Tuple<uint,Guid>> GetChannelIndexes()
        {
            return _channelsCollection.Keys.ToList();
        }

        /// <summary>
        /// Returns a new dictionary, so callers can add or remove entries without changing this
        /// container, but the channel objects are shared.
        /// </summary>
        public Dictionary<Tuple<uint, Guid>, ChannelDataBase> GetChannelsDataAndIndexes()
        {
            return new Dictionary<Tuple<uint, Guid>, ChannelDataBase>((_channelsCollection));
        }

        public List<ChannelDataBase> GetChannels()
        {
            return new List<ChannelDataBase>(_channelsCollection.Values);
        }

        public List<Tuple<uint, Guid>> GetHarmonicsChannelsIndexes()
        {
            List<Tuple<uint, Guid>> HarmonicsIndexes = new List<Tuple<uint, Guid>>();

            foreach (var Channel in _channelsCollection)
                if (Channel.Value is HarmonicAverage.ChannelHarmonicsAverage)
                    HarmonicsIndexes.Add(Channel.Key);

            return HarmonicsIndexes;
        }

        /// <summary>
        /// Removes the entries in a second pass because a Dictionary cannot be changed while it is
        /// being enumerated.
        /// </summary>
        public void RemoveChaneelsWithNoData()
        {
            List<Tuple<uint, Guid>> ToRemove = new List<Tuple<uint, Guid>>();

            foreach (var item in _channelsCollection)
                if (item.Value.Data == null)
                    ToRemove.Add(item.Key);

            foreach (var item in ToRemove)
                _channelsCollection.Remove(item);
        }

        /// <summary>
        /// Returns the first synchronizer found in dictionary order. On false the output is index 0
        /// with Guid.Empty, which is still a valid key, so callers must check the return value.
        /// </summary>
        public bool TryGetSynchronizeChannel(out Tuple<uint, Guid> channel)
        {
            channel = new Tuple<uint, Guid>(0, Guid.Empty);

            foreach (var tmp in _channelsCollection)
            {
                if (tmp.Value.IsChannelSynchronizer)
                {
                    channel = tmp.Key;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses only the first channel in enumeration order, so this assumes all channels hold the
        /// same number of cycles.
        /// </summary>
        public bool TryGetNumberOfCycles(out int numOfCycles)
        {
            numOfCycles = 0;

            if (_channelsCollection == null || _channelsCollection.Count == 0)
                return false;

            return _channelsCollection.First().Value.TryGetNumberOfCycles(out numOfCycles);
        }

        public void Clear()
        {
            _channelsCollection.Clear();
        }
    }
}
