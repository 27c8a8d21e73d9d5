/*
 * Packs several digital I/O channels into one signal, each channel stored as run-length data, and
 * converts that signal to and from a compressed byte form. Each channel's ushort array is a
 * sequence of runs: a cycle count followed by NumberOfSamplesPerCycle/16 pattern words, one bit
 * per sample with the most significant bit first. Channels are held either decoded in _Channels or
 * serialized in _CompressedData; Compress and UnCompress move data between the two. Clone and Join
 * build new signals channel by channel, and GenerateOriginalData writes a flat per-channel export
 * from the decoded channels.
 */
using FENROBEX.Server.Common.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using OldPQZIPEnumerations = FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using NewPQZIPEnumerations = FENROBEX.Server.Common.Data.Enums;

using FENROBEX.Compression.Zlib;
using FENROBEX.Node.Common.Data;

namespace FENROBEX.Node.Common.Data
{
    public class BinaryIODigitalSignal : BinarySignal
    {
        /// <summary>
        /// Decoded channels keyed by channel number; this is empty while the signal exists only as
        /// compressed bytes.
        /// </summary>
        private Dictionary<int, BinaryIODigitalChannel> _Channels;
        private long? _Summary;
        /// <summary>
        /// Cache of expanded per-sample booleans per channel, filled by GetDataSections or set
        /// directly by AddDataSections.
        /// </summary>
        private Dictionary<int, List<bool>> _DataBySections;

        /// <summary>
        /// Samples per cycle; code divides it by 16 to get the number of pattern words per run, so
        /// 16 gives one word and 128 gives eight.
        /// </summary>
        private int _NumberOfSamplesPerCycle;
        /// <summary>
        /// Dictionary lookup, so a missing channel number throws KeyNotFoundException; GetChannel
        /// behaves the same way.
        /// </summary>
        public BinaryIODigitalChannel this[int channel]
        {
            get
            {
                return _Channels[channel];
            }
        }

        /// <summary>
        /// Every other constructor chains here, so _Channels and the section cache always start out
        /// as empty dictionaries.
        /// </summary>
        public BinaryIODigitalSignal(int NumberOfSamplesPerCycle = 16):base()
        {
            _Paramater = NewPQZIPEnumerations.BinaryParameter.IODigitalInput;
            if (_Channels == null)
            {
                _Channels = new Dictionary<int, BinaryIODigitalChannel>();
            }

            _DataBySections = new Dictionary<int, List<bool>>();
            _Summary = null;
            _NumberOfSamplesPerCycle = NumberOfSamplesPerCycle;
        }

        /// <summary>
        /// Only stores the bytes; no channels exist until UnCompress runs, and UnCompress then
        /// replaces the samples-per-cycle value with the one read from the header.
        /// </summary>
        public BinaryIODigitalSignal(byte[] Binary, int NumberOfSamplesPerCycle = 16) :
            this(NumberOfSamplesPerCycle)
        {
            _CompressedData = Binary;
            _NumberOfSamplesPerCycle = NumberOfSamplesPerCycle;
        }

        /// <summary>
        /// Keeps the caller's dictionary itself, so later changes through either reference are seen
        /// by both.
        /// </summary>
        public BinaryIODigitalSignal(Dictionary<int, BinaryIODigitalChannel> Channels, int NumberOfSamplesPerCycle = 16) :
            this(NumberOfSamplesPerCycle)
        {
            _Channels = Channels;
            _NumberOfSamplesPerCycle = NumberOfSamplesPerCycle;
        }

        public BinaryIODigitalSignal(byte[] Binary, Dictionary<int, BinaryIODigitalChannel> Channels, int NumberOfSamplesPerCycle = 16):
            this(NumberOfSamplesPerCycle)
        {
            _CompressedData = Binary;
            _Channels = Channels;
            _NumberOfSamplesPerCycle = NumberOfSamplesPerCycle;
        }

        /// <summary>
        /// Rejects null and duplicate channel numbers.
        /// </summary>
        public void AddChannel(int ChannelNumber, BinaryIODigitalChannel Channel)
        {
            if (Channel == null)
            {
                throw new ArgumentNullException("Channel");
            }
            // Decodes any stored bytes first and drops them, so the new channel joins the decoded
            // ones and a later Compress rebuilds the bytes from all channels.
            if (_CompressedData != null)
            {
                UnCompress(true);
            }
            if (_Channels.ContainsKey(ChannelNumber))
            {
                throw new ArgumentException("Channel " + ChannelNumber.ToString() + "Already exists");
            }
            _Channels.Add(ChannelNumber, Channel);
        }

