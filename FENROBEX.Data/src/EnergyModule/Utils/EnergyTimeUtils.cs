/*
 * Builds time axes and billing boundaries for energy reports on PQZDateTime. GetTimeVector makes a
 * fixed-step axis. GetGroupedByUTCTimeVector converts to local time, floors the start with
 * FloorTime (which works through GetMaskedTime), steps by calendar units and converts each point
 * back to UTC. The billing helpers place period boundaries on a given day of the month, and
 * GetBillingDatesUTC converts each one to UTC through the shared LocalizationSettings instance.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.EnergyModule.Utils
{
    public static class EnergyTimeUtils
    {
        public static readonly int MEASUREMENT_TIME_UNITS = 24;
        public static readonly int NUMBER_OF_DAY_IN_MONTH = 31;
        public static readonly int NUMBER_OF_DAYS_IN_YEAR = 365;
        private static readonly double MAX_DAYS_MINUTES_CALC = 31;

        /// <summary>
        /// Includes the start and excludes the end, stepping a fixed number of seconds, so an end
        /// at or before the start gives an empty list. Example: 00:00 to 01:00 at 900 seconds gives
        /// 00:00, 00:15, 00:30 and 00:45.
        /// </summary>
        public static List<TelroLor.PQZDateTime> GetTimeVector(TelroLor.PQZDateTime startTime, TelroLor.PQZDateTime endTime, int resolutionInSeconds)
        {
            var time = new List<TelroLor.PQZDateTime>();

            TelroLor.PQZDateTime currentTime = startTime;
            while (currentTime < endTime)
            {
                time.Add(currentTime);
                currentTime = currentTime.AddSeconds(resolutionInSeconds);
            }
            return time;
        }

        /// <summary>
        /// Counts the days of the calendar month in which the billing period starts, so a period
        /// starting 10 February 2023 counts 28.
        /// </summary>
        public static int GetNumberOfDaysInBillingPeriod(TelroLor.PQZDateTime localTimeStamp, int BillindDay)
        {
            var billingDates = GetBillingLocalTimeStartDate(localTimeStamp, BillindDay);
            return DateTime.DaysInMonth(billingDates.Year, billingDates.Month);
        }


        /// <summary>
        /// Gives the billing day in the stamp's own month, or in the previous month when the
        /// stamp's day comes earlier. With billing day 10, 5 March gives 10 February and 15 March
        /// gives 10 March.
        /// </summary>
        public static TelroLor.PQZDateTime GetBillingLocalTimeStartDate(TelroLor.PQZDateTime localTimeStamp, int BillindDay)
        {
            TelroLor.PQZDateTime Current = new TelroLor.PQZDateTime(localTimeStamp.Year, localTimeStamp.Month, BillindDay);
            if (localTimeStamp.Day - BillindDay < 0)
            {
                Current = Current.AddMonths(-1);
            }

            return Current;
        }

        /// <summary>
        /// Moves both ends to the first billing boundary strictly after them, then returns every
        /// monthly boundary from start to end inclusive, in UTC. Example with billing day 10, start
        /// 5 January and end 12 March: 10 January, 10 February, 10 March and 10 April.
        /// </summary>
        public static List<TelroLor.PQZDateTime> GetBillingDatesUTC(TelroLor.PQZDateTime localStartTime, TelroLor.PQZDateTime localEndTime, int billingDay)
        {
            var dates = new List<TelroLor.PQZDateTime>();

            TelroLor.PQZDateTime start = new TelroLor.PQZDateTime(localStartTime.Year, localStartTime.Month, billingDay);

            if (localStartTime.Day - billingDay >= 0)
            {
                start = start.AddMonths(1);
            }

            TelroLor.PQZDateTime end = new TelroLor.PQZDateTime(localEndTime.Year, localEndTime.Month, billingDay);

            if (localEndTime.Day - billingDay >= 0)
            {
                end = end.AddMonths(1);
            }

            TelroLor.PQZDateTime currentTime = start; ;

            while (currentTime <= end)
            {
                dates.Add(LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(currentTime));
                currentTime = currentTime.AddMonths(1);
            }

            return dates;
        }

        /// <summary>
        /// Always keeps the year and sets seconds to 0. The month is kept while mask.Days is at
        /// most 364, and the day while mask.Days is under 31. The hour and minute are kept when the
        /// mask's Hours or Minutes are positive. Example: a mask with Days 0, Hours 1 and Minutes 0
        /// turns 14:37 into 14:00 of the same day.
        /// </summary>
        public static TelroLor.PQZDateTime GetMaskedTime(this TelroLor.PQZDateTime timeStamp, TelroLor.PQZTimeSpan mask)
        {
            TelroLor.PQZDateTime dt = new TelroLor.PQZDateTime(mask.TicksTelroLor);

            int month = 1;
            int day = 1;
            int hour = 0;
            int minute = 0;

            if (mask.Days <= NUMBER_OF_DAYS_IN_YEAR - 1)
            {
                month = timeStamp.Month;
            }
            if (dt.Day > 0 && mask.Days < NUMBER_OF_DAY_IN_MONTH)
            {
                day = timeStamp.Day;
            }
            if (mask.Hours > 0)
            {
                hour = timeStamp.Hour;
            }

            if (mask.Minutes > 0)
            {
                minute = timeStamp.Minute;
            }

            return new TelroLor.PQZDateTime(timeStamp.Year, month, day, hour, minute, 0);
        }

        /// <summary>
        /// True up to and including 31 days.
        /// </summary>
        public static Boolean IsMinutesCalculation(double numOfDays)
        {

            if (numOfDays <= MAX_DAYS_MINUTES_CALC)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses a mask span for the interval and floors the time through GetMaskedTime. The
        /// week, two-hour and minute intervals, and any other value, keep the starting one-hour
        /// span.
        /// </summary>
        public static TelroLor.PQZDateTime FloorTime(TelroLor.PQZDateTime time, IntervalSynchronized interval = IntervalSynchronized.IS1HOUR)
        {
            TelroLor.PQZTimeSpan range = new TelroLor.PQZTimeSpan(3600000000000L);

            switch (interval)
            {
                case IntervalSynchronized.IS1HOUR:
                    range = new TelroLor.PQZTimeSpan(3600000000000L);
                    break;
                case IntervalSynchronized.IS1DAY:
                    range = new TelroLor.PQZTimeSpan(86400000000000L);
                    break;
                case IntervalSynchronized.IS1MONTH:
                    range = new TelroLor.PQZTimeSpan(172800000000000L * NUMBER_OF_DAY_IN_MONTH);
                    break;
                case IntervalSynchronized.IS1YEAR:
                    range = new TelroLor.PQZTimeSpan(172800000000000L * NUMBER_OF_DAYS_IN_YEAR);
                    break;
                case IntervalSynchronized.IS1WEEK:
                    break;
                case IntervalSynchronized.IS2HOUR:
                    break;
                case IntervalSynchronized.IS1MIN:
                    break;
                default:
                    break;
            }

            return GetMaskedTime(time, range);
        }

        /// <summary>
        /// Steps in local time so calendar intervals stay aligned, then converts each point back to
        /// UTC. Because of the do-while, the floored start is added even when the start is not
        /// before the end, so the result is never empty. The end itself is excluded.
        /// </summary>
        public static List<TelroLor.PQZDateTime> GetGroupedByUTCTimeVector(TelroLor.PQZDateTime startUTC, TelroLor.PQZDateTime endUTC, IntervalSynchronized interval)
        {
            var time = new List<TelroLor.PQZDateTime>();
            TelroLor.PQZDateTime currentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startUTC);
            TelroLor.PQZDateTime endTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endUTC);
            // The start is floored once, and each step then lands on the next boundary.
            currentTime = FloorTime(currentTime, interval);
            do
            {

                time.Add(LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(currentTime));
                switch (interval)
                {
                    case IntervalSynchronized.IS1HOUR:
                        currentTime= currentTime.AddHours(1);
                        break;
                    case IntervalSynchronized.IS1DAY:
                        currentTime = currentTime.AddDays(1);
                        break;
                    case IntervalSynchronized.IS1MONTH:
                        currentTime = currentTime.AddMonths(1);
                        break;
                    case IntervalSynchronized.IS1YEAR:
                        currentTime = currentTime.AddYears(1);
                        break;
                    case IntervalSynchronized.IS1WEEK:
                        currentTime = currentTime.AddDays(7);
                        break;
                    case IntervalSynchronized.IS2HOUR:
                        currentTime = currentTime.AddHours(2);
                        break;
                    case IntervalSynchronized.IS1MIN:
                        currentTime = currentTime.AddSeconds(60);
                        break;
                    default:
                        break;
                }
            }
            while (currentTime < endTime);
            return time;
        }

    }
}
