/*
 * Holds the channel, feeder, units and naming settings that describe one parameter, and copies
 * part of them through Clone.
 */
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.CommonUI.Data
{
    public class ParameterDescriptor : ICloneable
    {

        /// <summary>
        /// Series custom name that is displayed as series custom name in legend
        /// </summary>
        public string RelativeSeriesCustomLegendName { get; set; } = string.Empty;

        /// <summary>
        /// Cumulative series custom name that is displayed as series custom name in legend
        /// </summary>
        public string CumulativeSeriesCustomLegendName { get; set; } = string.Empty;

        /// <summary>
        /// Sets the channel, units and feeder fields explicitly, giving Feeder 0 and null for the
        /// rest.
        /// </summary>
        public ParameterDescriptor()
        {
            this.Channel = null;
            this.ChannelType = null;
            this.ChannelName = null;
            this.CustomUnits = null;
            this.Feeder = 0;
            this.FeederName = null;
        }

        /// <summary>
        /// Copies the channel, units and feeder fields only. CustomName, TimePercentLimit and the
        /// two legend names keep their initial values in the copy. CustomUnits is shared by
        /// reference.
        /// </summary>
        protected ParameterDescriptor(ParameterDescriptor other)
        {
            this.Channel = other.Channel;
            this.ChannelType = other.ChannelType;
            this.ChannelName = other.ChannelName;
            this.CustomUnits = other.CustomUnits;
            this.Feeder = other.Feeder;
            this.FeederName = other.FeederName;
        }

        public uint? Channel { get; set; }
        public ChannelTypeEnum? ChannelType { get; set; }
        public string ChannelName { get; set; }
        public UnitBase CustomUnits { get; set; }
        public uint Feeder { get; set; }
        public string FeederName { get; set; }
        public string CustomName { get; set; }
        public float? TimePercentLimit { get; set; }

        /// <summary>
        /// Always returns a plain ParameterDescriptor, even when called on a derived instance,
        /// because it news up this type directly.
        /// </summary>
        public object Clone()
        {
            return new ParameterDescriptor(this);
        }
    }
}
