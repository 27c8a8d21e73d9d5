using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue
{
    /// <summary>
    /// Decoded form of a 32-bit analogue channel. The runs in Cycles are paired by index with the
    /// Int32 values in Amplitude.
    /// </summary>
    public class ChannelSimpleAnalogue32FormatedData : IFormatedData
    {
        private float? _multFacotr = null;
        private float? _multFacotrVI = null;
        private float? _dcOffset = null;

        public float Tolerance { get; set; }
        public List<UInt16> Cycles { get; private set; }
        public List<int> Amplitude { get; private set; }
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

        private readonly int NUMBER_OF_BYTES_IN_UINT = 4;

        public ChannelSimpleAnalogue32FormatedData()
        {
            Cycles = new List<UInt16>();
            Amplitude = new List<int>();
        }

        /// <summary>
        /// Keeps the caller's lists without copying, so later edits through either reference are
        /// shared.
        /// </summary>
        public ChannelSimpleAnalogue32FormatedData(List<ushort> cycles, List<int> amplitude)
        {
            this.Cycles = cycles;
            this.Amplitude = amplitude;
        }

        public override bool Equals(object obj)
        {
            ChannelSimpleAnalogue32FormatedData data = obj as ChannelSimpleAnalogue32FormatedData;
            if (data == null)
            {
                return false;
            }
            return this.Tolerance == data.Tolerance &&
                this.Cycles.SequenceEqual(data.Cycles) &&
                this.Amplitude.SequenceEqual(data.Amplitude);
        }

        public override int GetHashCode()
        {
            return Tolerance.GetHashCode() + Cycles.Count + Amplitude.Count;
        }

        /// <summary>
        /// Each entry is two bytes of cycle count and four of amplitude. Runs of 0x1FFF or more are
        /// split into parts of at most 0x1FFE, all sharing the same amplitude.
        /// </summary>
        public byte[] GetRawData()
        {
            List<byte> data = new List<byte>();

            if (this.Cycles.Count() > 0)
            {
                for (int i = 0; i < this.Cycles.Count; i++)
                {
                    if (this.Cycles[i] < 0x1FFF)
                    {

                        AddCycleAndAmplitude(Amplitude[i], this.Cycles[i], data);
                    }
                    else
                    {
                        List<UInt16> cycleParts = new List<UInt16>();
                        UInt16 numOfCyclesLeft = this.Cycles[i];
                        while (numOfCyclesLeft > 0x1FFE)
                        {
                            cycleParts.Add(0x1FFE);
                            numOfCyclesLeft = (UInt16)(numOfCyclesLeft - 0x1FFE);
                        }
                        cycleParts.Add(numOfCyclesLeft);
                        foreach (UInt16 cyclePart in cycleParts)
                        {
                            AddCycleAndAmplitude(Amplitude[i], cyclePart, data);
                        }
                    }
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Keeps the zero-based cycles from startCycleIndex through endCycleIndex inclusive.
        /// Indexes beyond the total cycle count go out of range.
        /// </summary>
        public void TrimData(int startCycleIndex, int endCycleIndex)
        {
            List<UInt16> outputCycles = new List<UInt16>(this.Cycles);
            List<int> outputAmplitudes = new List<int>(this.Amplitude);
            UInt16 newCycle = outputCycles[0];
            int cycleIndex = -1;
            int currentTime = 0;

            cycleIndex = -1;
            int times = startCycleIndex + 1;
            // Finds the run that holds startCycleIndex. Afterwards currentTime is the cumulative
            // count up to the end of that run.
            while (currentTime < times)
            {
                cycleIndex++;
                currentTime += this.Cycles[cycleIndex];
            }

            if (cycleIndex != -1)
            {
                // Example: runs [5, 10] with start 7 give currentTime 15, so 15 - 7 = 8 cycles
                // stay in the second run.
                newCycle = (UInt16)(currentTime - startCycleIndex);
                if (cycleIndex > 0)
                {
                    outputCycles.RemoveRange(0, cycleIndex);
                    outputAmplitudes.RemoveRange(0, cycleIndex);
                }
            }
            outputCycles[0] = newCycle;

            endCycleIndex = endCycleIndex - startCycleIndex;
            times = endCycleIndex + 1;
            currentTime = 0;
            cycleIndex = 0;

            // Works on the already trimmed list, so the end is measured relative to the new start.
            while (currentTime < times)
            {
                currentTime += outputCycles[cycleIndex];
                cycleIndex++;
            }
            cycleIndex--;

            // Shortens the last kept run by the overshoot past times. Example: runs [8], end 3,
            // times 4 gives 8 - (8 - 4) = 4.
            newCycle = (UInt16)(outputCycles[cycleIndex] - (currentTime - times));

            outputCycles.RemoveRange(cycleIndex + 1, outputCycles.Count - cycleIndex - 1);
            outputAmplitudes.RemoveRange(cycleIndex + 1, outputAmplitudes.Count - cycleIndex - 1);

            outputCycles[outputCycles.Count - 1] = newCycle;

            this.Cycles = outputCycles;
            this.Amplitude = outputAmplitudes;
        }

        /// <summary>
        /// Plain append with no factor or tolerance reconciliation. The cycle-count arguments are
        /// ignored.
        /// </summary>
        public void UnionData(IFormatedData newData, UInt32 numOfPrevCycles, UInt32 numOfNewCycles)
        {
            ChannelSimpleAnalogue32FormatedData data = newData as ChannelSimpleAnalogue32FormatedData;
            this.Cycles.AddRange(data.Cycles);
            this.Amplitude.AddRange(data.Amplitude);
        }

        public void PadEndDataWithZero(UInt32 numOfNewCycles)
        {
            while (numOfNewCycles > UInt16.MaxValue)
            {
                this.Cycles.Add(UInt16.MaxValue);
                this.Amplitude.Add(0);
                numOfNewCycles -= UInt16.MaxValue;
            }
            this.Cycles.Add((UInt16)numOfNewCycles);
            this.Amplitude.Add(0);
        }

        public void PadStartDataWithZero(UInt32 numOfNewCycles)
        {
            while (numOfNewCycles > UInt16.MaxValue)
            {
                this.Cycles.Insert(0, UInt16.MaxValue);
                this.Amplitude.Insert(0, 0);
                numOfNewCycles -= UInt16.MaxValue;
            }
            this.Cycles.Insert(0, (UInt16)numOfNewCycles);
            this.Amplitude.Insert(0, 0);
        }

        public int GetNumberOfCycles()
        {
            int numOfCycles = 0;
            foreach (UInt16 aCycle in Cycles)
            {
                numOfCycles += aCycle;
            }

            return numOfCycles;
        }

        public long GetSizeInBytes()
        {
            // 2 bytes per cycle entry, 4 per amplitude, plus a fixed 4. Example: 2 runs gives 4 +
            // 8 + 4 = 16.
            return 0 + Cycles.Count * 2 + Amplitude.Count * 4 + 4;
        }

        public void FreeData()
        {
            Cycles = null;
            Amplitude = null;
        }

        /// <summary>
        /// Writes 2 bytes of count and 4 bytes of amplitude, in BitConverter's platform byte order.
        /// </summary>
        private void AddCycleAndAmplitude(int amplitude, ushort cyclePart, List<byte> data)
        {
            byte[] cycleBytes = BitConverter.GetBytes(cyclePart);

            data.Add(cycleBytes[0]);
            data.Add(cycleBytes[1]);

            byte[] amplitudeBytes = BitConverter.GetBytes(amplitude);

            for (int j = 0; j < NUMBER_OF_BYTES_IN_UINT; j++)
            {
                data.Add(amplitudeBytes[j]);
            }
        }
    }
}
