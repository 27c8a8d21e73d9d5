/*
 * Holds measurement signals as binary data that can be packed into a compressed byte buffer and
 * unpacked again. Simple-parameter signals keep a run-length list of values with cycle counts for
 * each channel number. Current and voltage signals keep a map of harmonics keyed by harmonic
 * number. Each signal type builds its buffer in Compress from its dictionary and reads it back in
 * UnCompress, with a two-byte compression code in front of the payload. Clone cuts a cycle range
 * out of each channel or harmonic, and Join appends a second signal, padding entries present on
 * only one side with zero runs as long as the other side.
 */
namespace FENROBEX.Node.Common.Data
{
    using Compression.Zlib;
    using Server.Common.Data.Enums;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEXServerCommonDataEnums = Server.Common.Data.Enums;
    using FENROBEXNodeCommonDataEnums = Node.Common.Data.Enums;
    /// <summary>
    /// Stores channels keyed by channel number, with the packed form kept in the inherited
    /// _CompressedData. Join, Clone and GenerateOriginalData read only _Channels, so a signal built
    /// from bytes needs UnCompress first.
    /// </summary>
    public class BinarySimpleParameterSignal : BinarySignal
    {
        /// <summary>
        /// Run-length list of one channel: run i holds _Values[i] for _Cycles[i] consecutive
        /// cycles, so both arrays are read with the same index and must have the same length.
        /// Example: cycles [3, 2] with values [1.5, 0.0] mean 1.5 for three cycles, then 0.0 for
        /// two.
        /// </summary>
        public class BinarySimpleParameterChannel
        {
            /// <summary>
            /// -1 means not yet computed; NumOfCycles then sums the run lengths once and caches the
            /// total.
            /// </summary>
            private Int32 _NumOfCycles;
            private UInt16[] _Cycles;
            private Double[] _Values;
            private FENROBEXServerCommonDataEnums.PQZIPEnumerations.SimpleParameterType _ParameterType;
            public Double[] Values { get { return _Values; } }
            public UInt16[] Cycles { get { return _Cycles; } }
            public FENROBEXServerCommonDataEnums.PQZIPEnumerations.SimpleParameterType ParameterType { get { return _ParameterType; } }
            /// <summary>
            /// Total cycles covered by all runs, e.g. runs [3, 2] give 5. The cache is filled on
            /// first read and never reset, so later changes to the array returned by Cycles do not
            /// show here.
            /// </summary>
            public Int32 NumOfCycles
            {
                get
                {
                    if (_NumOfCycles == -1)
                    {
                        _NumOfCycles = 0;
                        for (int cnt = 0; cnt < _Cycles.Length; cnt++)
                            _NumOfCycles += _Cycles[cnt];
                    }
                    return _NumOfCycles;
                }
            }
            /// <summary>
            /// Builds a channel of one zero-valued run covering NumOfCycles cycles, used as padding
            /// by Join. The limit is checked because the count goes into a single UInt16 run; the
            /// total is already known, so no lazy sum is needed.
            /// </summary>
            public BinarySimpleParameterChannel(Int32 NumOfCycles)
            {
                if (NumOfCycles > 0xFFFF)
                    throw new ArgumentOutOfRangeException();
                _ParameterType = FENROBEXServerCommonDataEnums.PQZIPEnumerations.SimpleParameterType.Float32;
                _NumOfCycles = NumOfCycles;
                _Values = new Double[1];
                _Values[0] = 0;
                _Cycles = new UInt16[1];
                _Cycles[0] = (UInt16)NumOfCycles;
            }
            /// <summary>
            /// Keeps the given arrays themselves, not copies, so the caller must not change them
            /// afterwards; the total cycle count is left for NumOfCycles to compute. An empty run
            /// list is rejected, but data is not checked against Cycles for length or null.
            /// </summary>
            public BinarySimpleParameterChannel(UInt16[] Cycles, Double[] data, FENROBEXServerCommonDataEnums.PQZIPEnumerations.SimpleParameterType ParamType)
            {
                if (Cycles.Length == 0)
                    throw new ArgumentException();
                _ParameterType = ParamType;
                _NumOfCycles = -1;
                _Values = data;
                _Cycles = Cycles;
            }
            /// <summary>
            /// Copies both run arrays; the parameter type is kept and the new object recomputes its
            /// total lazily.
            /// </summary>
            public BinarySimpleParameterChannel Clone()
            {
                Double[] resDouble = new Double[_Values.Length];
                Array.Copy(_Values, 0, resDouble, 0, _Values.Length);
                UInt16[] resUInt16 = new UInt16[_Cycles.Length];
                Array.Copy(_Cycles, 0, resUInt16, 0, _Cycles.Length);
                return new BinarySimpleParameterChannel(resUInt16, resDouble, _ParameterType);
            }
            /// <summary>
            /// Extracts the runs covering NumberOfCycles cycles from StartCycle on through
            /// SubArrays.SubArray2Record. Both arguments are cut to 16 bits by the casts, and the
            /// result is typed Double whatever this channel's type is.
            /// </summary>
            public BinarySimpleParameterChannel Clone(Int32 StartCycle, Int32 NumberOfCycles)
            {
                UInt16[] newCycles;
                Double[] newDoubles;
                SubArrays.SubArray2Record(_Values, _Cycles, out newDoubles, out newCycles, (UInt16)StartCycle, (UInt16)NumberOfCycles);
                return new BinarySimpleParameterChannel(newCycles, newDoubles,FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.SimpleParameterType.Double);
            }
            /// <summary>
            /// Appends Chan's runs after this channel's runs and returns a new channel with this
            /// channel's parameter type. When the last value here equals Chan's first value, the
            /// two touching runs merge into one. Example: cycles [3, 2] values [1, 5] joined with
            /// cycles [4, 1] values [5, 7] give cycles [3, 6, 1] values [1, 5, 7]; if Chan's first
            /// value were 6, the result would be four runs [3, 2, 4, 1].
            /// </summary>
            public BinarySimpleParameterChannel Join(BinarySimpleParameterChannel Chan)
            {
                BinarySimpleParameterChannel A = this, B = Chan;
                UInt16[] resCyc;
                Double[] resVal;
                if (A._Values[A._Values.Length - 1] == B._Values[0])
                {
                    // One slot fewer than both run lists together, since the touching runs share a
                    // slot whose count is the sum of both.
                    resCyc = new UInt16[A._Cycles.Length + B._Cycles.Length - 1];
                    Array.Copy(A._Cycles, 0, resCyc, 0, A._Cycles.Length);
                    resCyc[A._Cycles.Length - 1] += B._Cycles[0];
                    Array.Copy(B._Cycles, 1, resCyc, A._Cycles.Length, B._Cycles.Length - 1);
                    resVal = new Double[A._Values.Length + B._Values.Length - 1];
                    Array.Copy(A._Values, 0, resVal, 0, A._Values.Length);
                    resVal[A._Values.Length - 1] = B._Values[0];
                    Array.Copy(B._Values, 1, resVal, A._Values.Length, B._Values.Length - 1);
                }
                else
                {
                    // Values differ, so both run lists are copied end to end unchanged.
                    resCyc = new UInt16[A._Cycles.Length + B._Cycles.Length];
                    Array.Copy(A._Cycles, 0, resCyc, 0, A._Cycles.Length);
                    Array.Copy(B._Cycles, 0, resCyc, A._Cycles.Length, B._Cycles.Length);
                    resVal = new Double[A._Values.Length + B._Values.Length];
                    Array.Copy(A._Values, 0, resVal, 0, A._Values.Length);
                    Array.Copy(B._Values, 0, resVal, A._Values.Length, B._Values.Length);
                }
                return new BinarySimpleParameterChannel(resCyc, resVal, _ParameterType);
            }
        }
        /// <summary>
        /// Channel number to its run-length data; filled by AddChannel, the dictionary constructor
        /// or UnCompress, and cleared by Compress when asked to discard data.
        /// </summary>
        private Dictionary<Int32, BinarySimpleParameterChannel> _Channels;
        private Int32 _MaxChannel;
        public BinarySimpleParameterChannel this[Int32 index] { get { return _Channels[index]; } }
        public ICollection<Int32> Channels { get { return _Channels.Keys; } }
        /// <summary>
        /// Computed from the keys on each read, so it reflects channels added by any path; an empty
        /// signal gives 0.
        /// </summary>
        public Int32 MaxChannel
        {
            get
            {
                if (_Channels.Count > 0)
                    return _Channels.Keys.Max<Int32>();
                return 0;
            }
        }
        public Int32 NumberOfChannels { get { return _Channels.Count; } }
        /// <summary>
        /// Starts with an empty channel map; the other constructors chain here first.
        /// </summary>
        public BinarySimpleParameterSignal()
        {
            if (_Channels == null)
                _Channels = new Dictionary<Int32, BinarySimpleParameterChannel>();
            _MaxChannel = -1;
        }
        /// <summary>
        /// Holds only the packed bytes; channels stay empty until UnCompress parses them.
        /// </summary>
        public BinarySimpleParameterSignal(byte[] Binary)
            : this()
        {
            _CompressedData = Binary;
        }
        /// <summary>
        /// Uses the given dictionary itself, so later changes made by the caller show in this
        /// signal.
        /// </summary>
        public BinarySimpleParameterSignal(Dictionary<Int32, BinarySimpleParameterChannel> Channels)
            : this()
        {
            _Channels = Channels;
        }
        /// <summary>
        /// Writes the channels as one byte stream in ascending channel number, in BitConverter's
        /// machine byte order. Channels whose values are all zero are left out. Each written record
        /// begins with a one-byte gap: adding gap + 1 to the previous record's channel, starting
        /// from -1, gives this channel. Example: keys 2, 5 and 6, with channel 5 all zero, give
        /// gaps 2 and then 3. An empty channel map throws on keys[0].
        /// </summary>
        public byte[] GenerateOriginalData(out Int32 actualNumberOfChannelsWithData)
        {
            actualNumberOfChannelsWithData = 0;
            List<byte> result = new List<byte>();
            // True while the current channel has only zero values, meaning it is skipped; reset
            // for each channel.
            bool definedData = true;
            // Stays true only when every channel was skipped, which selects the fallback stream at
            // the end.
            bool noChannelData = true;
            List<int> keys = _Channels.Keys.ToList();
            keys.Sort();
            // Counts every record written, filler records included, and becomes the two-byte
            // header.
            UInt16 numberOfChannels = 0;
            // The first gap is the lowest channel number itself.
            Int32 numEmptyChannels = keys[0];
            // Counts only records holding a real channel; returned through
            // actualNumberOfChannelsWithData.
            Int32 channelsWithData = 0;
            for(Int32 i = 0; i < keys.Count; i++)
            {
                UInt16[] cycles = _Channels[keys[i]].Cycles;
                Double[] values = _Channels[keys[i]].Values;
                definedData = true;
                // Any non-zero value marks the channel as having data.
                for (Int32 j = 0; j < values.Length; j++)
                {
                    if (values[j] != 0.0)
                    {
                        definedData = false;
                        break;
                    }
                }
                // A two-run channel with a zero second value is skipped like an all-zero one.
                if (values.Length == 2 && values[1] == 0.0)
                    definedData = true;
                noChannelData &= definedData;
                if(definedData == false)
                {
                    // A gap larger than one byte can hold is split into filler records with a gap
                    // of 255, each one taking the channel 256 numbers on. Each filler adds one zero
                    // run spanning the channel's cycles and raises the channel count.
                    while(numEmptyChannels > 255)
                    {
                        result.Add(255);
                        // A length of 10 bytes describes exactly one run: two bytes of cycle count
                        // and eight bytes of value.
                        byte[] bEmpty = BitConverter.GetBytes(10);
                        result.AddRange(bEmpty);
                        bEmpty = BitConverter.GetBytes((UInt16)_Channels[keys[i]].NumOfCycles);
                        result.AddRange(bEmpty);
                        // Eight zero bytes are the double 0.0.
                        byte[] bZeros = new byte[8];
                        result.AddRange(bZeros);
                        numEmptyChannels -= 256;
                        numberOfChannels++;
                    }
                    // Only the low byte is written; the loop above has already brought the gap
                    // down to 255 or less.
                    byte[] bChannel = BitConverter.GetBytes((UInt16)numEmptyChannels);
                    result.Add(bChannel[0]);
                    numberOfChannels++;
                    channelsWithData++;
                    // Byte length of the run data that follows, ten bytes per run; e.g. three runs
                    // give 30.
                    byte[] bInt32 = BitConverter.GetBytes(cycles.Length * 10);
                    result.AddRange(bInt32);
                    // Each run is a UInt16 cycle count followed by the eight-byte double value.
                    for (Int32 j = 0; j < values.Length; j++)
                    {
                        byte[] bByte = BitConverter.GetBytes(cycles[j]);
                        result.AddRange(bByte);
                        bByte = BitConverter.GetBytes(values[j]);
                        result.AddRange(bByte);
                    }
                    // After the last channel there is no next key to measure a gap to.
                    if ((i + 1) == keys.Count)
                        break;
                    // Channel numbers strictly between this one and the next; adjacent numbers
                    // give 0.
                    numEmptyChannels = keys[i + 1] - keys[i] - 1;
                }
                else if ((i + 1) < keys.Count)
                {
                    // A skipped channel widens the gap to the next channel number.
                    numEmptyChannels += keys[i + 1] - keys[i];
                }
            }
            // The count header is written when any channel had data.
            if(!noChannelData)
            {
                // The record count is written in front as two bytes, once all records are known.
                byte[] bCha = BitConverter.GetBytes(numberOfChannels);
                actualNumberOfChannelsWithData = channelsWithData;
                result.InsertRange(0, bCha);
            }
            else
            {
                // With no data at all, the stream is two zero bytes, a 10-byte length, the
                // two-byte first run's cycle count of the lowest channel and a zero double; the
                // out count stays 0.
                result.Add(0);
                result.Add(0);
                byte[] bInt32 = BitConverter.GetBytes(10);
                result.AddRange(bInt32);
                bInt32 = BitConverter.GetBytes(_Channels[keys[0]].Cycles[0]);
                result.AddRange(bInt32);
                bInt32 = BitConverter.GetBytes((new Double[1]{0.0})[0]);
                result.AddRange(bInt32);
            }
            return result.ToArray();
        }
        public bool ChannelExists(Int32 ChannelNumber)
        {
            return _Channels.ContainsKey(ChannelNumber);
        }
        /// <summary>
        /// Rejects null channels and numbers already present, so an existing channel is never
        /// replaced here; UnCompress, by contrast, overwrites.
        /// </summary>
        public void AddChannel(Int32 ChannelNumber, BinarySimpleParameterChannel Channel)
        {
            if (Channel == null)
                throw new ArgumentNullException("Channel");
            if (_Channels.ContainsKey(ChannelNumber))
                throw new ArgumentException("Channel " + ChannelNumber.ToString() + "Already exists");
            _Channels.Add(ChannelNumber, Channel);
            if (_MaxChannel < ChannelNumber)
                _MaxChannel = ChannelNumber;
        }
        /// <summary>
        /// Appends Signal's cycles after this signal's cycles, channel by channel; Signal must be a
        /// BinarySimpleParameterSignal or the cast throws. A channel found on only one side is
        /// padded with a zero run as long as the other side, so every result channel spans both.
        /// Example: this has 10 cycles with channels 1 and 2, Signal has 5 cycles with channels 2
        /// and 3; channel 1 gets a 5-cycle zero run appended, channel 3 gets a 10-cycle zero run in
        /// front, and the result has 15 cycles.
        /// </summary>
        public override BinarySignal Join(BinarySignal Signal)
        {
            BinarySimpleParameterSignal A = this;
            BinarySimpleParameterSignal B = (BinarySimpleParameterSignal)Signal;
            BinarySimpleParameterSignal res = new BinarySimpleParameterSignal();
            foreach (var kvp in _Channels)
            {
                if (B._Channels.ContainsKey(kvp.Key))
                {
                    BinarySimpleParameterChannel A_Chan = kvp.Value;
                    BinarySimpleParameterChannel B_Chan = B._Channels[kvp.Key];
                    res._Channels.Add(kvp.Key, A_Chan.Join(B_Chan));
                }
                else
                {
                    BinarySimpleParameterChannel temp = kvp.Value.Clone();
                    // The padding length is B's whole cycle count, which the channel constructor
                    // rejects above 0xFFFF.
                    temp = temp.Join(new BinarySimpleParameterChannel(B.NumberOfCycles));
                    res._Channels.Add(kvp.Key, temp);
                }
            }
            // The second pass adds only channels missing from this signal; shared ones were
            // handled above.
            foreach (var kvp in B._Channels)
            {
                if (!A._Channels.ContainsKey(kvp.Key))
                {
                    BinarySimpleParameterChannel temp = new BinarySimpleParameterChannel(A.NumberOfCycles);
                    temp = temp.Join(kvp.Value.Clone());
                    res._Channels.Add(kvp.Key, temp);
                }
            }
            res.NumberOfCycles = (UInt16)(A.NumberOfCycles + B.NumberOfCycles);
            // Parameter information comes from this signal only.
            res.Paramater = A.Paramater;
            return res;
        }
        /// <summary>
        /// Packs the channels into _CompressedData, always with zlib. A buffer that already exists
        /// is kept as is, so channels changed after an earlier Compress are not repacked unless
        /// _CompressedData was cleared. For each channel in dictionary order, the payload holds a
        /// two-byte channel number, a four-byte run count and ten bytes per run (UInt16 cycles,
        /// eight-byte double); e.g. a channel with three runs takes 36 bytes.
        /// </summary>
        public override void Compress(bool DiscardData)
        {
            if (_CompressedData == null)
            {
                FENROBEXNodeCommonDataEnums.CompressionType Compression = FENROBEXNodeCommonDataEnums.CompressionType.Zlib;
                List<byte> lRes = new List<byte>();
                foreach (var channel in _Channels)
                {
                    UInt16[] usCyc = channel.Value.Cycles;
                    Double[] values = channel.Value.Values;
                    // Only the low two bytes of the channel number are kept, matching the UInt16
                    // read in UnCompress.
                    byte[] bCyc = BitConverter.GetBytes((UInt16)(channel.Key));
                    lRes.Add(bCyc[0]);
                    lRes.Add(bCyc[1]);
                    // A run count here, not a byte length as in GenerateOriginalData.
                    byte[] valCount = BitConverter.GetBytes(values.Length);
                    lRes.Add(valCount[0]);
                    lRes.Add(valCount[1]);
                    lRes.Add(valCount[2]);
                    lRes.Add(valCount[3]);
                    for (Int32 j = 0; j < values.Length; j++)
                    {
                        byte[] currentCyc = BitConverter.GetBytes(usCyc[j]);
                        byte[] currentBin = BitConverter.GetBytes(values[j]);
                        lRes.Add(currentCyc[0]);
                        lRes.Add(currentCyc[1]);
                        lRes.Add(currentBin[0]);
                        lRes.Add(currentBin[1]);
                        lRes.Add(currentBin[2]);
                        lRes.Add(currentBin[3]);
                        lRes.Add(currentBin[4]);
                        lRes.Add(currentBin[5]);
                        lRes.Add(currentBin[6]);
                        lRes.Add(currentBin[7]);
                    }
                }
                byte[] rawData = lRes.ToArray();

                byte[] data = null;
                // Compression is set to Zlib above, so only the Zlib branch runs.
                switch (Compression)
                {
                    case FENROBEXNodeCommonDataEnums.CompressionType.Uncompressed:
                        data = rawData;
                        break;
                    case FENROBEXNodeCommonDataEnums.CompressionType.Zlib:
                        data = ZLibWrapper.Compress(rawData);
                        break;
                    default:
                        throw new NotSupportedException("Compression method " + Compression.ToString() + " is not supported.");
                }

                // The result is the two-byte compression code followed by the payload, which
                // UnCompress reads back in that order.
                byte[] res = new byte[data.Length + 2];
                byte[] compCode = BitConverter.GetBytes((UInt16)Compression);
                res[0] = compCode[0];
                res[1] = compCode[1];

                Array.Copy(data, 0, res, 2, data.Length);

                _CompressedData = res;
            }
            // Discarding happens even when the buffer already existed, leaving only the packed
            // form.
            if (DiscardData)
                _Channels.Clear();
        }
        /// <summary>
        /// Rebuilds channels from _CompressedData and does nothing when there is no buffer. The
        /// first two bytes choose how the payload is read; any other code throws
        /// NotSupportedException. Records are then read until the payload ends, and each channel is
        /// typed Double.
        /// </summary>
        public override void UnCompress(bool DiscardCompressedData)
        {
            if (_CompressedData == null)
                return;

            FENROBEXNodeCommonDataEnums.CompressionType compressionType = (FENROBEXNodeCommonDataEnums.CompressionType)BitConverter.ToUInt16(_CompressedData, 0);

            byte[] rawData = null;

            switch (compressionType)
            {
                case FENROBEXNodeCommonDataEnums.CompressionType.Uncompressed:
                    rawData = new byte[_CompressedData.Length - 2];
                    Array.Copy(_CompressedData, 2, rawData, 0, rawData.Length);
                    break;
                case FENROBEXNodeCommonDataEnums.CompressionType.Zlib:
                    // Offset 2 skips the compression code.
                    rawData = ZLibWrapper.Uncompress(_CompressedData, 2);
                    break;
                default:
                    throw new NotSupportedException("Compression type " + compressionType.ToString() + " not supported");
            }


            Int32 rawPtr = 0;
            // A record cut short at the end makes BitConverter throw.
            while (rawPtr < rawData.Length)
            {
                UInt16 channel = BitConverter.ToUInt16(rawData, rawPtr);
                rawPtr += 2;
                Int32 numOfValues = BitConverter.ToInt32(rawData, rawPtr);
                rawPtr += 4;
                Double[] lValues = new Double[numOfValues];
                UInt16[] lCycles = new UInt16[numOfValues];
                for (Int32 j = 0; j < numOfValues; j++)
                {
                    lCycles[j] = BitConverter.ToUInt16(rawData, rawPtr);
                    lValues[j] = BitConverter.ToDouble(rawData, (rawPtr + 2));
                    // Each run takes ten bytes: two for cycles, eight for the value.
                    rawPtr += 2 + 8;
                }
                // Indexer assignment replaces any channel with the same number already present.
                _Channels[channel] = new BinarySimpleParameterChannel(lCycles, lValues,FENROBEXServerCommonDataEnums.PQZIPEnumerations.SimpleParameterType.Double);
            }

            // When the buffer is kept, a later Compress reuses it instead of repacking.
            if (DiscardCompressedData)
                _CompressedData = null;
        }
        /// <summary>
        /// Cuts NumberOfCycles cycles from StartCycle on out of every channel into a new signal.
        /// The range check passes while StartCycle + NumberOfCycles - 1 is at most _NumberOfCycles:
        /// with 100 cycles, start 90 and count 11 pass (100), while start 91 and count 11 throw
        /// (101).
        /// </summary>
        public override BinarySignal Clone(Int32 StartCycle, Int32 NumberOfCycles)
        {
            if (StartCycle < 0 || NumberOfCycles < 0)
                throw new ArgumentOutOfRangeException("StartCycle & NumberOfCycles can't be negative.");
            if (StartCycle + NumberOfCycles - 1 > _NumberOfCycles)
                throw new ArgumentOutOfRangeException("StartCycle + NumberOfCycles > NumberOfCycles.");
            BinarySimpleParameterSignal res = new BinarySimpleParameterSignal();
            if (_Channels != null)
            {
                foreach (var kvp in _Channels)
                {
                    var tmp = kvp.Value.Clone(StartCycle, NumberOfCycles);
                    res._Channels.Add(kvp.Key, tmp);
                }
            }
            res.NumberOfCycles = NumberOfCycles;
            // The result's cycle count is the requested count, and its parameter field is copied
            // directly.
            res._Paramater = Paramater;
            return res;
        }
    }

