using FENROBEX.Data.Binary.Enums;
using System;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage
{
    /// <summary>
    /// Harmonics channel. Data is the compressed form that
    /// ChannelHarmonicsAverageXYFormatedData.GetRawData writes: the harmonic count, then per
    /// harmonic its index (as a step from the previous one) and byte size, each one byte or 255
    /// and the full value; then the harmonic's runs, each a 16-bit control word (top three bits
    /// the type, the rest the cycle count and, for a new factor, the factor in bits 9-12)
    /// followed by X and Y as Int16 values to shift left by the running factor.
    /// </summary>
    public class ChannelHarmonicsAverage : ChannelDataBase
    {
        private const byte SIZE_ESCAPE = 255;

        public ChannelHarmonicsAverage(bool isChannelSynchronizer = false, float? toleranceAmp = null, float? tolerancePhase = null,
            uint? syncronizationChannelNummber = null, float? multFactor = null, float? dcOffset = null,
            float? multFactorHighRange = null, float? dcOffsetHighRange = null) :
            base(isChannelSynchronizer, toleranceAmp, tolerancePhase, syncronizationChannelNummber, multFactor, dcOffset, null, multFactorHighRange, dcOffsetHighRange)
        {
        }

        /// <summary>
        /// Returns the cycles after the first CyclesInPart and puts the first CyclesInPart cycles
        /// in PartialChannel. If the total cycles do not exceed CyclesInPart, both channels are
        /// left without data, as the other channel types do.
        /// </summary>
        public ChannelDataBase SplitChannel(int CyclesInPart, out ChannelDataBase PartialChannel)
        {
            ChannelHarmonicsAverage ch1 = NewEmptyCopy();
            ChannelHarmonicsAverage partial = NewEmptyCopy();
            PartialChannel = partial;

            int numOfCycles;
            if (!TryGetNumberOfCycles(out numOfCycles) || numOfCycles <= CyclesInPart)
            {
                return ch1;
            }

            ChannelHarmonicsAverageXYFormatedData formatedData = (ChannelHarmonicsAverageXYFormatedData)GetFormatedData();

            ChannelHarmonicsAverageXYFormatedData head = new ChannelHarmonicsAverageXYFormatedData(formatedData);
            head.TrimData(0, CyclesInPart - 1);
            partial.Data = head.GetRawData();

            ChannelHarmonicsAverageXYFormatedData tail = new ChannelHarmonicsAverageXYFormatedData(formatedData);
            tail.TrimData(CyclesInPart, numOfCycles - 1);
            ch1.Data = tail.GetRawData();

            return ch1;
        }

        /// <summary>
        /// The cycle count of the first harmonic (every harmonic covers the same cycles). False
        /// only when Data is null.
        /// </summary>
        public override bool TryGetNumberOfCycles(out int numOfCycles)
        {
            numOfCycles = 0;
            if (this.Data == null)
            {
                return false;
            }

            ChannelHarmonicsAverageXYFormatedData formatedData = (ChannelHarmonicsAverageXYFormatedData)GetFormatedData();
            foreach (int index in formatedData.GetHarmonicsIndexes())
            {
                HarmonicData harmonic;
                formatedData.TryGetHarmonic(index, out harmonic);
                numOfCycles = harmonic.GetNumberOfCycles();
                break;
            }
            return true;
        }

        /// <summary>
        /// Decodes Data into one HarmonicData per harmonic: run lengths in Cycles, the stored X and
        /// Y in XParamsShort and YParamsShort, and each change of factor in CyclleFactor at the
        /// cycle where it starts (CyclleFactorIndex).
        /// </summary>
        public override IFormatedData GetFormatedData()
        {
            ChannelHarmonicsAverageXYFormatedData formatedData = new ChannelHarmonicsAverageXYFormatedData();
            formatedData.Tolerance = ToleranceAmp != null ? (float)ToleranceAmp : 0;
            formatedData.MultFactor = MultFactor;
            formatedData.DCOffset = DcOffset;
            formatedData.MultFactorHighRange = MultFactorHighRange;
            formatedData.DCOffsetHighRange = DcOffsetHighRange;
            formatedData.MultFactorVI = MultFactorVI;

            if (this.Data == null || this.Data.Length == 0)
            {
                return formatedData;
            }

            int position = 0;
            int numOfHarmonics = ReadSize(ref position, sizeof(int));
            int harmonicIndex = 0;
            for (int h = 0; h < numOfHarmonics; h++)
            {
                harmonicIndex += ReadSize(ref position, sizeof(ushort));
                int harmonicSize = ReadSize(ref position, sizeof(int));
                formatedData.AddHarmonic(harmonicIndex, ReadHarmonic(position, harmonicSize));
                position += harmonicSize;
            }

            return formatedData;
        }

        public override ChannelDataBase Clone()
        {
            ChannelHarmonicsAverage newChannel = NewEmptyCopy();
            if (this.Data != null)
            {
                newChannel.Data = (byte[])this.Data.Clone();
            }

            return newChannel;
        }

        private ChannelHarmonicsAverage NewEmptyCopy()
        {
            ChannelHarmonicsAverage channel = new ChannelHarmonicsAverage(IsChannelSynchronizer, ToleranceAmp, TolerancePhase, SyncronizationChannelNummber,
                MultFactor, DcOffset, MultFactorHighRange, DcOffsetHighRange);
            channel.MultFactorVI = MultFactorVI;
            return channel;
        }

        /// <summary>
        /// One byte, or the escape byte 255 followed by the value in fullSize bytes.
        /// </summary>
        private int ReadSize(ref int position, int fullSize)
        {
            byte size = this.Data[position++];
            if (size != SIZE_ESCAPE)
            {
                return size;
            }

            int value = fullSize == sizeof(ushort) ? BitConverter.ToUInt16(this.Data, position) : BitConverter.ToInt32(this.Data, position);
            position += fullSize;
            return value;
        }

        private HarmonicData ReadHarmonic(int position, int size)
        {
            HarmonicData harmonic = new HarmonicData();
            ushort factor = 0;
            int cycle = 0;

            for (int i = position; i < position + size; i += 6)
            {
                UInt16 componentControlBytes = BitConverter.ToUInt16(this.Data, i);
                ChannelControlBitsType componentControlBitsType = (ChannelControlBitsType)(componentControlBytes >> 13);
                ushort newFactor = factor;
                ushort cycles;
                switch (componentControlBitsType)
                {
                    case ChannelControlBitsType.SameFactor:
                        cycles = (ushort)(componentControlBytes & 0x1FFF);
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        newFactor++;
                        cycles = (ushort)(componentControlBytes & 0x1FFF);
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        newFactor--;
                        cycles = (ushort)(componentControlBytes & 0x1FFF);
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        newFactor = (ushort)((componentControlBytes & 0x1E00) >> 9);
                        cycles = (ushort)(componentControlBytes & 0x1FF);
                        break;
                    default:
                        throw new NotSupportedException("Unknown Channel Harmonic Average Component Control Bits Type");
                }

                if (newFactor != factor)
                {
                    harmonic.CyclleFactorIndex.Add(cycle);
                    harmonic.CyclleFactor.Add(newFactor);
                    factor = newFactor;
                }

                harmonic.Cycles.Add(cycles);
                harmonic.XParamsShort.Add(BitConverter.ToInt16(this.Data, i + 2));
                harmonic.YParamsShort.Add(BitConverter.ToInt16(this.Data, i + 4));
                cycle += cycles;
            }

            return harmonic;
        }
    }
}
