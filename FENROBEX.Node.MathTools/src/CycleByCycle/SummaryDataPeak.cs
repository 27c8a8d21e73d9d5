/*
 * Accumulates per-cycle minimum and maximum values for a fixed number of cycles and reports them
 * as vectors, as overall extremes, or both. AddAttribute must be called first: it turns on vector
 * storage, min/max tracking or both, and picks the private routine that SummUp forwards each cycle
 * to. Results leave through GetBinaryComputedSignal, which shares the vectors and extremes.
 * GetSummaryComputedSignal and its all-attributes variant turn the extremes into scalar signals,
 * mapping untouched sentinels to NaN. Reset starts a new interval by allocating fresh vectors and
 * restoring the sentinels.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Peak Data Container for Cycle By Cycle
    /// </summary>
    public class SummaryDataPeak : ISummaryData
    {
        #region members
        /// <summary>
        /// Length of each vector. When vectors are stored, SummUp may be called at most this many
        /// times between resets, since each call writes at index _Counter.
        /// </summary>
        private int _NumberOfCycles;
        private double _SumTimesDuration;
        private double[] _MaxVectorDouble,_MinVectorDouble;
        private float[] _MaxVectorFloat , _MinVectorFloat;

        private double _MaxValue;
        private double _MinValue;
        /// <summary>
        /// Next free slot in the four vectors; only SummUpVectors advances it.
        /// </summary>
        private int _Counter;
        private SummaryMode _Mode;
        private FENROBEX.Node.Common.Data.Enums.SummaryStatus _Status;

        private delegate void delegate_SummUp(double MinValue, double MaxValue);
        /// <summary>
        /// Null until AddAttribute enables at least one flag. SummUp calls it without checking, so
        /// a NullReferenceException follows if no attribute was added.
        /// </summary>
        private delegate_SummUp DelgateSummUp;

       


        protected bool _DoVctor;
        protected bool _DoMinMax;


        #endregion

        /// <summary>
        /// New set of MinMax and Vectors
        /// </summary>
        /// <param name="NumberOfCycles">Number Of Cycles To Summ Up</param>
        public SummaryDataPeak(int NumberOfCycles)
        {
            _NumberOfCycles = NumberOfCycles;
            Reset();
        }

        /// <summary>
        /// Flags only accumulate: Base then Max leaves both on and selects the combined routine.
        /// MinMaxAvg is handled like Min or Max. Any other attribute changes no flag, so the
        /// previous delegate stays.
        /// </summary>
        public void AddAttribute(CodesAttribute Attribute)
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
                case CodesAttribute.MinMaxAvg:
                    _DoMinMax = true;
                    break;
            }

            if(_DoVctor && !_DoMinMax)
            {
                DelgateSummUp = SummUpVectors;
            }
            if (!_DoVctor && _DoMinMax)
            {
                DelgateSummUp = SummUpMinMax;
            }
            if (_DoVctor && _DoMinMax)
            {
                DelgateSummUp = SummUpVectorsAndMinMax;
            }
        }




        /// <summary>
        /// Summ Up MaxValue and MinValue of one cycle
        /// </summary>
        /// <param name="MinValue">MinValue of one Cycle + Roms Algorithm</param>
        /// <param name="MaxValue">MaxValue of one Cycle + Roms Algorithm</param>
        public void SummUp(double MinValue, double MaxValue)
        {
            // Mode is forced back to StandardData on each cycle, overriding any value set through
            // the Mode setter since the last call.
            _Mode = SummaryMode.StandardData;
            DelgateSummUp(MinValue, MaxValue);
        }

        #region Sumup methods

        private void SummUpVectors(double MinValue, double MaxValue)
        {
            // Both precisions are written at the same index, so the double and float vectors stay
            // aligned cycle by cycle.
            _MinVectorDouble[_Counter] = MinValue;
            _MaxVectorDouble[_Counter] = MaxValue;
            _MinVectorFloat[_Counter] = (float)MinValue;
            _MaxVectorFloat[_Counter] = (float)MaxValue;
            _Counter++;
        }

        private void SummUpMinMax(double MinValue, double MaxValue)
        {
            // The strict comparisons keep the first of equal values, and a NaN input fails both
            // tests, so it never replaces an extreme. Example: cycles (−2, 3) then (−5, 1) leave
            // Min −5 and Max 3.
            if (_MaxValue < MaxValue)
            {
                _MaxValue = MaxValue;
            }
            if (_MinValue > MinValue)
            {
                _MinValue = MinValue;
            }
        }

        private void SummUpVectorsAndMinMax(double MinValue, double MaxValue)
        {
            SummUpVectors(MinValue, MaxValue);
            SummUpMinMax(MinValue, MaxValue);
        }
        #endregion
      
        /// <summary>
        /// Reset MinMax And Counter
        /// </summary>
        public void Reset()
        {
            // Sentinels: Max starts at the lowest double and Min at the highest, so the first real
            // cycle replaces both. They also let the summary getters detect an interval with no
            // cycles.
            _MaxValue = Double.MinValue;
            _MinValue = Double.MaxValue;
            _Counter = 0;
            _SumTimesDuration = 0;
            // New arrays are allocated rather than cleared, so vectors already handed to a
            // BinaryComputedSignal keep their values after Reset.
            _MaxVectorDouble = new double[_NumberOfCycles];
            _MinVectorDouble = new double[_NumberOfCycles];
            _MaxVectorFloat = new float[_NumberOfCycles];
            _MinVectorFloat = new float[_NumberOfCycles];
            _Counter = 0;
            _Mode = SummaryMode.StandardData;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
        }
     
        #region Properties

        /// <summary>
        /// Get Sum Times Duration of One Group (Signal * Duration)
        /// </summary>
        public double SumTimesDuration
        {
            get
            {
                return _SumTimesDuration;
            }
        }


        /// <summary>
        /// Value Of Max
        /// </summary>
        public double Max
        {
            get
            {
                return _MaxValue;
            }
        }

        /// <summary>
        /// Value of Min 
        /// </summary>
        public double Min
        {
            get
            {
                return _MinValue;
            }
        }

        /// <summary>
        /// Array of Max Values for each Cycle
        /// </summary>
        public double[] MaxVectorDouble
        {
            get
            {
                return _MaxVectorDouble;
            }
        }

        /// <summary>
        /// Array of Min Values for each cycle
        /// </summary>
        public double[] MinVectorDouble
        {
            get
            {
                return _MinVectorDouble;
            }
        }

        /// <summary>
        /// Vector Of Floats for DB Check this Property for Mode Before accesing cast because we keep all cuts even NaNs
        /// </summary>
        public float[] MaxVectorFloat
        {
            get
            {
                return _MaxVectorFloat;
            }
        }

        /// <summary>
        /// Vector of floats for DB Check this Property for Mode Before accesing cast because we keep all cuts even NaNs
        /// </summary>
        public float[] MinVectorFloat
        {
            get
            {
                return _MinVectorFloat;
            }
        }

        /// <summary>
        /// Summary Data Mode
        /// </summary>
        public SummaryMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }

        /// <summary>
        /// Status Of Irregular Part
        /// </summary>
        public FENROBEX.Node.Common.Data.Enums.SummaryStatus Status
        {
            get
            {
                return _Status;
            }
        }
        #endregion


        #region ISummaryData Members

        /// <summary>
        /// Passes the vector references themselves, not copies, so further SummUp calls show up in
        /// the returned signal until Reset swaps in new arrays. The extremes are copied as they
        /// stand, still sentinels if no cycle was tracked.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            BinaryComputedSignal bcs = new BinaryComputedSignal();
            bcs.MinVectorDouble = _MinVectorDouble;
            bcs.MaxVectorDouble = _MaxVectorDouble;
            bcs.MinVectorFloat = _MinVectorFloat;
            bcs.MaxVectorFloat = _MaxVectorFloat;
            bcs.MaxValue = this._MaxValue;
            bcs.MinValue = this._MinValue;
            return bcs;
        }

        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            // The NaN is written back to the field. Comparisons with NaN are false, so
            // SummUpMinMax cannot move that extreme again until Reset.
            if (_MinValue == Double.MaxValue)
            {
                _MinValue = Double.NaN;
            }
            if (_MaxValue == Double.MinValue)
            {
                _MaxValue = Double.NaN;
            }

            Double Value;
            switch (Parameter.ParameterAttribute)
            {
                case CodesAttribute.Min:
                    Value = _MinValue;
                    break;
                case CodesAttribute.Max:
                    Value = _MaxValue;
                    break;
                default:
                    // Only Min and Max can be answered here; any other attribute, including
                    // MinMaxAvg, throws.
                    throw new Exception("Not Valid Attribute "+Parameter.ParameterAttribute.ToString());
            }


            SummaryComputedSignal scs = new SummaryComputedSignal(Parameter,Value);
            return scs;
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            if (_MinValue == Double.MaxValue)
            {
                _MinValue = Double.NaN;
            }
            if (_MaxValue == Double.MinValue)
            {
                _MaxValue = Double.NaN;
            }
            
            
            List<SummaryComputedSignal> scslist = new List<SummaryComputedSignal>(3);

            // Clones leave the caller's Parameter unchanged; the list holds Max first, then Min.
            ParameterCode scs_max_code = (ParameterCode)Parameter.Clone();
            scs_max_code.ParameterAttribute = CodesAttribute.Max;
            SummaryComputedSignal scs_max = new SummaryComputedSignal(scs_max_code, _MaxValue);
            scslist.Add(scs_max);

            ParameterCode scs_min_code = (ParameterCode)Parameter.Clone();
            scs_min_code.ParameterAttribute = CodesAttribute.Min;
            SummaryComputedSignal scs_min = new SummaryComputedSignal(scs_min_code,_MinValue);
            scslist.Add(scs_min);

            return scslist;
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Peak");
        }


        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Peak");
        }

        #endregion

        /// <summary>
        /// Summary Data Mode
        /// </summary>
        public enum SummaryMode : int
        {
            /// <summary>
            /// Same values as the waveform container's enum, but a separate type, so the two cannot
            /// be assigned to each other without a cast.
            /// </summary>
            StandardData = 0,
            AllNaNs = 1,
            AllZeros = 2,
            AllOnes = 3,
        }
       
    }
}
