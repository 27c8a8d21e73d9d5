/*
 * Builds a duration-weighted histogram of sample values over a two-hour window that starts on an
 * even hour. It reports each value bucket's share of the total duration as a percentage. The first
 * StartTime assignment fixes the window, and the AddValue overloads add each non-NaN sample's
 * duration to its rounded-value bucket and to a running total. EndTime marks the window complete
 * once an end timestamp reaches the window end. A start timestamp past the window end opens a
 * pending next window, and from then on samples go to a second map and total. Reset drops the
 * current window and, if one is pending, promotes it to current with its own aligned window.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class SummaryDataStatistics : ISummaryData
    {
        /// <summary>
        /// Window length; the window end is always the aligned start plus this many ticks.
        /// </summary>
        private readonly long MAX_DURATION_IN_TICKS = TimeSpan.FromHours(2).Ticks;
        /// <summary>
        /// The window's start counts as complete only when the first timestamp falls within this
        /// span after the aligned start.
        /// </summary>
        private readonly long MAX_GAP_FOR_FIRST_STATISTIC_SIGNAL = TimeSpan.FromMinutes(1).Ticks;

        private const double MINNIMUM_EVENT_DURATION_IN_SECONDDS_50HZ = 0.02;
        private const double MINNIMUM_EVENT_DURATION_IN_SECONDDS_60HZ = 0.02;
        private const double MAXIMUM_DURATION_IN_SECONDS = 11;
        private const double MAX_PERCENTAGE_FOR_RELEVANT_DATA = 5;

        /// <summary>
        /// Earliest start and latest end actually seen in the current window, copied into the
        /// output; the MaxValue/MinValue seeds let the first real timestamp replace them.
        /// </summary>
        long _TrueStartTime;
        long _TrueEndTime;
        
        /// <summary>
        /// The start flag is set when the first timestamp is within a minute of the aligned start,
        /// and the end flag when an end timestamp reaches the window end; Status needs both.
        /// </summary>
        bool _IsStartTimeStatisticFull;
        bool _IsEndTimeStatisticFull;
        /// <summary>
        /// Used as the bucketing step for GetRoundValueStep and copied into the output.
        /// </summary>
        StatisticDataStep _StatisticStepEnum;
        double _StepValue;
        /// <summary>
        /// Maps bucket key to accumulated seconds for the current window; _SumDuration is the total
        /// over all buckets.
        /// </summary>
        SortedDictionary<int, StatisticDouble> _DataMap;
        double _SumDuration;
        /// <summary>
        /// _StartTime is the aligned window start, where 0 means not set yet; _EndTime and
        /// _TwoHoursFromStartTime both hold the window end.
        /// </summary>
        long _StartTime;
        long _EndTime;
        long _TwoHoursFromStartTime;
        bool _DoFlush;
        /// <summary>
        /// True while a pending next window exists; AddValue then writes to the _New fields, and
        /// Reset moves them into the current ones.
        /// </summary>
        bool _IsStartedNewStatisticData;
        long _NewTrueStartTime;
        long _NewTrueEndTime;
        SortedDictionary<int, StatisticDouble> _NewDataMap;
        double _NewSumDuration;

        /// <summary>
        /// Constractur for Statistics.
        /// </summary>
        /// <param name="StatisticStepEnum">Statitstic Step Enum.</param>
        public SummaryDataStatistics(StatisticDataStep StatisticStepEnum)
        {
            // Seeds so that the first StartTime assignment and any EndTime value replace them.
            _TrueStartTime = long.MaxValue;
            _TrueEndTime = long.MinValue;
            _StatisticStepEnum = StatisticStepEnum;
            _StepValue = StatisticData.GetStepValue(StatisticStepEnum);
            _DataMap = new SortedDictionary<int, StatisticDouble>();
            _DoFlush = false;
            _IsStartedNewStatisticData = false;
        }

         /// <summary>
        /// Add a data value (Like a sample).
        /// </summary>
        /// <param name="Value">Double Value.</param>
        /// <param name="Duration">Double Duration in seconds.</param>
        public void AddValue(double Value, double Duration)
        {
            // NaN samples are skipped entirely, adding neither to a bucket nor to _SumDuration.
            if (!double.IsNaN(Value))
            {
                // Bucket key for the value at the configured step; values that round to the same
                // key share one entry.
                int RoundValueStep = StatisticData.GetRoundValueStep(Value, _StatisticStepEnum);
                StatisticDouble dValue;
                // Once a pending window is open, new samples belong to it and the current window's
                // totals stay fixed for output.
                if (!_IsStartedNewStatisticData)
                {
                    if (_DataMap.TryGetValue(RoundValueStep, out dValue))
                    {
                        dValue.Value += Duration;
                    }
                    else
                    {
                        _DataMap.Add(RoundValueStep, new StatisticDouble(Duration));
                    }

                    // Running total of all durations, used later as the denominator when buckets
                    // become percentages.
                    _SumDuration += Duration;
                }
                else
                {
                    if (_NewDataMap.TryGetValue(RoundValueStep, out dValue))
                    {
                        dValue.Value += Duration;
                    }
                    else
                    {
                        _NewDataMap.Add(RoundValueStep, new StatisticDouble(Duration));
                    }

                    _NewSumDuration += Duration;
                }
            }
        }

        /// <summary>
        /// Add a data values (Array Like vector).
        /// </summary>
        /// <param name="Values">Float[] Values.</param>
        /// <param name="DurationPerSample">Double Duration per sample in seconds.</param>
        public void AddValue(float[] Values, double DurationPerSample)
        {         
            // Each non-NaN element counts as one sample lasting DurationPerSample; for example,
            // 200 non-NaN samples at 0.01 s with 50 in one bucket give that bucket 0.5 s of a 2 s
            // total.
            for (int i = 0; i < Values.Length; i++)
            {
                if (!float.IsNaN(Values[i]))
                {
                    // The float is widened to double so bucketing goes through the same
                    // GetRoundValueStep call as the double overloads.
                    int RoundValueStep = StatisticData.GetRoundValueStep((double)Values[i], _StatisticStepEnum);
                    
                    StatisticDouble dValue;
                    if (!_IsStartedNewStatisticData)
                    {
                        if (_DataMap.TryGetValue(RoundValueStep, out dValue))
                        {
                            dValue.Value += DurationPerSample;
                        }
                        else
                        {
                            _DataMap.Add(RoundValueStep, new StatisticDouble(DurationPerSample));
                        }

                        _SumDuration += DurationPerSample;
                    }

                    else
                    {
                        if (_NewDataMap.TryGetValue(RoundValueStep, out dValue))
                        {
                            dValue.Value += DurationPerSample;
                        }
                        else
                        {
                            _NewDataMap.Add(RoundValueStep, new StatisticDouble(DurationPerSample));
                        }

                        _NewSumDuration += DurationPerSample;
                    }
                }
            }
        }

        /// <summary>
        /// Add a data values (Array Like vector).
        /// </summary>
        /// <param name="Values">Double[] Values.</param>
        /// <param name="DurationPerSample">Double Duration per sample in seconds.</param>
        public void AddValue(double[] Values, double DurationPerSample)
        {
            for (int i = 0; i < Values.Length; i++)
            {
                if (!double.IsNaN(Values[i]))
                {
                    int RoundValueStep = StatisticData.GetRoundValueStep(Values[i], _StatisticStepEnum);
                    
                    StatisticDouble dValue;
                    if (!_IsStartedNewStatisticData)
                    {
                        if (_DataMap.TryGetValue(RoundValueStep, out dValue))
                        {
                            dValue.Value += DurationPerSample;
                        }
                        else
                        {
                            _DataMap.Add(RoundValueStep, new StatisticDouble(DurationPerSample));
                        }

                        _SumDuration += DurationPerSample;
                    }

                    else
                    {
                        if (_NewDataMap.TryGetValue(RoundValueStep, out dValue))
                        {
                            dValue.Value += DurationPerSample;
                        }
                        else
                        {
                            _NewDataMap.Add(RoundValueStep, new StatisticDouble(DurationPerSample));
                        }

                        _NewSumDuration += DurationPerSample;
                    }
                }
            }
        }

        /// <summary>
        /// Reset the data in summary.
        /// </summary>
        public void Reset()
        {
            // The current window is cleared completely first; a pending window, if any, is applied
            // afterwards.
            _DataMap.Clear();
            _SumDuration = 0;
            _IsEndTimeStatisticFull = false;
            _IsStartTimeStatisticFull = false;
            _StartTime = 0;
            _EndTime = 0;
            _TwoHoursFromStartTime = 0;
            _TrueStartTime = long.MaxValue;
            _TrueEndTime = long.MinValue;
            _DoFlush = false;

            // Promote the pending window: align its start exactly as the StartTime setter does on
            // a first assignment, then take its true times, buckets and total.
            if (_IsStartedNewStatisticData)
            {
                _StartTime = GetSynchronizeTwoHours(_NewTrueStartTime);
                _TwoHoursFromStartTime = _StartTime + MAX_DURATION_IN_TICKS;
                _EndTime = _TwoHoursFromStartTime;
                if (_StartTime + MAX_GAP_FOR_FIRST_STATISTIC_SIGNAL >= _NewTrueStartTime)
                {
                    _IsStartTimeStatisticFull = true;
                }

                _TrueStartTime = _NewTrueStartTime;
                // _IsEndTimeStatisticFull stays false here, so the promoted window becomes full
                // only after a later EndTime at or past its end.
                _TrueEndTime = _NewTrueEndTime;
                // A new dictionary is filled from the pending map's entries; the next pending
                // window allocates its own map, so the two never share a dictionary.
                _DataMap = new SortedDictionary<int, StatisticDouble>(_NewDataMap);
                _SumDuration = _NewSumDuration;
                _IsStartedNewStatisticData = false;
            }
        }

        /// <summary>
        /// Is Statistic has 2 hours data.
        /// </summary>
        public bool IsStatisticFull
        {
            get
            {
                // A pending window also makes the current one full, since no further samples can
                // reach it.
                return _IsEndTimeStatisticFull || _IsStartedNewStatisticData;
            }
        }

        /// <summary>
        /// Set Or Get the start time stamp of the first value.
        /// </summary>
        public long StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                // First assignment after construction or Reset: align the window, set its end and
                // record the true start.
                if (_StartTime == 0)
                {
                    _StartTime = GetSynchronizeTwoHours(value);
                    _TwoHoursFromStartTime = _StartTime + MAX_DURATION_IN_TICKS;
                    _EndTime = _TwoHoursFromStartTime;
                    // Example: a value of 12:00:40 aligns to 12:00, and 12:01 >= 12:00:40, so the
                    // start counts as complete; a value of 12:05 fails because 12:01 < 12:05.
                    if (_StartTime + MAX_GAP_FOR_FIRST_STATISTIC_SIGNAL >= value)
                    {
                        _IsStartTimeStatisticFull = true;
                    }
                    _TrueStartTime = value;
                }
                else
                {
                    // An earlier timestamp only moves the true start back and never opens a
                    // pending window.
                    if (_TrueStartTime > value)
                    {
                        _TrueStartTime = value;
                        return;
                    }

                    // A timestamp past the window end opens the pending next window with an empty
                    // map. Later calls like this keep the data already collected in that pending
                    // window.
                    if (_TwoHoursFromStartTime < value && !_IsStartedNewStatisticData)
                    {
                        _IsStartedNewStatisticData = true;
                        _NewTrueStartTime = value;
                        _NewDataMap = new SortedDictionary<int, StatisticDouble>();
                        _NewSumDuration = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Get last event end time stap.
        /// </summary>
        public long EndTime
        {
            get
            {
                // Returns the aligned window end set by StartTime, not the last end timestamp
                // passed in.
                return _EndTime;
            }
            set
            {
                // Until a pending window opens, end timestamps apply to the current window; after
                // that each one overwrites the pending window's end, so the last value set wins.
                if (!_IsStartedNewStatisticData)
                {
                    // Reaching the window end marks the window full and takes the value as the
                    // true end.
                    if (value >= _TwoHoursFromStartTime)
                    {
                        _IsEndTimeStatisticFull = true;
                        _TrueEndTime = value;
                    }
                    else
                    {
                        // Before the window end, only a later timestamp moves the true end
                        // forward.
                        if (_TrueEndTime < value)
                        {
                            _TrueEndTime = value;
                        }
                    }
                }
                else
                {
                    _NewTrueEndTime = value;
                }
            }
        }

        /// <summary>
        /// Lets a caller force output of a window that is not yet full; Reset clears it.
        /// </summary>
        public bool DoFlush
        {
            get
            {
                return _DoFlush; 
            }
            set
            {
                _DoFlush = value;
            }
        }

        /// <summary>
        /// Get a binary computed signal that contain all summary data.
        /// </summary>
        /// <returns>Binary Computed Signal.</returns>
        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            // Returns null until the window is full or a flush is requested.
            if (IsStatisticFull || _DoFlush)
            {
                BinaryComputedSignal bComputedSignal = new BinaryComputedSignal();
                StatisticData statData = new StatisticData();
                statData.TrueStartTime = _TrueStartTime;
                statData.TrueEndTime = _TrueEndTime;
                // Buckets go out as percentages of _SumDuration, and the raw total travels
                // alongside in SumDuration.
                statData.DataMap = ConvertMapToPramitiveValuesAndGetPercantage();
                statData.StatisticsValueStepEnum = _StatisticStepEnum;
                statData.SumDuration = _SumDuration;
                statData.ColumnUnits = "Percentage";
                bComputedSignal.Matrix = statData;
                return bComputedSignal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get a Summary computed signal that contain the summary state.
        /// </summary>
        /// <returns>Summary Computed Signal.</returns>
        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            // Same statistic payload as GetBinaryComputedSignal, wrapped in a
            // SummaryComputedSignal whose scalar value is NaN.
            if (IsStatisticFull || _DoFlush)
            {
                SummaryComputedSignal signal = new SummaryComputedSignal(Parameter, double.NaN);
                StatisticData statData = new StatisticData();
                statData.TrueStartTime = _TrueStartTime;
                statData.TrueEndTime = _TrueEndTime;
                statData.DataMap = ConvertMapToPramitiveValuesAndGetPercantage();
                statData.StatisticsValueStepEnum = _StatisticStepEnum;
                statData.SumDuration = _SumDuration;
                statData.ColumnUnits = "Percentage";
                signal.Statistic = statData;
                return signal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get summary computedSignal containt all statistic attributes.
        /// </summary>
        /// <param name="Parameter"> ParameterCode.</param>
        /// <returns> List SummaryComputedSignal.</returns>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get IList BinaryComputedSignals of all harmonics.
        /// </summary>
        /// <param name="Parameter">Harmonic parameter code.</param>
        /// <returns>IList of BinaryComputedSignal.</returns>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException();
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get a status of the summary.
        /// </summary>
        /// <returns>Status.</returns>
        public SummaryStatus Status
        {
            get
            {
                // Ok needs both an on-time start and a reached end; every other combination gives
                // PartialData.
                if (_IsStartTimeStatisticFull && _IsEndTimeStatisticFull)
                {
                    return SummaryStatus.Ok;
                }

                return SummaryStatus.PartialData;
            }
        }

        #region Privates

        /// <summary>
        /// Aligns a tick timestamp to the even hour at or before it. Example: 13:47:20 has an odd
        /// hour, so one hour is subtracted to give 12:47:20, and dropping minutes and seconds gives
        /// 12:00:00; 14:10 gives 14:00.
        /// </summary>
        private long GetSynchronizeTwoHours(long StartTime)
        {
            // new DateTime(ticks) has Kind Unspecified, so the hour comes from the ticks as they
            // are, with no time zone conversion.
            DateTime firstActive = new DateTime(StartTime);
            int hour = firstActive.Hour;
            if (hour % 2 == 1)
            {
                firstActive = firstActive.Subtract(TimeSpan.FromHours(1));
            }

            // Rebuilding the date from year, month, day and hour drops minutes, seconds and
            // sub-second ticks.
            DateTime twoHours = new DateTime(firstActive.Year, firstActive.Month, firstActive.Day, firstActive.Hour, 0, 0);
            long twoHoursTicks = twoHours.Ticks;
            return twoHoursTicks;
        }

        private SortedDictionary<int, StatisticDouble> ConvertMapToPramitiveValuesAndGetPercantage()
        {
            if (_DataMap == null)
            {
                return null;
            }
           
            // A new map is built so the stored durations stay intact for further accumulation.
            SortedDictionary<int, StatisticDouble> primitiveMap = new SortedDictionary<int, StatisticDouble>();
            double newValue;
            foreach (KeyValuePair<int, StatisticDouble> kvp in _DataMap)
            {
                // Example: a 30 s bucket in a 120 s total becomes 30 * 100 / 120 = 25.
                newValue = kvp.Value.Value * 100 / _SumDuration;
                primitiveMap.Add(kvp.Key, new StatisticDouble(newValue));
            }

            return primitiveMap;
        }
        #endregion Privates
    }
}
