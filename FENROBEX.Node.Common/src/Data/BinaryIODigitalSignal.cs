/*
 * Holds per-channel digital I/O data as run-length pairs and converts it between that in-memory
 * form, a compressed byte buffer and a flat bit list. Each channel's ushort array alternates a
 * cycle count with a 16-bit value held for that many cycles, so [3, 0x0005, 2, 0x0001] spans five
 * cycles. A signal can hold decoded channels, compressed bytes or both: Compress builds the buffer
 * from the channels, UnCompress rebuilds channels from it, and AddChannel decodes first so the new
 * channel lands among the decoded ones. Clone and Join cut and splice signals channel by channel,
 * and GetData16Sections caches each channel's expansion to one bool per bit per cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Compression.Zlib;
using FENROBEX.Compression.LZO;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    public class BinaryIODigitalSignal : BinarySignal
    {
        /// <summary>
        /// One channel's run list: every even index is a cycle count and the next odd index is the
        /// value held during those cycles. Join reads the last two slots, so it needs an array of
        /// at least two elements.
        /// </summary>
        public class BinaryIODigitalChannel
        {
            /// <summary>
            /// Shared by reference with whoever supplied it and with readers of Data; Clone() and
            /// Join build fresh arrays.
            /// </summary>
            private ushort[] _Data;

            /// <summary>
            /// Builds a single run of Cycles cycles with value 0, so 7 gives [7, 0]. A count above
            /// 65535 can't fit in one ushort run and throws.
            /// </summary>
            public BinaryIODigitalChannel(int Cycles)
            {
                if (Cycles > ushort.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _Data = new ushort[2];
                _Data[0] = (ushort)Cycles;
                _Data[1] = 0;
            }

            /// <summary>
            /// Wraps the given array as is, without copying it or checking its length, so later
            /// changes to the caller's array show up in this channel.
            /// </summary>
            public BinaryIODigitalChannel(ushort[] Data)
            {
                _Data = Data;
            }

            /// <summary>
            /// The new channel gets its own array, so edits to either channel do not affect the
            /// other.
            /// </summary>
            public BinaryIODigitalChannel Clone()
            {
                ushort[] NewData = new ushort[_Data.Length];
                Array.Copy(_Data, 0, NewData, 0, _Data.Length);

                return new BinaryIODigitalChannel(NewData);
            }

            /// <summary>
            /// Both arguments are narrowed to ushort before being passed to SubArrayPack2, which
            /// supplies the run array for the new channel.
            /// </summary>
            public BinaryIODigitalChannel Clone(int StartCycle, int NumberOfCycles)
            {
                ushort[] NewData = SubArrays.SubArrayPack2(_Data, (ushort)StartCycle, (ushort)NumberOfCycles);

                return new BinaryIODigitalChannel(NewData);
            }

            /// <summary>
            /// Appends Chan's runs after this channel's runs and returns a new channel, leaving
            /// both inputs unchanged. When this channel's last value equals Chan's first value, the
            /// two touching runs become one: [3, 5] joined with [2, 5, 4, 7] gives [5, 5, 4, 7].
            /// Otherwise the arrays are concatenated, so [3, 5] and [2, 6] give [3, 5, 2, 6].
            /// </summary>
            public BinaryIODigitalChannel Join(BinaryIODigitalChannel Chan)
            {
                ushort[] NewData;

                if (_Data[_Data.Length - 1] == Chan._Data[1] && _Data[_Data.Length - 2] + Chan._Data[0] <= ushort.MaxValue)
                {
                    // The result is two slots shorter than a plain concatenation because Chan's
                    // first pair is folded into this channel's last count.
                    NewData = new ushort[_Data.Length + Chan._Data.Length - 2];
                    Array.Copy(_Data, 0, NewData, 0, _Data.Length);
                    // Runs are merged only while the merged run fits in 65535 cycles.
                    NewData[_Data.Length - 2] += Chan._Data[0];
                    // Chan's remaining pairs start at its index 2 and land directly after this
                    // channel's copied data.
                    Array.Copy(Chan._Data, 2, NewData, _Data.Length, Chan._Data.Length - 2);
                }
                else
                {
                    NewData = new ushort[_Data.Length + Chan._Data.Length];

                    Array.Copy(_Data, 0, NewData, 0, _Data.Length);
                    Array.Copy(Chan._Data, 0, NewData, _Data.Length, Chan._Data.Length);
                }

                return new BinaryIODigitalChannel(NewData);
            }

            /// <summary>
            /// Converts the current data from the 32 bit form to a 16 sections digital data.
            /// </summary>
            /// <returns>A list of 16 sections digital samples.</returns>
            public List<bool> Flat16Sections()
            {
                List<bool> Result;
                int Mask;
                List<bool> Cyc;
                int BinCor;

                // A channel built on a null array yields an empty list rather than throwing.
                if (_Data == null)
                {
                    return new List<bool>();
                }

                Result = new List<bool>();

                // Walks the array pair by pair: i is a count and i + 1 is its value.
                for (int i = 0; i < _Data.Length; i+=2)
                {
                    Cyc = new List<bool>();
                    BinCor = _Data[i + 1];
                    // Bits are read most significant first, so the value 0x8001 becomes true, then
                    // fourteen false, then true.
                    Mask = 0x00008000;

                    for (int CorCounter = 0; CorCounter < 16; CorCounter++)
                    {
                        if ((BinCor & Mask) > 0)
                        {
                            Cyc.Add(true);
                        }
                        else
                        {
                            Cyc.Add(false);
                        }
                        Mask = Mask >> 1;
                    }

                    // The same 16 bools are appended once per cycle, so the result has 16 ×
                    // NumberOfCycles entries. A run with count 0 adds nothing.
                    for (int Cycles = 0; Cycles < _Data[i]; Cycles++)
                    {
                        Result.AddRange(Cyc);
                    }
                }

                return Result;
            }

            /// <summary>
            /// Prints one line per run, count first and then value, both in decimal; [3, 5] prints
            /// "3, 5".
            /// </summary>
            public override string ToString()
            {
                StringBuilder Str = new StringBuilder();

                for (int i = 0; i < _Data.Length; i += 2)
                {
                    Str.AppendLine(_Data[i].ToString() + ", " + _Data[i + 1].ToString());
                }

                return Str.ToString();
            }

            /// <summary>
            /// Sums the count slots as an int, so [3, 5, 2, 7] gives 5.
            /// </summary>
            public int NumberOfCycles
            {
                get
                {
                    int Cycles = 0;

                    for (int i = 0; i < _Data.Length; i += 2)
                    {
                        Cycles += _Data[i];
                    }

                    return Cycles;
                }
            }

            /// <summary>
            /// Checks if the number of cycles the chanel conatins is equal to a
            /// given user predefinied number
            /// </summary>
            /// <param name="CycNumber"></param>
            /// <returns></returns>
            public bool Check(ushort CycNumber)
            {
                // Adds up the count slots at even indices and compares the total with CycNumber.
                // The values at odd indices are never read.
                ushort CycCount = 0;

                for (uint i = 0; i < _Data.Length; i += 2)
                {
                    CycCount += _Data[i];
                }

                if (CycCount != CycNumber)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Returns the live array, not a copy. Compress and GenerateOriginalData serialize
            /// channels through this property.
            /// </summary>
            public ushort[] Data
            {
                get
                {
                    return _Data;
                }
            }
        }

        /// <summary>
        /// Decoded channels keyed by channel number. Compress(true) empties this map and UnCompress
        /// refills it.
        /// </summary>
        private Dictionary<int, BinaryIODigitalChannel> _Channels;
        /// <summary>
        /// Optional value that is only stored and returned here. It is null until set.
        /// </summary>
        private long? _Summary;
        /// <summary>
        /// Cache of Flat16Sections results per channel. GetData16Sections fills it lazily,
        /// AddData16Sections fills it directly, and Compress(true) clears it.
        /// </summary>
        private Dictionary<int, List<bool>> _DataBy16Sections;

        /// <summary>
        /// Throws KeyNotFoundException for a channel number that isn't decoded, the same as
        /// GetChannel.
        /// </summary>
        public BinaryIODigitalChannel this[int channel]
        {
            get { return _Channels[channel]; }
        }

        /// <summary>
        /// Every other constructor chains here first, so the channel map and the bit cache exist
        /// before they are replaced or filled.
        /// </summary>
        public BinaryIODigitalSignal()
        {
            _Paramater = BinaryParameter.BinaryIO;
            if (_Channels == null)
            {
                _Channels = new Dictionary<int, BinaryIODigitalChannel>();
            }
            _DataBy16Sections = new Dictionary<int,List<bool>>();
            _Summary = null;
        }

        /// <summary>
        /// Keeps only the compressed buffer. Channels stay empty until UnCompress decodes it, so
        /// ChannelExists and GetChannel find nothing before that.
        /// </summary>
        public BinaryIODigitalSignal(byte[] Binary)
            : this()
        {
            _CompressedData = Binary;
        }

        /// <summary>
        /// Uses the caller's dictionary itself in place of the empty one, so later AddChannel calls
        /// change that dictionary too.
        /// </summary>
        public BinaryIODigitalSignal(Dictionary<int, BinaryIODigitalChannel> Channels)
            : this()
        {
            _Channels = Channels;
        }
        
        /// <summary>
        /// Holds both forms at once without checking that they match. Compress keeps the given
        /// buffer instead of re-encoding the channels.
        /// </summary>
        public BinaryIODigitalSignal(byte[] Binary, Dictionary<int, BinaryIODigitalChannel> Channels)
            : this()
        {
            _CompressedData = Binary;
            _Channels = Channels;
        }

        /// <summary>
        /// Add a new digital chanel to the signal.
        /// </summary>
        /// <param name="ChannelNumber"></param>
        /// <param name="Channel"></param>
        public void AddChannel(int ChannelNumber, BinaryIODigitalChannel Channel)
        {
            if (Channel == null)
            {
                throw new ArgumentNullException("Channel");
            }
            // Decoding first and dropping the buffer means the next Compress encodes every
            // channel, including the new one, instead of reusing bytes that lack it.
            if (_CompressedData != null)
            {
                UnCompress(true);
            }
            // A channel number that is already present, including one just decoded, is rejected
            // rather than overwritten.
            if (_Channels.ContainsKey(ChannelNumber))
            {
                throw new ArgumentException("Channel " + ChannelNumber + "Already exists");
            }

            _Channels.Add(ChannelNumber, Channel);
        }

        /// <summary>
        /// Check if a channle is present in the signal.
        /// </summary>
        /// <param name="ChannelNumber">The channel number to check for.</param>
        /// <returns></returns>
        public bool ChannelExists(int ChannelNumber)
        {
            // Looks only at decoded channels, so a signal holding just compressed bytes reports
            // false for every number.
            return _Channels.ContainsKey(ChannelNumber);
        }

        /// <summary>
        /// Retrive a digital channel for a given channel number.
        /// </summary>
        /// <param name="ChannelNumber"></param>
        /// <returns></returns>
        public BinaryIODigitalChannel GetChannel(int ChannelNumber)
        {
            // A missing number throws KeyNotFoundException. The returned channel is the stored
            // instance, not a copy.
            return _Channels[ChannelNumber];
        }

        /// <summary>
        /// Get a collection of all the channel numbers the 
        /// digital data sinal conatins.
        /// </summary>
        public ICollection<int> Channels
        {
            // Live key view of the decoded channel map, empty while the data is only compressed.
            get { return _Channels.Keys; }
        }

        public long? Summary
        {
            get { return _Summary; }
            set { _Summary = value; }
        }

        public void AddData16Sections(int Channel, List<bool> Data)
        {
            // Overwrites any cached list for the channel. GetData16Sections then returns this list
            // without recomputing it from the channel's runs.
            _DataBy16Sections[Channel] = Data;
        }

        public List<bool> GetData16Sections(int Channel)
        {
            // Computes the flat bit list on the first request and caches it, so later calls return
            // the same list instance.
            if (_DataBy16Sections.ContainsKey(Channel) == false)
            {
                if (_Channels.ContainsKey(Channel) == false)
                {
                    // A channel that is neither cached nor decoded gives null, not an empty list.
                    return null;
                }

                BinaryIODigitalChannel BinCh = _Channels[Channel];
                _DataBy16Sections[Channel] = BinCh.Flat16Sections();
            }
            
            return _DataBy16Sections[Channel];
        }

        /// <summary>
        /// Creates a clone of the current binary data
        /// </summary>
        /// <param name="StartCycle"></param>
        /// <param name="NumberOfCycles"></param>
        /// <returns></returns>
        public override BinarySignal Clone(int StartCycle, int NumberOfCycles)
        {
            // Each channel is cut to the window on its own. The new signal has no compressed
            // buffer until Compress is called on it.
            BinaryIODigitalSignal BinSig = new BinaryIODigitalSignal();

            if (_Channels != null)
            {
                foreach (KeyValuePair<int, BinaryIODigitalChannel> KVP in _Channels)
                {
                    BinaryIODigitalChannel NewData = KVP.Value.Clone(StartCycle, NumberOfCycles);
                    BinSig._Channels.Add(KVP.Key, NewData);
                }
            }

            // The cycle count is set from the requested length rather than measured from the cut
            // channels.
            BinSig.NumberOfCycles = NumberOfCycles;
            BinSig._Paramater = this.Paramater;

            return BinSig;
        }

        public override BinarySignal Join(BinarySignal Sig)
        {
            BinaryIODigitalSignal ThisSig = this;
            // Sig must be a BinaryIODigitalSignal; any other BinarySignal makes this cast throw
            // InvalidCastException.
            BinaryIODigitalSignal SigToJoin = (BinaryIODigitalSignal)Sig;
            BinaryIODigitalSignal NewSig = new BinaryIODigitalSignal();

            foreach (KeyValuePair<int, BinaryIODigitalChannel> KVP in _Channels)
            {
                if (SigToJoin._Channels.ContainsKey(KVP.Key))
                {
                    BinaryIODigitalChannel ChThisSig = KVP.Value;
                    BinaryIODigitalChannel ChToJoinSig = SigToJoin._Channels[KVP.Key];
                    NewSig._Channels.Add(KVP.Key, ChThisSig.Join(ChToJoinSig));
                }
                else
                {
                    // A channel missing from Sig is padded with one value-0 run as long as Sig, so
                    // it still covers the joined span. That padding throws if Sig has more than
                    // 65535 cycles.
                    BinaryIODigitalChannel NewCh = KVP.Value.Clone();
                    NewCh = NewCh.Join(new BinaryIODigitalChannel(SigToJoin.NumberOfCycles));
                    NewSig._Channels.Add(KVP.Key, NewCh);
                }
            }

            // Channels found only in Sig get a leading value-0 run as long as this signal. If this
            // signal has 10 cycles and Sig's channel 3 is [4, 0], then [10, 0] joined with [4, 0]
            // merges to [14, 0]. If the channel were [4, 0xFF], the result would be [10, 0, 4,
            // 0xFF].
            foreach (KeyValuePair<int, BinaryIODigitalChannel> KVP in SigToJoin._Channels)
            {
                if (ThisSig._Channels.ContainsKey(KVP.Key) == false)
                {
                    BinaryIODigitalChannel NewCh = new BinaryIODigitalChannel(ThisSig.NumberOfCycles);
                    NewCh = NewCh.Join(KVP.Value.Clone());
                    NewSig._Channels.Add(KVP.Key, NewCh);
                }
            }

            // The total cycle count is the sum of both signals.
            NewSig.NumberOfCycles = ThisSig.NumberOfCycles + SigToJoin.NumberOfCycles;
            NewSig.Paramater = ThisSig.Paramater;
            return NewSig;
        }

        /// <summary>
        /// Compresses the current data stored in thi object
        /// </summary>
        /// <param name="DiscardData"></param>
        public override void Compress(bool DiscardData)
        {
            // Encoding runs only when no buffer exists yet. An existing buffer is kept even if the
            // channels changed since it was built, and DiscardData alone decides whether the
            // channels are dropped.
            if (_CompressedData == null)
            {
                // The chosen method is also written into the 2-byte header, which lets UnCompress
                // pick the matching decoder.
                CompressionType Compress = CompressionType.Zlib;
                
                List<byte> AllChannelsData = new List<byte>();
                // Record layout per channel: a 2-byte channel number, a 4-byte count of ushort
                // elements (not bytes), then each element as 2 bytes, all in BitConverter's
                // machine byte order. On a little-endian machine, channel 5 with [3, 255] gives 05
                // 00, 02 00 00 00, 03 00, FF 00.
                foreach (KeyValuePair<int, BinaryIODigitalChannel> KVP in _Channels)
                {
                    ushort[] Data = KVP.Value.Data;

                    ushort ChannelNumber = (ushort)KVP.Key;

                    byte[] ChanNumber = BitConverter.GetBytes(ChannelNumber);
                    AllChannelsData.Add(ChanNumber[0]);
                    AllChannelsData.Add(ChanNumber[1]);

                    byte[] DataLenght = BitConverter.GetBytes(Data.Length);
                    AllChannelsData.Add(DataLenght[0]);
                    AllChannelsData.Add(DataLenght[1]);
                    AllChannelsData.Add(DataLenght[2]);
                    AllChannelsData.Add(DataLenght[3]);

                    for (int i = 0; i < Data.Length; i++)
                    {
                        byte[] cyc = BitConverter.GetBytes(Data[i]);
                        AllChannelsData.Add(cyc[0]);
                        AllChannelsData.Add(cyc[1]);
                    }
                }

                byte[] BufferToCompress = AllChannelsData.ToArray();
                byte[] CompressedData = null;

                switch (Compress)
                {
                    case CompressionType.Uncompressed:
                        CompressedData = BufferToCompress;
                        break;
                    case CompressionType.Zlib:
                        CompressedData = ZLibWrapper.Compress(BufferToCompress);
                        break;
                    case CompressionType.LZOx:
                        CompressedData = LZOWrapper.Instance.Compress(BufferToCompress, LZOWrapper.LZOCompressionAlgorithem.LZOx1_15);
                        break;
                    case CompressionType.LZOz:
                        CompressedData = LZOWrapper.Instance.Compress(BufferToCompress, LZOWrapper.LZOCompressionAlgorithem.LZOz);
                        break;
                    default:
                        throw new NotSupportedException("Compression method " + Compress.ToString() + " is not supported.");
                }

                // The final buffer is the 2-byte compression type followed by the compressor's
                // output.
                byte[] TotalCompBuf = new byte[CompressedData.Length + 2];
                byte[] CompType = BitConverter.GetBytes((ushort)Compress);
                TotalCompBuf[0] = CompType[0];
                TotalCompBuf[1] = CompType[1];
                Array.Copy(CompressedData, 0, TotalCompBuf, 2, CompressedData.Length);

                _CompressedData = TotalCompBuf;
            }

            // Clearing the cache as well keeps GetData16Sections from serving bits for channels
            // that are no longer held.
            if (DiscardData)
            {
                _Channels.Clear();
                _DataBy16Sections.Clear();
            }
        }

        /// <summary>
        /// Uncompresses the CompressedData
        /// </summary>
        /// <param name="DiscardCompressedData"></param>
        /// <exception cref="System.NotSupportedException">Compression type not supported</exception>
        public override void UnCompress(bool DiscardCompressedData)
        {
            // With no buffer there is nothing to decode, and the channels are left untouched.
            if (_CompressedData == null)
            {
                return;
            }

            // The first two bytes name the method Compress used. An unrecognized value throws
            // NotSupportedException.
            CompressionType Compress = (CompressionType)BitConverter.ToUInt16(_CompressedData, 0);

            byte[] BufferToConvert = null;

            switch (Compress)
            {
                case CompressionType.Uncompressed:
                    BufferToConvert = new byte[_CompressedData.Length - 2];
                    Array.Copy(_CompressedData, 2, BufferToConvert, 0, BufferToConvert.Length);
                    break;
                case CompressionType.Zlib:
                    // Zlib is handed the whole buffer plus offset 2 of its payload, while the LZO
                    // paths below copy the payload out first.
                    BufferToConvert = ZLibWrapper.Uncompress(_CompressedData, 2);
                    break;
                case CompressionType.LZOx:
                    byte[] LZOxBlock = new byte[_CompressedData.Length - 2];
                    Array.Copy(_CompressedData, 2, LZOxBlock, 0, LZOxBlock.Length);
                    BufferToConvert = LZOWrapper.Instance.Decompress(LZOxBlock, LZOWrapper.LZODeCompressionAlgorithem.DECOMPRESS_LZOx, false);
                    break;
                case CompressionType.LZOz:
                    byte[] LZOzBlock = new byte[_CompressedData.Length - 2];
                    Array.Copy(_CompressedData, 2, LZOzBlock, 0, LZOzBlock.Length);
                    BufferToConvert = LZOWrapper.Instance.Decompress(LZOzBlock, LZOWrapper.LZODeCompressionAlgorithem.DECOMPRESS_LZOz, false);
                    break;
                default:
                    throw new NotSupportedException("Compression type " + Compress.ToString() + " not supported");
            }

            // Reads records in the layout Compress writes until the buffer is used up. A truncated
            // record makes BitConverter throw partway through.
            int i = 0;
            while (i < BufferToConvert.Length)
            {
                ushort ChannelNumber = BitConverter.ToUInt16(BufferToConvert, i);
                i += 2;

                int ChannelDataLength = BitConverter.ToInt32(BufferToConvert, i);
                i += 4;

                ushort[] Data = new ushort[ChannelDataLength];

                for (int j = 0; j < ChannelDataLength; j++)
                {
                    Data[j] = BitConverter.ToUInt16(BufferToConvert, i);
                    i += 2;
                }

                // Assignment rather than Add: a decoded channel replaces any channel with the same
                // number, and channels absent from the buffer stay in place.
                _Channels[ChannelNumber] = new BinaryIODigitalChannel(Data);
            }

            // Once the buffer is dropped, the next Compress encodes the channels again.
            if (DiscardCompressedData)
            {
                _CompressedData = null;
            }
        }

        /// <summary>
        /// Builds an uncompressed byte image in a layout unlike Compress: a 2-byte count of
        /// channels written, then per channel one byte of channel number, a 4-byte length in bytes,
        /// and the ushort elements. Only decoded channels are read, so a signal holding just
        /// compressed bytes yields the 2-byte count 0 alone.
        /// </summary>
        public byte[] GenerateOriginalData(out int actualNumberOfChannelsWithData)
        {
            actualNumberOfChannelsWithData = 0;

            // Create raw data
            List<byte> AllChannelsData = new List<byte>();
            foreach (KeyValuePair<int, BinaryIODigitalChannel> KVP in _Channels)
            {
                ushort[] Data = KVP.Value.Data;

                // Channels that are a single value-0 run, such as [40, 0], or whose array is all
                // zeros are left out and not counted.
                if (!(Data.Length == 2 && Data[1] == 0))
                {
                    bool allDataZero = true;

                    for (int i = 0; i < Data.Length; i++)
                    {
                        if (Data[i] != 0)
                        {
                            allDataZero = false;
                            break;
                        }
                    }

                    if (!allDataZero)
                    {
                        ushort ChannelNumber = (ushort)KVP.Key;

                        byte[] ChanNumber = BitConverter.GetBytes(ChannelNumber);
                        // Only byte 0 of the channel number is written, which is the low byte on a
                        // little-endian machine.
                        AllChannelsData.Add(ChanNumber[0]);

                        // The length counts bytes: [3, 16] has 2 elements, so 4 is written.
                        byte[] DataLenght = BitConverter.GetBytes(Data.Length * 2);
                        AllChannelsData.Add(DataLenght[0]);
                        AllChannelsData.Add(DataLenght[1]);
                        AllChannelsData.Add(DataLenght[2]);
                        AllChannelsData.Add(DataLenght[3]);

                        for (int i = 0; i < Data.Length; i++)
                        {
                            byte[] temp = BitConverter.GetBytes(Data[i]);
                            AllChannelsData.Add(temp[0]);
                            AllChannelsData.Add(temp[1]);
                        }

                        actualNumberOfChannelsWithData++;
                    }
                }
            }

            // The channel count goes in front once it is known. One kept channel numbered 2
            // holding [3, 16] gives 01 00, 02, 04 00 00 00, 03 00, 10 00 on a little-endian
            // machine.
            byte[] NumberOfChannels = BitConverter.GetBytes((ushort)actualNumberOfChannelsWithData);
            AllChannelsData.InsertRange(0, NumberOfChannels);

            // Return raw data
            byte[] BufferToCompress = AllChannelsData.ToArray();
            return BufferToCompress;
        }
    }
}
