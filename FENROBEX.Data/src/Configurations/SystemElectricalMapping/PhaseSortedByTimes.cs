using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// sorted list of phases by their time
    /// </summary>
    public class PhaseSortedByTimes
    {
        private List<PhaseAndTimes> _sortedList = null;

        public PhaseSortedByTimes()
        {
            _sortedList = new List<PhaseAndTimes>();
        }

        /// <summary>
        /// get the sorted list
        /// </summary>
        public List<PhaseAndTimes> SortedList
        {
            get { return this._sortedList; }
        }

        /// <summary>
        /// add to the sorted list phases and its times
        /// </summary>
        /// <param name="phaseAndTime"></param>
        public void Add(PhaseAndTimes phaseAndTime)
        {
            _sortedList.Add(phaseAndTime);
            _sortedList.Sort();
        }

        /// <summary>
        /// if there is configurations in this time
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExists(PhaseAndTimes data)
        {
            foreach (PhaseAndTimes item in _sortedList)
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
            PhaseSortedByTimes other = obj as PhaseSortedByTimes;
            if (other == null)
            {
                return false;
            }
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
