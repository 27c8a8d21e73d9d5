/*
 * Wraps the spectrum of one signal cycle as three parallel arrays: harmonic numbers, real parts
 * and imaginary parts, plus the nominal base frequency. When the harmonic array is non-empty, the
 * constructor calls InitHarmonicsIndexes. That method records array positions for DC (harmonic 0),
 * the first entry above DC, the fundamental (harmonic 1) and the first entry above the
 * fundamental, with -1 marking a position that is absent. The fundamental getters read the real
 * and imaginary arrays at the recorded position. The virtual accessors let a subclass expose a
 * filtered view, while the Original properties and MaxHarmonic keep reading the arrays passed in,
 * which are stored as references.
 */
using System;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.MathProcessor
{
    public class SignalCycleData
    {
        #region consts

        private const long MILLISECOND_IN_TICKS = 1000000;
        private const long MILLISECOND_IN_ONE_SECOND = 1000;

        #endregion

        #region private vars

        private long _duration; 
        protected int[] _harmonicIndex;
        private double[] _real;
        private double[] _image;

        /// <summary>
        /// Each position starts at -1, meaning absent, and stays -1 unless InitHarmonicsIndexes
        /// assigns it.
        /// </summary>
        protected short _indexOfDC = -1;
        protected short _indexOfFundamentalHarmonic = -1;
        protected short _indexOfFirstHarmonicGreaterThanDC = -1;
        protected short _indexOfFirstHarmonicGreaterThanFundamental = -1;
        
        #endregion

        #region ctor

        public SignalCycleData(int[] harmonicIndex, double[] real, double[] image, BaseFrequencyEnum freqNominal)
        {
            _freqNomianl = freqNominal;
            _harmonicIndex = harmonicIndex;
            _real = real;
            _image = image;
            // An empty array leaves all four positions at -1, so both fundamental getters return
            // 0; a null array throws here on Length.
            if (_harmonicIndex.Length == 0) return;
            InitHarmonicsIndexes(ref _harmonicIndex);
        }

        /// <summary>
        /// Only the first two entries are inspected. For [0,1,2,3] this gives DC 0, above-DC 1,
        /// fundamental 1 and above-fundamental 2. For [2,4] it gives DC -1, above-DC 0, fundamental
        /// -1 and above-fundamental 0. The method only assigns fields, so a caller that runs it
        /// again must reset them to -1 first.
        /// </summary>
        protected void InitHarmonicsIndexes(ref int[] harmonicIndex)
        {
            var needToInitFirstHarmonic = false;
            if (harmonicIndex[0] == 0)
            {
                _indexOfDC = 0;
                // A lone [0] returns after setting DC, leaving the other three positions at -1.
                if (harmonicIndex.Length > 1)
                {
                    _indexOfFirstHarmonicGreaterThanDC = 1;
                    needToInitFirstHarmonic = true;
                }
            }
            else
            {
                _indexOfFirstHarmonicGreaterThanDC = 0;
                needToInitFirstHarmonic = true;
            }
            if (!needToInitFirstHarmonic) return;
            if (harmonicIndex[_indexOfFirstHarmonicGreaterThanDC] == 1)
            {
                _indexOfFundamentalHarmonic = _indexOfFirstHarmonicGreaterThanDC;
                if (harmonicIndex.Length > _indexOfFirstHarmonicGreaterThanDC + 1)
                {
                    _indexOfFirstHarmonicGreaterThanFundamental = (short)(_indexOfFirstHarmonicGreaterThanDC + 1);
                }
            }
            else
            {
                // With no harmonic 1, the first entry above DC also counts as the first entry
                // above the fundamental.
                _indexOfFirstHarmonicGreaterThanFundamental = _indexOfFirstHarmonicGreaterThanDC;
            }
        }

        #endregion

        #region public properties

        protected BaseFrequencyEnum _freqNomianl;

        public BaseFrequencyEnum FreqNomianl
        {
            get { return _freqNomianl; }
        }

        /// <summary>
        /// Duration of the cycle signal.
        /// </summary>
        public long Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }


        /// <summary>
        /// Get the harmonicIndex array that export from the Physical Data
        /// </summary>
        public int[] HarmonicIndexOriginal
        {
            get
            {
                return _harmonicIndex;
            }
        }
        /// <summary>
        /// The Original getters are not overridden by the subclass shown, so they return the
        /// unfiltered arrays passed to the constructor.
        /// </summary>
        public virtual double[] RealOriginal
        {
            get
            {
                return _real;
            }
        }
        public virtual double[] ImageOriginal
        {
            get
            {
                return _image;
            }
        }
        public virtual int[] HarmonicIndex
        {
            get
            {
                return _harmonicIndex;
            }
        }
        public virtual double[] Real
        {
            get
            {
                return _real;
            }
        }
        public virtual double[] Image
        {
            get
            {
                return _image;
            }
        }
        /// <summary>
        /// The real array must be at least as long as the harmonic array, because the recorded
        /// position is used directly as its index.
        /// </summary>
        public virtual double FundamentalReal
        {
            get
            {
                if (IndexOfFundamentalHarmonic == -1)
                    return 0;
                return _real[IndexOfFundamentalHarmonic];
            }
        }
        public virtual double FundamentalImage
        {
            get
            {
                if (IndexOfFundamentalHarmonic == -1)
                    return 0;
                return _image[IndexOfFundamentalHarmonic];
            }
        }
        /// <summary>
        /// The setters store any value without checks, and the getters in this class then use it as
        /// an array index.
        /// </summary>
        public short IndexOfFirstHarmonicGraterThanDC
        {
            get { return _indexOfFirstHarmonicGreaterThanDC; }
            set { _indexOfFirstHarmonicGreaterThanDC = value; }
        }
        /// <summary>
        /// Indicates at what HarmonicIndex in _harmonicIndex arr of the Index DC (sum of DC)
        /// </summary>
        public short IndexOfDC
        {
            get { return _indexOfDC; }
            set { _indexOfDC = value; }
        }

        /// <summary>
        /// Indicates at what HarmonicIndex in _harmonicIndex arr of the Fundemental Harmonic (sum of Fundemental Harmonic)
        /// </summary>
        public short IndexOfFundamentalHarmonic
        {
            get { return _indexOfFundamentalHarmonic; }
            set { _indexOfFundamentalHarmonic = value; }
        }
        /// <summary>
        /// Indicates at what HarmonicIndex in _harmonicIndex arr the First Harmonic Greater Than The Fundamental Harmonic
        /// </summary>
        public short IndexOfFirstHarmonicGreaterThanFundamental
        {
            get { return _indexOfFirstHarmonicGreaterThanFundamental; }
            set { _indexOfFirstHarmonicGreaterThanFundamental = value; }
        }

        /// <summary>
        /// Returns the last entry of the unfiltered array, which is the largest harmonic only when
        /// the entries are ascending; null or empty gives 0.
        /// </summary>
        public virtual int MaxHarmonic
        {
            get
            {
                if (_harmonicIndex == null || _harmonicIndex.Length == 0) return 0;
                return _harmonicIndex[_harmonicIndex.Length - 1];
            }
        }

        /// <summary>
        /// Checks if the current harmonic is from type that influences on the THD prameter
        /// </summary>
        /// <param name="harmonicIndex">Checked harmonic</param>
        /// <returns>True if the current harmonic id even</returns>
        public virtual bool IsHarmonicNumIsForTHDEven(int harmonicIndex)
        {
            // Zero counts as even, so DC also returns true here.
            return harmonicIndex % 2 == 0;
        }

        #endregion

        public override string ToString()
        {
            return "Cycle Base Object";
        }
    }

}
