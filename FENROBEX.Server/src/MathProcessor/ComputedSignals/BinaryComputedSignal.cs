/*
 * Holds a computed signal made of per-interval attribute values, either as a double or complex
 * vector or as waveform float arrays. It also carries min and max vectors, interval start and end
 * times, and per-waveform time stamps. Callers fill it through setters. GetAvg derives the average
 * lazily from a duration-weighted sum and the total duration, and SetAvg can force a value
 * instead. The copy constructor deep-copies every array, list and time stamp and clones the
 * parameter, so a copy can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.Data;
using System.Numerics;

using FENROBEX.Data.Measurements;
using FENROBEX.Data.MathProcessor;

namespace FENROBEX.Server.MathProcessor.ComputedSignals
{
    public class BinaryComputedSignal : IComputedSignal
    {
        private MeasurementParameterBase _parameter;
        private double[] _attributeVector;
        private List<float[]> _waveformAttributeVectors;
        private List<float> _waveformOneAttributeVector;
        private double _maxValue;
        private double _minValue;
        private double _avgValue;
        private float[] _maxVectorFloat;
        private float[] _minVectorFloat;

        private List<long> _attributeStartTime;
        private List<long> _attributeEndTime;

        private List<WaveformTimeStamp> _waveformAttributeTimeStamp;

        private double _sumTimesDuration;
        private double _durationInSeconds;

        private Complex[] _attributeComplexVector;

        /// <summary>
        /// double.MaxValue marks all three statistics as not set. GetAvg relies on this marker to
        /// know that no average has been computed yet.
        /// </summary>
        public BinaryComputedSignal()
        {
            _maxValue = double.MaxValue;
            _minValue = double.MaxValue;
            _avgValue = double.MaxValue;
        }

        /// <summary>
        /// Requires comp.Parameter to be non-null because Clone is called on it. Min and max are
        /// copied, but the average is reset to the marker. The copy therefore recomputes it on the
        /// first GetAvg from the copied sum and duration, and a value given to the source by SetAvg
        /// does not carry over.
        /// </summary>
        public BinaryComputedSignal(BinaryComputedSignal comp)
        {
            _parameter = comp.Parameter.Clone() as MeasurementParameterBase;

            if (comp._attributeVector != null)
            {
                int len = comp._attributeVector.Length;
                _attributeVector = new double[len];
                comp._attributeVector.CopyTo(_attributeVector,0);
            }

            // Each waveform array is copied into a new array of its own length, so the arrays may
            // differ in length.
            if (comp._waveformAttributeVectors != null)
            {
                this._waveformAttributeVectors = new List<float[]>(comp._waveformAttributeVectors.Count);
                for (int i = 0; i < comp._waveformAttributeVectors.Count; i++)
                {
                    _waveformAttributeVectors.Add(new float[comp._waveformAttributeVectors[i].Length]);
                    comp.WaveformAttributeVectors[i].CopyTo(_waveformAttributeVectors[i], 0);
                }
            }

            if (comp._waveformOneAttributeVector != null)
            {
                _waveformOneAttributeVector = new List<float>(comp._waveformOneAttributeVector);
            }

            _maxValue = comp.MaxValue;
            _minValue = comp.MinValue;
            _avgValue = double.MaxValue;

            if (comp._maxVectorFloat != null)
            {
                _maxVectorFloat = new float[comp._maxVectorFloat.Length];
                comp._maxVectorFloat.CopyTo(_maxVectorFloat,0);
            }

            if (comp._minVectorFloat != null)
            {
                _minVectorFloat = new float[comp._minVectorFloat.Length];
                comp._minVectorFloat.CopyTo(_minVectorFloat,0);
            }

            if (comp.AttributeStartTime != null)
            {
                 _attributeStartTime = new List<long>(comp._attributeStartTime);
            }

            if (comp.AttributeEndTime != null)
            {
                 _attributeEndTime = new List<long>(comp._attributeEndTime);
            }

            if (comp.WaveformAttributeTimeStamp != null)
            {
                _waveformAttributeTimeStamp = new List<WaveformTimeStamp>();

                for (int i = 0; i < comp.WaveformAttributeTimeStamp.Count; i++)
                {
                    _waveformAttributeTimeStamp.Add(new WaveformTimeStamp(comp._waveformAttributeTimeStamp[i]));
                }
            }

            _sumTimesDuration = comp._sumTimesDuration;
            _durationInSeconds = comp._durationInSeconds;

            if (comp._attributeComplexVector != null)
            {
                _attributeComplexVector = new Complex[comp._attributeComplexVector.Length];
                comp._attributeComplexVector.CopyTo(_attributeComplexVector, 0);
            }
        }


        public MeasurementParameterBase Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        public double[] AttributeVectors
        {
            get { return _attributeVector; }
            set { _attributeVector = value; }
        }

        public Complex[] AttributeComplexVector
        {
            get { return _attributeComplexVector; }
            set { _attributeComplexVector = value; }
        }

        /// <summary>
        /// Requires AttributeVectors to be set. Every call allocates a new float array, and values
        /// outside the float range become infinity after the cast.
        /// </summary>
        public float[] AttributeVectorsFloat
        {
            get
            {
                var attributeAsFloat = new float[_attributeVector.Length];

                for (int i = 0; i < _attributeVector.Length; i++)
                {
                    attributeAsFloat[i] = (float)_attributeVector[i];
                }

                return attributeAsFloat;
            }
        }

        public List<float[]> WaveformAttributeVectors
        {
            get { return _waveformAttributeVectors; }
            set { _waveformAttributeVectors = value; }
        }

        /// <summary>
        /// Rebuilt on every read by joining the waveform arrays in list order, e.g. arrays {1,2}
        /// and {3,4,5} give {1,2,3,4,5}. The capacity guess uses only the first array's length, and
        /// an empty or null waveform list makes the getter throw.
        /// </summary>
        public List<float> WaveformOneAttributeVector
        {
            get 
            {
                _waveformOneAttributeVector = new List<float>(_waveformAttributeVectors.Count *  _waveformAttributeVectors[0].Length);
                for (int i = 0; i < _waveformAttributeVectors.Count; i++)
                {
                    for (int j = 0; j < _waveformAttributeVectors[i].Length; j++)
                    {
                        _waveformOneAttributeVector.Add(_waveformAttributeVectors[i][j]);
                    }
                }
                return _waveformOneAttributeVector; 
               
            }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public float[] MaxVectorFloat
        {
            get { return _maxVectorFloat; }
            set { _maxVectorFloat = value; }
        }

        public float[] MinVectorFloat
        {
            get { return _minVectorFloat; }
            set { _minVectorFloat = value;}
        }

        public List<long> AttributeStartTime
        {
            get { return _attributeStartTime; }
            set { _attributeStartTime = value; }
        }

        public List<long> AttributeEndTime
        {
            get { return _attributeEndTime; }
            set { _attributeEndTime = value; }
        }

        public List<WaveformTimeStamp> WaveformAttributeTimeStamp
        {
            get { return _waveformAttributeTimeStamp; }
            set { _waveformAttributeTimeStamp = value; }
        }

        public double DurationInSeconds
        {
            get { return _durationInSeconds; }
            set { _durationInSeconds = value; }
        }

        /// <summary>
        /// Write-only; the value is read only by GetAvg and the copy constructor.
        /// </summary>
        public double SumTimesDuration
        {
            set { _sumTimesDuration = value;}
        }

        /// <summary>
        /// Computes the average once and caches it: with a weighted sum of 12 and a duration of 4
        /// it returns 3 and keeps that result. A zero duration returns NaN without caching, so a
        /// later call can still compute once the duration is set. Setting the sum or duration after
        /// a result is cached does not refresh it.
        /// </summary>
        public double GetAvg()
        {
            if (_avgValue == double.MaxValue)//Not already computed
            {
                if (_durationInSeconds == 0)//Avoid to compute NaN
                    return double.NaN;

                _avgValue = _sumTimesDuration / _durationInSeconds;
            }
            return _avgValue;
        }

        /// <summary>
        /// Replaces the cached average. Passing double.MaxValue clears it, so the next GetAvg
        /// recomputes.
        /// </summary>
        public void SetAvg(double AvgValue)
        {

            _avgValue = AvgValue;
        }

        /// <summary>
        /// Throws on every read because the signal holds vectors rather than one value.
        /// </summary>
        public object Value
        {
            get { throw new NotImplementedException("There is no one value in Binary Computed Signal"); }
        }
    }
}
