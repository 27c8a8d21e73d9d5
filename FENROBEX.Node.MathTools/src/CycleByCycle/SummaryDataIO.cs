/*
 * Collects per-cycle values of one parameter and reports them as binary or summary computed
 * signals. The constructor sizes a value array through Reset, and AddAttribute then picks which
 * summing routine SummUp forwards each value to, based on the accumulated Base and Min/Max flags.
 * The vector routine stores values in arrival order, while the min/max routine tracks extremes
 * against sentinels that GetSummaryComputedSignal turns into NaN. Reset starts a new collection
 * window with a fresh array and fresh sentinels.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Hold Collected Summary Values And Support Opration On It
    /// </summary>
    internal class SummaryDataIO : ISummaryData
    {
        #region Enumration

        /// <summary>
        /// Reset sets this to StandardData; otherwise it changes only through the Mode property.
        /// </summary>
        public enum SummaryMode
        {
            StandardData,
            AllNaNs,
            AllZeros,
            AllOnes
        }

        #endregion

        #region mambers

        /// <summary>
        /// Capacity of the value array; each Reset allocates an array of exactly this length.
        /// </summary>
        private Int32 _NumberOfCycles;
        private Double[] _Data;

        private Double _SumTimesDuration;

        private Double _MaxValue;
        private Double _MinValue;

        /// <summary>
        /// Next write index into _Data, which is also the count of values stored since the last
        /// Reset.
        /// </summary>
        private Int32 _Counter;

        private Double _DurationInSeconds;



        private SummaryMode _Mode;
        private SummaryStatus _Status;


        #endregion

        #region Signal Processing 

        private delegate void delegate_SummUp(Double Value, Double Duration);
        /// <summary>
        /// Chosen by AddAttribute and null until an attribute of Base, Max or Min is added, so
        /// SummUp needs that call first.
        /// </summary>
        private delegate_SummUp DelgateSummUp;
        protected Boolean _DoVctor;
        protected Boolean _DoMinMax;
        #endregion



        #region Construction

        public SummaryDataIO(Int32 NumberOfCycles)
        {
            _NumberOfCycles = NumberOfCycles;
            Reset();
        }


        /// <summary>
        /// Flags accumulate across calls, so the delegate reflects every attribute added so far:
        /// Base alone gives SummUpVectors, and adding Max afterwards switches to
        /// SummUpVectorsAndMinMax. An attribute other than Base, Max or Min changes no flag.
        /// </summary>
        public void AddAttribute(CodesAttribute Attribute)
        {
            switch (Attribute)
            {
                case CodesAttribute.Base:
                    _DoVctor = true;
                    break;
                case CodesAttribute.Max:
                case CodesAttribute.Min:
                    _DoMinMax = true;
                    break;
            }


            if (_DoVctor && !_DoMinMax)
                DelgateSummUp = new delegate_SummUp(SummUpVectors);

            if (!_DoVctor && _DoMinMax)
                DelgateSummUp = new delegate_SummUp(SummUpMinMax);

            if (_DoVctor && _DoMinMax)
                DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);
        }
        

        #endregion



        #region Implement ICycleByCycle

        public void SummUp(double Value, double Duration)
        {
            DelgateSummUp(Value, Duration);
        }

        private void SummUpVectors(Double Value, Double Duration)
        {
            // Throws IndexOutOfRangeException once more than NumberOfCycles values arrive between
            // resets, e.g. the fourth value when NumberOfCycles is 3.
            _Data[_Counter++] = Value;
        }
        public void SummUpMinMax(Double Value, Double Duration)
        {
            // Against the sentinels set by Reset, the first value that is not NaN becomes both max
            // and min, e.g. 4.2 replaces both Double.MinValue and Double.MaxValue.
            if (_MaxValue < Value)
                _MaxValue = Value;

            if (_MinValue > Value)
                _MinValue = Value;
        }
        private void SummUpVectorsAndMinMax(Double Value, Double Duration)
        {
            SummUpVectors(Value, Duration);
            SummUpMinMax(Value, Duration);
        }

        public void Reset()
        {
            // Any real value beats these sentinels, and GetSummaryComputedSignal reads an
            // untouched sentinel as no values and reports NaN.
            _MaxValue = Double.MinValue;
            _MinValue = Double.MaxValue;

            // This is a new array, so arrays already handed out through Data or
            // GetBinaryComputedSignal keep their old values.
            _Data = new Double[_NumberOfCycles];
            _SumTimesDuration = 0;
            _Counter = 0;

            _Mode = SummaryMode.StandardData;
            _Status = SummaryStatus.Ok;
            
            // The flags are cleared, but the delegate chosen earlier stays in place until
            // AddAttribute runs again.
            _DoVctor = false;
            _DoMinMax = false;
        
        }

        #endregion

        public Double SumTimesDuration
        {
            get { return _SumTimesDuration; }
        }

        public Double Max 
        {
            get { return _MaxValue; }
        }

        public Double Min
        {
            get { return _MinValue; }
        }

        public Double[] Data
        {
            get { return _Data; }
        }

        public SummaryMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public SummaryStatus Status
        {
            get { return _Status; }
        }

        public Double DurationInSeconds
        {
            get { return _DurationInSeconds; }
            set { _DurationInSeconds = value; }
        }

        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            // Hands out the live _Data array, not a copy, so SummUp calls made before the next
            // Reset show up in the returned signal.
            return new BinaryComputedSignal()
                    {
                        AttributeVectors = _Data,
                        MaxValue = _MaxValue,
                        MinValue = _MinValue,
                        SumTimesDuration = _SumTimesDuration,
                    };
        }

        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            // Overwrites the fields themselves, so Min, Max and later signals also report NaN when
            // no value was summed.
            if (_MinValue == Double.MaxValue)
                _MinValue = Double.NaN;

            if (_MaxValue == Double.MinValue)
                _MaxValue = Double.NaN;

            Double x = Double.NaN;

            switch (Parameter.ParameterAttribute)
            {
                case CodesAttribute.Min:
                    x = _MinValue;
                    break;
                case CodesAttribute.Max:
                    x = _MaxValue;
                    break;
                // Only Min and Max are served; Base or any other attribute throws.
                default:
                    throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
            }


            SummaryComputedSignal s = new SummaryComputedSignal(Parameter, x);

            return s;
        }

        /// <summary>
        /// Returns Max then Min, each tagged by a clone of Parameter so the caller's code stays
        /// unchanged. It reads the fields as they stand, so with no values it carries the Double
        /// sentinels unless GetSummaryComputedSignal has already replaced them with NaN.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {

            List<SummaryComputedSignal> ll = new List<SummaryComputedSignal>(3);

            ParameterCode p1 = (ParameterCode)Parameter.Clone();
            p1.ParameterAttribute = CodesAttribute.Max;

            SummaryComputedSignal scs1 = new SummaryComputedSignal(p1, _MaxValue);

            ll.Add(scs1);



            ParameterCode p = (ParameterCode)Parameter.Clone();
            p.ParameterAttribute = CodesAttribute.Min;


            SummaryComputedSignal scs = new SummaryComputedSignal(p, _MinValue);

            ll.Add(scs);



            return ll;

        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data IO");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data IO");
        }
    }
}
