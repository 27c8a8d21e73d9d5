using System;
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Exceptions;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels
{
    /// <summary>
    /// Common base for channel types. It holds the optional calibration and tolerance values that
    /// the extended header writes, plus the raw encoded Data.
    /// </summary>
    public abstract class ChannelDataBase
    {
        public bool IsChannelSynchronizer { get; private set; }

        public float? ToleranceAmp { get; private set; }

        public float? TolerancePhase { get; private set; }

        public float? MultFactor { get; set; }

        public float? DcOffset { get; set; }

        public float? MultFactorHighRange { get; set; }

        public float? DcOffsetHighRange { get; set; }

        public float? MultFactorVI { get; set; }

        public uint? SyncronizationChannelNummber { get; private set; }

        public byte[] Data { get; set; }
         
        /// <summary>
        /// The checks use "is", so a subclass of one of these types maps to its base type's enum
        /// value.
        /// </summary>
        public ChannelPQZTypeEnum GetChannelDataType()
        {
            if (this is ChannelHarmonicsAverage)
                return ChannelPQZTypeEnum.ElectricalHarmonicsXY;

            if (this is ChannelDigital)
                return ChannelPQZTypeEnum.Digital;

            if (this is ChannelSimpleAnalogue16)
                return ChannelPQZTypeEnum.SimpleAnalogue16;

            if (this is ChannelSimpleAnalogue32)
                return ChannelPQZTypeEnum.SimpleAnalogue32;


            throw new PQZInvalidFormatException("Unknown Channel type", 0);
        }

        public ChannelDataBase(bool isChannelSynchronizer = false, float? toleranceAmp = null, float? tolerancePhase = null,
             uint? syncronizationChannelNummber = null, float? multFactor = null, float? dcOffset = null, float? multFactorVI = null,
            float? multFactorHighRange = null, float? dcOffsetHighRange = null)
        {
            this.IsChannelSynchronizer = isChannelSynchronizer;

            this.SyncronizationChannelNummber = syncronizationChannelNummber;

            this.ToleranceAmp = toleranceAmp;

            this.TolerancePhase = tolerancePhase;

            this.MultFactor = multFactor;

            this.DcOffset = dcOffset;

            this.MultFactorVI = multFactorVI;

            this.MultFactorHighRange = multFactorHighRange;

            this.DcOffsetHighRange = dcOffsetHighRange;
        }

        public abstract bool TryGetNumberOfCycles(out int numOfCycles);

        public abstract IFormatedData GetFormatedData();

        public abstract ChannelDataBase Clone();

        /// <summary>
        /// The serialized form is the header bytes followed by Data unchanged. A null Data gives
        /// the header only.
        /// </summary>
        public virtual byte[] GetRawData()
        {
            List<byte> Ret = new List<byte>();
             
            byte[] Header = GetChannelHeaderRawData();

            if (Header != null)
                Ret.AddRange(Header);

            if (Data != null)
                Ret.AddRange(Data);
             
            return Ret.ToArray();
        }

        /// <summary>
        /// The first byte is the channel type in its low bits. Bit 4 marks the synchronizer and bit
        /// 7 means an extension byte follows.
        /// </summary>
        public virtual byte[] GetChannelHeaderRawData()
        {
            bool HeaderEX = false;
            
            byte Header = Convert.ToByte(0);
      
            Header = Convert.ToByte(GetChannelDataType());

            if (IsChannelSynchronizer)
                Header = (byte)(Header | (1 << 4));

            // Any non-null optional value turns on the extension. All values null gives a one-byte
            // header.
            if (ToleranceAmp != null || TolerancePhase != null || SyncronizationChannelNummber != null || MultFactor != null || DcOffset != null
                || MultFactorVI != null || MultFactorHighRange != null || DcOffsetHighRange != null)
            {
                HeaderEX = true;
                Header = (byte)(Header | (1 << 7));
            }
            

            // Each bit of the extension byte marks one value that is present. The values follow in
            // bit order, so a reader has to consume them in the same order.
            byte HeaderEX1 = Convert.ToByte(0);

            List<byte> HederExData = new List<byte>();

            if (HeaderEX)
            {
                if (ToleranceAmp != null)
                {
                    HeaderEX1 |= (byte)(1 << 0);
                    // BitConverter uses the machine's byte order, so this byte layout assumes a
                    // little-endian host on both the writing and the reading side.
                    HederExData.AddRange(BitConverter.GetBytes(ToleranceAmp.Value));//Tolerance Data
                }

                if (TolerancePhase != null)
                {
                    HeaderEX1 |= (byte)(1 << 1);
                    HederExData.AddRange(BitConverter.GetBytes(TolerancePhase.Value));//Tolerance Data
                }

                if (SyncronizationChannelNummber != null)
                {
                    HeaderEX1 |= (byte)(1 << 2);
                    HederExData.AddRange(BitConverter.GetBytes(SyncronizationChannelNummber.Value));//Channel Number
                }

                if (MultFactor != null)
                {
                    HeaderEX1 |= (byte)(1 << 3);
                    HederExData.AddRange(BitConverter.GetBytes(MultFactor.Value));//Mult Factor
                }

                if (DcOffset != null)
                {
                    HeaderEX1 |= (byte)(1 << 4);
                    HederExData.AddRange(BitConverter.GetBytes(DcOffset.Value));//DC Offset
                }

                if (MultFactorVI != null)
                {
                    HeaderEX1 |= (byte)(1 << 5);
                    HederExData.AddRange(BitConverter.GetBytes(MultFactorVI.Value));//Mult Factor VI
                }

                if (MultFactorHighRange != null)
                {
                    HeaderEX1 |= (byte)(1 << 6);
                    HederExData.AddRange(BitConverter.GetBytes(MultFactorHighRange.Value));//Mult Factor High Range
                }

                if (DcOffsetHighRange != null)
                {
                    HeaderEX1 |= (byte)(1 << 7);
                    HederExData.AddRange(BitConverter.GetBytes(DcOffsetHighRange.Value));//DC Offset High Range
                }
            }

            List<byte> Ret = new List<byte>();

            Ret.Add(Header);

            if (HeaderEX)
            {
                Ret.Add(HeaderEX1);
                Ret.AddRange(HederExData);
            }


            return Ret.ToArray();
        }

        /// <summary>
        /// This counts the type byte, the extension flag byte when present, every optional value
        /// and Data, so it matches GetRawData().Length. Example: with MultFactor only, the header
        /// is 6 bytes.
        /// </summary>
        public virtual long GetSizeInBytes()
        {
            long sizeInBytes = 0;

            //Type
            sizeInBytes += 1;

            if (ToleranceAmp != null || TolerancePhase != null || SyncronizationChannelNummber != null || MultFactor != null || DcOffset != null
                || MultFactorVI != null || MultFactorHighRange != null || DcOffsetHighRange != null)
                sizeInBytes += 1;

            if (ToleranceAmp != null)
                sizeInBytes += sizeof(float);

            if (TolerancePhase != null)
                sizeInBytes += sizeof(float);

            if (MultFactor != null)
                sizeInBytes += sizeof(float);

            if (DcOffset != null)
                sizeInBytes += sizeof(float);

            if (MultFactorVI != null)
                sizeInBytes += sizeof(float);

            if (MultFactorHighRange != null)
                sizeInBytes += sizeof(float);

            if (DcOffsetHighRange != null)
                sizeInBytes += sizeof(float);

            if (SyncronizationChannelNummber != null)
                sizeInBytes += sizeof(uint);

            if (Data != null)
                sizeInBytes += Data.Length;

            return sizeInBytes;
        }
    }
}
