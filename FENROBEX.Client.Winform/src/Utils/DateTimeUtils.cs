/*
 * Computes the start and end of a look-back window that ends at the current local time.
 * CalculateTimeRange sets End to DateTime.Now and derives Start for each range, using
 * GetStartDateTime for the month and day cases. Every computed Start drops the milliseconds, while
 * End keeps them.
 */
using System;

namespace FENROBEX.Client.Winform.Utils
{
    public static class DateTimeUtils
    {
        #region embeded classes

        public enum TimeRange
        {
            LastYear = 0,
            LastMonth = 1,
            LastWeek = 2,
            LastDay = 3,
            LastHour = 4
        }

        #endregion


        #region public methods

        public static void CalculateTimeRange(TimeRange range, out DateTime Start, out DateTime End)
        {
            // Start gets its own DateTime.Now reading, so for an undefined TimeRange value the
            // default branch leaves Start at that second reading rather than a copy of End.
            End = DateTime.Now;
            Start = DateTime.Now;

            DateTime adjustedTimeRangeStart;
            DateTime adjustedWeekStart;

            switch (range)
            {
                case TimeRange.LastYear:
                    // AddYears keeps the day where it exists and moves 29 February to 28 February
                    // of the year before; the time of day is then taken from End, with
                    // milliseconds set to 0.
                    adjustedTimeRangeStart = End.AddYears(-1);
                    Start = new DateTime(adjustedTimeRangeStart.Year, adjustedTimeRangeStart.Month, adjustedTimeRangeStart.Day, End.Hour, End.Minute, End.Second, 0);
                    break;
                case TimeRange.LastMonth:
                    // GetStartDateTime already returns whole seconds, so rebuilding the value here
                    // copies it unchanged.
                    adjustedTimeRangeStart = GetStartDateTime(TimeRange.LastMonth, End);
                    Start = new DateTime(adjustedTimeRangeStart.Year, adjustedTimeRangeStart.Month, adjustedTimeRangeStart.Day, adjustedTimeRangeStart.Hour, adjustedTimeRangeStart.Minute, adjustedTimeRangeStart.Second, 0);
                    break;
                case TimeRange.LastWeek:
                    // Subtracting a TimeSpan moves back exactly 7 × 24 hours and crosses month and
                    // year boundaries, e.g. 8 March 10:15:30.500 gives 1 March 10:15:30.
                    adjustedWeekStart = End - TimeSpan.FromDays(7);
                    Start = new DateTime(adjustedWeekStart.Year, adjustedWeekStart.Month, adjustedWeekStart.Day, adjustedWeekStart.Hour, adjustedWeekStart.Minute, adjustedWeekStart.Second, 0);
                    break;
                case TimeRange.LastDay:
                    Start = GetStartDateTime(TimeRange.LastDay, End);
                    break;
                case TimeRange.LastHour:
                    // Same pattern with one hour: 00:20:45.250 gives 23:20:45 on the previous day.
                    adjustedWeekStart = End - TimeSpan.FromHours(1);
                    Start = new DateTime(adjustedWeekStart.Year, adjustedWeekStart.Month, adjustedWeekStart.Day, adjustedWeekStart.Hour, adjustedWeekStart.Minute, adjustedWeekStart.Second, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the start of a one-month or one-day window ending at endDate, with milliseconds
        /// dropped; for any other range it returns endDate unchanged, milliseconds included.
        /// </summary>
        public static DateTime GetStartDateTime(TimeRange range, DateTime endDate)
        {
            DateTime adjustedTimeRangeStart;
           
            switch (range)
            {
                case TimeRange.LastMonth:
                    int endMonth = endDate.Month;
                    // January is handled on its own so the year is decremented by hand; December
                    // has 31 days, so endDate.Day is always valid there.
                    if (endMonth == 1)
                    {
                        /*
                        The year is End Year - 1
                        The Month is December (12)
                        Day remains the same
                        The time of day remains the same
                        */
                        return new DateTime(endDate.Year - 1, 12, endDate.Day, endDate.Hour, endDate.Minute, endDate.Second);
                    }
                    else
                    {
                        /*
                        The year remains the same
                        The Month from the endDate is decremented by 1
                        Day remains the same
                        The time of day remains the same
                        */
                        adjustedTimeRangeStart = endDate.AddMonths(-1);
                        // AddMonths clamps the day to the shorter month, e.g. 31 March 08:00:00
                        // gives 28 or 29 February 08:00:00.
                        return new DateTime(adjustedTimeRangeStart.Year, adjustedTimeRangeStart.Month, adjustedTimeRangeStart.Day, endDate.Hour, endDate.Minute, endDate.Second);
                    }                    
                case TimeRange.LastDay:
                    int endDay = endDate.Day;
                    // Both branches subtract one calendar day; the 1 January case below builds 31
                    // December of the prior year directly, which equals what the subtraction
                    // gives.
                    if (endDay == 1)
                    {
                        if (endDate.Month == 1)
                        {
                            /*
                             The year is End year -1
                             The month is December (12)
                             The day is 31
                             The time of day remains the same
                            */
                            return new DateTime(endDate.Year - 1, 12, 31, endDate.Hour, endDate.Minute, endDate.Second);
                        }

                        adjustedTimeRangeStart = endDate - TimeSpan.FromDays(1);
                        return new DateTime(adjustedTimeRangeStart.Year, adjustedTimeRangeStart.Month, adjustedTimeRangeStart.Day, adjustedTimeRangeStart.Hour, adjustedTimeRangeStart.Minute, adjustedTimeRangeStart.Second);
                    }
                    else
                    {
                        /*
                         Day of the month for a new start day is decremented by 1
                         Year and month remain the same
                         Time of day remains the same
                        */
                        adjustedTimeRangeStart = endDate - TimeSpan.FromDays(1);
                        return new DateTime(adjustedTimeRangeStart.Year, adjustedTimeRangeStart.Month, adjustedTimeRangeStart.Day, adjustedTimeRangeStart.Hour, adjustedTimeRangeStart.Minute, adjustedTimeRangeStart.Second);
                    }
                default:
                    break;
            }

            return endDate;
        }

        #endregion
    }
}
