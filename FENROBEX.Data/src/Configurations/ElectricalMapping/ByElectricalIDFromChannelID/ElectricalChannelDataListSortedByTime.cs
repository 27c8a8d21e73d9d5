/*
 * Stores IDAndStartEndTimes items in a list that is re-sorted after every change. The lookups rely
 * on that order being ascending StartTime and stop scanning early once start times pass their
 * limit. The constructors, SortedDataCopy, Get, GetAvilableInTimestamp and GetMostUpdated hand out
 * new item copies. GetFirstItem, GetLastItem and Find return the stored objects themselves. Add
 * refuses a second item with the same ID and StartTime.
 */
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;



namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    public class ElectricalChannelDataListSortedByTime
    {
        // List is always sorted
        // always update this member only inside the class constructor
        private List<IDAndStartEndTimes> _sortedData;        

        public ElectricalChannelDataListSortedByTime()
        {
            _sortedData = new List<IDAndStartEndTimes>();
        }

        /// <summary>
        /// Deep-copies and then sorts, so the input order does not matter and the caller's list and
        /// items are not shared.
        /// </summary>
        public ElectricalChannelDataListSortedByTime(List<IDAndStartEndTimes> list)
        {
            _sortedData = CreateDeepCopyToList(list);
            _sortedData.Sort();
        }

        /// <summary>
        /// Goes through SortedDataCopy, so the source items are copied and then copied again by the
        /// list constructor.
        /// </summary>
        public ElectricalChannelDataListSortedByTime(ElectricalChannelDataListSortedByTime list) : this(list.SortedDataCopy)
        { }
        
        /// <summary>
        /// Each read builds a new list of new item copies in O(n); changing that list or its items
        /// leaves this instance untouched.
        /// </summary>
        public List<IDAndStartEndTimes> SortedDataCopy
        {
            get
            {
                return this.CreateDeepCopyToList(_sortedData);
            }
        }

        public int Count
        {
            get { return _sortedData.Count; }
        }

        #region ------------  ADD / REMOVE STATE METHODS  -------------

        public bool Add(uint channelID, long startTime)
        {
            IDAndStartEndTimes item = new IDAndStartEndTimes(channelID, startTime);
            return Add(item);
        }

        /// <summary>
        /// A null item throws. An item with an existing ID and StartTime returns false and changes
        /// nothing. Otherwise the item is appended and the whole list is re-sorted.
        /// </summary>
        public bool Add(IDAndStartEndTimes newData)
        {
            if (newData == null)
            {
                throw new ArgumentNullException("newData");
            }

            if (IsExists(newData.ID, newData.StartTime))
            {
                return false;
            }

            _sortedData.Add(newData);

            _sortedData.Sort();

            return true;
        }

        #endregion
        #region ----------------- CLEAR METHODS ------------------

        public void Clear()
        {
            this._sortedData.Clear();
        }
        #endregion

        #region ----------------- GET METHODS(filtered) ------------------
        public ElectricalChannelDataListSortedByTime Get(long startTime, long endTime)
        {
            if (endTime < startTime)
            {
                throw new System.ArgumentException("The end time is before the start time. startTime =" + startTime.ToString() + " , end time = " + endTime.ToString());
            }

            List<IDAndStartEndTimes> filteredStateMachineDataList = new List<IDAndStartEndTimes>();

            foreach (IDAndStartEndTimes ChannelData in _sortedData)
            {
                // Half-open overlap test. Example: for the range [10,20), an item [5,12) is kept,
                // while [20,30) and [0,10) are not.
                if(ChannelData.StartTime < endTime && startTime < ChannelData.EndTime)
                {
                    filteredStateMachineDataList.Add(new IDAndStartEndTimes(ChannelData));
                }
                // The list is sorted by start, so no later item can start before endTime and the
                // scan can stop.
                if(ChannelData.StartTime > endTime)
                {
                    break;
                }
            }

            return new ElectricalChannelDataListSortedByTime(filteredStateMachineDataList);
        }

        public bool GetAvilableInTimestamp(long timestamp, out IDAndStartEndTimes res)
        {
            res = null;
            foreach (IDAndStartEndTimes item in _sortedData)
            {
                // Finds the first item whose [StartTime, EndTime) holds timestamp. Example: with
                // items [0,10) and [10,20), timestamp 10 fails the first item's end and matches
                // the second.
                if (item.StartTime <= timestamp && timestamp < item.EndTime)
                {
                    res = new IDAndStartEndTimes(item);
                    return true;
                }
                else if (item.StartTime > timestamp)
                {
                    return false;
                }
            }
            return false;
        }

        //----------------- TRY METHODS ---------------
        public IDAndStartEndTimes GetMostUpdated() 
        {
            // Returns a copy of the last item in sorted order, or null when empty.
            if (this._sortedData.Count > 0)
            {
                return (new IDAndStartEndTimes(this._sortedData[this._sortedData.Count-1]));
            }
            else
            {
                return null;
            }
        }

        
        public long GetEarliestTimeStamp()
        {
            // An empty list returns long.MaxValue instead of throwing, so it compares as later
            // than any real start time.
            if (_sortedData.Count > 0)
            {
                return _sortedData[0].StartTime;
            }
            return long.MaxValue;
        }

        public IDAndStartEndTimes GetFirstItem()
        {
            // Returns the stored instance, not a copy; changing its times can leave the list out
            // of order.
            if (_sortedData.Count > 0)
            {
                return _sortedData[0];
            }
            return null;
        }

        public IDAndStartEndTimes GetLastItem()
        {
            // Returns the stored instance, not a copy, just like GetFirstItem.
            if (_sortedData.Count > 0)
            {
                return _sortedData[_sortedData.Count-1];
            }
            return null;
        }
        
        #endregion

        internal void CheckOverlapTimeWithPrevConfig(long startTimeOfNewConfig)
        {
            // Only the last item is checked, and ends that just touch are allowed. Example: with a
            // last item of [0,100), a new start of 100 passes and 99 throws.
            if (this._sortedData.Count > 0 && this._sortedData[this._sortedData.Count - 1].EndTime > startTimeOfNewConfig)
            {
                throw new Exception("There are 2 channels that have the same channel configuration (electricalID + tag) in the same time.");
            }
        }

        #region ----------------- USEFUL METHODS  ------------------

        public bool IsExists(uint channel, long startTime)
        {
            // Linear scan on the same (ID, StartTime) key that Add uses to reject duplicates.
            foreach (IDAndStartEndTimes data in _sortedData)
            {
                if (data.ID == channel && data.StartTime == startTime)
                {
                    return true;
                }
            }
            return false;
        }

        // The methord is O(n) since we can't use the find methord of the generic list. 
        // The comparison is by start time and channel.
        public IDAndStartEndTimes Find(int channelID, long startTime)
        {
            // channelID is an int and ID is a uint; both widen to long for ==, so a negative
            // channelID never matches. A match returns the stored instance.
            foreach (IDAndStartEndTimes data in _sortedData)
            {
                if (data.ID == channelID && data.StartTime == startTime)
                {
                    return data;
                }
            }
            //didnt found:
            return null;
        }

        private List<IDAndStartEndTimes> CreateDeepCopyToList(List<IDAndStartEndTimes> list)
        {
            List<IDAndStartEndTimes> listToReturn = new List<IDAndStartEndTimes>();
            // Each item is rebuilt through the IDAndStartEndTimes copy constructor, so the
            // returned list shares no items with the input.
            foreach (IDAndStartEndTimes data in list)
            {
                listToReturn.Add(new IDAndStartEndTimes(data));
            }
            return listToReturn;
        }

        public override bool Equals(object obj)
        {
            ElectricalChannelDataListSortedByTime other = obj as ElectricalChannelDataListSortedByTime;

            // A count mismatch fails at once; with equal counts, the two containment checks below,
            // which use the items' own Equals, make the comparison ignore order.
            if (other == null || other.Count != this.Count)
            {
                return false;
            }

            if (this._sortedData.Any(mine => !other._sortedData.Contains(mine)))
            {
                return false;
            }

            foreach (var item in other.SortedDataCopy)
            {
                // Containment is checked in both directions, with equal counts.
                if (!this._sortedData.Contains(item))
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

        #endregion
    }
}
