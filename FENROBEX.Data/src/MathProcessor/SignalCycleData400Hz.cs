/*
 * Derives a filtered spectrum from the full cycle by keeping only entries whose harmonic number is
 * a multiple of 8 and dividing those numbers by 8, so input 8 becomes 1 and 16 becomes 2. The base
 * constructor first computes the DC and fundamental positions on the full array. This constructor
 * then resets them and recomputes them on the filtered array, so the overridden fundamental
 * getters index the filtered real and imaginary arrays. HarmonicIndexForWaveform keeps the
 * undivided numbers, while the Original properties and MaxHarmonic still return the unfiltered
 * data.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.MathProcessor
{
    public class SignalCycleData400Hz : SignalCycleData
    {
        private int[] _harmonicIndex400Hz;
        private int[] _harmonicIndex400HzForWaveform;
        private double[] _real400Hz;
        private double[] _image400Hz;

        public SignalCycleData400Hz(int[] harmonicIndex, double[] real, double[] image, BaseFrequencyEnum freqNominal)
            :
            base(harmonicIndex, real, image, freqNominal)
        {
            var harmIndexes = new List<int>();
            var harmIndexesWaveForm = new List<int>();
            var real400 = new List<double>();
            var image400 = new List<double>();

            // The real and imaginary arrays are indexed by the same i, so they must be at least as
            // long as the harmonic array. For [0,1,8,9,16] this gives [0,1,2] with waveform
            // numbers [0,8,16], since 0 % 8 is 0.
            for (int i = 0; i < _harmonicIndex.Length; ++i)
            {
                if (harmonicIndex[i] % 8 == 0)
                {
                    harmIndexes.Add(harmonicIndex[i] / 8);
                    harmIndexesWaveForm.Add(harmonicIndex[i]);
                    real400.Add(real[i]);
                    image400.Add(image[i]);
                }
            }
            _harmonicIndex400Hz = harmIndexes.ToArray();
            _harmonicIndex400HzForWaveform = harmIndexesWaveForm.ToArray();
            _real400Hz = real400.ToArray();
            _image400Hz = image400.ToArray();

            // The reset is needed because the base run leaves stale positions. For [0,1,2], the
            // base sets fundamental 1, but the filtered [0] sets only DC, so a stale 1 would index
            // past the one-element filtered arrays.
            _indexOfDC = -1;
            _indexOfFundamentalHarmonic = -1;
            _indexOfFirstHarmonicGreaterThanDC = -1;
            _indexOfFirstHarmonicGreaterThanFundamental = -1;

            // If no entry is a multiple of 8, all positions stay -1 and both fundamental getters
            // return 0.
            if (_harmonicIndex400Hz.Length == 0) return;
            InitHarmonicsIndexes(ref _harmonicIndex400Hz);
        }

        public override int[] HarmonicIndex
        {
            get { return _harmonicIndex400Hz; }
        }

        /// <summary>
        /// get harmonic indexes for waveform
        /// </summary>
        public int[] HarmonicIndexForWaveform
        {
            get { return _harmonicIndex400HzForWaveform; }
        }

        public override double[] Real
        {
            get { return _real400Hz; }
        }
        public override double[] Image
        {
            get { return _image400Hz; }
        }

        public override double FundamentalReal
        {
            get
            {
                if (IndexOfFundamentalHarmonic == -1)
                    return 0;
                return _real400Hz[IndexOfFundamentalHarmonic];
            }
        }
        public override double FundamentalImage
        {
            get
            {
                if (IndexOfFundamentalHarmonic == -1)
                    return 0;
                return _image400Hz[IndexOfFundamentalHarmonic];
            }
        }

        /// <summary>
        /// Checks if the current harmonic is from type that influences on the THD prameter for ITMEA Ver1.04 Item2.6.1.2
        /// </summary>
        /// <param name="harmonicIndex">Checked harmonic</param>
        /// <returns>True if the current harmonic complies with the condition_"harmonicIndex % 16 == 0"</returns>
        public override bool IsHarmonicNumIsForTHDEven(int harmonicIndex)
        {
            // For example, 0, 16 and 32 return true, while 8 and 24 return false.
            return harmonicIndex % 16 == 0;
        }
       
    }
}
