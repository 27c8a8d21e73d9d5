/*
 * Works out the UTC query window, the number of chart points and the point interval for an energy
 * view, from a chosen resolution and an optional custom start and end. GetUTCTimeRange picks a
 * range kind and builds the window from the current UTC and local clocks. It aligns the window to
 * hours through EnergyTimeUtils and records it in StartQuery and EndQuery. In compare mode it then
 * shifts that window back by the SubResolution kind and records the shifted copy in
 * StartCompareQuery and EndCompareQuery. GetCustomRangeResolution maps a custom span to a coarse
 * resolution.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Runtime.CompilerServices;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public class ResolutionObject
    {
        public Resolution Resolution { get; set; }
        public Resolution SubResolution { get; set; }
        public Resolution CompareToResolution { get; set; }
        /// <summary>
        /// When true, even a non-compare call to GetUTCTimeRange builds its window from
        /// CompareToResolution instead of SubResolution.
        /// </summary>
        public bool CompareTo { get; set; }
        public PQZDateTime StartQuery { get; set; }
        public PQZDateTime EndQuery { get; set; }
        public PQZDateTime StartCompareQuery { get; set; }
        public PQZDateTime EndCompareQuery { get; set; }
        /// <summary>
        /// Read through .Value by the Custom and CustomPeriod cases and by
        /// GetCustomRangeResolution, so both must be set before either of those runs.
        /// </summary>
        public PQZDateTime? CustomStart { get; set; }
        public PQZDateTime? CustomEnd { get; set; }

        /// <summary>
        /// Returns start, end, point count and interval. StartQuery and EndQuery are written on
        /// every call, so a compare call overwrites them with the CompareToResolution window.
        /// </summary>
        public Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> GetUTCTimeRange(bool isCompare = false)
        {
            PQZDateTime currTime = PQZDateTime.UtcNowTelroLor;
            PQZDateTime now = PQZDateTime.NowTelroLor;
            PQZDateTime maxValue = PQZDateTime.MaxValue;
            PQZDateTime minValue = PQZDateTime.MinValue;
            int length = 0;
            EnergyIntervalEnum interval = EnergyIntervalEnum.Hour1;
            // Compare calls and CompareTo both build from CompareToResolution; the later
            // SubResolution switch only decides how far that window moves.
            var currRes = SubResolution;
            if (isCompare)
            {
                currRes = CompareToResolution;
            }
            else if (CompareTo)
            {
                currRes = CompareToResolution;
            }
            switch (currRes)
            {
                // Custom values are used as given, without UTC conversion. Spans under 2 days
                // count hours, spans under 90 days count days, and longer spans divide whole days
                // by 30 in integers: 45 days gives 45 Day1 points, and 200 days gives 6 Month1
                // points.
                case Resolution.CustomPeriod:
                case Resolution.Custom:
                    maxValue = CustomEnd.Value;
                    minValue = CustomStart.Value;
                    PQZTimeSpan span = maxValue - minValue;
                    if (span.TotalDays < 2)
                    {
                        length = (int)span.TotalHours;
                        interval = EnergyIntervalEnum.Hour1;
                    }
                    else if (span.TotalDays < 90)
                    {
                        length = (int)span.TotalDays;
                        interval = EnergyIntervalEnum.Day1;
                    }
                    else
                    {
                        length = (int)span.TotalDays / 30;
                        interval = EnergyIntervalEnum.Month1;
                    }
                    break;

                // Runs from local midnight, converted to UTC, up to now. Hours is the hour
                // component, which matches the whole hours elapsed while the span stays under a
                // day: at 14:35 local time it gives 14 points.
                case Resolution.Today:
                    maxValue = currTime;
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, now.Day, 0, 0, 0));
                    length = (maxValue - minValue).Hours;
                    interval = EnergyIntervalEnum.Hour1;
                    break;
                // Covers the whole previous local day, so TotalHours gives 24 on a normal day.
                case Resolution.Yesterday:
                    maxValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, now.Day, 0, 0, 0));
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, now.Day, 0, 0, 0).Add(PQZTimeSpan.FromDays(-1)));
                    length = (int)((maxValue - minValue).TotalHours);
                    interval = EnergyIntervalEnum.Hour1;
                    break;
                // The date of the UTC time six days back is taken as a local midnight and
                // converted, so today plus six earlier days make 7 daily points.
                case Resolution.Last7Days:
                    maxValue = currTime;
                    minValue = maxValue.AddDays(-6);
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(minValue.Year, minValue.Month, minValue.Day));
                    length = 7;
                    interval = EnergyIntervalEnum.Day1;
                    break;
                // The local week start comes from EnergyDateTimeUtils.GetStartOfWeek. Spans over
                // 48 hours count truncated days, and shorter ones count hours: 60 hours gives 2
                // Day1 points, and 30 hours gives 30 Hour1 points.
                case Resolution.ThisWeek:
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(EnergyDateTimeUtils.GetStartOfWeek(now));
                    maxValue = currTime;
                    var diffDates = maxValue - minValue;
                    if (diffDates.TotalHours > 48)
                    {
                        length = (int)diffDates.TotalDays;
                        interval = EnergyIntervalEnum.Day1;
                    }
                    else
                    {
                        length = (int)diffDates.TotalHours;
                        interval = EnergyIntervalEnum.Hour1;
                    }
                    break;
                // Covers the full week before the current week start, with 7 daily points.
                case Resolution.LastWeek:
                    PQZDateTime lastWeek = EnergyDateTimeUtils.GetStartOfWeek(now);
                    maxValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(lastWeek);
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(lastWeek.AddDays(-7));
                    length = 7;
                    interval = EnergyIntervalEnum.Day1;
                    break;
                // Works like Last7Days but goes back 29 days, giving 30 points.
                case Resolution.Last30Days:
                    maxValue = currTime;
                    minValue = maxValue.AddDays(-29);
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(minValue.Year, minValue.Month, minValue.Day));
                    length = 30;
                    interval = EnergyIntervalEnum.Day1;
                    break;
                // Uses the same 48-hour rule as ThisWeek, counted from the first of the local
                // month.
                case Resolution.ThisMonth:
                    maxValue = currTime;
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, 1));
                    var diff = maxValue - minValue;
                    if (diff.TotalHours > 48)
                    {
                        length = (int)diff.TotalDays;
                        interval = EnergyIntervalEnum.Day1;
                    }
                    else
                    {
                        length = (int)diff.TotalHours;
                        interval = EnergyIntervalEnum.Hour1;
                    }

                    break;
                // Runs from the first of the previous local month to the first of this month, and
                // the point count is the span's whole day count.
                case Resolution.LastMonth:
                    PQZDateTime lastMonth = now.AddMonths(-1);
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(lastMonth.Year, lastMonth.Month, 1));
                    maxValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, 1));
                    length = (int)(maxValue - minValue).TotalDays;
                    interval = EnergyIntervalEnum.Day1;
                    break;
                // Runs from the first of this month, moved back 11 months, up to now, so the
                // current month plus 11 earlier ones make 12 monthly points.
                case Resolution.Last12Month:
                    maxValue = currTime;
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, now.Month, 1));
                    minValue = minValue.AddMonths(-11);
                    length = 12;
                    interval = EnergyIntervalEnum.Month1;
                    break;
                // Spans under 48 hours count hours, spans under 98 days count days, and longer
                // spans divide truncated days by 30: 150 days into the year gives 5 Month1 points.
                case Resolution.ThisYear:
                    maxValue = currTime;
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, 1, 1));
                    var diffSpan = maxValue - minValue;
                    if (diffSpan.TotalHours < 48)
                    {
                        length = (int)(diffSpan.TotalHours);
                        interval = EnergyIntervalEnum.Hour1;
                    }
                    else if (diffSpan.TotalDays < 98)
                    {
                        length = (int)(diffSpan.TotalDays);
                        interval = EnergyIntervalEnum.Day1;
                    }
                    else
                    {
                        length = (int)(maxValue - minValue).TotalDays / 30;
                        interval = EnergyIntervalEnum.Month1;
                    }
                    break;
                // Covers the previous calendar year from local January 1 to January 1, with 12
                // monthly points.
                case Resolution.LastYear:
                    maxValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year, 1, 1));
                    minValue = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(now.Year - 1, 1, 1));
                    length = 12;
                    interval = EnergyIntervalEnum.Month1;
                    break;
                // Any other resolution keeps the full PQZDateTime range, length 0 and Hour1.
                default:
                    break;
            }

            // Unless EnergyTimeUtils.IsMinutesCalculation accepts the span in days, both ends pass
            // through FloorTime at one hour, and the end then moves one more hour later.
            if (!EnergyTimeUtils.IsMinutesCalculation((maxValue - minValue).TotalDays))
            {
                minValue = EnergyTimeUtils.FloorTime(minValue, IntervalSynchronized.IS1HOUR);
                maxValue = EnergyTimeUtils.FloorTime(maxValue, IntervalSynchronized.IS1HOUR).AddHours(1);
            }
            // Stored before the compare shift below, so these hold the unshifted window.
            this.StartQuery = minValue;
            this.EndQuery = maxValue;
            // Compare mode shifts the window back according to SubResolution; length and interval
            // keep their values from above, except for PreviousDay.
            if (isCompare)
            {
                switch (SubResolution)
                {
                    case Resolution.PreviousDay:
                        // Total hours of the span, so a full day gives about 24 hourly points.
                        length = (int)(maxValue - minValue).TotalHours;
                        interval = EnergyIntervalEnum.Hour1;
                        minValue = minValue.AddDays(-1);
                        maxValue = maxValue.AddDays(-1);
                        break;
                    case Resolution.SameDayLastWeek:
                        minValue = minValue.AddDays(-7);
                        maxValue = maxValue.AddDays(-7);
                        break;
                    case Resolution.SameDayLastYear:
                        minValue = minValue.AddYears(-1);
                        maxValue = maxValue.AddYears(-1);
                        break;
                    // Goes back one year, then realigns on today's weekday, taken from
                    // DateTime.Now, against the local weekday of the shifted start. If today is
                    // Wednesday (3) and the shifted start is a Monday (1), both ends move 2 days
                    // later; the difference ranges from -6 to 6.
                    case Resolution.SameDayOfWeekLastYear:
                        var dateNowDayOfWeek = DateTime.Now.DayOfWeek;
                        minValue = minValue.AddYears(-1);
                        var tmpDate = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(minValue);
                        maxValue = maxValue.AddYears(-1);
                        if (tmpDate.DayOfWeek != dateNowDayOfWeek)
                        {
                            var diff = (int)dateNowDayOfWeek - (int)tmpDate.DayOfWeek;
                            minValue = minValue.AddDays(diff);
                            maxValue = maxValue.AddDays(diff);
                        }
                        break;
                    case Resolution.PreviousPeriod:
                        PQZTimeSpan dateDiff = new PQZTimeSpan();
                        // PreviousPeriod shifts by the main Resolution: a week, a month (30 days
                        // for Last30Days), a year (12 months for Last12Month), or otherwise the
                        // range length directly before the current start.
                        switch (Resolution)
                        {
                            case Resolution.Week:
                                minValue = minValue.AddDays(-7);
                                maxValue = maxValue.AddDays(-7);
                                break;
                            case Resolution.ThisMonth:
                            case Resolution.Month:
                                if (CompareToResolution == Resolution.Last30Days)
                                {
                                    minValue = minValue.AddDays(-30);
                                    maxValue = maxValue.AddDays(-30);
                                }
                                else
                                {
                                    minValue = minValue.AddMonths(-1);
                                    maxValue = maxValue.AddMonths(-1);
                                }
                                break;
                            case Resolution.Year:
                                if (CompareToResolution == Resolution.Last12Month)
                                {

                                    minValue = minValue.AddMonths(-12);
                                    maxValue = maxValue.AddMonths(-12);
                                }
                                else
                                {
                                    minValue = minValue.AddYears(-1);
                                    maxValue = maxValue.AddYears(-1);
                                }
                                break;
                            // Any other main resolution places a window of equal length right
                            // before the current start: 09:00 to 15:00 becomes 03:00 to 09:00.
                            default:
                                dateDiff = maxValue - minValue;
                                maxValue = minValue;
                                minValue = maxValue - dateDiff;
                                break;
                        }
                        break;
                    case Resolution.FourWeekAgo:
                        minValue = minValue.AddDays(-28);
                        maxValue = maxValue.AddDays(-28);
                        break;
                    case Resolution.PreviousYear:
                        minValue = minValue.AddYears(-1);
                        maxValue = maxValue.AddYears(-1);
                        break;
                    // 364 days is exactly 52 weeks, so the weekday is kept, unlike PreviousYear.
                    case Resolution.WeeksAgo52:
                        minValue = minValue.AddDays(-364);
                        maxValue = maxValue.AddDays(-364);
                        break;
                    default:
                        break;
                }
                // The shifted window is aligned to hours again and stored apart from StartQuery
                // and EndQuery.
                if (!EnergyTimeUtils.IsMinutesCalculation((maxValue - minValue).TotalDays))
                {
                    minValue = EnergyTimeUtils.FloorTime(minValue, IntervalSynchronized.IS1HOUR);
                    maxValue = EnergyTimeUtils.FloorTime(maxValue, IntervalSynchronized.IS1HOUR).AddHours(1);
                }
                this.StartCompareQuery = minValue;
                this.EndCompareQuery = maxValue;
            }
            // In compare mode the returned start and end are the shifted window, not StartQuery
            // and EndQuery.
            return new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(minValue, maxValue, length, interval);
        }

        /// <summary>
        /// Builds a new instance on each read, set to Day with Today as SubResolution, so changing
        /// one copy never changes another.
        /// </summary>
        public static ResolutionObject Default
        {
            get
            {
                return new ResolutionObject()
                {
                    Resolution = Resolution.Day,
                    SubResolution = Resolution.Today
                };
            }
        }

        /// <summary>
        /// Both ends go through the same UTC conversion before subtracting. Spans under 2 days give
        /// Day, spans from 2 up to 98 days give Week in both branches, and longer ones give Year:
        /// 10 days gives Week, and 120 days gives Year.
        /// </summary>
        internal Resolution GetCustomRangeResolution()
        {
            PQZDateTime time1 = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(this.CustomEnd.Value);
            PQZDateTime time2 = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(this.CustomStart.Value);
            PQZTimeSpan ts = time1 - time2;
            if (ts.TotalDays < 2)
            {
                return Resolution.Day;
            }
            else if (ts.TotalDays < 32)
            {
                return Resolution.Week;
            }
            else if (ts.TotalDays < 98)
            {
                return Resolution.Week;
            }
            return Resolution.Year;
        }

    }

}