        public bool ChannelExists(int ChannelNumber)
        {
            return _Channels.ContainsKey(ChannelNumber);
        }

        public BinaryIODigitalChannel GetChannel(int ChannelNumber)
        {
            return _Channels[ChannelNumber];
        }

        public ICollection<int> Channels
        {
            get
            {
                return _Channels.Keys;
            }
        }
        public long? Summary
        {
            get
            {
                return _Summary;
            }
            set
            {
                _Summary = value;
            }
        }

        public int NumberOfSamplesPerCycle
        {
            get
            {
                return _NumberOfSamplesPerCycle;
            }
        }

        /// <summary>
        /// Overwrites any cached list for the channel without checking that the channel exists.
        /// </summary>
        public void AddDataSections(int Channel, List<bool> Data)
        {
            _DataBySections[Channel] = Data;
        }

        /// <summary>
        /// Returns null for an unknown channel; otherwise expands the channel once with
        /// FlatSections and reuses that list on later calls, even if the channel is later replaced.
        /// </summary>
        public List<bool> GetDataSections(int Channel)
        {
            if (!_DataBySections.ContainsKey(Channel))
            {
                if (!_Channels.ContainsKey(Channel))
                {
                    return null;
                }
                BinaryIODigitalChannel c = _Channels[Channel];

                _DataBySections[Channel] = c.FlatSections();
                
            }
            return _DataBySections[Channel];
        }

        /// <summary>
        /// Copies each decoded channel trimmed to the requested cycle range; compressed bytes,
        /// Summary and the section cache are not carried over.
        /// </summary>
        public override BinarySignal Clone(int StartCycle, int NumberOfCycles)
        {
            BinaryIODigitalSignal sr2 = new BinaryIODigitalSignal(_NumberOfSamplesPerCycle);
            if (_Channels != null)
            {
                foreach (var c in _Channels)
                {
                    BinaryIODigitalChannel ch1 = c.Value.Clone(StartCycle, NumberOfCycles);
                    sr2._Channels.Add(c.Key, ch1);
                }
            }
            sr2.NumberOfCycles = NumberOfCycles;
            sr2._Paramater = Paramater;
            return sr2;
        }

        /// <summary>
        /// Sig must be a BinaryIODigitalSignal or the cast throws InvalidCastException; both
        /// signals' NumberOfCycles must already be set because they size the padding runs.
        /// </summary>
        public override BinarySignal Join(BinarySignal Sig)
        {
            BinaryIODigitalSignal sig1 = this;
            BinaryIODigitalSignal sig2 =(BinaryIODigitalSignal) Sig;
            if (sig1._NumberOfSamplesPerCycle != sig2._NumberOfSamplesPerCycle)
            {
                throw new ArgumentException("The objects to join can't be with diffrent 'NumberOfSamplesPerCycle'");
            }

            BinaryIODigitalSignal s = new BinaryIODigitalSignal(sig1._NumberOfSamplesPerCycle);
            foreach (var sc1 in _Channels)
            {
                BinaryIODigitalChannel ch;
                if (sig2._Channels.ContainsKey(sc1.Key))
                {
                    BinaryIODigitalChannel ch1= sc1.Value;
                    BinaryIODigitalChannel ch2 = sig2._Channels[sc1.Key];
                    s._Channels.Add(sc1.Key, ch1.Join(ch2)); 
                }
                else
                {
                    ch = sc1.Value.Clone();
                    // A channel missing from Sig gets a trailing all-zero run of Sig's cycle
                    // count, so every output channel spans the combined length.
                    ch = ch.Join(new BinaryIODigitalChannel(sig2.NumberOfCycles, _NumberOfSamplesPerCycle));
                    s._Channels.Add(sc1.Key, ch);
                }
            }
            foreach (var sc2 in sig2._Channels)
            {
                if (!sig1._Channels.ContainsKey(sc2.Key))
                {
                    // A channel found only in Sig gets a leading all-zero run of this signal's
                    // cycle count before its own data.
                    BinaryIODigitalChannel ch = new BinaryIODigitalChannel(sig1.NumberOfCycles, _NumberOfSamplesPerCycle);
                    ch = ch.Join(sc2.Value.Clone());
                    s._Channels.Add(sc2.Key, ch);
                }
            }
            // The total cycle count is the sum of both signals.
            s.NumberOfCycles = sig1.NumberOfCycles + sig2.NumberOfCycles;
            s.Paramater = sig1.Paramater;
            return s;
        }

