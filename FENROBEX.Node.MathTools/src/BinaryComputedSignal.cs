/*
 * Holds the array-shaped results of one computed parameter. These are a double attribute vector,
 * per-cut float waveforms with their start and end times, per-cycle min and max vectors, overall
 * min and max values, and an optional statistics matrix. Summary containers such as the waveform
 * and peak classes fill it through its setters, and readers take the vectors back out. The single
 * Value required by IComputedSignal throws instead. The average is computed lazily: set
 * SumTimesDuration and DurationInSeconds before calling GetAvg, which divides them once and caches
 * the result unless SetAvg overrides it.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Binary Compulted Signal
    /// </summary>
    public class BinaryComputedSignal : IComputedSignal
    {

        /// <summary>
        /// Parameter this result belongs to; only the Parameter setter assigns it.
        /// </summary>
        private ParameterCode _ParameterCode;

        private double[] _AttributeVector; //does not change internally
        private List<float[]> _WaveformAttributeVectors; //vector for each Cut

        /// <summary>
        /// Rebuilt as a new list on every read of WaveformOneAttributeVector, so a list returned
        /// earlier is a separate object and is not updated by later reads.
        /// </summary>
        private List<float> _WaveformOneAttributeVector; //big vector with all cuts

        /// <summary>
        /// MaxValue and MinValue only hold what the producer assigns; the peak summary copies its
        /// running extremes into them.
        /// </summary>
        private double _MaxValue;
        private double _MinValue;
        /// <summary>
        /// _AvgValue doubles as a flag: double.MaxValue means the average has not been computed
        /// yet, which GetAvg checks before dividing.
        /// </summary>
        private double _AvgValue;
        private double[] _MaxVectorDouble;
        private float[] _MaxVectorFloat;
        private double[] _MinVectorDouble;
        private float[] _MinVectorFloat;



        private List<long> _AttributeStartTime;
        private List<long> _AttributeEndTime;
        private List<WaveformTimeStamp> _WaveformAttributeTimeStamp;

        private double _SumTimesDuration;
        private double _DurationInSeconds;






        private FENROBEX.Server.Common.Data.StatisticData _Matrix;



        public BinaryComputedSignal()
        {
            // All three start at double.MaxValue; for _AvgValue this marks the average as not yet
            // computed, so the first GetAvg call derives it.
            _MaxValue = double.MaxValue;
            _MinValue = double.MaxValue;
            _AvgValue = double.MaxValue;
        }

        #region Properties

        /// <summary>
        /// Asociated Parameter Code
        /// </summary>
        public ParameterCode Parameter
        {
            get
            {
                return _ParameterCode;
            }
            set
            {
                _ParameterCode = value;
            }
        }


        /// <summary>
        /// One Row Vector of TRMS
        /// </summary>
        public double[] AttributeVectors
        {
            get
            {
                return _AttributeVector;
            }
            set
            {
                _AttributeVector = value;
            }
        }


        public float[] AttributeVectorsFloat
        {
            get
            {
                // Builds a fresh float copy on each read, narrowing every element, so writing into
                // the returned array does not change the stored doubles; AttributeVectors must be
                // set first.
                float[] ret = new float[_AttributeVector.Length];
                for (int i = 0; i < _AttributeVector.Length; i++)
                {
                    ret[i] = (float)_AttributeVector[i];
                }
                return ret;
            }
        }

        /// <summary>
        /// List Of Row Vectors for the Attribtute
        /// </summary>
        public List<float[]> WaveformAttributeVectors
        {
            get
            {
                return _WaveformAttributeVectors;
            }
            set
            {
                _WaveformAttributeVectors = value;
            }
        }

        /// <summary>
        /// One Very Long Vector Of Attribute Waveform
        /// </summary>
        public List<float> WaveformOneAttributeVector
        {
            get
            {
                // Flattens all cuts in list order into one new list. Capacity is estimated as cut
                // count times the first cut's length, so at least one cut must be present. For
                // cuts of 512 and 500 samples the result holds 1012 values, first cut first.
                _WaveformOneAttributeVector = new List<float>(_WaveformAttributeVectors.Count * _WaveformAttributeVectors[0].Length);

                for (int i = 0; i < _WaveformAttributeVectors.Count; i++)
                {
                    for (int j = 0; j < _WaveformAttributeVectors[i].Length; j++)
                    {
                        _WaveformOneAttributeVector.Add(_WaveformAttributeVectors[i][j]);
                    }
                }
                return _WaveformOneAttributeVector;
            }
        }


        /// <summary>
        /// Summary Max Value of One Column
        /// </summary>
        public double MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set               
            {
                _MaxValue=value;
            }
        }

        /// <summary>
        /// Summary Min Value of One Column
        /// </summary>
        public double MinValue
        {
            get
            {
                return _MinValue;
            }
            set
            {
                _MinValue=value;
            }
            
        }

        public double[] MaxVectorDouble
        {
            get
            {
                return _MaxVectorDouble;
            }
            set
            {
                _MaxVectorDouble = value;
            }
        }

        public double[] MinVectorDouble
        {
            get
            {
                return _MinVectorDouble;
            }
            set
            {
                _MinVectorDouble = value;
            }
        }

        public float[] MaxVectorFloat
        {
            get
            {
                return _MaxVectorFloat;
            }
            set
            {
                _MaxVectorFloat = value;
            }
        }

        public float[] MinVectorFloat
        {
            get
            {
                return _MinVectorFloat;
            }
            set
            {
                _MinVectorFloat = value;
            }
        }



        /// <summary>
        /// Start Times for One Attribute
        /// </summary>
        public List<long> AttributeStartTime
        {
            get
            {
                return _AttributeStartTime;
            }
            set
            {
                _AttributeStartTime = value;
            }
        }

        /// <summary>
        /// End Times for One Attribute
        /// </summary>
        public List<long> AttributeEndTime
        {
            get
            {
                return _AttributeEndTime;
            }
            set
            {
                _AttributeEndTime = value;
            }
        }

        /// <summary>
        /// List of Timestamps for Halfcycle Waveform
        /// </summary>
        public List<WaveformTimeStamp> WaveformAttributeTimeStamp
        {
            get
            {
                return _WaveformAttributeTimeStamp;
            }
            set
            {
                _WaveformAttributeTimeStamp = value;
            }
        }


        public double DurationInSeconds
        {
            get
            {
                return _DurationInSeconds;
            }
            set
            {
                _DurationInSeconds=value;
            }
        }

        public double SumTimesDuration
        {
            set
            {
                _SumTimesDuration = value;
            }
        }

        /// <summary>
        /// Example: SumTimesDuration 2300 and DurationInSeconds 10 give 230 on the first call.
        /// Later calls return the cached 230 even if the inputs change, unless SetAvg stores a new
        /// value. Zero duration returns NaN and leaves the cache unset, so a later call can retry.
        /// </summary>
        public double GetAvg()
        {
            if (_AvgValue == double.MaxValue)
            {
                if (_DurationInSeconds == 0)
                {
                    return double.NaN;
                }
                _AvgValue = _SumTimesDuration / _DurationInSeconds;
            }
            return _AvgValue;
        }

        /// <summary>
        /// Overrides the lazily computed result; passing double.MaxValue puts GetAvg back into
        /// computing mode.
        /// </summary>
        public void SetAvg(double AvgValue)
        {
            _AvgValue = AvgValue;
        }



        /// <summary>
        /// Matrix for DLL
        /// </summary>
        public FENROBEX.Server.Common.Data.StatisticData Matrix
        {
            get
            {
                return _Matrix;
            }
            set
            {
                _Matrix = value;
            }
        }


        #endregion

        #region IComputedSignal Members

        public object Value
        {
            // Throws on every read: this signal carries vectors, not one scalar, so callers must
            // use the typed properties instead.
            get { throw new NotImplementedException("There is no one value in Binary COmputed Signal"); }
        }

        #endregion
    }
}
