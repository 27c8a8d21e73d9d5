/*
 * Groups the DayData of one month by day number, creating each day on first request. GetDay builds
 * the day's date from the month's Year and Month and the given index, and AddDay routes parts into
 * that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.Data.TOU.Calendar
{
    public class MonthData
    {
        #region private fields

        private DateTime _Date;
        private Dictionary<int, DayData> _DaysCollection;

        #endregion private fields

        #region constructors

        public MonthData()
        {
            _DaysCollection = new Dictionary<int, DayData>();
        }

        #endregion constructors

        #region public properties

        /// <summary>
        /// Copied into a new list on each read, in dictionary enumeration order rather than sorted
        /// by day.
        /// </summary>
        public List<DayData> Items { get { return _DaysCollection.Values.ToList<DayData>(); } }

        /// <summary>
        /// Date must be always first day of month!!!
        /// </summary>
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        #endregion public properties

        #region public functions

        public DayData GetDay(int dayIndex)
        {

            // A dayIndex that is not a valid day of that month makes the DateTime constructor
            // throw before anything is stored.
            if (!_DaysCollection.ContainsKey(dayIndex))
            {
                DayData nd = new DayData();
                nd.Date = new DateTime(_Date.Year, _Date.Month, dayIndex);
                _DaysCollection.Add(dayIndex, nd);
            }
            return _DaysCollection[dayIndex];
        }

        public void AddDay(DayPartDataCollection oneDayParts, int dayIndex, CalendarDayType type)
        {
            // Repeated calls for the same day append to the same DayData.
            this.GetDay(dayIndex).AddDayParts(oneDayParts, type);
        }
        #endregion public functions
    }
}
