using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue
{
    /// <summary>
    /// Decoded form of a 16-bit analogue channel. Cycles[i] is a run length and Amplitude[i] is the
    /// value held for that run, so both lists must always have the same length.
    /// </summary>
    public class ChannelSimpleAnalogue16FormatedData : IFormatedData
    {
        private float? _multFacotr = null;
        private float? _multFacotrVI = null;
        private float? _dcOffset = null;

        public float Tolerance { get; set; }
        public List<UInt16> Cycles { get; private set; }
        public List<Int16> Amplitude { get; private set; }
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

        /// <summary>
        /// This is also the byte count of an Int16, which is what AddCycleAndAmplitude writes per
        /// amplitude.
        /// </summary>
        private readonly int NUM_OF_BYTES_IN_USHORT = 2;

        public ChannelSimpleAnalogue16FormatedData()
        {
            Cycles = new List<UInt16>();
            Amplitude = new List<Int16>();
        }

        public override bool Equals(object obj)
        {
            ChannelSimpleAnalogue16FormatedData data = obj as ChannelSimpleAnalogue16FormatedData;
            if (data == null)
            {
                return false;
            }
            // Two distinct instances with equal tolerance and equal lists compare equal.
            return this.Tolerance == data.Tolerance &&
                this.Cycles.SequenceEqual(data.Cycles) &&
                this.Amplitude.SequenceEqual(data.Amplitude);
        }

        public override int GetHashCode()
        {
            // Uses only the list lengths, so equal contents give equal hashes.
            return Tolerance.GetHashCode() + Cycles.Count + Amplitude.Count;
        }

        /// <summary>
        /// Writes each run as two bytes of cycle count followed by two bytes of amplitude, in the
        /// platform's byte order. An empty Cycles list yields an empty array.
        /// </summary>
        public byte[] GetRawData()
        {
            List<byte> data = new List<byte>();

            if (this.Cycles.Count() > 0)
            {
                for (int i = 0; i < this.Cycles.Count; i++)
                {
                    // Runs of 0x1FFE or less go out as one entry. Longer runs are split so that
                    // each count fits below the top three bits of a 16-bit control word.
                    if (this.Cycles[i] < 0x1FFF)
                    {
                        AddCycleAndAmplitude(Amplitude[i], this.Cycles[i], data);
                    }
                    else
                    {
                        List<UInt16> cycleParts = new List<UInt16>();
                        UInt16 numOfCyclesLeft = this.Cycles[i];
                        // Example: 20000 cycles becomes parts 8190, 8190 and 3620, each repeating
                        // the same amplitude.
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
        /// Keeps cycles startCycle..endCycle inclusive, counted from zero across all runs. Expects
        /// non-empty data and 0 &lt;= startCycle &lt;= endCycle &lt; GetNumberOfCycles().
        /// </summary>
        public void TrimData(int startCycle, int endCycle)
        {
            List<UInt16> outputCycles = new List<UInt16>(this.Cycles);
            List<Int16> outputAmplitudes = new List<Int16>(this.Amplitude);

            int cycleIndex = 0;
            UInt16 backCounter = 1;
            UInt16 newCycle = this.Cycles[0];
            int numberOfCyclesToRemove = 0;

            // Walks forward one cycle at a time. newCycle counts down the part of the current run
            // that remains, and whole runs that are consumed are dropped.
            for (int i = 0; i < startCycle; i++)
            {
                if (this.Cycles[cycleIndex] > backCounter)
                {
                    backCounter++;
                    newCycle--;
                }
                else
                {
                    numberOfCyclesToRemove++;
                    cycleIndex++;
                    backCounter = 1;
                    newCycle = this.Cycles[cycleIndex];
                }
            }

            if (numberOfCyclesToRemove > 0)
            {
                outputCycles.RemoveRange(0, numberOfCyclesToRemove);
                outputAmplitudes.RemoveRange(0, numberOfCyclesToRemove);
            }
            outputCycles[0] = newCycle;

            cycleIndex = outputCycles.Count() - 1;
            backCounter = outputCycles[outputCycles.Count() - 1];
            numberOfCyclesToRemove = 0;

            // numOfCyclesToKeep is taken from the untrimmed lists, because Cycles is only replaced
            // at the end of the method.
            int numOfCyclesToKeep = GetNumberOfCycles() - startCycle;
            endCycle = endCycle - startCycle;
            // Walks back from the last cycle. backCounter ends as the kept length of the last
            // surviving run.
            for (int i = numOfCyclesToKeep - 1; i > endCycle; i--)
            {
                if (backCounter == 1)
                {
                    numberOfCyclesToRemove++;
                    cycleIndex--;
                    backCounter = outputCycles[cycleIndex];
                }
                else
                {
                    backCounter--;
                }
            }

            if (numberOfCyclesToRemove > 0)
            {
                outputCycles.RemoveRange(outputCycles.Count() - numberOfCyclesToRemove, numberOfCyclesToRemove);
                outputAmplitudes.RemoveRange(outputAmplitudes.Count() - numberOfCyclesToRemove, numberOfCyclesToRemove);
            }
            // If a single run remains, this write replaces the newCycle value set above.
            outputCycles[outputCycles.Count() - 1] = backCounter;

            this.Cycles = outputCycles;
            this.Amplitude = outputAmplitudes;
        }

        /// <summary>
        /// Appends newData's runs unchanged. The cycle-count arguments are not used, and newData
        /// must be of this type.
        /// </summary>
        public void UnionData(IFormatedData newData, UInt32 numOfPrevCycles, UInt32 numOfNewCycles)
        {
            ChannelSimpleAnalogue16FormatedData data = newData as ChannelSimpleAnalogue16FormatedData;
            this.Cycles.AddRange(data.Cycles);
            this.Amplitude.AddRange(data.Amplitude);
        }

        public void PadEndDataWithZero(UInt32 numOfNewCycles)
        {
            // Counts above 65535 are split into several zero runs.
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

        /// <summary>
        /// The cycle word is written as raw bytes, so any control bits in it come only from the
        /// count's value.
        /// </summary>
        private void AddCycleAndAmplitude(Int16 amplitude, UInt16 cyclePart, List<byte> data)
        {
            byte[] cycleBytes = BitConverter.GetBytes(cyclePart);

            data.Add(cycleBytes[0]);
            data.Add(cycleBytes[1]);

            byte[] amplitudeBytes = BitConverter.GetBytes(amplitude);

            for (int j = 0; j < NUM_OF_BYTES_IN_USHORT; j++)
            {
                data.Add(amplitudeBytes[j]);
            }
        }

        public long GetSizeInBytes()
        {
            // 2 bytes per cycle entry plus 2 per amplitude plus a fixed 4. Example: 3 runs gives
            // 3*2 + 3*2 + 4 = 16.
            return 0 + Cycles.Count * 2 + Amplitude.Count * 2 + 4;
        }

        /// <summary>
        /// After this call every member that touches the lists throws NullReferenceException.
        /// </summary>
        public void FreeData()
        {
            Cycles = null;
            Amplitude = null;
        }
    }
}
