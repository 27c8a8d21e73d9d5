/*
 * Collects per-cycle minimum and maximum values for one peak parameter and turns them into binary
 * or summary signals. AddQuantity sets which work is done by choosing the method behind the
 * summing delegate: per-cycle vectors, running extremes, or both. Each SummUp call feeds one cycle
 * through that delegate. When doCloseSummary is true, the current extremes, mode and status are
 * appended to four parallel lists and the running values start again. Reset clears those lists as
 * well, while the quantity flags and the chosen delegate stay. The Get methods read either the
 * running state or the lists, and the harmonic, angle and waveform-statistics members throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    /// <summary>
    /// Data of one trigger event for a peak quities
    /// Minumun, Maximum, Vector
    /// </summary>
    
   
    

    public class CalculatedDataPeak : ICalculatedData
    {
        #region Private Members
        /// <summary>
        /// Length given to the vectors when they are allocated; changing it later does not resize
        /// vectors that already exist.
        /// </summary>
        private int _numberOfCycles;

        //Internal Properties
        private double _sumTimesDuration;



        //Data Containers
        private float[] _maxVectorFloat;
        private float[] _minVectorFloat;
        private double _maxValue;
        private double _minValue;


        /// <summary>
        /// Shape shared by the three summing methods, so SummUp can call whichever one AddQuantity
        /// picked.
        /// </summary>
        private delegate void delegate_SummUp(double minValue, double maxValue);
        /// <summary>
        /// Next write position in both vectors. SummUpVectors advances it, and Reset and
        /// ResetValues return it to zero, so each summary interval writes from index 0 again.
        /// </summary>
        private int _counter;
        private DataMode _mode;
        private CalculatedStatus _status;

        /// <summary>
        /// Parallel lists: entry i of each holds the maximum, minimum, mode and status of the i-th
        /// closed summary interval.
        /// </summary>
        private List<double> _maxValueList;
        private List<double> _minValueList;
        private List<DataMode> _modeList;
        private List<CalculatedStatus> _statusList;

        /// <summary>
        /// Stays null until AddQuantity receives QMIN, QMAX or Vector; other quantities change no
        /// flag.
        /// </summary>
        delegate_SummUp DelgateSummUp;

        /// <summary>
        /// Set by AddQuantity and never cleared, so they survive Reset.
        /// </summary>
        protected Boolean _doVctor;
        protected Boolean _doMinMax;

        #endregion



        /// <summary>
        /// At construction the vectors are null and no summing delegate is set, so AddQuantity must be called
        /// before SummUp.
        /// </summary>
        public CalculatedDataPeak(int numberOfCycles)
        {
            _numberOfCycles = numberOfCycles;
            this.Reset();
        }

        /// <summary>
        /// Only stores the count; the vectors keep their length until the next AddQuantity or Reset
        /// allocates new ones.
        /// </summary>
        public void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }
        public void AddQuantity(QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;
                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
                default:
                    break;
            }


            // The three checks pick the delegate from the combined flags, so quantities can be
            // added in any order: QMAX then Vector ends with SummUpVectorsAndMinMax. Each call
            // made while Vector is set allocates new vectors, dropping values already written.
            if (_doVctor && (!_doMinMax))
            {

                DelgateSummUp = this.SummUpVectors;
                _maxVectorFloat = new float[_numberOfCycles];
                _minVectorFloat = new float[_numberOfCycles];
            }

            if ((!_doVctor) && _doMinMax)
            {
                DelgateSummUp = this.SummUpMinMax;
            }

            if (_doVctor && _doMinMax)
            {
                DelgateSummUp = this.SummUpVectorsAndMinMax;
                _maxVectorFloat = new float[_numberOfCycles];
                _minVectorFloat = new float[_numberOfCycles];
            }

        }




        #region Interface
        #region public
        public double SumTimesDuration
        {
            get
            {
                return _sumTimesDuration;
            }

        }

        public double Max
        {
            get
            {
                return _maxValue;
            }
        }

        public double Min
        {
            get
            {
                return _minValue;
            }
        }


        public float[] MaxVectorDouble
        {
            get
            {
                return _maxVectorFloat;
            }
        }

        public float[] MinVectorDouble
        {
            get
            {
                return _minVectorFloat;
            }
        }

        public DataMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }


        public CalculatedStatus Status
        {
            get { return _status; }
        }

        public List<CalculatedStatus> StatusList
        {
            get
            {
                return _statusList;
            }
        }

        /// <summary>
        /// Mode is set to StandardData before each cycle, so a closed entry records StandardData;
        /// the AllZeros set by ResetValues lasts only until the next call.
        /// </summary>
        public void SummUp(double minValue, double maxValue, Boolean doCloseSummary)
        {


            //Std. Mode Summ Up
            _mode = DataMode.StandardData;
            DelgateSummUp(minValue, maxValue);


            // Closing stores the running extremes as they stand. With only Vector selected they
            // are still the sentinels Double.MinValue and Double.MaxValue, which the summary
            // getters turn into NaN.
            if (doCloseSummary)
            {
                _maxValueList.Add(_maxValue);
                _minValueList.Add(_minValue);
                _modeList.Add(_mode);
                _statusList.Add(_status);
                this.ResetValues();

            }
        }

        
        /// <summary>
        /// Converts both values to float and writes them at _counter with no bound check, so more
        /// cycles than the vector length in one interval raise IndexOutOfRangeException.
        /// </summary>
        private void SummUpVectors(double minValue, double maxValue)
        {
            this._minVectorFloat[_counter] = (float)minValue;
            this._maxVectorFloat[_counter] = (float)maxValue;
            _counter++;
        }

        /// <summary>
        /// The running extremes start at the opposite sentinels, so the first cycle replaces both:
        /// after (2, 5) then (1, 4), _minValue is 1 and _maxValue is 5.
        /// </summary>
        private void SummUpMinMax(double minValue, double maxValue)
        {
            if (_maxValue < maxValue)
                _maxValue = maxValue;
            if (_minValue > minValue)
                _minValue = minValue;
        }


        private void SummUpVectorsAndMinMax(double minValue, double maxValue)
        {
            SummUpVectors(minValue, maxValue);
            SummUpMinMax(minValue, maxValue);
        }


        /// <summary>
        /// Drops all closed intervals by creating new lists. Vectors are re-allocated at the
        /// current cycle count only when Vector was requested; otherwise they become null.
        /// </summary>
        public void Reset()
        {

            _maxVectorFloat = _doVctor ? new float[_numberOfCycles] : null;
            _minVectorFloat = _doVctor ? new float[_numberOfCycles] : null;

            _maxValue = Double.MinValue;
            _minValue = Double.MaxValue;



            _counter = 0;

            _sumTimesDuration = 0;

            _counter = 0;

            _mode = DataMode.StandardData;

            _status = CalculatedStatus.Ok;
            _maxValueList = new List<double>(16);
            _minValueList = new List<double>(16);
            _modeList = new List<DataMode>();
            _statusList = new List<CalculatedStatus>();
        }
        #endregion
        #region private
        /// <summary>
        /// Unlike Reset, keeps the closed-interval lists and the vectors, whose old values are
        /// overwritten as _counter restarts at 0.
        /// </summary>
        private void ResetValues()
        {
            _maxValue = Double.MinValue;
            _minValue = Double.MaxValue;



            _sumTimesDuration = 0;

            _counter = 0;

            this._mode = DataMode.AllZeros;
            this._status = CalculatedStatus.Ok;
        }

        #endregion
        #endregion

        #region summary data
        /// <summary>
        /// Hands over the live arrays, not copies, so later SummUp calls write into the arrays held
        /// by the returned signal. The extremes are the running ones of the open interval and may
        /// still be sentinels.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {

            BinaryComputedSignal bcs = new BinaryComputedSignal();
            bcs.MinVectorFloat = _minVectorFloat;
            bcs.MaxVectorFloat = _maxVectorFloat;

            bcs.MaxValue = _maxValue;
            bcs.MinValue = _minValue;

            return bcs;
        }

        /// <summary>
        /// Walks every closed interval and emits the one value selected by parameter.Quantity,
        /// tagged with the interval index. Any other quantity throws on the first interval, and
        /// with no closed intervals the result is empty.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> retList = new List<SummaryComputedSignal>(_statusList.Count);
            for (int i = 0; i < _statusList.Count; i++)
            {
                // The NaN replacement is written back into the stored lists, so later calls see
                // NaN instead of the sentinel.
                if (_minValueList[i] == double.MaxValue)
                    _minValueList[i] = double.NaN;
                if (_maxValueList[i] == double.MinValue)
                    _maxValueList[i] = double.NaN;

                Double value = double.NaN;

                SummaryComputedSignal scs;
                switch (parameter.Quantity)
                {
                    case QuantityEnum.QMIN:
                        value = _minValueList[i];
                        break;
                    case QuantityEnum.QMAX:
                        value = _maxValueList[i];
                        break;
                    default:
                        throw new Exception("Not Valid quantity " + parameter.Quantity.ToString());

                }
                scs = new SummaryComputedSignal(i, parameter, value);

                retList.Add(scs);
            }
            return retList;
        }

        #endregion

        /// <summary>
        /// Emits two signals per closed interval, QMAX then QMIN, each on its own clone of
        /// parameter so the caller's parameter keeps its quantity. Sentinels become NaN only in
        /// locals here, leaving the stored lists unchanged.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> retList = new List<SummaryComputedSignal>(3 * _maxValueList.Count);

            for (int i = 0; i < _maxValueList.Count; i++)
            {
                Double maxValue = _maxValueList[i];
                Double minValue = _minValueList[i];
                DataMode mode = _modeList[i];
                CalculatedStatus stat = _statusList[i];

                if (minValue == double.MaxValue)
                    minValue = double.NaN;
                if (maxValue == double.MinValue)
                    maxValue = double.NaN;

               
                //Max
                StandardMeasurementParameter spMax = (StandardMeasurementParameter)parameter.Clone();
                spMax.Quantity = QuantityEnum.QMAX;
                SummaryComputedSignal scsMax = new SummaryComputedSignal(spMax, maxValue);
                retList.Add(scsMax);

                //Min
                StandardMeasurementParameter spMin = (StandardMeasurementParameter)parameter.Clone();
                spMin.Quantity = QuantityEnum.QMIN;
                SummaryComputedSignal scsMin = new SummaryComputedSignal(spMin, minValue);
                retList.Add(scsMin);


            }
            return retList;



        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Peak");
        }
        public List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Peak");
        }

        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }
    }
}