    /// <summary>
    /// Base for current and voltage signals, holding harmonics keyed by number plus scaling and
    /// rating settings. Subclasses supply only CreateConcrete, so Clone and Join return the
    /// caller's own type.
    /// </summary>
    public abstract class BinaryCurrentVoltageSignal : BinarySignal
    {
        #region HarmonicException Exceptions


        /// <summary>
        /// Carries the harmonic number that caused the failure, for callers that catch either
        /// subclass.
        /// </summary>
        public abstract class HarmonicException : Exception
        {
            public readonly Int32 HarmonicNumber;

            public HarmonicException(Int32 HarmonicNumber)
            {
                this.HarmonicNumber = HarmonicNumber;
            }
        }

        public class HarmonicAlreadyExistsException : HarmonicException
        {
            public HarmonicAlreadyExistsException(Int32 HarmonicNumber)
                : base(HarmonicNumber)
            {
            }
        }

        public class HarmonicNotExistsException : HarmonicException
        {
            public HarmonicNotExistsException(Int32 HarmonicNumber)
                : base(HarmonicNumber)
            {
            }
        }

        #endregion

        /// <summary>
        /// Highest number AddHarmonic accepts, inclusive (4096).
        /// </summary>
        private const Int32 MAX_HARMONIC_NUMBER = 0x1000;
        /// <summary>
        /// Compression a new signal uses until CompressionType is set.
        /// </summary>
        private const FENROBEXNodeCommonDataEnums.CompressionType DEFAULT_COMPRESSION = FENROBEXNodeCommonDataEnums.CompressionType.Zlib;

