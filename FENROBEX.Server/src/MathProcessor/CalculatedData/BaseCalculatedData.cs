/*
 * Collects a stream of samples into results per period. AddQuantity sets flags and picks one
 * handler delegate. SummUp passes each value and duration to that handler and can close the
 * period, and CloseCalculatedData then copies the running fields into parallel history lists and
 * clears them. GetBinaryComputedSignal reads the open period's running fields and vector buffer,
 * while GetSummaryComputedSignal walks the closed-period lists and gives one value per period for
 * the requested quantity. AddQuantity must run before SummUp, and summaries only see periods that
 * were closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.MathProcessor;


namespace FENROBEX.Server.MathProcessor.CalculatedData
{

    /// <summary>
    /// Aggregates a value stream per close period; the delegate picked in AddQuantity decides which
    /// of vectors, min/max, weighted average or energy sum get collected.
    /// </summary>
    public class BaseCalculatedData : ICalculatedData
    {
        /// <summary>
        /// Target length for vector output: GetBinaryComputedSignal pads _data with zeros up to it,
        /// and SummUpVectors uses it as the start capacity when it creates the buffer.
        /// </summary>
        protected int _numberOfCycles;
        /// <summary>
        /// Per-sample values for the vector quantity. It is null after Reset until the first vector
        /// sample or a binary result call creates it, and it is kept when a period closes.
        /// </summary>
        protected List<double> _data;
        /// <summary>
        /// Open period's sum of value times duration, or squared value times duration for RMS; the
        /// summary divides it by _durationInSeconds.
        /// </summary>
        protected double _sumTimesDuration;
        /// <summary>
        /// Running extremes of the open period, started at the opposite double limits by Reset and
        /// ResetValues so any real value replaces them.
        /// </summary>
        protected double _maxValue;
        protected double _minValue;
        /// <summary>
        /// Counts vector samples in the open period; cleared on each close and reset.
        /// </summary>
        protected int _counter;
        /// <summary>
        /// Seconds of samples whose value and duration are both numbers, the divisor for averages.
        /// </summary>
        protected double _durationInSeconds;
        protected double _sumValues;//For Energy 

        /// <summary>
        /// AllZeros at the start of each period; SummUp switches it to StandardData on the first
        /// nonzero value.
        /// </summary>
        protected DataMode _mode;
        /// <summary>
        /// Only Reset, ResetValues and the Status setter change it here; each close stores its
        /// current value.
        /// </summary>
        protected CalculatedStatus _status;

        /// <summary>
        /// Chooses squared or plain summing in AddQuantity and the matching formula in
        /// GetSummaryComputedSignal; both throw for any other type.
        /// </summary>
        protected AvgCalculationType _avgType;

        /// <summary>
        /// History of closed periods. CloseCalculatedData appends to every list once per period, so
        /// index i in each list refers to the same period.
        /// </summary>
        protected List<double> _sumTimesDurationList;
        protected List<double> _sumValuesList;//For Energy 
        protected List<double> _maxValueList;
        protected List<double> _minValueList;
        protected List<double> _durationInSecondsList;
        protected List<DataMode> _modeList;
        protected List<CalculatedStatus> _statusList;


        /// <summary>
        /// Shared signature lets SummUp call whichever handler AddQuantity picked without knowing
        /// which one it is.
        /// </summary>
        protected delegate void delegate_SummUp(double value, double duration, int binaryIndex);
        /// <summary>
        /// Stays null until an AddQuantity call matches one of the combinations.
        /// </summary>
        protected delegate_SummUp DelgateSummUp;

        /// <summary>
        /// Set by AddQuantity and never cleared here, not even by Reset, so requested quantities
        /// only accumulate.
        /// </summary>
        protected bool _doVctor;
        protected bool _doMinMax;
        protected bool _doAvg;
        protected bool _doSum;
        //----------------------------------------------

        /// <summary>
        /// Calculation class for all quantitys using standart calculation types
        /// Arithmetic(Linear) and RMS(non linear)
        /// Vector
        /// Min/Max
        /// 
        /// Special Calculation
        /// Complex
        /// Angle
        /// 
        /// </summary>
        /// <param name="numberOfCycles"></param>
        public BaseCalculatedData(int numberOfCycles, AvgCalculationType avgType)
        {
            _numberOfCycles = numberOfCycles;
            _avgType = avgType;

            // Reset also makes the list and NaN state valid, so results can be read before any
            // value arrives.
            Reset();
        }


        /// <summary>
        /// Call once for every quantity that is needed; each call adds to the flags and picks the
        /// delegate again from all flags set so far.
        /// </summary>
        public virtual void AddQuantity(QuantityEnum quntity)
        {
            // QMIN and QMAX set one shared flag because the handlers always track both extremes
            // together. Other quantities leave the flags as they are, but the selection below
            // still runs again.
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
                case QuantityEnum.QSUM:
                    _doSum = true;
                    break;

                    

                default: break;
            }



            // These three checks cover the cases without Avg. For example, Vector and then QMAX
            // gives SummUpVectors on the first call and SummUpVectorsAndMinMax on the second.
            if (_doVctor == true && _doMinMax == false && _doAvg == false)
            {
                DelgateSummUp = SummUpVectors;
            }

            if (_doVctor == false && _doMinMax == true && _doAvg == false)
            {
                DelgateSummUp = SummUpMinMax;
            }


            if (_doVctor == true && _doMinMax == true && _doAvg == false)
            {
                DelgateSummUp = SummUpVectorsAndMinMax;
            }
            // Sum replaces the other handlers here, but when Avg is also set the switch below
            // replaces it in turn.
            if (_doSum == true)
            {
                DelgateSummUp = SummEnergyValues;
            }




            // Only Avg combinations are handled here; with no Avg set, the choice made above
            // stays. Other average types throw, even when Avg is not requested.
            switch (_avgType)
            {
                // With Avg set, exactly one of the four vector/min-max combinations matches and
                // returns; the break is only reached when Avg is unset.
                case AvgCalculationType.RMS:
                    //---AVG
                    if (_doVctor == false && _doMinMax == false && _doAvg == true)
                    {
                        DelgateSummUp = SummUpAvarageRMS;
                        return;
                    }
                    if (_doVctor == true && _doMinMax == false && _doAvg == true)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgRMS;
                        return;
                    }
                    if (_doVctor == false && _doMinMax == true && _doAvg == true)
                    {
                        DelgateSummUp = SummUpMinMaxAndAvgRMS;
                        return;
                    }
                    if (_doVctor == true && _doMinMax == true && _doAvg == true)
                    {
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgRMS;
                        return;
                    }
                    break;
                case AvgCalculationType.Arithmetic:
                // Linear is summed and averaged like Arithmetic.
                case AvgCalculationType.Linear:
                    //---AVG
                    if (_doVctor == false && _doMinMax == false && _doAvg == true)
                    {
                        DelgateSummUp = SummUpAvarageArithmetic;
                        return;
                    }
                    if (_doVctor == true && _doMinMax == false && _doAvg == true)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgArithmetic;
                        return;
                    }
                    if (_doVctor == false && _doMinMax == true && _doAvg == true)
                    {
                        DelgateSummUp = SummUpMinMaxAndAvgArithmetic;
                        return;
                    }
                    if (_doVctor == true && _doMinMax == true && _doAvg == true)
                    {
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgArithmetic;
                        return;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        //==============================================================================================================
        // Properties
        //==============================================================================================================
        public double SumTimesDuration
        {
            // Reads and writes the open period's running sum; the closed values sit in
            // _sumTimesDurationList.
            get { return _sumTimesDuration; }
            set { _sumTimesDuration = value; }
        }

        public double Max
        {
            // Before any value arrives this reads double.MinValue, not NaN; only the summary turns
            // the start markers into NaN.
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public double Min
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public double[] Data
        {
            // The getter hands out a new array, so changing it leaves the buffer as it is; the
            // setter copies the given array into a new list.
            get { return _data.ToArray(); }
            set { _data = new List<double>(value); }
        }

        public DataMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public CalculatedStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public List<CalculatedStatus> StatusList
        {
            // Returns the live list, not a copy; its count is the number of closed periods and
            // sets the loop length in GetSummaryComputedSignal.
            get { return _statusList; }
        }

        //==============================================================================================================






        //==============================================================================================================
        // General Methods
        //==============================================================================================================

        public virtual void SummUp(double value, double duration, bool doCloseSummary, int binaryIndex = 0)
        {
            // Any nonzero value, NaN included, marks the period as holding standard data; all-zero
            // input keeps AllZeros.
            if (value != 0)
            {
                _mode = DataMode.StandardData;
            }

            // Throws if no quantity picked a handler yet, as the delegate is then null.
            DelgateSummUp.Invoke(value, duration, binaryIndex);


            // Duration is counted only when both value and duration are numbers, so averages
            // divide by the time of valid samples; the energy handler adds duration as well.
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _durationInSeconds = _durationInSeconds + duration;
            }

            // Closing after the handler runs makes this sample the last one of the period being
            // closed.
            if (doCloseSummary == true)
            {
                CloseCalculatedData();
            }

        }


        

       




        public virtual void UpdateNumOfCycles(int numOfCycles)
        {
            // Only affects later padding and later buffer creation; an existing _data keeps its
            // length.
            _numberOfCycles = numOfCycles;
        }


        /// <summary>
        /// Stores one entry per list for the period and clears running values; vector data in _data
        /// is kept.
        /// </summary>
        public virtual void CloseCalculatedData()
        {
            // All seven lists grow together so their indices stay aligned;
            // GetSummaryComputedSignal reads them side by side by index.
            _sumTimesDurationList.Add(_sumTimesDuration);
            _sumValuesList.Add(_sumValues);
            _maxValueList.Add(_maxValue);
            _minValueList.Add(_minValue);
            _durationInSecondsList.Add(_durationInSeconds);
            _modeList.Add(_mode);
            _statusList.Add(_status);

            // Clearing after storing makes the next sample start a fresh period with start markers
            // and zero sums.
            ResetValues();
        }

        /// <summary>
        /// The first call with binaryIndex n pads n minus 1 zeros in front; e.g. index 3 gives two
        /// zeros, then the value.
        /// </summary>
        protected void SummUpVectors(double value, double duration, int binaryIndex)
        {
            // Padding only happens when the buffer is created, so later calls with any binaryIndex
            // just append. A binaryIndex of 0 or 1 pads nothing.
            if (_data == null)
            {
                _data = new List<double>(_numberOfCycles);
                if (binaryIndex > 0)
                {
                    for (int i = 0; i < (binaryIndex - 1); i++)
                    {
                        _data.Add(0.0);
                    }
                }
            }

            _data.Add(value);
            _counter = _counter + 1;
        }

        /// <summary>
        /// NaN compares false both ways, so it never becomes min or max.
        /// </summary>
        public void SummUpMinMax(double value, double duration, int binaryIndex)
        {
            if (_maxValue < value)
            {
                _maxValue = value;
            }
            if (_minValue > value)
            {
                _minValue = value;
            }
        }

        /// <summary>
        /// Samples with a NaN value or duration add nothing here, and SummUp also leaves them out
        /// of the duration. For example, 5 for 2 s and 3 for 1 s sum to 13, later averaged as 13/3,
        /// about 4.33.
        /// </summary>
        protected virtual void SummUpAvarageArithmetic(double value, double duration, int binaryIndex = 0)
        {
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration = _sumTimesDuration + (value * duration);
            
            }
        }

        protected virtual void SummUpAvarageRMS(double value, double duration, int binaryIndex = 0)
        {
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                // Summing squares times duration lets the summary take sqrt(sum/duration); e.g. 2
                // for 1 s and 4 for 1 s give sqrt(10), about 3.16.
                _sumTimesDuration = _sumTimesDuration + (value*value*duration);
            }
        }

        /// <summary>
        /// The combined handlers call the single ones in turn on the same sample; the order has no
        /// effect because each part writes separate fields.
        /// </summary>
        protected void SummUpVectorsAndMinMax(double value, double duration, int binaryIndex)
        {
            this.SummUpVectors(value, duration, binaryIndex);
            this.SummUpMinMax(value, duration, binaryIndex);

        }

        protected void SummUpVectorsAndAvgArithmetic(double value, double duration, int binaryIndex)
        {
            this.SummUpVectors(value, duration, binaryIndex);
            this.SummUpAvarageArithmetic(value, duration, binaryIndex);


        }

        protected void SummUpVectorsAndAvgRMS(double value, double duration, int binaryIndex)
        {
            this.SummUpVectors(value, duration, binaryIndex);
            this.SummUpAvarageRMS(value, duration, binaryIndex);


        }

        /// <summary>
        /// Repeats the min/max and arithmetic steps inline instead of calling
        /// SummUpAvarageArithmetic, so a subclass override of that method does not reach this path;
        /// this method is virtual itself.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex)
        {
            if (_maxValue < value)
            {
                _maxValue = value;
            }
            if (_minValue > value)
            {
                _minValue = value;
            }

            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration = _sumTimesDuration + (value * duration);
            }
        }

        /// <summary>
        /// Same inline pattern as the arithmetic version, but with squared values, matching
        /// SummUpAvarageRMS.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMS(double value, double duration, int binaryIndex)
        {
            if (_maxValue < value)
            {
                _maxValue = value;
            }
            if (_minValue > value)
            {
                _minValue = value;
            }
            if (!double.IsNaN(value) && !double.IsNaN(duration))
            {
                _sumTimesDuration = _sumTimesDuration + (value * value * duration);
            }
        }

        /// <summary>
        /// Calls the virtual SummUpAvarageArithmetic, so a subclass override of it applies in this
        /// combination.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex)
        {
            this.SummUpVectors(value, duration, binaryIndex);
            this.SummUpMinMax(value, duration, binaryIndex);
            this.SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMS(double value, double duration, int binaryIndex)
        {
            this.SummUpVectors(value, duration, binaryIndex);
            this.SummUpMinMax(value, duration, binaryIndex);
            this.SummUpAvarageRMS(value, duration, binaryIndex);
        }

        /// <summary>
        /// Unlike the average handlers there is no NaN check, so one NaN value or duration turns
        /// the period's energy sum into NaN.
        /// </summary>
        protected void SummEnergyValues(double value, double duration, int binaryIndex)
        {
            // Value times hours: a 1000 value held for 1800 s adds 500 to the sum.
            _sumValues = _sumValues + value*(duration/3600);//PowerEnergy is in wh
            _durationInSeconds = _durationInSeconds + duration;
        }


        /// <summary>
        /// Quantity flags and the chosen handler are left as they are, so no new AddQuantity call
        /// is needed after Reset.
        /// </summary>
        public virtual void Reset()
        {
            // Start values chosen so the first real value replaces both; summaries turn leftover
            // ones into NaN.
            _maxValue = double.MinValue;
            _minValue = double.MaxValue;
            // Clearing the buffer means the next SummUpVectors creates it again and applies
            // binaryIndex padding again.
            _data = null;
            _sumTimesDuration = 0;
            _durationInSeconds = 0;
            _sumValues = 0;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;

            // New lists are built instead of clearing the old ones, so a list taken earlier from
            // StatusList keeps its entries.
            _sumTimesDurationList = new List<double>();
            _sumValuesList = new List<double>();
            _maxValueList = new List<double>();
            _minValueList = new List<double>();
            _durationInSecondsList = new List<double>();
            _modeList = new List<DataMode>();
            _statusList = new List<CalculatedStatus>();
        }

        /// <summary>
        /// Same as Reset without the history lists or vector data, so closed periods stay readable.
        /// </summary>
        private void ResetValues()
        {
            _maxValue = double.MinValue;
            _minValue = double.MaxValue;
            _sumTimesDuration = 0;
            _durationInSeconds = 0;
            _sumValues = 0;
            _counter = 0;
            _mode = DataMode.AllZeros;
            _status = CalculatedStatus.Ok;
        }
        //==============================================================================================================







        //==============================================================================================================
        // Results Methods
        //==============================================================================================================
        public virtual BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            // Reads the open period's running fields, not the closed lists. Called right after a
            // close, it shows the start markers, for example MaxValue equal to double.MinValue.
            BinaryComputedSignal binaryComputedSignal = new BinaryComputedSignal();

            // With no vector samples the result is _numberOfCycles zeros. The buffer now exists,
            // so later SummUpVectors calls no longer pad for binaryIndex.
            if (_data == null)
            {
                _data = new List<double>();
            }

            // Pads with zeros to the cycle count; the buffer is changed in place and longer data
            // is not cut.
            while (_data.Count < _numberOfCycles)
            {
                _data.Add(0.0);
            }

            // ToArray copies the buffer, so the signal does not share storage with later samples.
            binaryComputedSignal.AttributeVectors = (_data.ToArray());
            binaryComputedSignal.MaxValue = _maxValue;
            binaryComputedSignal.MinValue = _minValue;
            binaryComputedSignal.SumTimesDuration = _sumTimesDuration;

            return binaryComputedSignal;
        }


        public virtual List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            // One result per closed period; the index i goes into each signal as its first
            // constructor argument.
            List<SummaryComputedSignal> resultList = new List<SummaryComputedSignal>(_statusList.Count);
            for (int i = 0; i < _statusList.Count; i++)
            {
                // Turns "never set" markers into NaN in the stored lists, so repeated calls see
                // NaN too.
                if (_minValueList[i] == double.MaxValue)
                {
                    _minValueList[i] = double.NaN;
                }

                if (_maxValueList[i] == double.MinValue)
                {
                    _maxValueList[i] = double.NaN;
                }

                // NaN is the result unless a branch below sets a value.
                double value = double.NaN;
                switch (parameter.Quantity)
                {
                    case QuantityEnum.QMIN:
                        value = _minValueList[i];
                        break;
                    case QuantityEnum.QMAX:
                        value = _maxValueList[i];
                        break;

                    case QuantityEnum.QSUM:
                        // Energy in Wh from SummEnergyValues.
                        value = _sumValuesList[i]; //PowerEnergy is in wh
                        break;

                    case QuantityEnum.QAVG:
                        if (_sumTimesDurationList[i] == 0 && double.IsNaN(_minValueList[i]) && double.IsNaN(_maxValue))
                        {
                            value = double.NaN;
                        }
                        else if (_durationInSecondsList[i] != 0)
                        {
                            // Average is the sum divided by the valid seconds, with a square root
                            // for RMS. For example, squares summing to 10 over 2 s give sqrt(5),
                            // about 2.24.
                            switch (_avgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                case AvgCalculationType.Linear:
                                    value = _sumTimesDurationList[i] / _durationInSecondsList[i];
                                    break;
                                case AvgCalculationType.RMS:
                                    value = _sumTimesDurationList[i] / _durationInSecondsList[i];
                                    value = Math.Sqrt(value);
                                    break;
                                default: throw new NotSupportedException();
                            }

                            // Catches results that still equal a start marker.
                            if (value == double.MaxValue || value == double.MinValue)
                            {
                                value = double.NaN;
                            }
                        }
                        else
                        {
                            // Zero valid seconds gives NaN instead of a division by zero.
                            value = double.NaN;
                        }
                        break;
                    default:
                        // Any other quantity, Vector included, stops the whole summary with an
                        // exception, not just one entry.
                        throw new Exception("Not Valid quantity " + parameter.Quantity);
                }



                SummaryComputedSignal summaryComputedSignal = new SummaryComputedSignal(i, parameter, value);
                resultList.Add(summaryComputedSignal);
            }

            return resultList;

        }

        /// <summary>
        /// Virtual, so subclasses that support this result override it; in this class it always
        /// throws.
        /// </summary>
        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Also virtual; this class has no per-quantity summary set.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Harmonic results are not produced by this class; subclasses can override.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }

        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }

        /// <summary>
        /// Not virtual, so calls made through the BaseCalculatedData type always reach this
        /// throwing body.
        /// </summary>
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

        /// <summary>
        /// Not virtual either; every call through this type throws.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        //==============================================================================================================





    }
}
