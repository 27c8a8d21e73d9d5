/*
 * Aggregates a calculated parameter over intervals, keeping a minimum, a maximum and a
 * duration-weighted sum from which an arithmetic or RMS average is derived. Samples arrive through
 * the SummUp overrides, which add each valid sample's duration to _duration. CloseCalculatedData
 * appends that duration to _durationList and then runs the base close. GetBinaryComputedSignal
 * reports the running totals of the interval still open, while GetSummaryComputedSignal builds one
 * signal per stored interval, or a single clipped-counter signal. The time lists must be assigned
 * through the write-only properties before IsEmpty or the Get methods are used.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation
{
    public class CalculatedDataAggregation : BaseCalculatedData
    {
        /// <summary>
        /// Total duration of the open interval's samples whose value and duration are both non-NaN.
        /// It is the divisor of the average.
        /// </summary>
        protected double _duration;
        /// <summary>
        /// Gets one entry per CloseCalculatedData. GetSummaryComputedSignal reads entry i together
        /// with _sumTimesDurationList[i], so the two lists must stay index-aligned.
        /// </summary>
        protected List<double> _durationList;
        protected List<long> _startTimeInterval;
        protected List<long> _endTimeInterval;
        /// <summary>
        /// These two lists give each interval's bounds by index, while the two interval lists above
        /// are handed on whole as signal attributes.
        /// </summary>
        protected List<long> _startTimeList;
        protected List<long> _endTimeList;


        public CalculatedDataAggregation(int numberOfGroups, AvgCalculationType avgType) : base(numberOfGroups, avgType)    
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
        protected override void SummUpAvarageArithmetic(double value, double duration ,int binaryIndex = 0)
        {
            // Duration counts only when both value and duration are numbers. The base call always
            // gets binaryIndex 0, whatever the caller passed.
            if (!Double.IsNaN(value) && !Double.IsNaN(duration)) _duration += duration;
            base.SummUpAvarageArithmetic(value, duration,0);
        }

        protected override void SummUpAvarageRMS(double value, double duration, int binaryIndex = 0)
        {
            if (!Double.IsNaN(value) && !Double.IsNaN(duration)) _duration += duration;
            base.SummUpAvarageRMS(value, duration,0);
        }
       
        protected override void SummUpMinMaxAndAvgArithmetic(double value, double duration, int binaryIndex = 0) 
        {
            // Comparisons with NaN are false, so NaN samples never change min or max. This
            // override does not call the base method.
            if (_maxValue < value) _maxValue = value;
            if (_minValue > value)  _minValue = value;
            if (!Double.IsNaN(value) && !Double.IsNaN(duration))
            {
                // Example: a value of 2 for 1 s and 5 for 3 s give a weighted sum of 17 over 4 s,
                // which averages to 4.25.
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
                // Weighting the squares gives a time-weighted RMS. Example: 3 for 1 s and 4 for 1
                // s give 25 over 2 s, so the result is the root of 12.5, about 3.54.
                _sumTimesDuration += value * value * duration;
                _duration += duration;
            }
        }
        //---------[Interface]

        public override BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            
            BinaryComputedSignal s = new BinaryComputedSignal()
                {
                    AttributeVectors = this.Data,
                    MaxValue = _maxValue,
                    MinValue = _minValue
                };

            // Uses the running totals of the open interval. With no valid samples, _duration is 0
            // and 0/0 gives NaN.
            s.SetAvg(_avgType == AvgCalculationType.RMS ? Math.Sqrt(_sumTimesDuration / _duration) : _sumTimesDuration / _duration);
            s.AttributeStartTime = _startTimeInterval;
            s.AttributeEndTime = _endTimeInterval;                                                        
            return s;
        }                        
        

        public override List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> list = new List<SummaryComputedSignal>(_startTimeList.Count);            
            // The clipped counter yields a single signal carrying the interval lists and the
            // attribute data, which is null when no data exists. Every other quantity yields one
            // signal per interval.
            if (parameter.Quantity == QuantityEnum.ClipedSummaryCounter)
            {
                double[] attr = null;
                if (_data != null)
                    attr = this.Data;
                SummaryComputedSignal sumSig = new SummaryComputedSignal(parameter, _startTimeInterval, _endTimeInterval, attr);                
                list.Add(sumSig);
            }
            else
            {
                for (int i = 0; i < _startTimeList.Count; i++)
                {
                    long startTime = _startTimeList[i];
                    long endTime = _endTimeList[i];
                    double m_Value = 0;
                    
                    // An interval with a zero start or end time produces no signal, so the list
                    // can be shorter than _startTimeList.
                    if ((startTime != 0) && (endTime != 0))
                    {
                        // A min or max still at its start sentinel means the interval had no
                        // sample. It is overwritten with NaN in the stored list itself, so the
                        // change persists for later calls.
                        if (_minValueList[i] == double.MaxValue) 
                        {
                            _minValueList[i] = double.NaN;
                        }
                        if (_maxValueList[i] == double.MinValue) 
                        {
                            _maxValueList[i] = double.NaN;
                        }
                        m_Value = double.NaN;
                        
                        SummaryComputedSignal sumsig;

                        switch (parameter.Quantity)
                        {
                            case QuantityEnum.QMIN:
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
                                // A result equal to a sentinel value is reported as NaN.
                                if ((m_Value == Double.MaxValue) || (m_Value == Double.MinValue))
                                    m_Value = Double.NaN;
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
        /// lists, including _durationList, are kept.
        /// </summary>
        public void Clear()
        {
            _duration = 0;
            _sumTimesDuration = 0;            
            _maxValue = double.MinValue;
            _minValue = double.MaxValue;            
            if (_data != null)
                _data.Clear();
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
