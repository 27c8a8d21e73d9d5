/*
 * Builds one histogram for each of 1024 sample positions in a waveform cycle, counting how many
 * cycles put that position's sample into each amplitude bucket. In-range buckets cover ±nominal×√8
 * in 1022 equal steps. Bucket 0 also collects samples below the range, and bucket 1023 collects
 * samples at or above it. Only buckets that actually occur are stored. Counts grow with every
 * AddWaveformCycle until Reset, and GetMatrixDataAndInfo hands the counters and the nominal to a
 * WaveformCycleStatisticsMatrix.
 */
using System;
using System.Collections.Generic;
using Common.Logging;

using System.Numerics;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.MathProcessor;
using TelroLor;


namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class WaveformCycleStatisticsCalculation
    {
        private const int NUM_OF_WAVE_SAMPLES = 1024;
        private const int NUM_Of_POSIBLE_BUCKETS_IN_RANGE = 1022;

        /// <summary>
        /// One dictionary per sample position, mapping a bucket index to the number of cycles whose
        /// sample fell into it.
        /// </summary>
        private Dictionary<UInt32, UInt32>[] _wavformCountersMatrix;
        private double _nominal;
        /// <summary>
        /// Half of the bucketed span: nominal × √8, that is 2√2 × nominal.
        /// </summary>
        private double _nominalMultSquere8;
        /// <summary>
        /// Width of one bucket: 2 × nominal × √8 / 1022. For example, a nominal of 230 gives a span
        /// of about ±650.5 and a width of about 1.273.
        /// </summary>
        private double _bucketRange;


        public WaveformCycleStatisticsCalculation(double nominal)
        {
            _nominal = nominal;
            _nominalMultSquere8 = nominal*Math.Sqrt(8);
            _bucketRange = ((2 * _nominalMultSquere8) / NUM_Of_POSIBLE_BUCKETS_IN_RANGE);

            _wavformCountersMatrix = new Dictionary<UInt32, UInt32>[NUM_OF_WAVE_SAMPLES];
            for (int i = 0; i < NUM_OF_WAVE_SAMPLES; i++)
            {
                _wavformCountersMatrix[i] = new Dictionary<UInt32, UInt32>();    
            }
        }


        public double Nominal
        {
            get { return _nominal; }
        }

        /// <summary>
        /// Reads exactly 1024 samples through a pointer, so the array must hold at least that many.
        /// </summary>
        public unsafe void AddWaveformCycle(float[] waveform)
        {
            
            float* pSample;
            UInt32 bucketIndex;

            fixed (float* pWaveform = waveform)
            {
                pSample = pWaveform;

                for (int i = 0; i < NUM_OF_WAVE_SAMPLES; i++)
                {
                    float floatSample = *pSample;

                    //Find bucket Index
                    if (floatSample >= -_nominalMultSquere8 && floatSample < _nominalMultSquere8)
                    {
                        // Shifts the sample into 0 to 2×nominal×√8 and divides by the bucket
                        // width, rounding up, which gives 0 to 1022. For example, a sample of 0
                        // lands in bucket 511. A sample of exactly −nominal×√8 lands in 0, the
                        // same bucket as underflow.
                        bucketIndex = (UInt32)Math.Ceiling((floatSample + _nominalMultSquere8) / _bucketRange);
                    }
                    else if (floatSample >= _nominalMultSquere8)
                    {
                        // One past the last in-range bucket, so values at or above the range are
                        // kept apart from it.
                        bucketIndex = NUM_Of_POSIBLE_BUCKETS_IN_RANGE + 1;
                    }
                    else //under  -_nominalMultSquere8
                    {
                        bucketIndex = 0;
                    }

                    //Add data to dictionary
                    if (!_wavformCountersMatrix[i].ContainsKey(bucketIndex))
                    {
                        _wavformCountersMatrix[i][bucketIndex] = 1;
                    }
                    else
                    {
                        _wavformCountersMatrix[i][bucketIndex] += 1;
                    }

                    pSample++;//Move to next sample
                }

            }

        }

        /// <summary>
        /// Each cycle adds exactly one count at every position, so the total at position 0 equals
        /// the number of cycles added since the last Reset.
        /// </summary>
        public UInt32 GetNumOfCycles()
        {
            UInt32 numOfCycles = 0;
            foreach (var element in _wavformCountersMatrix[0])
            {
                numOfCycles += element.Value;
            }
            return numOfCycles;
        }


        public WaveformCycleStatisticsMatrix GetMatrixDataAndInfo()
        {
            return new WaveformCycleStatisticsMatrix(_wavformCountersMatrix,_nominal);
        }

        /// <summary>
        /// Clears all counts but keeps the nominal and bucket width, so the same instance keeps
        /// bucketing the same way.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < _wavformCountersMatrix.Length; i++)
            {
                _wavformCountersMatrix[i].Clear();
            }
        }
    }
}
