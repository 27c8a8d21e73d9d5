/*
 * Accumulates a stream of samples and turns them into one aggregated value per interval. AddValue
 * is called for each sample, Aggregate(counter) divides by a sample count the caller supplies, and
 * AggregationValue reads the result. ArithmeticAggregationData keeps a plain sum and yields the
 * mean, and RMSAggregationData keeps a sum of squares and yields the root mean square.
 * RMSAggregationHarmonics does the RMS work separately for each integer key of a dictionary. NaN
 * samples are skipped, and while every sample so far was NaN the result keeps its initial value.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.Enums;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation
{
    public abstract class AggregationData
    {
        protected CodesAggregationType _aggregationType;
        protected double _sumValues;
        protected double _aggregationValue;
        /// <summary>
        /// True until a non-NaN sample is added. Aggregate checks it, so an interval with only NaN
        /// samples keeps the initial value: 0 for harmonic parameters and NaN otherwise.
        /// </summary>
        protected bool _allNans;
        protected bool _isHarmonicParam;

        public abstract void AddValue(double value);
        public abstract void Aggregate(int counter);

        public AggregationData(bool isHarmonicParam)
        {
            _isHarmonicParam = isHarmonicParam;
            _sumValues = 0;
            // to be consistent with the COM behaviour for harmonic params
            if (isHarmonicParam)
                _aggregationValue = 0;
            else
                _aggregationValue = Double.NaN;
            _allNans = true;
        }

        public double AggregationValue
        {
            get { return _aggregationValue; }
        }

        public CodesAggregationType AggregationType
        {
            get { return _aggregationType; }
        }

        public double SumValues
        {
            get { return _sumValues; }
            // For the RMS types this holds a sum of squares, and after
            // RMSAggregationData.Aggregate it holds the mean square instead.
            set { _sumValues = value; }
        }

        public virtual void Clear()
        {
            _sumValues = 0;
            // to be consistent with the COM behaviour for harmonic params
            if (_isHarmonicParam)
                _aggregationValue = 0;
            else
                _aggregationValue = Double.NaN;
            _allNans = true;
        }

        /// <summary>
        /// Takes the other instance's running sum and NaN flag but resets the aggregated value, so
        /// Aggregate must run again before AggregationValue has meaning.
        /// </summary>
        public virtual void UpdateNewData(AggregationData cloneData)
        {
            _sumValues = cloneData._sumValues;
            _allNans = cloneData._allNans;
            // to be consistent with the COM behaviour for harmonic params
            if (_isHarmonicParam)
                _aggregationValue = 0;
            else
                _aggregationValue = Double.NaN;
        }
    }

    public class ArithmeticAggregationData : AggregationData
    {
        public ArithmeticAggregationData(bool isHarmonicParam)
            : base(isHarmonicParam)
        {
        }

        public override void AddValue(double value)
        {
            if (!Double.IsNaN(value))
            {
                _sumValues += value;
                _allNans = false;
            }
        }

        public override void Aggregate(int counter)
        {
            // Example: AddValue(2), AddValue(NaN), AddValue(4), then Aggregate(2) gives 3. A
            // counter of 0 gives infinity or NaN here, not an exception, because this is double
            // division.
            if (!_allNans)
                _aggregationValue = _sumValues / counter;
        }
    }

    public class RMSAggregationData : AggregationData
    {
        public RMSAggregationData(bool isHarmonicParam)
            : base(isHarmonicParam)
        {
        }

        public override void AddValue(double value)
        {
            if(!Double.IsNaN(value))
            {
                // Squares are summed so that Aggregate can take the root of their mean. NaN
                // samples add nothing.
                _sumValues += value * value;
                _allNans = false;
            }
        }

        public override void Aggregate(int counter)
        {
            if (!_allNans)
            {
                // Overwrites the running sum with the mean square, so SumValues means something
                // different after this call. Example: samples 3 and 4 sum to 25, Aggregate(2)
                // stores 12.5 and yields about 3.54.
                _sumValues = _sumValues / counter;
                _aggregationValue = Math.Sqrt(_sumValues);
            }
        }
    }

    public class RMSAggregationHarmonics : AggregationData
    {
        /// <summary>
        /// Sum of squared values for each key. Aggregate does not reset it, so it is kept until
        /// Clear or UpdateNewData replaces it.
        /// </summary>
        private Dictionary<int, double> _summary;
        /// <summary>
        /// Set by Aggregate, so repeated Aggregate calls do nothing. The next AddValue clears the
        /// flag and the previous result.
        /// </summary>
        private bool _isAggregated;
        private Dictionary<int, double> _aggregation;

        public RMSAggregationHarmonics()
            : base(true)
        {
            _summary = new Dictionary<int, double>();
            _isAggregated = false;
        }

        /// <summary>
        /// Null until the first Aggregate. Each Aggregate builds a new dictionary holding the root
        /// mean square for each key.
        /// </summary>
        public Dictionary<int, double> AggregationValueHarmonics
        {
            get { return _aggregation; }
        }

        public void AddValue(Dictionary<int, double> values)
        {
            // Adding after an aggregation empties the last result but keeps the sums in _summary,
            // so the new squares add onto the earlier ones.
            if (_isAggregated)
                InitiateAggregation();
            foreach (var pair in values)
            {
                if (!Double.IsNaN(pair.Value))
                {
                    double m_Value;
                    if (_summary.TryGetValue(pair.Key, out m_Value))
                    {
                        m_Value += pair.Value * pair.Value;
                        _summary[pair.Key] = m_Value;
                    }
                    else
                        _summary.Add(pair.Key, (pair.Value * pair.Value));                  
                }
            }
        }

        /// <summary>
        /// Does the same accumulation as the other overload, but squares each entry's Amplitude.
        /// </summary>
        public void AddValue(Dictionary<int, SignalInterHarmonic> values)
        {
            if (_isAggregated)
                InitiateAggregation();
            foreach (var pair in values)
            {
                if(!Double.IsNaN(pair.Value.Amplitude))
                {
                    double m_Value;
                    if (_summary.TryGetValue(pair.Key, out m_Value))
                    {
                        m_Value += pair.Value.Amplitude * pair.Value.Amplitude; 
                        _summary[pair.Key] = m_Value;
                    }
                    else
                        _summary.Add(pair.Key, (pair.Value.Amplitude * pair.Value.Amplitude));                    
                }
            }
        }
        
        public override void AddValue(double value)
        {
            // The single-value form from the base class is refused; harmonic data comes in only as
            // dictionaries.
            throw new NotSupportedException();
        }

        public override void Aggregate(int counter)
        {
            if (!_isAggregated)
            {
                _aggregation = new Dictionary<int, double>(_summary.Count);
                foreach (var pair in _summary)
                {
                    // Example: key 3 whose squares sum to 8, with counter 2, gives sqrt(4) = 2. A
                    // key that only ever had NaN values is absent from the result.
                    double m_Value = pair.Value / counter;
                    m_Value = Math.Sqrt(m_Value);
                    _aggregation[pair.Key] = m_Value;                    
                }
                _isAggregated = true;
            }
        }

        /// <summary>
        /// Empties the sums and resets the base state. The last result and the aggregated flag are
        /// left unchanged.
        /// </summary>
        public override void Clear()
        {
            _summary.Clear();
            base.Clear();
        }

        public override void UpdateNewData(AggregationData CloneData)
        {
            // Copies the other instance's sums into a new dictionary, so later additions leave the
            // source unchanged. The cast throws if the argument is a different AggregationData
            // type, and none of the base state is copied.
            _summary = new Dictionary<int, double>(((RMSAggregationHarmonics)CloneData)._summary);
        }

        private void InitiateAggregation()
        {
            _isAggregated = false;
            // Clears the dictionary last returned by AggregationValueHarmonics, so a caller still
            // holding that dictionary sees it emptied.
            _aggregation.Clear();
        }
    }
}
