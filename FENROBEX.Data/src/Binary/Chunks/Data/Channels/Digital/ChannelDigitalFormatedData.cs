/*
 * Holds a digital channel as run-length pairs: Cycles[i] counts how many cycles the byte pattern
 * Data[i] covers. The two lists must stay the same length because GetRawData and TrimData index
 * them together. GetRawData packs each pair into a 16-bit header whose two high bits mark an
 * all-zero or all-one pattern, and it appends the pattern bytes only for mixed runs. TrimData,
 * UnionData and the two padding methods edit the runs, padding with 128-byte zero patterns in runs
 * of at most 16383 cycles. FreeData drops both lists, after which nothing that reads them can be
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.Digital
{
    public class ChannelDigitalFormatedData : IFormatedData
    {
        private const int AMLITUDE_SIZE = 15;
        private const int MAX_BIT_FOR_INT = 29;
        /// <summary>
        /// 16383 is 0x3FFF, the largest count that leaves header bits 14 and 15 free for the flags
        /// GetRawData sets.
        /// </summary>
        private const int MAX_NUM_OF_CYCLES_ALLOWED = 16383;

        private float? _multFacotr;
        private float? _multFacotrVI;
        private float? _dcOffset;

        public List<ushort> Cycles { get; private set; }
       
        public List<byte[]> Data { get; private set; }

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

        public ChannelDigitalFormatedData()
        {
            Cycles = new List<ushort>();
            Data = new List<byte[]>();
        }

        /// <summary>
        /// Stores the given list references without copying them; cycles[i] must describe data[i].
        /// </summary>
        public ChannelDigitalFormatedData(List<ushort> cycles, List<byte[]> data)
        {
            Cycles = cycles;
            Data = data;
        }

        public override bool Equals(object obj)
        {
            ChannelDigitalFormatedData casted = obj as ChannelDigitalFormatedData;
            if (casted == null)
            {
                return false;
            }
            // The Count check is needed because Zip stops at the shorter list, so extra trailing
            // patterns would otherwise go unnoticed.
            return (Cycles.SequenceEqual(casted.Cycles) && Data.Count == casted.Data.Count && Data.Zip(casted.Data, (a, b) => a.SequenceEqual(b)).All(x => x));
        }

        public override int GetHashCode()
        {
            // Equal objects have equal list lengths, so this stays consistent with Equals, though
            // many unequal objects share a hash.
            return Cycles.Count + Data.Count;
        }

        /// <summary>
        /// Create from List of (cycles,data) representation of the compressed digital data.
        /// 1. From every pair (cycles,data)
        /// 2. If the data is unified - take the LSB bit of one of the bytes, and put it in the control bits of the cycles.
        /// 3. If the data isn't unified - get the control bits with 00.
        /// Result: List of ushort and control bits
        /// </summary>
        public byte[] GetRawData()
        {
            List<byte> resultData = new List<byte>();

            // Data is indexed in step with Cycles, so it needs at least as many entries.
            for (int i = 0; i < Cycles.Count; i++)
            {
                ushort cycle = Cycles[i];
                
                // Checked before any flag is added, so a count reaching bit 14 or 15 is rejected
                // instead of being mistaken for a flag.
                if (cycle > MAX_NUM_OF_CYCLES_ALLOWED)
                {
                    throw new ArgumentException("Number of cycles cannot be greater than 16383");
                }

                // Example: 10 cycles of all-0xFF bytes give header 0x400A and no pattern bytes,
                // all-zero bytes give 0x800A, and a mixed 128-byte pattern gives 0x000A followed
                // by its 128 bytes.
                ControlBitsForDigitalData checkResult = CheckDigitalDataForUniformity(Data[i]);

                if(checkResult.Equals(ControlBitsForDigitalData.AllOnes))
                {
                    cycle |= 0x4000;
                    cycle &= 0x7FFF;
                }
                else if (checkResult.Equals(ControlBitsForDigitalData.AllZeroes))
                {
                    cycle |= 0x8000;
                    cycle &= 0xBFFF;
                }

                // BitConverter writes the header in the machine's byte order, low byte first on
                // little-endian hosts.
                AddCycleToRawDataResult(resultData, cycle);

                if (checkResult.Equals(ControlBitsForDigitalData.NotUnified))
                {
                    AddDataOfCycleToRawDataResult(resultData, Data[i]);
                }
            }

            return resultData.ToArray();
        }

        /// <summary>
        /// Trim the digital data from the cycles received
        /// </summary>
        /// <param name="startCycle">flooring cycle, inclusive</param>
        /// <param name="endCycle">ceiling cycle, inclusive</param>
        public void TrimData(int startCycle, int endCycle)
        {
            // Works on copies and assigns them only at the end, because the end pass still sums
            // the untouched this.Cycles through GetNumberOfCycles, and an index exception midway
            // leaves the object unchanged.
            List<ushort> resultCycles = new List<ushort>(this.Cycles);
            List<byte[]> resultData = new List<byte[]>(this.Data);

            int i = 0;
            // 1-based position inside the current run; once it equals the run's count, the next
            // drop removes the whole run.
            ushort realCountedCycle = 1;  // starting from 1
            // Cycles left in the first surviving run; written back to resultCycles[0] after the
            // loop.
            ushort numOfCyclesOfCompressData = resultCycles[0];
            int numOfCyclesToRemoveFromStart = 0;
            

            // Each pass drops one cycle from the front; startCycle must stay below the total, or i
            // runs past the last run and the list indexer throws. Example: Cycles [10] with
            // startCycle 2 leaves [8].
            for (int j = 0; j < startCycle; j++)
            {
                // Times that trim the cycle number to the exact startCycle
                if (resultCycles[i] > realCountedCycle)
                {
                    realCountedCycle++;
                    numOfCyclesOfCompressData--;
                }
                else
                {
                    // The current run is used up, so it is removed whole and counting restarts on
                    // the next run. Example: Cycles [3,5] with startCycle 3 removes the first run
                    // and keeps [5].
                    numOfCyclesToRemoveFromStart++;
                    i++;
                    realCountedCycle = 1;
                    numOfCyclesOfCompressData = resultCycles[i];
                }
            }
            if (numOfCyclesToRemoveFromStart > 0)
            {
                resultCycles.RemoveRange(0, numOfCyclesToRemoveFromStart);
                resultData.RemoveRange(0, numOfCyclesToRemoveFromStart);
            }
            // The pattern of a partly cut run is kept whole and only its count changes, so a
            // pattern stands for each cycle of its run.
            resultCycles[0] = numOfCyclesOfCompressData;



            i = resultCycles.Count - 1;
            realCountedCycle = resultCycles[resultCycles.Count - 1];
            int numOfCyclesToRemoveFromEnd = 0;
            // Cycles left after the front cut, taken from the original this.Cycles total.
            int numOfCycles = this.GetNumberOfCycles() - startCycle;
            endCycle = endCycle - startCycle;
            // Drops cycles from the back until the last kept index is the rebased endCycle; an
            // endCycle at or past the last cycle drops nothing. Continuing the example, [8] with
            // endCycle 5 rebased to 3 counts 8 down to 4, keeping cycles 2 to 5.
            for (int j = (numOfCycles - 1); j > endCycle; j--)
            {
                // Times that trim the cycle number to the exact endCycle
                if (realCountedCycle == 1)
                {
                    numOfCyclesToRemoveFromEnd++;
                    i--;
                    realCountedCycle = resultCycles[i];
                }
                else
                {
                    realCountedCycle--;
                }
            }
            if (numOfCyclesToRemoveFromEnd > 0)
            {
                resultCycles.RemoveRange(resultCycles.Count - numOfCyclesToRemoveFromEnd, numOfCyclesToRemoveFromEnd);
                resultData.RemoveRange(resultData.Count - numOfCyclesToRemoveFromEnd, numOfCyclesToRemoveFromEnd);
            }
            resultCycles[resultCycles.Count - 1] = realCountedCycle;



            this.Cycles = resultCycles;
            this.Data = resultData;
        }

        public void UnionData(IFormatedData newData, uint numOfPrevCycles, uint numOfNewCycles)
        {
            // newData must be a ChannelDigitalFormatedData, since anything else makes casted null
            // and the next line throws; its runs are appended after these, sharing the same byte
            // arrays.
            ChannelDigitalFormatedData casted = newData as ChannelDigitalFormatedData;
            Cycles.AddRange(casted.Cycles);
            Data.AddRange(casted.Data);
        }

        /// <summary>
        /// Appends runs of 128 zero bytes covering the given count; counts above 16383 are split
        /// into several runs.
        /// </summary>
        public void PadEndDataWithZero(uint numOfNewCycles)
        {
            // Example: 20000 appends runs of 16383 and 3617 cycles; a count of 0 still appends a
            // run of 0 cycles.
            while (numOfNewCycles > MAX_NUM_OF_CYCLES_ALLOWED)
            {
                Cycles.Add(MAX_NUM_OF_CYCLES_ALLOWED);
                // A zero pattern packs to a header with bit 15 set and no pattern bytes in
                // GetRawData.
                Data.Add(new byte[128]);
                numOfNewCycles -= MAX_NUM_OF_CYCLES_ALLOWED;
            }
            Cycles.Add((ushort)numOfNewCycles);
            byte[] newData = new byte[128];
            Data.Add(newData);
        }

        public void PadStartDataWithZero(uint numOfNewCycles)
        {
            List<byte[]> newChunks = new List<byte[]>();
            // Each full run is inserted at index 0 and the remainder goes in last, so 20000 gives
            // counts [3617, 16383, old runs]. The zero arrays are all alike, so prepending them as
            // one block keeps Data aligned with Cycles.
            while (numOfNewCycles > MAX_NUM_OF_CYCLES_ALLOWED)
            {
                Cycles.Insert(0, MAX_NUM_OF_CYCLES_ALLOWED);
                newChunks.Add(new byte[128]);
                numOfNewCycles -= MAX_NUM_OF_CYCLES_ALLOWED;
            }
            Cycles.Insert(0, (ushort)numOfNewCycles);
            byte[] newData = new byte[128];
            newChunks.Add(newData);
            newChunks.AddRange(this.Data);
            this.Data = newChunks;
        }

        /// <summary>
        /// return the number of cycles represented in this fromated data
        /// </summary>
        public int GetNumberOfCycles()
        {
            int numberOfCycles = 0;
            foreach (ushort cycleData in Cycles)
            {
                numberOfCycles += cycleData;
            }
            return numberOfCycles;
        }

        private ControlBitsForDigitalData CheckDigitalDataForUniformity(byte[] inputArray)
        {
            // An empty pattern has no bit to test, so it is rejected here rather than read out of
            // range at inputArray[0].
            if (inputArray.Length == 0)
            {
                throw new ArgumentException("inputArray must have some values");
            }

            ControlBitsForDigitalData resultString = ControlBitsForDigitalData.NotUnified;

            // Because all numbers are created the same, the only exit for failure is by exit on the first byte
            if ((byte)(inputArray[0] & 0x01) == 0)
            {
                resultString = CheckArrayToUniformity(inputArray, 0);
            }
            else
            {
                resultString = CheckArrayToUniformity(inputArray, 1);
            }

            return resultString;
        }

        private ControlBitsForDigitalData CheckArrayToUniformity(byte[] inputArray, byte signToCheckUniformity)
        {
            // Walks all eight bits of every byte, lowest first, and stops at the first mismatch;
            // for example, {0xFF, 0xFE} fails on bit 0 of the second byte.
            for (int i = 0; i < inputArray.Length; i++)
            {
                byte byteValue = inputArray[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((byte)(byteValue & 0x01) != signToCheckUniformity)
                    {
                        return ControlBitsForDigitalData.NotUnified;
                    }
                    byteValue >>= 1;
                }
            }

            if(signToCheckUniformity == 0)
            {
                return ControlBitsForDigitalData.AllZeroes;
            }
            return ControlBitsForDigitalData.AllOnes;
        }

        private void AddCycleToRawDataResult(List<byte> resultData, ushort cycle)
        {
            byte[] cycleDataBytes = BitConverter.GetBytes(cycle);
            resultData.Add(cycleDataBytes[0]);
            resultData.Add(cycleDataBytes[1]);
        }

        private void AddDataOfCycleToRawDataResult(List<byte> resultData, byte[] dataToInsert)
        {
            for (int i = 0; i < dataToInsert.Length; i++)
            {
                resultData.Add(dataToInsert[i]);
            }
        }

        public long GetSizeInBytes()
        {
            long length = 0;
            // Counts two header bytes per run plus each pattern's full length. Uniform runs are
            // counted with their bytes even though GetRawData writes only their header, so this
            // can exceed the packed size.
            length += (Cycles.Count * 2);

            for (int i = 0; i < Data.Count; i++)
            {
                length += Data[i].Length;
            }

            return length;
        }

        public void FreeData()
        {
            // Members that read Cycles or Data throw a NullReferenceException after this.
            Cycles = null;
            Data = null;
        }
    }
}
