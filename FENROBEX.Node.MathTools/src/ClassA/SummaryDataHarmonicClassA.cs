/*
 * Accumulates per-harmonic statistics from a stream of sample lists, where position i in each list
 * is harmonic i. AddAttribute switches on outputs: raw vectors, min/max and a duration-weighted
 * average (arithmetic or RMS). It stores the summing routine that matches the active set in a
 * delegate, and SummUp sends every sample through that delegate. Each harmonic starts as AllZeros
 * and becomes StandardData after its first non-zero, non-NaN value, and the summary getters leave
 * out harmonics still marked AllZeros. Averages divide the weighted sums by DurationInSeconds,
 * which the caller sets, and Reset clears the data while keeping the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class SummaryDataHarmonicClassA : ISummaryData
    {
        /// <summary>
        /// The summing methods here only move a harmonic from AllZeros to StandardData.
        /// </summary>
        public enum SummaryMode { StandardData, AllNaNs, AllZeros, AllOnes }
        /// <summary>
        /// Raw samples per harmonic in arrival order; filled only when the Base attribute is
        /// active.
        /// </summary>
        protected Dictionary<int, List<double>> _Data;
        /// <summary>
        /// Per harmonic, the sum of value × duration (arithmetic) or value² × duration (RMS);
        /// dividing by the total duration gives the average.
        /// </summary>
        protected Dictionary<int, double> _SumTimesDuration;
        /// <summary>
        /// Running extremes per harmonic, seeded from the first sample after Reset.
        /// </summary>
        protected Dictionary<int, double> _MaxValue;
        protected Dictionary<int, double> _MinValue;
        /// <summary>
        /// Keyed by position in the sample list; SummUp seeds every position with AllZeros on the
        /// first sample after Reset.
        /// </summary>
        protected Dictionary<int, SummaryMode> _Mode;
        protected int _Counter;
        /// <summary>
        /// Divisor for the averages in this class. Only the property setter changes it; Reset and
        /// the summing methods do not.
        /// </summary>
        private double _DurationInSeconds;
        protected bool _DoVctor;
        protected bool _DoMinMax;
        protected bool _DoAvg;
        protected SummaryStatus _Status;
        protected AvgCalculationType _AvgType;
        private delegate void delegate_SummUp(List<double> Value, double Duration);
        /// <summary>
        /// Set by AddAttribute for the active combination of vectors, min/max and average. SummUp
        /// invokes it directly, so AddAttribute must have turned on at least one output first.
        /// </summary>
        private delegate_SummUp DelgateSummUp;

        /// <summary>
        /// Reset creates the dictionaries; no output is active until AddAttribute is called.
        /// </summary>
        public SummaryDataHarmonicClassA(AvgCalculationType AvgType)
        {
            _AvgType = AvgType;
            Reset();
        }

        /// <summary>
        /// Flags only accumulate: each call can switch more outputs on and none off, and then the
        /// delegate is chosen again from the whole set. Example: Base, then MinMaxAvg with RMS,
        /// selects SummUpVectorsAndMinMaxAndAvgRMS. Attribute values not listed change no flag.
        /// </summary>
        public void AddAttribute(CodesAttribute Attribute)
        {
            switch (Attribute)
            {
                case CodesAttribute.Base:
                    _DoVctor = true;
                    if (_Data == null)
                        _Data = new Dictionary<int, List<double>>();
                    break;
                case CodesAttribute.Min:
                case CodesAttribute.Max:
                    _DoMinMax = true; break;
                case CodesAttribute.Avg:
                    _DoAvg = true; break;
                case CodesAttribute.MinMaxAvg:
                    _DoMinMax = true;
                    _DoAvg = true;
                    break;
            }

            // The three combinations without an average do not depend on the average type.
            if (_DoVctor && !_DoMinMax && !_DoAvg)
                DelgateSummUp = SummUpVectors;
            if (!_DoVctor && _DoMinMax && !_DoAvg)
                DelgateSummUp = SummUpMinMax;
            if (_DoVctor && _DoMinMax && !_DoAvg)
                DelgateSummUp = SummUpVectorsAndMinMax;

            // This switch runs on every call, so an average type other than Arithmetic or RMS
            // throws NotSupportedException even when no average was requested.
            switch (_AvgType)
            {
                case AvgCalculationType.Arithmetic:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpAvarageArithmetic;
                    if (_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpVectorsAndAvgArithmetic;
                    if (!_DoVctor && _DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpMinMaxAndAvgArithmetic;
                    if (_DoVctor && _DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgArithmetic;
                    break;
                case AvgCalculationType.RMS:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpAvarageRMS;
                    if (_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpVectorsAndAvgRMS;
                    if (!_DoVctor && _DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpMinMaxAndAvgRMS;
                    if (_DoVctor && _DoMinMax && _DoAvg)
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgRMS;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public void SummUp(List<double> Value, double Duration)
        {
            // Seeding happens only while _Mode is empty, so the first sample's length fixes which
            // positions get an entry.
            if (_Mode.Count == 0)
                for (int i = 0; i < Value.Count; i++)
                    _Mode.Add(i, SummaryMode.AllZeros);
            DelgateSummUp(Value, Duration);
        }

        protected void SummUpVectors(List<double> Value, double Duration)
        {
            // First sample: one list per position, with room for 300 samples. Later samples index
            // these lists, so a longer sample list throws KeyNotFoundException.
            if (_Data.Count == 0)
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    double value = Value[i];
                    List<double> list = new List<double>(300);
                    _Data.Add(i, list);
                    _Data[i].Add(value);
                    // One non-zero, non-NaN value marks the harmonic StandardData for good; NaN
                    // and 0.0 leave its mode unchanged.
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    var value = Value[i];
                    _Data[i].Add(value);
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }
                }
            }
        }

        protected void SummUpMinMax(List<double> Value, double Duration)
        {
            if (_MaxValue.Count == 0)
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    var value = Value[i];
                    // The first sample seeds both extremes.
                    _MaxValue.Add(i, value);
                    _MinValue.Add(i, value);
                    if (!double.IsNaN(value) && value != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    var value = Value[i];
                    // Comparisons with NaN are false, so a NaN sample never replaces a stored
                    // extreme.
                    if (_MaxValue[i] < value)
                        _MaxValue[i] = value;
                    if (_MinValue[i] > value)
                        _MinValue[i] = value;
                    if (!double.IsNaN(value) && value != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }
                }
            }
        }

        protected virtual void SummUpAvarageArithmetic(List<double> Value, double Duration)
        {
            if (_SumTimesDuration.Count == 0)
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    // Weighting by duration makes the final sum divided by the total duration a
                    // time-weighted mean: 2 for 1 s, then 4 for 3 s, sums to 14, and 14 / 4 = 3.5.
                    double value = Value[i] * Duration;
                    _SumTimesDuration.Add(i, value);
                    // The check is on the product, so a zero duration leaves the mode unchanged
                    // even for a non-zero value.
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }

                }
            }
            else
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    var value = Value[i] * Duration;
                    _SumTimesDuration[i] = _SumTimesDuration[i] + value;
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }

                }
            }
        }

        protected virtual void SummUpAvarageRMS(List<double> Value, double Duration)
        {
            if (_SumTimesDuration.Count == 0)
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    // Squares are weighted by duration; the getters divide by the total and take
                    // the square root. With 2 for 1 s and 4 for 3 s: 4 + 48 = 52, 52 / 4 = 13,
                    // root about 3.61.
                    double value = Value[i] * Value[i] * Duration;
                    _SumTimesDuration.Add(i, value);
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }

                }
            }
            else
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    var value = Value[i] * Value[i] * Duration;
                    _SumTimesDuration[i] = _SumTimesDuration[i] + value;
                    if (!double.IsNaN(value) && (value) != 0.0)
                    {
                        _Mode[i] = SummaryMode.StandardData;
                    }

                }
            }
        }

        /// <summary>
        /// The combined routines call the single ones in turn on the same sample; each part adds to
        /// its own dictionary and marks _Mode the same way.
        /// </summary>
        protected void SummUpVectorsAndMinMax(List<double> Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
        }

        protected void SummUpVectorsAndAvgArithmetic(List<double> Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        protected void SummUpVectorsAndAvgRMS(List<double> Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        protected void SummUpMinMaxAndAvgArithmetic(List<double> Value, double Duration)
        {
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        protected void SummUpMinMaxAndAvgRMS(List<double> Value, double Duration)
        {
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgArithmetic(List<double> Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageArithmetic(Value, Duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMS(List<double> Value, double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
            SummUpAvarageRMS(Value, Duration);
        }

        /// <summary>
        /// Clears accumulated data but keeps the flags, the delegate, the average type and
        /// DurationInSeconds, so summing restarts with the same setup. _Mode is replaced by a new
        /// dictionary rather than cleared, so one obtained earlier through Mode keeps its entries.
        /// </summary>
        public void Reset()
        {
            if (_MaxValue == null)
                _MaxValue = new Dictionary<int, double>(10);
            else
                _MaxValue.Clear();
            if (_MinValue == null)
                _MinValue = new Dictionary<int, double>(10);
            else
                _MinValue.Clear();
            if (_SumTimesDuration == null)
                _SumTimesDuration = new Dictionary<int, double>(10);
            else
                _SumTimesDuration.Clear();
            if (_Data == null)
                _Data = new Dictionary<int, List<double>>(10);
            else
                _Data.Clear();

            _Counter = 0;
            _Mode = new Dictionary<int, SummaryMode>(8);
            _Status = SummaryStatus.Ok;
        }

        /// <summary>
        /// These properties return the live dictionaries, so caller changes affect later summing
        /// and getters.
        /// </summary>
        public Dictionary<int, double> SumTimesDuration
        {
            get { return _SumTimesDuration; }
        }

        public Dictionary<int, double> Max
        {
            get { return _MaxValue; }
        }

        public Dictionary<int, double> Min
        {
            get { return _MinValue; }
        }

        public Dictionary<int, List<double>> Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Assigning a non-empty dictionary stops SummUp from seeding AllZeros entries.
        /// </summary>
        public Dictionary<int, SummaryMode> Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public double DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        public SummaryStatus Status
        {
            set { _Status = value; }
            get { return _Status; }
        }

        /// <summary>
        /// One signal per harmonic with raw samples, carrying the extremes and the raw weighted sum
        /// instead of an average. Vectors, min/max and the average must all be summed, or a lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            List<BinaryComputedSignal> returnList = new List<BinaryComputedSignal>(_Data.Count);

            foreach (var harmonik in _Data.Keys)
            {
                BinaryComputedSignal BinCompSignalVector = new BinaryComputedSignal();
                BinCompSignalVector.AttributeVectors = _Data[harmonik].ToArray();
                BinCompSignalVector.MaxValue = _MaxValue[harmonik];
                BinCompSignalVector.MinValue = _MinValue[harmonik];
                BinCompSignalVector.SumTimesDuration = _SumTimesDuration[harmonik];

                SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                signalCode.SingleHarmonicNumber = harmonik;

                returnList.Add(BinCompSignalVector);
            }
            return returnList;
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            List<SummaryComputedSignal> returnList = new List<SummaryComputedSignal>(50);

            // Results carry no timestamps here; only the value and the harmonic's code are set.
            if (Parameter.ParameterAttribute == CodesAttribute.Min)
            {
                foreach (var harmonik in _MinValue.Keys)
                {
                    if (_Mode[harmonik]!=SummaryMode.AllZeros)
                    {
                        double valueMin = double.NaN;
                        // A minimum equal to double.MaxValue is reported as NaN, and a maximum
                        // equal to double.MinValue likewise.
                        if (_MinValue[harmonik] != double.MaxValue)
                            valueMin = _MinValue[harmonik];

                        SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                        signalCode.SingleHarmonicNumber = harmonik;

                        SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, valueMin);
                        returnList.Add(aComputedSignal);
                    }
                }
            }
            else if (Parameter.ParameterAttribute == CodesAttribute.Max)
            {
                foreach (var harmonik in _MaxValue.Keys)
                {
                    if (_Mode[harmonik] != SummaryMode.AllZeros)
                    {

                        double valueMax = double.NaN;
                        if (_MaxValue[harmonik] != double.MinValue)
                            valueMax = _MaxValue[harmonik];

                        SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                        signalCode.SingleHarmonicNumber = harmonik;

                        SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, valueMax);
                        returnList.Add(aComputedSignal);
                    }
                }
            }
            else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
            {
                double valueAvg = double.NaN;
                foreach (var harmonik in _SumTimesDuration.Keys)
                {
                    if (_Mode[harmonik] != SummaryMode.AllZeros)
                    {
                        // A zero DurationInSeconds, including one never set, gives NaN.
                        if (DurationInSeconds != 0.0)
                        {
                            switch (_AvgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                    valueAvg = _SumTimesDuration[harmonik] / DurationInSeconds;
                                    break;
                                case AvgCalculationType.RMS:
                                    valueAvg = _SumTimesDuration[harmonik] / _DurationInSeconds;
                                    valueAvg = Math.Sqrt(valueAvg);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }
                        }
                        else
                            valueAvg = double.NaN;


                        SingleHarmonicCode signalCode = (SingleHarmonicCode)Parameter.Clone();
                        signalCode.SingleHarmonicNumber = harmonik;

                        SummaryComputedSignal aComputedSignal = new SummaryComputedSignal(signalCode, valueAvg);
                        returnList.Add(aComputedSignal);
                    }
                }
            }
            else
                throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute);

            return returnList;
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            // Three signals are added per harmonic, in the order Max, Min, Avg.
            List<SummaryComputedSignal> returnList = new List<SummaryComputedSignal>(3);

            // Iterates the min/max keys, so min/max summing must be on; a sum entry is needed only
            // when DurationInSeconds is non-zero.
            foreach (var harmonik in _MinValue.Keys)
            {
                if (_Mode[harmonik] != SummaryMode.AllZeros)
                {
                    double valueMax = double.NaN;
                    if (_MaxValue[harmonik] != double.MinValue)
                        valueMax = _MaxValue[harmonik];
                    
                    SingleHarmonicCode signalCodeMax = (SingleHarmonicCode) Parameter.Clone();
                    signalCodeMax.ParameterAttribute = CodesAttribute.Max;
                    signalCodeMax.SingleHarmonicNumber = harmonik;

                    SummaryComputedSignal computedSignalMax =new SummaryComputedSignal(signalCodeMax, valueMax);
                    returnList.Add(computedSignalMax);


                    double valueMin = double.NaN;
                    if (_MinValue[harmonik] != double.MaxValue)
                        valueMin = _MinValue[harmonik];
                    
                    SingleHarmonicCode signalCodeMin = (SingleHarmonicCode)Parameter.Clone();
                    signalCodeMin.ParameterAttribute = CodesAttribute.Min;
                    signalCodeMin.SingleHarmonicNumber = harmonik;

                    SummaryComputedSignal computedSignalMin=new SummaryComputedSignal(signalCodeMin, valueMin);
                    returnList.Add(computedSignalMin);



                    SingleHarmonicCode signalCodeAvg = (SingleHarmonicCode)Parameter.Clone();
                    signalCodeAvg.ParameterAttribute = CodesAttribute.Avg;
                    signalCodeAvg.SingleHarmonicNumber = harmonik;

                    double valueAvg = double.NaN;
                    if (DurationInSeconds != 0.0)
                    {
                        switch (_AvgType)
                        {
                            case AvgCalculationType.Arithmetic:
                                valueAvg = _SumTimesDuration[harmonik] / _DurationInSeconds;
                                break;
                            case AvgCalculationType.RMS:
                                valueAvg = _SumTimesDuration[harmonik] / _DurationInSeconds;
                                valueAvg = Math.Sqrt(valueAvg);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }

                    // An average exactly equal to double.MaxValue or double.MinValue is reported
                    // as NaN, like the extremes.
                    if (valueAvg == double.MaxValue || valueAvg == double.MinValue)
                        valueAvg = double.NaN;

                    SummaryComputedSignal computedSignalAvg = new SummaryComputedSignal(signalCodeAvg,valueAvg);
                    returnList.Add(computedSignalAvg);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Always throws; results come only through the all-harmonics and all-attributes methods
        /// above.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(FENROBEX.Server.Common.Data.Codes.ParameterCode Parameter)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws, like GetBinaryComputedSignal.
        /// </summary>
        public SummaryComputedSignal GetSummaryComputedSignal(FENROBEX.Server.Common.Data.Codes.ParameterCode Parameter)
        {
            throw new NotSupportedException();
        }
    }
}
