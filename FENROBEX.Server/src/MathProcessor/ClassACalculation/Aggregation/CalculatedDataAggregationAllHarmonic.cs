/*
 * Aggregates per-harmonic measurement samples over one or more closed periods and turns them into
 * binary and summary computed signals. Callers supply the overall interval lists and the
 * per-period start and end lists through setters. CloseCalculatedData records each period's
 * duration. The getters use one period index i across _durationList, the inherited
 * _harmonicsDataList and _isAllZeroStateList, and the start and end lists, so these must stay in
 * step. The SummUp overrides drop NaN samples and build min, max and a duration-weighted sum (a
 * sum of squares for RMS). The getters turn that sum into an average by dividing it by a duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation
{
    /// <summary>
    /// Adds per-period durations and time lists to the base all-harmonic data, so results can be
    /// reported per aggregated period as well as over the whole interval.
    /// </summary>
    public class CalculatedDataAggregationAllHarmonic : CalculatedDataAllHarmonic
    {
        /// <summary>
        /// Overall start markers: IsEmpty reads this list, binary and rapid-change signals carry
        /// it, and the all-quantities summary takes its first entry as the start time.
        /// </summary>
        private List<Int64> _startTimeInterval = null;
        /// <summary>
        /// Overall end markers, used like the start markers; the all-quantities summary takes the
        /// last entry as the end time.
        /// </summary>
        private List<Int64> _endTimeInterval = null;
        /// <summary>
        /// Per-period start times indexed like _harmonicsDataList; a period whose start is 0 gets
        /// no signal unless it is flagged all-zero.
        /// </summary>
        private List<Int64> _startTimeList = null;
        /// <summary>
        /// Per-period end times; a 0 entry suppresses that period's signals in the same way as a 0
        /// start.
        /// </summary>
        private List<Int64> _endTimeList = null;
        /// <summary>
        /// Seconds accumulated in each closed period, used as the divisor for per-period averages;
        /// a 0 entry yields 0.0 or NaN averages instead of a division.
        /// </summary>
        private List<double> _durationList = null;
        

        public CalculatedDataAggregationAllHarmonic(int numOfHarmonics, int numberOfGroups, AvgCalculationType avgType)
            : base(numOfHarmonics, numberOfGroups, avgType)
        {
            // Only the duration list is created here; the four time lists stay null until their
            // setters run, so IsEmpty and the getters need them assigned first.
            _durationList = new List<double>();
        }

        public bool IsEmpty
        {
            // Requires StartTimeInterval to have been set, because the field starts null; true
            // when that list holds no entries.
            get { return _startTimeInterval.Count == 0; }
        }

        public List<Int64> StartTimeInterval
        {
            set { _startTimeInterval = value; }
        }

        public List<Int64> EndTimeInterval
        {
            set { _endTimeInterval = value; }
        }

        public List<Int64> StartTimeList
        {
            set { _startTimeList = value; }
        }

        public List<Int64> EndTimeList
        {
            set { _endTimeList = value; }
        }

        public override void CloseCalculatedData()
        {
            // Recorded before the base close runs, so the value taken is the duration as it stood
            // for the period now ending.
            _durationList.Add(_durationInSeconds);
            base.CloseCalculatedData();
        }


        public override List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            // Builds one signal per entry of the current harmonic dictionary, with min, max and
            // the average over the current _durationInSeconds.
            List<BinaryComputedSignal> retVal = new List<BinaryComputedSignal>(_harmonicsData.Count);

            foreach (HarmonicData hd in _harmonicsData.Values)
            {
                BinaryComputedSignal cs = new BinaryComputedSignal();
                cs.AttributeVectors = hd.Vector.ToArray();
                cs.MaxValue = hd.MaxValue;
                cs.MinValue = hd.MinValue;
                // Division by _durationInSeconds gives Infinity or NaN when nothing was summed.
                // For RMS type, the square root of the mean square is taken here.
                double avg = hd.SumValue / _durationInSeconds;
                // Example with Arithmetic, where 2 was held for 1 s and 4 for 3 s: the sum is 14
                // over 4 s, giving 3.5. With RMS the sum of squares is 4 + 48 = 52, 52 / 4 = 13,
                // and the square root is about 3.61.
                cs.SetAvg(_avgType == AvgCalculationType.RMS ? Math.Sqrt(avg) : avg);

                cs.AttributeStartTime = _startTimeInterval;
                cs.AttributeEndTime = _endTimeInterval;

                // Each signal gets its own parameter carrying hd.Harmonic, so signals for
                // different harmonics can be told apart.
                StandardMeasurementParameter parameterWithHarmonic =
                    (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);

                cs.Parameter = parameterWithHarmonic;
                retVal.Add(cs);
            }

            return retVal;
        }


        public override List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            // The capacity is only a presize hint; the list grows as needed.
            List<SummaryComputedSignal> retVal =
                new List<SummaryComputedSignal>(50 * _harmonicsDataList.Count);

            //RapidFluctuation parameter has specific harmonic value according to the group.
            if (parameter.Quantity == QuantityEnum.RapidVoltageChange)
            {
                //Rapid fluctuation calculation does not support aggregation
                Dictionary<StandardMeasurementParameter, SummaryComputedSignal> rapidFlucDictionary =
                    new Dictionary<StandardMeasurementParameter, SummaryComputedSignal>();

                // Walks every period in order and ignores the zero-state flags and per-period
                // times. Every merged signal carries the overall interval lists.
                for (int j = 0; j < _harmonicsDataList.Count; j++)
                {
                    foreach (var hd in _harmonicsDataList[j].Values)
                    {
                        //Add the corresponding harmonic to the parameter.
                        StandardMeasurementParameter parameterWithHarmonic =
                            (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                        //find or create the summary computed signal per parameter
                        SummaryComputedSignal cs;
                        // Merging works only if clones with the same harmonic compare equal as
                        // dictionary keys. When they do, later periods' vectors are appended in
                        // period order, so harmonic 3 with [a,b] in period 0 and [c] in period 1
                        // ends as [a,b,c].
                        if (!rapidFlucDictionary.TryGetValue(parameterWithHarmonic, out cs))
                        {
                            cs = new SummaryComputedSignal(parameterWithHarmonic, _startTimeInterval, _endTimeInterval,
                                hd.Vector.ToArray());
                            rapidFlucDictionary[parameterWithHarmonic] = cs;
                        }
                        else
                        {
                            //add the vector to the computed signal value array.
                            cs.AttributeVectors = cs.AttributeVectors.Concat(hd.Vector.ToArray()).ToArray();
                        }
                    }
                }

                foreach (var rp in rapidFlucDictionary)
                {
                    retVal.Add(rp.Value);
                }
            }
            else
            {
                // Bounded by _startTimeList.Count, so the end list, zero-state flags, harmonic
                // data and durations must each hold at least that many entries.
                for (int i = 0; i < _startTimeList.Count; i++)
                {
                    double valueSum = 0;
                    long startTime = _startTimeList[i];
                    long endTime = _endTimeList[i];

                    // An all-zero period emits exactly one signal valued 0 with the period's own
                    // times, whatever quantity was requested.
                    if (_isAllZeroStateList[i])
                    {
                        //when an aggregated calculation has all zero state is has no hamonics data 
                        //and no max/min/avg values so this siplified version is used
                        //holtage summary report depends on this simplification.  

                        int harmonic = 1;

                        if (parameter.Group == Group.PowerElem6Cycle || parameter.Group == Group.PowerElem6CycleBuffered)
                        {
                            harmonic = 2; //For TotalActivePower group, the parameter harmonic is equal to 2
                        }

                        SummaryComputedSignal csZero = new SummaryComputedSignal(i, (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(harmonic),
                               startTime, endTime, valueSum);
                        retVal.Add(csZero);
                    }
                    else if (startTime != 0 && endTime != 0)
                    {
                        // Reached only when both times are nonzero. A period that is not all-zero
                        // but has either time equal to 0 produces no signal at all.
                        Dictionary<int, HarmonicData> harmonicsData = _harmonicsDataList[i];
                        //Based on the computation quantity type Max,Min or Avg it will take the value differently
                        switch (parameter.Quantity)
                        {
                            // One signal per harmonic holding its minimum; harmonics in AllZeros
                            // mode are left out rather than reported as 0.
                            case QuantityEnum.QMIN:
                                valueSum = 0;
                                foreach (var hd in harmonicsData.Values)
                                {
                                    if (hd.Mode != DataMode.AllZeros)
                                    {
                                        valueSum = hd.MinValue;
                                        StandardMeasurementParameter prm =
                                            (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                                        SummaryComputedSignal cs = new SummaryComputedSignal(i,
                                            prm,
                                            startTime, endTime, valueSum);
                                        retVal.Add(cs);
                                    }
                                }
                                break;
                            // Same as the minimum case but reports MaxValue; AllZeros harmonics
                            // are again omitted.
                            case QuantityEnum.QMAX:
                                valueSum = 0;
                                foreach (var hd in harmonicsData.Values)
                                {
                                    if (hd.Mode != DataMode.AllZeros)
                                    {
                                        valueSum = hd.MaxValue;
                                        StandardMeasurementParameter prm =
                                            (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                                        SummaryComputedSignal cs = new SummaryComputedSignal(i,
                                            prm,
                                            startTime, endTime, valueSum);
                                        retVal.Add(cs);
                                    }
                                }
                                break;
                            // Unlike min and max, every harmonic gets a signal here, valued 0.0
                            // when it is AllZeros or the period's duration is 0. With SumValue 30
                            // over 10 s, Arithmetic gives 3 and RMS gives the square root of 3,
                            // about 1.73.
                            case QuantityEnum.QAVG:
                                valueSum = 0;
                                foreach (var hd in harmonicsData.Values)
                                {
                                    if (hd.Mode != DataMode.AllZeros && _durationList[i] != 0D)
                                    {
                                        switch (_avgType)
                                        {
                                            case AvgCalculationType.Arithmetic:
                                                valueSum = (hd.SumValue / _durationList[i]);
                                                break;

                                            case AvgCalculationType.RMS:
                                                valueSum = (hd.SumValue / _durationList[i]);
                                                valueSum = Math.Sqrt(valueSum);
                                                break;

                                            default:
                                                // Only the two average types are handled; any other
                                                // value aborts the whole call.
                                                throw new NotSupportedException();
                                        }
                                    }
                                    else
                                    {
                                        valueSum = 0.0;
                                    }

                                    StandardMeasurementParameter prm =
                                        (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                                    SummaryComputedSignal cs = new SummaryComputedSignal(i,
                                        prm,
                                        startTime, endTime, valueSum);
                                    retVal.Add(cs);
                                }
                                break;
                            default:
                                // Quantities other than min, max and average abort the call
                                // instead of being skipped.
                                throw new Exception("Not Valid Quantity " + parameter.Quantity);
                        }
                    }
                }
            }

            return retVal;
        }


        public override List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            // Sized for three signals per period; periods with several harmonics simply grow the
            // list.
            List<SummaryComputedSignal> retVal = new List<SummaryComputedSignal>(_harmonicsDataList.Count * 3);

            // Bounded by _harmonicsDataList.Count, unlike the per-harmonic summary, which is
            // bounded by the start list; both lists must be at least this long.
            for (int i = 0; i < _harmonicsDataList.Count; i++)
            {
                var startTime = _startTimeList[i];
                var endTime = _endTimeList[i];

                // An all-zero period yields a max, a min and an average signal, each 0, at
                // harmonic 1 (or 2 for the PowerElem6Cycle groups), with the period's own times.
                if (_isAllZeroStateList[i])
                {
                    //when an aggregated calculation has all zero state is has no hamonics data 
                    //and no max/min/avg values so this siplified version is used
                    //holtage summary report depends on this simplification.  

                    int harmonic = 1;
                    if (parameter.Group == Group.PowerElem6Cycle || parameter.Group == Group.PowerElem6CycleBuffered)
                    {
                        harmonic = 2; //For TotalActivePower group, the parameter harmonic is equal to 2
                    }

                    double valueSum = 0;
                    StandardMeasurementParameter prmMax = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(harmonic);
                    prmMax.Quantity = QuantityEnum.QMAX;
                    SummaryComputedSignal csZeroMax = new SummaryComputedSignal(i, prmMax, startTime, endTime, valueSum);
                    retVal.Add(csZeroMax);

                    StandardMeasurementParameter prmMin = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(harmonic);
                    prmMin.Quantity = QuantityEnum.QMIN;
                    SummaryComputedSignal csZeroMin = new SummaryComputedSignal(i, prmMin, startTime, endTime, valueSum);
                    retVal.Add(csZeroMin);

                    StandardMeasurementParameter prmAvg = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(harmonic);
                    prmAvg.Quantity = QuantityEnum.QAVG;
                    SummaryComputedSignal csZeroAvg = new SummaryComputedSignal(i, prmAvg, startTime, endTime, valueSum);
                    retVal.Add(csZeroAvg);
                }
                else if (startTime != 0 && endTime != 0)
                {
                    Dictionary<int, HarmonicData> harmonicsData = _harmonicsDataList[i];
                    // Replaces the period times with the first overall start and the last overall
                    // end. Every non-zero period therefore reports the same span, and both
                    // interval lists must be non-empty.
                    startTime = _startTimeInterval[0];
                    endTime = _endTimeInterval[_endTimeInterval.Count - 1];

                    foreach (var hd in harmonicsData.Values)
                    {
                        // AllZeros harmonics produce no signals here, unlike the average case of
                        // the per-harmonic summary.
                        if (hd.Mode != DataMode.AllZeros)
                        {
                            double valueSum = hd.MaxValue;
                            StandardMeasurementParameter prmMax = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                            prmMax.Quantity = QuantityEnum.QMAX;
                            SummaryComputedSignal csMax = new SummaryComputedSignal(i, prmMax, startTime, endTime, valueSum);
                            retVal.Add(csMax);

                            valueSum = hd.MinValue;
                            StandardMeasurementParameter prmMin = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                            prmMin.Quantity = QuantityEnum.QMIN;
                            SummaryComputedSignal csMin = new SummaryComputedSignal(i, prmMin, startTime, endTime, valueSum);
                            retVal.Add(csMin);

                            StandardMeasurementParameter prmAvg = (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(hd.Harmonic);
                            prmAvg.Quantity = QuantityEnum.QAVG;
                            valueSum = Double.NaN; //needed to return XXX in interruption report.  
                            // With zero duration the average stays NaN, not the 0.0 the
                            // per-harmonic summary uses. Otherwise it is computed exactly as
                            // there.
                            if (_durationList[i] != 0D)
                            {
                                switch (_avgType)
                                {
                                    case AvgCalculationType.Arithmetic:
                                        valueSum = (hd.SumValue / _durationList[i]);
                                        break;

                                    case AvgCalculationType.RMS:
                                        valueSum = (hd.SumValue / _durationList[i]);
                                        valueSum = Math.Sqrt(valueSum);
                                        break;

                                    default:
                                        throw new NotSupportedException();
                                }
                            }

                            SummaryComputedSignal csAvg = new SummaryComputedSignal(i, prmAvg, startTime, endTime, valueSum);
                            retVal.Add(csAvg);
                        }
                    }
                }
            }

            return retVal;
        }


        public void Clear()
        {
            // Empties only the current harmonic dictionary. Durations, time lists and per-period
            // data are kept.
            _harmonicsData.Clear();
        }

        public override void Reset()
        {
            // Starts a fresh duration list before the base reset; the four time lists are left as
            // they are.
            _durationList = new List<double>();
            base.Reset();
        }

        protected override void SummUpAvarageArithmetic(HarmonicData harmonicData, double value,double duration)
        {
            // A NaN value or duration is dropped before reaching the base, so it cannot turn the
            // running sum into NaN.
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                base.SummUpAvarageArithmetic(harmonicData, value, duration);
            }
        }
        protected override void SummUpAvarageRMS(HarmonicData harmonicData, double value,double duration)
        {
            // Same NaN filter as the arithmetic path, applied before the base RMS accumulation.
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                base.SummUpAvarageRMS(harmonicData, value, duration);
            }
        }
        protected override void SummUpMinMaxAndAvgArithmetic(HarmonicData harmonicData, double value,double duration)
        {
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                // Zero accumulated duration marks the first sample of the period, which seeds both
                // extremes. For samples 3, 5, 1: after 3, min and max are 3; 5 raises max to 5; 1
                // lowers min to 1.
                if (_durationInSeconds != 0D)
                {
                    if (harmonicData.MaxValue < value)
                    {
                        harmonicData.MaxValue = value;
                    }
                    if (harmonicData.MinValue > value)
                    {
                        harmonicData.MinValue = value;
                    }
                }
                else
                {
                    harmonicData.MaxValue = value;
                    harmonicData.MinValue = value;
                }

                // Weighted by duration, so dividing by the total seconds later gives the
                // time-weighted mean.
                harmonicData.SumValue += (value * duration);
            }
        }

        protected override void SummUpMinMaxAndAvgRMS(HarmonicData harmonicData, double value,double duration)
        {
            if (!double.IsNaN(value)&& !double.IsNaN(duration))
            {
                // Same seeding rule as the arithmetic path. Min and max track the raw value, not
                // its square.
                if (_durationInSeconds != 0D)
                {
                    if (harmonicData.MaxValue < value)
                    {
                        harmonicData.MaxValue = value;
                    }
                    if (harmonicData.MinValue > value)
                    {
                        harmonicData.MinValue = value;
                    }
                }
                else
                {
                    harmonicData.MaxValue = value;
                    harmonicData.MinValue = value;
                }

                // Accumulates the square weighted by duration; a value of 2 held for 0.5 s adds 2.
                // The square root is taken only when the average is read.
                harmonicData.SumValue += (value * value * duration);
            }
        }
    }
}