        private Dictionary<Int32, Harmonic> _Harmonics;
        private FENROBEXNodeCommonDataEnums.CompressionType _CompressionType;
        /// <summary>
        /// Cached highest key; -1 makes MaxHarmonic rescan the keys.
        /// </summary>
        private Int32 _MaxHarmonic;
        private Single _Multiplier;
        /// <summary>
        /// Scale applied by the two Multiply methods; 1 makes both return at once.
        /// </summary>
        private Single _Factor;
        private Single _Tolerance;
        /// <summary>
        /// Single and double views of the same nominal value; each setter writes both.
        /// </summary>
        private Single _Nominal;
        private Double _NominalDouble;
        private Server.Common.Data.Codes.CodesPhase _Phase;

        protected abstract BinaryCurrentVoltageSignal CreateConcrete();

        /// <summary>
        /// A missing number throws KeyNotFoundException here, whereas GetHarmonic throws
        /// HarmonicNotExistsException and TryGetHarmonic returns false.
        /// </summary>
        public Harmonic this[Int32 HarmonicNumber]
        {
            get
            {
                return _Harmonics[HarmonicNumber];
            }
        }

        /// <summary>
        /// Multiplier, Tolerance and Nominal start as NaN and Factor as 1; NominalDouble starts at
        /// 0 until a setter runs.
        /// </summary>
        public BinaryCurrentVoltageSignal()
        {
            _Harmonics = new Dictionary<int, Harmonic>();
            _MaxHarmonic = -1;
            _Multiplier = Single.NaN;
            _Factor = 1;
            _Tolerance = Single.NaN;
            _Nominal = Single.NaN;
            _CompressionType = DEFAULT_COMPRESSION;
        }

