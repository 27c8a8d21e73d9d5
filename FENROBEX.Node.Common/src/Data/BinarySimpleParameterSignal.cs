/*
 * Holds per-channel parameter series as run-length encoded runs and converts them to and from byte
 * buffers. Each nested channel keeps two parallel arrays, where Cycles[i] counts how many
 * consecutive cycles carry Values[i]. The signal maps channel numbers to these channels. Compress
 * packs the channels into a flat record stream, prefixes a two-byte compression tag and keeps the
 * result in _CompressedData; UnCompress reads that tag and rebuilds the map. Join appends one
 * signal's cycles after another's, channel by channel, and Clone cuts out a cycle window, while
 * GenerateOriginalData writes a separate, sorted, delta-numbered stream from the same channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Compression.LZO;
using FENROBEX.Compression.Zlib;

namespace FENROBEX.Node.Common.Data
{
    public class BinarySimpleParameterSignal : BinarySignal
    {
        /// <summary>
        /// One channel's series as runs: Cycles[i] is the number of consecutive cycles that hold
        /// Values[i], so both arrays are read with the same index.
        /// </summary>
        public class BinarySimpleParameterChannel
        {
            /// <summary>
            /// Cached sum of all run lengths; -1 means it has not been summed yet, and the
            /// NumOfCycles getter fills it on first read.
            /// </summary>
            private int _NumOfCycles;
            private ushort[] _Cycles;
            private double[] _Values;
            private PQZIPEnumerations.SimpleParameterType _ParameterType;

            public double[] Values { get { return _Values; } }
            public ushort[] Cycles { get { return _Cycles; } }
            public PQZIPEnumerations.SimpleParameterType ParameterType { get { return _ParameterType; } }

            /// <summary>
            /// Total cycle count, summed from _Cycles once and then cached; for example, runs [3,
            /// 9, 6] give 18. Cycles and Values return the arrays themselves, and the cached total
            /// is not refreshed if Cycles is edited after the first read.
            /// </summary>
            public int NumOfCycles
            {
                get{
                    if (_NumOfCycles == -1)
                    {
                        _NumOfCycles = 0;
                        for (int i = 0; i < _Cycles.Length; i++)
                        {
                            _NumOfCycles += _Cycles[i];
                        }
                    }
                    return _NumOfCycles;
                }
            }

            /// <summary>
            /// Builds a single run of zeros covering NumOfCycles cycles, which Join uses as
            /// padding. Counts above 65535 throw because a run length is a ushort. The cached total
            /// is set directly here rather than left at -1.
            /// </summary>
            public BinarySimpleParameterChannel(int NumOfCycles)
            {
                if (NumOfCycles>UInt16.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _ParameterType = PQZIPEnumerations.SimpleParameterType.ParameterValue;
                _NumOfCycles = NumOfCycles;
                _Values = new double[1];
                _Values[0] = 0;
                _Cycles = new ushort[1];
                _Cycles[0] = (ushort)NumOfCycles;

            }

            /// <summary>
            /// Wraps the given arrays without copying them, so later changes by the caller show
            /// through. At least one run is required. The total is left at -1 and is summed on
            /// first use.
            /// </summary>
            public BinarySimpleParameterChannel(ushort[] Cycles,double[] data,PQZIPEnumerations.SimpleParameterType ParamType)
            {
                if (Cycles.Length==0)
                {
                    throw new ArgumentException();
                }
                _ParameterType = ParamType;
                _NumOfCycles = -1;
                _Values = data;
                _Cycles = Cycles;
            }

            /// <summary>
            /// Deep copy: both arrays are copied element by element. The new channel keeps this
            /// channel's parameter type and recomputes its total lazily.
            /// </summary>
            public BinarySimpleParameterChannel Clone()
            {
                double[] ClonedVal = new double[_Values.Length];
                Array.Copy(_Values, 0, ClonedVal,0,_Values.Length);
                ushort[] ClonedCycles = new ushort[_Cycles.Length];
                Array.Copy(_Cycles, 0, ClonedCycles,0,_Cycles.Length);
                BinarySimpleParameterChannel ClonedChan = new BinarySimpleParameterChannel(ClonedCycles, ClonedVal, _ParameterType);
                return ClonedChan;
            }

            /// <summary>
            /// Cuts the window of NumberOfCycles cycles starting at StartCycle out of the runs
            /// through SubArrays.SubArray2Record, with both numbers cast to ushort first. The
            /// result is tagged ParameterRange whatever this channel's type is.
            /// </summary>
            public BinarySimpleParameterChannel Clone(int StartCycle,int NumberOfCycles)
            {
                ushort[] newCycles;
                double[] newValues;
                SubArrays.SubArray2Record<double, ushort>(_Values, _Cycles, out newValues, out newCycles, (ushort)StartCycle, (ushort)NumberOfCycles);
                BinarySimpleParameterChannel clonedChannel = new BinarySimpleParameterChannel(newCycles, newValues, PQZIPEnumerations.SimpleParameterType.ParameterRange);
                return clonedChannel;
                              
            }

            /// <summary>
            /// Appends Chan's runs after this channel's and returns a new channel, leaving both
            /// inputs unchanged; each side needs at least one value. When the boundary values are
            /// exactly equal, the two touching runs merge into one. Example: cycles [3,5] with
            /// values [1,2], joined with cycles [4,6] and values [2,7], give cycles [3,9,6] and
            /// values [1,2,7]. The result keeps this channel's parameter type.
            /// </summary>
            public BinarySimpleParameterChannel Join(BinarySimpleParameterChannel Chan)
            {
                double[] newVals;
                ushort[] newCycles;
                BinarySimpleParameterChannel thisChan = this;
                BinarySimpleParameterChannel chan2 = Chan;
                if (thisChan._Values[thisChan._Values.Length - 1] == chan2._Values[0])
                {
                    newCycles = new ushort[thisChan._Cycles.Length + chan2._Cycles.Length - 1];
                    Array.Copy(thisChan._Cycles, 0, newCycles,0,thisChan._Cycles.Length);
                    // The last run absorbs chan2's first run, so the rest of chan2 starts one slot
                    // earlier than in a plain concatenation.
                    newCycles[thisChan._Cycles.Length - 1] += chan2._Cycles[0];
                    Array.Copy(chan2._Cycles, 1, newCycles,thisChan._Cycles.Length,chan2._Cycles.Length - 1);
                    newVals = new double[thisChan._Values.Length + chan2._Values.Length - 1];
                    Array.Copy(thisChan._Values, 0, newVals,0,thisChan._Values.Length);
                    newVals[thisChan._Values.Length - 1] = chan2._Values[0];
                    Array.Copy(chan2._Values, 1, newVals,thisChan._Values.Length,chan2._Values.Length - 1);
                }
                else
                {
                    // The values differ at the boundary, so the runs are simply concatenated.
                    newCycles = new ushort[thisChan._Cycles.Length + chan2._Cycles.Length];
                    Array.Copy(thisChan._Cycles, 0, newCycles,0,thisChan._Cycles.Length);
                    Array.Copy(chan2._Cycles, 0, newCycles,thisChan._Cycles.Length,chan2._Cycles.Length);
                    newVals = new double[thisChan._Values.Length + chan2._Values.Length];
                    Array.Copy(thisChan._Values, 0, newVals,0,thisChan._Values.Length);
                    Array.Copy(chan2._Values, 0, newVals,thisChan._Values.Length,chan2._Values.Length);
                }
                return new BinarySimpleParameterChannel(newCycles, newVals, _ParameterType);
            }
        }
        // id key is channel id
        private Dictionary<int, BinarySimpleParameterChannel> _Channels;
        /// <summary>
        /// Highest number passed to AddChannel, starting at -1. The other constructors, Join, Clone
        /// and UnCompress do not update it; MaxChannel computes its answer from the keys instead.
        /// </summary>
        private int _MaxChannel;

        /// <summary>
        /// Looks up a channel by its channel number, not by position; a number that is not present
        /// throws KeyNotFoundException, as the dictionary does.
        /// </summary>
        public BinarySimpleParameterChannel this[int index]
        {
            get
            {
                return _Channels[index];
            }
        }

        /// <summary>
        /// The dictionary's live key collection, in no particular order; it reflects later
        /// additions.
        /// </summary>
        public ICollection<int> Channels { get { return _Channels.Keys; } }

        /// <summary>
        /// Largest channel number present, scanned from the keys on every read, or 0 when there are
        /// no channels.
        /// </summary>
        public int MaxChannel
        {
            get {
                if (_Channels.Count > 0)
                {
                    return _Channels.Keys.Max();
                }
                else
                {
                    return 0;
                }
            }
        }

        public int NumberOfChannels
        {
            get
            {
                return _Channels.Count;
            }
        }

        /// <summary>
        /// Creates the empty channel map that every other constructor relies on through this().
        /// </summary>
        public BinarySimpleParameterSignal()
        {
            if (_Channels==null)
	        {
		        _Channels=new Dictionary<int,BinarySimpleParameterChannel>();
	        }
            _MaxChannel = -1;
        }

        /// <summary>
        /// Keeps the buffer as given; the channel map stays empty until UnCompress decodes it.
        /// </summary>
        public BinarySimpleParameterSignal(byte[] Binary)
            : this()
        {
            _CompressedData = Binary;
        }

        /// <summary>
        /// Uses the caller's dictionary itself as the channel store, so AddChannel and UnCompress
        /// write into it.
        /// </summary>
        public BinarySimpleParameterSignal(Dictionary<int, BinarySimpleParameterChannel> Channels)
            : this()
        {
            _Channels = Channels;
        }

        /// <summary>
        /// Writes a stream sorted by channel number. Each record is a one-byte channel delta, a
        /// four-byte length in bytes, and ten bytes per run: a ushort cycle count followed by a
        /// double. The first record carries the lowest key itself and later records the gap to the
        /// previous key minus one; gaps above 255 are bridged by filler records. At least one
        /// channel is needed, because keys[0] is read before the loop.
        /// actualNumberOfChannelsWithData counts only real records, not fillers, and stays 0 when
        /// the zero-record fallback is used.
        /// </summary>
        public byte[] GenerateOriginalData(out int actualNumberOfChannelsWithData)
        {
            actualNumberOfChannelsWithData = 0;
            List<byte> ret = new List<byte>();
            bool wasirregular = true;

            List<int> keys = _Channels.Keys.ToList<int>();
            keys.Sort();
            
            // count the number of channels, this includes 255 periods channels
            ushort numOfChannels = 0;
            int prevChannel = keys[0];
            int channelsWithData = 0;
            for (int i = 0; i < keys.Count; i++)
            {
                var times = _Channels[keys[i]].Cycles;
                var parms = _Channels[keys[i]].Values;
                // A channel starts out as skippable and stays so when every value is zero; an
                // empty values array also counts as all zero.
                bool ignore = true;
                for (int j = 0; j < parms.Length; j++)
                    if (!parms[j].Equals(0))
                    {
                        ignore = false;
                        break;
                    }
                // A two-run channel whose second value is zero is skipped like an all-zero one,
                // so it leaves wasirregular as it is.
                ignore |= parms.Length == 2 && parms[1].Equals(0);
                // Any examined channel with data makes the stream get a count header; otherwise it
                // falls back to a single zero record.
                wasirregular &= ignore;
                // Example: keys 2, 5 and 9 where channel 5 is all zero. After key 2 the gap is 2,
                // the skip adds 4, and channel 9 is written with delta 6, the same as 9 - 2 - 1.
                if (ignore)
                {
                    // a skipped channel widens the gap to the next key
                    if (i + 1 < keys.Count)
                        prevChannel += keys[i + 1] - keys[i];
                    continue;
                }
                // A delta must fit in one byte, so each 255 filler record stands for 256 channel
                // numbers. A filler holds one zero run whose length is this channel's total cycle
                // count cast to ushort, and it is counted in numOfChannels.
                while (prevChannel > 255)
                {
                    ret.Add(255);
                    var bytes3 = BitConverter.GetBytes(10);
                    ret.AddRange(bytes3);
                    var bytes4 = BitConverter.GetBytes((ushort)_Channels[keys[i]].NumOfCycles);
                    ret.AddRange(bytes4);
                    byte[] zeroData = new byte[8];
                    ret.AddRange(zeroData);
                    prevChannel -= 256;
                    numOfChannels++;
                }
                // write actual parameters
                ushort channel = (ushort)prevChannel;
                var bytes = BitConverter.GetBytes(channel);
                ret.Add(bytes[0]);
                numOfChannels++;
                channelsWithData++;
                // The length field is in bytes, ten per run; for example, three runs give 30.
                int length = times.Length* 10;
                var bytes2 = BitConverter.GetBytes(length);
                ret.AddRange(bytes2);
                for (int j = 0; j < parms.Length; j++)
                {
                    bytes = BitConverter.GetBytes(times[j]);
                    ret.AddRange(bytes);
                    bytes = BitConverter.GetBytes(parms[j]);
                    ret.AddRange(bytes);
                }
                // dummy the rest of the periods
                if (i + 1 == keys.Count)
                    break;
                // The next record stores the distance from this key minus one. Example: keys 3 and
                // 600 give 596, which is written as two 255 fillers (each 256 on) and a delta of 84.
                prevChannel = keys[i + 1] - keys[i] - 1;
            }
            // A leading ushort channel count is written only when some examined channel had
            // data. Otherwise one zero record with a two-byte channel and the first cycle count of
            // the lowest key is appended.
            if (!wasirregular)
            {
                // The header counts filler records too, while the out value counts only real
                // channels. For example, keys 3 and 600 that both have data give a header of 4 and
                // an out value of 2.
                var bytes = BitConverter.GetBytes(numOfChannels);
                actualNumberOfChannelsWithData = channelsWithData;
                ret.InsertRange(0, bytes);
            }
            else
            {
                ret.Add(0);
                ret.Add(0);
                var len = 10;
                var bytes = BitConverter.GetBytes(len);
                ret.AddRange(bytes);
                // The fallback record uses the lowest key's first run length as its cycle count,
                // paired with a zero value.
                var times = _Channels[keys[0]].Cycles;
                bytes = BitConverter.GetBytes(times[0]);
                ret.AddRange(bytes);
                var parms = new double[1];
                bytes = BitConverter.GetBytes(parms[0]);
                ret.AddRange(bytes);

            }
            return ret.ToArray();
        }

        public bool ChannelExists(int ChannelNumber)
        {
            return _Channels.ContainsKey(ChannelNumber);
        }

        /// <summary>
        /// Rejects a null channel or a channel number already present, then raises _MaxChannel if
        /// needed. The channel object is stored as given.
        /// </summary>
        public void AddChannel(int ChannelNumber, BinarySimpleParameterChannel Channel)
        {
            if (Channel == null)
            {
                throw new ArgumentNullException("Channel");
            }
            if (_Channels.ContainsKey(ChannelNumber))
            {
                throw new ArgumentException("Channel " + ChannelNumber + "Already exists");
            }
            this._Channels.Add(ChannelNumber, Channel);
            if (_MaxChannel<ChannelNumber)
            {
                _MaxChannel = ChannelNumber;
            }
        }

        /// <summary>
        /// Appends Signal's cycles after this signal's and returns a new signal, leaving both
        /// inputs unchanged. Signal must be a BinarySimpleParameterSignal, or the cast throws. A
        /// channel present on one side only is padded with a zero run as long as the other signal's
        /// NumberOfCycles: after the channel when it exists only here, before it when it exists
        /// only in Signal. Example: a channel only here with runs [10] and value 4, joined to a
        /// 20-cycle signal, becomes runs [10, 20] with values [4, 0].
        /// </summary>
        public override BinarySignal Join(BinarySignal Signal)
        {
            BinarySimpleParameterSignal PSig1 = this;
            BinarySimpleParameterSignal PSig2 = (BinarySimpleParameterSignal)Signal;
            BinarySimpleParameterSignal newSignal = new BinarySimpleParameterSignal();
            // handle the contaiting channels
            foreach (KeyValuePair<int, BinarySimpleParameterChannel> pair in _Channels)
            {
                if (PSig2._Channels.ContainsKey(pair.Key))
                {
                    // found
                    BinarySimpleParameterChannel chan1 = pair.Value;
                    BinarySimpleParameterChannel chan2 = PSig2._Channels[pair.Key];
                    newSignal._Channels.Add(pair.Key, chan1.Join(chan2));
                }
                else
                {
                    // need to add empty channel
                    BinarySimpleParameterChannel missingChan = pair.Value.Clone();
                    // If this channel ends in a zero value, the channel Join merges that run with
                    // the zero padding.
                    missingChan = missingChan.Join(new BinarySimpleParameterChannel(PSig2.NumberOfCycles));
                    newSignal._Channels.Add(pair.Key, missingChan);
                }

            }

            // handle not exists in Sig1
            foreach (KeyValuePair<int,BinarySimpleParameterChannel> pair in PSig2._Channels)
            {
                if (PSig1._Channels.ContainsKey(pair.Key))
                {
                    continue;
                }
                // Key not exists, add empty record
                BinarySimpleParameterChannel missingChan = new BinarySimpleParameterChannel(PSig1.NumberOfCycles);
                missingChan = missingChan.Join(pair.Value.Clone());
                newSignal._Channels.Add(pair.Key, missingChan);
            }
            // The summed cycle count is stored as UInt16, and the descriptor parameter is taken
            // from this signal, not from Signal.
            newSignal.NumberOfCycles = (UInt16)(PSig1.NumberOfCycles + PSig2.NumberOfCycles);
            newSignal.Paramater = PSig1.Paramater;
            // signal join
            return newSignal;
        }

        /// <summary>
        /// Packs the channels into a flat stream and stores it in _CompressedData behind a two-byte
        /// compression tag. The packing runs only when no buffer is held yet, so a signal built
        /// from bytes, or one already compressed, keeps its existing buffer. UnCompress with
        /// DiscardCompressedData clears that buffer so a later call can repack changed channels.
        /// DiscardData empties the channel map in either case, after which UnCompress is the way
        /// back.
        /// </summary>
        public override void Compress(bool DiscardData)
        {
            if (_CompressedData==null)
            {
                List<byte> OriginalData = new List<byte>();
                // These records differ from the ones GenerateOriginalData writes: the full
                // two-byte channel number, then the run count (not a byte length) as a four-byte
                // int, then ten bytes per run. Channels follow dictionary enumeration order, not
                // sorted order. For example, one channel with two runs takes 2 + 4 + 20 = 26
                // bytes.
                foreach (KeyValuePair<int, BinarySimpleParameterChannel> pair in _Channels)
                {
                    // For each Channel create
                    var Cycles = pair.Value.Cycles;
                    var Parameters = pair.Value.Values;
                    var Channel = (ushort)pair.Key;

                    byte[] CompressedChannel = BitConverter.GetBytes(Channel);
                    OriginalData.Add(CompressedChannel[0]);
                    OriginalData.Add(CompressedChannel[1]);

                    byte[] CompressedLength = BitConverter.GetBytes(Parameters.Length);
                    OriginalData.Add(CompressedLength[0]);
                    OriginalData.Add(CompressedLength[1]);
                    OriginalData.Add(CompressedLength[2]);
                    OriginalData.Add(CompressedLength[3]);
                    // Cycles must have at least as many entries as Values, because both are read
                    // at the same index.
                    for (int i = 0; i < Parameters.Length; i++)
                    {
                        byte[] CurrCycle = BitConverter.GetBytes(Cycles[i]);
                        byte[] CurrValue = BitConverter.GetBytes(Parameters[i]);
                        OriginalData.Add(CurrCycle[0]);
                        OriginalData.Add(CurrCycle[1]);
                        OriginalData.Add(CurrValue[0]);
                        OriginalData.Add(CurrValue[1]);
                        OriginalData.Add(CurrValue[2]);
                        OriginalData.Add(CurrValue[3]);
                        OriginalData.Add(CurrValue[4]);
                        OriginalData.Add(CurrValue[5]);
                        OriginalData.Add(CurrValue[6]);
                        OriginalData.Add(CurrValue[7]);
                    }
                }
                byte[] arrayB = OriginalData.ToArray();
                byte[] CompressedData=null;
                {
                    // The method is fixed to Zlib here. The other cases would give the same
                    // framing with a different tag, and UnCompress reads all of them.
                    CompressionType ct = CompressionType.Zlib;
                    {
                        {
                            {
                                switch (ct)
                                {
                                    case CompressionType.Uncompressed:
                                        {
                                            CompressedData = arrayB;
                                        }
                                        break;
                                    case CompressionType.Zlib:
                                        {
                                            CompressedData = ZLibWrapper.Compress(arrayB);
                                        }
                                        break;
                                    case CompressionType.LZOx:
                                        {
                                            CompressedData = LZOWrapper.Instance.Compress(arrayB, LZOWrapper.LZOCompressionAlgorithem.LZO1X);
                                        }
                                        break;
                                    case CompressionType.LZOz:
                                        {
                                            CompressedData = LZOWrapper.Instance.Compress(arrayB, LZOWrapper.LZOCompressionAlgorithem.LZO1Z);
                                        }
                                        break;
                                    default:
                                        throw new NotSupportedException("Compression method " + ct +" is not supported.");
                                }

                                //Add to result compression type (2 bytes)
                                byte[] ret = new byte[CompressedData.Length + 2];
                                // The enum value is written as a UInt16 in the machine's byte
                                // order, which UnCompress reads back with ToUInt16 at offset 0.
                                byte[] ctByte = BitConverter.GetBytes((UInt16)(int)ct);
                                // This will result with compressionType as the first two bytes.
                                ret[0] = ctByte[0];
                                ret[1] = ctByte[1];
                                Array.Copy(CompressedData, 0, ret, 2, CompressedData.Length);

                                _CompressedData= ret;
                            }
                        }
                    }
                }
            }
            // This runs even when packing was skipped, so the map is cleared whenever DiscardData
            // is true.
            if (DiscardData)
            {
                _Channels.Clear();
            }

        }

        /// <summary>
        /// Reverses Compress: reads the two-byte tag, decompresses the rest, then parses the
        /// channel records into the map. Nothing happens when no buffer is held. Decoded channels
        /// replace entries with the same number and are all tagged ParameterRange, while channels
        /// not in the buffer are kept. An unknown tag throws NotSupportedException.
        /// </summary>
        public override void UnCompress(bool DiscardCompressedData)
        {
            if (_CompressedData==null)
            {
                return;
            }
            CompressionType ct=(CompressionType)BitConverter.ToUInt16(_CompressedData, 0);
            byte[] DecopressedData = null;
            switch (ct)
            {
                case CompressionType.Uncompressed:
                    {
                        DecopressedData = new byte[_CompressedData.Length-2];
                        Array.Copy(_CompressedData, 2, DecopressedData, 0, DecopressedData.Length);
                    }
                    break;
                case CompressionType.Zlib:
                    {
                        // The Zlib wrapper gets the whole buffer with a start offset of 2 instead
                        // of a copied slice.
                        DecopressedData = ZLibWrapper.Uncompress(_CompressedData, 2);
                    }
                    break;
                case CompressionType.LZOx:
                    {
                        byte[] LZOData = new byte[_CompressedData.Length - 2];
                        Array.Copy(_CompressedData, 2, LZOData, 0, LZOData.Length);
                        DecopressedData = LZOWrapper.Instance.Decompress(
                            LZOData, LZOWrapper.LZODeCompressionAlgorithem.LZO1X,false);
                    }
                    break;
                case CompressionType.LZOz:
                    {
                        byte[] LZOData = new byte[_CompressedData.Length - 2];
                        Array.Copy(_CompressedData, 2, LZOData, 0, LZOData.Length);
                        DecopressedData = LZOWrapper.Instance.Decompress(
                            LZOData, LZOWrapper.LZODeCompressionAlgorithem.LZO1Z,false);
                    }
                    break;
                default:
                    throw new NotSupportedException("Compression type " + ct + " not supported");
            }
            int i = 0;
            while (i<DecopressedData.Length)
            {
                // Read Channel Number
                ushort Channel = BitConverter.ToUInt16(DecopressedData, i);
                i += 2;

                int Length = BitConverter.ToInt32(DecopressedData, i);
                i += 4;
                // Checks the run count against the bytes left, at ten bytes per run. Example: with
                // 25 bytes left, a count of 3 would need 30 and throws, while a count of 2 passes.
                if (Length < 0 || Length > (DecopressedData.Length - i) / 10)
                {
                    throw new InvalidDataException("Channel " + Channel + " length " + Length + " exceeds the remaining data.");
                }

                // decompress Bentch of Parameters and cycles
                double[] Values = new double[Length];
                ushort[] Cycles = new ushort[Length];
                for (int j = 0; j < Length; j++)
                {
                    Cycles[j] = BitConverter.ToUInt16(DecopressedData, i);
                    Values[j] = BitConverter.ToDouble(DecopressedData, i + 2);
                    i += 10;
                }
                // Assigning by key replaces any channel already stored under this number, so a
                // number that appears twice keeps its last record.
                _Channels[Channel] = new BinarySimpleParameterChannel(Cycles,Values, PQZIPEnumerations.SimpleParameterType.ParameterRange);

            }
            // Dropping the buffer lets a later Compress rebuild it from the channels.
            if (DiscardCompressedData)
            {
                _CompressedData = null;
            }
                

        }

        /// <summary>
        /// Copies a window of cycles from every channel into a new signal, sets the new signal's
        /// NumberOfCycles to the requested count and carries over the parameter. StartCycle +
        /// NumberOfCycles - 1 must not exceed the current count: with 100 cycles, start 95 and
        /// count 7 give 101 and throw. Each channel is cut through the channel Clone, so every
        /// result channel is tagged ParameterRange.
        /// </summary>
        public override BinarySignal Clone(int StartCycle, int NumberOfCycles)
        {
            if (StartCycle<0 || NumberOfCycles<0)
            {
                throw new ArgumentOutOfRangeException("StartCycle & NumberOfCycles can't be negative.");
            }
            if (StartCycle + NumberOfCycles - 1 > _NumberOfCycles)
            {
                throw new ArgumentOutOfRangeException("StartCycle + NumberOfCycles > NumberOfCycles.");
            }
            BinarySimpleParameterSignal newBinarySimpleParameter = new BinarySimpleParameterSignal();
            if (_Channels!=null)
            {
                foreach(KeyValuePair<int, BinarySimpleParameterChannel> pair in _Channels)
                {
                    BinarySimpleParameterChannel newChannel = pair.Value.Clone(StartCycle, NumberOfCycles);
                    newBinarySimpleParameter._Channels.Add(pair.Key, newChannel);
                }
            }
            newBinarySimpleParameter.NumberOfCycles = NumberOfCycles;
            newBinarySimpleParameter._Paramater = this.Paramater;
            return newBinarySimpleParameter;
        }

    }
}
