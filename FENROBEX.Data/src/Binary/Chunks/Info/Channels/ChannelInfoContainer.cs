/*
 * Keeps channel descriptions keyed by an integer channel index. Callers either insert a complete
 * ChannelInfo or build one up parameter by parameter from raw bytes, which creates the entry on
 * first use. Lookups go through TryGetChannel, and GetChannelIndexes lists the keys present.
 */
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Binary.Chunks.Info.Channels
{
    public class ChannelInfoContainer
    {
        /// <summary>
        /// Each index maps to at most one ChannelInfo, and nothing here removes entries.
        /// </summary>
        Dictionary<Int32, ChannelInfo> _ChannelsCollection;

        #region Constructors
        public ChannelInfoContainer()
        {
            _ChannelsCollection = new Dictionary<Int32, ChannelInfo>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add Channel info to collection of channels
        /// </summary>
        /// <param name="ChannelInfo"></param>
        public void AddChannelInfo(Int32 Index, ChannelInfo ChannelInfo)
        {
            //check param
            if (ChannelInfo == null)
            {
                throw new NullReferenceException("ChannelInfo");
            }

            // Dictionary.Add throws ArgumentException if the index is already present, including
            // an entry created earlier by AddInfoChannelParameter.
            _ChannelsCollection.Add(Index, ChannelInfo);
        }
        /// <summary>
        /// Try get channel information by index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="channelInfo"></param>
        /// <returns></returns>
        public bool TryGetChannel(Int32 index, out ChannelInfo channelInfo)
        {
            // The out value stays null whenever the method returns false.
            channelInfo = null;
            if (!_ChannelsCollection.ContainsKey(index))
            {
                return false;
            }
            channelInfo = _ChannelsCollection[index];
            return true;
        }
        public void AddInfoChannelParameter(Int32 Index, 
            Binary.Enums.ChannelInfoPRMType ParamType, Byte[] Value)
        {
            //test if index exsist
            ChannelInfo channelInfo;
            // An unknown index gets an empty ChannelInfo first, so parameters can arrive in any
            // order and later ones update the same object.
            if (!_ChannelsCollection.ContainsKey(Index))
            {
                //create new channel information
                channelInfo = new ChannelInfo();
                //add to collection
                _ChannelsCollection.Add(Index, channelInfo);
            }
            else
            {
                //get information from collection
                channelInfo = _ChannelsCollection[Index];
            }


            //fill channel info based on parameter type
            switch (ParamType)
            {
                // Parameter types other than these four leave the entry unchanged, though it has
                // still been created above.
                case Enums.ChannelInfoPRMType.Type:
                    // Only the first byte is read and cast, so byte 3 becomes the member whose
                    // value is 3; an empty array throws IndexOutOfRangeException.
                    channelInfo.Type = ConvertByteToChannelDataType(Value[0]);
                    break;

                case Enums.ChannelInfoPRMType.MultiplyFactor:
                    // Reads four bytes from offset 0 as a float in this machine's byte order; any
                    // later bytes are ignored.
                    channelInfo.MultiplyFactor = BitConverter.ToSingle(Value, 0);
                    break;

                case Enums.ChannelInfoPRMType.Tag:
                    channelInfo.Tag = ConvertByteToChannelTagType(Value[0]);
                    break;

                case Enums.ChannelInfoPRMType.Nominal:
                    // Reads eight bytes from offset 0 as a double, in the same way.
                    channelInfo.Nominal = BitConverter.ToDouble(Value, 0);
                    break;
            }

        }
        /// <summary>
        /// Get list of channel indexes
        /// </summary>
        /// <returns></returns>
        public List<int> GetChannelIndexes()
        {
            // Returns a new list, so changing it does not affect the collection.
            return _ChannelsCollection.Keys.ToList();
        }
        #endregion

        #region Privates
        private TagConfigEnum ConvertByteToChannelTagType(Byte ByteToConvert)
        {
            try
            {
                return (TagConfigEnum)ByteToConvert;
            }
            catch
            {
                throw new InvalidCastException("Channel Tag Type " + ByteToConvert.ToString());
            }
        }
        private ChannelPQZTypeEnum ConvertByteToChannelDataType(Byte ByteToConvert)
        {
            try
            {
                return (ChannelPQZTypeEnum)ByteToConvert;
            }
            catch
            {
                throw new InvalidCastException("Channel Data Type " + ByteToConvert.ToString());
            }
        }
        #endregion
    }
}
