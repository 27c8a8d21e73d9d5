/*
 * Turns a time range into chart axis labels and related time text. An entry point measures end
 * minus start and picks a step and a TimeResolutionType. Sub-second steps come from 1-2-5 scaling,
 * seconds and minutes from a base-60 table, hours and days from fixed steps, and long ranges from
 * calendar months, quarters, half-years or years. It then rounds the start up to a step boundary
 * and walks forward until end, placing each point on the axis by linear interpolation and giving
 * it text through GetFormattedPQZDateTime, which shows more date on the first label and where a
 * larger unit rolls over. Short ranges whose ends are in a different daylight-saving state shift
 * each label's text by an hour while keeping its position; time zone, date order, separator,
 * 12/24-hour format and week start are read from LocalizationSettings.Instance on every call, and
 * the class holds no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.CommonUI.Utils
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Within this class it is the format GetFormattedPQZDateTime starts from; only the None
        /// resolution leaves it in place, every other case replaces or bypasses it.
        /// </summary>
        public static readonly string LOCAL_DATE_TIME_FORMAT = @"dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Unit spans that GetTimeSpanRoundedParts peels off in order; PQZ_TIMESPAN_MIN also
        /// decides whether PQZTimeSpanToStringLiteral prints sub-second parts.
        /// </summary>
        private static readonly PQZTimeSpan PQZ_TIMESPAN_DAY = PQZTimeSpan.FromDays(1);
        private static readonly PQZTimeSpan PQZ_TIMESPAN_HOUR = PQZTimeSpan.FromHours(1);
        private static readonly PQZTimeSpan PQZ_TIMESPAN_MIN = PQZTimeSpan.FromMinutes(1);
        private static readonly PQZTimeSpan PQZ_TIMESPAN_SEC = PQZTimeSpan.FromSeconds(1);
        /// <summary>
        /// Built from raw PQZ ticks. The code treats a PQZ tick as one nanosecond throughout: 1000
        /// ticks make a microsecond, 1000 * 1000 a millisecond, and the base-60 helper uses 10^9
        /// per second.
        /// </summary>
        private static readonly PQZTimeSpan PQZ_TIMESPAN_MICROSEC = PQZTimeSpan.FromPQZTicks(1000);
        private static readonly PQZTimeSpan PQZ_TIMESPAN_MILLISEC = PQZTimeSpan.FromPQZTicks(1000 * 1000);
        /// <summary>
        /// From this many days on, PQZTimeSpanToStringLiteral prints only the day count and drops
        /// hours, minutes and seconds.
        /// </summary>
        private static readonly int DAYS_TO_SHOW_TIME = 30;

        /// <summary>
        /// Picks an axis step and label resolution from end minus start. Sub-second spans go
        /// through CalculateStep, which snaps the span counted in its natural unit to 0.2, 0.5, 1,
        /// 2, 5, 10, 20, 50 or 100, giving on the order of ten steps (350 units → step 50 → 7
        /// steps). Seconds and minutes use the base-60 table, and longer spans use fixed hour or
        /// day steps or CalculateStepOnDaysBase. Spans of any length are accepted; the last branch
        /// takes every span of 10 days or more.
        /// </summary>
        public static PQZTimeSpan CalculatePQZDateTimeStepLessThanFiveMonth(PQZDateTime? start, PQZDateTime? end, out TimeResolutionType interval)
        {
            PQZTimeSpan step = PQZTimeSpan.Zero;
            interval = TimeResolutionType.None;
            double value = 1;
            // With either bound null the method returns PQZTimeSpan.Zero with resolution None.
            if (start.HasValue && end.HasValue)
            {
                PQZTimeSpan span = end.Value - start.Value;
                // Spans under one microsecond are measured in raw ticks. For 750 ticks
                // CalculateStep gives dec 100 and 7.5, so 100: HundredNanosecond with a 100-tick
                // step. For 30 ticks it gives 5: Nanosecond with a 5-tick step.
                if (span < PQZTimeSpan.FromMicroseconds(1))
                {
                    value = CalculateStep(span.TicksTelroLor);
                    if (value < 10)
                    {
                        interval = TimeResolutionType.Nanosecond;
                    }
                    else if (value < 100)
                    {
                        interval = TimeResolutionType.TenNanosecond;
                    }
                    else
                    {
                        interval = TimeResolutionType.HundredNanosecond;
                    }
                    // For spans of a tick or two CalculateStep returns 0.2 or 0.5, which would
                    // truncate to a zero step. The step is floored at one tick, since point +=
                    // step loops in the label builders never advance on zero.
                    if (value < 1)
                    {
                        return new PQZTimeSpan(1);
                    }
                    else
                    {
                        return new PQZTimeSpan((long)value);
                    }
                }
                else if (span < PQZTimeSpan.FromMilliseconds(1))
                {
                    // Spans from 1 µs up to 1 ms are scaled in microseconds. A 350 µs span gives
                    // dec 100, 3.5 → 50, so TenMicrosecond. A 1.5 µs span gives 0.2, so the
                    // resolution drops to HundredNanosecond.
                    value = CalculateStep(span.TotalMicroseconds);
                    if (value < 1)
                    {
                        interval = TimeResolutionType.HundredNanosecond;
                    }
                    else if (value < 10)
                    {
                        interval = TimeResolutionType.Microsecond;
                    }
                    else if (value < 100)
                    {
                        interval = TimeResolutionType.TenMicrosecond;
                    }
                    else
                    {
                        interval = TimeResolutionType.HundredMicrosecond;
                    }
                    // Microseconds to ticks: 50 µs becomes 50,000 ticks and 0.2 µs becomes 200
                    // ticks.
                    return new PQZTimeSpan((long)(value * 1000));
                }
                else if (span < PQZTimeSpan.FromSeconds(1))
                {
                    // Same scheme one unit up. A 40 ms span gives dec 10, 4 → 5 ms at Millisecond
                    // resolution; a 1.5 ms span gives 0.2 ms at HundredMicrosecond.
                    value = CalculateStep(span.TotalMilliseconds);
                    if (value < 1)
                    {
                        interval = TimeResolutionType.HundredMicrosecond;
                    }
                    else if (value < 10)
                    {
                        interval = TimeResolutionType.Millisecond;
                    }
                    else if (value < 100)
                    {
                        interval = TimeResolutionType.TenMillisecond;
                    }
                    else
                    {
                        interval = TimeResolutionType.HundredMillisecond;
                    }
                    // Milliseconds to ticks at 1000 * 1000 per millisecond, so 5 ms becomes
                    // 5,000,000 ticks.
                    return new PQZTimeSpan((long)(value * 1000 * 1000));
                }
                else if (span < PQZTimeSpan.FromMinutes(1))
                {
                    interval = TimeResolutionType.Second;
                    // The helper returns the step in ticks and sets the resolution through its out
                    // argument; a 3 s span yields a 500 ms step with Millisecond resolution.
                    return PQZTimeSpan.FromPQZTicks(CalculateStepAndResolutionOnBase60(span.TotalSeconds, false, out interval));
                }
                else if (span < PQZTimeSpan.FromHours(1))
                {
                    interval = TimeResolutionType.Minute;
                    // Under 5 minutes the helper switches to 15 or 30 second steps at Second
                    // resolution; a 25-minute span gives a 5-minute step at Minute resolution.
                    return PQZTimeSpan.FromPQZTicks(CalculateStepAndResolutionOnBase60(span.TotalMinutes, true, out interval));
                }
                else if (span < PQZTimeSpan.FromDays(1))
                {
                    interval = TimeResolutionType.Hour;
                    // From one hour to just under a day a lookup table gives steps from 6 minutes
                    // to 3 hours; spans up to 5 hours get Minute resolution.
                    return CalculateOneDayInterval(span, out interval);
                }
                else if (span < PQZTimeSpan.FromDays(2))
                {
                    interval = TimeResolutionType.Hour;
                    // Fixed steps for one to five days: 3 hours below two days, 12 hours below
                    // five. Both keep Hour resolution, so labels at hour 0 carry the date.
                    return PQZTimeSpan.FromHours(3);
                }
                else if (span < PQZTimeSpan.FromDays(5))
                {
                    interval = TimeResolutionType.Hour;
                    return PQZTimeSpan.FromHours(12);
                }
                else if (span < PQZTimeSpan.FromDays(10))
                {
                    interval = TimeResolutionType.Day;
                    // Five to ten days: one label per day.
                    return PQZTimeSpan.FromDays(1);
                }
                else
                {
                    interval = TimeResolutionType.Day;
                    // Ten days and longer: CalculateStepOnDaysBase picks a day or whole-week step.
                    return CalculateStepOnDaysBase(span);
                }
            }
            return step;
        }
        
        /// <summary>
        /// Classifies a span by thresholds that are multiples of 366 days: 183 is half of one, 549
        /// is 1.5, 1464 is 4, 2928 is 8 and 7320 is 20. Spans below 183 days get Day resolution,
        /// spans up to the 8-year mark get Month, longer ones Year. The range type drives
        /// CalculateNextTime and the resolution drives label formatting.
        /// </summary>
        public static DateTimeRange DefineRange(PQZDateTime startTime, PQZDateTime endTime, out TimeResolutionType resolutionType)
        {
            DateTimeRange dateTimeRange = DateTimeRange.None;
            resolutionType = TimeResolutionType.None;
            PQZTimeSpan range = (endTime - startTime);

            if (range < PQZTimeSpan.FromDays(183))
            {
                resolutionType = TimeResolutionType.Day;
                dateTimeRange = DateTimeRange.LessThan6Month;
            }
            else if (range < PQZTimeSpan.FromDays(549))
            {
                resolutionType = TimeResolutionType.Month;
                dateTimeRange = DateTimeRange.LessThanOneAndHalfYear;
            }
            else if (range < PQZTimeSpan.FromDays(1464))
            {
                resolutionType = TimeResolutionType.Month;
                dateTimeRange = DateTimeRange.LessThan4Years;
            }
            else if (range < PQZTimeSpan.FromDays(2928))
            {
                resolutionType = TimeResolutionType.Month;
                dateTimeRange = DateTimeRange.LessThan8Years;
            }
            else if (range < PQZTimeSpan.FromDays(7320))
            {
                resolutionType = TimeResolutionType.Year;
                dateTimeRange = DateTimeRange.LessThen20Years;
            }
            else if (range > PQZTimeSpan.FromDays(7320))
            {
                resolutionType = TimeResolutionType.Year;
                dateTimeRange = DateTimeRange.MoreThen20Years;
            }
            return dateTimeRange;
        }

        /// <summary>
        /// General entry point. Under 183 days labels follow a fixed step, under 7320 days they
        /// follow calendar boundaries (month, quarter, half-year or year), and otherwise they
        /// follow multi-year steps. The first two thresholds repeat those of DefineRange, which the
        /// helpers call again.
        /// </summary>
        public static List<AxisLabelPoint> CalculateAxisLabels(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            List<AxisLabelPoint> labels = null;
            PQZTimeSpan range = (endTime - startTime);

            if (range < PQZTimeSpan.FromDays(183))
            {
                labels = CalculateAxisLabelsLessThen6Month(startTime, normalizedStartTime, endTime, normalizedEndTime);
            }
            else if (range < PQZTimeSpan.FromDays(7320))
            {
                labels = CalculateAxisLabelsMoreThen6MonthAndLessThen20Years(startTime, normalizedStartTime, endTime, normalizedEndTime);
            }
            else
            {
                labels = CalculateAxisLabelsMoreThen20Years(startTime, normalizedStartTime, endTime, normalizedEndTime);
            }
            return labels;
        }

        /// <summary>
        /// Trend-chart variant. Spans under 14 days use fixed hour steps: 4 hours above two days, 1
        /// hour above two hours. Shorter spans use the general step table, and spans of 14 days or
        /// more go to CalculateAxisLabels.
        /// </summary>
        public static List<AxisLabelPoint> CalculateAxisLabelsForTrendPQModule(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            List<AxisLabelPoint> labels = null;
            if ((endTime - startTime) < PQZTimeSpan.FromDays(14))
            {
                // A range of at most 48 hours whose ends differ in daylight-saving state (or both
                // lie in the repeated hour) takes the DST-aware path.
                if ((endTime - startTime) <= PQZTimeSpan.FromHours(48) && IsDayLightSavingPeriodChanged(startTime, endTime))
                {
                    labels = CalculateAxisLabelsWithin48HoursRangeWithDayLightSavingChange(startTime, normalizedStartTime,
                                                                                           endTime, normalizedEndTime);
                }
                else
                {
                    labels = new List<AxisLabelPoint>();

                    TimeResolutionType interval = TimeResolutionType.Hour;
                    PQZTimeSpan step;

                    // Both fixed steps keep Hour resolution, so FindFirstRoundedPQZDateTime rounds
                    // the start hour up to a multiple of the step; 13:20 with a 4-hour step starts
                    // at 16:00.
                    if ((endTime - startTime) > PQZTimeSpan.FromDays(2))
                    {
                        step = PQZTimeSpan.FromHours(4);
                    }
                    else if ((endTime - startTime) > PQZTimeSpan.FromHours(2))
                    {
                        step = PQZTimeSpan.FromHours(1);
                    }
                    else
                    {
                        // Under two hours the general table applies, and its resolution replaces
                        // Hour.
                        step = CalculatePQZDateTimeStepLessThanFiveMonth(startTime, endTime, out interval);
                    }

                    // The rounded point can lie after startTime, leaving a gap before the first
                    // label; it is non-null because startTime is.
                    PQZDateTime? roundedStartTime = FindFirstRoundedPQZDateTime(startTime, step, interval);

                    PQZDateTime previousPoint = startTime;

                    bool isFirst = true;

                    // Points at or past endTime are not labelled. Each label is positioned by
                    // interpolation and formatted against the previous point, so date parts appear
                    // when a day or year changes; isFirst forces the fuller form on the first
                    // label.
                    for (PQZDateTime point = roundedStartTime.Value; point < endTime; point += step)
                    {
                        double index = MapPQZDateTimeToNumeric(startTime, endTime, point, normalizedStartTime, normalizedEndTime);

                        string datetimeString = GetFormattedPQZDateTime(point, previousPoint, interval, isFirst);

                        AxisLabelPoint pointForDateTime = new AxisLabelPoint(index, datetimeString);

                        labels.Add(pointForDateTime);
                        previousPoint = point;
                        isFirst = false;
                    }
                }

                return labels;
            }
            else
            {
                return CalculateAxisLabels(startTime, normalizedStartTime, endTime, normalizedEndTime);
            }
        }

        /// <summary>
        /// Real-time charts always use the short-range path, whatever the span, with the step
        /// capped at 30 seconds.
        /// </summary>
        public static List<AxisLabelPoint> CalculateAxisLabelsForRealTimeChart(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            return CalculateAxisLabelsLessThen6Month(startTime, normalizedStartTime, endTime, normalizedEndTime, true);
        }
        
        /// <summary>
        /// Calendar-aligned labels for spans of 183 to 7320 days. The first point is the first
        /// boundary after startTime, and each later one is the boundary after the previous point.
        /// Labels therefore land on month, quarter, half-year or year starts as DefineRange
        /// decides, and Month or Year resolution prints them as month-year or year only.
        /// </summary>
        private static List<AxisLabelPoint> CalculateAxisLabelsMoreThen6MonthAndLessThen20Years(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            List<AxisLabelPoint> labels = new List<AxisLabelPoint>();

            TimeResolutionType timeResolution;

            DateTimeRange rangeType = DefineRange(startTime, endTime, out timeResolution);
            PQZDateTime roundedStartTime = CalculateNextTime(startTime, endTime, rangeType);

            PQZDateTime previousPoint = startTime;

            bool isFirst = true;

            for (PQZDateTime point = roundedStartTime; point < endTime; point = CalculateNextTime(point, endTime, rangeType))
            {
                double index = MapPQZDateTimeToNumeric(startTime, endTime, point, normalizedStartTime, normalizedEndTime);

                string datetimeString = GetFormattedPQZDateTime(point, previousPoint, timeResolution, isFirst);

                AxisLabelPoint pointForDateTime = new AxisLabelPoint(index, datetimeString);

                labels.Add(pointForDateTime);
                previousPoint = point;
                isFirst = false;
            }
            return labels;
        }

        /// <summary>
        /// Labels for spans beyond 20 of those 366-day years. The step is 366 days times
        /// CalculateStep of the year count: 30 years (10980 days) gives 30 → dec 10, 3 → 5, so an
        /// 1830-day step. Because the step is a fixed day count, points drift relative to year
        /// starts, but Year resolution prints only the year.
        /// </summary>
        private static List<AxisLabelPoint> CalculateAxisLabelsMoreThen20Years(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            List<AxisLabelPoint> labels = new List<AxisLabelPoint>();

            TimeResolutionType timeResolution;

            DateTimeRange rangeType = DefineRange(startTime, endTime, out timeResolution);

            PQZTimeSpan step = PQZTimeSpan.Zero;
            PQZTimeSpan span = endTime - startTime;
            double realYears = CalculateStep(span.TotalDays / 366);
            if (realYears < 1)
            {
                step = PQZTimeSpan.FromDays(366);
            }
            else
            {
                step = PQZTimeSpan.FromDays(366 * realYears);
            }

            // The first point is startTime moved forward by the same rounded year count, not a
            // rounded year start.
            PQZDateTime roundedStartTime = CalculateNextTime(startTime, endTime, rangeType);

            PQZDateTime previousPoint = startTime;

            bool isFirst = true;

            for (PQZDateTime point = roundedStartTime; point < endTime; point = point + step)
            {
                double index = MapPQZDateTimeToNumeric(startTime, endTime, point, normalizedStartTime, normalizedEndTime);

                string datetimeString = GetFormattedPQZDateTime(point, previousPoint, timeResolution, isFirst);

                AxisLabelPoint pointForDateTime = new AxisLabelPoint(index, datetimeString);

                labels.Add(pointForDateTime);
                previousPoint = point;
                isFirst = false;
            }
            return labels;
        }

        /// <summary>
        /// Returns the first calendar boundary strictly after startTime for the range type; endTime
        /// is only used in the multi-decade case. Range types without a case, such as
        /// LessThan6Month and None, return PQZDateTime.MinValue.
        /// </summary>
        private static PQZDateTime CalculateNextTime(PQZDateTime startTime, PQZDateTime endTime, DateTimeRange timeRange)
        {
            PQZDateTime nextTime = PQZDateTime.MinValue;
            switch (timeRange)
            {
                case DateTimeRange.LessThanOneAndHalfYear:
                    // A start in month 3 moves to day 1 of month 4. A start already at midnight on
                    // day 1 also moves a full month, so a start on a boundary gets no label of its
                    // own.
                    PQZDateTime beginMonth = new PQZDateTime(startTime.Year, startTime.Month, 1);
                    nextTime = beginMonth.AddMonths(1);
                    break;
                case DateTimeRange.LessThan4Years:
                    // Next quarter start: day 1 of month 1, 4, 7 or 10.
                    nextTime = FindStartOfNextDecade(startTime);
                    break;
                case DateTimeRange.LessThan8Years:
                    nextTime = FindStartOfNextHalfYear(startTime);
                    break;
                case DateTimeRange.LessThen20Years:
                    PQZDateTime beginYear = new PQZDateTime(startTime.Year, 1, 1);
                    nextTime = beginYear.AddYears(1);
                    break;

                // Steps by the same rounded year count as CalculateAxisLabelsMoreThen20Years; for
                // a 30-year range that is 5 years from the given point.
                case DateTimeRange.MoreThen20Years:
                    PQZTimeSpan result = endTime - startTime;
                    double realYears = CalculateStep(result.TotalDays / 366);
                    if (realYears < 1)
                    {
                        nextTime = startTime.AddYears(1);
                    }
                    else
                    {
                        nextTime = startTime.AddYears((int)realYears);
                    }
                    break;
            }
            return nextTime;
        }

        /// <summary>
        /// Returns midnight on day 1 of the next calendar quarter. A time in month 8 gives month 10
        /// of the same year; one in month 11 gives month 1 of the next year.
        /// </summary>
        public static PQZDateTime FindStartOfNextDecade(PQZDateTime time)
        {
            int month = 0;
            int yearPart = 0;
            switch (time.Month)
            {
                case 1:
                case 2:
                case 3:
                    month = 4;
                    break;
                case 4:
                case 5:
                case 6:
                    month = 7;
                    break;
                case 7:
                case 8:
                case 9:
                    month = 10;
                    break;
                case 10:
                case 11:
                case 12:
                    yearPart = 1;
                    month = 1;
                    break;
            }
            PQZDateTime date = new PQZDateTime(time.Year + yearPart, month, 1, 0, 0, 0, 0, 0, 0);
            return date;
        }

        /// <summary>
        /// Returns midnight on day 1 of month 7 for months 1 to 6, and day 1 of month 1 of the next
        /// year for months 7 to 12.
        /// </summary>
        public static PQZDateTime FindStartOfNextHalfYear(PQZDateTime time)
        {
            int month = 0;
            int yearPart = 0;
            switch (time.Month)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    month = 7;
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    yearPart = 1;
                    month = 1;
                    break;
            }
            PQZDateTime date = new PQZDateTime(time.Year + yearPart, month, 1, 0, 0, 0, 0, 0, 0);
            return date;
        }

        /// <summary>
        /// Fixed-step labels for spans under 183 days, also used by real-time charts. Spans of at
        /// most 48 hours that change daylight-saving state go to the DST-aware variant. Otherwise
        /// the step and resolution come from CalculatePQZDateTimeStepLessThanFiveMonth and labels
        /// are laid out from the rounded start.
        /// </summary>
        private static List<AxisLabelPoint> CalculateAxisLabelsLessThen6Month(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime, bool isForRealTime = false)
        {
            List<AxisLabelPoint> labels;
            if ((endTime - startTime) <= PQZTimeSpan.FromHours(48) && IsDayLightSavingPeriodChanged(startTime, endTime))
            {
                labels = CalculateAxisLabelsWithin48HoursRangeWithDayLightSavingChange(startTime, normalizedStartTime,
                                                                                       endTime, normalizedEndTime);
            }
            else
            {
                labels = new List<AxisLabelPoint>();

                TimeResolutionType timeResolution;
                PQZTimeSpan step = CalculatePQZDateTimeStepLessThanFiveMonth(startTime, endTime, out timeResolution);
                // Real-time steps of 30 seconds or more are cut to 30 seconds at Second
                // resolution, so RoundSecondDate aligns the first label to :00 or :30.
                if(isForRealTime && step >= PQZTimeSpan.FromSeconds(30))
                {
                    step = PQZTimeSpan.FromSeconds(30);
                    timeResolution = TimeResolutionType.Second;
                }

                PQZDateTime? roundedStartTime = FindFirstRoundedPQZDateTime(startTime, step, timeResolution);

                PQZDateTime previousPoint = startTime;

                bool isFirst = true;

                for (PQZDateTime point = roundedStartTime.Value; point < endTime; point += step)
                {
                    double index = MapPQZDateTimeToNumeric(startTime, endTime, point, normalizedStartTime, normalizedEndTime);

                    string datetimeString = GetFormattedPQZDateTime(point, previousPoint, timeResolution, isFirst);

                    AxisLabelPoint pointForDateTime = new AxisLabelPoint(index, datetimeString);

                    labels.Add(pointForDateTime);
                    previousPoint = point;
                    isFirst = false;
                }
            }

            return labels;
        }
        /// <summary>
        /// Reports whether a wall-clock time falls in daylight-saving time in the zone named by the
        /// localization settings; the PQZ time's ticks are reused as a Local DateTime. A time in
        /// the repeated hour when clocks go back is ambiguous: it counts as within DST and sets
        /// isAmbiguousTime. With no zone id the answer is false, and an id the system does not know
        /// makes FindSystemTimeZoneById throw.
        /// </summary>
        public static bool IsDateTimeWithinDLS(PQZDateTime pqzTime, out bool isAmbiguousTime)
        {
            isAmbiguousTime = false;
            string timeZoneId = LocalizationSettings.Instance.UtcOffset.GetTimeZoneID();
            if (string.IsNullOrEmpty(timeZoneId))
                return false;

            TimeZoneInfo tst = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            DateTime dt = new DateTime(pqzTime.DateTime.Ticks, DateTimeKind.Local);
            if (tst.IsAmbiguousTime(dt))
            {
                isAmbiguousTime = true;
                return true;
            }
            return tst.IsDaylightSavingTime(dt);
        }

        /// <summary>
        /// True when start and end differ in DST state, or when both lie in an ambiguous hour. Any
        /// exception, such as an unknown zone id, yields false, so label code takes the plain path.
        /// </summary>
        public static bool IsDayLightSavingPeriodChanged(PQZDateTime startTime, PQZDateTime endTime)
        {
            try
            {
                bool isStartAmbiguous = false;
                bool isStartWithInDLS = IsDateTimeWithinDLS(startTime, out isStartAmbiguous);
                bool isEndAmbiguous = false;
                bool isEndWithinDLS = IsDateTimeWithinDLS(endTime, out isEndAmbiguous);

                if (isStartWithInDLS != isEndWithinDLS || (isStartAmbiguous && isEndAmbiguous))
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Shifts a displayed time when its DST state differs from the reference: one hour forward
        /// when the point is in DST, one hour back in the reverse case. With a start in standard
        /// time, a point at 03:00 that is in DST is shown as 04:00.
        /// </summary>
        public static PQZDateTime AdjustTimeAccordingDLS(bool isStartWithInDLS, PQZDateTime dateTime)
        {
            PQZDateTime adjustedDateTime = dateTime;
            bool isAmbiguousTime = false;
            bool isWithinDLS = IsDateTimeWithinDLS(dateTime, out isAmbiguousTime);
            if (isStartWithInDLS != isWithinDLS)
            {
                if (isWithinDLS)
                {
                    adjustedDateTime = adjustedDateTime.AddHours(1);
                }
                else
                {
                    adjustedDateTime = adjustedDateTime.AddHours(-1);
                }
            }
            return adjustedDateTime;
        }

        /// <summary>
        /// Lays out labels on the plain time scale but prints each through AdjustTimeAccordingDLS,
        /// with the DST state of startTime as the reference. Axis positions and the previous point
        /// use unshifted times, so the spacing stays even while the text follows the clock change.
        /// </summary>
        private static List<AxisLabelPoint> CalculateAxisLabelsWithin48HoursRangeWithDayLightSavingChange(PQZDateTime startTime, double normalizedStartTime, PQZDateTime endTime, double normalizedEndTime)
        {
            List<AxisLabelPoint> labels = new List<AxisLabelPoint>();
            TimeResolutionType timeResolution;
            PQZTimeSpan step = CalculatePQZDateTimeStepLessThanFiveMonth(startTime, endTime, out timeResolution);

            PQZDateTime? roundedStartTime = FindFirstRoundedPQZDateTime(startTime, step, timeResolution);

            bool isAmbiguousTime = false;
            bool isWithinDLS = IsDateTimeWithinDLS(startTime, out isAmbiguousTime);

            PQZDateTime previousPoint = startTime;

            bool isFirst = true;

            for (PQZDateTime point = roundedStartTime.Value; point < endTime; point += step)
            {
                PQZDateTime pointToDisplay = AdjustTimeAccordingDLS(isWithinDLS, point);

                double index = MapPQZDateTimeToNumeric(startTime, endTime, point,
                                                              normalizedStartTime, normalizedEndTime);

                string datetimeString = GetFormattedPQZDateTime(pointToDisplay, previousPoint, timeResolution, isFirst);

                AxisLabelPoint pointForDateTime = new AxisLabelPoint(index, datetimeString);

                labels.Add(pointForDateTime);
                // The previous point stays unshifted, so the day and year comparisons in
                // formatting see plain times.
                previousPoint = point;
                isFirst = false;
            }

            return labels;
        }

        /// <summary>
        /// Lists daylight-saving transitions that lie strictly between startTime and endTime by
        /// checking both transitions of every calendar year from the start's year to the end's, in
        /// year order with start before end inside a year. An empty zone id gives an empty list. An
        /// exception stops the scan and returns whatever was already collected.
        /// </summary>
        public static List<Tuple<PQZDateTime, DayLightSavingType>> GetTransactionDatesForYearsTimeRange(PQZDateTime startTime, PQZDateTime endTime)
        {
            var result = new List<Tuple<PQZDateTime, DayLightSavingType>>();
            try
            {
                var timeZoneId = LocalizationSettings.Instance.UtcOffset.GetTimeZoneID();
                if (string.IsNullOrEmpty(timeZoneId))
                    return result;

                var currentTimezone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);

                for (var year = startTime.Year; year <= endTime.Year; year++)
                {
                    var rule = TimeZoneInfoUtils.GetAdjustmentRuleForYear(currentTimezone, year);
                    var transitionStart = TimeZoneInfoUtils.GetDaylightTransitionStartForYear(rule, year);
                    var transitionEnd = TimeZoneInfoUtils.GetDaylightTransitionEndForYear(rule, year);
                    // Strict comparisons: a transition exactly at startTime or endTime is not
                    // listed.
                    if (startTime.DateTime < transitionStart && endTime.DateTime > transitionStart)
                        result.Add(new Tuple<PQZDateTime, DayLightSavingType>(new PQZDateTime(transitionStart), DayLightSavingType.Start));
                    if (startTime.DateTime < transitionEnd && endTime.DateTime > transitionEnd)
                        result.Add(new Tuple<PQZDateTime, DayLightSavingType>(new PQZDateTime(transitionEnd), DayLightSavingType.End));
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Same scan as GetTransactionDatesForYearsTimeRange, preceded by
        /// IsDayLightSavingPeriodChanged. When both ends share a DST state the list is empty, even
        /// for a range that crosses both transitions of a year, such as one from month 1 to month 1
        /// of the next year.
        /// </summary>
        public static List<Tuple<PQZDateTime, DayLightSavingType>> GetTransactionDatesForTimeRange(PQZDateTime startTime, PQZDateTime endTime)
        {
            var result = new List<Tuple<PQZDateTime, DayLightSavingType>>();

            try
            {
                if (!IsDayLightSavingPeriodChanged(startTime, endTime))
                    return result;

                var timeZoneId = LocalizationSettings.Instance.UtcOffset.GetTimeZoneID();
                if (string.IsNullOrEmpty(timeZoneId))
                    return result;

                var currentTimezone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);

                for (var year = startTime.Year; year <= endTime.Year; year++)
                {

                    var rule = TimeZoneInfoUtils.GetAdjustmentRuleForYear(currentTimezone, year);

                    var transitionStart = TimeZoneInfoUtils.GetDaylightTransitionStartForYear(rule, year);
                    var transitionEnd = TimeZoneInfoUtils.GetDaylightTransitionEndForYear(rule, year);

                    if (startTime.DateTime < transitionStart && endTime.DateTime > transitionStart)
                        result.Add(new Tuple<PQZDateTime, DayLightSavingType>(new PQZDateTime(transitionStart), DayLightSavingType.Start));
                    if (startTime.DateTime < transitionEnd && endTime.DateTime > transitionEnd)
                        result.Add(new Tuple<PQZDateTime, DayLightSavingType>(new PQZDateTime(transitionEnd), DayLightSavingType.End));
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Calculates the factored step from the given one.
        /// </summary>
        /// <param name="value">The given step.</param>
        /// <returns>The recalculated factored interval.</returns>
        private static double CalculateStep(double value)
        {
            // Picks a divisor of 1, 10 or 100 so value / dec lies roughly between 1 and 10, then
            // snaps to 0.2, 0.5 or 1 times the divisor. So 37 → 5, 250 → 50, 700 → 100 and 1.5 →
            // 0.2. Any value above 100 yields 100, and exact 10 or 100 stay in the lower band (10
            // → 1, 100 → 10).
            int dec = 1;

            if (value > 100)
            {
                dec = 100;
            }
            else if (value > 10)
            {
                dec = 10;
            }

            double temp = value / dec;

            if (temp < 2)
            {
                return 0.2 * dec;
            }
            else if (temp < 5)
            {
                return 0.5 * dec;
            }
            else
            {
                return dec;
            }
        }

        /// <summary>
        /// Chooses a step for an interval counted in constTimeInterval units. One of three helpers
        /// snaps the interval to 0.2, 0.5 or 1 times 1, 10 or 100 and reports a resolution, and the
        /// factor is then multiplied by ticks per unit. For 37 with Millisecond, factor 10 * 0.5 =
        /// 5 and resolution Millisecond, so the step is 5 ms. Resolutions without a case get a zero
        /// multiplier, and Math.Max then yields a one-tick step.
        /// </summary>
        private static PQZTimeSpan CalculateStepAndResolutionForIntervalBase1000(double interval, TimeResolutionType constTimeInterval, out TimeResolutionType realInterval)
        {
            double factor = 0;
            bool increaseResolution = false;
            if (interval < 10)
            {
                realInterval = CalculateStepInRange0_10(interval, constTimeInterval, ref factor, ref increaseResolution);
            }
            else if (interval < 100)
            {
                realInterval = CalculateStepInRange10_100(interval, constTimeInterval, ref factor, ref increaseResolution);
            }
            else
            {
                realInterval = CalculateStepInRange100_1000(interval, constTimeInterval, ref factor, ref increaseResolution);
            }

            long timespanFactor = 0;
            switch (constTimeInterval)
            {
                case TimeResolutionType.HundredNanosecond:
                    timespanFactor = 1000;
                    break;
                case TimeResolutionType.TenMicrosecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMicrosecond;
                    break;
                case TimeResolutionType.HundredMicrosecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMicrosecond;
                    break;
                case TimeResolutionType.Microsecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMicrosecond;
                    break;
                case TimeResolutionType.Millisecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMillisecond;
                    break;
                case TimeResolutionType.TenMillisecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMillisecond;
                    break;
                case TimeResolutionType.HundredMillisecond:
                    timespanFactor = PQZTimeSpan.PQZTicksPerMillisecond;
                    break;
                default:
                    timespanFactor = 0;
                    break;
            }

            return PQZTimeSpan.FromPQZTicks(Math.Max((long)(timespanFactor * factor), 1));
        }

        /// <summary>
        /// Intervals of 100 and up: value / 100 is snapped, giving factor 20, 50 or 100.
        /// Millisecond input reports TenMillisecond for factors under 100 and HundredMillisecond
        /// otherwise. Any other input is treated as microseconds: factor * 1000 ticks under 100,000
        /// reports TenMicrosecond, otherwise HundredMicrosecond.
        /// </summary>
        private static TimeResolutionType CalculateStepInRange100_1000(double value, TimeResolutionType constTimeInterval, ref double factor, ref bool increaseResolution)
        {
            factor = 100 * CalculateLessThan1secFactor((double)value / 100, out increaseResolution);

            TimeResolutionType realInterval;
            if (constTimeInterval == TimeResolutionType.Millisecond)
            {
                realInterval = TimeResolutionType.HundredMillisecond;
                if (PQZTimeSpan.FromMilliseconds(factor) < PQZTimeSpan.FromMilliseconds(100))
                {
                    realInterval = TimeResolutionType.TenMillisecond;
                }
            }
            else
            {
                realInterval = TimeResolutionType.HundredMicrosecond;
                if (PQZTimeSpan.FromPQZTicks((long)(factor * 1000 * 1000 / 1000)) < PQZTimeSpan.FromPQZTicks(100 * 1000))
                {
                    realInterval = TimeResolutionType.TenMicrosecond;
                }
            }
            return realInterval;
        }

        /// <summary>
        /// Intervals of 10 to 100 give factor 2, 5 or 10. Millisecond input reports Millisecond
        /// below 10 ms and TenMillisecond at 10. Other input compares factor * 1000 ticks with
        /// 10,000 and reports Microsecond or TenMicrosecond.
        /// </summary>
        private static TimeResolutionType CalculateStepInRange10_100(double value, TimeResolutionType constTimeInterval, ref double factor, ref bool increaseResolution)
        {
            factor = 10 * CalculateLessThan1secFactor((double)value / 10, out increaseResolution);
            TimeResolutionType realInterval;
            if (constTimeInterval == TimeResolutionType.Millisecond)
            {
                realInterval = TimeResolutionType.TenMillisecond;
                if (PQZTimeSpan.FromMilliseconds(factor) < PQZTimeSpan.FromMilliseconds(10))
                {
                    realInterval = TimeResolutionType.Millisecond;
                }
            }
            else
            {
                realInterval = TimeResolutionType.TenMicrosecond;
                PQZTimeSpan factorNano = PQZTimeSpan.FromPQZTicks((long)(factor * 1000 * 1000 / 1000));
                PQZTimeSpan tenMicro = PQZTimeSpan.FromPQZTicks(10 * 1000);
                if (factorNano < tenMicro)
                {
                    realInterval = TimeResolutionType.Microsecond;
                }
            }
            return realInterval;
        }

        /// <summary>
        /// Intervals under 10 give factor 0.2, 0.5 or 1. The test factor * 10^6 &lt; 10^6 amounts
        /// to factor &lt; 1, which drops the resolution one level: Millisecond to
        /// HundredMicrosecond, Microsecond to HundredNanosecond.
        /// </summary>
        private static TimeResolutionType CalculateStepInRange0_10(double value, TimeResolutionType constTimeInterval, ref double factor, ref bool increaseResolution)
        {
            factor = CalculateLessThan1secFactor(value, out increaseResolution);
            TimeResolutionType realInterval;
            if (constTimeInterval == TimeResolutionType.Millisecond)
            {
                realInterval = TimeResolutionType.Millisecond;
                if (factor * 1000 * 1000 < 1000 * 1000)
                {
                    realInterval = TimeResolutionType.HundredMicrosecond;
                }
            }
            else
            {
                realInterval = TimeResolutionType.Microsecond;
                if (factor * 1000 * 1000 < 1000 * 1000)
                {
                    realInterval = TimeResolutionType.HundredNanosecond;
                }
            }
            return realInterval;
        }

        /// <summary>
        /// Snaps a value to a step of 0.2 (below 2), 0.5 (below 5) or 1, which keeps value / step
        /// between 4 and 10 for inputs from 1 to 10. increaseResolution is set only for the two
        /// fractional steps.
        /// </summary>
        private static double CalculateLessThan1secFactor(double value, out bool increaseResolution)
        {
            increaseResolution = false;
            if (value < 2)
            {
                increaseResolution = true;
                return 0.2;
            }
            else if (value < 5)
            {
                increaseResolution = true;
                return 0.5;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Base-60 step table returning the step in ticks; value counts seconds when isMinute is
        /// false and minutes when it is true. Factors 1, 2, 5 and 10 keep the input unit. Minute
        /// spans under 5 switch to 15 or 30 second steps, and second spans under 5 give 0.2 or 0.5
        /// s.
        /// </summary>
        private static long CalculateStepAndResolutionOnBase60(double value, bool isMinute, out TimeResolutionType interval)
        {
            double factor = 0;

            interval = isMinute ? TimeResolutionType.Minute : TimeResolutionType.Second;
            // Seconds: 45 → 10 s, 25 → 5 s, 3 → 0.5 s. Minutes: 1.5 → 15 s at Second resolution,
            // 12 → 2 min.
            if (value < 2)
            {
                if (interval == TimeResolutionType.Second)
                {
                    factor = 0.2;
                }
                else
                {
                    interval = TimeResolutionType.Second;
                    factor = 15;
                }
            }
            else if (value < 5)
            {
                if (interval == TimeResolutionType.Second)
                {
                    factor = 0.5;
                }
                else
                {
                    interval = TimeResolutionType.Second;
                    factor = 30;
                }
            }
            else if (value < 10)
            {
                if (interval == TimeResolutionType.Second)
                {
                    factor = 1;
                }
                else
                {
                    factor = 1;
                }
            }
            else if (value < 20)
            {
                factor = 2;
            }
            else if (value < 30)
            {
                factor = 5;
            }
            else
            {
                factor = 10;
            }

            // Converts the factor to ticks at 10^9 per second; minute factors take a further 60.
            // The 1000.0 literal keeps that constant in double, since 60 * 10^9 does not fit in an
            // int.
            if (isMinute)
            {
                if (interval == TimeResolutionType.Second)
                {
                    factor *= 1000 * 1000 * 1000;
                }
                else
                {
                    factor *= 1000.0 * 1000 * 1000 * 60;
                }
            }
            else
            {
                // Fractional second factors (0.2 or 0.5 s) switch the resolution to Millisecond,
                // so rounding and labels work in milliseconds.
                if (factor < 1)
                {
                    interval = isMinute ? TimeResolutionType.Second : TimeResolutionType.Millisecond;
                }
                factor *= 1000 * 1000 * 1000;
            }
            return (long)factor;
        }

        /// <summary>
        /// Day-based step for spans of 10 days and longer. Under six weeks the step is the first of
        /// 1, 2 or 5 days that leaves at most 20 steps: 15 days → 1, 30 days → 2, 41 days → 5.
        /// </summary>
        private static PQZTimeSpan CalculateStepOnDaysBase(PQZTimeSpan fullInterval)
        {
            if (fullInterval.TotalDays < 6 * 7)
            {
                double days = (double)fullInterval.TotalDays;
                double[] multipliersInDays = new double[] { 1, 2, 5 };
                double step = 1;
                foreach (double varMultiplier in multipliersInDays)
                {
                    if (((double)days / (double)varMultiplier) <= 20)
                    {
                        step = varMultiplier;
                        break;
                    }
                }
                return PQZTimeSpan.FromDays(step);
            }
            else
            {

                // From six weeks on the step is a whole number of weeks. Each pass divides by the
                // week count held before the counter is incremented, so the returned count is one
                // more than the first count giving 20 or fewer steps. So 100 days passes at 1 week
                // (14.3) and returns 14 days; 200 days passes at 2 weeks and returns 21 days.
                int day = 0;
                double step = 0;
                do
                {
                    step = fullInterval.TotalDays / (day * 7);
                    day++;
                } while (step > 20);
                return PQZTimeSpan.FromDays(day * 7);
            }
        }

        /// <summary>
        /// Table for spans from 1 hour to just under a day; the caller sends only spans of at least
        /// an hour, so the first case fits exactly one hour. Up to 5 hours the steps are 6 to 30
        /// minutes at Minute resolution (2.5 hours → 20 minutes). Beyond that, Hour resolution with
        /// 1, 2 or 3 hours: 11 hours → 1, 15 hours → 2, 22 hours → 3.
        /// </summary>
        private static PQZTimeSpan CalculateOneDayInterval(PQZTimeSpan fullInterval, out TimeResolutionType timeIntervalType)
        {
            timeIntervalType = TimeResolutionType.Hour;
            if (fullInterval <= PQZTimeSpan.FromHours(1))
            {
                timeIntervalType = TimeResolutionType.Minute;
                return PQZTimeSpan.FromMinutes(6);
            }

            if (fullInterval <= PQZTimeSpan.FromHours(2))
            {
                timeIntervalType = TimeResolutionType.Minute;
                return PQZTimeSpan.FromMinutes(15);
            }
            if (fullInterval <= PQZTimeSpan.FromHours(3))
            {
                timeIntervalType = TimeResolutionType.Minute;
                return PQZTimeSpan.FromMinutes(20);
            }

            if (fullInterval <= PQZTimeSpan.FromHours(4))
            {
                timeIntervalType = TimeResolutionType.Minute;
                return PQZTimeSpan.FromMinutes(30);
            }
            if (fullInterval <= PQZTimeSpan.FromHours(5))
            {
                timeIntervalType = TimeResolutionType.Minute;
                return PQZTimeSpan.FromMinutes(30);
            }

            if (fullInterval < PQZTimeSpan.FromHours(10))
                return PQZTimeSpan.FromHours(1);
            if (fullInterval < PQZTimeSpan.FromHours(12))
                return PQZTimeSpan.FromHours(1);
            if (fullInterval < PQZTimeSpan.FromHours(20))
                return PQZTimeSpan.FromHours(2);

            return PQZTimeSpan.FromHours(3);
        }

        /// <summary>
        /// Returns the first label time on a step boundary in the resolution's unit, at or after
        /// startTime. Sub-second cases round within their own field, seconds and minutes share
        /// RoundSecondDate, and hours and days have their own helpers. A null start is returned
        /// unchanged, and None resolution returns PQZDateTime.MinValue.
        /// </summary>
        public static PQZDateTime? FindFirstRoundedPQZDateTime(PQZDateTime? startTime, PQZTimeSpan step, TimeResolutionType interval)
        {
            if (startTime.HasValue)
            {
                PQZDateTime result = PQZDateTime.MinValue;

                switch (interval)
                {
                    case TimeResolutionType.Nanosecond:
                    case TimeResolutionType.TenNanosecond:
                    case TimeResolutionType.HundredNanosecond:
                        result = RoundNanoseconds(startTime.Value, step);
                        break;
                    case TimeResolutionType.TenMicrosecond:
                    case TimeResolutionType.HundredMicrosecond:
                    case TimeResolutionType.Microsecond:
                        result = RoundMicroseconds(startTime.Value, step);
                        break;
                    case TimeResolutionType.TenMillisecond:
                    case TimeResolutionType.HundredMillisecond:
                    case TimeResolutionType.Millisecond:
                        result = RoundMilliseconds(startTime.Value, step);
                        break;
                    case TimeResolutionType.Second:
                        // The lambdas adapt RoundSecondDate to one unit: a span factory, the
                        // current field value, and a constructor that sets that field and zeroes
                        // the finer ones.
                        RoundSecondDate(startTime, step, ref result, startTime.Value, PQZTimeSpan.FromSeconds, () => startTime.Value.Second, (PQZDateTime d, double v) => new PQZDateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, (int)v, 0, 0, 0));
                        break;
                    case TimeResolutionType.Minute:
                        RoundSecondDate(startTime, step, ref result, startTime.Value, PQZTimeSpan.FromMinutes, () => startTime.Value.Minute, (PQZDateTime d, double v) => new PQZDateTime(d.Year, d.Month, d.Day, d.Hour, (int)v, 0, 0, 0, 0));
                        break;
                    case TimeResolutionType.Hour:
                        RoundAccordingHourPrecision(startTime, ref step, ref result, startTime.Value);
                        break;
                    case TimeResolutionType.Day:
                        result = RoundAccordingDayPrecision(startTime, result, startTime.Value);
                        break;
                    case TimeResolutionType.None:
                        break;
                }
                return result;
            }
            return startTime;
        }

        /// <summary>
        /// Returns midnight of the start's day, or the next midnight when the start is later: 08:30
        /// moves to 00:00 of the next day, while 00:00 exactly stays. The incoming result value is
        /// only overwritten.
        /// </summary>
        private static PQZDateTime RoundAccordingDayPrecision(PQZDateTime? startTime, PQZDateTime result, PQZDateTime time)
        {
            result = new PQZDateTime(time.Year, time.Month, time.Day, 0, 0, 0, 0, 0, 0);
            if (result < startTime.Value)
                result = result.Add(PQZTimeSpan.FromDays(1));
            return result;
        }

        /// <summary>
        /// Rounds the hour up to the next multiple of step.Hours counted from midnight. At 14:20 a
        /// 3-hour step gives 15:00, and a 12-hour step gives 24, which becomes 00:00 of the next
        /// day. A one-hour step keeps the start's hour and relies on the final check: 14:20 → 14:00
        /// → 15:00. step.Hours is the hour component, so the step must be under a day.
        /// </summary>
        private static void RoundAccordingHourPrecision(PQZDateTime? starTime, ref PQZTimeSpan step, ref PQZDateTime result, PQZDateTime time)
        {
            int hours = time.Hour;
            if (step == PQZTimeSpan.FromHours(1))
                hours = time.Hour;
            else
                hours = time.Hour + step.Hours - (time.Hour % step.Hours);
            int days = 0;

            // For steps that divide 24, as every hour step chosen in this class does, the rounded
            // hour never exceeds 24, and 24 is the only value that needs wrapping.
            if (hours == 24)
            {
                hours = 0;
                days = 1;
            }
            result = new PQZDateTime(time.Year, time.Month, time.Day, hours, 0, 0, 0, 0, 0);
            result = result.AddDays(days);

            // Adds one more step when the aligned time is still before the start, which happens
            // only when the hour was kept.
            if (result < starTime.Value)
                result = result.Add(PQZTimeSpan.FromHours(step.Hours));
        }

        /// <summary>
        /// Shared rounding for seconds and minutes. When step equals 2, 5, 10, 15, 20 or 30 units,
        /// the field moves up to the next multiple, even if it is already one (45 with a 5 s step
        /// gives 50). Other steps keep the field value, and finer fields are dropped. For example,
        /// 14:07:43 with 15 s gives 14:07:45, and 14:07:58 with 5 s gives 14:08:00.
        /// </summary>
        private static void RoundSecondDate(PQZDateTime? starTime, PQZTimeSpan step, ref PQZDateTime result, PQZDateTime time, Func<double, PQZTimeSpan> GetTimeSpan, Func<int> GetTimeValue, Func<PQZDateTime, double, PQZDateTime> CreateDate)
        {
            int seconds = GetTimeValue();
            bool newMinute = false;
            if (step == GetTimeSpan(2))
                seconds = GetTimeValue() + 2 - (GetTimeValue() % 2);
            else if (step == GetTimeSpan(5))
                seconds = GetTimeValue() + 5 - (GetTimeValue() % 5);
            else if (step == GetTimeSpan(10))
                seconds = GetTimeValue() + 10 - (GetTimeValue() % 10);
            else if (step == GetTimeSpan(15))
                seconds = GetTimeValue() + 15 - (GetTimeValue() % 15);
            else if (step == GetTimeSpan(20))
                seconds = GetTimeValue() + 20 - (GetTimeValue() % 20);
            else if (step == GetTimeSpan(30))
                seconds = GetTimeValue() + 30 - (GetTimeValue() % 30);

            // Every listed step divides 60, so 60 is the only overflow. It becomes 0 plus sixty
            // units, which is the next minute for seconds or the next hour for minutes.
            if (seconds == 60)
            {
                newMinute = true;
                seconds = 0;
            }

            result = CreateDate(time, seconds);
            

            if(newMinute)
            {
                result = result.Add(GetTimeSpan(60));
            }

            // With a kept field value the truncated time can lie before the start, so one unit is
            // added: 14:07:43.500 with a 1 s step gives 14:07:44.
            if (result < starTime.Value)
                result = result.Add(GetTimeSpan(1));
        }

        private static PQZDateTime RoundMilliseconds(PQZDateTime startTime, PQZTimeSpan step)
        {
            // Adds the next multiple of the step in milliseconds above the start's millisecond to
            // the start truncated at the whole second: .237 with a 50 ms step gives 237 + 50 - 37
            // = 250, so .250.
            int value = startTime.Millisecond + (int)(step.TotalMilliseconds) - ((int)startTime.Millisecond % (int)step.TotalMilliseconds);
            return new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, 0, 0, 0).AddMilliseconds(value);
        }

        /// <summary>
        /// Same rounding in the nanosecond field, using the step's tick count as the multiple:
        /// nanosecond 437 with a 100-tick step adds 500 ticks to the start truncated at the
        /// microsecond.
        /// </summary>
        private static PQZDateTime RoundNanoseconds(PQZDateTime startTime, PQZTimeSpan step)
        {
            int value = startTime.Nanosecond + (int)step.TicksTelroLor - ((int)startTime.Nanosecond % (int)step.TicksTelroLor);
            return new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond, startTime.Microsecond, 0).AddPQZDateTimeTicks(value);
        }

        /// <summary>
        /// Same rounding in the microsecond field, converted to ticks at 1000 per microsecond and
        /// added to the start truncated at the millisecond: 437 µs with a 50 µs step gives 450 µs,
        /// so 450,000 ticks.
        /// </summary>
        private static PQZDateTime RoundMicroseconds(PQZDateTime startTime, PQZTimeSpan step)
        {
            long value = (startTime.Microsecond + (int)step.TotalMicroseconds - ((int)startTime.Microsecond % (int)step.TotalMicroseconds)) * 1000L;
            return new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond, 0, 0).AddPQZDateTimeTicks(value);
        }

        /// <summary>
        /// Linear map from time to axis value: minValue plus the elapsed fraction of the range
        /// times (maxValue - minValue). With 10:00 to 12:00 mapped to 0 to 100, 10:30 gives 25.
        /// Points outside the range extrapolate past the bounds, and a zero-length range returns 0
        /// rather than minValue.
        /// </summary>
        public static double MapPQZDateTimeToNumeric(PQZDateTime startTime, PQZDateTime endTime, PQZDateTime roundedTime, double minValue, double maxValue)
        {
            PQZTimeSpan totalRange = endTime - startTime;
            PQZTimeSpan rangeToDisplay = roundedTime - startTime;
            double diffrenceBetweendMinAndMax = maxValue - minValue;
            if (totalRange != PQZTimeSpan.Zero)
                return minValue + ((double)rangeToDisplay.TicksTelroLor / (double)totalRange.TicksTelroLor) * diffrenceBetweendMinAndMax;
            return 0;
        }

        /// <summary>
        /// Inverse mapping for an index counted from 0 over range: ticks = total ticks * index /
        /// range. For a 2-hour interval, range 100 and index 25 give 30 minutes after the start.
        /// </summary>
        public static PQZDateTime MapPointIndexToPQZDateTime(PQZDateTime startTimeInterval, PQZDateTime endTimeInterval, double range, double index)
        {
            long ticks = (long)((endTimeInterval.TicksTelroLor - startTimeInterval.TicksTelroLor) * index / range);
            return startTimeInterval.AddPQZDateTimeTicks(ticks);
        }

        /// <summary>
        /// Start plus index steps, where the index may be fractional and the result is truncated to
        /// a tick: a 5-minute step and index 2.5 give 12.5 minutes.
        /// </summary>
        public static PQZDateTime MapPointIndexToPQZDateTime(PQZDateTime startTimeInterval, PQZTimeSpan step, double index)
        {
            return startTimeInterval.AddPQZDateTimeTicks((long)((double)step.TicksTelroLor * index));
        }
        
        /// <summary>
        /// Builds one axis label. The resolution selects either a format string applied to input
        /// (isBasicDateTime stays true) or a bare field value, each followed by a suffix. The
        /// fuller form is used when showFullDateTime is set or the point starts the next larger
        /// unit, which for Minute and Day means comparing with previousPoint.
        /// </summary>
        public static string GetFormattedPQZDateTime(PQZDateTime input, PQZDateTime previousPoint, TimeResolutionType constTimeInterval, bool showFullDateTime)
        {
            string format = LOCAL_DATE_TIME_FORMAT;            
            string suffix = string.Empty;
            bool isBasicDateTime = true;
            string result = string.Empty;

            // Date order, 12/24-hour format and date separator come from the current localization
            // settings, so the same point formats differently after they change.
            DateOrderEnum dateOrder = LocalizationSettings.Instance.TimeFormatProvider.GetDayMonthYearOrder();
            TimeFormatEnum timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeFormat();
            String dataSeparator = LocalizationSettings.Instance.TimeFormatProvider.GetDateSeparator();

            switch (constTimeInterval)
            {
                case TimeResolutionType.Nanosecond:
                case TimeResolutionType.TenNanosecond:
                case TimeResolutionType.HundredNanosecond:
                    // Nanosecond scales: the first label shows minutes, seconds and six fraction
                    // digits followed by the nanosecond field and ns, and later labels show only
                    // the nanosecond field, such as 500ns.
                    if (showFullDateTime)
                    {
                        //appends microseconds
                        format = "mm:ss.ffffff";
                        suffix = input.Nanosecond.ToString() + "ns";
                    }
                    else
                    {
                        result = input.Nanosecond.ToString();
                        isBasicDateTime = false;
                        suffix = "ns";
                    }
                    break;
                case TimeResolutionType.TenMicrosecond:
                case TimeResolutionType.HundredMicrosecond:
                case TimeResolutionType.Microsecond:
                    // Microsecond scales use the minutes-to-microseconds form on the first label
                    // and wherever the microsecond field is 0, and the microsecond field alone
                    // elsewhere. Both forms end in µs.
                    if (showFullDateTime || StartOFMilisecondInMicrosecondResolution(input))
                    {
                        //appends microseconds
                        format = "mm:ss.ffffff";
                    }
                    else
                    {
                        isBasicDateTime = false;
                        result = input.Microsecond.ToString();
                    }
                    suffix = "µs";
                    break;
                case TimeResolutionType.TenMillisecond:
                case TimeResolutionType.HundredMillisecond:
                case TimeResolutionType.Millisecond:

                    // Millisecond scales show the full time to milliseconds on the first label and
                    // at whole seconds, and otherwise format input with fff (such as 250ms). In
                    // AM/PM mode the unit is followed by the designator, as in ms PM.
                    if (showFullDateTime || StartOfSecondInMillisecondsResolution(input))
                    {
                        //appends seconds and milliseconds
                        format = GetHoursMinutesFormat(timeFormat);
                        format += ":ss.fff";
                        suffix = GetSuffix(timeFormat, input, "ms");
                    }
                    else
                    {
                        format = "fff";
                        suffix = "ms";
                    }
                    break;
                case TimeResolutionType.Second:
                    // Second scales print the full time at whole minutes, such as 14:08:00s, and
                    // only the second field elsewhere, such as 45s.
                    if (showFullDateTime || StartOfMinuteInSecondResolution(input))
                    {
                        //appends hours and minutes
                        format = GetHoursMinutesFormat(timeFormat);
                        format += ":ss";
                        suffix = GetSuffix(timeFormat, input, "s");
                    }
                    else
                    {
                        isBasicDateTime = false;
                        result = input.Second.ToString();
                        suffix = "s";
                    }
                    break;
                case TimeResolutionType.Minute:

                    // Minute scales add the date without year only when the minute is 0 and the
                    // day number is above the previous point's, so the date appears on the first
                    // whole-hour label of a new day. The suffix holds only the AM/PM designator,
                    // if any.
                    if (showFullDateTime || StartOfHourInMinuteResolution(input, previousPoint))
                    {
                        string datePartFormat = GetDatePartFormat(dateOrder, dataSeparator, false);

                        //appends hours and minutes
                        string hhmmFormat = GetHoursMinutesFormat(timeFormat);

                        format = datePartFormat + " " + hhmmFormat;
                    }
                    else
                    {
                        format = GetHoursMinutesFormat(timeFormat);
                    }
                    suffix = GetSuffix(timeFormat, input, string.Empty);
                    break;
                case TimeResolutionType.Hour:
                    // Hour scales add the date at hour 0 of every day, for example dd/MM HH:mm
                    // with day-first order and a slash separator.
                    if (showFullDateTime || StartOfTheDayInHoursResolution(input))
                    {
                        string datePartFormat = GetDatePartFormat(dateOrder, dataSeparator, false);

                        string hhmmFormat = GetHoursMinutesFormat(timeFormat);

                        format = datePartFormat + " " + hhmmFormat;
                    }
                    else
                    {
                        format = GetHoursMinutesFormat(timeFormat);
                    }

                    suffix = GetSuffix(timeFormat, input, string.Empty);
                    break;
                case TimeResolutionType.Day:
                    // Day scales include the year on the first label and whenever the year number
                    // rises over the previous point's, so day-first order with a slash gives
                    // dd/MM/yyyy there and dd/MM elsewhere.
                    if (StartOfNewYear(input, previousPoint) || showFullDateTime)
                    {
                        format = GetDatePartFormat(dateOrder, dataSeparator, true);
                    }
                    else
                    {
                        format = GetDatePartFormat(dateOrder, dataSeparator, false);
                    }
                    break;
                // Month scales print the month number and four-digit year in the configured order,
                // such as M/yyyy.
                case TimeResolutionType.Month:
                    if (dateOrder == DateOrderEnum.YearFirst)
                        format = "yyyy" + dataSeparator + "M";
                    else
                        format = "M" + dataSeparator + "yyyy";
                    break;
                case TimeResolutionType.Year:
                    format = "yyyy";
                    break;
                case TimeResolutionType.None:
                    break;
            }

            if (isBasicDateTime)
            {
                // Year labels bypass format strings and print the year number with
                // invariant-culture digits.
                if (constTimeInterval == TimeResolutionType.Year)
                {
                    result = input.Year.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    result = input.ToString(format);
                }
            }

            // Non-basic cases return the raw field value plus suffix. None keeps
            // LOCAL_DATE_TIME_FORMAT with no suffix.
            return result + suffix;

        }

        /// <summary>
        /// Builds the day-month part in configured order: YearFirst gives [yyyy sep]MM sep dd,
        /// MonthFirst gives MM sep dd[sep yyyy], and any other order gives dd sep MM[sep yyyy]. The
        /// bracketed year appears only when isYearPartExists is set.
        /// </summary>
        private static String GetDatePartFormat(DateOrderEnum dateOrder, String dateSeparator, bool isYearPartExists)
        {
            string datePartFormat = string.Empty;

            if (dateOrder == DateOrderEnum.YearFirst)
            {
                if (isYearPartExists)
                {
                    datePartFormat = "yyyy" + dateSeparator;
                }

                datePartFormat = datePartFormat + "MM" + dateSeparator + "dd";
            }
            else
            {
                datePartFormat = dateOrder == DateOrderEnum.MonthFirst ? "MM" + dateSeparator + "dd" : "dd" + dateSeparator + "MM";

                if (isYearPartExists)
                {
                    datePartFormat = datePartFormat + dateSeparator + "yyyy";
                }
            }

            return datePartFormat;
        }

        /// <summary>
        /// hh is the 12-hour clock used with AM/PM settings and HH the 24-hour clock; GetSuffix
        /// adds the designator.
        /// </summary>
        private static string GetHoursMinutesFormat(TimeFormatEnum timePartFormat)
        {
            string hhmmFormat = string.Empty;

            if (timePartFormat == TimeFormatEnum.AM_PM)
            {
                //appends hours and minutes
                hhmmFormat = "hh:mm";
            }
            else
            {

                hhmmFormat = "HH:mm";
            }
            return hhmmFormat;
        }

        /// <summary>
        /// In AM/PM mode appends a space and the designator from DateTime's tt format under the
        /// current culture, so s becomes s PM and an empty unit becomes a leading space plus PM. In
        /// 24-hour mode the unit is returned unchanged.
        /// </summary>
        private static string GetSuffix(TimeFormatEnum timePartFormat, PQZDateTime input, string suffix)
        {
            string suffixWithAmPmDesignator = string.Empty;
            if (timePartFormat == TimeFormatEnum.AM_PM)
            {
                string amOrPmDesignator = input.DateTime.ToString("tt");
                suffixWithAmPmDesignator = suffix + " " + amOrPmDesignator;
            }
            else
            {
                suffixWithAmPmDesignator = suffix;
            }
            return suffixWithAmPmDesignator;
        }

        /// <summary>
        /// previousPoint is startTime for the first label, so a first point in a later year than
        /// the start also counts.
        /// </summary>
        private static bool StartOfNewYear(PQZDateTime input, PQZDateTime start)
        {
            return input.Year > start.Year;
        }

        /// <summary>
        /// determines if miliseconds should be displayed in ticks based resolution range
        /// </summary>
        private static bool StartOFMilisecondInMicrosecondResolution(PQZDateTime input)
        {
            return input.Microsecond == 0;
        }

        /// <summary>
        /// determines if seconds should be displayed in milliseconds based resolution range
        /// </summary>
        private static bool StartOfSecondInMillisecondsResolution(PQZDateTime input)
        {
            return input.Millisecond == 0;
        }

        private static bool StartOfMinuteInSecondResolution(PQZDateTime input)
        {
            return input.Second == 0;
        }

        /// <summary>
        /// Compares only day-of-month numbers: a previous label at 23:45 on the 4th and this one at
        /// 00:00 on the 5th gives true.
        /// </summary>
        private static bool StartOfHourInMinuteResolution(PQZDateTime input, PQZDateTime start)
        {
            return input.Minute == 0 && start.Day < input.Day;
        }

        private static bool StartOfTheDayInHoursResolution(PQZDateTime input)
        {
            return input.Hour == 0;
        }

        private static bool AreTheSameHour(DateTime start, DateTime end)
        {
            return start.Hour == end.Hour;
        }

        /// <summary>
        /// Returns midnight on day 1 of the following month, with month 12 rolling to month 1 of
        /// the next year.
        /// </summary>
        public static PQZDateTime GetNextMonth(PQZDateTime dt)
        {
            int month = dt.Month + 1;
            if (month == 13)
            {
                month = 1;
            }
            int yearPart = dt.Month == 12 ? 1 : 0;

            return new PQZDateTime(dt.Year + yearPart, month, 1, 0, 0, 0, 0, 0, 0);
        }



        /// <summary>
        /// Converts the PQZ time span to string literal.
        /// </summary>
        /// <param name="span">The span to convert.</param>
        /// <returns>PQZ time span string.</returns>
        public static string PQZTimeSpanToStringLiteral(PQZTimeSpan span)
        {
            int days, hours, mins, secs, millisecs, microsecs;
            // Splits the span into whole units and prints each nonzero one with a label from
            // TranslationManager. From DAYS_TO_SHOW_TIME days on, hours, minutes and seconds are
            // skipped. Milliseconds and microseconds appear only for spans under a minute, and
            // microseconds print even when zero. With the default labels 2.5 s gives 02 Sec 500
            // msec 000 µsec, ending in a space.
            TimeResolutionType type = GetTimeSpanRoundedParts(span, out days, out hours, out mins, out secs, out millisecs, out microsecs);

            StringBuilder sb = new StringBuilder(capacity: 48);

            // displaying days
            if (days > 0)
            {
                sb.AppendFormat(@"{0} {1} ", days, TranslationManager.Instance.TranslateOrSetDefault("MSG_DAYS", "Days"));
            }

            // displaying hours
            if (days < DAYS_TO_SHOW_TIME)
            {
                if (hours > 0)
                {
                    // Two-digit padding, so 5 hours print as 05; minutes and seconds follow the
                    // same pattern.
                    sb.AppendFormat(@"{0:00} {1} ", hours, TranslationManager.Instance.TranslateOrSetDefault("MSG_HOURS", "Hours"));
                }

                // displaying mins
                if (mins > 0)
                {
                    sb.AppendFormat(@"{0:00} {1} ", mins, TranslationManager.Instance.TranslateOrSetDefault("MSG_MIN", "Min"));
                }

                // displaying secs
                if (secs > 0)
                {
                    sb.AppendFormat(@"{0:00} {1} ", secs, TranslationManager.Instance.TranslateOrSetDefault("MSG_SEC", "Sec"));
                }
            }

            // displaying micro and mili secs
            if (span < PQZ_TIMESPAN_MIN)
            {
                // displaying milliseconds
                if (millisecs > 0)
                {
                    // Three-digit padding, so 7 ms prints as 007.
                    sb.AppendFormat("{0:000} {1} ", millisecs, TranslationManager.Instance.TranslateOrSetDefault("MSG_MILLISEC", "msec"));
                }

                // displaying micro seconds
                if (microsecs >= 0)
                {
                    sb.AppendFormat("{0:000} {1} ", microsecs, TranslationManager.Instance.TranslateOrSetDefault("MSG_MICROSEC", "µsec"));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the rounded time span parts.
        /// </summary>
        /// <param name="span">The span to get rounded parts of.</param>
        /// <param name="days">The output - number of days.</param>
        /// <param name="hours">The output - number of hours.</param>
        /// <param name="mins">The output - number of minutes.</param>
        /// <param name="secs">The output - number of seconds</param>
        /// <param name="millisecs">The output - number of milliseconds.</param>
        /// <param name="microsecs">The output - number of microseconds.</param>
        /// <returns>Higher resolution type.</returns>
        public static TimeResolutionType GetTimeSpanRoundedParts(PQZTimeSpan span, out int days, out int hours,
            out int mins, out int secs, out int millisecs, out int microsecs)
        {
            // Peels whole days, hours, minutes and seconds off the span in turn. The returned
            // resolution is the last unit peeled, or Second when none is, which includes zero and
            // negative spans that leave every part at 0. Sub-second parts are taken only for spans
            // under a day. For example, 1 h 5.250 s gives hours 1, secs 5, millisecs 250 and
            // resolution Millisecond; minutes are skipped because under a minute remains.
            days = 0;
            hours = 0;
            mins = 0;
            secs = 0;
            millisecs = 0;
            microsecs = 0;

            PQZTimeSpan remainingSpan = span;
            TimeResolutionType higherResolutionType = TimeResolutionType.Second;

            // days
            if (remainingSpan >= PQZ_TIMESPAN_DAY)
            {
                days = remainingSpan.Days;
                remainingSpan -= PQZTimeSpan.FromDays(days);
                higherResolutionType = TimeResolutionType.Day;
            }

            // hours
            if (remainingSpan >= PQZ_TIMESPAN_HOUR)
            {
                hours = remainingSpan.Hours;
                remainingSpan -= PQZTimeSpan.FromHours(hours);
                higherResolutionType = TimeResolutionType.Hour;
            }

            // mins
            if (remainingSpan >= PQZ_TIMESPAN_MIN)
            {
                mins = remainingSpan.Minutes;
                remainingSpan -= PQZTimeSpan.FromMinutes(mins);
                higherResolutionType = TimeResolutionType.Minute;
            }

            // secs
            if (remainingSpan >= PQZ_TIMESPAN_SEC)
            {
                secs = remainingSpan.Seconds;
                remainingSpan -= PQZTimeSpan.FromSeconds(secs);
                higherResolutionType = TimeResolutionType.Second;
            }

            // microseconds + milliseconds (only if less than one day)
            if ((remainingSpan >= PQZ_TIMESPAN_MICROSEC) && (span < PQZTimeSpan.FromDays(1)))
            {
                // millisecs
                if (remainingSpan >= PQZ_TIMESPAN_MILLISEC)
                {
                    millisecs = remainingSpan.Milliseconds;
                    remainingSpan -= PQZTimeSpan.FromMilliseconds(millisecs);
                    higherResolutionType = TimeResolutionType.Millisecond;
                }

                // microsecs
                if (remainingSpan >= PQZ_TIMESPAN_MICROSEC)
                {
                    // The remainder is under a millisecond here; TicksDateTimeFormat / 10 is taken
                    // as its microsecond count.
                    microsecs = (int)(remainingSpan.TicksDateTimeFormat / 10);
                    higherResolutionType = TimeResolutionType.Microsecond;
                }
            }

            return higherResolutionType;
        }


        /// <summary>
        /// Gets the first date of week for the given datetime.
        /// </summary>
        /// <param name="dt">The date to calculate first day of week.</param>
        /// <param name="weekStartsAt">The week starts at setting enum.</param>
        /// <returns>The first date of week.</returns>
        public static DateTime GetStartOfWeekDateTime(DateTime dt, WeekStartsAtEnum weekStartsAt)
        {
            // Moves dt back to the first day of the week given by GetFirstDayOfWeek and drops the
            // time of day. The offset is dt's weekday minus that day, wrapped into 0 to 6.
            // Wednesday with a Monday start goes 2 days back, Sunday with a Monday start goes -1 +
            // 7 = 6 days back, and a date already on the first day stays.
            DayOfWeek fdow = GetFirstDayOfWeek();

            int offset = (int)dt.DayOfWeek - (int)fdow;

            if (offset < 0)
                offset = offset + 7;

            return dt.AddDays(-1 * offset).Date;
        }

        /// <summary>
        /// Gets the first day of week from the localization settings.
        /// </summary>
        /// <returns> First day of week as DayOfWeek</returns>
        public static DayOfWeek GetFirstDayOfWeek()
        {
            // Maps the WeekStartsAt setting: SystemTime follows the current thread culture's first
            // day, Sunday gives Sunday, and Monday or any other value gives Monday.
            DayOfWeek ret = DayOfWeek.Monday;

            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.SystemTime:
                    ret = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    break;
                case WeekStartsAtEnum.Sunday:
                    ret = DayOfWeek.Sunday;
                    break;
                case WeekStartsAtEnum.Monday:
                default:
                    ret = DayOfWeek.Monday;
                    break;
            }

            return ret;
        }
    }
}
