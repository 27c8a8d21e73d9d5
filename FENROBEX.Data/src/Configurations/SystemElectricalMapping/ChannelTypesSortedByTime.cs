using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// sorted list of channel types by their time
    /// </summary>
    public class ChannelTypesSortedByTime
    {
        private List<ChannelTypeAndTimes> _sortedList = null;

        public ChannelTypesSortedByTime()
        {
            _sortedList = new List<ChannelTypeAndTimes>();
        }

        /// <summary>
        /// get the sorted list
        /// </summary>
        public List<ChannelTypeAndTimes> SortedList
        {
            get { return this._sortedList; }
        }

        /// <summary>
        /// add to the sorted list a channel types and its times
        /// </summary>
        /// <param name="channelTypes"></param>
        public void Add(ChannelTypeAndTimes channelTypes)
        {
            // Re-sorts the whole list after every insert, so n adds cost n sorts. Duplicates are
            // not rejected here; callers that need one entry per start time check IsExists first.
            _sortedList.Add(channelTypes);
            _sortedList.Sort();
        }

        /// <summary>
        /// if there is configurations in this time
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExists(ChannelTypeAndTimes data)
        {
            // Matches on start time only, so an entry with the same start but a different end or
            // type still counts as existing.
            foreach (ChannelTypeAndTimes item in _sortedList)
            {
                if (item.StartTime == data.StartTime)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            ChannelTypesSortedByTime other = obj as ChannelTypesSortedByTime;
            if (other == null)
            {
                return false;
            }
            // Compares position by position, which depends on both lists being sorted. Equal start
            // times in an unstable sort can leave equal contents in different orders and so report
            // them unequal.
            var otherList = other.SortedList;
            if (this._sortedList.Count != otherList.Count)
            {
                return false;
            }
            for (int i = 0; i < this._sortedList.Count; i++)
            {
                if (!this._sortedList[i].Equals(otherList[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
