/*
 * Holds one calendar year as twelve MonthData objects keyed by MonthNames, each dated to the first
 * day of its month. Year must be set before InitializeYear builds the months, and GetMonth and
 * AddDay throw until it has run. AddDay reads a tick count, finds the month from it, and hands the
 * day number, parts and day type to that MonthData.
 */
using FENROBEX.Data.TOU.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.Data.TOU.Calendar
{
    public class YearData
    {
        private int _Year;
        private Dictionary<MonthNames, MonthData> _MonthCollection;

        //--------------------------------------------------------------
        public YearData()
        {
            _MonthCollection = new Dictionary<MonthNames, MonthData>(12);
        }

        //--------------------------------------------------------------
        public void InitializeYear()
        {
            // Keys come from casting 1 to 12 to MonthNames. If Year is still the default 0, the
            // DateTime constructor throws, since years start at 1.
            for(int monthIndx = 1; monthIndx <= 12; monthIndx++)
            {
                MonthData month = new MonthData();
                month.Date = new DateTime(_Year, monthIndx, 1);
                _MonthCollection[(MonthNames)monthIndx] = month;
            }
        }

        //--------------------------------------------------------------
        public int Year
        {
            get
            {
                return _Year;
            }
            set
            {
                _Year = value;
            }
        }

       //--------------------------------------------------------------
        public List<MonthData> Items
        {
            get
            {
                // ToList builds a new list on each call, in the order the dictionary enumerates.
                return _MonthCollection.Values.ToList();
            }
        }


        //--------------------------------------------------------------
        public MonthData GetMonth(MonthNames monthType)
        {
            if(!_MonthCollection.ContainsKey(monthType))
            {
                throw new Exception("Month not exist! year not initialized");
            }
            return _MonthCollection[monthType];
        }

        //--------------------------------------------------------------
        public void AddDay(DayPartDataCollection oneDayParts, long dayDate, FENROBEX.Data.TOU.Enums.CalendarDayType type)
        {
            // dayDate is read as DateTime ticks. Its year is not checked, so a date from another
            // year lands in this year's month with the same number.
            DateTime calcDate = new DateTime(dayDate);
            int monthNum      = calcDate.Month;
            GetMonth((MonthNames)monthNum).AddDay(oneDayParts, calcDate.Day, type);
        }
    }
}
