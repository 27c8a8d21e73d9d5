/*
 * Holds one channel's decoded description as public fields, filled in by whoever parses the
 * channel data.
 */
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Data.Binary.Chunks.Info.Channels
{
    public class ChannelInfo
    {
        public String Name;
        public ChannelPQZTypeEnum Type;
        public UInt32 PhyID;
        public TagConfigEnum Tag;
        public double Nominal;
        public float MultiplyFactor;
        public int HarmonicsNumber;
        public Byte[] NetID;
        public Byte[] LoadID;
        public float MainRatioPrimary;
        public float MainRatioSecondary;
        /// <summary>
        /// Only the name, type and tag get starting values; numbers stay zero and both byte arrays
        /// stay null.
        /// </summary>
        public ChannelInfo()
        {
            Name = String.Empty;
            Type = ChannelPQZTypeEnum.NotSet;
            Tag = TagConfigEnum.NotSet;
        }
    }

}
