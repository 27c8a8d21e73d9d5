/*
 * Computes the next moment an execution falls due, given wanted days of the month and a time of
 * day. GetNextDate keeps a candidate day, month and year in locals and walks forward through the
 * sorted wanted days. IsLogicalDate skips days the month lacks, and IsTodayOK rejects Now's own
 * date once its execution time has passed. TomorrowDate and NextMonthYear advance the candidate
 * until one is accepted.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Common
{
    public static class NextExecutionDateTime
    {
        /// <summary>
        /// Returns DateTime.MaxValue for a null or empty list, or one holding a day outside 1 to
        /// 31. Example: wanted days 5 and 20, Now the 10th at 08:00 and execution at 09:00 give the
        /// 20th of the same month at 09:00.
        /// </summary>
        public static DateTime GetNextDate (DateTime Now, List<int> WantedDays, DateTime ExecutionTime)
        {
            if (WantedDays == null || WantedDays.Count == 0)
                return DateTime.MaxValue;

            // Sorts the caller's list in place. The range checks need only test the first and last
            // elements because of this ascending order, and the scan depends on it too.
            WantedDays.Sort ();
            if (WantedDays[WantedDays.Count - 1] > 31)
                return DateTime.MaxValue;
            if (WantedDays[0] <= 0)
                return DateTime.MaxValue;

            // The candidate starts at Now's day. iWantedDay is the wanted day the candidate is
            // being compared against, and iDay ends the loop once a date is accepted.
            int day = Now.Day;
            int month = Now.Month;
            int year = Now.Year;
            bool iDay = false;
            int iWantedDay = 0;

            while (!iDay)
            {
                if (iWantedDay == WantedDays.Count - 1)  //only one element left in WantedDays
                {
                    if (day > WantedDays[WantedDays.Count - 1])
                    {
                        // Already past the last wanted day of this month, so the scan goes on from
                        // the first wanted day of next month rather than back to an earlier date.
                        day = WantedDays[0];
                        NextMonthYear(ref year, ref month);
                        iWantedDay = 0;
                        continue;
                    }
                    day = WantedDays[WantedDays.Count - 1];
                    // A wanted day the month lacks, such as 31 in a 30-day month, sends the scan
                    // to the first wanted day of the next month.
                    if (IsLogicalDate(year, month, day))
                    {
                        if (IsTodayOK(Now, year, month, day, ExecutionTime))
                            iDay = true;
                        else
                        {
                            // Today's execution time has passed, so the candidate moves on one
                            // day. If that goes beyond the last wanted day, it restarts at the
                            // first wanted day of next month. Example: with only 15 wanted and Now
                            // past execution on the 15th, the 16th leads to the 15th of next
                            // month.
                            TomorrowDate(ref year, ref month, ref day);
                            if (day > WantedDays[WantedDays.Count - 1])
                            {
                                day = WantedDays[0];
                                NextMonthYear(ref year, ref month);
                            }
                            iWantedDay = 0;
                        }
                    }
                    else
                    {
                        day = WantedDays[0];
                        NextMonthYear(ref year, ref month);
                        iWantedDay = 0;
                    }
                }
                else
                {
                    // The candidate equals the current wanted day, so it is accepted, or stepped
                    // one day past when today's time has gone.
                    if (day == WantedDays[iWantedDay])
                    {
                        if (IsLogicalDate(year, month, day))
                        {
                            if (IsTodayOK(Now, year, month, day, ExecutionTime))
                            {
                                iDay = true;
                            }
                            else
                            {
                                TomorrowDate(ref year, ref month, ref day);
                            }
                        }
                        else
                        {
                            day = WantedDays[0];
                            NextMonthYear(ref year, ref month);
                        }
                    }
                    else if (day < WantedDays[iWantedDay])
                    {
                        // The candidate falls before the current wanted day, so it jumps forward
                        // to it.
                        day = WantedDays[iWantedDay];
                        if (IsLogicalDate(year, month, day))
                        {
                            if (IsTodayOK(Now, year, month, day, ExecutionTime))
                            {
                                iDay = true;
                            }
                            else
                            {
                                TomorrowDate(ref year, ref month, ref day);
                            }
                        }
                        else
                        {
                            day = WantedDays[0];
                            NextMonthYear(ref year, ref month);
                        }
                    }
                    else if (day > WantedDays[iWantedDay] && day < WantedDays[iWantedDay + 1])
                    {
                        // The candidate lies strictly between two wanted days and jumps to the
                        // later one. Example: wanted days 5 and 20 with day 10 give 20.
                        day = WantedDays[iWantedDay + 1];
                        if (IsLogicalDate(year, month, day))
                        {
                            if (IsTodayOK(Now, year, month, day, ExecutionTime))
                            {
                                iDay = true;
                            }
                            else
                            {
                                TomorrowDate(ref year, ref month, ref day);
                            }
                        }
                        else
                        {
                            day = WantedDays[0];
                            NextMonthYear(ref year, ref month);
                        }
                    }
                    else
                    {
                        // The candidate is at or past the next wanted day, so only the index
                        // advances and the same day is compared again.
                        iWantedDay++;
                    }
                }
            }
            // Seconds are always zero, and only the hour and minute come from ExecutionTime.
            return new DateTime(year, month, day, ExecutionTime.Hour, ExecutionTime.Minute, 0);
        }

        private static bool IsLogicalDate(int Year, int Month, int Day)
        {
            // DaysInMonth accounts for leap years, so February accepts day 29 only in leap years.
            if (DateTime.DaysInMonth(Year, Month) < Day) 
                return false;
            return true;
        }

        private static void TomorrowDate(ref int Year, ref int Month, ref int Day)
        {
            // Adding one day's ticks lets DateTime roll over month and year ends: the last day of
            // a month becomes day 1 of the following month.
            DateTime d = new DateTime(new DateTime(Year,Month,Day).Ticks + new TimeSpan(1,0,0,0).Ticks);
            Year = d.Year;
            Month = d.Month;
            Day = d.Day;
        }

        private static void NextMonthYear(ref int Year, ref int Month)
        {
            // Only month and year change. Callers set the day, and IsLogicalDate later checks it
            // against the new month.
            Month = Month + 1;
            if (Month > 12)
            {
                Month = 1;
                Year = Year + 1;
            }
        }

        private static bool IsTodayOK(DateTime Now, int Year, int Month, int Day, DateTime ExecutionTime)
        {
            // Any date other than Now's own is acceptable. On Now's date the execution hour and
            // minute must still lie ahead. Example: Now at 09:30 with execution at 09:30 gives
            // false, while 09:45 gives true, and Now's seconds are ignored.
            if (Now.Day == Day && Now.Month == Month && Now.Year == Year)
            {
                if (Now.Hour < ExecutionTime.Hour)
                    return true;
                if (Now.Hour == ExecutionTime.Hour && Now.Minute < ExecutionTime.Minute)
                    return true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs GetNextDate once on fixed sample values and discards the result.
        /// </summary>
        private static void Main(string[] args)
        {
            DateTime b = new DateTime(2007,2,23,13,0,0); //FEB
            List<int> a = new List<int>();
            a.Add(23);
            a.Add(30);
            DateTime n = new DateTime(2007,1,1,12,0,0);

            GetNextDate(b, a, n);
        }
    }

}
