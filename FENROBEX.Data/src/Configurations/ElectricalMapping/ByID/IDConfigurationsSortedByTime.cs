using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ConfigurationValues;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByID
{
    /// <summary>
    /// Keeps the configurations of one ID ordered by start time, so that each item's end time is
    /// the start time of the next and the last item stays open with an end time of long.MaxValue.
    /// </summary>
    public class IDConfigurationsSortedByTime<T>
    {
        private ConfigurationStartTimeComparer<T> _confStartTimeComparer = new ConfigurationStartTimeComparer<T>();
        private List<ConfigurationValueAndTimes<T>> _configurationsList;

        public IDConfigurationsSortedByTime()
        {
            _configurationsList = new List<ConfigurationValueAndTimes<T>>();
        }

        public IDConfigurationsSortedByTime(List<ConfigurationValueAndTimes<T>> list)
        {
            // Copies the list but keeps the item references, so changing an item's end time here
            // also changes it in the caller's list.
            _configurationsList = new List<ConfigurationValueAndTimes<T>>(list);
        }

        public IDConfigurationsSortedByTime(IDConfigurationsSortedByTime<T> list)
        {
            // ConfigurationsList returns a new list, so both instances share the items but keep
            // separate lists.
            _configurationsList = list.ConfigurationsList;
        }

        public List<ConfigurationValueAndTimes<T>> ConfigurationsList
        {
            // Returns a new list each time, so callers can't reorder or resize the inner list. The
            // items themselves are still shared.
            get { return new List<ConfigurationValueAndTimes<T>>(_configurationsList); }
        }

        public int Count
        {
            get { return _configurationsList.Count; }
        }

        #region ------------  ADD / REMOVE CONFIGURATION METHODS  -------------
        // 1 add to generic list and sort
        public bool Add(IDConfigurationsSortedByTime<T> newData)
        {
            foreach (ConfigurationValueAndTimes<T> item in newData.ConfigurationsList)
            {
                _configurationsList.Add(item);
            }
            // Sorts with the items' own ordering and doesn't touch end times, so items added here
            // can keep end times that overlap their neighbours.
            _configurationsList.Sort();
            return true;
        }

        // ADD TO RIGHT POSIITON IN SORTED LIST - O(n)
        public bool AddAndRemove(ConfigurationValueAndTimes<T> newData)
        {
            try
            {
                // check if the new data exists -> if so, return false.
                if (IsExists(newData))
                {
                    return false;
                }

                // remove any increased list values
                RemoveFromListItemsWithLatestStartTime(newData.StartTime);

                // update list: set the endtime of the item with the most recent starttime with starttime of new data item
                if (_configurationsList.Count > 0 && _configurationsList[_configurationsList.Count - 1].EndTime > newData.StartTime)
                {
                    _configurationsList[_configurationsList.Count - 1].EndTime = newData.StartTime;
                }

                // Find the index to insert - O(n)
                int index;
                for (index = 0; index < _configurationsList.Count; index++)
                {
                    if (_configurationsList[index].StartTime > newData.StartTime)
                    {
                        break;
                    }
                }
                _configurationsList.Insert(index, newData);
            }
            catch
            {
                throw;
            }

            return true;
        }

        // ADD TO RIGHT POSIITON IN SORTED LIST - O(log n) // add O(1), remove 
        // Not suppose to change specific value (struct) between test. 
        public bool AddAtRightPlaceInSortedList(ConfigurationValueAndTimes<T> newData)
        {
            try
            {
                // no other configurations in the list
                if (_configurationsList.Count == 0)
                {
                    _configurationsList.Add(newData);
                    return true;
                }

                // The comparer matches on start time only, so a non-negative index means an item
                // with the same start time is already in the list.
                int indexOfDataWithSameTimeStamp = _configurationsList.BinarySearch(newData, _confStartTimeComparer);
                bool isExists = true;
                
                // If not exists: 
                if (indexOfDataWithSameTimeStamp < 0)
                {
                    // A negative result is the bitwise complement of the insertion point. For
                    // example, ~(-3) gives 2.
                    indexOfDataWithSameTimeStamp = ~indexOfDataWithSameTimeStamp;
                    isExists = false;
                }

                // Insert the newData at the right place: 
                if (isExists)
                {
                    // case 1 - the new data has the same start time as the data in the index -> remove the old and add the new
                    if (indexOfDataWithSameTimeStamp == _configurationsList.Count-1) // it the last index -start and end not NAN values
                    {
                        // Replacing keeps the new item's own end time. The neighbours' end times
                        // are not changed.
                        _configurationsList.RemoveAt(_configurationsList.Count - 1);
                        _configurationsList.Add(newData);
                    }
                    else
                    {
                        _configurationsList.RemoveAt(indexOfDataWithSameTimeStamp);
                        _configurationsList.Insert(indexOfDataWithSameTimeStamp, newData);
                    }
                }
                else
                {
                    // not exists in the list: 
                    // case 2 - the new data has the biggest start time in the list- update the end time of the last value to NAN and add the new value at the last index
                    if (indexOfDataWithSameTimeStamp == _configurationsList.Count)
                    {
                        UpdateEndTime(newData.StartTime);
                        _configurationsList.Add(newData);
                    }
                    // case 3 - the new data has the lowest start time in the list- the end time of the new data will be set to the start time of the first value in the list. the new value will be insert at index 0
                    else if (indexOfDataWithSameTimeStamp == 0)
                    {
                        // The new first item is closed at the old first start time. For example,
                        // adding start 5 before an item starting at 10 gives the new item an end
                        // time of 10.
                        newData.EndTime = _configurationsList[0].StartTime;
                        _configurationsList.Insert(0, newData);
                    }
                    // case 4 - there is a need to set the new data in a middle index of the list. 
                    // set the end time of the prev value to the starttime of the new data and insert the new value at the current index
                    else
                    {
                        _configurationsList[(indexOfDataWithSameTimeStamp - 1)].EndTime = newData.StartTime;
                        newData.EndTime = _configurationsList[indexOfDataWithSameTimeStamp].StartTime;
                        _configurationsList.Insert(indexOfDataWithSameTimeStamp, newData);
                    }
                }
            }
            catch
            {
                // Any exception is swallowed and reported as false, unlike the other add methods,
                // which rethrow.
                return false;
            }

            return true;
        }

        // ADD TO THE END - assert newData:StartTime > lastItem.StartTime
        public bool AddToEndInSortedList(ConfigurationValueAndTimes<T> newData)
        {
            try
            {
                // The caller must pass a start time no earlier than the last item's. This is not
                // checked, so an earlier start time would break the ordering.
                if (_configurationsList.Count == 0)
                {
                    _configurationsList.Add(newData);
                    return true;
                }
                else if (_configurationsList.Last().StartTime == newData.StartTime)
                {
                    _configurationsList.RemoveAt(_configurationsList.Count - 1);
                    _configurationsList.Add(newData);
                }
                else
                {
                    UpdateEndTime(newData.StartTime);
                    _configurationsList.Add(newData);
                }
            }
            catch
            {
                throw;
            }

            return true;
        }

        private void RemoveFromListItemsWithLatestStartTime(long newDataStartTime)
        {
            List<ConfigurationValueAndTimes<T>> itemsToRemove = new List<ConfigurationValueAndTimes<T>> ();
            foreach (ConfigurationValueAndTimes<T> configurationValueTimeTuple in _configurationsList)
            {
                if (configurationValueTimeTuple.StartTime > newDataStartTime)
                {
                    itemsToRemove.Add(configurationValueTimeTuple);
                }
            }

            foreach (var item in itemsToRemove)
            {
                _configurationsList.Remove(item);
            }
        }

        /// <summary>
        /// Changes only the last item, and only while its end time is long.MaxValue. An item that
        /// is already closed keeps its end time.
        /// </summary>
        private void UpdateEndTime(long newEndTime)
        {
            if (_configurationsList.Count > 0)
            {
                ConfigurationValueAndTimes<T> lastItem = _configurationsList[this.Count - 1];
                if (lastItem.EndTime == long.MaxValue)
                {
                    lastItem.EndTime = newEndTime;
                }
            }
        }

        // 3 remoe from generic list and sort
        public bool Remove(ConfigurationValueAndTimes<T> newData)
        {
            try
            {
                if (!IsExists(newData))
                {
                    return false;
                }   
                _configurationsList.Remove(newData);
                // Removing an item from a sorted list keeps it sorted, and the end times of the
                // neighbours are not updated. The removed item's successor is not re-closed.
                _configurationsList.Sort();
            }
            catch
            {
                throw;
            }

            return true;
        }

        public bool RemoveRange(long startTime, long endTime)
        {
            // Iterates over a copy because the loop removes from the inner list. Both bounds are
            // inclusive on start time.
            foreach (ConfigurationValueAndTimes<T> confVal in this.ConfigurationsList)
            {
                if (confVal.StartTime >= startTime && confVal.StartTime <= endTime)
                {
                    _configurationsList.Remove(confVal);
                }
            }
            return true;
        }
        #endregion

        #region ----------------- CLEAR METHODS ------------------
        public bool Clear()
        {
            _configurationsList.Clear();
            return true;
        }
        #endregion

        #region ----------------- GET METHODS(filtered) ------------------
        /// <summary>
        /// Returns the item in force at startTime, if there is one, plus every item that starts
        /// before EndTime. For example, with starts 10, 20 and 30, a query for 15 to 30 gives the
        /// items starting at 10 and 20.
        /// </summary>
        public IDConfigurationsSortedByTime<T> Get(long startTime, long EndTime) // O(n)
        {
            List<ConfigurationValueAndTimes<T>> listOfConfSortedByStartTime = new List<ConfigurationValueAndTimes<T>>();
            ConfigurationValueAndTimes<T> ValueBeforeIDRange = null;
            int i = 0;
            while (i < _configurationsList.Count && _configurationsList[i].StartTime <= startTime)
            {
                // When several items start at or before startTime, the last one still open at
                // startTime wins.
                if(_configurationsList[i].EndTime > startTime)
                {
                    ValueBeforeIDRange = _configurationsList[i];
                }
                i++;
            }
            //check if the update occured in the begging of time range
            if(ValueBeforeIDRange != null)
            {
                listOfConfSortedByStartTime.Add(ValueBeforeIDRange);
            }
            // THE POINT: i incresed until one contion is false
            while (i < _configurationsList.Count && _configurationsList[i].StartTime < EndTime)
            {
                listOfConfSortedByStartTime.Add(_configurationsList[i]);
                i++;
            }

            return new IDConfigurationsSortedByTime<T>(listOfConfSortedByStartTime);
        }

        //----------------- TRY METHODS ---------------
        public IDConfigurationsSortedByTime<T> GetMostUpdated()
        {
            // creates new IDConfigurationsSortedByTime instance
            IDConfigurationsSortedByTime<T> confVal = new IDConfigurationsSortedByTime<T>();
            if (_configurationsList.Count > 0)
            {
                // The copy holds only the latest item, and it is the same reference, not a clone.
                confVal.AddAndRemove(_configurationsList[_configurationsList.Count- 1]);
            }
            return confVal;
        }

        public ConfigurationValueAndTimes<T> GetFirstItem()
        {
            if (_configurationsList.Count > 0)
            {
                return _configurationsList[0];
            }
            return null;
        }

        public ConfigurationValueAndTimes<T> GetLastItem( )
        {
            if (_configurationsList.Count > 0)
            {
                return _configurationsList[_configurationsList.Count-1];
            }
            return null;
        }

        // returns last value from given time stamp (without checking if the specific channel was valid)
        //O(n)
        public ConfigurationValueAndTimes<T> GetMostUpdatedValue(long startTime)
        {
            ConfigurationValueAndTimes<T> updatedValue = null;
            for (int i = 0; i < _configurationsList.Count && _configurationsList[i].StartTime <= startTime; i++)
            {
                updatedValue = _configurationsList[i];
            }
            //if there is no configuration, get the first.
            if(updatedValue == null && _configurationsList.Count > 0)
            {
                // If the timestamp is earlier than every item, this falls back to the first item
                // rather than returning null.
                updatedValue = _configurationsList[0];
            }

            return updatedValue;
        }

        public ConfigurationValueAndTimes<T> GetMostUpdatedValue()
        {
            if (_configurationsList.Count > 0)
            {
                return _configurationsList[_configurationsList.Count - 1];
            }
            return null;
        }

        public bool TryGetFirstRelevantValue(long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            // A timestamp before the whole history is given the first item, so this returns true
            // even before any item has started.
            if(_configurationsList.Count > 0 && timeStamp < _configurationsList.First().StartTime)
            {
                result = _configurationsList.First();
                return true;
            }
            for (int i = 0; i < _configurationsList.Count; i++)
            {
                // The end time is exclusive here, so at a boundary the later item is chosen.
                if (timeStamp >= _configurationsList[i].StartTime &&
                    timeStamp < _configurationsList[i].EndTime)
                {
                    result = _configurationsList[i];
                    return true;
                }
            }
            return false;
        }

        public bool TryGetExactValue(long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            // Only StartTime is used by the comparer, so the default value is just a placeholder
            // for the search key.
            ConfigurationValueAndTimes<T> dataToFind = new ConfigurationValueAndTimes<T>(default(T),timeStamp);
            // use Compare start Time Comparer instance with the method
            // if item found, return the starting index.
            //If the item is not found and is lower than one or more elements, this method returns a negative number 
            // that is the bitwise complement of the index of the first element that is larger than the value. 
            int indexOfDataWithSameTimeStamp = _configurationsList.BinarySearch(dataToFind, _confStartTimeComparer);

            // if the item is not found-  return false
            if (indexOfDataWithSameTimeStamp < 0)
            {                
                return false;                
            }

            // else : 
            result = (_configurationsList[indexOfDataWithSameTimeStamp]);
            return true;
        }

        public bool TryGet(out ConfigurationValueAndTimes<T> result)
        {
            result =  GetMostUpdatedValue();
            if(result != null)
            {
                return true;
            }
            return false;
        }

        public bool TryGetFirstValOfConf(out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            if (_configurationsList.Count == 0)
            {
                return false;
            }
            result = _configurationsList.First();
            return true;
        }

        public bool TryGetFirst(long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            for (int i = 0; i < _configurationsList.Count; i++)
            {
                // Both bounds are inclusive, so at a shared boundary TryGetFirst gets the earlier
                // item and TryGetLast the later one.
                if (timeStamp >= _configurationsList[i].StartTime &&
                    timeStamp <= _configurationsList[i].EndTime)
                {
                    result = _configurationsList[i];
                    return true;
                }
            }
            return false;
        }

        public bool TryGetLast(long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            bool answer = false;
            result = null;
            for (int i = 0; i < _configurationsList.Count; i++)
            {
                if (timeStamp >= _configurationsList[i].StartTime &&
                    timeStamp <= _configurationsList[i].EndTime)
                {
                    result = _configurationsList[i];
                    answer = true;
                }
            }
            return answer;
        }

        public bool TryGetMostUpdatedInTimeRange(long startTime, long endTime, out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            IDConfigurationsSortedByTime<T> confRes = Get(startTime, endTime);
            if (confRes == null || confRes.Count == 0)
            {
                return false;
            }
            
            result = confRes.GetMostUpdatedValue();
            return true;
        }

        // O(n)
        public bool TryGetNext(long timeStamp, out ConfigurationValueAndTimes<T> result)
        {
            result = null;
            // Before the first start, the "next" item is the first one, and it is returned.
            if(_configurationsList.Count > 0 && timeStamp < _configurationsList.First().StartTime)
            {
                result = _configurationsList.First();
                return true;
            }
            for (int i = 0; i < _configurationsList.Count; i++)
            {
                // find the index where the given timestamp is valid            
                if (timeStamp >= _configurationsList[i].StartTime && timeStamp < _configurationsList[i].EndTime)
                {
                    // check if index is in the list range - if so return the value
                    if (i + 1 < _configurationsList.Count)
                    {
                        result = _configurationsList[i + 1];
                        return true;
                    }
                    // else return false
                    else
                    {                      
                        // The item in force is the last one, so there is no next item.
                        return false;
                    }
                }
            }
            return false;
        }
        #endregion

        #region ----------------- Update Methods  ------------------
        public void UpdateEndTime(long startTime, long endTime)
        {
            // Matches on an exact start time and changes the item in place without checking the
            // order against its neighbours.
            ConfigurationValueAndTimes<T> data = Find(startTime);

            if (data == null)
            {
                throw new Exception("con't find the item to update");
            }
            data.EndTime = endTime;
        }

        #endregion

        #region ----------------- USEFUL METHODS  ------------------

        public bool IsExists(ConfigurationValueAndTimes<T> data)
        {
            // This is a binary search, so it relies on the list staying sorted by start time.
            if (_configurationsList.BinarySearch(data, _confStartTimeComparer) > -1)
            {
                return true;
            }
            return false;
        }

        // The methord is O(n) since we can't use the find methord of the generic list. 
        // The comparison is by start time only.
        public FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<T> Find( long timeStamp)
        {
            foreach (FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<T> configValueTime in _configurationsList)
            {
                if (configValueTime.StartTime == timeStamp)
                {
                    return configValueTime;
                }
            }
            //didnt found:
            return null;
        }


        public override bool Equals(object obj)
        {
            IDConfigurationsSortedByTime<T> other = obj as IDConfigurationsSortedByTime<T>;

            if (other == null)
            {
                return false;
            }

            // Only checks that the other list is contained in this one, so a longer list can equal
            // a shorter one. GetHashCode stays reference-based.
            foreach (var item in other.ConfigurationsList)
            {
                if (!this._configurationsList.Contains(item))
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
