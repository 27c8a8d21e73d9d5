using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Data.Events.Filters
{
    /// <summary>
    /// Channels filter class.
    /// </summary>
    public class ChannelsFilter : FilterBase
    {
        /// <summary>
        /// Channels.
        /// </summary>
        private HashSet<int> _channels;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChannelsFilter() : base(FilterTypeEnum.CHANNELS)
        {
            this._channels = new HashSet<int>();
        }

        /// <summary>
        /// Add channel to channels.
        /// </summary>
        /// <param name="channel">Channel nummber</param>
        /// <returns>True if adding succeed else false</returns>
        public bool AddChannel(int channel)
        {
            // The filter holds at most 4 distinct channels. Once full, even a channel already
            // present returns false, before the duplicate check runs.
            if (this._channels.Count >= 4)
            {
                return false;
            }

            if (this._channels.Contains(channel))
            {
                return false;
            }

            this._channels.Add(channel);
            return true;
        }

        /// <summary>
        /// Adding range of channels.
        /// </summary>
        /// <param name="minChannel">Min channel number</param>
        /// <param name="maxChannel">Max channle number</param>
        public void AddChannels(int minChannel, int maxChannel)
        {
            // Only the range width is checked, not the room left. Adding 1..4 to a filter that
            // already holds 3 other channels can leave more than 4. A range with max below min
            // adds nothing and does not throw.
            if (maxChannel - minChannel + 1 > 4)
            {
                throw new Exception("Can't insert more than 4 channels to filter");
            }

            for (int i = minChannel; i <= maxChannel; i++)
            {
                if (!this._channels.Contains(i))
                {
                    this._channels.Add(i);
                }
            }
        }

        /// <summary>
        /// Get channels.
        /// </summary>
        /// <returns>RRet copy of channels list</returns>
        public HashSet<int> GetChannels()
        {
            // Returns a copy, so changing the result never alters the filter.
            return new HashSet<int>(this._channels);
        }

        /// <summary>
        /// Remove channel from channels list.
        /// </summary>
        /// <param name="channel">Channel number</param>
        /// <returns>True if channel found and removed else false</returns>
        public bool RemoveChannel (int channel)
        {
            if (!this._channels.Contains(channel))
            {
                return false;
            }

            this._channels.Remove(channel);
            return true;
        }

        /// <summary>
        /// Checks if channel number already exists in channels list,
        /// </summary>
        /// <param name="channel">Channel number</param>
        /// <returns>True if exists else false</returns>
        public bool IsChannelExists (int channel)
        {
            return this._channels.Contains(channel);
        }

        /// <summary>
        /// Equals filter object
        /// </summary>
        /// <param name="obj">Other object</param>
        /// <returns>True if equals else false</returns>
        public override bool Equals(object obj)
        {
            ChannelsFilter filter = obj as ChannelsFilter;

            if (filter == null)
            {
                return false;
            }

            HashSet<int> otherObjChannels = filter.GetChannels();

            if (this._channels.Count != otherObjChannels.Count)
            {
                return false;
            }

            foreach (int channel in this._channels)
            {
                if (!otherObjChannels.Contains(channel))
                {
                    return false;
                }
            }

            // After the channel sets match, the base comparison decides the rest. Channel order
            // never matters, because the sets are compared by membership.
            return base.Equals(obj);
        }

        /// <summary>
        /// Get hash code
        /// </summary>
        /// <returns>Hash code value</returns>
        public override int GetHashCode()
        {
            // Channels are left out of the hash. Filters that compare equal still get the same
            // hash, since it depends only on the base part.
            return base.GetHashCode();
        }

        /// <summary>
        /// Values to string.
        /// </summary>
        /// <returns>All channels divide by ','</returns>
        public override string ValuesToString()
        {
            // Channels are joined in set order. For {1, 2, 3} the loop builds "1,2,3," and the
            // trailing comma is stripped to give "1,2,3". An empty filter returns "".
            string str = "";

            foreach (int channel in this._channels)
            {
                str += channel.ToString() + ",";
            }

            if (str.Length == 0)
            {
                return str;
            }

            return str.Remove(str.Count() - 1);
        }

        /// <summary>
        /// Checks if event passed filter.
        /// </summary>
        /// <param name="ev">Event</param>
        /// <returns>True if event passed filter else false</returns>
        public override bool IsEventPassFilter(EventBase ev)
        {
            PQEvent pqEvent = ev as PQEvent;

            if (pqEvent == null)
            {
                return false;
            }

            // The event passes when it shares at least one channel with the filter. An empty
            // filter matches no event, and an event that is not a PQEvent never passes.
            foreach (int filterChannel in this._channels)
            {
                foreach (int eventChannel in pqEvent.Channels)
                {
                    if (filterChannel == eventChannel)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets filter fields bytes.
        /// </summary>
        /// <param name="numOfFilterFields">Num of filter fields (this)</param>
        /// <returns></returns>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> ret = new List<byte>();

            // Each channel adds 5 bytes: one relationship byte, then the channel as a 4-byte uint
            // in platform byte order. Three channels give 15 bytes. A negative channel wraps on
            // the uint cast.
            foreach (int channel in this._channels)
            {
                ret.Add((byte)Enums.MDAPSearchFieldsRelationship.SIGNLE_FIELD_RELATIONSHIP);
                ret.AddRange(BitConverter.GetBytes((uint)channel));
            }

            // One filter field per channel, so the count always equals the number of 5-byte groups
            // above.
            numOfFilterFields = this._channels.Count;
            return ret;
        }
    }
}