        /// <summary>
        /// Builds bytes only when none are stored, so stored bytes are kept as they are even if
        /// channels changed after they were made.
        /// </summary>
        public override void Compress(bool DiscardData)
        {
            if (_CompressedData == null)
            {
                // DIGITAL COMP TYPE _ NUMBER OF SAMPLES
                Enums.CompressionType CompType = Enums.CompressionType.Zlib;
                // Per channel: 2-byte channel number, 4-byte count of ushort values, then each
                // value as 2 bytes, all in BitConverter byte order.
                List<byte> Data = new List<byte>();
                foreach (var c in _Channels)
                {
                    ushort[] ch = c.Value.Data;
                    byte[] ChannelID = BitConverter.GetBytes((ushort)c.Key);
                    Data.Add(ChannelID[0]);
                    Data.Add(ChannelID[1]);

                    // This counts ushort values, not bytes; a channel of 4 values writes 4 here
                    // and 8 data bytes after it.
                    byte[] ChLength = BitConverter.GetBytes(ch.Length);
                    Data.Add(ChLength[0]);
                    Data.Add(ChLength[1]);
                    Data.Add(ChLength[2]);
                    Data.Add(ChLength[3]);

                    for (int i = 0; i < ch.Length; i++)
                    {
                        byte[] intArr = BitConverter.GetBytes(ch[i]);
                        Data.Add(intArr[0]);
                        Data.Add(intArr[1]);
                    }
                }

                byte[] UncompressedData = Data.ToArray();
                byte[] DataCompressed;
                switch (CompType)
                {
                    case Enums.CompressionType.Uncompressed:
                        DataCompressed = UncompressedData;
                        break;
                    case Enums.CompressionType.Zlib:
                        DataCompressed = ZLibWrapper.Compress(UncompressedData);
                        break;
                    default:
                        throw new NotSupportedException("Compression method " + CompType.ToString() + " is not supported.");

                }
                // The 6-byte header is marker, samples per cycle, then compression type, each a
                // ushort; UnCompress uses the marker to tell this layout from the older 2-byte
                // header.
                byte[] CompTypeB = BitConverter.GetBytes((ushort)CompType);
                byte[] NumberOfSamples = BitConverter.GetBytes((ushort)_NumberOfSamplesPerCycle);
                byte[] Marker = BitConverter.GetBytes((ushort)Enums.CompressionType.DIGITAL_ReadNumber_Of_Samples);
                byte[] FinalData = new byte[DataCompressed.Length + 6];
                FinalData[0] = Marker[0];
                FinalData[1] = Marker[1];
                FinalData[2] = NumberOfSamples[0];
                FinalData[3] = NumberOfSamples[1];
                FinalData[4] = CompTypeB[0];
                FinalData[5] = CompTypeB[1];


                Array.Copy(DataCompressed, 0, FinalData, 6, DataCompressed.Length);
                _CompressedData = FinalData;
            }
            // Discarding leaves only the bytes; AddChannel or UnCompress must decode them before
            // the channels are usable again.
            if (DiscardData)
            {
                _Channels.Clear();
                _DataBySections.Clear();
            }
        }

