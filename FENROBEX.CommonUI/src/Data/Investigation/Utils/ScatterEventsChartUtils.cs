/*
 * Computes axis ranges and axis labels for scatter charts of events, and groups events that land
 * on nearly the same point. X values are PQZTimeSpan TicksTelroLor counts stored as long, and Y
 * values are floats. The GetAxis*MinMaxByType overloads pick a default range for the
 * ScatterEventChartType, with CUSTOM deferring to the area layer, then widen it to cover any
 * current range passed in. CalculateAxisLabels steps from min to max through CalculateNextValue
 * and formats each step with CalculateLabel. GetPointsToEventsDSList keys each PQEvent by its
 * duration and deviation and merges keys that IsSameEvent finds within tolerance.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data.Investigation.Utils
{
    public static class ScatterEventsChartUtils
    {
        /// <summary>
        /// The X defaults are built by PQZTimeSpan calls at run time, so they must be static
        /// readonly rather than const.
        /// </summary>
        public static readonly long NRS_AXIS_X_MIN_DEFAULT = PQZTimeSpan.FromMilliseconds(10).TicksTelroLor;
        public static readonly long NRS_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromMinutes(10).TicksTelroLor;
        public const float NRS_AXIS_Y_MIN_DEFAULT = 0;
        public const float NRS_AXIS_Y_MAX_DEFAULT = 160;

        public static readonly long ITIC_AXIS_X_MIN_DEFAULT = PQZTimeSpan.FromMicroseconds(1).TicksTelroLor;
        public static readonly long ITIC_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromMinutes(2).TicksTelroLor;

        public const float ITIC_AXIS_Y_MIN_DEFAULT = 0;
        public const float ITIC_AXIS_Y_MAX_DEFAULT = 500;

        public static readonly long AS61000_AXIS_X_MIN_DEFAULT = PQZTimeSpan.FromSeconds(0).TicksTelroLor;
        public static readonly long AS61000_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromMinutes(10).TicksTelroLor;

        public const float AS61000_AXIS_Y_MIN_DEFAULT = 0;
        public const float AS61000_AXIS_Y_MAX_DEFAULT = 200;

        public static readonly long CBEMA_AXIS_X_MIN_DEFAULT = PQZTimeSpan.FromMilliseconds(1).TicksTelroLor;
        public static readonly long CBEMA_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromMinutes(25).TicksTelroLor;

        public const float CBEMA_AXIS_Y_MIN_DEFAULT = 0;
        public const float CBEMA_AXIS_Y_MAX_DEFAULT = 180;

        public static readonly long IE1668_AXIS_X_MIN_DEFAULT = PQZTimeSpan.FromMilliseconds(10).TicksTelroLor;
        public static readonly long IE1668_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromSeconds(3).TicksTelroLor;

        public const float IE1668_AXIS_Y_MIN_DEFAULT = 0;
        public const float IE1668_AXIS_Y_MAX_DEFAULT = 120;

        /// <summary>
        /// This range starts at zero and spans 1000 ms. CalculateSEMI_F47_0706AxisXLabels writes
        /// values in 100 ms steps over the same span.
        /// </summary>
        public static readonly long SEMI_F47_0706_AXIS_X_MIN_DEFAULT = 0;
        public static readonly long SEMI_F47_0706_AXIS_X_MAX_DEFAULT = PQZTimeSpan.FromMilliseconds(1000).TicksTelroLor;
        public static readonly float SEMI_F47_0706_AXIS_Y_MIN_DEFAULT = 0;
        public static readonly float SEMI_F47_0706_AXIS_Y_MAX_DEFAULT = 100;

        /// <summary>
        /// These are raw numbers, not converted through PQZTimeSpan. They serve a transparent
        /// custom layer that has no current range to keep, and they seed the list overload when its
        /// list is null or empty.
        /// </summary>
        public static readonly long TRANSPARENT_AXIS_X_MIN_DEFAULT = 10;
        public static readonly long TRANSPARENT_AXIS_X_MAX_DEFAULT = 100;
        public const float TRANSPARENT_AXIS_Y_MAX_DEFAULT = 100;

        /// <summary>
        /// Relative tolerances used by IsSameEvent. At 0.01, a key matches when it lies within one
        /// percent of the incoming event's own value.
        /// </summary>
        private const double DURATION_TOLERANCE_PERCENTAGE = 0.01;
        private const double DEVIATION_TOLERANCE_PERCENTAGE = 0.01;

        /// <summary>
        /// Chooses the chart type's default X range. With no current range, that default is
        /// returned as is. Otherwise the result is the union of the two ranges: the smaller min and
        /// the larger max.
        /// </summary>
        public static Tuple<long, long> GetAxisXMinMaxByType(ScatterEventsChartSettings scatterEventsChartSettings, Tuple<long, long> currentMinMax = null)
        {
            Tuple<long, long> newMinMax = null;

            switch (scatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    newMinMax = new Tuple<long, long>(CBEMA_AXIS_X_MIN_DEFAULT, CBEMA_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    newMinMax = new Tuple<long, long>(ITIC_AXIS_X_MIN_DEFAULT, ITIC_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.AS61000UNDER1KV:
                case ScatterEventChartTypeEnum.AS61000FROM1TO66:
                case ScatterEventChartTypeEnum.AS61000_11:
                case ScatterEventChartTypeEnum.AS61000_22:
                case ScatterEventChartTypeEnum.AS61000_66:
                    newMinMax = new Tuple<long, long>(AS61000_AXIS_X_MIN_DEFAULT, AS61000_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.NRS:
                    newMinMax = new Tuple<long, long>(NRS_AXIS_X_MIN_DEFAULT, NRS_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    newMinMax = new Tuple<long, long>(IE1668_AXIS_X_MIN_DEFAULT, IE1668_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    newMinMax = new Tuple<long, long>(SEMI_F47_0706_AXIS_X_MIN_DEFAULT, SEMI_F47_0706_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    // CUSTOM takes the range of the chosen area layer. Only the CBEMA, NRS, ITIC
                    // and Transparent layers have cases here.
                    switch (scatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEMA:
                            newMinMax = new Tuple<long, long>(CBEMA_AXIS_X_MIN_DEFAULT, CBEMA_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.NRS:
                            newMinMax = new Tuple<long, long>(NRS_AXIS_X_MIN_DEFAULT, NRS_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.ITIC:
                            newMinMax = new Tuple<long, long>(ITIC_AXIS_X_MIN_DEFAULT, ITIC_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.Transparent:
                            // Transparent has no fixed range of its own, so it keeps the caller's
                            // range and falls back to the raw Transparent defaults when there is
                            // none.
                            if (currentMinMax != null)
                            {
                                newMinMax = new Tuple<long, long>(currentMinMax.Item1, currentMinMax.Item2);
                            }
                            else
                            {
                                newMinMax = new Tuple<long, long>(TRANSPARENT_AXIS_X_MIN_DEFAULT, TRANSPARENT_AXIS_X_MAX_DEFAULT);
                            }
                            break;
                    }
                    break;
            }

            if (currentMinMax == null)
            {
                return newMinMax;
            }

            // Example: the ITIC default (1 µs, 2 min) merged with a current range of (10 ms, 5
            // min) gives (1 µs, 5 min).
            var min = currentMinMax.Item1 <= newMinMax.Item1 ? currentMinMax.Item1 : newMinMax.Item1;
            var max = currentMinMax.Item2 > newMinMax.Item2 ? currentMinMax.Item2 : newMinMax.Item2;

            return new Tuple<long, long>(min, max);
        }

        /// <summary>
        /// Works like the single-range overload, but first folds a list of current ranges into one
        /// range: the smallest Item1 and the largest Item2.
        /// </summary>
        public static Tuple<long, long> GetAxisXMinMaxByType(ScatterEventsChartSettings scatterEventsChartSettings, List<Tuple<long, long>> currentMinMax = null)
        {
            Tuple<long, long> newMinMax = null;
            long minCurrent, maxCurrent;

            // An empty list is treated as a Transparent-sized current range. Because the list is
            // not null, it still goes through the merge below.
            if ((currentMinMax == null) || currentMinMax.Count == 0)
            {
                minCurrent = TRANSPARENT_AXIS_X_MIN_DEFAULT;
                maxCurrent = TRANSPARENT_AXIS_X_MAX_DEFAULT;
            }
            else
            {
                // A null entry maps to long.MaxValue for the min and to long.MinValue for the max,
                // so it never wins either fold. If every entry is null, a fixed chart type's
                // default comes back unchanged from the merge.
                minCurrent = currentMinMax.Min(m => m == null ? long.MaxValue : m.Item1);
                maxCurrent = currentMinMax.Max(m => m == null ? long.MinValue : m.Item2);
            }

            switch (scatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    newMinMax = new Tuple<long, long>(CBEMA_AXIS_X_MIN_DEFAULT, CBEMA_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    newMinMax = new Tuple<long, long>(ITIC_AXIS_X_MIN_DEFAULT, ITIC_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.AS61000UNDER1KV:
                case ScatterEventChartTypeEnum.AS61000FROM1TO66:
                case ScatterEventChartTypeEnum.AS61000_11:
                case ScatterEventChartTypeEnum.AS61000_22:
                case ScatterEventChartTypeEnum.AS61000_66:
                    newMinMax = new Tuple<long, long>(AS61000_AXIS_X_MIN_DEFAULT, AS61000_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.NRS:
                    newMinMax = new Tuple<long, long>(NRS_AXIS_X_MIN_DEFAULT, NRS_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    newMinMax = new Tuple<long, long>(IE1668_AXIS_X_MIN_DEFAULT, IE1668_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    newMinMax = new Tuple<long, long>(SEMI_F47_0706_AXIS_X_MIN_DEFAULT, SEMI_F47_0706_AXIS_X_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    switch (scatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEMA:
                            newMinMax = new Tuple<long, long>(CBEMA_AXIS_X_MIN_DEFAULT, CBEMA_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.NRS:
                            newMinMax = new Tuple<long, long>(NRS_AXIS_X_MIN_DEFAULT, NRS_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.ITIC:
                            newMinMax = new Tuple<long, long>(ITIC_AXIS_X_MIN_DEFAULT, ITIC_AXIS_X_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.Transparent:
                            // Uses the folded range. With an empty list, that is the Transparent
                            // default pair.
                            if (currentMinMax != null)
                            {
                                newMinMax = new Tuple<long, long>(minCurrent, maxCurrent);
                            }
                            else
                            {
                                newMinMax = new Tuple<long, long>(TRANSPARENT_AXIS_X_MIN_DEFAULT, TRANSPARENT_AXIS_X_MAX_DEFAULT);
                            }
                            break;
                    }
                    break;
            }

            if (currentMinMax == null)
            {
                return newMinMax;
            }

            // Example: entries (5, 40) and (2, 90) fold to (2, 90). Merged with a default of (10,
            // 100), the result is (2, 100).
            var min = minCurrent <= newMinMax.Item1 ? minCurrent : newMinMax.Item1;
            var max = maxCurrent > newMinMax.Item2 ? maxCurrent : newMinMax.Item2;

            return new Tuple<long, long>(min, max);
        }

        /// <summary>
        /// In every case shown, a non-null result has a Y min of 0. The SEMI F47-0706 min constant
        /// is also 0, and the merge below writes 0 outright. Only the max is merged, and Item1 of
        /// the current range is never read.
        /// </summary>
        public static Tuple<float, float> GetAxisYMinMaxByType(ScatterEventsChartSettings scatterEventsChartSettings, Tuple<float, float> currentMinMax = null)
        {
            Tuple<float, float> newMinMax = null;

            switch (scatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    newMinMax = new Tuple<float, float>(0, CBEMA_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    newMinMax = new Tuple<float, float>(0, ITIC_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.AS61000UNDER1KV:
                case ScatterEventChartTypeEnum.AS61000FROM1TO66:
                case ScatterEventChartTypeEnum.AS61000_11:
                case ScatterEventChartTypeEnum.AS61000_22:
                case ScatterEventChartTypeEnum.AS61000_66:
                    newMinMax = new Tuple<float, float>(0, AS61000_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.NRS:
                    newMinMax = new Tuple<float, float>(0, NRS_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    newMinMax = new Tuple<float, float>(0, IE1668_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    newMinMax = new Tuple<float, float>(SEMI_F47_0706_AXIS_Y_MIN_DEFAULT, SEMI_F47_0706_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    switch (scatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEMA:
                            newMinMax = new Tuple<float, float>(0, CBEMA_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.NRS:
                            newMinMax = new Tuple<float, float>(0, NRS_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.ITIC:
                            newMinMax = new Tuple<float, float>(0, ITIC_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.Transparent:
                            if (currentMinMax != null)
                            {
                                // A Transparent layer keeps the caller's max.
                                newMinMax = new Tuple<float, float>(0, currentMinMax.Item2);
                            }
                            else
                            {
                                newMinMax = new Tuple<float, float>(0, TRANSPARENT_AXIS_Y_MAX_DEFAULT);
                            }
                            break;
                    }
                    break;
            }

            if (currentMinMax == null)
            {
                return newMinMax;
            }

            // Example: the NRS default (0, 160) with a current range of (20, 230) gives (0, 230).
            // A current range of (0, 90) gives (0, 160).
            var max = currentMinMax.Item2 > newMinMax.Item2 ? currentMinMax.Item2 : newMinMax.Item2;
            return new Tuple<float, float>(0, max);
        }

        /// <summary>
        /// Null entries are skipped; if every entry is null, the Transparent default stands in. If
        /// the max is float.MaxValue, the merge is skipped and the type default is returned
        /// instead, which keeps the axis from growing to infinity.
        /// </summary>
        public static Tuple<float, float> GetAxisYMinMaxByType(ScatterEventsChartSettings scatterEventsChartSettings, List<Tuple<float, float>> currentMinMax = null)
        {
            Tuple<float, float> newMinMax = null;
            float max;

            // A null or empty list starts from the Transparent max. An empty list is not null, so
            // it still goes through the merge.
            if ((currentMinMax == null) || currentMinMax.Count == 0)
            {
                max = TRANSPARENT_AXIS_Y_MAX_DEFAULT;
            }
            else
            {
                // Example: entries (0, 150), null and (0, 320) give a max of 320. A list holding
                // only nulls gives 100 through DefaultIfEmpty.
                max = currentMinMax.Where(m => m != null).Select(m => m.Item2).DefaultIfEmpty(TRANSPARENT_AXIS_Y_MAX_DEFAULT).Max();
            }

            switch (scatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    newMinMax = new Tuple<float, float>(0, CBEMA_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    newMinMax = new Tuple<float, float>(0, ITIC_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.AS61000UNDER1KV:
                case ScatterEventChartTypeEnum.AS61000FROM1TO66:
                case ScatterEventChartTypeEnum.AS61000_11:
                case ScatterEventChartTypeEnum.AS61000_22:
                case ScatterEventChartTypeEnum.AS61000_66:
                    newMinMax = new Tuple<float, float>(0, AS61000_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.NRS:
                    newMinMax = new Tuple<float, float>(0, NRS_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    newMinMax = new Tuple<float, float>(0, IE1668_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    newMinMax = new Tuple<float, float>(SEMI_F47_0706_AXIS_Y_MIN_DEFAULT, SEMI_F47_0706_AXIS_Y_MAX_DEFAULT);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    switch (scatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEMA:
                            newMinMax = new Tuple<float, float>(0, CBEMA_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.NRS:
                            newMinMax = new Tuple<float, float>(0, NRS_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.ITIC:
                            newMinMax = new Tuple<float, float>(0, ITIC_AXIS_Y_MAX_DEFAULT);
                            break;
                        case ChartAreaLayerType.Transparent:
                            // With an empty list, max already equals the Transparent default, so
                            // both branches give (0, 100).
                            if (currentMinMax != null)
                            {
                                newMinMax = new Tuple<float, float>(0, max);
                            }
                            else
                            {
                                newMinMax = new Tuple<float, float>(0, TRANSPARENT_AXIS_Y_MAX_DEFAULT);
                            }
                            break;
                    }
                    break;
            }

            if (currentMinMax == null || max == float.MaxValue)
            {
                return newMinMax;
            }

            var maxCurrent = max > newMinMax.Item2 ? max : newMinMax.Item2;
            return new Tuple<float, float>(0, maxCurrent);
        }

        /// <summary>
        /// Labels start at min truncated to long and follow CalculateNextValue until a step reaches
        /// max; a label for max itself is then added. Example: min 3 and max 250 give labels at 3,
        /// 10, 100 and 250, as long as those powers of ten stay within 10 s.
        /// </summary>
        public static List<AxisLabelPoint> CalculateAxisLabels(double min, double max)
        {
            List<AxisLabelPoint> axisLabels = new List<AxisLabelPoint>();
            // The loop stops once a step reaches or passes max, so max is not labelled twice.
            for (long i = (long)min; i < max; i = CalculateNextValue(i))
            {
                var label = CalculateLabel(i);
                axisLabels.Add(label);
            }

            // Added even when the loop produced nothing, for example when min equals max.
            var lastLabel = CalculateLabel((long)max);
            axisLabels.Add(lastLabel);

            return axisLabels;
        }

        public static List<AxisLabelPoint> CalculateSEMI_F47_0706AxisXLabels()
        {
            List<AxisLabelPoint> axisLabels = new List<AxisLabelPoint>();
            var label = new AxisLabelPoint();
            for (int i = 0; i < 11; i++)
            {
                label.Value = PQZTimeSpan.FromMilliseconds(i * 100).TicksTelroLor;
                // The text is the millisecond count formatted with the localized precision format
                // plus an ms suffix. Value is the same count converted to TicksTelroLor units.
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat, (i * 100)) + "ms";
                axisLabels.Add(label);
            }

            return axisLabels;
        }

        /// <summary>
        /// Groups events so that events drawn at nearly the same spot share one list, keyed by
        /// (duration in TicksTelroLor, deviation). Each event is tested against the existing keys.
        /// If none is accepted, its own values become a new key.
        /// </summary>
        public static Dictionary<Tuple<long, float>, List<EventDataSource>> GetPointsToEventsDSList(IEnumerable<EventDataSource> events)
        {
            var pointsToEventsDSList = new Dictionary<Tuple<long, float>, List<EventDataSource>>();
            var pointsList = new HashSet<Tuple<long, float>>();
            foreach (var eventDataSource in events)
            {
                // Only a PQEvent supplies the duration and deviation used for a key. Other events
                // are left out of the result.
                var pqEvent = eventDataSource.Event as PQEvent;

                if (pqEvent == null)
                {
                    continue;
                }

                // Events that fail the NaN check are left out of the result entirely.
                if (float.IsNaN(pqEvent.Duration.TicksTelroLor) || float.IsNaN(pqEvent.Deviation))
                {
                    continue;
                }

                List<EventDataSource> currentEventsList = null;

                // A linear scan over all keys, where the first match in the set's enumeration
                // order wins. A key keeps the values of the event that created it, so which events
                // end up together can depend on input order.
                foreach (var key in pointsList)
                {
                    if (IsSameEvent(pqEvent, key))
                    {
                        pointsToEventsDSList.TryGetValue(key, out currentEventsList);
                        break;
                    }
                }

                if (currentEventsList == null)
                {
                    currentEventsList = new List<EventDataSource>();
                    // Two equal tuples are built, one for the scan set and one as the dictionary
                    // key. Tuple compares by value, so the TryGetValue call above still finds the
                    // list.
                    pointsList.Add(new Tuple<long, float>(pqEvent.Duration.TicksTelroLor, pqEvent.Deviation));
                    pointsToEventsDSList.Add(new Tuple<long, float>(pqEvent.Duration.TicksTelroLor, pqEvent.Deviation), currentEventsList);
                }
                currentEventsList.Add(eventDataSource);
            }

            return pointsToEventsDSList;
        }

        /// <summary>
        /// The tolerance is one percent of the incoming event's value, not of the key's, so the
        /// test is not symmetric. Example: a duration of 1000 against a key of 1008 differs by 8,
        /// which is within 10, so it matches. A deviation of 50 against 51 differs by 1, which is
        /// above 0.5, so it does not.
        /// </summary>
        private static bool IsSameEvent(PQEvent pqEvent, Tuple<long, float> key)
        {
            long pqEventDuration = pqEvent.Duration.TicksTelroLor;
            float pqEventDeviation = pqEvent.Deviation;

            long diffDuration = Math.Abs(pqEventDuration - key.Item1);

            // The diff != 0 test lets an exact match pass even when the event's value is zero or
            // negative, where the allowed tolerance would be zero or below.
            if (diffDuration != 0 && diffDuration > pqEventDuration * DURATION_TOLERANCE_PERCENTAGE)
            {
                return false;
            }

            float diffDeviation = Math.Abs(pqEventDeviation - key.Item2);

            // The same rule applies to deviation: 100 against 100.8 matches, since 0.8 is within
            // 1.0.
            if (diffDeviation != 0 && diffDeviation > pqEventDeviation * DEVIATION_TOLERANCE_PERCENTAGE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the power of ten just above the magnitude of currentValue, then swaps large powers
        /// for coarser time steps.
        /// </summary>
        private static long CalculateNextValue(long currentValue)
        {
            long nextValue = 0;
            int iterations = 0;

            // Counts divisions until zero, which gives the digit count minus one. Examples: 7
            // gives 0 and a next value of 10, 42 gives 1 and a next value of 100, and 100 gives 2
            // and a next value of 1000. Zero and single negative digits also give 10.
            while ((currentValue /= 10) != 0)
            {
                iterations++;
            }

            nextValue = (long)Math.Pow(10, iterations + 1);

            // Up to 10 s the power of ten is the step. Above that, each band maps to a fixed step:
            // up to 200 s gives 3 min, up to 1500 s gives 20 min, up to 10000 s gives 3 h, up to
            // 100000 s gives 1.2 days, and up to 1000000 s gives 12 days. Past that, the raw power
            // of ten is returned again.
            if (nextValue <= PQZTimeSpan.FromSeconds(10).TicksTelroLor)
            {
                return nextValue;
            }
            else if (nextValue <= PQZTimeSpan.FromSeconds(200).TicksTelroLor)
            {
                return (PQZTimeSpan.FromMinutes(3).TicksTelroLor);
            }
            else if (nextValue <= PQZTimeSpan.FromSeconds(1500).TicksTelroLor)
            {
                return (PQZTimeSpan.FromMinutes(20).TicksTelroLor);
            }
            else if (nextValue <= PQZTimeSpan.FromSeconds(10000).TicksTelroLor)
            {
                return (PQZTimeSpan.FromHours(3).TicksTelroLor);
            }
            else if (nextValue <= PQZTimeSpan.FromSeconds(100000).TicksTelroLor)
            {
                return (PQZTimeSpan.FromDays(1.2).TicksTelroLor);
            }
            else if (nextValue <= PQZTimeSpan.FromSeconds(1000000).TicksTelroLor)
            {
                return (PQZTimeSpan.FromDays(12).TicksTelroLor);
            }

            return nextValue;
        }

        /// <summary>
        /// Chooses the display unit by size. Below 1 ms the label uses µs, below 1 s it uses ms,
        /// below 60 s it uses sec, below 24 h it uses min, and anything larger uses days. The
        /// number is written with the localized precision format.
        /// </summary>
        private static AxisLabelPoint CalculateLabel(long value)
        {
            AxisLabelPoint label = new AxisLabelPoint();
            label.Value = value;
            if (value < PQZTimeSpan.FromMilliseconds(1).TicksTelroLor)
            {
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat,
                    PQZTimeSpan.FromPQZTicks(value).TotalMicroseconds) + "µs";
            }
            else if (value < PQZTimeSpan.FromSeconds(1).TicksTelroLor)
            {
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat,
                    PQZTimeSpan.FromPQZTicks(value).TotalMilliseconds) + "ms";
            }
            else if (value < PQZTimeSpan.FromSeconds(60).TicksTelroLor)
            {
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat,
                    PQZTimeSpan.FromPQZTicks(value).TotalSeconds) + "sec";
            }
            else if (value < PQZTimeSpan.FromHours(24).TicksTelroLor)
            {
                // There is no hour unit, so anything from 1 min to just under 24 h reads in
                // minutes; for example, 3 h reads as 180min.
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat,
                    PQZTimeSpan.FromPQZTicks(value).TotalMinutes) + "min";
            }
            else
            {
                label.FormattedTime = string.Format(LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat,
                    PQZTimeSpan.FromPQZTicks(value).TotalDays) + "days";
            }

            return label;
        }
    }
}
