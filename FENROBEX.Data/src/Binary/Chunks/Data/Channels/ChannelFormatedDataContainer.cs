using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels
{
    /// <summary>
    /// Holds decoded channels under the same (index, component) keys as ChannelBaseDataContainer.
    /// </summary>
    public class ChannelFormatedDataContainer
    {
        private readonly Dictionary<Tuple<uint, Guid>, IFormatedData> _channelsCollection;

        public int NumOfChannels { get { return _channelsCollection.Count; } }

        public ChannelFormatedDataContainer()
        {
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, IFormatedData>();
        }

        public ChannelFormatedDataContainer(Dictionary<Tuple<uint, Guid>, IFormatedData> channels)
        {
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, IFormatedData>(channels);
        }
         
        /// <summary>
        /// Each stored channel is decoded once here through GetFormatedData.
        /// </summary>
        public ChannelFormatedDataContainer(ChannelBaseDataContainer channels)
        {
            _channelsCollection = new Dictionary<Tuple<uint, Guid>, IFormatedData>();
             
            foreach (var tmpChannelIndex in channels.GetChannelIndexes())
            {
                if (channels.TryGetChannel(tmpChannelIndex.Item1, out ChannelDataBase tmpChannel , tmpChannelIndex.Item2))
                {
                    IFormatedData tmpFormatedData = tmpChannel.GetFormatedData();

                    AddChannel(tmpChannelIndex, tmpFormatedData);
                }

            }
        }

        public bool TryGetChannel(uint Index, out IFormatedData formatedChannel, Guid? inputCompID = null)
        {
            Guid tmpComponentID = Guid.Empty;
            if (inputCompID != null && inputCompID.HasValue)
                tmpComponentID = inputCompID.Value;

            Tuple<uint, Guid> _index = new Tuple<uint, Guid>(Index, tmpComponentID);

            if (_channelsCollection.ContainsKey(_index))
            {
                formatedChannel = _channelsCollection[_index];
                return true;
            }

            formatedChannel = null;
            return false;
        }

        public bool IsChannelExist(Tuple<uint, Guid> Index)
        {
            if (_channelsCollection.ContainsKey(Index))
                return true;

            return false;
        }

        public void RemoveChannel(Tuple<uint, Guid> Index)
        {
            _channelsCollection.Remove(Index);
        }

        public void FreeChannelData(Tuple<uint, Guid> Index)
        {
            if (_channelsCollection.TryGetValue(Index, out IFormatedData tmpChannel))
                tmpChannel.FreeData();
        }

        /// <summary>
        /// Duplicate keys are ignored, so the first channel added for a key stays.
        /// </summary>
        public void AddChannel(Tuple<uint, Guid> Index, IFormatedData Channel)
        {
            if (!_channelsCollection.ContainsKey(Index))
            {
                _channelsCollection.Add(Index, Channel);
            }
        }

        public List<Tuple<uint, Guid>> GetChannelIndexes()
        {
            return _channelsCollection.Keys.ToList();
        }

        public List<IFormatedData> GetChannels()
        {
            return new List<IFormatedData>(_channelsCollection.Values);
        }

        public Dictionary<Tuple<uint, Guid>, IFormatedData> GetChannelsAndData()
        {
            return new Dictionary<Tuple<uint, Guid>, IFormatedData>((_channelsCollection));
        }

        public void RemoveChaneelsWithNoData()
        {
            List<Tuple<uint, Guid>> ToRemove = new List<Tuple<uint, Guid>>();

            foreach (var item in _channelsCollection)
                if (item.Value == null)
                    ToRemove.Add(item.Key);

            foreach (var item in ToRemove)
                _channelsCollection.Remove(item);
        }

        /// <summary>
        /// Adds 4 bytes per channel and one int on top of the channel sizes.
        /// </summary>
        public long GetSizeInBytes()
        {
            long sizeInBytes = 0;

            foreach (var item in _channelsCollection.Values)
            {
                sizeInBytes += item.GetSizeInBytes();
            }

            sizeInBytes += _channelsCollection.Values.Count * 4;
            sizeInBytes += sizeof(int);

            return sizeInBytes;
        }

        /// <summary>
        /// Keeps every channel at the same cycle count. A channel missing from newData is padded at
        /// the end with newNumOfCycles, and a channel only in newData is padded at the start with
        /// prevNumOfCycles before it is added.
        /// </summary>
        public void UnionData(ChannelFormatedDataContainer newData, uint prevNumOfCycles, uint newNumOfCycles)
        {
            foreach (var ch in _channelsCollection)
            {
                if (newData.TryGetChannel(ch.Key.Item1, out IFormatedData newCh, ch.Key.Item2))
                {
                    ch.Value.UnionData(newCh, prevNumOfCycles, newNumOfCycles);
                }
                else
                {
                    ch.Value.PadEndDataWithZero(newNumOfCycles);
                }
            }

            // The second loop runs after the first, so channels moved in from newData are not
            // merged or padded a second time. They are added by reference, not copied.
            foreach (var newCh in newData._channelsCollection)
            {
                if (!_channelsCollection.ContainsKey(newCh.Key))
                {
                    newCh.Value.PadStartDataWithZero(prevNumOfCycles);
                    _channelsCollection.Add(newCh.Key, newCh.Value);
                }
            }
        }
    }
}