        /// <summary>
        /// Does nothing when there are no bytes; decoded channels overwrite any existing entry with
        /// the same number.
        /// </summary>
        public override void UnCompress(bool DiscardCompressedData)
        {
	        if (_CompressedData == null)
	        {
		        return;
	        }
	        Enums.CompressionType CompType = (Enums.CompressionType)BitConverter.ToUInt16(_CompressedData, 0);
	        byte[] UnCompressedData = null;
	        // Without the marker, the first ushort is the compression type itself and samples per
	        // cycle is fixed at 16.
	        if ((Enums.CompressionType)BitConverter.ToUInt16(_CompressedData, 0) != Enums.CompressionType.DIGITAL_ReadNumber_Of_Samples)
	        {
		        //Old Implementation for backwards compatibility
		        _NumberOfSamplesPerCycle = 16;
		        switch (CompType)
		        {
			        case Enums.CompressionType.Uncompressed:
				        UnCompressedData = new byte[_CompressedData.Length - 2];
				        Array.Copy(_CompressedData, 2, UnCompressedData, 0, UnCompressedData.Length);
				        break;
			        case Enums.CompressionType.Zlib:
				        UnCompressedData = ZLibWrapper.Uncompress(_CompressedData, 2);
				        break;
			        default:
				        throw new NotSupportedException("Compression type " + CompType.ToString() + " not supported");
		        }
	        }
	        else
	        {
		        // New layout: bytes 2 and 3 give samples per cycle and bytes 4 and 5 the
		        // compression type, with the payload starting at byte 6.
		        _NumberOfSamplesPerCycle = BitConverter.ToUInt16(_CompressedData, 2);
		        switch ((Enums.CompressionType)BitConverter.ToUInt16(_CompressedData, 4))
		        {
			        case Enums.CompressionType.Uncompressed:
				        UnCompressedData = new byte[_CompressedData.Length - 6];
				        Array.Copy(_CompressedData, 6, UnCompressedData, 0, UnCompressedData.Length);
				        break;
			        case Enums.CompressionType.Zlib:
				        UnCompressedData = ZLibWrapper.Uncompress(_CompressedData, 6);
				        break;
			        default:
				        throw new NotSupportedException("Compression type " + CompType.ToString() + " not supported");
		        }
	        }

	        int ByteCounter = 0;
	        while (ByteCounter < UnCompressedData.Length)
	        {
		        int ChID = BitConverter.ToUInt16(UnCompressedData, ByteCounter);
		        ByteCounter += 2;

		        int ChLength = BitConverter.ToInt32(UnCompressedData, ByteCounter);
		        ByteCounter += 4;

		        // Each value takes 2 bytes, so with 10 bytes left after the header fields at most
		        // 5 values fit and a length of 6 is rejected.
		        if (ChLength < 0 || ChLength > (UnCompressedData.Length - ByteCounter) / 2)
		        {
			        throw new ArgumentOutOfRangeException("ChLength", "Channel " + ChID.ToString() + " length " + ChLength.ToString() + " does not fit the remaining data.");
		        }

		        ushort[] rData = new ushort[ChLength];
		        for (int i = 0; i < ChLength; i++)
		        {
			        rData[i] = BitConverter.ToUInt16(UnCompressedData, ByteCounter);
			        ByteCounter += 2;
		        }
		        // A repeated channel number in the payload replaces the earlier channel.
		        _Channels[ChID] = new BinaryIODigitalChannel(rData, _NumberOfSamplesPerCycle);
	        }

			if (DiscardCompressedData)
	        {
		        _CompressedData = null;
	        }

		}

		/// <summary>
		/// Converts current Channels to original values.
		/// </summary>
		public byte[] GenerateOriginalData()
        {
	        int keyCount = 0;
	        List<byte> data = new List<byte>();

	        foreach (var channel in _Channels)
	        {
		        ushort[] d = channel.Value.Data;
		        // Words per run; for 16 samples this is 1 and for 128 it is 8.
		        int numberOfSampleInUShort = _NumberOfSamplesPerCycle / 16;
		        bool noValuesFilled = true;
		        for (int i = 1; i <= numberOfSampleInUShort; i++)
		        {
			        if (d[i] != 0)
			        {
				        noValuesFilled = false;
			        }
		        }
		        // A channel that is one run with an all-zero pattern is left out and is not
		        // counted in the channel total.
		        if ((d.Length == 1 + numberOfSampleInUShort) && (noValuesFilled))
		        {
			        continue;
		        }

		        // Only the low byte of the channel number is written.
		        byte[] convertedByte = BitConverter.GetBytes((ushort)channel.Key);
		        data.Add(convertedByte[0]);
		        int length;
		        if (numberOfSampleInUShort != 1)
		        {
			        // Each run keeps its count and one output word, so (n-1) words per run are
			        // dropped; with n = 8 and 18 values (2 runs), 18 - 2*7 = 4.
			        length = d.Length - (int)Math.Floor((double)(d.Length / (numberOfSampleInUShort + 1))) * (numberOfSampleInUShort - 1);
		        }
		        else
		        {
			        length = d.Length;
		        }
				// Written as a byte count: 4 values give 8.
				convertedByte = BitConverter.GetBytes(length * 2);
		        data.Add(convertedByte[0]);
		        data.Add(convertedByte[1]);
		        data.Add(convertedByte[2]);
		        data.Add(convertedByte[3]);

		        for (int i = 0; i < d.Length; i += (1 + numberOfSampleInUShort))
		        {
			        convertedByte = BitConverter.GetBytes(d[i]);
			        data.Add(convertedByte[0]);
			        data.Add(convertedByte[1]);

			        // At 128 samples the eight pattern words are reduced to one word; at any other
			        // rate only the run's first pattern word is written.
			        if (_NumberOfSamplesPerCycle == 128)
			        {
				        convertedByte = ResampleData(d, i + 1);
			        }
			        else
			        {
				        convertedByte = BitConverter.GetBytes(d[i + 1]);
			        }
			        data.Add(convertedByte[0]);
			        data.Add(convertedByte[1]);
		        }
		        keyCount += 1;
	        }
			// The 2-byte count of written channels goes in front of all channel records.
			byte[] keyCountByte = BitConverter.GetBytes((ushort)keyCount);
	        data.InsertRange(0, keyCountByte);

	        return data.ToArray();
        }

