using FENROBEX.Data.Binary.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage
{
    /// <summary>
    /// Holds one HarmonicData per harmonic index and serializes them into the compressed harmonic
    /// form returned by GetRawData.
    /// </summary>
    public class ChannelHarmonicsAverageXYFormatedData : IFormatedData
    {
        /// <summary>
        /// Number of magnitude bits an encoded X or Y value may occupy before a shift factor is
        /// needed; each value is stored as an Int16.
        /// </summary>
        private const int AMLITUDE_SIZE = 15;
        /// <summary>
        /// Highest bit position GetFactorFromInt inspects; any magnitude above 0x1fffffff gets the
        /// largest factor, 15.
        /// </summary>
        private const int MAX_BIT_FOR_X_AND_Y = 29;
        private const int LEAST_13_BITS = 0b1111111111111;
        /// <summary>
        /// Largest run length that fits next to a 4-bit factor in a NewFactorWithAmplitude header
        /// (511).
        /// </summary>
        private const int LEAST_9_BITS = 0b111111111;

        private Dictionary<int, HarmonicData> _harmonics;

        private float? _multFacotr;
        private float? _dcOffset;
        private float? _multFacotrHighRange;
        private float? _dcOffsetHighRange;
        private float? _multFacotrVI;

        #region Constractors
        public ChannelHarmonicsAverageXYFormatedData()
        {
            _harmonics = new Dictionary<int, HarmonicData>();
        }

        /// <summary>
        /// Deep copy: every HarmonicData is cloned so later trims or unions do not change the
        /// source channel. Scaling factors are not copied.
        /// </summary>
        public ChannelHarmonicsAverageXYFormatedData(ChannelHarmonicsAverageXYFormatedData copyChannel)
        {
            _harmonics = new Dictionary<int, HarmonicData>(copyChannel._harmonics.Count);
            foreach (KeyValuePair<int, HarmonicData> harmonic in copyChannel._harmonics)
            {
                this.AddHarmonic(harmonic.Key, new HarmonicData(harmonic.Value));
            }
        }
        #endregion Constractors

        #region IFormatedData Implementation

        /// <summary>
        /// Cycles added to data each time new cycle added to avarage when all cycles in defined tolarance
        /// </summary>
        public float Tolerance { get; set; }
        /// <summary>
        /// The multiplication factor for converting the data to volts (maximum tolerance)
        /// </summary>
        public float? MultFactor
        {
            get
            {
                return _multFacotr;
            }
            set
            {
                _multFacotr = value;
            }
        }
        /// <summary>
        /// The direct current (DC) offset (maximum tolerance)
        /// </summary>
        public float? DCOffset
        {
            get
            {
                return _dcOffset;
            }
            set
            {
                _dcOffset = value;
            }
        }
        /// <summary>
        /// The high range multiplication factor for converting the data to volts (maximum tolerance)
        /// </summary>
        public float? MultFactorHighRange
        {
            get
            {
                return _multFacotrHighRange;
            }
            set
            {
                _multFacotrHighRange = value;
            }
        }
        /// <summary>
        /// The high range direct current (DC) offset (maximum tolerance)
        /// </summary>
        public float? DCOffsetHighRange
        {
            get
            {
                return _dcOffsetHighRange;
            }
            set
            {
                _dcOffsetHighRange = value;
            }
        }
        /// <summary>
        /// The multiplication factor for converting the data to Vault VI type (maximum tolerance)
        /// </summary>
        public float? MultFactorVI
        {
            get
            {
                return _multFacotrVI;
            }
            set
            {
                _multFacotrVI = value;
            }
        }

        /// <summary>
        /// High/low range mode is signalled only by the presence of a high-range multiplication
        /// factor.
        /// </summary>
        public bool IsHighLowRang
        {
            get
            {
                return _multFacotrHighRange.HasValue;
            }
        }
        /// <summary>
        /// Try to get harmonic data by given index
        /// </summary>
        /// <param name="Index">harmonic index</param>
        /// <param name="harmonicData">harmonic data</param>
        /// <returns>true if success</returns>
        public bool TryGetHarmonic(int Index, out HarmonicData harmonicData)
        {
            if (_harmonics.ContainsKey(Index))
            {
                harmonicData = _harmonics[Index];
                return true;
            }

            harmonicData = null;
            return false;
        }
        /// <summary>
        /// Get all indexes from harmonics
        /// </summary>
        /// <returns>harmonic indexes</returns>
        public List<int> GetHarmonicsIndexes()
        {
            return _harmonics.Keys.ToList();
        }

        /// <summary>
        /// add harmonic data to list
        /// </summary>
        /// <param name="index">harmonic index</param>
        /// <param name="harmonic">harmonic data</param>
        public void AddHarmonic(int index, HarmonicData harmonic)
        {
            this._harmonics.Add(index, harmonic);
        }
        /// <summary>
        /// Override of object class. 
        /// Compare harmonic list in channel.
        /// </summary>
        /// <param name="obj">ChannelHarmonicsAverageXYFormatedData</param>
        /// <returns>true if 2 elements are equal</returns>
        public override bool Equals(object obj)
        {
            ChannelHarmonicsAverageXYFormatedData channel = obj as ChannelHarmonicsAverageXYFormatedData;

            HarmonicData harmonic;
            foreach (int harmIndex in this._harmonics.Keys)
            {
                if (!channel.TryGetHarmonic(harmIndex, out harmonic))
                {
                    return false;
                }

                if (!this._harmonics[harmIndex].Equals(harmonic))
                {
                    return false;
                }
            }

            // Every harmonic of this channel matched, so the channels are equal when they hold
            // the same number of harmonics.
            return channel != null && this._harmonics.Count == channel._harmonics.Count;
        }

        public override int GetHashCode()
        {
            return this._harmonics.Count;
        }

        /// <summary>
        /// data to write to buffer.
        /// when we write data we compress AHCCD
        /// </summary>
        /// <returns></returns>
        public byte[] GetRawData()
        {
            List<byte> rawData = new List<byte>();
            // 255 marks that the full-width value follows, so it can never be a one-byte value
            // itself.
            byte sizeEscape = 255;
            if (_harmonics != null && _harmonics.Count > 0)
            {
                byte[] harmonicCount = BitConverter.GetBytes(_harmonics.Count);

                if (_harmonics.Count < 255)
                {
                    rawData.Add(harmonicCount[0]);
                }
                else
                {
                    rawData.Add(sizeEscape);
                    for (int i = 0; i < 4; i++)
                    {
                        rawData.Add(harmonicCount[i]);
                    }
                }

                ushort lastHarmonicIndex = 0;
                foreach (KeyValuePair<int, HarmonicData> harmonic in _harmonics.OrderBy(h => h.Key))
                {
                    #region Index Harmonic
                    // Indexes are stored as deltas in ascending key order, e.g. keys 1,
                    // 3, 5 are written as 1, 2, 2.
                    ushort harmonicIndex = (ushort)(harmonic.Key - lastHarmonicIndex);
                    byte[] harmonicIndexBytes = BitConverter.GetBytes(harmonicIndex);
                    if (harmonicIndex < 255)
                    {
                        rawData.Add(harmonicIndexBytes[0]);
                    }
                    else
                    {
                        rawData.Add(sizeEscape);
                        for (int i = 0; i < 2; i++)
                        {
                            rawData.Add(harmonicIndexBytes[i]);
                        }
                    }

                    lastHarmonicIndex = (ushort)harmonic.Key;

                    byte[] harmonicInBytes = GetHamonicInBytes(harmonic.Value);
                    byte[] harmonicSize = BitConverter.GetBytes(harmonicInBytes.Length);
                    if (harmonicInBytes.Length < 255)
                    {
                        rawData.Add(harmonicSize[0]);
                    }
                    else
                    {
                        rawData.Add(sizeEscape);
                        for (int i = 0; i < 4; i++)
                        {
                            rawData.Add(harmonicSize[i]);
                        }
                    }
                    rawData.AddRange(harmonicInBytes);
                    #endregion Index Harmonic
                }
            }
            return rawData.ToArray();
        }

        /// <summary>
        /// Trim the formated data without uncompress it
        /// </summary>
        /// <param name="startCycle"></param>
        /// <param name="endCycle"></param>
        public void TrimData(int startCycle, int endCycle)
        {
            foreach (HarmonicData hData in _harmonics.Values)
            {
                hData.TrimData(startCycle, endCycle);
            }
        }

        /// <summary>
        /// newData must be the same type. Harmonics missing from newData get zero-valued runs of
        /// numOfNewCycles. Harmonics new in newData get leading zero runs of numOfPrevCycles, so
        /// every harmonic covers the same total cycle count.
        /// </summary>
        public void UnionData(IFormatedData newData, uint numOfPrevCycles, uint numOfNewCycles)
        {
            ChannelHarmonicsAverageXYFormatedData formatedData = newData as ChannelHarmonicsAverageXYFormatedData;

            List<int> existsIndexes = formatedData.GetHarmonicsIndexes();
            foreach (KeyValuePair<int, HarmonicData> existsData in _harmonics)
            {
                if (!existsIndexes.Contains(existsData.Key))
                {
                    InsertZeroRuns(existsData.Value, existsData.Value.Cycles.Count, numOfNewCycles);
                }
            }

            foreach (KeyValuePair<int, HarmonicData> harmonic in formatedData._harmonics)
            {
                HarmonicData existsDataHarmonic;
                if (_harmonics.TryGetValue(harmonic.Key, out existsDataHarmonic))
                {
                    UnionHarmonicData(numOfPrevCycles, harmonic, existsDataHarmonic);
                }
                else
                {
                    HarmonicData harm = new HarmonicData();
                    InsertZeroRuns(harm, 0, numOfPrevCycles);

                    // Passing numOfPrevCycles offsets the factor indexes past the leading zero
                    // run, which has no factor entry of its own.
                    UnionHarmonicData(numOfPrevCycles, harmonic, harm);
                    this.AddHarmonic(harmonic.Key, harm);
                }
            }
        }

        public void PadEndDataWithZero(uint numOfNewCycles)
        {
            foreach (KeyValuePair<int, HarmonicData> existsData in _harmonics)
            {
                InsertZeroRuns(existsData.Value, existsData.Value.Cycles.Count, numOfNewCycles);
            }
        }

        /// <summary>
        /// Inserting at position 0 keeps Cycles, XParamsShort and YParamsShort aligned;
        /// CyclleFactorIndex is shifted by the inserted cycles.
        /// </summary>
        public void PadStartDataWithZero(uint numOfNewCycles)
        {
            foreach (KeyValuePair<int, HarmonicData> existsData in _harmonics)
            {
                InsertZeroRuns(existsData.Value, 0, numOfNewCycles);
                for (int i = 0; i < existsData.Value.CyclleFactorIndex.Count; i++)
                {
                    existsData.Value.CyclleFactorIndex[i] += (int)numOfNewCycles;
                }
            }
        }

        /// <summary>
        /// Inserts zero-valued runs covering numOfCycles at position index; counts above 65535
        /// are split into several runs.
        /// </summary>
        private static void InsertZeroRuns(HarmonicData harmonic, int index, uint numOfCycles)
        {
            do
            {
                ushort part = (ushort)Math.Min(numOfCycles, ushort.MaxValue);
                harmonic.Cycles.Insert(index, part);
                harmonic.XParamsShort.Insert(index, 0);
                harmonic.YParamsShort.Insert(index, 0);
                numOfCycles -= part;
            }
            while (numOfCycles > 0);
        }

        /// <summary>
        /// Appends the new runs after the existing ones. The new factor indexes are offset by
        /// numOfPrevCycles so they count from the start of the merged data; this mutates the
        /// incoming HarmonicData.
        /// </summary>
        private static void UnionHarmonicData(uint numOfPrevCycles, KeyValuePair<int, HarmonicData> harmonic,
                                                HarmonicData existsDataHarmonic)
        {
            existsDataHarmonic.Cycles.AddRange(harmonic.Value.Cycles);
            existsDataHarmonic.XParams.AddRange(harmonic.Value.XParams);
            existsDataHarmonic.XParamsShort.AddRange(harmonic.Value.XParamsShort);
            existsDataHarmonic.YParams.AddRange(harmonic.Value.YParams);
            existsDataHarmonic.YParamsShort.AddRange(harmonic.Value.YParamsShort);

            if (numOfPrevCycles > 0)
            {
                for (int i = 0; i < harmonic.Value.CyclleFactorIndex.Count; i++)
                {
                    harmonic.Value.CyclleFactorIndex[i] += (int)numOfPrevCycles;
                }
            }

            existsDataHarmonic.CyclleFactor.AddRange(harmonic.Value.CyclleFactor);
            existsDataHarmonic.CyclleFactorIndex.AddRange(harmonic.Value.CyclleFactorIndex);
        }

        /// <summary>
        /// Free the formated data.
        /// </summary>
        public void FreeData()
        {
            _harmonics = null;
        }
        #endregion  IFormatedData Implementation

        /// <summary>
        /// Per run: a 2-byte header holding the control bits and run length, then X and Y as Int16
        /// values shifted right by the factor. Short-only data is rebuilt to full ints first using
        /// the stored per-cycle factors.
        /// </summary>
        private byte[] GetHamonicInBytes(HarmonicData harmonic)
        {
            List<byte> bufferQueueByte = new List<byte>();
            ushort lastIterationFactor = 0;

            ushort newFactor = 0;
            ChannelControlBitsType channelControlBitsType;

            bool hasXAndYOnly = false;


            // Short-only input means the values are stored pre-shifted and must be expanded with
            // their factors via GetDataWithFactor.
            if(harmonic.XParams.Count == 0 && harmonic.XParamsShort.Count > 0)
            {
                hasXAndYOnly = true;
            }

            int startCycle = 0;
            for (int curCycle = 0; curCycle < harmonic.Cycles.Count; curCycle++)
            {
                int currentX, currentY;

                if(hasXAndYOnly)
                {
                    harmonic.GetDataWithFactor(curCycle, startCycle, out currentX, out currentY);
                }
                else
                {
                    currentX = harmonic.XParams[curCycle];
                    currentY = harmonic.YParams[curCycle];
                }

                ushort stoppingPointX;
                bool isNegativeX;
                ushort stoppingPointY;
                bool isNegativeY;

                GetFactorFromInt(currentX, AMLITUDE_SIZE, out stoppingPointX, out isNegativeX);
                // Y's search stops at a higher bit when X already needed a factor, so Y only
                // reports a factor larger than X's. The shared factor is then the maximum of the
                // two.
                GetFactorFromInt(currentY, (ushort)(AMLITUDE_SIZE + stoppingPointX), out stoppingPointY, out isNegativeY);

                newFactor = Math.Max(stoppingPointX, stoppingPointY);

                // The first run compares against 0, so a first factor of 0 is encoded as
                // SameFactor.
                channelControlBitsType = (ChannelControlBitsType)GetControlBitsFromFactors(newFactor, lastIterationFactor);

                switch (channelControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        byte[] cycleLen = BitConverter.GetBytes((ushort)(0x0000 | Math.Min((int)harmonic.Cycles[curCycle], LEAST_13_BITS)));
                        bufferQueueByte.Add(cycleLen[0]);
                        bufferQueueByte.Add(cycleLen[1]);
                        WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        WriteSameFactorRemainder(harmonic.Cycles[curCycle] - LEAST_13_BITS, currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        cycleLen = BitConverter.GetBytes((ushort)(0x2000 | Math.Min((int)harmonic.Cycles[curCycle], LEAST_13_BITS)));
                        bufferQueueByte.Add(cycleLen[0]);
                        bufferQueueByte.Add(cycleLen[1]);
                        WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        WriteSameFactorRemainder(harmonic.Cycles[curCycle] - LEAST_13_BITS, currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        cycleLen = BitConverter.GetBytes((ushort)(0x4000 | Math.Min((int)harmonic.Cycles[curCycle], LEAST_13_BITS)));
                        bufferQueueByte.Add(cycleLen[0]);
                        bufferQueueByte.Add(cycleLen[1]);
                        WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        WriteSameFactorRemainder(harmonic.Cycles[curCycle] - LEAST_13_BITS, currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        // A run longer than 511 cycles is split into a 511-cycle header and a
                        // SameFactor remainder with the same values. For example, 700 cycles
                        // becomes 511 + 189.
                        if (harmonic.Cycles[curCycle] <= LEAST_9_BITS)
                        {
                            uint controlBitsLenFactor = 0x6000;
                            ushort newFactorShifted = (ushort)(newFactor << 9);
                            cycleLen = BitConverter.GetBytes((ushort)(controlBitsLenFactor | newFactorShifted | harmonic.Cycles[curCycle]));
                            bufferQueueByte.Add(cycleLen[0]);
                            bufferQueueByte.Add(cycleLen[1]);
                            WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        }
                        else
                        {
                            uint controlBitsLenFactor = 0x6000;
                            ushort newFactorShifted = (ushort)(newFactor << 9);
                            byte[] partCycleLen = BitConverter.GetBytes((ushort)(controlBitsLenFactor | newFactorShifted | LEAST_9_BITS));
                            bufferQueueByte.Add(partCycleLen[0]);
                            bufferQueueByte.Add(partCycleLen[1]);
                            WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);

                            uint allZerosControlBits = 0x0000;
                            ushort curPartCycleLen = (ushort)(harmonic.Cycles[curCycle] - LEAST_9_BITS);
                            cycleLen = BitConverter.GetBytes((ushort)(allZerosControlBits | Math.Min((int)curPartCycleLen, LEAST_13_BITS)));
                            bufferQueueByte.Add(cycleLen[0]);
                            bufferQueueByte.Add(cycleLen[1]);
                            WritingData(currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                            WriteSameFactorRemainder(curPartCycleLen - LEAST_13_BITS, currentX, currentY, bufferQueueByte, newFactor, curCycle, isNegativeX, isNegativeY);
                        }
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        throw new NotImplementedException("Not implemented");

                    default:
                        throw new NotSupportedException("Unknown Channel Harmonic Average Component Control Bits Type");
                }
                // startCycle is the absolute cycle number that GetFactor matches against
                // CyclleFactorIndex.
                startCycle += harmonic.Cycles[curCycle];
                lastIterationFactor = newFactor;
            }

            // Resets the factor cursor so a later encode or read starts from the first factor
            // again.
            harmonic.initFactorIndex();
            return bufferQueueByte.ToArray();
        }

        private void WriteSameFactorRemainder(int remaining, int xData, int yData, List<byte> bufferQueueByte, ushort factor, int i, bool xSign, bool ySign)
        {
            while (remaining > 0)
            {
                int partLen = Math.Min(remaining, LEAST_13_BITS);
                byte[] partBytes = BitConverter.GetBytes((ushort)partLen);
                bufferQueueByte.Add(partBytes[0]);
                bufferQueueByte.Add(partBytes[1]);
                WritingData(xData, yData, bufferQueueByte, factor, i, xSign, ySign);
                remaining -= partLen;
            }
        }

        private void WritingData(int xData, int yData, List<byte> bufferQueueByte, ushort factor, int i, bool xSign, bool ySign)
        {
            byte[] xDataBytes = IntToByteArray(xSign, xData, factor);
            byte[] yDataBytes = IntToByteArray(ySign, yData, factor);
     
            bufferQueueByte.Add(xDataBytes[0]);
            bufferQueueByte.Add(xDataBytes[1]);
            bufferQueueByte.Add(yDataBytes[0]);
            bufferQueueByte.Add(yDataBytes[1]);
        }
        /// <summary>
        /// Negative values are shifted as magnitudes so they truncate toward zero, e.g. -5 &gt;&gt;
        /// 1 gives -2, not -3. Convert.ToInt16 throws if the result exceeds the Int16 range.
        /// </summary>
        private byte[] IntToByteArray(bool sign, int input, ushort factor)
        {
            int inputShifted;
            if (sign)
            {
                inputShifted = input * -1 >> factor;
                inputShifted *= -1;
            }
            else
            { 
                inputShifted = input >> factor;
            }

            return BitConverter.GetBytes(Convert.ToInt16(inputShifted));
        }
        /// <summary>
        /// A step of exactly ±1 is encoded in the control bits alone; any larger jump writes the
        /// factor explicitly.
        /// </summary>
        private ushort GetControlBitsFromFactors(ushort newFactor, ushort lastIterationFactor)
        {
            int diff = newFactor - lastIterationFactor;

            if (newFactor == lastIterationFactor) return (ushort)ChannelControlBitsType.SameFactor;

            if (diff == 1) return (ushort)ChannelControlBitsType.FactorIncreased;

            if (diff == -1) return (ushort)ChannelControlBitsType.FactorDecreased;

            return (ushort)ChannelControlBitsType.NewFactorWithAmplitude;
        }

        /// <summary>
        /// The factor is how far the magnitude extends above bit 14, e.g. a highest set bit of 17
        /// gives 3, so value &gt;&gt; 3 fits in 15 bits. The search stops at stoppingPoint, and the
        /// factor stays 0 if no bit is found.
        /// </summary>
        private void GetFactorFromInt(int input, ushort stoppingPoint, out ushort Factor, out bool sign)
        {
            if (input < 0)
            {
                sign = true;
                // int.MinValue stays negative after negation, so it falls through every test and
                // gets factor 0.
                input *= -1;
            }
            else
            {
                sign = false;
            }

            int currentPoint = MAX_BIT_FOR_X_AND_Y;
            bool isFactorFound = false;

            Factor = 0;
            for (; currentPoint >= stoppingPoint && !isFactorFound; currentPoint--)
            {

                switch (currentPoint)
                {
                    case 29:
                        if (input > 0x1fffffff)
                        {
                            Factor = 15;
                            isFactorFound = true;
                        }
                        break;
                    case 28:
                        if ((input & 0x10000000) > 0) //0b10000000000000000000000000000
                        {
                            Factor = 14;
                            isFactorFound = true;
                        }
                        break;
                    case 27:
                        if ((input & 0x08000000) > 0) //0b01000000000000000000000000000 
                        {
                            Factor = 13;
                            isFactorFound = true;
                        }
                        break;
                    case 26:
                        if ((input & 0x04000000) > 0) //0b00100000000000000000000000000
                        {
                            Factor = 12;
                            isFactorFound = true;
                        }
                        break;
                    case 25:
                        if ((input & 0x02000000) > 0) //0b00010000000000000000000000000
                        {
                            Factor = 11;
                            isFactorFound = true;
                        }
                        break;
                    case 24:
                        if ((input & 0x01000000) > 0) //0b00001000000000000000000000000
                        {
                            Factor = 10;
                            isFactorFound = true;
                        }
                        break;
                    case 23:
                        if ((input & 0x00800000) > 0) //0b00000100000000000000000000000
                        {
                            Factor = 9;
                            isFactorFound = true;
                        }
                        break;
                    case 22:
                        if ((input & 0x00400000) > 0) //0b00000010000000000000000000000   
                        {
                            Factor = 8;
                            isFactorFound = true;
                        }
                        break;
                    case 21:
                        if ((input & 0x00200000) > 0)
                        {
                            Factor = 7;
                            isFactorFound = true;
                        }
                        break;
                    case 20:
                        if ((input & 0x00100000) > 0)
                        {
                            Factor = 6;
                            isFactorFound = true;
                        }
                        break;
                    case 19:
                        if ((input & 0x00080000) > 0)
                        {
                            Factor = 5;
                            isFactorFound = true;
                        }
                        break;
                    case 18:
                        if ((input & 0x00040000) > 0)
                        {
                            Factor = 4;
                            isFactorFound = true;
                        }
                        break;
                    case 17:
                        if ((input & 0x00020000) > 0)
                        {
                            Factor = 3;
                            isFactorFound = true;
                        }
                        break;
                    case 16:
                        if ((input & 0x00010000) > 0)
                        {
                            Factor = 2;
                            isFactorFound = true;
                        }
                        break;
                    case 15:
                        if ((input & 0x00008000) > 0)
                        {
                            Factor = 1;
                            isFactorFound = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public long GetSizeInBytes()
        {
            long size = 0;
            foreach (HarmonicData harmonic in _harmonics.Values)
            {
                // This is an estimate and does not match the escape-coded byte layout produced by
                // GetRawData.
                size += 4; //index harmonic
                size += harmonic.GetSize();
            }
            size += 4; //number of harmonics
            return size;
        }
    }
}
