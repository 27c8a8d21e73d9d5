/*
 * Builds energy graphs for one graph request. It reads the requested energy codes and fetches the
 * needed active, reactive and apparent power values in a single data-access request. It then
 * reshapes each series onto the graph's linear time axis and adds one EnergyGraph per code to
 * _Response. The fetch window is first widened by a margin chosen from the requested groupings.
 * Grouped time vectors are built only when first needed and are cached for the whole call, so
 * codes that share a grouping reuse them. Fetch and computation durations are written to
 * _ComposingStatistics.
 */
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.DAL.Request;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using TimeSpan = System.TimeSpan;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        /// <summary>
        /// Works in two passes over the same code list. The first pass only records which
        /// quantities to fetch and which groupings occur. The second pass builds one graph per
        /// code. An unsupported energy type or grouping throws NotSupportedException in the first
        /// pass, before anything is fetched. The method returns without adding graphs when there
        /// are no energy codes or the data package comes back empty. It also returns when an
        /// Automatic code's time vectors cannot be built, which skips every code after it.
        /// </summary>
        private void ComposeEnergy()
        {
            // First fetch energy data from DB
            var aggregatedEnergy = _GraphCodeCollection.GetCodes<EnergyCode>();

            // With no energy codes the method exits before ComposeLinearTime and before any
            // data-access call, and records no statistics.
            if (aggregatedEnergy.Count == 0)
            {
                return;
            }

            // Runs before the per-code loop, which reads _LinearTimeSamples, _LinearStartTime and
            // _LinearEndTime to size and place every grouped graph. It is called only once at
            // least one energy code exists.
            ComposeLinearTime();

            // Determine if it is necessary to fetch positive or negative kW, kVAr, or kVA
            bool isKwIn = false; bool isKwOut = false;
            // One flag per fetchable quantity. Several codes may raise several flags, and the
            // request then asks for all of the raised ones at once.
            bool isKVArIn = false; bool isKVArOut = false;
            bool isKVA = false;

            // Grouping flags only steer the margin added around the requested window; they play no
            // part in the per-code loop. The loop re-reads each code's AggregationType instead.
            bool isGroupAuto = false;
            bool isGroupQuarterHour = false;
            bool isGroupHour = false;
            bool isGroupDays = false;
            bool isGroupWeekDay = false;
            bool isGroupMonth = false;
            bool isGroupYear = false;

            // Every code contributes to the flags, so one code's grouping can enlarge the fetch
            // margin for all the other codes in the same request.
            foreach (EnergyCode aggEnegy in aggregatedEnergy)
            {
                // Each code turns on exactly one quantity flag; duplicates just set the same flag
                // again.
                switch (aggEnegy.EnergyType)
                {
                    case CodeEnergyType.P_IN:
                        isKwIn = true;
                        break;

                    case CodeEnergyType.P_OUT:
                        isKwOut = true;
                        break;

                    case CodeEnergyType.Q_IN:
                        isKVArIn = true;
                        break;

                    case CodeEnergyType.Q_OUT:
                        isKVArOut = true;
                        break;

                    case CodeEnergyType.S:
                        isKVA = true;
                        break;

                    // Any other energy type aborts the whole composition, even when the other
                    // codes are valid, because the throw comes before the request is built.
                    default:
                        throw new System.NotSupportedException("Energy code " + aggEnegy.CodeName + " not supported");
                }

                // A code turns on at most one grouping flag. DATA_GROUP_RAW turns on none.
                switch (aggEnegy.AggregationType)
                {
                    case CodesAggregationType.Automatic:
                        isGroupAuto = true;
                        break;

                    case CodesAggregationType.FifteenMinutes:
                        isGroupQuarterHour = true;
                        break;

                    case CodesAggregationType.OneHour:
                        isGroupHour = true;
                        break;

                    case CodesAggregationType.OneDay:
                        isGroupDays = true;
                        break;

                    case CodesAggregationType.DATA_GROUP_WEEKDAY:
                        isGroupWeekDay = true;
                        break;

                    case CodesAggregationType.OneMonth:
                        isGroupMonth = true;
                        break;

                    case CodesAggregationType.OneYear:
                        isGroupYear = true;
                        break;
                    // Raw codes are accepted but leave every grouping flag untouched. A request
                    // whose codes are all raw therefore gets no margin at all.
                    case CodesAggregationType.DATA_GROUP_RAW:
                        break;
                    default:
                        // Any grouping outside the handled set is rejected here, so the per-code
                        // loop only ever sees the values listed above.
                        throw new System.NotSupportedException("Group " + aggEnegy.AggregationType.ToString() + " is unknown");
                }
            }

            #region Time vector to request
            // Zero margin by default. It stays zero when no test below matches, which happens only
            // when every code is raw.
            TimeSpan forecast = new TimeSpan();

            // The same span later decides the grouping of Automatic codes. If EndTime precedes
            // StartTime the span is negative, so every "less than" test below passes for an
            // Automatic code.
            TimeSpan timeWindow = _Request.EndTime - _Request.StartTime;
            // These are independent if statements, not an else-if chain, so every matching test
            // overwrites the margin and the last match wins. Example: Automatic alone with a
            // 4-hour window passes the 6-hour, 12-hour, 18-hour, 7-day and 90-day tests in turn
            // and ends at 2 days; the 90-days-or-more test fails. A quarter-hour code alone stops
            // at 1 hour.
            if (isGroupQuarterHour || (isGroupAuto && timeWindow.TotalHours < 6))
            {
                forecast = new TimeSpan(1, 0, 0);
            }

            // Gives the same 1-hour margin as the quarter-hour test. An Automatic window under 6
            // hours passes this test as well and keeps going.
            if (isGroupHour || (isGroupAuto && timeWindow.TotalHours < 12))
            {
                forecast = new TimeSpan(1, 0, 0);
            }

            // new TimeSpan(1, 30, 0) is one hour and thirty minutes.
            if (isGroupDays || (isGroupAuto && timeWindow.TotalHours < 18))
            {
                forecast = new TimeSpan(1, 30, 0);
            }

            // This is the three-argument constructor, so the margin is 2 hours, not 2 days.
            if (isGroupWeekDay || (isGroupAuto && timeWindow.TotalDays < 7))
            {
                forecast = new TimeSpan(2, 0, 0);
            }

            // The four-argument constructor puts days first, so this is 2 days. A request that
            // mixes hour and month codes ends at 2 days because the month test comes later.
            if (isGroupMonth || (isGroupAuto && timeWindow.TotalDays < 90))
            {
                forecast = new TimeSpan(2, 0, 0, 0);
            }

            // 60 days. For Automatic this applies only when the window is 90 days or longer. A
            // year code anywhere in the list overrides every earlier margin.
            if (isGroupYear || (isGroupAuto && timeWindow.TotalDays >= 90))
            {
                forecast = new TimeSpan(60, 0, 0, 0);
            }
            #endregion

            // Started before the request is built, so the recorded fetch duration includes
            // building the request as well as the data-access call.
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // Create DAL request
            EnergyRequest request = new EnergyRequest();
            try
            {
                // Shifting the start back can underflow the earliest representable date. That
                // throws ArgumentOutOfRangeException, and the start then stays at the requested
                // value without a margin.
                request.StartTime = _Request.StartTime.Subtract(forecast);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                request.StartTime = _Request.StartTime;
            }

            try
            {
                // The same guard at the top of the date range. An end that would overflow stays at
                // the requested end, while the start keeps whatever margin it received above.
                request.EndTime = _Request.EndTime.Add(forecast);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                request.EndTime = _Request.EndTime;
            }

            // Only flagged quantities are requested, so a value no code asked for is absent from
            // the record. ValueExists below handles that case.
            request.Get_kw_in = isKwIn;
            request.Get_kw_out = isKwOut;

            request.Get_kVAr_in = isKVArIn;
            request.Get_kVAr_out = isKVArOut;

            request.Get_kVA = isKVA;

            // A plain enum cast of the request's value, with no range check at this point.
            request.EventTimeOption = (EventTimeOption)_Request.EnergyEventTimeRange;

            // The package holds a single request, and only the first returned item is read.
            DALRequestPackage requestPackage = new DALRequestPackage();
            requestPackage.AddRequest(request);

            Package dataPackage = _DAL.RequestData(requestPackage);

            // No returned items means no energy graphs. The stopwatch is left running and no fetch
            // duration is recorded.
            if (dataPackage.Items.Count == 0)
            {
                return;
            }

            // The cast throws InvalidCastException if the first item is some other record type.
            // Any further items are ignored.
            EnergyRecord returnedEnergy = (EnergyRecord)dataPackage.Items[0];

            watch.Stop();
            // Stored as text with a "ms" suffix; 12.5 milliseconds becomes "12.5ms".
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationEnergy", watch.Elapsed.TotalMilliseconds + "ms");
            // Reset so the computation timing that starts below counts from zero.
            watch.Reset();

            // Cached bucket start and end times, one pair per grouping, all null until a code
            // first needs that grouping. They last for this call only and are shared by every
            // code, including Automatic codes that resolve to the same grouping.
            List<long> groupedTimeVectorStart15mn = null;
            List<long> groupedTimeVectorEnd15mn = null;

            List<long> groupedTimeVectorStartHour = null;
            List<long> groupedTimeVectorEndHour = null;
            List<long> groupedTimeVectorStartDay = null;
            List<long> groupedTimeVectorEndDay = null;
            List<long> groupedTimeVectorStartWeekDay = null;
            List<long> groupedTimeVectorEndWeekDay = null;
            List<long> groupedTimeVectorStartMonth = null;
            List<long> groupedTimeVectorEndMonth = null;
            List<long> groupedTimeVectorStartYear = null;
            List<long> groupedTimeVectorEndYear = null;

            watch.Start();
            // The record's own sample times. They are the source axis for the first interpolation
            // of every grouped code.
            var startTimeSample = returnedEnergy.StartTime;
            var endTimeSample = returnedEnergy.EndTime;

            // Set for each code to its grouping's bucket vectors. They are the target axis of the
            // first interpolation and the source axis when the data move onto the linear axis.
            List<long> timeVectorStartToInterpolate;
            List<long> timeVectorEndToInterpolate;
            List<float> interpolatedDataWithNewTimeVector;

            // Iter the param code to fetch energy for
            foreach (EnergyCode energyCode in aggregatedEnergy)
            {
                // Cleared for each code so the vectors of an earlier code cannot carry over into
                // this one.
                timeVectorStartToInterpolate = null;
                timeVectorEndToInterpolate = null;

                // The outer switch only chooses the time vectors. Every path that produces a graph
                // ends in the shared DATA_GROUP_RAW section through goto case.
                switch (energyCode.AggregationType)
                {
                    // Fixed groupings follow one pattern: build the cached vectors if they are
                    // missing, then jump to the shared graph section. If the vectors are still
                    // null the case breaks, so this code silently yields no graph and the loop
                    // moves on to the next code.
                    case CodesAggregationType.FifteenMinutes:
                        {
                            // Init time vector grouped in 15mn if needed
                            if (groupedTimeVectorStart15mn == null || groupedTimeVectorEnd15mn == null)
                            {
                                // Built from the originally requested window, not the widened
                                // fetch window, together with the request's local UTC offset.
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.FifteenMinutes,
                                                         out groupedTimeVectorStart15mn,
                                                         out groupedTimeVectorEnd15mn);
                            }

                            // Checked again because the builder's out parameters may still be
                            // null. A failed build is retried by the next code that uses the same
                            // grouping.
                            if (groupedTimeVectorStart15mn != null && groupedTimeVectorEnd15mn != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStart15mn;
                                timeVectorEndToInterpolate = groupedTimeVectorEnd15mn;

                                // Jumps into the shared section. AggregationType still reads
                                // FifteenMinutes there, so the grouped path is taken rather than
                                // the raw one.
                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Hourly buckets. Automatic never resolves to this grouping, so only explicit
                    // hour codes fill this cache.
                    case CodesAggregationType.OneHour:
                        {
                            // Init time vector grouped in Hour if needed
                            if (groupedTimeVectorStartHour == null || groupedTimeVectorEndHour == null)
                            {
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.OneHour,
                                                         out groupedTimeVectorStartHour,
                                                         out groupedTimeVectorEndHour);
                            }

                            if (groupedTimeVectorStartHour != null && groupedTimeVectorEndHour != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStartHour;
                                timeVectorEndToInterpolate = groupedTimeVectorEndHour;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Daily buckets. Like the hourly ones, they are built only for explicit day
                    // codes.
                    case CodesAggregationType.OneDay:
                        {
                            // Init time vector grouped in Day if needed
                            if (groupedTimeVectorStartDay == null || groupedTimeVectorEndDay == null)
                            {
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.OneDay,
                                                         out groupedTimeVectorStartDay,
                                                         out groupedTimeVectorEndDay);
                            }

                            if (groupedTimeVectorStartDay != null && groupedTimeVectorEndDay != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStartDay;
                                timeVectorEndToInterpolate = groupedTimeVectorEndDay;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Weekday buckets. Automatic codes with windows of at least 6 hours but under
                    // 7 days fill and reuse this same cache.
                    case CodesAggregationType.DATA_GROUP_WEEKDAY:
                        {
                            // Init time vector grouped in WeekDay if needed
                            if (groupedTimeVectorStartWeekDay == null || groupedTimeVectorEndWeekDay == null)
                            {
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.DATA_GROUP_WEEKDAY,
                                                         out groupedTimeVectorStartWeekDay,
                                                         out groupedTimeVectorEndWeekDay);
                            }

                            if (groupedTimeVectorStartWeekDay != null && groupedTimeVectorEndWeekDay != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStartWeekDay;
                                timeVectorEndToInterpolate = groupedTimeVectorEndWeekDay;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Monthly buckets, shared with Automatic codes whose window is between 7 and
                    // 90 days.
                    case CodesAggregationType.OneMonth:
                        {
                            // Init time vector grouped in Month if needed
                            if (groupedTimeVectorStartMonth == null || groupedTimeVectorEndMonth == null)
                            {
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.OneMonth,
                                                         out groupedTimeVectorStartMonth,
                                                         out groupedTimeVectorEndMonth);
                            }

                            if (groupedTimeVectorStartMonth != null && groupedTimeVectorEndMonth != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStartMonth;
                                timeVectorEndToInterpolate = groupedTimeVectorEndMonth;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Yearly buckets, shared with Automatic codes whose window is 90 days or
                    // longer.
                    case CodesAggregationType.OneYear:
                        {
                            // Init time vector grouped in Year if needed
                            if (groupedTimeVectorStartYear == null || groupedTimeVectorEndYear == null)
                            {
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.OneYear,
                                                         out groupedTimeVectorStartYear,
                                                         out groupedTimeVectorEndYear);
                            }

                            if (groupedTimeVectorStartYear != null && groupedTimeVectorEndYear != null)
                            {
                                timeVectorStartToInterpolate = groupedTimeVectorStartYear;
                                timeVectorEndToInterpolate = groupedTimeVectorEndYear;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            break;
                        }

                    // Automatic chooses a grouping from the requested span using its own
                    // thresholds, which differ from the margin tests above. Under 6 hours gives
                    // quarter hours, under 7 days gives weekdays, under 90 days gives months, and
                    // anything longer gives years. Example: a 10-hour window skips the hour and
                    // day groupings and lands on weekdays; a 30-day window lands on months.
                    case CodesAggregationType.Automatic:
                        {
                            if (timeWindow.TotalHours < 6)
                            {
                                // Init time vector grouped in 15mn if needed
                                if (groupedTimeVectorStart15mn == null || groupedTimeVectorEnd15mn == null)
                                {
                                    GetEnergyGroupTimeVector(_Request.StartTime,
                                                             _Request.EndTime,
                                                             _Request.LocalUTCTimeOffset,
                                                             CodesAggregationType.FifteenMinutes,
                                                             out groupedTimeVectorStart15mn,
                                                             out groupedTimeVectorEnd15mn);
                                }

                                // Unlike the fixed groupings, a failed build here returns from the
                                // whole method. Later codes get no graph, and the computation
                                // duration is not recorded.
                                if (groupedTimeVectorStart15mn == null || groupedTimeVectorEnd15mn == null)
                                {
                                    return;
                                }

                                timeVectorStartToInterpolate = groupedTimeVectorStart15mn;
                                timeVectorEndToInterpolate = groupedTimeVectorEnd15mn;
                                // Overwrites the grouping on the EnergyCode instance itself. The
                                // graph built below then carries the concrete grouping, and the
                                // raw check there takes the grouped path. Anything else holding
                                // this instance also sees the change.
                                energyCode.AggregationType = CodesAggregationType.FifteenMinutes;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            // Reached only when the window is at least 6 hours.
                            if (timeWindow.TotalDays < 7)
                            {
                                // Init time vector grouped in week day if needed
                                if (groupedTimeVectorStartWeekDay == null || groupedTimeVectorEndWeekDay == null)
                                {
                                    GetEnergyGroupTimeVector(_Request.StartTime,
                                                             _Request.EndTime,
                                                             _Request.LocalUTCTimeOffset,
                                                             CodesAggregationType.DATA_GROUP_WEEKDAY,
                                                             out groupedTimeVectorStartWeekDay,
                                                             out groupedTimeVectorEndWeekDay);
                                }

                                // A failed weekday build also ends the whole method, not just this
                                // code.
                                if (groupedTimeVectorStartWeekDay == null || groupedTimeVectorEndWeekDay == null)
                                {
                                    return;
                                }

                                timeVectorStartToInterpolate = groupedTimeVectorStartWeekDay;
                                timeVectorEndToInterpolate = groupedTimeVectorEndWeekDay;
                                // The weekday grouping replaces Automatic on this code for the
                                // rest of the call.
                                energyCode.AggregationType = CodesAggregationType.DATA_GROUP_WEEKDAY;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            // Reached only when the window is at least 7 days.
                            if (timeWindow.TotalDays < 90)
                            {
                                // Init time vector grouped in month if needed
                                if (groupedTimeVectorStartMonth == null || groupedTimeVectorEndMonth == null)
                                {
                                    GetEnergyGroupTimeVector(_Request.StartTime,
                                                             _Request.EndTime,
                                                             _Request.LocalUTCTimeOffset,
                                                             CodesAggregationType.OneMonth,
                                                             out groupedTimeVectorStartMonth,
                                                             out groupedTimeVectorEndMonth);
                                }

                                if (groupedTimeVectorStartMonth == null || groupedTimeVectorEndMonth == null)
                                {
                                    return;
                                }

                                timeVectorStartToInterpolate = groupedTimeVectorStartMonth;
                                timeVectorEndToInterpolate = groupedTimeVectorEndMonth;
                                // The month grouping replaces Automatic on this code.
                                energyCode.AggregationType = CodesAggregationType.OneMonth;

                                goto case CodesAggregationType.DATA_GROUP_RAW;
                            }

                            // Init time vector grouped in year if needed
                            if (groupedTimeVectorStartYear == null || groupedTimeVectorEndYear == null)
                            {
                                // Fallback for windows of 90 days or more.
                                GetEnergyGroupTimeVector(_Request.StartTime,
                                                         _Request.EndTime,
                                                         _Request.LocalUTCTimeOffset,
                                                         CodesAggregationType.OneYear,
                                                         out groupedTimeVectorStartYear,
                                                         out groupedTimeVectorEndYear);
                            }

                            // Same early return as the other Automatic branches when the yearly
                            // vectors cannot be built.
                            if (groupedTimeVectorStartYear == null || groupedTimeVectorEndYear == null)
                            {
                                return;
                            }

                            timeVectorStartToInterpolate = groupedTimeVectorStartYear;
                            timeVectorEndToInterpolate = groupedTimeVectorEndYear;
                            // The year grouping replaces Automatic on this code before the jump.
                            energyCode.AggregationType = CodesAggregationType.OneYear;

                            goto case CodesAggregationType.DATA_GROUP_RAW;
                        }

                    default:
                        throw new System.NotSupportedException("Group " + energyCode.AggregationType.ToString() + " is unknown");

                    // Shared tail for every grouping. Raw codes reach it directly, and the other
                    // cases reach it through goto with the time vectors already chosen.
                    case CodesAggregationType.DATA_GROUP_RAW:
                        {
                            // A zero-filled list sized to the linear axis. It is attached as the
                            // MAIN_CURVE vector of every graph, while the fetched or reshaped
                            // values go under MAIN_META_CURVE. For raw graphs its length follows
                            // the linear axis, even though the meta curve keeps the record's own
                            // length.
                            List<float> valueToBeAdded = new List<float>(_LinearTimeSamples.Count);
                            for (int i = 0; i < _LinearTimeSamples.Count; i++)
                            {
                                valueToBeAdded.Add(0F);
                            }

                            // The five branches below follow identical steps and differ only in
                            // which record value they read: kw_in, kw_out, kVAr_in, kVAr_out or
                            // kVA.
                            switch (energyCode.EnergyType)
                            {
                                case CodeEnergyType.P_IN:
                                    List<float> inKw;
                                    // A value missing from the record becomes an empty list, so
                                    // the code still adds a graph instead of failing.
                                    if (returnedEnergy.ValueExists(EnergyType.kw_in))
                                    {
                                        inKw = returnedEnergy.GetValues(EnergyType.kw_in);
                                    }
                                    else
                                    {
                                        inKw = new List<float>();
                                    }

                                    // If date grouping is raw, then no need regroup
                                    if (energyCode.AggregationType == CodesAggregationType.DATA_GROUP_RAW)
                                    {
                                        // Raw path: the fetched series is used unchanged. The
                                        // graph takes the record's start and end times, because
                                        // its samples are not on the linear axis.
                                        EnergyGraph energyVector = new EnergyGraph(energyCode);
                                        energyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), inKw);
                                        energyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        energyVector.StartTime = returnedEnergy.StartTime;
                                        energyVector.EndTime = returnedEnergy.EndTime;
                                        _Response.AddGraph(energyVector);
                                    }
                                    else
                                    {
                                        // First interpolate data to time vector
                                        interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(startTimeSample,
                                                                                                                    endTimeSample,
                                                                                                                    inKw,
                                                                                                                    timeVectorStartToInterpolate,
                                                                                                                    timeVectorEndToInterpolate,
                                                                                                                    null,
                                                                                                                    Interpolator.ReTimingType.Incremental);

                                        // Measured data are greater or equal than the computed data, so do a ReSampling of the data
                                        if (timeVectorStartToInterpolate.Count > _LinearStartTime.Count)
                                        {
                                            // The first interpolation, in Incremental mode, has
                                            // already moved the record's samples onto the grouping
                                            // buckets. This branch runs when there are more
                                            // buckets than linear intervals. The bucket values are
                                            // retimed onto the linear start and end vectors in
                                            // Maximum mode, then resampled onto the linear
                                            // samples. Example: 20 buckets against 10 linear
                                            // intervals takes this branch; 10 against 10 takes the
                                            // other.
                                            interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(timeVectorStartToInterpolate,
                                                                                                                        timeVectorEndToInterpolate,
                                                                                                                        interpolatedDataWithNewTimeVector,
                                                                                                                        _LinearStartTime,
                                                                                                                        _LinearEndTime,
                                                                                                                        null,
                                                                                                                        Interpolator.ReTimingType.Maximum);
                                            // The data now sit on the linear intervals, so the
                                            // linear start and end vectors serve as their source
                                            // axis for the resampling.
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                                        }
                                        else
                                        {
                                            // Computed data are greater than measured data, do a resampling of the data
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, timeVectorStartToInterpolate, timeVectorEndToInterpolate, _LinearTimeSamples);
                                        }

                                        // Fill The graph and add to the response
                                        EnergyGraph groupedEnergyVector = new EnergyGraph(energyCode);
                                        // Grouped graphs get no StartTime or EndTime here, unlike
                                        // raw graphs, because their values follow the linear axis.
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), interpolatedDataWithNewTimeVector);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        // Each code adds its own graph, so a code listed twice
                                        // produces two graphs.
                                        _Response.AddGraph(groupedEnergyVector);
                                    }

                                    break;

                                case CodeEnergyType.P_OUT:
                                    List<float> outkw;
                                    // Same steps as P_IN, reading the kw_out value.
                                    if (returnedEnergy.ValueExists(EnergyType.kw_out))
                                    {
                                        outkw = returnedEnergy.GetValues(EnergyType.kw_out);
                                    }
                                    else
                                    {
                                        outkw = new List<float>();
                                    }

                                    // If date grouping is raw, then no need regroup
                                    if (energyCode.AggregationType == CodesAggregationType.DATA_GROUP_RAW)
                                    {
                                        EnergyGraph energyVector = new EnergyGraph(energyCode);
                                        // The unchanged outgoing series goes under
                                        // MAIN_META_CURVE, with the record's own time range.
                                        energyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), outkw);
                                        energyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        energyVector.StartTime = returnedEnergy.StartTime;
                                        energyVector.EndTime = returnedEnergy.EndTime;
                                        _Response.AddGraph(energyVector);
                                    }
                                    else
                                    {
                                        // First interpolate data to time vector
                                        interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(startTimeSample,
                                                                                                                    endTimeSample,
                                                                                                                    outkw,
                                                                                                                    timeVectorStartToInterpolate,
                                                                                                                    timeVectorEndToInterpolate,
                                                                                                                    null,
                                                                                                                    Interpolator.ReTimingType.Incremental);

                                        // Measured data are greater or equal than the computed data, so do a ReSampling of the data
                                        if (timeVectorStartToInterpolate.Count > _LinearStartTime.Count)
                                        {
                                            // The Maximum retiming onto the linear axis applies
                                            // only when the bucket count exceeds the linear
                                            // start-time count.
                                            interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(timeVectorStartToInterpolate,
                                                                                                                        timeVectorEndToInterpolate,
                                                                                                                        interpolatedDataWithNewTimeVector,
                                                                                                                        _LinearStartTime,
                                                                                                                        _LinearEndTime,
                                                                                                                        null,
                                                                                                                        Interpolator.ReTimingType.Maximum);
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                                        }
                                        else
                                        {
                                            // Computed data are greater than measured data, do a resampling of the data
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, timeVectorStartToInterpolate, timeVectorEndToInterpolate, _LinearTimeSamples);
                                        }

                                        // Fill The graph and add to the response
                                        EnergyGraph groupedEnergyVector = new EnergyGraph(energyCode);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), interpolatedDataWithNewTimeVector);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        _Response.AddGraph(groupedEnergyVector);
                                    }

                                    break;

                                case CodeEnergyType.Q_IN:
                                    List<float> inKVAr;
                                    // Same steps again, reading kVAr_in; a missing value yields an
                                    // empty list.
                                    if (returnedEnergy.ValueExists(EnergyType.kVAr_in))
                                    {
                                        inKVAr = returnedEnergy.GetValues(EnergyType.kVAr_in);
                                    }
                                    else
                                    {
                                        inKVAr = new List<float>();
                                    }

                                    // If date grouping is raw, then no need regroup
                                    if (energyCode.AggregationType == CodesAggregationType.DATA_GROUP_RAW)
                                    {
                                        EnergyGraph energyVector = new EnergyGraph(energyCode);
                                        // The raw reactive series keeps the record's length and
                                        // time range.
                                        energyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), inKVAr);
                                        energyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        energyVector.StartTime = returnedEnergy.StartTime;
                                        energyVector.EndTime = returnedEnergy.EndTime;
                                        _Response.AddGraph(energyVector);
                                    }
                                    else
                                    {
                                        // First interpolate data to time vector
                                        interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(startTimeSample,
                                                                                                                    endTimeSample,
                                                                                                                    inKVAr,
                                                                                                                    timeVectorStartToInterpolate,
                                                                                                                    timeVectorEndToInterpolate,
                                                                                                                    null,
                                                                                                                    Interpolator.ReTimingType.Incremental);

                                        // Measured data are greater or equal than the computed data, so do a ReSampling of the data
                                        if (timeVectorStartToInterpolate.Count > _LinearStartTime.Count)
                                        {
                                            // Retimes incoming reactive values onto the linear
                                            // intervals when the buckets outnumber them.
                                            interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(timeVectorStartToInterpolate,
                                                                                                                        timeVectorEndToInterpolate,
                                                                                                                        interpolatedDataWithNewTimeVector,
                                                                                                                        _LinearStartTime,
                                                                                                                        _LinearEndTime,
                                                                                                                        null,
                                                                                                                        Interpolator.ReTimingType.Maximum);
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                                        }
                                        else
                                        {
                                            // Computed data are greater than measured data, do a resampling of the data
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, timeVectorStartToInterpolate, timeVectorEndToInterpolate, _LinearTimeSamples);
                                        }

                                        // Fill The graph and add to the response
                                        EnergyGraph groupedEnergyVector = new EnergyGraph(energyCode);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), interpolatedDataWithNewTimeVector);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        // One grouped graph per code, as in the other branches.
                                        _Response.AddGraph(groupedEnergyVector);
                                    }

                                    break;

                                case CodeEnergyType.Q_OUT:
                                    List<float> outKVAr;
                                    // Same steps, reading kVAr_out.
                                    if (returnedEnergy.ValueExists(EnergyType.kVAr_out))
                                    {
                                        outKVAr = returnedEnergy.GetValues(EnergyType.kVAr_out);
                                    }
                                    else
                                    {
                                        outKVAr = new List<float>();
                                    }

                                    // If date grouping is raw, then no need regroup
                                    if (energyCode.AggregationType == CodesAggregationType.DATA_GROUP_RAW)
                                    {
                                        EnergyGraph energyVector = new EnergyGraph(energyCode);
                                        // The raw series is attached without resampling.
                                        energyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), outKVAr);
                                        energyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        energyVector.StartTime = returnedEnergy.StartTime;
                                        energyVector.EndTime = returnedEnergy.EndTime;
                                        _Response.AddGraph(energyVector);
                                    }
                                    else
                                    {
                                        // First interpolate data to time vector
                                        interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(startTimeSample,
                                                                                                                    endTimeSample,
                                                                                                                    outKVAr,
                                                                                                                    timeVectorStartToInterpolate,
                                                                                                                    timeVectorEndToInterpolate,
                                                                                                                    null,
                                                                                                                    Interpolator.ReTimingType.Incremental);

                                        // Measured data are greater or equal than the computed data, so do a ReSampling of the data
                                        if (timeVectorStartToInterpolate.Count > _LinearStartTime.Count)
                                        {
                                            // The same two-stage path as the other quantities,
                                            // this time for outgoing reactive values.
                                            interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(timeVectorStartToInterpolate,
                                                                                                                        timeVectorEndToInterpolate,
                                                                                                                        interpolatedDataWithNewTimeVector,
                                                                                                                        _LinearStartTime,
                                                                                                                        _LinearEndTime,
                                                                                                                        null,
                                                                                                                        Interpolator.ReTimingType.Maximum);
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                                        }
                                        else
                                        {
                                            // Computed data are greater than measured data, do a resampling of the data
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, timeVectorStartToInterpolate, timeVectorEndToInterpolate, _LinearTimeSamples);
                                        }

                                        // Fill The graph and add to the response
                                        EnergyGraph groupedEnergyVector = new EnergyGraph(energyCode);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), interpolatedDataWithNewTimeVector);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        _Response.AddGraph(groupedEnergyVector);
                                    }

                                    break;

                                case CodeEnergyType.S:
                                    List<float> inKVA;
                                    // Same steps, reading the kVA value.
                                    if (returnedEnergy.ValueExists(EnergyType.kVA))
                                    {
                                        inKVA = returnedEnergy.GetValues(EnergyType.kVA);
                                    }
                                    else
                                    {
                                        inKVA = new List<float>();
                                    }

                                    // If date grouping is raw, then no need regroup
                                    if (energyCode.AggregationType == CodesAggregationType.DATA_GROUP_RAW)
                                    {
                                        EnergyGraph energyVector = new EnergyGraph(energyCode);
                                        // Raw apparent-power series with the record's start and
                                        // end times.
                                        energyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), inKVA);
                                        energyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        energyVector.StartTime = returnedEnergy.StartTime;
                                        energyVector.EndTime = returnedEnergy.EndTime;
                                        _Response.AddGraph(energyVector);
                                    }
                                    else
                                    {
                                        // First interpolate data to time vector
                                        interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(startTimeSample,
                                                                                                                    endTimeSample,
                                                                                                                    inKVA,
                                                                                                                    timeVectorStartToInterpolate,
                                                                                                                    timeVectorEndToInterpolate,
                                                                                                                    null,
                                                                                                                    Interpolator.ReTimingType.Incremental);

                                        // Measured data are greater or equal than the computed data, so do a ReSampling of the data
                                        if (timeVectorStartToInterpolate.Count > _LinearStartTime.Count)
                                        {
                                            // The Maximum retiming applies here as well when the
                                            // buckets outnumber the linear intervals.
                                            interpolatedDataWithNewTimeVector = _Interpolator.DataOfDifferentTimeVector(timeVectorStartToInterpolate,
                                                                                                                        timeVectorEndToInterpolate,
                                                                                                                        interpolatedDataWithNewTimeVector,
                                                                                                                        _LinearStartTime,
                                                                                                                        _LinearEndTime,
                                                                                                                        null,
                                                                                                                        Interpolator.ReTimingType.Maximum);
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                                        }
                                        else
                                        {
                                            // Computed data are greater than measured data, do a resampling of the data
                                            interpolatedDataWithNewTimeVector = Interpolator.ReSample(interpolatedDataWithNewTimeVector, timeVectorStartToInterpolate, timeVectorEndToInterpolate, _LinearTimeSamples);
                                        }

                                        // Fill The graph and add to the response
                                        EnergyGraph groupedEnergyVector = new EnergyGraph(energyCode);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_META_CURVE.ToString(), interpolatedDataWithNewTimeVector);
                                        groupedEnergyVector.AddVector(CodesAttribute.MAIN_CURVE.ToString(), valueToBeAdded);
                                        // Adds the grouped apparent-power graph to the response.
                                        _Response.AddGraph(groupedEnergyVector);
                                    }

                                    break;

                                default:
                                    throw new System.NotSupportedException(
                                        "Energy code " +
                                        energyCode.CodeName +
                                        " not supported."
                                    );
                            }

                            // Leaves the outer switch, which ends the work for this code; the loop
                            // then moves on to the next one.
                            break;
                        }
                }
            }

            // Stopped only when the loop runs to its end. An early return from an Automatic code,
            // or any throw, leaves the computation duration unrecorded.
            watch.Stop();
            // The duration covers all per-code work: building time vectors, interpolating,
            // resampling and adding graphs.
            _ComposingStatistics.Add("ParameterGraphsComputationDurationEnergy", watch.Elapsed.TotalMilliseconds + "ms");
            watch.Reset();
        }
    }
}
