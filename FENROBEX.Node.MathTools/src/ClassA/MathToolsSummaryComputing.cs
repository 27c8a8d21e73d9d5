/*
 * Accumulates a stream of timed samples into summary statistics for one measured parameter and
 * returns them as computed signals. AddAttribute turns on the stored value list, min/max tracking
 * and the duration-weighted average, and picks the one routine that SummUp calls for each sample,
 * with the average either arithmetic or RMS. Callers set DurationInSeconds and then ask
 * GetSummaryComputedSignal, GetSummaryComputedSignalAllAttributes or GetBinaryComputedSignal for
 * results. Reset starts a new period. SummaryDataAggregation reuses the same accumulation, but it
 * sums its own duration from the samples and records the start and end timestamp of each added
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA {
    /// <summary>
    /// Holds the state that every summing routine shares. Max starts at double.MinValue and min at
    /// double.MaxValue; these sentinels mean that no sample has arrived yet.
    /// </summary>
    public class SummaryDataClassA : ISummaryData {
        protected List<double> _Data;

        /// <summary>
        /// Running sum of Value*Duration, or of Value*Value*Duration for RMS, which is divided by a
        /// duration to give the average.
        /// </summary>
        protected double _SumTimesDuration;
        protected double _MaxValue;
        protected double _MinValue;

        protected int _Counter;

        /// <summary>
        /// Mode and Status are set back to their defaults only by Reset and Clear here; callers
        /// read and write them through the properties.
        /// </summary>
        public enum SummaryMode {
            StandardData = 0,
            AllNaNs = 1,
            AllZeros = 2,
            AllOnes = 3
        }

        protected SummaryMode _Mode;
        protected SummaryStatus _Status;

        /// <summary>
        /// Divisor of the average in this class. It is set only through DurationInSeconds, never by
        /// SummUp, and Reset leaves it unchanged.
        /// </summary>
        private double _DurationInSeconds;

        protected bool _DoVctor;
        protected bool _DoMinMax;
        protected bool _DoAvg;
        protected AvgCalculationType _AvgType;

        public SummaryDataClassA(AvgCalculationType AvgType) {
            _AvgType = AvgType;
            Reset();
        }

        /// <summary>
        /// Flags add up: each call keeps what earlier calls enabled, and the routine is then chosen
        /// again from the whole flag set. For example, Base and then Avg with Arithmetic ends on
        /// SummUpVectorsAndAvgArithmetic. An attribute not listed here changes no flag, and no
        /// routine is assigned for SummUp until at least one flag is on.
        /// </summary>
        public void AddAttribute(CodesAttribute Attribute) {
            switch (Attribute) {
                case CodesAttribute.Base:

                    _DoVctor = true;
                    // Keeps the list already collected when Base is added a second time.
                    if (_Data == null) {
                        _Data = new List<double>(300);
                    }
                    break;

                case CodesAttribute.Min:
                case CodesAttribute.Max:

                    _DoMinMax = true;
                    break;

                case CodesAttribute.Avg:

                    _DoAvg = true;
                    break;

                case CodesAttribute.MinMaxAvg:
                    _DoMinMax = true;
                    _DoAvg = true;
                    break;
            }

            // Each flag combination matches at most one branch, so at most one of these
            // assignments takes effect. The three combinations without averaging are chosen here,
            // whatever the average type.
            if (_DoVctor && !_DoMinMax && !_DoAvg) {
                DelgateSummUp = new delegate_SummUp(SummUpVectors);
            } if (!_DoVctor && _DoMinMax && !_DoAvg) {
                DelgateSummUp = new delegate_SummUp(SummUpMinMax);
            } if (_DoVctor && _DoMinMax && !_DoAvg) {
                DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);
            }

            // This switch runs even when averaging is off; no branch then matches and the earlier
            // choice stands. An average type other than Arithmetic or RMS throws here, after the
            // flags were already set.
            switch (_AvgType) {
                case AvgCalculationType.Arithmetic: {
                        if (!_DoVctor && !_DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpAvarageArithmetic);
                        } if (_DoVctor && !_DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                        } if (!_DoVctor && _DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);
                        } if (_DoVctor && _DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);
                            break;
                        }
                        break;
                    }

                case AvgCalculationType.RMS: {
                        if (!_DoVctor && !_DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpAvarageRMS);
                        } if (_DoVctor && !_DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgRMS);
                        } if (!_DoVctor && _DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMS);
                        } if (_DoVctor && _DoMinMax && _DoAvg) {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMS);
                            break;
                        }
                        break;
                    }

                default: { throw new NotSupportedException(); }
            }
        }

        private delegate void delegate_SummUp(double Value, double Duration);

        /// <summary>
        /// Routine chosen by AddAttribute; SummUp forwards every sample to it.
        /// </summary>
        private delegate_SummUp DelgateSummUp;

        /// <summary>
        /// Value is the sample and Duration is its weight in the average. The vector and min/max
        /// routines ignore Duration.
        /// </summary>
        public void SummUp(double Value, double Duration) {
            DelgateSummUp(Value, Duration);
        }

        protected void SummUpVectors(double Value, double Duration) {
            _Data.Add(Value);
        }

        protected void SummUpMinMax(double Value, double Duration) {
            // The NaN check lets tracking resume after GetSummaryComputedSignal has turned an
            // untouched sentinel into NaN. A NaN Value fails both comparisons and is skipped
            // unless the stored bound is already NaN.
            if (_MaxValue < Value || double.IsNaN(_MaxValue)) {
                _MaxValue = Value;
            }

            if (_MinValue > Value || double.IsNaN(_MinValue)) {
                _MinValue = Value;
            }
        }

        /// <summary>
        /// Virtual so the aggregation subclass can also count duration. The combined routines call
        /// it, so they reach the override too.
        /// </summary>
        protected virtual void SummUpAvarageArithmetic(double Value, double Duration) {
            _SumTimesDuration += Value * Duration;
        }

        protected virtual void SummUpAvarageRMS(double Value, double Duration) {
            // Example: a value of 3 held for 2 s adds 18.
            _SumTimesDuration += (Value * Value) * Duration;
        }

        protected void SummUpVectorsAndMinMax(double Value, double Duration) {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
        }

        protected void SummUpVectorsAndAvgArithmetic(double Value, double Duration) {
            SummUpVectors(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        protected void SummUpVectorsAndAvgRMS(double Value, double Duration) {
            SummUpVectors(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        protected void SummUpMinMaxAndAvgArithmetic(double Value, double Duration) {
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }
        protected void SummUpMinMaxAndAvgRMS(double Value, double Duration) {
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgArithmetic(double Value, double Duration) {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMS(double Value, double Duration) {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        #region ISummaryData Members

        /// <summary>
        /// Empties _Data when a Vector attribute was added, and sets it to null otherwise;
        /// the attribute flags and the chosen delegate are kept.
        /// </summary>
        public void Reset() {
            // These sentinels are replaced by any ordinary first sample, because every such value
            // compares above double.MinValue and below double.MaxValue.
            _MaxValue = double.MinValue;
            _MinValue = double.MaxValue;

            _Data = _DoVctor ? new List<double>(300) : null;

            _SumTimesDuration = 0;
            _Counter = 0;
            _Mode = SummaryMode.StandardData;
            _Status = SummaryStatus.Ok;
        }

        /// <summary>
        /// Passes the raw fields on. If no sample arrived and GetSummaryComputedSignal was not
        /// called first, Min and Max still hold the sentinels. Data supplies a new array of the
        /// stored values.
        /// </summary>
        public virtual BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter) {
            return new BinaryComputedSignal() { AttributeVectors = Data, MaxValue = _MaxValue, MinValue = _MinValue, SumTimesDuration = _SumTimesDuration };
        }

        public virtual SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter) {
            // The sentinels are overwritten with NaN in the fields themselves, so Max, Min and
            // GetBinaryComputedSignal also see NaN afterwards.
            if (_MinValue == double.MaxValue) {
                _MinValue = double.NaN;
            }

            if (_MaxValue == double.MinValue) {
                _MaxValue = double.NaN;
            }

            double value = double.NaN;

            switch (Parameter.ParameterAttribute) {
                case CodesAttribute.Min:
                    value = _MinValue;
                    break;
                case CodesAttribute.Max:
                    value = _MaxValue;
                    break;
                // Averages over the DurationInSeconds set by the caller; a zero duration gives
                // NaN. Example: 2 for 1 s and 4 for 3 s with duration 4 gives 14/4 = 3.5. RMS sums
                // 4 + 48 = 52, then 52/4 = 13 and sqrt gives about 3.61.
                case CodesAttribute.Avg: {
                        if (_DurationInSeconds != 0) {
                            switch (_AvgType) {
                                case AvgCalculationType.Arithmetic: {
                                        value = _SumTimesDuration / _DurationInSeconds;
                                        break;
                                    }
                                case AvgCalculationType.RMS: {
                                        value = _SumTimesDuration / _DurationInSeconds;
                                        value = Math.Sqrt(value);
                                        break;
                                    }
                                default: { throw new NotSupportedException(); }
                            }

                            // A result equal to a min/max sentinel is reported as NaN.
                            if (value == double.MaxValue || value == double.MinValue) {
                                value = double.NaN;
                            }
                        } else {
                            value = double.NaN;
                        }
                        break;
                    }

                // Only Min, Max and Avg are accepted; any other attribute throws.
                default:
                    throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
            }

            SummaryComputedSignal Signal = new SummaryComputedSignal(Parameter, value);

            return Signal;
        }

        /// <summary>
        /// Returns three signals in the order Max, Min, Avg, whichever attributes were enabled.
        /// Each is built on a clone of Parameter with its attribute set accordingly.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter) {
            if (_MinValue == double.MaxValue) {
                _MinValue = double.NaN;
            }

            if (_MaxValue == double.MinValue) {
                _MaxValue = double.NaN;
            }

            List<SummaryComputedSignal> Result = new List<SummaryComputedSignal>(3);

            ParameterCode Max = ((ParameterCode)Parameter.Clone());
            Max.ParameterAttribute = CodesAttribute.Max;
            SummaryComputedSignal SignalMax = new SummaryComputedSignal(Max, _MaxValue);

            Result.Add(SignalMax);

            ParameterCode Min = ((ParameterCode)Parameter.Clone());
            Min.ParameterAttribute = CodesAttribute.Min;
            SummaryComputedSignal SignalMin = new SummaryComputedSignal(Min, _MinValue);

            Result.Add(SignalMin);

            ParameterCode Avg = ((ParameterCode)Parameter.Clone());
            Avg.ParameterAttribute = CodesAttribute.Avg;

            double value = double.NaN;
            // Gives the same average as GetSummaryComputedSignal and NaN when DurationInSeconds is
            // zero, but a result equal to a sentinel is not turned into NaN here.
            if (DurationInSeconds != 0) {
                switch (_AvgType) {
                    case AvgCalculationType.Arithmetic: {
                            value = _SumTimesDuration / _DurationInSeconds;
                            break;
                        }
                    case AvgCalculationType.RMS: {
                            value = _SumTimesDuration / _DurationInSeconds;
                            value = Math.Sqrt(value);
                            break;
                        }
                    default: { throw new NotSupportedException(); }
                }
            }

            SummaryComputedSignal SignalAvg = new SummaryComputedSignal(Avg, value);
            Result.Add(SignalAvg);

            return Result;
        }

        /// <summary>
        /// Both harmonic queries throw on every call in this class.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter) {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter) {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
        }

        public double SumTimesDuration {
            get { return _SumTimesDuration; }
        }

        public double Max {
            get { return _MaxValue; }
        }

        public double Min {
            get { return _MinValue; }
        }

        /// <summary>
        /// Builds a new array on each read. It is empty, never null, when no Base attribute was
        /// added.
        /// </summary>
        public double[] Data {
            get {
                return _Data == null ? new double[0] : _Data.ToArray();
            }
        }

        public SummaryMode Mode {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public SummaryStatus Status {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// Must be set before an average is requested, because it is the divisor in both Avg paths
        /// of the base class.
        /// </summary>
        public double DurationInSeconds {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        #endregion
    }

    /// <summary>
    /// Aggregates several intervals. The average is divided by _Duration, summed from the Duration
    /// of each averaged sample, instead of by DurationInSeconds. The timestamp lists record each
    /// interval added.
    /// </summary>
    public class SummaryDataAggregation : SummaryDataClassA {
        /// <summary>
        /// Parallel lists filled together by AddStartAndEndTimeStamp, so index i in each list
        /// belongs to the same interval.
        /// </summary>
        private List<long> _StartTimeInterval;
        private List<long> _EndTimeInterval;
        /// <summary>
        /// Grows only in the averaging overrides, so it stays zero when Avg was never enabled.
        /// </summary>
        private double _Duration;

        public SummaryDataAggregation(AvgCalculationType AvgType)
            : base(AvgType) {
            _StartTimeInterval = new List<long>();
            _EndTimeInterval = new List<long>();
        }

        /// <summary>
        /// Counts the duration before passing the sample on, so the weighted sum and _Duration
        /// always cover the same samples.
        /// </summary>
        protected override void SummUpAvarageArithmetic(double Value, double Duration) {
            _Duration += Duration;
            base.SummUpAvarageArithmetic(Value, Duration);
        }

        protected override void SummUpAvarageRMS(double Value, double Duration) {
            _Duration += Duration;
            base.SummUpAvarageRMS(Value, Duration);
        }

        public void AddStartAndEndTimeStamp(long StartTime, long EndTime) {
            _StartTimeInterval.Add(StartTime);
            _EndTimeInterval.Add(EndTime);
        }

        public override BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter) {
            BinaryComputedSignal signal = new BinaryComputedSignal();
            signal.AttributeVectors = Data;

            signal.MaxValue = _MaxValue;
            signal.MinValue = _MinValue;

            // With no accumulated duration the average is NaN. For RMS the square root of the
            // mean square is taken, as in GetSummaryComputedSignal.
            double avg = double.NaN;
            if (_Duration != 0) {
                avg = _SumTimesDuration / _Duration;
                if (_AvgType == AvgCalculationType.RMS) {
                    avg = Math.Sqrt(avg);
                }
            }
            signal.SetAvg(avg);

            signal.AttributeStartTime = _StartTimeInterval;
            signal.AttributeEndTime = _EndTimeInterval;

            return signal;
        }

        /// <summary>
        /// With no interval recorded, the signal carries start 0, end 0 and value 0, and the
        /// attribute is not checked. Otherwise start is the first recorded start and end is the
        /// last recorded end, in order of addition.
        /// </summary>
        public override SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter) {
            long start = 0;
            long end = 0;

            double value = 0;

            if (_MinValue == double.MaxValue) {
                _MinValue = double.NaN;
            }

            if (_MaxValue == double.MinValue) {
                _MaxValue = double.NaN;
            }

            if (_StartTimeInterval.Count > 0) {
                start = _StartTimeInterval[0];
                end = _EndTimeInterval[_EndTimeInterval.Count - 1];
                value = double.NaN;
                switch (Parameter.ParameterAttribute) {
                    case CodesAttribute.Min:
                        value = _MinValue;
                        break;
                    case CodesAttribute.Max:
                        value = _MaxValue;
                        break;
                    case CodesAttribute.Avg: {
                            // Divides by the accumulated _Duration, so the average is weighted
                            // over all added intervals.
                            switch (_AvgType) {
                                case AvgCalculationType.Arithmetic: {
                                        value = _SumTimesDuration / _Duration;
                                        break;
                                    }
                                case AvgCalculationType.RMS: {
                                        value = _SumTimesDuration / _Duration;
                                        value = Math.Sqrt(value);
                                        break;
                                    }
                                default: { throw new NotSupportedException(); }
                            }
                            break;
                        }

                    default:
                        throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
                }
            }


            SummaryComputedSignal Signal = new SummaryComputedSignal(Parameter, start, end, value);

            return Signal;

        }

        /// <summary>
        /// Starts a new aggregation but leaves min and max as they are; the Reset overloads restore
        /// those.
        /// </summary>
        public void Clear() {
            _StartTimeInterval.Clear();
            _EndTimeInterval.Clear();
            _Duration = 0;
            _SumTimesDuration = 0;

            if (_Data != null) {
                _Data.Clear();
            }

            _Mode = SummaryMode.StandardData;
            _Status = SummaryStatus.Ok;
        }

        /// <summary>
        /// Restores the sentinel for Min or Max alone; any other attribute is ignored.
        /// </summary>
        public void Reset(CodesAttribute Attribute) {
            switch (Attribute) {
                case CodesAttribute.Min: {
                        _MinValue = double.MaxValue;
                        break;
                    }
                case CodesAttribute.Max: {
                        _MaxValue = double.MinValue;
                        break;
                    }
                default: { break; }
            }
        }

        /// <summary>
        /// Hides the base Reset. Through a SummaryDataAggregation reference only min and max are
        /// restored, while a call through a SummaryDataClassA reference runs the base Reset.
        /// </summary>
        public void Reset() {
            _MinValue = double.MaxValue;
            _MaxValue = double.MinValue;
        }

        /// <summary>
        /// True until a timestamp pair is added, however many samples were summed.
        /// </summary>
        public bool IsEmpty {
            get {
                return _StartTimeInterval.Count == 0;
            }
        }


    }
}