        /// <summary>
        /// Takes bit 15 (0x8000) and bit 7 (0x0080) of each pattern word, the first and ninth
        /// samples in MSB-first order, and places them in successive result bits from the top; with
        /// eight words this fills all 16 bits, keeping every eighth sample.
        /// </summary>
        private byte[] ResampleData(ushort[] data, int startIndex)
        {
	        ushort resampledValue;
	        int numberOfSampleInUShort = _NumberOfSamplesPerCycle / 16;

	        resampledValue = 0;
	        ushort andValue = 0x8000;
	        ushort orValue = 0x0080;
	        ushort bitSet = 0x8000;
	        for (int k = 0; k < numberOfSampleInUShort; k++)
	        {
		        if ((data[startIndex + k] & andValue) > 0)
		        {
			        resampledValue |= bitSet;
		        }
		        bitSet = (ushort)(bitSet >> 1);
		        if ((data[startIndex + k] & orValue) > 0)
		        {
			        resampledValue |= bitSet;
		        }
		        bitSet = (ushort)(bitSet >> 1);
	        }
	        return BitConverter.GetBytes(resampledValue);
        }

        /// <summary>
        /// One channel as an array of runs: a cycle count followed by the pattern words repeated
        /// for that many cycles.
        /// </summary>
        public class BinaryIODigitalChannel
        {
            /// <summary>
            /// Number of samples per cycle should be a multiple of 16
            /// </summary>
            private ushort[] _Data;
            private int _NumberOfSamplesPerCycle;

