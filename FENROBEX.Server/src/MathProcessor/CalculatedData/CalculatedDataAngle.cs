/*
 * Accumulates angle samples, each paired with an amplitude, keeping per-cycle angle and amplitude
 * vectors and an amplitude-weighted average direction. AddQuantity must be called with Vector
 * and/or QAVG before SummUp, because SummUp invokes the delegate it binds. CloseCalculatedData,
 * called directly or through doCloseSummary, appends the running sine and cosine sums, mode and
 * status to per-interval lists and clears those running values. The vectors keep growing until
 * Reset. The getters pad the vectors with zeros to the cycle count, and
 * GetAngleComputedSignalSummary turns each closed interval into one result.
 */
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Linq;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;


namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class CalculatedDataAngle : ICalculatedData
    {
        /// <summary>
        /// Null after Reset until the first vector sample or a padding getter creates it.
        /// </summary>
        protected List<double> _angleData;
        /// <summary>
        /// Amplitudes are appended alongside _angleData in SummUpVectors. GetBinaryComputedSignal
        /// pads only the angle list, so the two lengths can differ.
        /// </summary>
        protected List<double> _ampData;
        protected int _numberOfCycles;
        /// <summary>
        /// Running amplitude-weighted sums of sin and cos of the angle for the open interval.
        /// CloseCalculatedData moves them into the lists below.
        /// </summary>
        protected double _sumSinVal;
        protected double _sumCosVal;
        protected int _counter;
        protected DataMode _mode;
        protected CalculatedStatus _status;

        /// <summary>
        /// One entry per closed interval; the four lists grow together, so index i in each belongs
        /// to the same interval.
        /// </summary>
        protected List<double> _sumSinValList;
        protected List<double> _sumCosValList;
        protected List<DataMode> _modeList;
        protected List<CalculatedStatus> _statusList;

        private delegate void delegate_SummUp(double angleVal, double ampVal, int binaryIndex);
        private delegate_SummUp DelgateSummUp;

        protected bool _doVctor = false;
        protected bool _doAvg = false;

        public CalculatedDataAngle(int numberOfCycles)
        {
            this._numberOfCycles = numberOfCycles;
            this.Reset();
        }

        /// <summary>
        /// Flags accumulate across calls, and other quantities do not change them. With neither
        /// flag set, no delegate is bound, and the Invoke in SummUp would throw
        /// NullReferenceException.
        /// </summary>
        public void AddQuantity(QuantityEnum quntity)
        {
            switch (quntity)
            {

                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;

                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
            }

            if (_doVctor && !_doAvg)
            {
                DelgateSummUp = SummUpVectors;
            }
            else if (!_doVctor && _doAvg)
            {
                DelgateSummUp = SummUpAvarageAngle;
            }
            else if (_doVctor && _doAvg)
            {
                DelgateSummUp = SummUpVectorsAndAvgAngle;
            }
        }

        public double[] Data
        {
            // Returns a copy, and throws NullReferenceException while _angleData is still null
            // after Reset.
            get
            {
                return _angleData.ToArray();
            }
            set { this._angleData = new List<double>(value); }
        }

        public DataMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                this._mode = value;
            }
        }

        public CalculatedStatus Status
        {
            get { return _status; }
            set { this._status = value; }
        }

        public List<CalculatedStatus> StatusList
        {
            get { return _statusList; }
        }

        public virtual void SummUp(double angleValue, double ampValue, bool doCloseSummary, int binaryIndex = 0)
        {
            // Any nonzero angle marks the open interval as StandardData, including NaN since NaN
            // != 0. An angle of exactly 0 leaves the mode as it was.
            if (angleValue != 0)
            {
                this._mode = DataMode.StandardData;
            }

            DelgateSummUp.Invoke(angleValue, ampValue, binaryIndex);

            // Closing happens after the sample is added, so this sample counts toward the interval
            // it closes.
            if (doCloseSummary)
            {
                CloseCalculatedData();
            }
        }

        /// <summary>
        /// Changes only the target length for later padding and initial list capacity; stored data
        /// is neither trimmed nor padded here.
        /// </summary>
        public virtual void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }

        /// <summary>
        /// The vectors are not cleared here, so binary vectors span all intervals until Reset.
        /// </summary>
        public virtual void CloseCalculatedData()
        {
            _sumSinValList.Add(_sumSinVal);
            _sumCosValList.Add(_sumCosVal);
            _modeList.Add(_mode);
            _statusList.Add(_status);
            ResetValues();
        }

        private void SummUpVectors(double valueAngle, double valueAmp, int binaryIndex)
        {
            if (_angleData == null)
            {
                this._angleData = new List<double>(_numberOfCycles);
                // Only on the first vector sample, binaryIndex - 1 zeros go ahead of it, placing
                // the sample at zero-based position binaryIndex - 1. Example: binaryIndex 4 gives
                // three zeros and the sample at index 3, while 0 or 1 add none. Later calls append
                // whatever binaryIndex is.
                if (binaryIndex > 0)
                {
                    for (int i = 0; i < binaryIndex - 1; i++)
                    {
                        _angleData.Add(0);
                    }
                }
            }

            if (_ampData == null)
            {
                this._ampData = new List<double>(_numberOfCycles);
                if (binaryIndex > 0)
                {
                    for (int i = 0; i < binaryIndex - 1; i++)
                    {
                        _ampData.Add(0);
                    }
                }
            }

            _angleData.Add(valueAngle);
            _ampData.Add(valueAmp);
            _counter++;
        }

        protected virtual void SummUpAvarageAngle(double valueAngle, double valueAmp, int binaryIndex = 0)
        {
            // Samples with a NaN angle or amplitude are left out of both sums, so they do not
            // shift the average direction.
            if (!double.IsNaN(valueAngle) && !double.IsNaN(valueAmp))
            {
                _sumSinVal += valueAmp * Math.Sin(valueAngle);
                _sumCosVal += valueAmp * Math.Cos(valueAngle);
            }
        }

        protected void SummUpVectorsAndAvgAngle(double valueAngle, double valueAmp, int binaryIndex)
        {
            SummUpVectors(valueAngle, valueAmp, binaryIndex);
            SummUpAvarageAngle(valueAngle, valueAmp, binaryIndex);
        }

        /// <summary>
        /// Clears the running values, all per-interval history and both vectors. The quantity flags
        /// and the bound delegate are kept.
        /// </summary>
        public virtual void Reset()
        {
            _sumCosVal = 0.0;
            _sumSinVal = 0.0;
            this._angleData = null;
            this._ampData = null;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;
            _sumSinValList = new List<double>();
            _sumCosValList = new List<double>();
            _modeList = new List<DataMode>();
            _statusList = new List<CalculatedStatus>();
        }

        /// <summary>
        /// Clears only the open interval's running values; the history lists and vectors stay.
        /// </summary>
        private void ResetValues()
        {
            _sumCosVal = 0.0;
            _sumSinVal = 0.0;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;
        }

        public virtual BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            BinaryComputedSignal binary = new BinaryComputedSignal();
            if (_angleData == null)
            {
                this._angleData = new List<double>();
            }

            // Padding is written into _angleData itself as trailing zeros, so vector samples added
            // later are appended after the padding.
            while (_angleData.Count < _numberOfCycles)
            {
                _angleData.Add(0);
            }
            binary.AttributeVectors = _angleData.ToArray();

            return binary;
        }

        public virtual AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            var computedSignal = new AngleComputedSignal(parameter);
            if (_angleData == null)
            {
                this._angleData = new List<double>();
            }

            // Both lists are padded in place with trailing zeros to _numberOfCycles and returned
            // as copies; longer lists are returned whole.
            while (_angleData.Count < _numberOfCycles)
            {
                _angleData.Add(0);
            }

            computedSignal.AngleVector = _angleData.ToArray();

            if (_ampData == null)
            {
                this._ampData = new List<double>();
            }

            while (_ampData.Count < _numberOfCycles)
            {
                _ampData.Add(0);
            }

            computedSignal.AmpVector = _ampData.ToArray();

            return computedSignal;
        }

        public virtual List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {

            List<AngleComputedSignal> summaryList = new List<AngleComputedSignal>(_statusList.Count);


            // One entry per closed interval; the list is empty if no interval has been closed.
            for (int i = 0; i < _statusList.Count; i++)
            {
                double val = double.NaN;
                AngleComputedSignal signal;

                switch (parameter.Quantity)
                {
                    case QuantityEnum.QAVG:
                        if (_modeList[i] == DataMode.AllZeros)
                        {
                            val = double.NaN;
                        }
                        else
                        {
                            // The mean direction is atan2 of the weighted sin and cos sums, a
                            // value from -π to π, which is then passed to
                            // AngleUtility.GetAngleBetweenZeroAnd2PI. Example: amplitude 1 at
                            // angle 0 and amplitude 1 at π/2 give sums 1 and 1, so atan2 yields
                            // π/4. A larger amplitude pulls the result toward its own angle.
                            val = AngleUtility.GetAngleBetweenZeroAnd2PI(Math.Atan2(_sumSinValList[i], _sumCosValList[i]));
                            // A result equal to double.MaxValue or double.MinValue is reported as
                            // NaN.
                            if (val == double.MaxValue || val == double.MinValue)
                            {
                                val = double.NaN;
                            }
                        }
                        signal = new AngleComputedSignal(i, parameter, val);
                        break;


                    // Every interval entry gets copies of the same whole padded vectors, not a
                    // slice for its own interval.
                    case QuantityEnum.Vector:
                        signal = new AngleComputedSignal(i, parameter);
                        if (_angleData == null)
                        {
                            this._angleData = new List<double>();
                        }

                        while (_angleData.Count < _numberOfCycles)
                        {
                            _angleData.Add(0);
                        }


                        if (_ampData == null)
                        {
                            this._ampData = new List<double>();
                        }

                        while (_ampData.Count < _numberOfCycles)
                        {
                            _ampData.Add(0);
                        }

                        signal.AngleVector = _angleData.ToArray();
                        signal.AmpVector = _ampData.ToArray();

                        break;

                    default:
                        // Only QAVG and Vector are accepted.
                        throw new Exception(@"Not Valid quantity " + parameter.Quantity.ToString());
                }
                summaryList.Add(signal);
            }
            return summaryList;
        }
        /// <summary>
        /// The plain summary, all-quantities, all-harmonics and waveform-statistics outputs are not
        /// offered by this class; each remaining getter throws NotSupportedException.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException(@"No All Harmonics Parameters In Summarry Data");
        }

        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException(@"No All Harmonics Parameters In Summarry Data");
        }
        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }
    }
}
