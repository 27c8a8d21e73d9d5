/*
 * Aggregates per-harmonic statistics over several recorded intervals and reports them with a time
 * span. It keeps its own interval timestamps and total duration, and uses that total instead of
 * the inherited DurationInSeconds. Callers feed samples through the inherited SummUp and record
 * each interval with AddStartAndEndTimeStamp. The getters then divide the accumulated weighted
 * sums by the recorded total. They stamp every result with the span from the first start to the
 * last end. Clear empties the collected data for the next round while keeping the attribute setup,
 * and IsEmpty tells whether any interval has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class SummaryDataHarmonicAggregation : SummaryDataHarmonicClassA
    {
        /// <summary>
        /// Start time of each recorded interval, in call order; index 0 gives the start of the
        /// whole span.
        /// </summary>
        private List<long> _StartTimeInterval;
        /// <summary>
        /// End time of each recorded interval; the last entry gives the end of the span, so
        /// intervals are expected to arrive in time order.
        /// </summary>
        private List<long> _EndTimeInterval;
        /// <summary>
        /// Sum of the durations passed to AddStartAndEndTimeStamp; the getters here divide by this
        /// value, not by the inherited DurationInSeconds.
        /// </summary>
        private double _Duration;

        public SummaryDataHarmonicAggregation(AvgCalculationType AvgType)
            : base(AvgType)
        {
            _StartTimeInterval = new List<long>();
            _EndTimeInterval = new List<long>();
        }

        /// <summary>
        /// The delegate picked in AddAttribute binds to this virtual method, so this override is
        /// the one called. Accumulation stays as in the base class: each harmonic gains value times
        /// duration.
        /// </summary>
        protected override void SummUpAvarageArithmetic(List<double> Value, double Duration)
        {
            base.SummUpAvarageArithmetic(Value, Duration);
                     
        }

        /// <summary>
        /// Reached the same way as the arithmetic override; each harmonic gains value squared times
        /// duration.
        /// </summary>
        protected override void SummUpAvarageRMS(List<double> Value, double Duration)
        {
            base.SummUpAvarageRMS(Value, Duration);

        }

        /// <summary>
        /// Records one interval's bounds and adds its duration to the divisor. The sums are
        /// weighted by the durations given to SummUp, so the result is a time-weighted mean only
        /// when both sets of durations match. Example: intervals of 1 s and 3 s give _Duration 4.
        /// </summary>
        public void AddStartAndEndTimeStamp(long StartTime, long EndTime, double Duration)
        {
            _StartTimeInterval.Add(StartTime);
            _EndTimeInterval.Add(EndTime);
            _Duration += Duration;
        }

        public override List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            // One signal per harmonic that has a raw vector. Each key is also looked up in
            // _MaxValue, _MinValue and, when a duration was recorded, _SumTimesDuration. Vectors,
            // min/max and the average must therefore all be summed, or a KeyNotFoundException is
            // thrown.
            List<BinaryComputedSignal> returnList = new List<BinaryComputedSignal>(_Data.Count);

            foreach (var harmonic in _Data.Keys)
            {
                BinaryComputedSignal BinCompSignalVector = new BinaryComputedSignal();
                BinCompSignalVector.AttributeVectors = _Data[harmonic].ToArray();
                BinCompSignalVector.MaxValue = _MaxValue[harmonic];
                BinCompSignalVector.MinValue = _MinValue[harmonic];
                // With no recorded duration the average is NaN. For RMS the square root of the
                // mean square is taken, as in the summary methods.
                double valueAvg = double.NaN;
                if (_Duration != 0.0)
                {
                    // Example: samples 2 for 1 s and 4 for 3 s give an arithmetic sum of 14; 14 /
                    // 4 = 3.5. For RMS the sum is 4 + 48 = 52; 52 / 4 = 13, and the root is about
                    // 3.61.
                    valueAvg = _SumTimesDuration[harmonic] / _Duration;
                    if (_AvgType == AvgCalculationType.RMS)
                        valueAvg = Math.Sqrt(valueAvg);
                }
                BinCompSignalVector.SetAvg(valueAvg);
                // The same list instances are handed to every signal, so later
                // AddStartAndEndTimeStamp or Clear calls change the times these signals hold.
                BinCompSignalVector.AttributeStartTime = _StartTimeInterval;
                BinCompSignalVector.AttributeEndTime = _EndTimeInterval;

                SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                signalCode.SingleHarmonicNumber = harmonic;

                returnList.Add((BinaryComputedSignal)BinCompSignalVector);
            }
            return returnList;
        }

        public override List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            List<SummaryComputedSignal> returnList = new List<SummaryComputedSignal>(50);
            long StartTime = 0;
            long EndTime = 0;
            // With no recorded interval the result is empty and the attribute is never checked, so
            // an unsupported attribute only throws once an interval exists.
            if (_StartTimeInterval.Count > 0)
            {
                // The span runs from the first start to the last end; intervals (100,200) and
                // (200,300) give 100 to 300.
                StartTime = (long)_StartTimeInterval[0];
                EndTime = (long)_EndTimeInterval[_EndTimeInterval.Count - 1];
                if (Parameter.ParameterAttribute == CodesAttribute.Min)

                {
                    double valueMin = double.NaN;
                    foreach (var harmonic in _MinValue.Keys)
                    {
                        // Harmonics that never saw a non-zero, non-NaN value are still AllZeros
                        // and are left out of the result.
                        if (_Mode[harmonic]!=SummaryMode.AllZeros)
                        {
                            // A minimum still equal to double.MaxValue is reported as NaN; the Max
                            // branch does the same for double.MinValue.
                            if (_MinValue[harmonic] == double.MaxValue)
                                valueMin = double.NaN;
                            else
                                valueMin = _MinValue[harmonic];

                            SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                            signalCode.SingleHarmonicNumber = harmonic;

                            SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, StartTime, EndTime, valueMin);
                            returnList.Add(aComputedSignal);
                        }
                    }
                }
                else if (Parameter.ParameterAttribute == CodesAttribute.Max)
                {
                    double valueMax = double.NaN;
                    foreach (var harmonic in _MaxValue.Keys)
                    {
                        if (_Mode[harmonic] != SummaryMode.AllZeros)
                        {
                            if (_MaxValue[harmonic] == double.MinValue)
                                valueMax = double.NaN;
                            else
                                valueMax = _MaxValue[harmonic];
                            

                            SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                            signalCode.SingleHarmonicNumber = harmonic;

                            SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, StartTime, EndTime, valueMax);
                            returnList.Add(aComputedSignal);
                        }
                    }
                }
                else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
                {
                    double valueAvg = double.NaN;
                    foreach (var harmonic in _SumTimesDuration.Keys)
                    {
                        if (_Mode[harmonic] != SummaryMode.AllZeros)
                        {
                            // A zero total duration gives NaN instead of dividing by zero.
                            if (_Duration != 0.0)
                            {
                                switch (_AvgType)
                                {
                                    case AvgCalculationType.Arithmetic:
                                        valueAvg = _SumTimesDuration[harmonic] / (double)_Duration;
                                        break;
                                    case AvgCalculationType.RMS:
                                        valueAvg = _SumTimesDuration[harmonic] / (double)_Duration;
                                        valueAvg = Math.Sqrt(valueAvg);
                                        break;
                                    default:
                                        throw new NotSupportedException();
                                }
                            }
                            else
                                valueAvg = double.NaN;

                            SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                            signalCode.SingleHarmonicNumber = harmonic;

                            SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, StartTime, EndTime, valueAvg);
                            returnList.Add(aComputedSignal);
                        }
                    }
                }
                else
                    throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute);
            }
            return returnList;
        }

        public override List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            // Three signals are added per harmonic, in the order Max, Min, Avg; the capacity is
            // only the starting size.
            List<SummaryComputedSignal> returnList = new List<SummaryComputedSignal>(3);
            long StartTime = 0;
            long EndTime = 0;
            if (_StartTimeInterval.Count > 0)
            {
                StartTime = (long)_StartTimeInterval[0];
                EndTime = (long)_EndTimeInterval[_EndTimeInterval.Count - 1];

                // Iterates the harmonics that have min/max entries, so min/max summing must be
                // configured. When a duration was recorded, each of these harmonics also needs a
                // sum entry.
                foreach (var harmonic in _MinValue.Keys)
                {
                    if (_Mode[harmonic] != SummaryMode.AllZeros)
                    {
                        double valueMax = double.NaN;
                        if (_MaxValue[harmonic] != double.MinValue)
                            valueMax = _MaxValue[harmonic];
                        
                        SingleHarmonicCode signalCodeMax = (SingleHarmonicCode)Parameter.Clone();
                        signalCodeMax.ParameterAttribute = CodesAttribute.Max;
                        signalCodeMax.SingleHarmonicNumber = harmonic;

                        SummaryComputedSignal computedSignalMax = new SummaryComputedSignal(signalCodeMax, StartTime, EndTime, valueMax);
                        returnList.Add(computedSignalMax);


                        double valueMin = double.NaN;
                        if (_MinValue[harmonic] != double.MaxValue)
                            valueMin = _MinValue[harmonic];
                        
                        SingleHarmonicCode signalCodeMin = (SingleHarmonicCode)Parameter.Clone();
                        signalCodeMin.ParameterAttribute = CodesAttribute.Min;
                        signalCodeMin.SingleHarmonicNumber = harmonic;

                        SummaryComputedSignal computedSignalMin = new SummaryComputedSignal(signalCodeMin, StartTime, EndTime, valueMin);
                        returnList.Add(computedSignalMin);

                        SingleHarmonicCode signalCodeAvg = (SingleHarmonicCode)Parameter.Clone();
                        signalCodeAvg.ParameterAttribute = CodesAttribute.Avg;
                        signalCodeAvg.SingleHarmonicNumber = harmonic;

                        // Unlike min and max, this average is not compared with the extreme
                        // values; it is NaN only when no duration was recorded.
                        double valueAvg = double.NaN;
                        if (_Duration != 0.0)
                        {
                            switch (_AvgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                    valueAvg = _SumTimesDuration[harmonic] / (double)_Duration;
                                    break;
                                case AvgCalculationType.RMS:
                                    valueAvg = _SumTimesDuration[harmonic] / (double)_Duration;
                                    valueAvg = Math.Sqrt(valueAvg);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }
                        }

                        SummaryComputedSignal aComputedSignalAvg = new SummaryComputedSignal(signalCodeAvg, StartTime, EndTime, valueAvg);
                        returnList.Add(aComputedSignalAvg);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Empties accumulated data and intervals for a new aggregation round. Unlike Reset, _Mode
        /// is kept, so a harmonic marked StandardData earlier stays reported once new data arrives.
        /// SummUp also does not reseed _Mode, because it is not empty. The attribute flags and the
        /// chosen delegate stay as they were.
        /// </summary>
        public void Clear()
        {
            _MaxValue.Clear();
            _MinValue.Clear();
            _StartTimeInterval.Clear();
            _EndTimeInterval.Clear();
            _SumTimesDuration.Clear();
            _Data.Clear();
            _Duration = 0.0;
        }

        public bool IsEmpty
        {
            // Emptiness depends only on recorded intervals; samples summed without a timestamp do
            // not count.
            get { return _StartTimeInterval.Count == 0; }
        }
    }
}