            /// <summary>
            /// Creates a single run of Cycles cycles with an all-zero pattern, one pattern word per
            /// 16 samples per cycle and at least one.
            /// </summary>
            public BinaryIODigitalChannel(int Cycles, int NumberOfSamplesInUShort = 16)
            {
                if (Cycles > UInt16.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _NumberOfSamplesPerCycle = NumberOfSamplesInUShort;
                // One count plus one pattern word per 16 samples, with at least one word, so 16
                // samples give length 2 and 128 give length 9.
                _Data = new ushort[1 + Math.Max(1, NumberOfSamplesInUShort / 16)];
                _Data[0] = (UInt16)Cycles;
                _Data[1] = (UInt16)0;
            }

            public BinaryIODigitalChannel(ushort[] Data, int NumberOfSamplesInUShort = 16)
            {
                _Data = Data;
                _NumberOfSamplesPerCycle = NumberOfSamplesInUShort;
            }

            public BinaryIODigitalChannel Clone()
            {
                ushort[] cData = new ushort[_Data.Length];
                Array.Copy(_Data, 0, cData, 0, _Data.Length);
                return new BinaryIODigitalChannel(cData, _NumberOfSamplesPerCycle);
            }

            /// <summary>
            /// Start and count are cast to ushort before the sub-array is taken, so values above
            /// 65535 wrap.
            /// </summary>
            public BinaryIODigitalChannel Clone(int StartCycle, int NumberOfCycles)
            {
                return new BinaryIODigitalChannel(SubArrays.SubArrayPack2(_Data, (ushort)StartCycle, (ushort)NumberOfCycles, NumberOfSamplesPerCycle), NumberOfSamplesPerCycle);
            }


            /// <summary>
            /// When the last pattern of this channel equals the first pattern of Chan, the two runs
            /// merge by adding cycle counts while the merged count fits in a ushort; otherwise the
            /// arrays are concatenated.
            /// </summary>
            public BinaryIODigitalChannel Join(BinaryIODigitalChannel Chan)
            {
                if (Chan.NumberOfSamplesPerCycle != NumberOfSamplesPerCycle)
                {
                    throw new ArgumentException("The objects to join can't be with diffrent 'NumberOfSamplesPerCycle'");
                }
                              
                BinaryIODigitalChannel ca1 = this;
                BinaryIODigitalChannel ca2 = Chan;

                ushort[] JoinedArray;

                bool Joinable = true;
                // Compares the last run's pattern words of this channel with the first run's
                // pattern words of Chan.
                int inUSHortSampleNum = ca1._NumberOfSamplesPerCycle / 16;
                for (int i = 0; i < inUSHortSampleNum; i++)
                {
                    if (ca1._Data[ca1._Data.Length - inUSHortSampleNum + i] !=
                        ca2._Data[1 + i])
                    {
                        Joinable = false;
                    }
                }

                // Example with one word per run: [3, A] joined with [2, A, 5, B] gives length 2 +
                // 4 - 2 = 4, and the counts 3 + 2 merge into [5, A, 5, B].
                if (Joinable && ca1._Data[ca1._Data.Length - (1 + inUSHortSampleNum)] + ca2._Data[0] <= UInt16.MaxValue)
                {
                    JoinedArray = new ushort[ca1._Data.Length + ca2._Data.Length - (1 + inUSHortSampleNum)];
                    Array.Copy(ca1._Data, 0, JoinedArray, 0, ca1._Data.Length);
                    JoinedArray[ca1._Data.Length - (1 + inUSHortSampleNum)] += ca2._Data[0];
                    Array.Copy(ca2._Data, (1 + inUSHortSampleNum), JoinedArray, ca1._Data.Length, ca2._Data.Length - (1 + inUSHortSampleNum));
                }
                else
                {
                    JoinedArray = new ushort[ca1._Data.Length + ca2._Data.Length];
                    Array.Copy(ca1._Data, 0, JoinedArray, 0, ca1._Data.Length);
                    Array.Copy(ca2._Data, 0, JoinedArray, ca1._Data.Length, ca2._Data.Length);
                }
                return new BinaryIODigitalChannel(JoinedArray, _NumberOfSamplesPerCycle);  
            }

            /// <summary>
            /// Trace with 16 samples: [2, 0x8001] yields true, fourteen false, true, and that
            /// 16-value block is added twice for 32 values; a run with count 0 adds nothing.
            /// </summary>
            public List<bool> FlatSections() // Example 1: Data = 0,  	ON, 	OFF, 	3,  	ON, 	OFF, 	0 Example 2:Data = 3, 	ON, 	OFF
            {
                if (_Data == null)
                {
                    return new List<bool>();
                }
                List<bool> values = new List<bool>();
                
                int InPack = (_NumberOfSamplesPerCycle / 16);//number of digital samples going in one cycle
                for (int i = 0; i < _Data.Length; i++)
                {
                    List<bool> valuesPerCycle = new List<bool>();

                    //Items per cycle loop:
                    for (int j = 1; j <= InPack; j++)
                    {
                        int Number1Digital = (int)_Data[i + j];
                        int AndValue = 0x8000;
                        for (int k = 0; k < 16; k++)
                        {

                            if ((Number1Digital & AndValue) > 0)
                            {
                                valuesPerCycle.Add(true);
                            }
                            else
                            {
                                valuesPerCycle.Add(false);
                            }
                            AndValue = AndValue >> 1;
                        }
                    }
                    //Cycle Repeater Loop:
                    for (int j = 0; j < _Data[i]; j++)
                    {
                        values.AddRange(valuesPerCycle);
                    }
                    // Skips the pattern words so that, with the loop's own increment, i lands on
                    // the next run's count.
                    i += (InPack );
                }
                return values;

            }
            
            /// <summary>
            /// Sums the count of each run by stepping one count plus the pattern words at a time.
            /// </summary>
            public int NumberOfCycles
            {
                get
                {
                    int Number = 0;
                    for (int j = 0; j < _Data.Length; j += (1 + _NumberOfSamplesPerCycle / 16))
                    {
                        Number += _Data[j];
                    }
                    return Number;
                }

            }
            
            /// <summary>
            /// Sums every second value in a ushort, matching the layout with one pattern word per
            /// run, and compares the total with CycNumber.
            /// </summary>
            public bool Check(ushort CycNumber)
            {
                ushort locCycCount = 0;
                for (UInt32 i = 0; i < _Data.Length; i += 2)
                {
                    locCycCount += _Data[i];
                }
                if (locCycCount != CycNumber)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Returns the internal array itself, so changes to it alter the channel.
            /// </summary>
            public ushort[] Data
            {
                get
                {
                    return _Data;
                }
            }

            public int NumberOfSamplesPerCycle
            {
                get
                {
                    return _NumberOfSamplesPerCycle;
                }
            }
        }
    }
}
