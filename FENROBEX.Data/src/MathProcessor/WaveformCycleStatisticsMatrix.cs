using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Statistics;

namespace FENROBEX.Data.MathProcessor
{
    /// <summary>
    /// Waveform cycle statistics: for each sample position of a cycle, how many cycles put that
    /// sample in each amplitude bucket (bucket index to hit count), with the nominal the buckets
    /// were cut from. Its list form, as stored with the historical values, is the nominal followed
    /// by one (sample position, bucket index, count) triple per non-empty counter.
    /// </summary>
    public class WaveformCycleStatisticsMatrix
    {
        private Dictionary<UInt32, UInt32>[] _countersMatrix;
        private double _nominal;

        /// <summary>
        /// An empty matrix, to union others into.
        /// </summary>
        public WaveformCycleStatisticsMatrix()
        {
        }

        public WaveformCycleStatisticsMatrix(Dictionary<UInt32, UInt32>[] countersMatrix, double nominal)
        {
            _countersMatrix = countersMatrix;
            _nominal = nominal;
        }

        public WaveformCycleStatisticsMatrix(WaveformCycleStatisticsMatrix matrix)
        {
            _nominal = matrix._nominal;
            if (matrix._countersMatrix != null)
            {
                _countersMatrix = new Dictionary<UInt32, UInt32>[matrix._countersMatrix.Length];
                for (int i = 0; i < _countersMatrix.Length; i++)
                    _countersMatrix[i] = new Dictionary<UInt32, UInt32>(matrix._countersMatrix[i]);
            }
        }

        /// <summary>
        /// Builds the matrix back from its list form (see the class summary); an empty list gives
        /// an empty matrix.
        /// </summary>
        public WaveformCycleStatisticsMatrix(List<float> listFormat)
        {
            if (listFormat == null || listFormat.Count == 0)
                return;

            _nominal = listFormat[0];
            int numOfSamples = 0;
            for (int i = 1; i + 2 < listFormat.Count; i += 3)
                numOfSamples = Math.Max(numOfSamples, (int)listFormat[i] + 1);

            _countersMatrix = NewCountersMatrix(numOfSamples);
            for (int i = 1; i + 2 < listFormat.Count; i += 3)
                _countersMatrix[(int)listFormat[i]][(UInt32)listFormat[i + 1]] = (UInt32)listFormat[i + 2];
        }

        /// <summary>
        /// The nominal the buckets were cut from.
        /// </summary>
        public double Nominal
        {
            get { return _nominal; }
        }

        /// <summary>
        /// The lower end of the bucket span: minus the nominal times the square root of 8 (the
        /// span is symmetric around zero).
        /// </summary>
        public double MinValue
        {
            get { return -_nominal * Math.Sqrt(8); }
        }

        /// <summary>
        /// One histogram (bucket index to count) per sample position, or null for an empty matrix.
        /// </summary>
        public WaveCycStatValueSampleData[] MatrixData
        {
            get
            {
                if (_countersMatrix == null)
                    return null;

                WaveCycStatValueSampleData[] data = new WaveCycStatValueSampleData[_countersMatrix.Length];
                for (int i = 0; i < data.Length; i++)
                    data[i] = new WaveCycStatValueSampleData(_countersMatrix[i]);
                return data;
            }
        }

        /// <summary>
        /// Scales the measured values by the factor. The buckets are cut relative to the nominal,
        /// so scaling every sample and the nominal together leaves each sample in its bucket:
        /// only the nominal changes.
        /// </summary>
        public void UpdateValuesFactor(double factor)
        {
            _nominal *= factor;
        }

        /// <summary>
        /// Adds the other matrix's counts to this one. An empty matrix takes the other's nominal.
        /// </summary>
        public void UnionMatrixes(WaveformCycleStatisticsMatrix other)
        {
            if (other == null || other._countersMatrix == null)
                return;

            if (_countersMatrix == null)
            {
                _nominal = other._nominal;
                _countersMatrix = NewCountersMatrix(other._countersMatrix.Length);
            }
            else if (_countersMatrix.Length < other._countersMatrix.Length)
            {
                Dictionary<UInt32, UInt32>[] larger = NewCountersMatrix(other._countersMatrix.Length);
                Array.Copy(_countersMatrix, larger, _countersMatrix.Length);
                _countersMatrix = larger;
            }

            for (int sample = 0; sample < other._countersMatrix.Length; sample++)
            {
                foreach (var counter in other._countersMatrix[sample])
                {
                    UInt32 count;
                    _countersMatrix[sample].TryGetValue(counter.Key, out count);
                    _countersMatrix[sample][counter.Key] = count + counter.Value;
                }
            }
        }

        /// <summary>
        /// The list form (see the class summary), or null for an empty matrix.
        /// </summary>
        public List<float> ConvertToListFormat()
        {
            if (_countersMatrix == null)
                return null;

            List<float> list = new List<float>();
            list.Add((float)_nominal);
            for (int sample = 0; sample < _countersMatrix.Length; sample++)
            {
                foreach (var counter in _countersMatrix[sample])
                {
                    list.Add(sample);
                    list.Add(counter.Key);
                    list.Add(counter.Value);
                }
            }
            return list;
        }

        private static Dictionary<UInt32, UInt32>[] NewCountersMatrix(int numOfSamples)
        {
            var matrix = new Dictionary<UInt32, UInt32>[numOfSamples];
            for (int i = 0; i < numOfSamples; i++)
                matrix[i] = new Dictionary<UInt32, UInt32>();
            return matrix;
        }
    }
}
