using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// mapping of feeder sorted by their times
    /// </summary>
    public class FeederMappingSortedByTime
    {
        /// <summary>
        /// ctor
        /// </summary>
        public FeederMappingSortedByTime()
        {
            _sortedFeederMapList = new List<MappingWithTimes>();

        }
        private List<MappingWithTimes> _sortedFeederMapList;

        /// <summary>
        /// get the feeder map and time collection for feeder
        /// </summary>
        public List<MappingWithTimes> SortedFeederMapList
        {
            get { return _sortedFeederMapList; }
        }

        /// <summary>
        /// add feeder mapping and time
        /// </summary>
        /// <param name="feederMapAndTime"></param>
        public void Add(MappingWithTimes feederMapAndTime)
        {
            if (feederMapAndTime == null)
            {
                throw new ArgumentNullException();
            }
            // A second mapping with an existing start time is ignored silently. Use TryAdd to
            // learn whether it was stored.
            if (!IsExists(feederMapAndTime))
            {
                _sortedFeederMapList.Add(feederMapAndTime);
                _sortedFeederMapList.Sort();
            }
        }


        /// <summary>
        /// trys to add data. if the data already exsits returns false.
        /// </summary>
        /// <param name="feederMapAndTime"></param>
        /// <returns>false if the item already exsits</returns>
        public bool TryAdd(MappingWithTimes feederMapAndTime)
        {
            // Unlike Add, a null argument returns false instead of throwing.
            if (feederMapAndTime == null)
            {
                return false;
            }
            if (IsExists(feederMapAndTime))
            {
                return false;
            }
            // The list stays sorted by start time after each add. Because start times are unique
            // here, that order is deterministic.
            _sortedFeederMapList.Add(feederMapAndTime);
            _sortedFeederMapList.Sort();
            return true;
        }

        /// <summary>
        /// if there is feeder map in this time
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExists(MappingWithTimes data)
        {
            foreach (var item in _sortedFeederMapList)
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
            FeederMappingSortedByTime other = obj as FeederMappingSortedByTime;
            if (other == null)
            {
                return false;
            }
            var otherMapping = other.SortedFeederMapList;
            if (this._sortedFeederMapList.Count != otherMapping.Count)
            {
                return false;
            }
            // Both lists are sorted with unique start times, so comparing index by index matches
            // mappings that share a start time.
            for (int i = 0; i < this._sortedFeederMapList.Count; i++)
            {
                if (!this._sortedFeederMapList[i].Equals(otherMapping[i]))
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
