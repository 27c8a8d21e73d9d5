/*
 * Aggregates a harmonic calculated parameter over intervals, building on CalculatedDataHarmonic.
 * The SummUp overrides collect min, max and a duration-weighted sum, CloseCalculatedData appends
 * each interval's duration, and the Get methods turn these totals into binary or per-interval
 * summary signals. Intervals without samples are handled differently from the non-harmonic
 * aggregation: min and max keep their sentinel values instead of becoming NaN, and an average
 * equal to a sentinel is reported as 0. The time lists must be set through the write-only
 * properties before IsEmpty or the Get methods run.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation
{
    public class CalculatedDataAggregationHarmonic : CalculatedDataHarmonic
    {
        /// <summary>
        /// Total duration of the open interval's samples whose value and duration are both non-NaN.
        /// It is the divisor of the average.
        /// </summary>
        protected double _duration;
        /// <summary>
        /// Gets one entry per closed interval and is read by index alongside _sumTimesDurationList,
        /// so the two must stay aligned.
        /// </summary>
        protected List<double> _durationList;
        protected List<long> _startTimeInterval;
        protected List<long> _endTimeInterval;
        /// <summary>
        /// Bounds of each interval by index. An interval with a zero start or end is skipped when
        /// building summaries.
        /// </summary>
        protected List<long> _startTimeList;
        protected List<long> _endTimeList;

        //-------------------[Constructor]
        public CalculatedDataAggregationHarmonic(int numberOfGroups, AvgCalculationType avgType) : base(numberOfGroups, avgType)
        {
            _durationList = new List<double>();
        }

        public bool IsEmpty
        {
            // Throws if StartTimeInterval was never assigned, because the field starts out null.
            get { return (_startTimeInterval.Count == 0); }                                                
        }
        public List<long> StartTimeInterval { set { _startTimeInterval = value; } }
        public List<long> EndTimeInterval { set { _endTimeInterval = value; } }
        public List<long> StartTimeList { set { _startTimeList = value; } }
        public List<long> EndTimeList { set { _endTimeList = value; } }
        
        public override void CloseCalculatedData()
        {
            // Stores the finished interval's duration and zeroes the counter for the next
            // interval, then runs the base close.
            _durationList.Add(_duration);
            _duration = 0;
            base.CloseCalculatedData();
        }
        

        //---[Add summary data]
        protected override void SummUpAvarageArithmetic(double value, double duration, int binaryIndex=0)
        {
            // Duration counts only for samples with a numeric value and duration. The base call
            // passes no binaryIndex, so the base method's own default applies.
            if (!Double.IsNaN(value) && !Double.IsNaN(duration)) _duration += duration;
            base.SummUpAvarageArithmetic(value, duration);
        }
        protected override void SummUpAvarageRMS(double value, double duration, int binaryIndex = 0)
        {
            if (!Double.IsNaN(value) && !Double.IsNaN(duration)) _duration += duration;     
            base.SummUpAvarageRMS(value, duration);
        }
        protected override void SummUpMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex = 0) 
        {
            // NaN comparisons are false, so NaN samples leave min and max unchanged. This override
            // does not call the base method.
            if (_maxValue < value) _maxValue = value;
            if (_minValue > value)  _minValue = value;
            if (!Double.IsNaN(value) && !Double.IsNaN(duration))
            {
                // Example: a value of 2 for 1 s and 5 for 3 s give 17 over 4 s, which averages to
                // 4.25.
                _sumTimesDuration += value * duration;
                _duration += duration;
            }
        }
        protected override void SummUpMinMaxAndAvgRMS(double value, double duration, int binaryIndex = 0) 
        {
            if (_maxValue < value) _maxValue = value;
            if (_minValue > value) _minValue = value;
            if (!Double.IsNaN(value) && !Double.IsNaN(duration))
            {
                // Squares are weighted by duration so the root of their mean is a time-weighted
                // RMS: 3 and 4 for 1 s each give about 3.54.
                _sumTimesDuration += value * value * duration;
                _duration += duration;
            }
        }
        //---------[Interface]
         public void AddStartAndEndTimeStamp(long startTime, long endTime)
        {

        }
        public void SetValue(double Value)
        {

        }
        public override BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            
            BinaryComputedSignal s = new BinaryComputedSignal()
                {
                    AttributeVectors = this.Data,
                    MaxValue = _maxValue,
                    MinValue = _minValue
                };

            // With no valid samples this is 0/0, which gives NaN. The root is taken afterwards
            // only for RMS.
            double avg = _sumTimesDuration / _duration;
            if (_avgType == AvgCalculationType.RMS) avg = Math.Sqrt(avg);
            s.SetAvg(avg);
            s.AttributeStartTime = _startTimeInterval;
            s.AttributeEndTime = _endTimeInterval;                                                        
            return s;
        }

        

        public override List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> list = new List<SummaryComputedSignal>(_startTimeList.Count);            
            // The clipped counter yields a single signal carrying the interval lists and the
            // attribute data. Every other quantity yields one signal per interval.
            if (parameter.Quantity == QuantityEnum.ClipedSummaryCounter)
            {
                SummaryComputedSignal sumSig =new SummaryComputedSignal(parameter, _startTimeInterval, _endTimeInterval, Data);
                sumSig.AttributeVectors = Data;
                sumSig.AttributeStartTime = _startTimeInterval;
                sumSig.AttributeEndTime = _endTimeInterval;
                list.Add(sumSig);
            }
            else
            {
                for (int i = 0; i < _startTimeList.Count; i++)
                {
                    long startTime = _startTimeList[i];
                    long endTime = _endTimeList[i];
                    double m_Value = 0;                    
                    // An interval with a zero start or end time produces no signal, so the result
                    // can be shorter than _startTimeList.
                    if ((startTime != 0) && (endTime != 0))
                    {
                        m_Value = 0;                        
                        SummaryComputedSignal sumsig;

                        switch (parameter.Quantity)
                        {
                            case QuantityEnum.QMIN:
                                // The sentinels are not converted here, so an interval without
                                // samples reports double.MaxValue as its minimum and
                                // double.MinValue as its maximum.
                                m_Value = _minValueList[i];
                                break;

                            case QuantityEnum.QMAX:
                                m_Value = _maxValueList[i];
                                break;

                            case QuantityEnum.QAVG:
                                switch (_avgType)
                                {
                                    case AvgCalculationType.Arithmetic:
                                        // Duration-weighted mean of interval i. A zero duration
                                        // gives NaN or infinity.
                                        m_Value = (_sumTimesDurationList[i]) / (_durationList[i]);
                                        break;
                                    case AvgCalculationType.RMS:
                                        m_Value = (_sumTimesDurationList[i]) / (_durationList[i]);
                                        m_Value = Math.Sqrt(m_Value);
                                        break;
                                    default:
                                        throw new NotSupportedException();
                                }
                                // A result equal to a sentinel value is reported as 0, not NaN.
                                if ((m_Value == Double.MaxValue) || (m_Value == Double.MinValue))
                                    m_Value = 0;
                                break;

                            default:
                                // Only QMIN, QMAX and QAVG are handled here; any other quantity
                                // throws.
                                throw new Exception("Not Valid Quantity " + parameter.Quantity.ToString());
                        }
                            sumsig = new SummaryComputedSignal(i, parameter, startTime, endTime, m_Value);                       
                        list.Add(sumsig);
                    }
                }
            }
            return list;
        }
   

        /// <summary>
        /// Resets the open interval's accumulators, data, mode and status. The stored per-interval
        /// lists are kept.
        /// </summary>
        public  void Clear()
        {
            _duration = 0;
            _sumTimesDuration = 0;            
            _maxValue = double.MinValue;
            _minValue = double.MaxValue;            
            if (_data != null) _data.Clear();
            _mode = DataMode.StandardData;
            _status = CalculatedStatus.Ok;
        }

        /// <summary>
        /// Resets only the named extreme to its sentinel; any other quantity is ignored.
        /// </summary>
        public void Reset(QuantityEnum quantity)
        {
            switch (quantity)
            { 
                case QuantityEnum.QMIN:
                    _minValue = Double.MaxValue;
                    break;
                case QuantityEnum.QMAX:
                    _maxValue = Double.MinValue;
                    break;
            }
        }

        /// <summary>
        /// Drops all stored durations and resets both extremes before the base reset.
        /// </summary>
        public override void Reset()
        {
            _durationList = new List<double>();
            _minValue = double.MaxValue;
            _maxValue = double.MinValue;
            base.Reset();
        }
    }
}
