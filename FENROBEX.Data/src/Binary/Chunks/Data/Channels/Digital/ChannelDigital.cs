using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.Digital
{
    /// <summary>
    /// Digital data is a sequence of blocks, each with a little-endian ushort header whose top 2
    /// bits give the type. A mixed block's header is the cycle count itself, followed by 16 value
    /// bytes; all-ones and all-zeros blocks store the count in the low 14 bits and carry no value
    /// bytes.
    /// </summary>
    public class ChannelDigital : ChannelDataBase
    {
        private static readonly byte[] ZEROS_ARRAY = new Byte[16];
        private static readonly byte[] ONES_ARRAY = new Byte[16] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        private enum ChannelDigitalControlBitsType : UInt16
        {
            NotAllOnesAndNotAllZeros = 0,
            AllOnes = 1,
            AllZeroes = 2,
            Reserved = 3,
        }

        #region Constructors

        public ChannelDigital(bool isChannelSynchronizer = false, float? toleranceAmp = null,
                              float? tolerancePhase = null, uint? syncronizationChannelNummber = null, float? multFactor = null, float? dcOffset = null) :
                                base(isChannelSynchronizer, toleranceAmp, tolerancePhase, syncronizationChannelNummber, multFactor, dcOffset, null,null, null)
        {
        }

        #endregion Constructors
        #region Public Methods

        /// <summary>
        /// Returns the cycles after the first CyclesInPart, and puts the first CyclesInPart cycles
        /// in PartialChannel. A straddling block is split into two headers. If the total cycles do
        /// not exceed CyclesInPart, both channels are left without data.
        /// </summary>
        public ChannelDataBase SplitChannel(int CyclesInPart, out ChannelDataBase PartialChannel)
        {
            ChannelDigital ch = new ChannelDigital(this.IsChannelSynchronizer, this.ToleranceAmp, this.TolerancePhase, this.SyncronizationChannelNummber,
                                                    this.MultFactor, this.DcOffset);

            PartialChannel = new ChannelDigital(this.IsChannelSynchronizer, this.ToleranceAmp, this.TolerancePhase, this.SyncronizationChannelNummber,
                                                this.MultFactor, this.DcOffset);

            if (this.Data == null || this.Data.Length == 0)
                return ch;

            int cyclesCounter = 0;
            ushort newBufferCycleCount, oldBufferCycleCount;
            ushort newCycleCount = 0, oldCycleCount = 0;
            int cycCountToAdd = 0;
            int bytesToAdd = 0;
            byte[] newBuffer = null, oldBuffer = null;
            for (int i = 0; i < this.Data.Length;)
            {
                oldBufferCycleCount = BitConverter.ToUInt16(this.Data, i);
                ChannelDigitalControlBitsType type = (ChannelDigitalControlBitsType)(oldBufferCycleCount >> 14);
                switch (type)
                {
                    case ChannelDigitalControlBitsType.NotAllOnesAndNotAllZeros:
                        {
                            oldCycleCount = oldBufferCycleCount;

                            cyclesCounter += oldCycleCount;
                            cycCountToAdd = 16;
                            bytesToAdd = 18;  // 16byte Value + 2Byte of cycCountToAdd
                            i += bytesToAdd;
                        }
                        break;

                    case ChannelDigitalControlBitsType.AllOnes:
                    case ChannelDigitalControlBitsType.AllZeroes:
                        {
                            oldCycleCount = (ushort)(oldBufferCycleCount & 0x3FFF);

                            cyclesCounter += oldCycleCount;
                            cycCountToAdd = 0;
                            bytesToAdd = 2; //Value is zero or ones so no need to add it.
                            i += bytesToAdd;
                        }
                        break;
    
                    default:
                        throw new NotSupportedException("Unknown Channel Digital Control Bits Type");
                }

                // Strictly greater: a block ending exactly on the boundary does not split, and the
                // loop moves on to the next block.
                if (cyclesCounter > CyclesInPart)
                {
                    int cycleDiff = cyclesCounter - CyclesInPart;
                    i -= bytesToAdd;

                    newBufferCycleCount = (ushort)(oldCycleCount - cycleDiff);
                    newCycleCount = (ushort)cycleDiff;
                    // When the boundary falls on a block start, the head part simply copies the
                    // bytes before it and no zero-length block is written.
                    if (newBufferCycleCount == 0)
                    {
                        byte[] tmp = new byte[i];
                        Array.Copy(Data, tmp, i);
                        newBuffer = tmp;
                    }
                    else
                    {
                        ushort newBufferValue = (ushort)((ushort)type << 14 | newBufferCycleCount);
                        newBuffer = new byte[i + 2 + cycCountToAdd];
                        Array.Copy(Data, newBuffer, i);

                        Array.Copy(BitConverter.GetBytes(newBufferValue), 0, newBuffer, i, 2);
                        Array.Copy(Data, i + 2, newBuffer, i + 2, cycCountToAdd);
                    }

                    byte[] header = BitConverter.GetBytes((ushort)((ushort)type << 14 | newCycleCount));
                    oldBuffer = new byte[Data.Length - i];
                    Array.Copy(header, oldBuffer, 2);
                    Array.Copy(Data, i + 2, oldBuffer, 2, Data.Length - (i + 2));
                    PartialChannel.Data = newBuffer;
                    ch.Data = oldBuffer;

                    break;
                }
            }

            return ch;
        }       

        public override bool TryGetNumberOfCycles(out int numOfCycles)
        {
            numOfCycles = 0;
            if (this.Data == null)
                return false;

            ushort cycleBuffer;
            int cur = 0;

            while (cur < this.Data.Length)
            {
                cycleBuffer = BitConverter.ToUInt16(this.Data, cur);
                ChannelDigitalControlBitsType type = (ChannelDigitalControlBitsType)(cycleBuffer >> 14);
                switch (type)
                {
                    case ChannelDigitalControlBitsType.NotAllOnesAndNotAllZeros:
                        numOfCycles += cycleBuffer;
                        cur += 18;
                        break;

                    case ChannelDigitalControlBitsType.AllOnes:
                        numOfCycles += (cycleBuffer & 0x3FFF);
                        cur += 2;
                        break;
                    
                    case ChannelDigitalControlBitsType.AllZeroes:
                        numOfCycles += (cycleBuffer & 0x3FFF);
                        cur += 2;
                        break;
                    default:
                        throw new NotSupportedException("Unknown Channel Digital Control Bits Type");
                }
            }

            return true;
        }

        public override IFormatedData GetFormatedData()
        {
            ChannelDigitalFormatedData formatedData = new ChannelDigitalFormatedData();
            formatedData.MultFactor = this.MultFactor;
            formatedData.DCOffset = this.DcOffset;

            if (this.Data == null || this.Data.Length == 0)
                return formatedData;

            ChannelDigitalControlBitsType type;
            ushort cycleBuffer, cycleCount;
            byte[] value;

            int cur = 0;
            while (cur < this.Data.Length)
            {
                cycleBuffer = BitConverter.ToUInt16(this.Data, cur);
                type = (ChannelDigitalControlBitsType)(cycleBuffer >> 14);

                switch (type)
                {
                    case ChannelDigitalControlBitsType.NotAllOnesAndNotAllZeros:
                        cycleCount = cycleBuffer;
                        value = new byte[16];
                        Array.Copy(Data, cur + 2, value, 0, 16);
                        cur += 18;
                        break;

                    case ChannelDigitalControlBitsType.AllOnes:
                        cycleCount = (ushort)(cycleBuffer & 0x3FFF);
                        // A copy is made so callers cannot modify the shared constant arrays.
                        value = new List<byte>(ONES_ARRAY).ToArray();
                        cur += 2;
                        break;

                    case ChannelDigitalControlBitsType.AllZeroes:
                        cycleCount = (ushort)(cycleBuffer & 0x3FFF);
                        value = new List<byte>(ZEROS_ARRAY).ToArray();
                        cur += 2;
                        break;

                    default:
                        throw new NotSupportedException("Unknown Channel Digital Control Bits Type");
                }

                formatedData.Cycles.Add(cycleCount);
                formatedData.Data.Add(value);
            }

            return formatedData;
        }

        public override ChannelDataBase Clone()
        {
            ChannelDigital cDig = new ChannelDigital(this.IsChannelSynchronizer, this.ToleranceAmp,
                                this.TolerancePhase, this.SyncronizationChannelNummber, this.MultFactor, this.DcOffset);
            
            if (this.Data != null)
                cDig.Data = this.Data.Clone() as byte[];

            return cDig;
        }

        #endregion Public Methods
    }
}
