/*
 * Stores a frequency signal as runs, where each run pairs a count of cycles with a frequency in
 * cycles per second, and derives durations and per-cycle timelines in 100-nanosecond ticks from
 * those runs. A signal built from raw interleaved count/encoded-value pairs must first go through
 * AdjustDuration. That method decodes the pairs with the nominal scale and rescales every
 * frequency so the total matches a wanted duration. Join and the duration code branch on or
 * compare the adjusted flag. Compress packs the runs into a byte blob prefixed by a compression
 * type, and UnCompress restores them and marks the signal adjusted. Both setters reset the
 * duration cache, and the CycleVector setter also resets the cycle total.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Compression.LZO;
using FENROBEX.Compression.Zlib;

namespace FENROBEX.Node.Common.Data
{
    public class BinaryFrequencySignal : BinarySignal
    {
        /// <summary>
        /// Cycle count of each run: entry i says how many consecutive cycles run at _Values[i], so
        /// its length matches _Values.
        /// </summary>
        private ushort[] _CycleVector;
        /// <summary>
        /// Frequency of each run in cycles per second; 1 / value is the period in seconds used by
        /// every duration and timeline method.
        /// </summary>
        private double[] _Values;
        private float _Tolerance;
        /// <summary>
        /// Cached duration where 0 means not yet computed, so a signal whose real duration is 0 is
        /// recomputed on every call.
        /// </summary>
        private double _DurationInSeconds;
        /// <summary>
        /// Raw input as interleaved pairs: each even index is a cycle count and the following odd
        /// index an encoded value that is turned into a frequency using _Nominal.
        /// </summary>
        private ushort[] _OriginalData;
        /// <summary>
        /// Selects how the odd entries of _OriginalData are decoded: the formula with the constant
        /// 2500 when true, FENROBEXConverters.Convert115ToDouble otherwise.
        /// </summary>
        private bool _IsOriginalDataDSPTimer;
        /// <summary>
        /// Scale factor multiplied into each decoded raw value; it starts as NaN, and
        /// AdjustDuration rewrites it when the DSP timer decoding is used.
        /// </summary>
        private float _Nominal;
        /// <summary>
        /// True once _Values and _CycleVector hold final frequencies; until then the unadjusted
        /// duration is computed from _OriginalData.
        /// </summary>
        private bool _IsDurationAdjusted;
        /// <summary>
        /// True when the values were supplied already as frequencies, so AdjustDuration only sets
        /// the adjusted flag without decoding.
        /// </summary>
        private bool _IsValues64Bit;

        /// <summary>
        /// Thrown by Join when the two signals differ in whether their durations are adjusted.
        /// </summary>
        public class FrequencySignalNotAdjustedException : Exception
        {
            public FrequencySignalNotAdjustedException() : base()
            {
            }
        }

        public BinaryFrequencySignal()
            : base()
        {
            // -1 marks the cycle total as unknown so the NumberOfCycles getter sums CycleVector on
            // first read.
            _NumberOfCycles = -1;
            _Tolerance = Single.NaN;
            _Nominal = Single.NaN;
            _DurationInSeconds = 0;
            _IsDurationAdjusted = false;
            _IsOriginalDataDSPTimer = false;
            _IsValues64Bit = false;
        }

        /// <summary>
        /// Allocates zero-filled arrays of Length runs for a caller such as Join to fill by index.
        /// </summary>
        public BinaryFrequencySignal(int Length)
            : this()
        {
            _Values = new double[Length];
            _CycleVector = new ushort[Length];
        }

        /// <summary>
        /// Keeps the raw pairs undecoded; the arrays stay null until AdjustDuration builds them, so
        /// NumberOfCycles and the timeline methods can't be used before that.
        /// </summary>
        public BinaryFrequencySignal(ushort[] Data)
            : this()
        {
            _OriginalData = Data;
        }

        /// <summary>
        /// The arrays are kept as given and the cycle total is summed here, e.g. Cycles [3, 2]
        /// gives 5.
        /// </summary>
        public BinaryFrequencySignal(double[] Values, ushort[] Cycles)
            : this()
        {
            _IsValues64Bit = true;
            _Values = Values;
            _CycleVector = Cycles;
            _NumberOfCycles = 0;
            for (int i = 0; i < Cycles.Length; i++)
                _NumberOfCycles += Cycles[i];
        }

        public bool IsValues64Bit
        {
            get
            {
                return _IsValues64Bit;
            }
            set
            {
                _IsValues64Bit = value;
            }
        }


        public ushort[] OriginalData
        {
            get { return _OriginalData; }
        }

        public float Nominal
        {
            get
            {
                return _Nominal;
            }
            set
            {
                _Nominal = value;
            }
        }

        public double[] Values
        {
            get
            {
                return _Values;
            }
            set
            {
                // Replacing values invalidates the cached duration; the cycle total is kept
                // because the counts don't change.
                _DurationInSeconds = 0;
                _Values = value;
            }
        }

        public float Tolerance
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                _Tolerance = value;
            }
        }

        public ushort[] CycleVector
        {
            get
            {
                return _CycleVector;
            }
            set
            {
                _CycleVector = value;
                // Both caches depend on the counts, so both are reset; -1 forces the next
                // NumberOfCycles read to re-sum.
                _DurationInSeconds = 0;
                _NumberOfCycles = -1;
            }
        }

        #region BinarySignal Members
        /// <summary>
        /// Concatenates Sig after this signal into a new one. When this signal's last frequency
        /// equals Sig's first, the two boundary runs merge: values [50, 60] with counts [3, 2]
        /// joined to [60, 55] with [4, 1] give [50, 60, 55] with [3, 6, 1]. Sig must be a
        /// BinaryFrequencySignal or the cast throws, and neither side may hold only compressed
        /// data.
        /// </summary>
        public override BinarySignal Join(BinarySignal Sig)
        {
            BinaryFrequencySignal sig = (BinaryFrequencySignal)Sig;
            if (this.CompressedData != null && this.CycleVector == null)
                throw new InvalidOperationException("Must uncompress before join");
            if (sig.CompressedData != null && sig.CycleVector == null)
                throw new InvalidOperationException("Must uncompress before join");
            // Both signals must be in the same adjusted state; the result takes this signal's
            // flag.
            if (this._IsDurationAdjusted != sig.IsDurationAdjusted)
                throw new FrequencySignalNotAdjustedException();
            BinaryFrequencySignal newSig;
            // Indexes the last and first entries, so both Values arrays must be non-empty.
            if (this.Values[this.Values.Length - 1] == sig.Values[0])
            {
                newSig = new BinaryFrequencySignal(this.Values.Length + sig.Values.Length - 1);
                Array.Copy(this.Values, 0, newSig.Values, 0, this.Values.Length);
                Array.Copy(this.CycleVector, 0, newSig.CycleVector, 0, this.CycleVector.Length);
                // The merged count is cast back to ushort, so a sum above 65535 wraps.
                newSig.CycleVector[this.CycleVector.Length - 1] = (ushort)(newSig.CycleVector[this.CycleVector.Length - 1] + sig.CycleVector[0]);
                Array.Copy(sig.Values, 1, newSig.Values, this.Values.Length, sig.Values.Length - 1);
                Array.Copy(sig.CycleVector, 1, newSig.CycleVector, this.CycleVector.Length, sig.CycleVector.Length - 1);
            }
            else
            {
                newSig = new BinaryFrequencySignal(this.Values.Length + sig.Values.Length);
                Array.Copy(this.Values, 0, newSig.Values, 0, this.Values.Length);
                Array.Copy(this.CycleVector, 0, newSig.CycleVector, 0, this.CycleVector.Length);
                Array.Copy(sig.Values, 0, newSig.Values, this.Values.Length, sig.Values.Length);
                Array.Copy(sig.CycleVector, 0, newSig.CycleVector, this.CycleVector.Length, sig.CycleVector.Length);
            }
            // The total is set from both totals rather than re-summed; Tolerance, Nominal and the
            // adjusted flag come from this signal.
            newSig.NumberOfCycles = this.NumberOfCycles + sig.NumberOfCycles;
            newSig.Tolerance = this.Tolerance;
            newSig._IsDurationAdjusted = this._IsDurationAdjusted;
            newSig.Nominal = this.Nominal;
            return newSig;
        }

        /// <summary>
        /// Copies NumberOfCycles cycles from StartCycle, counted in cycles rather than runs, into a
        /// new signal; SubArrays.SubArray2Record does the run slicing. OriginalData isn't carried
        /// over, so the copy depends on the adjusted arrays.
        /// </summary>
        public override BinarySignal Clone(int StartCycle, int NumberOfCycles)
        {
            if (StartCycle < 0 || NumberOfCycles < 0)
                throw new ArgumentOutOfRangeException("StartCycle & NumberOfCycles can't be negative.");
            if (StartCycle + NumberOfCycles - 1 > this.NumberOfCycles)
                throw new ArgumentOutOfRangeException("StartCycle + NumberOfCycles > NumberOfCycles.");
            BinaryFrequencySignal sig = new BinaryFrequencySignal();
            double[] vectorValues;
            ushort[] vectorCycles;
            SubArrays.SubArray2Record(this._Values, this._CycleVector, out vectorValues, out vectorCycles, StartCycle, NumberOfCycles);
            // The property setters reset both caches, so the explicit NumberOfCycles assignment
            // below must come after the CycleVector assignment to stick.
            sig.Values = vectorValues;
            sig.CycleVector = vectorCycles;
            sig.Tolerance = this._Tolerance;
            sig._IsDurationAdjusted = this._IsDurationAdjusted;
            sig.NumberOfCycles = NumberOfCycles;
            sig.Nominal = this.Nominal;
            sig.IsValues64Bit = this.IsValues64Bit;
            sig.Paramater = this.Paramater;
            return sig;
        }

        #endregion

        /// <summary>
        /// Converts to TimeSpan ticks of 100 ns; the cast truncates, so 0.02000004 s gives 200000
        /// ticks.
        /// </summary>
        public long DurationInTicks()
        {
            return (long)(this.DurationInSeconds()*(double)1e+7);
        }

        /// <summary>
        /// Adjusted signals sum count / frequency over the runs and cache the result, e.g. counts
        /// [100, 50] at [50, 25] give 2 + 2 = 4 s. Unadjusted signals recompute from _OriginalData
        /// on every call, two entries at a time, and throw if it is null or a raw value is zero.
        /// </summary>
        public double DurationInSeconds()
        {
            if (this._IsDurationAdjusted)
            {
                if (_DurationInSeconds == 0)
                {
                    double duration = 0;
                    for (int i = 0; i < _Values.Length; i++)
                        duration += ((double)1 / _Values[i]) * _CycleVector[i];
                    this._DurationInSeconds = duration;
                }
            }
            else
            {
                if (this._OriginalData == null)
                    throw new NullReferenceException("Original Signal is null");
                double duration = 0;
                // Reads index i + 1, so _OriginalData must hold complete pairs; an odd length runs
                // past the end.
                for (int i = 0; i < this._OriginalData.Length; i += 2)
                {
                    if (this._OriginalData[i + 1] == 0)
                        throw new Exception("Frequency signal had a zero frequency entry");
                    double cycleTime = double.NaN;
                    // The DSP period reduces to raw × nominal / 2500 seconds, e.g. raw 100 with
                    // nominal 0.5 gives 0.02 s.
                    if (this._IsOriginalDataDSPTimer)
                        cycleTime = (double)1 / (2500 / ((double)this._OriginalData[i + 1] * (double)this._Nominal));
                    else
                    {
                        // Otherwise the decoded value times the nominal is the frequency, and its
                        // inverse the period.
                        double value = FENROBEXConverters.Convert115ToDouble(this._OriginalData[i + 1]) * this._Nominal;
                        cycleTime = (double)1 / value;
                    }
                    duration += this._OriginalData[i] * cycleTime;
                }
                // Stored, but this branch ignores the cache and recomputes on the next call.
                this._DurationInSeconds = duration;
            }
            return this._DurationInSeconds;
        }

        /// <summary>
        /// Returns zero before any range check when no cycles are asked for. Otherwise it clones
        /// the range and measures it; for an unadjusted signal the clone has no OriginalData, so
        /// measuring throws.
        /// </summary>
        public TimeSpan Duration(int StartCycle, int NumberOfCycles)
        {
            if (NumberOfCycles == 0)
                return TimeSpan.Zero;
            BinaryFrequencySignal sig = (BinaryFrequencySignal)this.Clone(StartCycle, NumberOfCycles);
            return new TimeSpan(sig.DurationInTicks());
        }


        /// <summary>
        /// Returns one start tick per cycle from StartBais.Ticks. Each run's period is truncated to
        /// whole ticks and added once per cycle, so truncation accumulates: 50 cycles per second
        /// gives 200000 ticks, starts 0, 200000, 400000 for a zero bias.
        /// </summary>
        public long[] GetTimeLineCycleStart(DateTime StartBais)
        {
            List<long> durationVector = new List<long>(this.NumberOfCycles);
            long periodInTicks = 0;
            long sampleTime = StartBais.Ticks;
            for (int i = 0; i < this._CycleVector.Length; i++)
            {
                periodInTicks = (long)(((double)1 / this._Values[i]) * (double)1e+7);
                for (int j = 0; j < this._CycleVector[i]; j++)
                {
                    durationVector.Add(sampleTime);
                    sampleTime += periodInTicks;
                }
            }
            return durationVector.ToArray();
        }

        /// <summary>
        /// Emits inclusive start and end ticks per cycle: each end is start + period - 1 and the
        /// next start is end + 1, so intervals touch without overlapping, e.g. 50 cycles per second
        /// from bias 0 gives [0, 199999], [200000, 399999].
        /// </summary>
        public void GetTimeLineCycleStartEnd(long StartBais, out List<long> StartVector, out List<long> EndVector)
        {
            StartVector = null;
            EndVector = null;
            List<long> startList = new List<long>(this.NumberOfCycles);
            List<long> endList = new List<long>(this.NumberOfCycles);
            long periodInTicks = 0;
            long sampleTime = StartBais;
            for (int i = 0; i < this._CycleVector.Length; i++)
            {
                periodInTicks = (long)(((double)1 / this._Values[i]) * (double)1e+7);
                for (int j = 0; j < this._CycleVector[i]; j++)
                {
                    startList.Add(sampleTime);
                    sampleTime += (periodInTicks - 1);
                    endList.Add(sampleTime);
                    sampleTime++;
                }
            }
            StartVector = startList;
            EndVector = endList;
        }
        /// <summary>
        /// Like GetTimeLineCycleStart but shifted by half the truncated period via integer
        /// division: 50 cycles per second gives centers 100000, 300000 and so on from bias 0.
        /// </summary>
        public long[] GetTimeLineCycleCenter(DateTime StartBais)
        {
            List<long> durationVector = new List<long>();
            long periodInTicks = 0;
            long sampleTime = StartBais.Ticks;
            for (int i = 0; i < this._CycleVector.Length; i++)
            {
                periodInTicks = (long)(((double)1 / this._Values[i]) * (double)1e+7);
                long halfPeriod = periodInTicks / 2;
                for (int j = 0; j < this._CycleVector[i]; j++)
                {
                    durationVector.Add(sampleTime + halfPeriod);
                    sampleTime += periodInTicks;
                }
            }
            return durationVector.ToArray();
        }

        /// <summary>
        /// Splits every cycle into SamplesPerCycle sub-intervals and returns their inclusive starts
        /// and ends. Offsets are j / SamplesPerCycle of the unrounded period, truncated, and the
        /// next cycle starts one truncated period later. For 50 cycles per second and 4 samples
        /// from bias 0, starts are 0, 50000, 100000, 150000 and ends 49999, 99999, 149999, 199999.
        /// SamplesPerCycle must be at least 1, since index 0 is always written.
        /// </summary>
        public void GetTimeLineForWave(long StartBias, int SamplesPerCycle, out List<long> StartVector, out List<long> EndVector)
        {
            StartVector = new List<long>(this.NumberOfCycles * SamplesPerCycle);
            EndVector = new List<long>(this.NumberOfCycles * SamplesPerCycle);
            double periodInTicks = 0;
            long sampleTime = StartBias;
            for (int i = 0; i < this._CycleVector.Length; i++)
            {
                periodInTicks = ((double)1 / this._Values[i]) * (double)1e+7;
                // Offsets depend only on the run's frequency, so they are built once per run and
                // reused for each of its cycles.
                long[] duringVec = new long[SamplesPerCycle];
                duringVec[0] = 0;
                for (int j = 1; j < duringVec.Length; j++)
                    duringVec[j] = (long)(((double)j / (double)SamplesPerCycle) * periodInTicks);
                long[] sampleTimes = new long[SamplesPerCycle];
                for (int j = 0; j < (this._CycleVector[i]); j++)
                {
                    for (int m = 0; m < SamplesPerCycle; m++)
                        sampleTimes[m] = (long)duringVec[m] + sampleTime;
                    StartVector.Add(sampleTimes[0]);
                    for (int m = 1; m < SamplesPerCycle; m++)
                    {
                        StartVector.Add(sampleTimes[m]);
                        // Each sub-interval ends one tick before the next one starts; the cycle's
                        // last end is added after sampleTime advances.
                        EndVector.Add(sampleTimes[m] - 1);
                    }
                    sampleTime += (long)periodInTicks;
                    EndVector.Add(sampleTime - 1);
                }
            }
        }

        /// <summary>
        /// Hides the base property with a lazily summed total: -1 triggers a pass over CycleVector,
        /// which must then be non-null. Reads through a BinarySignal reference reach the base
        /// property and get the raw field, -1 included.
        /// </summary>
        public int NumberOfCycles
        {
            get
            {
                if (_NumberOfCycles == -1)
                {
                    int tempNumOfCycles = 0;
                    for (int i = 0; i < this.CycleVector.Length; i++)
                        tempNumOfCycles += this.CycleVector[i];
                    this._NumberOfCycles = tempNumOfCycles;
                }
                return _NumberOfCycles;
            }
            set
            {
                _NumberOfCycles = value;
            }
        }

        public bool IsDurationAdjusted
        {
            get
            {
                return this._IsDurationAdjusted;
            }
            set
            {
                _IsDurationAdjusted = true;
            }
        }

        /// <summary>
        /// Decodes _OriginalData into runs and scales every frequency so the total duration equals
        /// WantedDurationInSeconds. Each frequency is divided by wanted / measured: measured 2 s
        /// and wanted 1 s give 0.5, so 50 becomes 100 and the duration halves. Already adjusted
        /// signals and 64-bit value signals return without decoding.
        /// </summary>
        public void AdjustDuration(double WantedDurationInSeconds, bool ClearOriginalData)
        {
            if (this._IsDurationAdjusted)
                return;
            if (IsValues64Bit)
            {
                this._IsDurationAdjusted = true;
                return;
            }
            if (this._OriginalData == null)
                throw new System.NullReferenceException("Original Data is null");
            if (this._Nominal == 0)
                throw new ArgumentOutOfRangeException("Nominal cant be zero");
            // Measured before _Values is replaced and while the flag is still false, so
            // DurationInSeconds takes the _OriginalData branch.
            double seconds_per_second =WantedDurationInSeconds/this.DurationInSeconds();
            // Each raw pair becomes one run; the shift drops a trailing odd entry.
            _Values = new double[this._OriginalData.Length >> 1];
            _CycleVector = new ushort[this._OriginalData.Length >> 1];
            for (int i = 0; i < this._Values.Length; i++)
            {
                _CycleVector[i] = this._OriginalData[2 * i];
                if (this._IsOriginalDataDSPTimer)
                    this._Values[i] = 2500 / ((double)this._OriginalData[2 * i + 1] * (double)this._Nominal) / seconds_per_second;
                else
                    this._Values[i] = FENROBEXConverters.Convert115ToDouble(this._OriginalData[2 * i + 1]) * (double)this._Nominal / seconds_per_second;
            }
            // For DSP timer data the nominal is replaced by a value derived from itself, so this
            // must run after the loop that still needs the old one.
            if (this.IsOriginalDataDSPTimer)
                this._Nominal = (float)(1d / this._Nominal) / 5f;
            if (ClearOriginalData)
                this._OriginalData = null;
            // The cache holds the pre-scaling duration measured above, so it is cleared for the
            // adjusted branch to recompute.
            _DurationInSeconds = 0;
            _IsDurationAdjusted = true;
        }

        #region Copress / Uncompress
        public bool IsOriginalDataDSPTimer
        {
            get
            {
                return _IsOriginalDataDSPTimer;
            }
            set
            {
                _IsOriginalDataDSPTimer = value;
            }
        }

        /// <summary>
        /// Serialises the runs as a 4-byte run count, every cycle count as 2 bytes, then every
        /// frequency as 8 bytes, all in BitConverter byte order; 3 runs make 4 + 6 + 24 = 34 bytes.
        /// The block is compressed and prefixed by the 2-byte type that UncompressRawData reads.
        /// Nothing is rebuilt while a blob already exists.
        /// </summary>
        public override void Compress(bool DiscardData)
        {
            if (this._CompressedData == null)
            {
                // The type is fixed here; the switch maps it to the matching compressor and the
                // header records it.
                CompressionType type = CompressionType.Zlib;
                List<byte> data = new List<byte>();
                byte[] dataLen = BitConverter.GetBytes(this._Values.Length);
                data.Add(dataLen[0]);
                data.Add(dataLen[1]);
                data.Add(dataLen[2]);
                data.Add(dataLen[3]);
                for (int i = 0; i < this._CycleVector.Length; i++)
                {
                    byte[] temp = BitConverter.GetBytes(this._CycleVector[i]);
                    data.Add(temp[0]);
                    data.Add(temp[1]);
                }
                for (int i = 0; i < this._Values.Length; i++)
                {
                    byte[] temp = BitConverter.GetBytes(this._Values[i]);
                    data.Add(temp[0]);
                    data.Add(temp[1]);
                    data.Add(temp[2]);
                    data.Add(temp[3]);
                    data.Add(temp[4]);
                    data.Add(temp[5]);
                    data.Add(temp[6]);
                    data.Add(temp[7]);
                }
                byte[] uncompressed = data.ToArray();
                byte[] compressed = null;
                switch (type)
                {
                    case CompressionType.Uncompressed:
                        {
                            compressed = uncompressed;
                            break;
                        }
                    case CompressionType.Zlib:
                        {
                            compressed = ZLibWrapper.Compress(uncompressed);
                            break;
                        }
                    case CompressionType.LZOx:
                        {
                            compressed = LZOWrapper.Instance.Compress(uncompressed, LZOWrapper.LZOCompressionAlgorithem.FastCompress);
                            break;
                        }
                    case CompressionType.LZOz:
                        {
                            compressed = LZOWrapper.Instance.Compress(uncompressed, LZOWrapper.LZOCompressionAlgorithem.OptimizeCompress);
                            break;
                        }
                    default:
                        throw new NotSupportedException("Compression type " + type.ToString() + " not supported");
                }
                byte[] result = new byte[compressed.Length + 2];
                byte[] compType = BitConverter.GetBytes((ushort)type);
                result[0] = compType[0];
                result[1] = compType[1];
                Array.Copy(compressed, 0, result, 2, compressed.Length);
                this._CompressedData = result;
            }
            // Discarding drops the arrays and raw pairs, leaving the blob as the only copy until
            // UnCompress.
            if (DiscardData)
            {
                _CycleVector = null;
                _Values = null;
                _OriginalData = null;
            }
        }

        /// <summary>
        /// Rebuilds the arrays from the blob, which must be non-null, marks the signal adjusted and
        /// drops the blob.
        /// </summary>
        public override void UnCompress(bool DiscardCompressedData)
        {
            UncompressRawData(this._CompressedData, false);
            _IsDurationAdjusted = true;
            this._CompressedData = null;
            if (DiscardCompressedData)
                this._CompressedData = null;
        }

        /// <summary>
        /// Writes each run as a 2-byte count followed by an 8-byte frequency. The 4-byte header
        /// holds the body length in bytes (runs × 10), not the run count that Compress writes, so 3
        /// runs give header 30 and 34 bytes in all. Throws when the two arrays differ in length.
        /// </summary>
        public byte[] GenerateOriginalData()
        {
            List<byte> data;
            if (this._CycleVector.Length != this._Values.Length)
                throw new InvalidOperationException();
            data = new List<byte>(this._CycleVector.Length * 10);
            int dataLen = this._CycleVector.Length * 10;
            byte[] temp = BitConverter.GetBytes(dataLen);
            data.AddRange(temp);
            for (int i = 0; i < this._CycleVector.Length; i++)
            {
                temp = BitConverter.GetBytes(this._CycleVector[i]);
                data.AddRange(temp);
                double d = _Values[i];
                temp = BitConverter.GetBytes(d);
                data.AddRange(temp);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Reads the 2-byte type header and hands the rest to the matching decompressor: Zlib gets
        /// the whole buffer with offset 2, the LZO variants a copy without the header, and only LZO
        /// gets EndianSwitch. The result is parsed with the layout Compress writes, a 4-byte count
        /// n, then n counts and n frequencies, so one loop pass consumes 4 + 10n bytes.
        /// </summary>
        private void UncompressRawData(byte[] CompressedBinary, bool EndianSwitch)
        {
            CompressionType type = (CompressionType)BitConverter.ToUInt16(CompressedBinary, 0);
            byte[] unCompressedBinary = null;
            byte[] rowToDecompress = null;
            switch (type)
            {
                case CompressionType.Uncompressed:
                    unCompressedBinary = new byte[CompressedBinary.Length - 2];
                    Array.Copy(CompressedBinary, 2, unCompressedBinary, 0, unCompressedBinary.Length);
                    break;
                case CompressionType.Zlib:
                    unCompressedBinary = ZLibWrapper.Uncompress(CompressedBinary, 2);
                    break;
                case CompressionType.LZOx:
                    rowToDecompress = new byte[CompressedBinary.Length - 2];
                    Array.Copy(CompressedBinary, 2, rowToDecompress, 0, rowToDecompress.Length);
                    unCompressedBinary = LZOWrapper.Instance.Decompress(rowToDecompress, LZOWrapper.LZODeCompressionAlgorithem.Proper, EndianSwitch);
                    break;
                case CompressionType.LZOz:
                    rowToDecompress = new byte[CompressedBinary.Length - 2];
                    Array.Copy(CompressedBinary, 2, rowToDecompress, 0, rowToDecompress.Length);
                    unCompressedBinary = LZOWrapper.Instance.Decompress(rowToDecompress, LZOWrapper.LZODeCompressionAlgorithem.Secure, EndianSwitch);
                    break;
                default:
                    throw new NotSupportedException();
            }
            int bytePos = 0;
            int dataLen = BitConverter.ToInt32(unCompressedBinary, bytePos);
            bytePos += 4;
            while (bytePos < unCompressedBinary.Length)
            {
                this._CycleVector = new ushort[dataLen];
                for (int i = 0; i < dataLen; i++)
                {
                    this._CycleVector[i] = BitConverter.ToUInt16(unCompressedBinary, bytePos);
                    bytePos += 2;
                }
                this._Values = new double[dataLen];
                for (int i = 0; i < dataLen; i++)
                {
                    this._Values[i] = BitConverter.ToDouble(unCompressedBinary, bytePos);
                    bytePos += 8;
                }
            }
        }
        #endregion
    }
}
