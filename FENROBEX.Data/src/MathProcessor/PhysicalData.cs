/*
 * Converts a channel's stored harmonic averages into scaled complex values per harmonic and steps
 * them forward one cycle at a time. The constructor derives a raw-to-physical scale from the
 * multiplier and the primary/secondary ratios. InitiateData then sorts the harmonic numbers, loads
 * and scales each harmonic's first used block, and builds the first cycle object. Each NextCycle
 * call advances per-harmonic counters and block positions, reloads only harmonics whose block has
 * run out, and builds a new cycle object only when something changed. DC gets offset handling and
 * no imaginary part, other harmonics can be phase shifted, and shared flag objects are raised on
 * every rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.MathProcessor
{
    /// <summary>
    /// Replays a channel's stored harmonic averages cycle by cycle, scaling each value into
    /// physical units and producing a SignalCycleData for the current cycle.
    /// </summary>
    public class PhysicalData
    {
        #region consts

        /// <summary>
        /// Turns degrees into radians in DoPhaseShift; for example 90 times this is about 1.5708.
        /// </summary>
        private const Double PI_DIV_180 = Math.PI / 180.0D;

        #endregion

        #region Datamambers

        /// <summary>
        /// Maps a harmonic number to its position in the sorted arrays; filled in SetActiveHarmonic
        /// and used there to find DC (0) and the fundamental (1).
        /// </summary>
        Dictionary<int, int> _harmonicsIndexTranslationTable;

        /// <summary>
        /// Positions in the sorted arrays, or -1 when absent; the DC and first-above-DC positions
        /// decide which slots InitiateData and NextCycle update.
        /// </summary>
        int _indexOfDC = -1;
        int _indexOfFundamentalHarmonic = -1;
        int _indexOfFirstHarmonicGreaterThanFundamental = -1;
        int _indexOfFirstHarmonicGreaterThanDC = -1;
        /// <summary>
        /// Largest harmonic number present, for example 50 for a list running 0 to 50.
        /// </summary>
        int _highestActiveHarmonic;

        /// <summary>
        /// Stored data per harmonic that has it, kept in the same order as _activeHarmonicList so
        /// NextCycle needs no lookup per cycle.
        /// </summary>
        HarmonicData[] _activeHarmonicHelper;
        int[] _activeHarmonicList;
        /// <summary>
        /// Sorted harmonic numbers; _counter, _indexInCyclesArray, _real and _image are all indexed
        /// by position in this list.
        /// </summary>
        int[] _harmonicList;
        /// <summary>
        /// Cycles already spent in the current block per harmonic, compared with that block's
        /// Cycles length on each NextCycle.
        /// </summary>
        int[] _counter;
        /// <summary>
        /// Current block per harmonic, used as the index into Cycles, XParamsShort and
        /// YParamsShort.
        /// </summary>
        int[] _indexInCyclesArray;

        /// <summary>
        /// Current scaled values per harmonic; the Real and Image properties hand out these same
        /// arrays without copying.
        /// </summary>
        double[] _real;
        double[] _image;

        /// <summary>
        /// multFactor times both primary-to-secondary ratios; for example 2 × (100 / 5) × (1 / 1) =
        /// 40.
        /// </summary>
        double _channelFactor;
        /// <summary>
        /// Physical value per raw count.
        /// </summary>
        double _dataFactor;

        /// <summary>
        /// Stored DC offset in raw counts, subtracted from DC values before scaling.
        /// </summary>
        Single _dcOffset;
        UInt32 _power;
        /// <summary>
        /// Phase shift in degrees per harmonic order; a value of 0 selects the loops that skip
        /// rotation.
        /// </summary>
        Single _phsaeShift;
        Single _manualDCOffset;
        /// <summary>
        /// When true the DC slot is never loaded and stays 0.
        /// </summary>
        Boolean _removeDC;

        /// <summary>
        /// True when the latest InitiateData or NextCycle call moved any harmonic to a new block.
        /// </summary>
        Boolean _isHarmonicCycleChanged;
        /// <summary>
        /// Zero after initialisation and incremented at the start of each NextCycle; passed to
        /// GetFactor when a block is reloaded.
        /// </summary>
        Int32 _currentCycleIndex;

        /// <summary>
        /// Cycle object given to consumers; replaced rather than modified when values change.
        /// </summary>
        SignalCycleData _currCycle;

        /// <summary>
        /// Flags raised whenever a new cycle object is built.
        /// </summary>
        private List<IsSignalChanged> _isVirtualNeedToChangedList;
        /// <summary>
        /// Written and read only through CurrCycleFrequency; nothing else in this class uses it.
        /// </summary>
        private Double _currCycleFreq;
        /// <summary>
        /// Chooses 400 Hz cycle objects when it is Base400Ferq.
        /// </summary>
        private BaseFrequencyEnum _freqNominal;
        #endregion

        #region Ctor

        /// <summary>
        /// Zero multFactor is taken as 1 so the channel factor is not zero. The secondary factors
        /// are divisors and must not be zero.
        /// </summary>
        public PhysicalData(ChannelHarmonicsAverageXYFormatedData physicalData, 
            Single multFactor, Single mainPriFactor, Single mainSecFactor, 
            Single auxPriFactor, Single auxSecFactor, 
            Single dcOffset, BaseFrequencyEnum freqNominal, UInt32 power = 24, 
            Single phaseShift = 0.0F, Single manualDCOffset = 0.0F, Boolean removeDC = false
            , List<IsSignalChanged> virtualSignalFlagList = null)
        {
            if (multFactor == 0)
            {
                multFactor = 1;
            }
            _phsaeShift = phaseShift;
            _manualDCOffset = manualDCOffset;
            _power = power;
            // Secondary factors divide here; with Single arithmetic a zero divisor yields infinity
            // or NaN rather than an exception.
            _channelFactor = multFactor * (mainPriFactor / mainSecFactor) * (auxPriFactor / auxSecFactor);
            // Full scale of a signed power-bit sample: with power 24, 2^23 - 1 = 8388607, so a raw
            // 8388607 maps to _channelFactor.
            _dataFactor = _channelFactor / (Math.Pow(2, _power - 1) - 1);
            _dcOffset = dcOffset;
            _freqNominal = freqNominal;
            _removeDC = removeDC;
            // Caller-supplied flag objects are shared, so raising them here is seen by the caller.
            _isVirtualNeedToChangedList = virtualSignalFlagList ?? new List<IsSignalChanged>() ;
            // Must come after the assignments above, since it reads the factors, offsets, flags
            // and flag list.
            InitiateData(physicalData);
        }

        /// <summary>
        /// Leaves the arrays and cycle object null, so HarmonicList, Real and Image return null and
        /// the Clone properties throw NullReferenceException.
        /// </summary>
        public PhysicalData()
        {
            _isVirtualNeedToChangedList = new List<IsSignalChanged>();
        }

        #endregion

        #region Public properties

        public BaseFrequencyEnum FreqNominal
        {
            get { return _freqNominal; }
        }

        /// <summary>
        /// Returns the live list, so adding to it changes which flags later rebuilds raise.
        /// </summary>
        public List<IsSignalChanged> IsVirtualNeedToChangedList { get { return _isVirtualNeedToChangedList; } }

        /// <summary>
        /// Returns the internal array, which is also passed uncopied into every cycle object;
        /// writing to it changes what those objects and DoPhaseShift see.
        /// </summary>
        public virtual Int32[] HarmonicList
        {
            get
            {
                return _harmonicList;
            }
        }
        /// <summary>
        /// Copy that callers may change without affecting this object.
        /// </summary>
        public virtual Int32[] CloneHarmonicList
        {
            get
            {
                return _harmonicList.Clone() as Int32[];
            }
        }
        /// <summary>
        /// Live array rewritten in place by NextCycle; CloneReal gives a snapshot instead.
        /// </summary>
        public virtual Double[] Real
        {
            get
            {
                return _real;
            }
        }
        public virtual Double[] Image
        {
            get
            {
                return _image;
            }
        }
        public virtual Double[] CloneReal
        {
            get
            {
                return _real.Clone() as Double[];
            }
        }
        public virtual Double[] CloneImage
        {
            get
            {
                return _image.Clone() as Double[];
            }
        }

        public virtual Boolean IsCycleChanged { get { return _isHarmonicCycleChanged; } }

        /// <summary>
        /// Private accessor to the number-to-position map.
        /// </summary>
        Dictionary<int, int> HarmonicsIndexTranslationTable { get { return _harmonicsIndexTranslationTable; } }

        public Int32 CurrentCycleIndex
        {
            get { return _currentCycleIndex; }
        }

        public virtual SignalCycleData CurrCycleSignalData
        {
            get
            {
                return _currCycle;
            }
        }

        public Double CurrCycleFrequency 
        {
            get
            {
                return _currCycleFreq;
            }
            set
            {
                _currCycleFreq = value;
            }
        }

        #endregion

        #region Public F'tions

        /// <summary>
        /// Advances one cycle. Each harmonic keeps the current value until its counter reaches that
        /// block's Cycles length, then moves to the next stored block.
        /// </summary>
        public virtual void NextCycle()
        {
            // Incremented before any reload, so the first NextCycle after initialisation passes 1
            // to GetFactor.
            _currentCycleIndex++;
            HarmonicData helper;
            ulong factor;

            // Cleared first so it is true only if some harmonic moved to a new block this cycle.
            _isHarmonicCycleChanged = false;
            // With removeDC the DC slot keeps its initial value of 0 and is never updated.
            if (_indexOfDC != -1 && _removeDC == false)
            {
                helper = _activeHarmonicHelper[_indexOfDC];

                // Example: with Cycles {3, 2} the initial value serves the initial cycle and the
                // next two calls; the third call loads block 1 and resets the counter to 1.
                if (_counter[_indexOfDC] >= helper.Cycles[_indexInCyclesArray[_indexOfDC]])
                {
                    _isHarmonicCycleChanged = true;
                    _counter[_indexOfDC] = 1;
                    _indexInCyclesArray[_indexOfDC]++;
                    // Here GetFactor receives the running cycle count, while InitiateData passes a
                    // block index.
                    factor = helper.GetFactor(_currentCycleIndex);
                    // Raw values are shifted left by the block factor; a large factor can overflow
                    // Int32.
                    int realInt = helper.XParamsShort[_indexInCyclesArray[_indexOfDC]] << (Int32)factor;
                    int imageInt = helper.YParamsShort[_indexInCyclesArray[_indexOfDC]] << (Int32)factor;
                    double real = realInt;
                    double image = imageInt;
                    
                    double newReal;
                    double newImage;

                    // DC uses the offset-adjusting variant; its imaginary result is dropped below.
                    AdjustRealAndImageDataWithDCOffset(real, image, out newReal, out newImage);

                    _real[_indexOfDC] = newReal;
                    // DC is kept as a real value only.
                    _image[_indexOfDC] = 0;
                }
                else
                {
                    _counter[_indexOfDC]++;
                }
            }

            // Loops index _activeHarmonicHelper and _harmonicList with the same i, which assumes
            // every listed harmonic has stored data so the two arrays line up.
            if (_indexOfFirstHarmonicGreaterThanDC != -1)
            {
                // The two branches differ only in whether DoPhaseShift runs; testing once outside
                // the loop keeps the check out of the per-harmonic work.
                if (_phsaeShift == 0.0F)
                {
                    unsafe
                    {
                        // Pinning lets the loop read and write counters through pointers, which
                        // skips array bounds checks, so i must stay below both array lengths.
                        fixed (Int32* counter = _counter, indexInCyclesArray = _indexInCyclesArray)
                        {
                            for (int i = _indexOfFirstHarmonicGreaterThanDC; i < _activeHarmonicList.Length; i++)
                            {
                                helper = _activeHarmonicHelper[i];

                                if (counter[i] >= helper.Cycles[indexInCyclesArray[i]])
                                {
                                    _isHarmonicCycleChanged = true;
                                    counter[i] = 1;
                                    indexInCyclesArray[i]++;
                                    factor = helper.GetFactor(_currentCycleIndex);
                                    int realInt = helper.XParamsShort[indexInCyclesArray[i]] << (Int32)factor;
                                    int imageInt = helper.YParamsShort[indexInCyclesArray[i]] << (Int32)factor;
                                    double real = realInt;
                                    double image = imageInt;
                                    double newReal;
                                    double newImage;

                                    // Non-DC harmonics are scaled without any offset.
                                    AdjustRealAndImageData(real, image, out newReal, out newImage);

                                    _real[i] = newReal;
                                    _image[i] = newImage;
                                }
                                else
                                {
                                    counter[i]++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    unsafe
                    {
                        fixed (Int32* counter = _counter, indexInCyclesArray = _indexInCyclesArray)
                        {
                            for (int i = _indexOfFirstHarmonicGreaterThanDC; i < _activeHarmonicList.Length; i++)
                            {
                                helper = _activeHarmonicHelper[i];

                                if (counter[i] >= helper.Cycles[indexInCyclesArray[i]])
                                {
                                    _isHarmonicCycleChanged = true;
                                    counter[i] = 1;
                                    indexInCyclesArray[i]++;
                                    factor = helper.GetFactor(_currentCycleIndex);
                                    int realInt = helper.XParamsShort[indexInCyclesArray[i]] << (Int32)factor;
                                    int imageInt = helper.YParamsShort[indexInCyclesArray[i]] << (Int32)factor;

                                    double realTemp = (Double)realInt;
                                    double imageTemp = (Double)imageInt;
                                    double newReal;
                                    double newImage;

                                    AdjustRealAndImageData(realTemp, imageTemp, out newReal, out newImage);

                                    Double real;
                                    Double image;

                                    // The shift is applied after scaling; magnitude is unchanged,
                                    // so only the phase moves.
                                    DoPhaseShift(newReal, newImage, _phsaeShift, _harmonicList[i], out real, out image);

                                    _real[i] = real;
                                    _image[i] = image;
                                }
                                else
                                {
                                    counter[i]++;
                                }
                            }
                        }
                    }
                }
            }
            // A new cycle object is built only on change; otherwise consumers keep the previous
            // one, whose arrays are clones and so not altered by later updates.
            if (_isHarmonicCycleChanged)
            {
                if (_freqNominal == BaseFrequencyEnum.Base400Ferq)
                {
                    // Both cycle types receive copies of the value arrays but share the same
                    // _harmonicList array.
                    _currCycle = new SignalCycleData400Hz(_harmonicList, CloneReal, CloneImage , _freqNominal);
                }
                else
                {
                    _currCycle = new SignalCycleData(_harmonicList, CloneReal, CloneImage , _freqNominal);
                }
                
                // Flags are only set true here; this class never clears them, so resetting falls
                // to whoever reads them.
                foreach(var isSignalChanged in _isVirtualNeedToChangedList)
                {
                    isSignalChanged.IsHarmonicsChanged = true;
                }
            }
        }

        #endregion

        #region Private F'tions

        /// <summary>
        /// Order matters: SetActiveHarmonic sizes the arrays and finds positions before any value
        /// is written, and the first cycle object is built last.
        /// </summary>
        private void InitiateData(ChannelHarmonicsAverageXYFormatedData physicalData) 
        {
            SetActiveHarmonic(physicalData);
            // Marked changed so the first cycle counts as new to readers of IsCycleChanged.
            _isHarmonicCycleChanged = true;
            _currentCycleIndex = 0;
            // num counts every listed harmonic, including any without stored data; those slots
            // keep the value 0.
            int num = _harmonicList.Length;
            
            if (_indexOfDC != -1 && _removeDC == false)
            {
                // Records the DC position again; it equals what SetActiveHarmonic already found.
                CheckHarmonicNumber(_harmonicList[_indexOfDC], _indexOfDC);
                
                HarmonicData helper;
                // If DC has no stored data its slot keeps 0.
                if (physicalData.TryGetHarmonic(_harmonicList[_indexOfDC], out helper))
                {
                    double real;
                    double image;

                    int i = 0;
                    // For DC the factor follows the block that is used when leading blocks are skipped.
                    ulong factor = helper.GetFactor(i);
                    
                    // Leading blocks with zero or negative length are skipped, and the block
                    // position is advanced to match so NextCycle starts at the first used block.
                    while (helper.Cycles[i] <= 0)
                    {
                        i++;
                        _indexInCyclesArray[_indexOfDC]++;
                        factor = helper.GetFactor(i);
                    }
                    // Example: a raw value of 100 with factor 2 becomes 400 before the offset and
                    // scale are applied.
                    int realInt = helper.XParamsShort[i] << (Int32)factor;
                    int imageInt = helper.YParamsShort[i] << (Int32)factor;

                    AdjustRealAndImageDataWithDCOffset(realInt, imageInt, out real, out image);

                    _real[_indexOfDC] = real;
                    _image[_indexOfDC] = 0;
                }
            }

            if (_indexOfFirstHarmonicGreaterThanDC != -1)
            {
                if (_phsaeShift == 0.0F)
                {
                    for (int i = _indexOfFirstHarmonicGreaterThanDC; i < num; i++)
                    {
                        // Can also set the first-above-fundamental position while it is still -1;
                        // with list {0, 2, 3} SetActiveHarmonic leaves it at -1 and this call sets
                        // it to 1.
                        CheckHarmonicNumber(_harmonicList[i], i);
                       
                        HarmonicData helper;
                        if (physicalData.TryGetHarmonic(_harmonicList[i], out helper))
                        {
                            double real;
                            double image;
                            int j = 0;
                            
                            ulong factor = helper.GetFactor(j);
                            
                            while (helper.Cycles[j] <= 0)
                            {
                                j++;
                                _indexInCyclesArray[i]++;
                                factor = helper.GetFactor(j);

                            }
                            int realInt = helper.XParamsShort[j] << (Int32)factor;
                            int imageInt = helper.YParamsShort[j] << (Int32)factor;

                            AdjustRealAndImageData(realInt, imageInt, out real, out image);

                            _real[i] = real;
                            _image[i] = image;
                        }

                    }
                }
                else
                {
                    for (int i = _indexOfFirstHarmonicGreaterThanDC; i < num; i++)
                    {
                        CheckHarmonicNumber(_harmonicList[i], i);
                       
                        HarmonicData helper;
                        if (physicalData.TryGetHarmonic(_harmonicList[i], out helper))
                        {
                            double real;
                            double image;
                            int j = 0;
                            
                            ulong factor = helper.GetFactor(j);
                            while (helper.Cycles[j] <= 0)
                            {
                                j++;
                                _indexInCyclesArray[i]++;
                                factor = helper.GetFactor(j);

                            }
                            int realInt = helper.XParamsShort[j] << (Int32)factor;
                            int imageInt = helper.YParamsShort[j] << (Int32)factor;

                            AdjustRealAndImageData(realInt, imageInt, out real, out image);

                            Double tempReal;
                            Double tempImage;
                            
                            // Initial values get the same rotation NextCycle applies, so the shift
                            // holds from the first cycle on.
                            DoPhaseShift(real, image, _phsaeShift, _harmonicList[i], out tempReal, out tempImage);

                            _real[i] = tempReal;
                            _image[i] = tempImage;
                        }

                    }
                }
            }
            
            // Built after the initial values are loaded; NextCycle's loops read these arrays.
            InitializeActiveHarmonicsOptimization(physicalData);

            if (_freqNominal == BaseFrequencyEnum.Base400Ferq)
            {
                _currCycle = new SignalCycleData400Hz(_harmonicList, CloneReal, CloneImage , _freqNominal);
            }
            else
            {
                _currCycle = new SignalCycleData(_harmonicList, CloneReal, CloneImage , _freqNominal);
            }
            foreach (var isSignalChanged in _isVirtualNeedToChangedList)
            {
                isSignalChanged.IsHarmonicsChanged = true;
            }
        }

        /// <summary>
        /// DC and fundamental positions are overwritten on each match, while the two first-above
        /// positions are set once and then kept.
        /// </summary>
        private void CheckHarmonicNumber(Int32 harmonicNum, Int32 harmonicIndex)
        {
            if (harmonicNum == 0)
            {
                _indexOfDC = harmonicIndex;
            }
            if (harmonicNum == 1)
            {
                _indexOfFundamentalHarmonic = harmonicIndex;
            }
            if (harmonicNum != 0 && harmonicNum != 1 && _indexOfFirstHarmonicGreaterThanFundamental == -1)
            {
                _indexOfFirstHarmonicGreaterThanFundamental = harmonicIndex;
            }
            // Only the first non-DC harmonic seen sets this, so calls must go in ascending order.
            if (harmonicNum != 0 && _indexOfFirstHarmonicGreaterThanDC == -1)
            {
                _indexOfFirstHarmonicGreaterThanDC = harmonicIndex;
            }
        }

        private void SetActiveHarmonic(ChannelHarmonicsAverageXYFormatedData physicalData)
        {
            // An empty list gives zero-length arrays and leaves every position at -1, so NextCycle
            // then updates nothing.
            List<int> temp = physicalData.GetHarmonicsIndexes();
            // Sorted so DC and the fundamental, when present, come first and positions follow
            // harmonic order.
            temp.Sort();
            _harmonicList = temp.ToArray();
            
            _counter = new Int32[_harmonicList.Length];
            // Counters start at 1 because the initial value already covers the first cycle of its
            // block.
            _counter = Enumerable.Repeat(1, _harmonicList.Length).ToArray();

            _indexInCyclesArray = new Int32[_harmonicList.Length];
            _real = new double[_harmonicList.Length];
            _image = new double[_harmonicList.Length];

            _highestActiveHarmonic = 0;

            // Add throws on a duplicate harmonic number.
            _harmonicsIndexTranslationTable = new Dictionary<int, int>(_harmonicList.Length);
            for (int i = 0; i < _harmonicList.Length; ++i)
            {
                _harmonicsIndexTranslationTable.Add(_harmonicList[i], i);
                _highestActiveHarmonic = Math.Max(_highestActiveHarmonic, _harmonicList[i]);
            }
            // TryGetValue writes 0 when the key is missing, so -1 has to be restored explicitly.
            if (!_harmonicsIndexTranslationTable.TryGetValue(0, out _indexOfDC))
            {
                _indexOfDC = -1;
            }
            if (!_harmonicsIndexTranslationTable.TryGetValue(1, out _indexOfFundamentalHarmonic))
            {
                _indexOfFundamentalHarmonic = -1;
            }
            // Example: {0, 1, 3} gives 2, while {0, 1} leaves -1.
            _indexOfFirstHarmonicGreaterThanFundamental = -1;

            // Gives the position after harmonic 1 when one exists; otherwise stays -1.
            for (Int32 index = 0; index < HarmonicList.Length; index++)
            {
                if (HarmonicList[index] == 1 && HarmonicList.Length > index + 1)
                {
                    _indexOfFirstHarmonicGreaterThanFundamental = index + 1;
                }
            }

            _indexOfFirstHarmonicGreaterThanDC = -1;

            // Example: {0, 1, 3} gives 1, {0} gives -1 and {1, 2} gives 0.
            if (HarmonicList.Length != 0)
            {
                if (HarmonicList[0] == 0)
                {
                    if (HarmonicList.Length > 1)
                    {
                        _indexOfFirstHarmonicGreaterThanDC = 1;
                    }
                }
                else
                {
                    _indexOfFirstHarmonicGreaterThanDC = 0;
                }
            }
        }

        /// <summary>
        /// Keeps only harmonics with stored data, in list order, for the per-cycle loop.
        /// </summary>
        private void InitializeActiveHarmonicsOptimization(ChannelHarmonicsAverageXYFormatedData physicalData)
        {
            List<HarmonicData> helper = new List<HarmonicData>();
            List<Int32> activeHarmonicList = new List<Int32>();

            // Harmonics without stored data are left out, so positions in these arrays differ from
            // _harmonicList positions whenever any are missing.
            for (int i = 0; i < _harmonicList.Length; i++)
            {
                HarmonicData data;
                if (physicalData.TryGetHarmonic(_harmonicList[i], out data))
                {
                    helper.Add(data);
                    activeHarmonicList.Add(_harmonicList[i]);
                }
            }

            _activeHarmonicHelper = helper.ToArray();
            _activeHarmonicList = activeHarmonicList.ToArray();
        }

        private void AdjustRealAndImageDataWithDCOffset(double real, double image, out double newReal, out double newImage)
        {
            // The stored DC offset is removed in raw units before scaling; the manual offset is
            // added in physical units afterwards.
            newReal = (real - _dcOffset) * _dataFactor + _manualDCOffset;
            // The imaginary part gets the same offset treatment; DC callers discard it. Example:
            // with _dcOffset 10, raw 110 and _dataFactor 0.5, the real result is 50 plus the
            // manual offset.
            newImage = (image - _dcOffset) * _dataFactor + _manualDCOffset;
        }

        private void AdjustRealAndImageData(double real, double image, out double newReal, out double newImage)
        {
            // Example: with _dataFactor 40 / 8388607, a raw 8388607 becomes 40.
            newReal = real * _dataFactor;
            newImage = image * _dataFactor;
        }

        /// <summary>
        /// Rotates by phaseShift degrees times the harmonic number, so harmonic 3 with a 10 degree
        /// shift turns 30 degrees. Harmonic 0 is not rotated.
        /// </summary>
        private void DoPhaseShift(double real, double image, double phaseShift, double harmNumber, out double newReal, out double newImage)
        {
            // Goes to polar form, adds the shift to the angle and converts back, so magnitude
            // stays the same up to rounding.
            double magnitudeOriginal = Math.Sqrt((real * real) + (image * image));

            // Atan2 covers all four quadrants and returns 0 for a zero vector, which stays zero
            // after rotation.
            double phaseOriginal = Math.Atan2(image, real);

            phaseOriginal = phaseOriginal + ((phaseShift * PI_DIV_180) * harmNumber);

            newReal = magnitudeOriginal * Math.Cos(phaseOriginal);
            newImage = magnitudeOriginal * Math.Sin(phaseOriginal);
        }

        #endregion
    }
}
