/*
 * Accumulates one harmonic's measured values into per-interval statistics and turns them into
 * binary and summary computed signals. AddQuantity records which quantities are wanted and, from
 * those flags and the average type, binds two summing delegates: one for normal harmonics and one
 * for harmonic 0. SummUp or SummUpZeroHarmonic feeds each sample through the bound delegate and
 * adds its duration. Passing doCloseSummary, or calling CloseCalculatedData, appends the open
 * interval's totals to parallel history lists and clears the totals. GetBinaryComputedSignal reads
 * the per-cycle vector and the open interval, while GetSummaryComputedSignal reads one entry per
 * closed interval.
 */
namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using ComputedSignals;
    using Enums;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.Data.Measurements;

    public class CalculatedDataHarmonic : ICalculatedData
    {
        #region Fields

        /// <summary>
        /// Length the per-cycle vector is padded to in GetBinaryComputedSignal, and the initial
        /// capacity when the vector is first created.
        /// </summary>
        protected int _numberOfCycles;

        /// <summary>
        /// Per-cycle values, created on the first vector sample. Only Reset sets it back to null,
        /// so values keep piling up across closed intervals.
        /// </summary>
        protected List<double> _data;

        /// <summary>
        /// Running sum of value*duration (arithmetic) or value*value*duration (RMS) for the open
        /// interval; reports later divide it by the duration.
        /// </summary>
        protected double _sumTimesDuration;

        /// <summary>
        /// Extremes of the open interval, seeded by its first sample while the accumulated duration
        /// is still zero.
        /// </summary>
        protected double _maxValue;

        protected double _minValue;

        protected int _counter;

        /// <summary>
        /// Duration accumulated in the open interval; zero also tells the min/max code that no
        /// sample has been counted yet.
        /// </summary>
        protected double _durationInSeconds;

        /// <summary>
        /// AllZeros until a non-zero sample arrives in the open interval, then StandardData until
        /// the interval is closed.
        /// </summary>
        protected DataMode _mode;

        protected CalculatedStatus _status;

        protected AvgCalculationType _avgType;

        /// <summary>
        /// Parallel history lists: CloseCalculatedData appends one entry to each, so index i
        /// describes the same closed interval in all six.
        /// </summary>
        protected List<double> _sumTimesDurationList;

        protected List<double> _maxValueList;

        protected List<double> _minValueList;

        protected List<double> _durationInSecondsList;

        protected List<DataMode> _modeList;

        protected List<CalculatedStatus> _statusList;
        #region insert 201616 - 1
        /// <summary>
        /// Shared signature of every summing method, so one delegate call can run any combination
        /// of vector, min/max and average work.
        /// </summary>
        protected delegate void delegate_SummUp(double value, double duration, int binaryIndex);

        protected delegate_SummUp DelgateSummUp;

        protected delegate_SummUp DelgateSummUpForZeroHarmonic;

        #endregion

        /// <summary>
        /// Flags set by AddQuantity; they only ever turn on, so quantities requested in separate
        /// calls combine.
        /// </summary>
        protected bool _doVctor;

        protected bool _doMinMax;

        protected bool _doAvg;
        #endregion

        #region Constractors

        /// <summary>
        /// Sets up empty accumulators. No summing delegate is bound until AddQuantity runs, so
        /// SummUp invoked before that calls a null delegate and throws NullReferenceException.
        /// </summary>
        public CalculatedDataHarmonic(int numberOfCycles, AvgCalculationType avgType)
        {
            _numberOfCycles = numberOfCycles;
            _avgType = avgType;
            Reset();
        }

        
        /// <summary>
        /// Rebuilds both delegates from the combined flags on every call, e.g. QMIN then QAVG with
        /// Arithmetic ends with SummUpMinMaxAndAvgArithmetic. A quantity outside the four handled
        /// ones changes no flag and rebinds the same methods again. Both extremes are always
        /// tracked because QMIN and QMAX share one flag.
        /// </summary>
        public virtual void AddQuantity(QuantityEnum quntity)
        {
            switch (quntity)
            {
                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;
                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;
                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
                
            }

            // Combinations without an average do not depend on the average type, so harmonic 0 and
            // normal harmonics get the same method.
            if (_doVctor && !_doMinMax && !_doAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpVectors);
                DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectors);
            }
            if (!_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpMinMax);
                DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMax);
            }
            if (_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);
                DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMax);
            }
            // With the RMS average type, the zero-harmonic delegate still sums arithmetically
            // while normal harmonics sum squares. GetSummaryComputedSignal takes no square root
            // for harmonic 0, so its average under RMS is sum(v*d)/duration, e.g. v=-4 for 1 s
            // gives -4.
            switch (_avgType)
            {
                // With Arithmetic, harmonic 0 and normal harmonics share one summing method.
                case AvgCalculationType.Arithmetic:
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpAvarageArithmetic);
                    }
                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                    }
                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);
                }
                    break;

                case AvgCalculationType.RMS:
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpAvarageArithmetic);
                    }
                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                    }
                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);

                    }
                    break;
                // Runs on every call, so an unsupported average type throws even when only vectors
                // or min/max were requested.
                default:throw new NotSupportedException();
            }
            
        }

        #endregion

        #region Properties

        public double SumTimesDuration
        {
            get
            {
                return _sumTimesDuration;
            }
            set
            {
                _sumTimesDuration = value;
            }
        }

        public double Max
        {
            get
            {
                return _maxValue;
            }

            set
            {
                _maxValue = value;
            }
        }

        public double Min
        {
            get
            {
                return _minValue;
            }

            set
            {
                _minValue = value;
            }
        }

        public double[] Data
        {
            get
            {
                return _data.ToArray();
            }

            set
            {
                _data = new List<double>(value);
            }
        }

        public DataMode Mode
        {
            get
            {
                return _mode;
            }

            set
            {
                _mode = value;
            }
        }

        public CalculatedStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public List<CalculatedStatus>  StatusList
        {
            get { return _statusList; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The delegate runs before the duration is added, so on an interval's first sample the
        /// min/max code still sees zero duration and seeds both extremes from that value.
        /// </summary>
        public virtual void SummUp(double value, double duration, bool doCloseSummary, int binaryIndex = 0)
        {
                // NaN also counts as non-zero here, so only a run of exact zeros leaves the mode
                // at AllZeros.
                if (value != 0)
                {
                    _mode = DataMode.StandardData;
                }
                    DelgateSummUp(value, duration, binaryIndex);
                    _durationInSeconds += duration;


            // Closing after this sample makes it the last one of the interval whose totals go into
            // the history lists.
            if (doCloseSummary)
            {
                CloseCalculatedData();
            }
        }

        /// <summary>
        /// Same steps as SummUp but through the harmonic-0 delegate; the caller decides which of
        /// the two entry points a sample goes to.
        /// </summary>
        public virtual void SummUpZeroHarmonic(double value, double duration, bool doCloseSummary, int binaryIndex = 0)
        {
            if (value != 0)
            {
                _mode = DataMode.StandardData;
            }
            DelgateSummUpForZeroHarmonic(value, duration, binaryIndex);
            _durationInSeconds += duration;


            if (doCloseSummary)
            {
                CloseCalculatedData();
            }
        }

        /// <summary>
        /// Only changes later padding and the capacity of a new vector; values already stored are
        /// not resized.
        /// </summary>
        public virtual void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }

        /// <summary>
        /// Snapshots the open interval into the history lists, then clears the totals. The vector
        /// and earlier history entries are kept.
        /// </summary>
        public virtual void CloseCalculatedData()
        {

            _sumTimesDurationList.Add(_sumTimesDuration);
            _maxValueList.Add(_maxValue);
            _minValueList.Add(_minValue);
            _durationInSecondsList.Add(_durationInSeconds);
            _modeList.Add(_mode);
            _statusList.Add(_status);


            ResetValues();
        }

        /// <summary>
        /// binaryIndex only matters when the vector is created: it places the first value at
        /// position binaryIndex-1. Example: binaryIndex 3 adds two zeros, so the value lands at
        /// index 2; 0 or 1 adds none. A negative cycle count would make the list constructor throw.
        /// </summary>
        protected void SummUpVectors(double value, double duration, int binaryIndex)
        {
            if (_data == null)
            {
                _data = new List<double>(_numberOfCycles);
                if (binaryIndex > 0)
                {
                    for (int i = 0; i < binaryIndex-1 ; i++)
                    {
                        _data.Add(0);
                    }
                }
            }
            
            _data.Add(value);
            _counter++;
        }

        public void SummUpMinMax(double value, double duration, int binaryIndex)
        {

            // While no duration has been counted, each sample overwrites both extremes.
            // Comparisons with NaN are false, so a NaN can only get in as the seeding value.
            if (_maxValue < value || _durationInSeconds == 0)
            {
                _maxValue = value;
            }

            if (_minValue > value || _durationInSeconds == 0)
            {
                _minValue = value;
            }

        }

        protected virtual void SummUpAvarageArithmetic(double value, double duration, int binaryIndex = 0)
        {
            // A NaN sample adds nothing to the sum, yet SummUp still adds its duration. Example: 2
            // for 1 s plus NaN for 1 s gives a sum of 2 over 2 s.
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration += value * duration;
            }
        }
        
        /// <summary>
        /// Sums squares for the RMS report, which takes the square root later. Example: 3 for 1 s
        /// and 4 for 1 s give 9+16=25 over 2 s.
        /// </summary>
        protected virtual void SummUpAvarageRMS(double value, double duration, int binaryIndex = 0)
        {
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration += value * value * duration;
            }
        }

        #region insert 201616

        protected void SummUpVectorsAndMinMax(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMax(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndAvgArithmetic(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndAvgRMS(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        /// <summary>
        /// Does the same work as SummUpMinMax followed by SummUpAvarageArithmetic in one method,
        /// and can be overridden.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex)
        {

            if (_maxValue < value || _durationInSeconds == 0)
            {
                _maxValue = value;
            }

            if (_minValue > value || _durationInSeconds == 0)
            {
                _minValue = value;
            }

            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration += value * duration;
            }


         }

        /// <summary>
        /// RMS counterpart of the method above: the same min/max seeding, with squared values in
        /// the sum.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMS(double value, double duration, int binaryIndex)
        {
            if (_maxValue < value || _durationInSeconds == 0)
            {
                _maxValue = value;
            }

            if (_minValue > value || _durationInSeconds == 0)
            {
                _minValue = value;
            }

            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration += value * value * duration;
            }


        }
        protected void SummUpVectorsAndMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMax(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }
        protected void SummUpVectorsAndMinMaxAndAvgRMS(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMax(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        #endregion

        /// <summary>
        /// Full clear: also drops the vector and all closed-interval history, unlike ResetValues.
        /// </summary>
        public virtual void Reset()
        {
            _maxValue = 0;
            _minValue = 0;
            _data = null;
            _sumTimesDuration = 0;
            _durationInSeconds = 0;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;
            _sumTimesDurationList = new List<double>();
            _maxValueList = new List<double>();
            _minValueList = new List<double>();
            _durationInSecondsList = new List<double>();
            _modeList = new List<DataMode>();
            _statusList = new List<CalculatedStatus>();
        }

        /// <summary>
        /// Clears only the open interval's totals, so closed intervals and the vector survive for
        /// the later reports.
        /// </summary>
        void ResetValues()
        {
            _maxValue = 0;
            _minValue = 0;
            _sumTimesDuration = 0;
            _durationInSeconds = 0;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;
        }
        /// <summary>
        /// Max, min and sum come from the open interval, so after a close they read as the cleared
        /// values.
        /// </summary>
        public virtual BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {

            var signal = new BinaryComputedSignal();
            if (_data == null)
            {
                _data = new List<double>();
            }
            // Pads the stored vector itself to the cycle count. A longer vector is returned whole,
            // since nothing trims it.
            while (_data.Count < _numberOfCycles)
            {
                _data.Add(0);
            }
            signal.AttributeVectors = _data.ToArray();
            signal.MaxValue = _maxValue;
            signal.MinValue = _minValue;

            signal.SumTimesDuration = _sumTimesDuration;

            return signal;
        }

        /// <summary>
        /// Emits one signal per closed interval, using the status list's count as the length shared
        /// by all six parallel lists.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            var listToReturn = new List<SummaryComputedSignal>(_statusList.Count);

            for (int i = 0; i < _statusList.Count; i++)
            {
                double value = 0;

                switch (parameter.Quantity)
                {
                    case QuantityEnum.QMIN:
                        value = _minValueList[i];
                        break;
                    case QuantityEnum.QMAX:
                        value = _maxValueList[i];
                        break;

                    case QuantityEnum.QAVG:
                        // Intervals whose sum is zero with NaN extremes report 0 here, and
                        // intervals with zero duration report 0 below, so no division by zero is
                        // done.
                        if (_sumTimesDurationList[i] == 0 && double.IsNaN(_minValueList[i]) && double.IsNaN(_maxValue))
                        {
                            value = 0;
                        }
                        else if (_durationInSecondsList[i] != 0)
                        {
                            switch (_avgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                    // Duration-weighted mean, e.g. a sum of 10 over 4 s gives 2.5.
                                    value = _sumTimesDurationList[i] / _durationInSecondsList[i];
                                    break;
                                case AvgCalculationType.RMS:
                                    // For a harmonic other than 0 the sum of squares becomes a
                                    // root mean square, e.g. 25 over 2 s gives sqrt(12.5) ≈ 3.54.
                                    // Harmonic 0 keeps the plain quotient.
                                    value = _sumTimesDurationList[i] / _durationInSecondsList[i];
                                    if (parameter.HarmonicNum != 0)
                                        value = Math.Sqrt(value);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }
                            // An average that lands exactly on a double extreme is reported as 0.
                            if (value == double.MaxValue || value == double.MinValue)
                            {
                                value = 0;
                            }
                        }
                        else
                        {
                            value = 0;
                        }
                        break;
                    // Vector and every other quantity have no summary value here and throw.
                    default:
                        throw new Exception("Not Valid quantity " + parameter.Quantity.ToString());

                }
                var signal = new SummaryComputedSignal(i, parameter, value);
                listToReturn.Add(signal);
            }
            return listToReturn;
        }

        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }

        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }
        
        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
