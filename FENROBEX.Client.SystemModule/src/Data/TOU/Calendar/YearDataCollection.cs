/*
 * Keeps YearData objects keyed by year number, creating and initializing a year the first time
 * GetYear or AddDay reaches it. AddDay reads the year from the tick count and passes the same
 * ticks on to that YearData, which picks the month and day.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data.TOU.Calendar
{
    public class YearDataCollection
    {
        private Dictionary<int,YearData> _YearsCollection;

        //---------------------------------------------------
        public YearDataCollection()
        {
            _YearsCollection = new Dictionary<int,YearData>();
        }

        //--------------------------------------------------------------
        public void Clear()
        {
            _YearsCollection.Clear();
        }

        //---------------------------------------------------
        public void AddDay(DayPartDataCollection oneDayParts, long dayDate, FENROBEX.Data.TOU.Enums.CalendarDayType type)
        {
            DateTime calcDate     = new DateTime(dayDate);
            int      yearNum      = calcDate.Year;
            GetYear(yearNum).AddDay(oneDayParts, dayDate, type);
        }

        //------------------------------------------------------
        public YearData GetYear(int year)
        {
            // A lookup that misses creates the year, so GetYear never returns null. Use Contains
            // to test for a year without creating it.
            if(!_YearsCollection.ContainsKey(year))
            {
                YearData data = new YearData();
                data.Year = year;
                data.InitializeYear();
                _YearsCollection.Add(year, data);
            }
            return _YearsCollection[year];
        }

        //------------------------------------------------------
        public bool Contains(int year)
        {
            return _YearsCollection.ContainsKey(year);
        }
    }
}
