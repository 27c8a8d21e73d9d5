/*
 * Picks which time resolutions (IntervalSynchronized values) suit a time span, and converts single
 * resolutions to point counts or to seconds. A span arrives either as a DateTime pair or as a tick
 * count in PQZTimeSpan's TicksTelroLor unit. The DateTime overload converts the pair and delegates
 * to the tick overload, which divides the span by each resolution's tick length held in the static
 * fields. A resolution is kept when that quotient lies strictly between 1 and maxPoints, and
 * resolutions finer than a minute are only considered for spans no longer than a set number of
 * hours. IsResolutionValidForGivenTimeInterval rebuilds that set to check one resolution, while
 * GetnumberOfPoints and GetTimeIntervalSecondsFromResolution map one resolution at a time.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class IntervalSynchronizedUtils
    {
        /// <summary>
        /// Tick length of each resolution in TicksTelroLor units, so it can divide a span given in
        /// the same unit. Year and month are fixed at 365 and 30 days rather than calendar lengths,
        /// so a leap year or a 31-day month is measured against these fixed sizes.
        /// </summary>
        static readonly long PQZTicksPerYear = PQZTimeSpan.FromDays(365).TicksTelroLor;
        static readonly long PQZTicksPerMoth = PQZTimeSpan.FromDays(30).TicksTelroLor;
        static readonly long PQZTicksPerWeek = PQZTimeSpan.FromDays(7).TicksTelroLor;
        static readonly long PQZTicksPerTwoHours = PQZTimeSpan.FromHours(2).TicksTelroLor;
        static readonly long PQZTicksPerThirtyMinutes = PQZTimeSpan.FromMinutes(30).TicksTelroLor;
        static readonly long PQZTicksPerFivteenMinutes = PQZTimeSpan.FromMinutes(15).TicksTelroLor;
        static readonly long PQZTicksPerTenMinutes = PQZTimeSpan.FromMinutes(10).TicksTelroLor;
        static readonly long PQZTicksPerFiveMinutes = PQZTimeSpan.FromMinutes(5).TicksTelroLor;
        static readonly long PQZTicksPerThreeMinutes = PQZTimeSpan.FromMinutes(3).TicksTelroLor;
        static readonly long PQZTicksPerThirtySeconds = PQZTimeSpan.FromSeconds(30).TicksTelroLor;
        static readonly long PQZTicksPerTenSeconds = PQZTimeSpan.FromSeconds(10).TicksTelroLor;
        static readonly long PQZTicksPerThreeSeconds = PQZTimeSpan.FromSeconds(3).TicksTelroLor;
        static readonly long PQZTicksPerOneSecond = PQZTimeSpan.FromSeconds(1).TicksTelroLor;
        /// <summary>
        /// Unlike the fields above, these three are literals rather than values derived from
        /// PQZTimeSpan. The cycle value is twice the half-cycle value and a tenth of the 200 ms
        /// value.
        /// </summary>
        static readonly long PQZTicksPer200MilliSeconds = 200000000;
        static readonly long PQZTicksPerCycle = 20000000;
        static readonly long PQZTicksPerHalfCycle = 10000000;

        /// <summary>
        /// Defaults: a resolution must give fewer than 1000 points, and resolutions below one
        /// minute are only offered for spans of at most 6 hours.
        /// </summary>
        const  int MAX_POINTS_FOR_CALCULATION = 1000;
        const int MAX_DURATION_HOURS_FOR_RESOLUTIONS_LESSTHAN_ONE_MINUTE = 6;

        /// <summary>
        /// Converts the DateTime difference to TicksTelroLor and defers to the tick overload.
        /// DateTime subtraction ignores Kind, so both times must be in the same zone. If endTime is
        /// before startTime, the span is negative, every quotient is at most 0 and the result is
        /// empty.
        /// </summary>
        public static HashSet<IntervalSynchronized> GetIntervalSynchronizedFromTimeInterval(DateTime startTime, DateTime endTime, 
                                                                                            int maxPoints = MAX_POINTS_FOR_CALCULATION,
                                                                                            int maxDurationHoursForResolutionsLessThanOneMinute = (int)MAX_DURATION_HOURS_FOR_RESOLUTIONS_LESSTHAN_ONE_MINUTE)
        {
            long timeIntervalInPQZticks = PQZTimeSpan.FromDateTimeTicks((endTime - startTime).Ticks).TicksTelroLor;
            return GetIntervalSynchronizedFromTimeInterval(timeIntervalInPQZticks,maxPoints,maxDurationHoursForResolutionsLessThanOneMinute);
        }
      
        /// <summary>
        /// Tests each resolution from coarsest to finest. dividend is the number of whole periods
        /// (integer division truncates), and a resolution is added when 1 &lt; dividend &lt;
        /// maxPoints. Example, a 24-hour span with defaults: day gives 1 and is excluded; 2-hour
        /// (12), hour (24), 30-min (48), 15-min (96), 10-min (144), 5-min (288) and 3-min (480) are
        /// added; 1-min gives 1440 and is excluded; and since 24 &gt; 6 hours the sub-minute block
        /// is skipped.
        /// </summary>
        public static HashSet<IntervalSynchronized> GetIntervalSynchronizedFromTimeInterval(long timeIntervalInPQZticks,
                                                                                            int maxPoints = MAX_POINTS_FOR_CALCULATION,
                                                                                            int maxDurationHoursForResolutionsLessThanOneMinute = (int)MAX_DURATION_HOURS_FOR_RESOLUTIONS_LESSTHAN_ONE_MINUTE)
        {
            HashSet<IntervalSynchronized> resolutions = new HashSet<IntervalSynchronized>();
            // Requiring more than 1 means at least two whole periods, so a 47-hour span gives 1
            // day and does not get IS1DAY. A zero or negative span never passes this test for any
            // resolution.
            long dividend = timeIntervalInPQZticks / PQZTicksPerYear;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1YEAR);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerMoth;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1MONTH);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerWeek;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1WEEK);
            }

            long PQZTicksPerDay = PQZTimeSpan.FromDays(1).TicksTelroLor;
            dividend = timeIntervalInPQZticks / PQZTicksPerDay;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1DAY);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerTwoHours;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS2HOUR);
            }

            long PQZTicksPerHour = PQZTimeSpan.FromHours(1).TicksTelroLor;
            dividend = timeIntervalInPQZticks / PQZTicksPerHour;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1HOUR);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerThirtyMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS30MIN);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerFivteenMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS15MIN);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerTenMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS10MIN);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerFiveMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS5MIN);
            }

            dividend = timeIntervalInPQZticks / PQZTicksPerThreeMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS3MIN);
            }

            long PQZTicksPerOneMinutes = PQZTimeSpan.FromMinutes(1).TicksTelroLor;
            dividend = timeIntervalInPQZticks / PQZTicksPerOneMinutes;
            if (dividend > 1 && dividend < maxPoints)
            {
                resolutions.Add(IntervalSynchronized.IS1MIN);
            }

            // The limit is inclusive. Example with defaults, a 6-hour span (21600 s): 30-second
            // gives 720 and is added, while 10-second gives 2160 and is excluded, as are all finer
            // resolutions. This block is the only place IS30SEC through ISHC can be added.
            if (timeIntervalInPQZticks <= PQZTimeSpan.FromHours(maxDurationHoursForResolutionsLessThanOneMinute).TicksTelroLor)
            {
                dividend = timeIntervalInPQZticks / PQZTicksPerThirtySeconds;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.IS30SEC);
                }

                dividend = timeIntervalInPQZticks / PQZTicksPerTenSeconds;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.IS10SEC);
                }

                dividend = timeIntervalInPQZticks / PQZTicksPerThreeSeconds;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.IS3SEC);
                }

                dividend = timeIntervalInPQZticks / PQZTicksPerOneSecond;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.IS1SEC);
                }

                dividend = timeIntervalInPQZticks / PQZTicksPer200MilliSeconds;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.IS200MS);
                }

                // ISCYC and ISHC are measured against the literal tick lengths above, and like
                // every other resolution need at least two whole periods and fewer than maxPoints
                // of them.
                dividend = timeIntervalInPQZticks / PQZTicksPerCycle;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.ISCYC);
                }

                dividend = timeIntervalInPQZticks / PQZTicksPerHalfCycle;
                if (dividend > 1 && dividend < maxPoints)
                {
                    resolutions.Add(IntervalSynchronized.ISHC);
                }
            }
            // The set is unordered and may be empty, for example for a zero-length span or one too
            // short to hold two periods of any tested resolution.
            return resolutions;
        }

        /// <summary>
        /// Returns how many whole periods of the resolution fit in the span, by the same truncating
        /// division as GetIntervalSynchronizedFromTimeInterval but without its bounds, so the
        /// result can be 0, negative or above maxPoints. Example: a 24-hour span with IS1HOUR gives
        /// 24, and with IS1MIN gives 1440. Resolutions with no case here, such as IS1SEC, ISCYC,
        /// ISHC, ISX and ISN, leave the initial -1. A negative span can also produce -1, for
        /// example minus one year with IS1YEAR.
        /// </summary>
        public static long GetnumberOfPoints(long timeIntervalInPQZticks, IntervalSynchronized resolution)
        {
            long dividend = -1;
            switch (resolution)
            {
               
                case IntervalSynchronized.IS1YEAR:                  
                    dividend = timeIntervalInPQZticks / PQZTicksPerYear;                 
                    break;
                case IntervalSynchronized.IS1MONTH:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerMoth;                   
                    break;
                case IntervalSynchronized.IS1WEEK:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerWeek;                   
                    break;
                case IntervalSynchronized.IS1DAY:
                    long PQZTicksPerDay = PQZTimeSpan.FromDays(1).TicksTelroLor;
                    dividend = timeIntervalInPQZticks / PQZTicksPerDay;                  
                    break;
                case IntervalSynchronized.IS2HOUR:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerTwoHours;                 
                    break;
                case IntervalSynchronized.IS1HOUR:
                    long PQZTicksPerHour = PQZTimeSpan.FromHours(1).TicksTelroLor;
                    dividend = timeIntervalInPQZticks / PQZTicksPerHour;                  
                    break;
                case IntervalSynchronized.IS30MIN:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerThirtyMinutes;                  
                    break;
                case IntervalSynchronized.IS15MIN:                  
                    dividend = timeIntervalInPQZticks / PQZTicksPerFivteenMinutes;                  
                    break;
                case IntervalSynchronized.IS10MIN:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerTenMinutes;                  
                    break;
                case IntervalSynchronized.IS5MIN:
                    dividend = timeIntervalInPQZticks / PQZTicksPerFiveMinutes;                   
                    break;
                case IntervalSynchronized.IS3MIN:
                    dividend = timeIntervalInPQZticks / PQZTicksPerThreeMinutes;                   
                    break;
                case IntervalSynchronized.IS1MIN:
                    long PQZTicksPerOneMinutes = PQZTimeSpan.FromMinutes(1).TicksTelroLor;
                    dividend = timeIntervalInPQZticks / PQZTicksPerOneMinutes;                    
                    break;
                case IntervalSynchronized.IS30SEC:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerThirtySeconds;                   
                    break;
                case IntervalSynchronized.IS10SEC:                   
                    dividend = timeIntervalInPQZticks / PQZTicksPerTenSeconds;                   
                    break;
                case IntervalSynchronized.IS3SEC:
                    dividend = timeIntervalInPQZticks / PQZTicksPerThreeSeconds;                  
                    break;
                case IntervalSynchronized.IS200MS:
                    dividend = timeIntervalInPQZticks / PQZTicksPer200MilliSeconds;                   
                    break;                
            }

            return dividend;
        }

        /// <summary>
        /// ISX and ISN are accepted for any span without computing anything. Any other resolution
        /// is valid only if it is in the set GetIntervalSynchronizedFromTimeInterval builds with
        /// the same limits, so the same 1 &lt; points &lt; maxPoints rule and sub-minute duration
        /// limit apply. The set is rebuilt on every call. Example: for a 24-hour span, IS1HOUR is
        /// valid but IS1MIN (1440 points) is not.
        /// </summary>
        public static bool IsResolutionValidForGivenTimeInterval( DateTime startTime, DateTime endTime, IntervalSynchronized sync, 
                                                                            int maxPoints=MAX_POINTS_FOR_CALCULATION,
                                                                            int maxDurationHoursForResolutionsLessThanOneMinute= MAX_DURATION_HOURS_FOR_RESOLUTIONS_LESSTHAN_ONE_MINUTE )
        {
            if (sync == IntervalSynchronized.ISX || sync == IntervalSynchronized.ISN)
            {
                 return true;
            }
            HashSet<IntervalSynchronized> allowedResolutions = GetIntervalSynchronizedFromTimeInterval(startTime, endTime, maxPoints, maxDurationHoursForResolutionsLessThanOneMinute);
            if (allowedResolutions.Contains(sync))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get time interval in seconds from resolution
        /// </summary>
        /// <param name="resolution"></param>
        /// <returns></returns>
        public static double GetTimeIntervalSecondsFromResolution(IntervalSynchronized resolution)
        {
            // Coarse resolutions and IS200MS, ISCYC and ISHC go through PQZTimeSpan's
            // TotalSeconds, while one minute down to one second return literal second counts. Year
            // and month use the same fixed 365 and 30 days as the tick fields.
            switch (resolution)
            {
                case IntervalSynchronized.IS1YEAR:
                    {
                        return PQZTimeSpan.FromDays(365).TotalSeconds;
                    }
                case IntervalSynchronized.IS1MONTH:
                    {
                        return PQZTimeSpan.FromDays(30).TotalSeconds;
                    }
                case IntervalSynchronized.IS1WEEK:
                    {
                        return PQZTimeSpan.FromDays(7).TotalSeconds;
                    }
                case IntervalSynchronized.IS1DAY:
                    {
                        return PQZTimeSpan.FromDays(1).TotalSeconds;
                    }
                case IntervalSynchronized.IS2HOUR:
                    {
                        return PQZTimeSpan.FromHours(2).TotalSeconds;
                    }
                case IntervalSynchronized.IS1HOUR:
                    {
                        return PQZTimeSpan.FromHours(1).TotalSeconds;
                    }
                case IntervalSynchronized.IS30MIN:
                    {
                        return PQZTimeSpan.FromMinutes(30).TotalSeconds;
                    }
                case IntervalSynchronized.IS15MIN:
                    {
                        return PQZTimeSpan.FromMinutes(15).TotalSeconds;
                    }
                case IntervalSynchronized.IS10MIN:
                    {
                        return PQZTimeSpan.FromMinutes(10).TotalSeconds;
                    }
                case IntervalSynchronized.IS5MIN:
                    {
                        return PQZTimeSpan.FromMinutes(5).TotalSeconds;
                    }
                case IntervalSynchronized.IS3MIN:
                    {
                        return PQZTimeSpan.FromMinutes(3).TotalSeconds;
                    }
                case IntervalSynchronized.IS1MIN:
                    {
                        return 60;
                    }
                case IntervalSynchronized.IS30SEC:
                    {
                        return 30;
                    }
                case IntervalSynchronized.IS10SEC:
                    {
                        return 10;
                    }
                case IntervalSynchronized.IS5SEC:
                    {
                        return 5;
                    }
                case IntervalSynchronized.IS3SEC:
                    {
                        return 3;
                    }
                case IntervalSynchronized.IS1SEC:
                    {
                        return 1;
                    }
                case IntervalSynchronized.IS200MS:
                    {
                        return PQZTimeSpan.FromMilliseconds(200).TotalSeconds;
                    }
                case IntervalSynchronized.ISCYC:
                    {
                        return PQZTimeSpan.FromMilliseconds(20).TotalSeconds;
                    }
                case IntervalSynchronized.ISHC:
                    {
                        return PQZTimeSpan.FromMilliseconds(10).TotalSeconds;
                    }
                // ISN yields NaN, so any arithmetic with it gives NaN and comparisons with it are
                // false. ISX and any value without a case fall to the default and return 0;
                // dividing a double by that gives infinity.
                case IntervalSynchronized.ISN:
                    {
                        return double.NaN;
                    }
                default:
                    return 0;
            }
        }
    }
}
