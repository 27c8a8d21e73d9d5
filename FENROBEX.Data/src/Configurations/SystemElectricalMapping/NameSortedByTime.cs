using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// sorted list of naming configuration by their time
    /// </summary>
    public class NameSortedByTime
    {
        private List<NameAndTimes> _sortedList = null;

        public NameSortedByTime()
        {
            _sortedList = new List<NameAndTimes>();
        }

        /// <summary>
        /// get the sorted list
        /// </summary>
        public List<NameAndTimes> SortedList
        {
            get { return this._sortedList; }
        }

        /// <summary>
        /// add to the sorted list phases and its times
        /// </summary>
        /// <param name="nameAndTime"></param>
        public void Add(NameAndTimes nameAndTime)
        {
            // Duplicate start times are not rejected. The list is re-sorted on every add.
            _sortedList.Add(nameAndTime);
            _sortedList.Sort();
        }

        /// <summary>
        /// check if sorted list contains data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExists(NameAndTimes data)
        {
            // Matches on start time only, ignoring the name and the end time.
            foreach (NameAndTimes item in _sortedList)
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
            NameSortedByTime other = obj as NameSortedByTime;
            if (other == null)
            {
                return false;
            }
            var otherList = other.SortedList;
            if (this._sortedList.Count != otherList.Count)
            {
                return false;
            }
            // Relies on both lists sharing a sort order. Duplicate start times can make equal
            // contents compare unequal.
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
