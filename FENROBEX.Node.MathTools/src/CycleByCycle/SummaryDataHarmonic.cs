/*
 * Accumulates statistics per harmonic over one measurement interval and turns them into computed
 * signals. AddAttribute records which results are wanted and picks one summing routine for that
 * mix and the average type. SummUp then tracks each harmonic's mode and forwards every value to
 * that routine, which fills per-cycle vectors, running min and max, and duration-weighted sums.
 * Afterwards the caller sets DurationInSeconds and calls the Get methods, which turn sums into
 * averages and turn untouched min or max sentinels into NaN. Reset empties the collected data but
 * keeps the chosen attributes and routine.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    public class SummaryDataHarmonic : ISummaryData
    {
        /// <summary>
        /// Length of each harmonic's vector. One harmonic can take at most this many values between
        /// resets; SummUpVectors throws IndexOutOfRangeException on the next one.
        /// </summary>
        int _NumberOfCycles;
        Dictionary<int, double[]> _Data;
        /// <summary>
        /// Per harmonic, the sum of Value times Duration for the arithmetic average, or of Value
        /// squared times Duration for RMS.
        /// </summary>
        Dictionary<int, double> _SumTimesDuration;
        /// <summary>
        /// On a harmonic's first value this starts at double.MinValue and _MinValue at
        /// double.MaxValue. The sentinels survive only if no comparison succeeded, for example when
        /// every value was NaN.
        /// </summary>
        Dictionary<int, double> _MaxValue;
        Dictionary<int, double> _MinValue;
        /// <summary>
        /// Next free slot in each harmonic's vector, which is also the count of values stored so
        /// far.
        /// </summary>
        Dictionary<int, int> _Counter;

        public enum SummaryMode { StandardData, AllNaNs, AllZeros, AllOnes }
        /// <summary>
        /// SummUp itself sets only AllZeros and StandardData; other modes come only through AddMode
        /// or the Mode setter.
        /// </summary>
        Dictionary<int, SummaryMode> _Mode;

        /// <summary>
        /// Interval that the averages are divided by. Nothing in SummUp sets it, so it must be
        /// assigned before averages are read; a value of 0 yields NaN averages.
        /// </summary>
        double _DurationInSeconds;

        AvgCalculationType _AvgType;
        /// <summary>
        /// Null until the first AddAttribute call, so SummUp needs at least one AddAttribute call
        /// first.
        /// </summary>
        delegate_SummUp DelgateSummUp;

        public SummaryDataHarmonic(int NumberOfCycles, AvgCalculationType AvgType)
        {
            _NumberOfCycles = NumberOfCycles;
            _AvgType = AvgType;
            // Reset creates all dictionaries; no summing routine exists until AddAttribute.
            Reset();
        }

        /// <summary>
        /// These flags are only ever set to true, so attributes accumulate across AddAttribute
        /// calls and stay in force after Reset.
        /// </summary>
        protected bool _DoVctor;
        protected bool _DoMinMax;
        protected bool _DoAvg;

        #region "Add Attribute"
        /// <summary>
        /// Each call first adds to the flags, then re-picks the routine for the whole combined set.
        /// For example, Base followed by Avg with Arithmetic ends on SummUpVectorsAndAvgArithmetic.
        /// An attribute outside the handled cases changes no flag but still re-runs the selection.
        /// Any average type other than Arithmetic or RMS throws on every call, even when no average
        /// was asked for.
        /// </summary>
        public void AddAttribute(FENROBEX.Server.Common.Data.Codes.CodesAttribute Attribute)
        {
            switch (Attribute)
            {
                case CodesAttribute.Base:
                    _DoVctor = true;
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

            }//switch(Attribute) 

            // The three combinations without an average do not depend on the average type, so they
            // are chosen before the switch.
            if (_DoVctor && !_DoMinMax && !_DoAvg)
                DelgateSummUp = new delegate_SummUp(SummUpVectors);

            if (!_DoVctor && _DoMinMax && !_DoAvg)
                DelgateSummUp = new delegate_SummUp(SummUpMinMax);

            if ((_DoVctor) && (_DoMinMax) && !_DoAvg)
                DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);

            // When an average is wanted, the type decides between the plain weighted sum and the
            // squared weighted sum.
            switch (_AvgType)
            {
                case AvgCalculationType.Arithmetic:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageArithmetic);

                    if ((_DoVctor) && !_DoMinMax && _DoAvg)
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);

                    if (!_DoVctor && (_DoMinMax) && _DoAvg)
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmetic);

                    if ((_DoVctor) && (_DoMinMax) && _DoAvg)
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmetic);
                    break;

                case AvgCalculationType.RMS:
                    if (!_DoVctor && !_DoMinMax && _DoAvg)
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageRMS);

                    if ((_DoVctor) && !_DoMinMax && (_DoAvg))
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgRMS);

                    if (!(_DoVctor) && (_DoMinMax) && (_DoAvg))
                        DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMS);

                    if ((_DoVctor) && (_DoMinMax) && (_DoAvg))
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMS);
                    break;

                default:
                    throw new NotSupportedException();
            }// switch (_AvgType) 
        }
        #endregion

        #region "SummUp"

        /// <summary>
        /// A harmonic is registered as AllZeros when first seen and becomes StandardData on its
        /// first non-zero value. NaN counts as non-zero, because NaN != 0.0 is true. The mode does
        /// not go back to AllZeros before Reset, and the summary getters leave out harmonics still
        /// marked AllZeros.
        /// </summary>
        public void SummUp(int Harmonic, double Value, double Duration)
        {
            if (!_Mode.ContainsKey(Harmonic))
                _Mode.Add(Harmonic, SummaryMode.AllZeros);

            if (Value != 0.0)
                _Mode[Harmonic] = SummaryMode.StandardData;

            DelgateSummUp(Harmonic, Value, Duration);
        }
        delegate void delegate_SummUp(int Harmonic, double Value, double Duration); //Do not change delegate parameters!

        #region "Vectors"
        void SummUpVectors(int Harmonic, double Value, double Duration)
        {
            if (!_Data.ContainsKey(Harmonic))
            {
                _Data.Add(Harmonic, new double[_NumberOfCycles]);
                _Counter.Add(Harmonic, 0);
            }
            // The counter is the write position. The array is allocated with NumberOfCycles slots
            // on first use, so values land in call order.
            int i = _Counter[Harmonic];
            _Data[Harmonic][i] = Value;
            _Counter[Harmonic]++;
        }
        #endregion

        #region "Min and Max"
        /// <summary>
        /// For example, values 3, -1 and 5 leave Max at 5 and Min at -1. A NaN value changes
        /// neither, because comparisons with NaN are false.
        /// </summary>
        public void SummUpMinMax(int Harmonic, double Value, double Duration)
        {
            if (!_MaxValue.ContainsKey(Harmonic))
            {
                _MaxValue.Add(Harmonic, double.MinValue);
                _MinValue.Add(Harmonic, double.MaxValue);
            }
            if (_MaxValue[Harmonic] < Value)
                _MaxValue[Harmonic] = Value;
            if (_MinValue[Harmonic] > Value)
                _MinValue[Harmonic] = Value;
        }
        #endregion

        #region "Avarage"

        /// <summary>
        /// For example, 2 for 0.02 s and 4 for 0.02 s sum to 0.12; with DurationInSeconds 0.04 the
        /// getters later report 3.
        /// </summary>
        void SummUpAvarageArithmetic(int Harmonic, double Value, double Duration)
        {
            if (!_SumTimesDuration.ContainsKey(Harmonic))
                _SumTimesDuration.Add(Harmonic, 0);
            _SumTimesDuration[Harmonic] += Value * Duration;
        }

        /// <summary>
        /// The same values 2 and 4 for 0.02 s each sum to 0.4; with DurationInSeconds 0.04 the
        /// getters later report sqrt(10), about 3.162.
        /// </summary>
        void SummUpAvarageRMS(int Harmonic, double Value, double Duration)
        {
            if (!_SumTimesDuration.ContainsKey(Harmonic))
                _SumTimesDuration.Add(Harmonic, 0);
            _SumTimesDuration[Harmonic] += Value * Value * Duration;
        }
        #endregion

        #region "Combinations"

        /// <summary>
        /// The combination routines call the single routines one after another with the same
        /// arguments. None of them reads another's result, so their order does not matter.
        /// </summary>
        void SummUpVectorsAndMinMax(int Harmonic, double Value, double Duration)
        {
            SummUpVectors(Harmonic, Value, Duration);

            SummUpMinMax(Harmonic, Value, Duration);

        }

        void SummUpVectorsAndAvgArithmetic(int Harmonic, double Value, double Duration)
        {
            SummUpVectors(Harmonic, Value, Duration);

            SummUpAvarageArithmetic(Harmonic, Value, Duration);
        }

        void SummUpVectorsAndAvgRMS(int Harmonic, double Value, double Duration)
        {
            SummUpVectors(Harmonic, Value, Duration);

            SummUpAvarageRMS(Harmonic, Value, Duration);
        }

        void SummUpMinMaxAndAvgArithmetic(int Harmonic, double Value, double Duration)
        {
            SummUpMinMax(Harmonic, Value, Duration);

            SummUpAvarageArithmetic(Harmonic, Value, Duration);
        }

        void SummUpMinMaxAndAvgRMS(int Harmonic, double Value, double Duration)
        {
            SummUpMinMax(Harmonic, Value, Duration);

            SummUpAvarageRMS(Harmonic, Value, Duration);
        }

        void SummUpVectorsAndMinMaxAndAvgArithmetic(int Harmonic, double Value, double Duration)
        {
            SummUpVectors(Harmonic, Value, Duration);

            SummUpMinMax(Harmonic, Value, Duration);

            SummUpAvarageArithmetic(Harmonic, Value, Duration);
        }

        void SummUpVectorsAndMinMaxAndAvgRMS(int Harmonic, double Value, double Duration)
        {
            SummUpVectors(Harmonic, Value, Duration);

            SummUpMinMax(Harmonic, Value, Duration);

            SummUpAvarageRMS(Harmonic, Value, Duration);
        }
        #endregion
        #endregion
        
        /// <summary>
        /// New dictionaries replace the old ones, so dictionaries obtained earlier through Data,
        /// Max, Min, Mode or SumTimesDuration keep the old values. The flags, the chosen routine,
        /// the average type and DurationInSeconds are left as they are.
        /// </summary>
        public void Reset()
        {
            _MaxValue = new Dictionary<int, double>();
            _MinValue = new Dictionary<int, double>();
            _SumTimesDuration = new Dictionary<int, double>();
            _Data = new Dictionary<int, double[]>();
            _Counter = new Dictionary<int, int>();
            _Mode = new Dictionary<int, SummaryMode>();
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
        }

        #region "Properties"
        public Dictionary<int, double> SumTimesDuration
        {
            // Returns the live dictionary, not a copy, until the next Reset replaces it.
            get { return _SumTimesDuration; }
        }
        /// <summary>
        /// Inserts or overwrites one harmonic's sum without going through SummUp, so no Mode entry
        /// is made. The getters read Mode for every key they emit, so an entry is needed there too.
        /// </summary>
        public void AddSumTimesDuration(int Harmonic, double Value)
        {
            if (_SumTimesDuration.ContainsKey(Harmonic))
                _SumTimesDuration[Harmonic] = Value;
            else
                _SumTimesDuration.Add(Harmonic, Value);
        }

        public Dictionary<int, double> Max
        {
            get { return _MaxValue; }
        }
        /// <summary>
        /// Same insert-or-overwrite as AddSumTimesDuration, applied to the max.
        /// </summary>
        public void AddMax(int Harmonic, double Value)
        {
            if (_MaxValue.ContainsKey(Harmonic))
                _MaxValue[Harmonic] = Value;
            else
                _MaxValue.Add(Harmonic, Value);
        }


        public Dictionary<int, double> Min
        {
            get { return _MinValue; }
        }
        /// <summary>
        /// Same insert-or-overwrite, applied to the min.
        /// </summary>
        public void AddMin(int Harmonic, double Value)
        {
            if (_MinValue.ContainsKey(Harmonic))
                _MinValue[Harmonic] = Value;
            else
                _MinValue.Add(Harmonic, Value);
        }

        public Dictionary<int, double[]> Data
        {
            get { return _Data; }
        }
        /// <summary>
        /// Stores the given array reference as it is and leaves the counter untouched.
        /// </summary>
        public void AddData(int Harmonic, double[] Values)
        {
            if (_Data.ContainsKey(Harmonic))
                _Data[Harmonic] = Values;
            else
                _Data.Add(Harmonic, Values);
        }


        public Dictionary<int, SummaryMode> Mode
        {
            get { return _Mode; }
            // Replacing the dictionary changes which modes every getter reads.
            set { _Mode = value; }
        }
        public void AddMode(int Harmonic, SummaryMode Value)
        {
            if (_Mode.ContainsKey(Harmonic))
                _Mode[Harmonic] = Value;
            else
                _Mode.Add(Harmonic, Value);
        }



        public double DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        FENROBEX.Node.Common.Data.Enums.SummaryStatus _Status;
        public FENROBEX.Node.Common.Data.Enums.SummaryStatus Status { get { return _Status; } }
        #endregion

        #region "Converter to Computed Signals"
        /// <summary>
        /// Builds one signal per harmonic found in _Data, carrying its vector, max, min and
        /// duration sum. Each of those harmonics must therefore also have min, max and sum entries.
        /// Unlike the summary getters, this keeps AllZeros harmonics and passes the raw sentinels
        /// through.
        /// </summary>
        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            List<BinaryComputedSignal> ls = new List<BinaryComputedSignal>(_Data.Count);
            foreach (int i in _Data.Keys)
            {
                BinaryComputedSignal sc = new BinaryComputedSignal();
                sc.AttributeVectors = _Data[i];
                sc.MaxValue = _MaxValue[i];
                sc.MinValue = _MinValue[i];
                sc.SumTimesDuration = _SumTimesDuration[i];
                SingleHarmonicCode row = (SingleHarmonicCode)Parameter.Clone();
                row.SingleHarmonicNumber = i;
                ls.Add(sc);
            }
            return ls;
        }

        /// <summary>
        /// Picks the dictionary that matches the parameter's attribute and emits one signal per
        /// harmonic in it. AllZeros harmonics are left out rather than given NaN, and any other
        /// attribute throws.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            List<SummaryComputedSignal> ls = new List<SummaryComputedSignal>(512);
            double value;
            if (Parameter.ParameterAttribute == CodesAttribute.Min)
            {
                foreach (int i in _MinValue.Keys)
                {
                    value = double.NaN;

                    if (_Mode[i] != SummaryMode.AllZeros)
                    {
                        // A min still at double.MaxValue was never set by a value, so NaN is
                        // emitted instead.
                        if (_MinValue[i] != double.MaxValue)
                            value = _MinValue[i];

                        // The clone is cast to SingleHarmonicCode, so Parameter must clone to that
                        // type; each emitted signal gets its own clone holding its harmonic
                        // number.
                        SingleHarmonicCode row = (SingleHarmonicCode)Parameter.Clone();
                        row.SingleHarmonicNumber = i;
                        SummaryComputedSignal sc = new SummaryComputedSignal(row, value);
                        ls.Add(sc);
                    }
                }
            }
            else if (Parameter.ParameterAttribute == CodesAttribute.Max)
            {
                foreach (int i in _MaxValue.Keys)
                {
                    value = double.NaN;

                    if (_Mode[i] != SummaryMode.AllZeros)
                    {
                        // A max still at double.MinValue was never set, so NaN is emitted.
                        if (_MaxValue[i] != double.MinValue)
                            value = _MaxValue[i];

                        SingleHarmonicCode row = (SingleHarmonicCode)Parameter.Clone();
                        row.SingleHarmonicNumber = i;
                        SummaryComputedSignal sc = new SummaryComputedSignal(row, value);
                        ls.Add(sc);
                    }
                }
            }
            else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
            {
                value = double.NaN;
                foreach (int i in _SumTimesDuration.Keys)
                {
                    if (_Mode[i] != SummaryMode.AllZeros)
                    {
                        // Arithmetic divides the weighted sum by the interval, and RMS takes the
                        // square root of that quotient. A zero interval gives NaN instead of a
                        // division.
                        if (DurationInSeconds != 0.0)
                        {
                            switch (_AvgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                    value = _SumTimesDuration[i] / DurationInSeconds;
                                    break;

                                case AvgCalculationType.RMS:
                                    value = (_SumTimesDuration[i] / _DurationInSeconds);
                                    value = Math.Sqrt(value);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }
                        }
                        else
                            value = double.NaN;

                        SingleHarmonicCode row = (SingleHarmonicCode)Parameter.Clone();
                        row.SingleHarmonicNumber = i;
                        SummaryComputedSignal sc = new SummaryComputedSignal(row, value);
                        ls.Add(sc);
                    }
                }
            }
            else
            {
                throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
            }

            return ls;

        }
        /// <summary>
        /// Emits three signals for each harmonic not marked AllZeros, in the order Max, Min, Avg,
        /// each tagged with its attribute on its own clone of Parameter. Harmonics are taken from
        /// the min keys. Each one needs a max and Mode entry, plus a sum entry whenever
        /// DurationInSeconds is non-zero.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            List<SummaryComputedSignal> ls = new List<SummaryComputedSignal>(3);
            double value;
            foreach (int i in _MinValue.Keys)
            {
                if (_Mode[i] != SummaryMode.AllZeros)
                {
                    value = double.NaN;
                    if (_MaxValue[i] != double.MinValue)
                        value = _MaxValue[i];
                    SingleHarmonicCode row = (SingleHarmonicCode)Parameter.Clone();
                    row.ParameterAttribute = CodesAttribute.Max;
                    row.SingleHarmonicNumber = i;
                    SummaryComputedSignal sc = new SummaryComputedSignal(row, value);
                    ls.Add(sc);

                    value = double.NaN;
                    if (_MinValue[i] != double.MaxValue)
                        value = _MinValue[i];
                    row = (SingleHarmonicCode)Parameter.Clone();
                    row.ParameterAttribute = CodesAttribute.Min;
                    row.SingleHarmonicNumber = i;
                    sc = new SummaryComputedSignal(row, value);
                    ls.Add(sc);

                    row = (SingleHarmonicCode)Parameter.Clone();
                    row.ParameterAttribute = CodesAttribute.Avg;
                    row.SingleHarmonicNumber = i;
                    value = double.NaN;
                    if (_DurationInSeconds != 0.0)
                    {
                        switch (_AvgType)
                        {
                            case AvgCalculationType.Arithmetic:
                                value = _SumTimesDuration[i] / _DurationInSeconds;
                                break;

                            case AvgCalculationType.RMS:
                                value = (_SumTimesDuration[i] / _DurationInSeconds);
                                value = Math.Sqrt(value);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                    // Applies the same sentinel-to-NaN mapping to the average as to min and max.
                    if (value == double.MaxValue || value == double.MinValue)
                        value = double.NaN;
                    sc = new SummaryComputedSignal(row, value);
                    ls.Add(sc);
                }
            }
            return ls;
        }

        /// <summary>
        /// Both single-signal getters of the interface always throw NotImplementedException here.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            throw new NotImplementedException();
        }

        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