        /// <summary>
        /// Uses the given dictionary itself and takes its highest key; an empty one leaves the
        /// maximum at -1.
        /// </summary>
        public BinaryCurrentVoltageSignal(Dictionary<Int32, Harmonic> Harmonics)
            : this()
        {
            _Harmonics = Harmonics;
            foreach (var harmonic in _Harmonics)
            {
                _MaxHarmonic = Math.Max(_MaxHarmonic, harmonic.Key);
            }
        }

        /// <summary>
        /// Accepts numbers 0 to 4096 inclusive and never replaces an existing harmonic, throwing
        /// HarmonicAlreadyExistsException instead.
        /// </summary>
        public void AddHarmonic(Harmonic NewHarmonic, Int32 HarmonicNumber)
        {
            if (NewHarmonic == null)
                throw new ArgumentNullException("NewHarmonic");
            if (HarmonicNumber < 0)
                throw new ArgumentException("Harmonic number can't be bellow 0", "HarmonicNumber");
            if (HarmonicNumber > MAX_HARMONIC_NUMBER)
                throw new ArgumentException(String.Format("Harmonic number can't be above {0}", MAX_HARMONIC_NUMBER.ToString(System.Globalization.CultureInfo.InvariantCulture)), "HarmonicNumber");
            if (_Harmonics.ContainsKey(HarmonicNumber))
                throw new HarmonicAlreadyExistsException(HarmonicNumber);
            _Harmonics.Add(HarmonicNumber, NewHarmonic);
            _MaxHarmonic = Math.Max(_MaxHarmonic, HarmonicNumber);


        }

