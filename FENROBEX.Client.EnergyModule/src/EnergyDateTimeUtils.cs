/*
 * Works out billing-period boundaries, the start of the week, interval lengths and thinned time
 * axes for energy charts. Inputs arrive in UTC and are converted to local time with
 * LocalizationSettings.Instance.UtcOffset. Calendar arithmetic is done on local dates, and the
 * results are converted back to UTC. CreateChartTimeVector keeps one point per day or per month
 * depending on the resolution, and hands custom periods to NewMethod, which decides by the length
 * of the span. Nothing is cached: each call reads the shared LocalizationSettings singleton, so a
 * changed offset or week setting applies from the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.TOU;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Client.EnergyModule
{
    static class EnergyDateTimeUtils
    {
        /// <summary>
        /// Standard .NET short-date format specifier, so the formatted text follows the current
        /// culture.
        /// </summary>
        public static readonly string BillingDateForamtStr = "d";

        /// <summary>
        /// Returns, as UTC, the latest billing-day date that is not after the local start time.
        /// Example: BillingDay 15 and a local start of March 10 builds March 15, which is later
        /// than the start, so February 15 is returned. A start of March 20 returns March 15.
        /// </summary>
        public static PQZDateTime CalculateBillingStartDate(PQZDateTime startTimeUTC, TOUConfigurationData billing)
        {
            var startTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTimeUTC);
            var result = new PQZDateTime(startTime.Year, startTime.Month, billing.ConfigurationCollection.BillingDay);
            // The comparison is strict, so a start that falls exactly on the billing date stays in
            // the current month's period.
            if (result > startTime)
            {
                // DateTime.AddMonths clamps the day to the length of the target month, so stepping
                // back from a March 31 date gives the last day of February.
                result = new PQZDateTime(result.DateTime.AddMonths(-1));
            }
            return LocalizationSettings.Instance.UtcOffset.ConvertToUTC(result);
        }

        /// <summary>
        /// Lists billing dates in UTC, starting at the period that contains the start and ending at
        /// the first billing date not before the end. The list is never empty. Example: BillingDay
        /// 1, local start January 10 and end March 5 give January 1, February 1, March 1 and April
        /// 1. The last entry closes the final period.
        /// </summary>
        public static List<PQZDateTime> CalculateBillingDate(PQZDateTime utcStartTime, PQZDateTime utcEndTime, TOUConfigurationData billing)
        {
            var startTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcStartTime);
            var result = new PQZDateTime(startTime.Year, startTime.Month, billing.ConfigurationCollection.BillingDay);
            var endTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcEndTime);
            if (result > startTime)
            {
                result = new PQZDateTime(result.DateTime.AddMonths(-1));
            }
            var list = new List<PQZDateTime>();
            // Add the start 
            list.Add(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(result));
            // When the end is not after the first billing date, the loop does not run and only
            // that date is returned.
            while (result < endTime)
            {
                // Normal get next
                int month = result.DateTime.Month;
                int year = result.DateTime.Year;
                month++;
                // Rolls December over to January of the next year.
                if (month == 13)
                {
                    month = 1;
                    year++;
                }
                // Each date is rebuilt from BillingDay rather than stepped with AddMonths, so a
                // day clamped by the step back (for example February 28) does not carry into later
                // months.
                result = new PQZDateTime(year, month, billing.ConfigurationCollection.BillingDay);
                list.Add(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(result));
            }
            return list;
        }

        /// <summary>
        /// Maps the WeekStartsAt setting to a DayOfWeek. DeviceLocal follows the current thread's
        /// culture. Monday and any unlisted setting give Monday.
        /// </summary>
        public static DayOfWeek GetStartOfWeek()
        {
            DayOfWeek startOfWeek;
            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.DeviceLocal:
                    startOfWeek = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    break;
                case WeekStartsAtEnum.Sunday:
                    startOfWeek = DayOfWeek.Sunday;
                    break;
                case WeekStartsAtEnum.Monday:
                default:
                    startOfWeek = DayOfWeek.Monday;
                    break;
            }
            return startOfWeek;
        }

        /// <summary>
        /// Returns the date, with no time of day, of the most recent week start on or before
        /// localNow. The input is expected to be in local time, because no offset conversion is
        /// done here.
        /// </summary>
        internal static PQZDateTime GetStartOfWeek(PQZDateTime localNow)
        {
            var startOfWeek = GetStartOfWeek();
            PQZDateTime startOfWeekTime;

            var day = localNow.DayOfWeek;
            // This branch is the zero-day case of the else branch. Both build the date from year,
            // month and day only, which drops the time of day.
            if (day == startOfWeek)
            {
                startOfWeekTime = new PQZDateTime(localNow.Year, localNow.Month, localNow.Day);
            }
            else
            {
                // Adding 7 keeps the value non-negative when the day's number is below the
                // start's. With a Monday start, Sunday gives (0 - 1 + 7) % 7 = 6 and Thursday
                // gives (4 - 1 + 7) % 7 = 3.
                var daysToSubtract = ((int)day - (int)startOfWeek + 7) % 7;
                var startDate = localNow.AddDays(-1 * daysToSubtract);
                startOfWeekTime = new PQZDateTime(startDate.Year, startDate.Month, startDate.Day);
            }
            return startOfWeekTime;
        }


        /// <summary>
        /// Month1 is treated as a fixed 30 days, not a calendar month. Any unlisted value is
        /// logged and one hour is returned instead of throwing to the caller.
        /// </summary>
        internal static TimeSpan ConvertIntervalEnumToTimeSpan(EnergyIntervalEnum intervals)
        {
            try
            {
                switch (intervals)
                {
                    case EnergyIntervalEnum.Minute1:
                        return TimeSpan.FromMinutes(1);
                    case EnergyIntervalEnum.Minute5:
                        return TimeSpan.FromMinutes(5);
                    case EnergyIntervalEnum.Minute10:
                        return TimeSpan.FromMinutes(10);
                    case EnergyIntervalEnum.Minute15:
                        return TimeSpan.FromMinutes(15);
                    case EnergyIntervalEnum.Minute30:
                        return TimeSpan.FromMinutes(30);
                    case EnergyIntervalEnum.Hour1:
                        return TimeSpan.FromMinutes(60);
                    case EnergyIntervalEnum.Hour2:
                        return TimeSpan.FromMinutes(120);
                    // Both two-hour values map to the same span.
                    case EnergyIntervalEnum.Hour2_NotDisplay:
                        return TimeSpan.FromHours(2);
                    case EnergyIntervalEnum.Week1:
                        return TimeSpan.FromDays(7);
                    case EnergyIntervalEnum.Month1:
                        return TimeSpan.FromDays(30);
                }

                throw new NotImplementedException(intervals.ToString());
            }
            catch (System.Exception exce)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(exce, false);
            }
            return TimeSpan.FromHours(1);
        }


        /// <summary>
        /// Thins a UTC chart time vector to one point per label unit chosen by the resolution.
        /// Day-like resolutions return the very same list instance unchanged. Every other branch
        /// builds a new list.
        /// </summary>
        internal static List<PQZDateTime> CreateChartTimeVector(Resolution resolution, List<PQZDateTime> chartTimeVector)
        {
            var utcTimeList = new List<PQZDateTime>();
            // The local copy is built up front, so week, month and year grouping happen on local
            // calendar boundaries rather than UTC ones.
            var localtimeList = ConvertListOfUtcToLocalTime(chartTimeVector);
            switch (resolution)
            {
                case Resolution.Day:
                case Resolution.Today:
                case Resolution.Yesterday:
                case Resolution.PreviousDay:
                case Resolution.SameDayLastWeek:
                case Resolution.SameDayLastYear:
                case Resolution.SameDayOfWeekLastYear:
                    return chartTimeVector;

                // Keeps the first point of each local calendar day. GroupBy keeps groups in order
                // of their first appearance and elements in source order, so the earliest point is
                // kept only if the input is in time order.
                case Resolution.Week:
                case Resolution.Month:
                case Resolution.Last7Days:
                case Resolution.ThisWeek:
                case Resolution.LastWeek:
                case Resolution.Last30Days:
                case Resolution.ThisMonth:
                case Resolution.LastMonth:
                    // select just one
                    foreach(var utcTime in localtimeList.GroupBy(x => x.DateTime.Date).Select(x => x.FirstOrDefault()).ToList())
                    {
                        utcTimeList.Add(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcTime));
                    }
                    return utcTimeList;

                case Resolution.Year:
                case Resolution.Last12Month:
                case Resolution.ThisYear:
                case Resolution.LastYear:
                    // The key here is the month number alone, so points from the same month in
                    // different years fall into one group.
                    foreach (var utcTime in localtimeList.GroupBy(x => x.DateTime.Month).Select(x => x.FirstOrDefault()).ToList())
                    {
                        PQZDateTime convertedUtcTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcTime);

                        // Skips a point when the result already holds one with the same UTC month
                        // and year.
                        if (!utcTimeList.Any(x => x.Month == convertedUtcTime.Month && x.Year == convertedUtcTime.Year))
                        {
                            utcTimeList.Add(convertedUtcTime);
                        }
                    }
                    return utcTimeList;
                    

                case Resolution.Custom:
                case Resolution.PreviousPeriod:
                case Resolution.CustomPeriod:
                        // Custom periods have no fixed length, so the granularity is chosen from
                        // the span of the data.
                        return NewMethod(chartTimeVector, localtimeList, resolution);
                default:
                    // Unlike the week and month branches, this groups the UTC values by their own
                    // date, with no local conversion.
                    return chartTimeVector.GroupBy(x => x.DateTime.Date).Select(x => x.FirstOrDefault()).ToList();
            }

        }

        /// <summary>
        /// Chooses the granularity from the whole days between the last and first points, which
        /// assumes the vector is in time order. Enumerable.First and Last throw on an empty list.
        /// Under 2 days, the raw vector is returned, except that PreviousPeriod gets one point per
        /// local day. From 2 to 97 days, one point per local day is kept. From 98 days on, one
        /// point per local year and month is kept.
        /// </summary>
        private static List<PQZDateTime> NewMethod(
            List<PQZDateTime> chartTimeVector,
            List<PQZDateTime> localtimeList,
            Resolution resolution)
        {
            var utcTimeList = new List<PQZDateTime>();
            var delta = chartTimeVector.Last() - chartTimeVector.First();
            // A span of 1 day and 23 hours has Days equal to 1, so it falls in this branch.
            if (delta.Days < 2)
            {
                if (resolution == Resolution.PreviousPeriod)
                {
                    foreach (var utcTime in localtimeList.GroupBy(x => x.DateTime.Date).Select(x => x.FirstOrDefault()).ToList())
                    {
                        utcTimeList.Add(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcTime));
                    }
                    return utcTimeList;
                }
                return chartTimeVector;
            }
            else if (delta.Days < 98) // ~ less the 3 months
            {
                // Same daily selection as the week and month resolutions.
                foreach (var utcTime in localtimeList.GroupBy(x => x.DateTime.Date).Select(x => x.FirstOrDefault()).ToList())
                {
                    utcTimeList.Add(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcTime));
                }
                return utcTimeList;

            }
            else
            {
                // Unlike the Year branch in CreateChartTimeVector, the key includes the year, so
                // the same month in two years stays separate.
                foreach (var utcTime in localtimeList.GroupBy(x => new { x.DateTime.Year, x.DateTime.Month }).Select(x => x.FirstOrDefault()).ToList())
                {
                    PQZDateTime convertedUtcTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcTime);

                    if (!utcTimeList.Any(x => x.Month == convertedUtcTime.Month && x.Year == convertedUtcTime.Year))
                    {
                        utcTimeList.Add(convertedUtcTime);
                    }
                }
                return utcTimeList;
            }

        }

    /// <summary>
    /// Returns a new list, in the same order, with each UTC value converted to local time with the
    /// current offset. The input list is not changed.
    /// </summary>
    internal static List<PQZDateTime> ConvertListOfUtcToLocalTime(List<PQZDateTime> pqzUtcDateTimeList)
        {
            var reval = new List<PQZDateTime>();
            foreach(var item in pqzUtcDateTimeList)
            {
                reval.Add(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(item));
            }
            return reval;
        }

        /// <summary>
        /// Copies the underlying DateTime of each item into a new list, keeping the order. No
        /// time-zone conversion is applied.
        /// </summary>
        internal static List<DateTime> ConvertToDateTimeFromPQZDateTimeList(List<PQZDateTime> pqzDateTimeList)
        {
            var reval = new List<DateTime>();
            foreach(var item in pqzDateTimeList)
            {
                reval.Add(item.DateTime);
            }
            return reval;
        }
    }
}
