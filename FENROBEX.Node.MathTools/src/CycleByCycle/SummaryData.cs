/*
 * Accumulates one parameter's per-cycle values into whichever summaries were requested: a vector
 * of each value, the minimum and maximum, and a duration-weighted sum that becomes an arithmetic
 * or RMS average. AddAttribute turns on flags and picks one delegate that runs exactly the
 * matching steps, so SummUp does no per-call branching; AddAttribute must therefore run before the
 * first SummUp. The caller sets DurationInSeconds, which is the divisor for the average. The
 * getters turn the accumulated state into computed signals. Reset starts a new period and keeps
 * the requested attributes and the chosen delegate.
 */
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Class That Handles The Cycle By Cycle  Events Summarry.
    /// </summary>
    public class SummaryData : ISummaryData
    {
        #region Members

        /// <summary>
        /// Describes the summary status state.
        /// </summary>
        public enum SummaryMode { StandardData, AllNaNs, AllZeros, AllOnes }

        /// <summary>
        /// Capacity of the vector; SummUpVectors writes one slot per call, so at most this many
        /// vector values fit between resets.
        /// </summary>
        int _NumberOfCycles;
        double[] _Data;
        /// <summary>
        /// Holds the sum of value times duration, or of value squared times duration for RMS.
        /// </summary>
        double _SumTimesDuration;
        /// <summary>
        /// Reset seeds these with opposite extremes so the first value replaces both; the summary
        /// getters treat a seed still in place as no data.
        /// </summary>
        double _MaxValue;
        double _MinValue;
        /// <summary>
        /// Next free slot in _Data, advanced only by the vector step.
        /// </summary>
        int _Counter;        
        /// <summary>
        /// SummUp never adds to this; the caller sets it, and the average divides by it.
        /// </summary>
        double _DurationInSeconds;
        /// <summary>
        /// AllZeros after Reset and StandardData once any nonzero value is summed; the other modes
        /// are set only through the property.
        /// </summary>
        SummaryMode _Mode;
        /// <summary>
        /// Only Reset assigns this, and always to Ok.
        /// </summary>
        SummaryStatus _Status;
        AvgCalculationType _AvgType;

        delegate void delegate_SummUp(double Value, double Duration);
        /// <summary>
        /// Null until AddAttribute selects a combination; SummUp calls it directly.
        /// </summary>
        delegate_SummUp DelgateSummUp;

        /// <summary>
        /// These flags are only ever set to true, and Reset leaves them alone, so requested
        /// attributes stay requested across periods.
        /// </summary>
        protected bool _DoVctor;
        protected bool _DoMinMax;
        protected bool _DoAvg;

        #endregion

        /// <summary>
        /// Constractur. Need to provide the expected size of data.
        /// </summary>
        public SummaryData(int NumberOfCycles, AvgCalculationType AvgType)
        {
            _NumberOfCycles = NumberOfCycles;
            _AvgType = AvgType;
            // The flags are still false here, so the vector stays null until Base is requested.
            Reset();
        }

        /// <summary>
        /// Add The RequestedAttributes
        /// </summary>
        public void AddAttribute(CodesAttribute Attribute)
        {
            // Min and Max share one flag because the same step keeps both.
            switch (Attribute)
            {
                case CodesAttribute.Base:
                    _DoVctor = true;
                    if (_Data == null)
                    {
                        // The vector is allocated only when vectors are requested. Reset gives a
                        // fresh vector while vectors stay requested.
                        _Data = new double[_NumberOfCycles];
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
                // An unrecognised attribute changes no flag, but the delegate is still re-selected
                // below.
                default:
                    break;
            }
            // The delegate is chosen from the combined flags after each call, so requesting Base
            // and then Avg ends with the vector-plus-average step. Each of the seven non-empty
            // flag combinations maps to one method; with no flags set, the delegate is left as it
            // was.
            if (_DoVctor && !_DoMinMax && !_DoAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpVectors);
            }
            if (!_DoVctor && _DoMinMax && !_DoAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpMinMax);
            }
            if (_DoVctor && _DoMinMax && !_DoAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);
            }
            // The average type chooses between the plain and the squared weighted sum; an
            // unsupported type throws here even when no average was requested.
            switch (_AvgType)
            {
                case AvgCalculationType.Arithmetic:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageArithmetic);
                    }
                    if (_DoVctor && !_DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                    }
                    if (!_DoVctor && _DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);
                    }
                    if (_DoVctor && _DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);
                    }
                    break;
                case AvgCalculationType.RMS:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageRMS);
                    }
                    if (_DoVctor && !_DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgRMS);
                    }
                    if (!_DoVctor && _DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMS);
                    }
                    if (_DoVctor && _DoMinMax && _DoAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMS);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Add a data value and duration.
        /// </summary>
        /// <param name="Value">Double data value.</param>
        /// <param name="Duration">Double duration of value in seconds.</param>
        public void SummUp(double Value, double Duration)
        {
            // An exact zero leaves the mode unchanged, so a period of only zeros reports AllZeros,
            // and the mode never goes back within a period.
            if (Value != 0)
            {
                _Mode = SummaryMode.StandardData;
            }
            // Throws NullReferenceException if AddAttribute has not been called yet.
            DelgateSummUp(Value, Duration);
        }

        void SummUpVectors(double Value, double Duration)
        {
            _Data[_Counter] = Value;
            _Counter++;
        }

        public void SummUpMinMax(double Value, double Duration)
        {
            // These are plain comparisons, so a NaN value never replaces either bound.
            if (_MaxValue < Value)
            {
                _MaxValue = Value;
            }
            if (_MinValue > Value)
            {
                _MinValue = Value;
            }
        }

        void SummUpAvarageArithmetic(double Value, double Duration)
        {
            _SumTimesDuration += Value * Duration;
        }

        void SummUpAvarageRMS(double Value, double Duration)
        {
            // Weighted squares let the getters take sqrt(sum / duration). Example: 3 for 0.5 s and
            // 4 for 0.5 s give 4.5 + 8 = 12.5, and with DurationInSeconds 1 the RMS is sqrt(12.5)
            // ≈ 3.54.
            _SumTimesDuration += Value * Value * Duration;
        }

        void SummUpVectorsAndMinMax(double Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
        }

        void SummUpVectorsAndAvgArithmetic(double Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        void SummUpVectorsAndAvgRMS(double Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        void SummUpMinMaxAndAvgArithmetic(double Value, double Duration)
        {
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        void SummUpMinMaxAndAvgRMS(double Value, double Duration)
        {
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        void SummUpVectorsAndMinMaxAndAvgArithmetic(double Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        void SummUpVectorsAndMinMaxAndAvgRMS(double Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        /// <summary>
        /// Reset The Summury Data.
        /// </summary>
        public void Reset()
        {
            _MaxValue = double.MinValue;
            _MinValue = double.MaxValue;
            // A new array is allocated instead of clearing the old one, so a vector already handed
            // out by GetBinaryComputedSignal keeps its values.
            _Data = _DoVctor ? new double[_NumberOfCycles] : null;
            _SumTimesDuration = 0;
            _Counter = 0;
            _Mode = SummaryMode.AllZeros;
            _Status = SummaryStatus.Ok;
        }

        /// <summary>
        /// Sum Of Values Time Durtaion .
        /// </summary>
        public double SumTimesDuration
        {
            get { return _SumTimesDuration; }
            set { _SumTimesDuration = value; }
        }

        /// <summary>
        /// Maximum Value.
        /// </summary>
        public double Max
        {
            get { return _MaxValue; }
            set { _MaxValue = value; }
        }

        /// <summary>
        /// Minimum Value.
        /// </summary>
        public double Min
        {
            get { return _MinValue; }
            set { _MinValue = value; }
        }

        /// <summary>
        /// Values collected per cycle.
        /// </summary>
        public double[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }        

        /// <summary>
        /// Get a descriptive status of the summary mode.
        /// </summary>
        public SummaryMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        /// <summary>
        /// Get a Status of the Summarry. 
        /// </summary>
        /// <returns>Status.</returns>
        public SummaryStatus Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// The duration of the summary data.
        /// </summary>
        public double DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        /// <summary>
        /// Gets a Binary Computed Signal of the Summarry.
        /// </summary>
        /// <param name="Parameter"></param>
        /// <returns></returns>
        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {           
            // Hands out the live array reference and the raw min/max, so an empty period still
            // shows the seeds here.
            BinaryComputedSignal ret = new BinaryComputedSignal()
            {
                AttributeVectors = _Data,
                MaxValue = _MaxValue,
                MinValue = _MinValue,
                SumTimesDuration = _SumTimesDuration
            };
            return ret;
        }

        /// <summary>
        /// Gets a Summary Computed Signal of the Summarry.
        /// </summary>
        /// <param name="Parameter"></param>
        /// <returns></returns>
        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            // In case the summary had no values to calculate the avg with 
            if (_MinValue == double.MaxValue)
            {
                // The seed is replaced in the field itself, not only in the result; after that,
                // comparisons with NaN keep min and max at NaN until Reset.
                _MinValue = double.NaN;
            }            
            if (_MaxValue == double.MinValue)
            {
                _MaxValue = double.NaN;
            }
            double Value = double.NaN;
            switch (Parameter.ParameterAttribute)
            {
                case CodesAttribute.Min:
                    Value = _MinValue;
                    break;
                case CodesAttribute.Max:
                    Value = _MaxValue;
                    break;
                case CodesAttribute.Avg:
                    // Zero duration gives NaN instead of a division.
                    if (_DurationInSeconds != 0)
                    {
                        switch (_AvgType)
                        {
                            case AvgCalculationType.Arithmetic:
                                // Example: 2 for 0.5 s and 4 for 0.5 s give a sum of 3, and
                                // divided by 1 s the average is 3.
                                Value = _SumTimesDuration / _DurationInSeconds;
                                break;
                            case AvgCalculationType.RMS:
                                Value = _SumTimesDuration / _DurationInSeconds;
                                Value = Math.Sqrt(Value);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                        // An average that lands exactly on a min/max seed value is reported as
                        // NaN.
                        if (Value == double.MaxValue || Value == double.MinValue)
                        {
                            Value = double.NaN;
                        }
                    }
                    else
                    {
                        Value = double.NaN;
                    }
                    break;
                default:
                    // Only Min, Max and Avg are handled here; any other attribute, including Base,
                    // throws.
                    throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute);                    
            }
            SummaryComputedSignal ret = new SummaryComputedSignal(Parameter, Value);
            return ret;
        }

        /// <summary>
        /// Get summary computedSignal containt all statistic attributes.
        /// </summary>
        /// <param name="Parameter"> ParameterCode.</param>
        /// <returns> List SummaryComputedSignal.</returns>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            if (_MinValue == double.MaxValue)
            {
                _MinValue = double.NaN;
            }
            if (_MaxValue == double.MinValue)
            {
                _MaxValue = double.NaN;
            }
            // Entries come out in the order Max, Min, Avg, each with its own clone of Parameter
            // carrying its attribute.
            List<SummaryComputedSignal> scsList = new List<SummaryComputedSignal>(3);
            // ***Max
            ParameterCode Pc_Max = (ParameterCode)Parameter.Clone();
            Pc_Max.ParameterAttribute = CodesAttribute.Max;
            SummaryComputedSignal scs_Max = new SummaryComputedSignal(Pc_Max, _MaxValue);
            scsList.Add(scs_Max);

            // ***Min
            ParameterCode Pc_Min = (ParameterCode)Parameter.Clone();
            Pc_Min.ParameterAttribute = CodesAttribute.Min;
            SummaryComputedSignal scs_Min = new SummaryComputedSignal(Pc_Min, _MinValue);
            scsList.Add(scs_Min);

            // ***Avg
            ParameterCode Pc_Avg = (ParameterCode)Parameter.Clone();
            Pc_Avg.ParameterAttribute = CodesAttribute.Avg;
            double Avg = double.NaN;
            // Avg is added only when the duration is nonzero, so the list holds two or three
            // entries.
            if (DurationInSeconds != 0)
            {
                switch (_AvgType)
                {
                    case AvgCalculationType.Arithmetic:
                        Avg = _SumTimesDuration / _DurationInSeconds;
                        break;
                    case AvgCalculationType.RMS:
                        Avg = _SumTimesDuration / _DurationInSeconds;
                        Avg = Math.Sqrt(Avg);
                        break;
                    default:
                        throw new NotSupportedException();
                }
                // Unlike GetSummaryComputedSignal, this check also turns an infinite average into
                // NaN.
                if (Avg == double.MaxValue || Avg == double.MinValue || double.IsInfinity(Avg))
                {
                    Avg = double.NaN;
                }
                SummaryComputedSignal scs_Avg = new SummaryComputedSignal(Pc_Avg, Avg);
                scsList.Add(scs_Avg);
            }
            return scsList;
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data");
        }
    }
}