        public Harmonic GetHarmonic(Int32 HarmonicNumber)
        {
            Harmonic h;
            if (_Harmonics.TryGetValue(HarmonicNumber, out h))
                return h;
            throw new HarmonicNotExistsException(HarmonicNumber);
        }

        public bool TryGetHarmonic(Int32 HarmonicNumber, out Harmonic Harmonic)
        {
            return _Harmonics.TryGetValue(HarmonicNumber, out Harmonic);
        }

        public Boolean HarmonicExists(Int32 HamonicNumber)
        {
            return _Harmonics.ContainsKey(HamonicNumber);
        }

        /// <summary>
        /// Enumerates in dictionary order, not sorted; HarmonicsList gives ascending numbers.
        /// </summary>
        public Dictionary<Int32, Harmonic>.Enumerator GetHarmonicEnumarator()
        {
            return _Harmonics.GetEnumerator();
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it bypass the checks in AddHarmonic
        /// and the cached maximum.
        /// </summary>
        public Dictionary<Int32, Harmonic> Harmonics { get { return _Harmonics; } }

        /// <summary>
        /// Rescans only while the cache is -1, so an empty set keeps returning -1.
        /// </summary>
        public Int32 MaxHarmonic
        {
            get
            {
                if (_MaxHarmonic == -1)
                {
                    foreach (var i in _Harmonics.Keys)
                        _MaxHarmonic = Math.Max(_MaxHarmonic, i);
                }
                return _MaxHarmonic;
            }
        }

        public Int32 NumberOfHarmonics { get { return _Harmonics.Count; } }

        /// <summary>
        /// A new sorted array on each read, e.g. keys 5, 1 and 3 give [1, 3, 5].
        /// </summary>
        public Int32[] HarmonicsList
        {
            get
            {
                List<Int32> hlist = new List<int>(_Harmonics.Keys);
                hlist.Sort();
                return hlist.ToArray();
            }
        }

        public Single Nominal
        {
            get
            {
                return _Nominal;
            }
            set
            {
                _Nominal = value;
                _NominalDouble = value;
            }
        }

        /// <summary>
        /// Setting the double also stores it rounded to Single in Nominal, so the two can differ
        /// slightly, e.g. for 0.1.
        /// </summary>
        public Double NominalDouble
        {
            get
            {
                return _NominalDouble;
            }
            set
            {
                _NominalDouble = value;
                _Nominal = (Single)value;
            }
        }

        public Single Tolerance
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

        public Single Multiplier
        {
            get
            {
                return _Multiplier;
            }
            set
            {
                _Multiplier = value;
            }
        }
        public Single Factor
        {
            get
            {
                return _Factor;
            }
            set
            {
                _Factor = value;
            }
        }

        public Server.Common.Data.Codes.CodesPhase Phase
        {
            get
            {
                return _Phase;
            }
            set
            {
                _Phase = value;
            }
        }

        public FENROBEXNodeCommonDataEnums.CompressionType CompressionType
        {
            get
            {
                return _CompressionType;
            }
            set
            {
                _CompressionType = value;
            }
        }

        /// <summary>
        /// Packs harmonics with the configured CompressionType; an existing buffer is kept as is,
        /// and DiscardData then clears the harmonics.
        /// </summary>
        public override void Compress(bool DiscardData)
        {
            if (_CompressedData == null)
            {
                _CompressedData = CompressHarmonicData(_CompressionType);
            }
            if (DiscardData)
                _Harmonics.Clear();
        }

        /// <summary>
        /// Replaces all harmonics with those in the buffer and optionally drops the buffer.
        /// </summary>
        public override void UnCompress(Boolean DiscardCompressedData)
        {
            if (_CompressedData == null)
                return;
            UncompressRawData(_CompressedData);
            if (DiscardCompressedData)
                _CompressedData = null;
        }

        /// <summary>
        /// Cuts the cycle range out of every harmonic into a new object of the same concrete type.
        /// A clipped harmonic whose data is a single triplet, with second and third entries each 0
        /// or 0x8000, is left out. If every harmonic is left out, harmonic 0 is added from new
        /// Harmonic(NumberOfCycles), so the result is never empty. NominalDouble is set from the
        /// Single Nominal.
        /// </summary>
        public override BinarySignal Clone(Int32 StartCycle, Int32 NumberOfCycles)
        {
            BinaryCurrentVoltageSignal res = CreateConcrete();
            var e = _Harmonics.GetEnumerator();
            while (e.MoveNext())
            {
                Harmonic newHarm = (Harmonic)e.Current.Value.Clone(StartCycle, NumberOfCycles);
                if (newHarm.Data.Length == 3 && (newHarm.Data[1] == 0 || newHarm.Data[1] == 0x8000) && (newHarm.Data[2] == 0 || newHarm.Data[2] == 0x8000))
                    continue;
                res._Harmonics.Add(e.Current.Key, newHarm);
            }
            if (res._Harmonics.Count == 0)
            {
                Harmonic newHarm = new Harmonic(NumberOfCycles);
                res._Harmonics.Add(0, newHarm);
            }
            res.NumberOfCycles = NumberOfCycles;
            res.Multiplier = _Multiplier;
            res.Factor = _Factor;
            res.Nominal = _Nominal;
            res.Tolerance = _Tolerance;
            return res;
        }

        /// <summary>
        /// Appends Sig's cycles after this signal's cycles, harmonic by harmonic. Shared numbers go
        /// through Harmonic.Join, and others are padded with a new Harmonic of the other side's
        /// cycle count, after or before. Sig must be a BinaryCurrentVoltageSignal; the settings
        /// come from this signal.
        /// </summary>
        public override BinarySignal Join(BinarySignal Sig)
        {
            BinaryCurrentVoltageSignal A = this;
            BinaryCurrentVoltageSignal B = (BinaryCurrentVoltageSignal)Sig;
            BinaryCurrentVoltageSignal res = CreateConcrete();
            var e = A._Harmonics.GetEnumerator();
            while (e.MoveNext())
            {
                if (B._Harmonics.ContainsKey(e.Current.Key))
                {
                    Harmonic A_Harm = e.Current.Value;
                    Harmonic B_Harm = B._Harmonics[e.Current.Key];
                    res._Harmonics.Add(e.Current.Key, Harmonic.Join(A_Harm, B_Harm));
                }
                else
                {
                    Harmonic curr = (Harmonic)e.Current.Value.Clone();
                    curr = curr.Join(new Harmonic(B.NumberOfCycles));
                    res._Harmonics.Add(e.Current.Key, curr);
                }
            }
            e = B._Harmonics.GetEnumerator();
            while (e.MoveNext())
            {
                if (!A._Harmonics.ContainsKey(e.Current.Key))
                {
                    Harmonic curr = new Harmonic(A.NumberOfCycles);
                    curr = curr.Join((Harmonic)e.Current.Value.Clone());
                    res._Harmonics.Add(e.Current.Key, curr);
                }
            }
            res.Multiplier = A.Multiplier;
            res.NumberOfCycles = A.NumberOfCycles + B.NumberOfCycles;
            res.Nominal = A.Nominal;
            res.Tolerance = A.Tolerance;
            return res;
        }

        /// <summary>
        /// Scales each triplet's second and third entries in place. Each is decoded with
        /// Convert511ToFloat, multiplied by Factor, clamped to -16 to 16 and encoded back with
        /// ConvertFloatTo511. Factor is not reset, so each call scales again. Example: Factor 2 and
        /// a decoded 9.0 give 18, stored as 16.
        /// </summary>
        public void MultiplyHarmonicsByFactor()
        {
            if (_Harmonics == null || _Factor == 1)
                return;
            foreach (var harmonic in _Harmonics.Values)
            {
                // Data is read in triplets; the first entry of each is left unchanged.
                for (Int32 j = 0; j < harmonic.Data.Length; j += 3)
                {
                    Single reFloat = FENROBEX.Server.Common.FENROBEXConverters.Convert511ToFloat(harmonic.Data[j + 1]) * _Factor;
                    Single imFloat = FENROBEX.Server.Common.FENROBEXConverters.Convert511ToFloat(harmonic.Data[j + 2]) * _Factor;
                    if (reFloat >= 16.0)
                        reFloat = (Single)16.0;
                    else if (reFloat <= -16.0)
                        reFloat = (Single)(-16.0);
                    if (imFloat >= 16.0)
                        imFloat = (Single)16.0;
                    else if (imFloat <= -16.0)
                        imFloat = (Single)(-16.0);
                    harmonic.Data[j + 1] = FENROBEX.Server.Common.FENROBEXConverters.ConvertFloatTo511(reFloat);
                    harmonic.Data[j + 2] = FENROBEX.Server.Common.FENROBEXConverters.ConvertFloatTo511(imFloat);
                }
            }
        }

        /// <summary>
        /// Multiplies Tolerance by Factor in place; a NaN tolerance stays NaN, and repeated calls
        /// compound, e.g. 0.5 with Factor 2 gives 1, then 2.
        /// </summary>
        public void MultiplyToleranceByFactor()
        {
            if (_Factor == 1)
                return;
            _Tolerance *= _Factor;
        }

        /// <summary>
        /// Serializes harmonics in dictionary order: the two low bytes of the harmonic number, a
        /// four-byte count of UInt16 entries, then two bytes per entry; e.g. a harmonic with 6
        /// entries takes 18 bytes. The payload is compressed as requested and prefixed with the
        /// two-byte code.
        /// </summary>
        protected Byte[] CompressHarmonicData(FENROBEXNodeCommonDataEnums.CompressionType Compression)
        {
            List<Byte> lRes = new List<byte>();
            var e = _Harmonics.GetEnumerator();
            while (e.MoveNext())
            {
                UInt16[] data = e.Current.Value.Data;
                Byte[] bKey = BitConverter.GetBytes(e.Current.Key);
                lRes.Add(bKey[0]);
                lRes.Add(bKey[1]);
                Byte[] valCnt = BitConverter.GetBytes(data.Length);
                lRes.Add(valCnt[0]);
                lRes.Add(valCnt[1]);
                lRes.Add(valCnt[2]);
                lRes.Add(valCnt[3]);
                for (Int32 i = 0; i < data.Length; i++)
                {
                    Byte[] currentData = BitConverter.GetBytes(data[i]);
                    lRes.Add(currentData[0]);
                    lRes.Add(currentData[1]);
                }
            }

            Byte[] rawData = lRes.ToArray();

            Byte[] data511 = null;
            switch (Compression)
            {
                case FENROBEXNodeCommonDataEnums.CompressionType.Uncompressed:
                    data511 = rawData;
                    break;
                case FENROBEXNodeCommonDataEnums.CompressionType.Zlib:
                    data511 = ZLibWrapper.Compress(rawData);
                    break;
                default:
                    throw new NotSupportedException("Compression type " + Compression.ToString() + " not supported");
            }

            Byte[] res = new byte[data511.Length + 2];
            Byte[] compCode = BitConverter.GetBytes((UInt16)Compression);
            res[0] = compCode[0];
            res[1] = compCode[1];

            Array.Copy(data511, 0, res, 2, data511.Length);
            return res;
        }

        /// <summary>
        /// Parses a buffer from CompressHarmonicData after clearing the existing harmonics. Code 0
        /// copies the payload after the two-byte header, code 1 inflates it with ZLibWrapper, and
        /// other codes throw. Harmonics are added with Dictionary.Add, so a number repeated in the
        /// stream throws ArgumentException.
        /// </summary>
        protected void UncompressRawData(byte[] CompressedData)
        {
            UInt16 compressionType = BitConverter.ToUInt16(CompressedData, 0);
            _Harmonics.Clear();
            // Starts at 0, not -1, so MaxHarmonic reports 0 when the buffer holds no harmonics.
            _MaxHarmonic = 0;

            byte[] data511 = null;
            switch (compressionType)
            {
                case 0:
                    data511 = new byte[CompressedData.Length - 2];
                    Array.Copy(CompressedData, 2, data511, 0, data511.Length);
                    break;
                case 1:
                    data511 = ZLibWrapper.Uncompress(CompressedData, 2);
                    break;
                default:
                    throw new NotSupportedException("Compression type " + compressionType.ToString() + " not supported");
            }

            Int32 combinedDataPtr = 0;
            while (combinedDataPtr < data511.Length)
            {
                UInt16 Harmonic = BitConverter.ToUInt16(data511, combinedDataPtr);
                combinedDataPtr += 2;
                Int32 numOfValues = BitConverter.ToInt32(data511, combinedDataPtr);
                combinedDataPtr += 4;
                UInt16[] HarmonicValues = new UInt16[numOfValues];
                for (Int32 j = 0; j < numOfValues; j++)
                {
                    HarmonicValues[j] = BitConverter.ToUInt16(data511, combinedDataPtr);
                    combinedDataPtr += 2;
                }
                _Harmonics.Add(Harmonic, new Node.Common.Data.Harmonic(HarmonicValues));
                _MaxHarmonic = Math.Max(_MaxHarmonic, Harmonic);
            }
        }
    }

    public class BinaryVoltageSignal : BinaryCurrentVoltageSignal
    {
        /// <summary>
        /// Returns a voltage signal, so base Clone and Join keep this type.
        /// </summary>
        protected override BinaryCurrentVoltageSignal CreateConcrete()
        {
            return new BinaryVoltageSignal();
        }


        public BinaryVoltageSignal()
            : base()
        { }

        public BinaryVoltageSignal(Dictionary<Int32, Harmonic> Harmonics)
            : base(Harmonics)
        { }
    }

    public class BinaryCurrentSignal : BinaryCurrentVoltageSignal
    {
        /// <summary>
        /// Returns a current signal, so base Clone and Join keep this type.
        /// </summary>
        protected override BinaryCurrentVoltageSignal CreateConcrete()
        {
            return new BinaryCurrentSignal();
        }

        public BinaryCurrentSignal()
            : base()
        { }

        public BinaryCurrentSignal(Dictionary<Int32, Harmonic> Harmonics)
            : base(Harmonics)
        { }
    }
}
