using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Client.Investigation.Utils
{
    /// <summary>
    /// Groups channel parameters that differ only in their quantity: same group, calculation base, channel and
    /// harmonic. Equal field by field, so it can key a dictionary.
    /// </summary>
    public sealed class PQDIFCHannelCollectionKey : IEquatable<PQDIFCHannelCollectionKey>
    {
        public PQDIFCHannelCollectionKey(string groupName, CalculationBase calculationBase, uint channelNumber, int? harmonicNum)
        {
            this.GroupName = groupName;
            this.CalculationBase = calculationBase;
            this.ChannelNumber = channelNumber;
            this.HarmonicNum = harmonicNum;
        }

        public string GroupName { get; private set; }
        public CalculationBase CalculationBase { get; private set; }
        public uint ChannelNumber { get; private set; }
        public int? HarmonicNum { get; private set; }

        public bool Equals(PQDIFCHannelCollectionKey other)
        {
            return other != null && this.GroupName == other.GroupName && this.CalculationBase == other.CalculationBase
                && this.ChannelNumber == other.ChannelNumber && this.HarmonicNum == other.HarmonicNum;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as PQDIFCHannelCollectionKey);
        }

        public override int GetHashCode()
        {
            return Tuple.Create(this.GroupName, this.CalculationBase, this.ChannelNumber, this.HarmonicNum).GetHashCode();
        }
    }

    /// <summary>
    /// Groups network/feeder parameters that differ only in their quantity: same group, calculation base, phase
    /// and harmonic. Equal field by field, so it can key a dictionary.
    /// </summary>
    public sealed class PQDIFNetFeederCollectionKey : IEquatable<PQDIFNetFeederCollectionKey>
    {
        public PQDIFNetFeederCollectionKey(string groupName, CalculationBase calculationBase, PhaseMeasurementEnum phase, int? harmonicNum)
        {
            this.GroupName = groupName;
            this.CalculationBase = calculationBase;
            this.Phase = phase;
            this.HarmonicNum = harmonicNum;
        }

        public string GroupName { get; private set; }
        public CalculationBase CalculationBase { get; private set; }
        public PhaseMeasurementEnum Phase { get; private set; }
        public int? HarmonicNum { get; private set; }

        public bool Equals(PQDIFNetFeederCollectionKey other)
        {
            return other != null && this.GroupName == other.GroupName && this.CalculationBase == other.CalculationBase
                && this.Phase == other.Phase && this.HarmonicNum == other.HarmonicNum;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as PQDIFNetFeederCollectionKey);
        }

        public override int GetHashCode()
        {
            return Tuple.Create(this.GroupName, this.CalculationBase, this.Phase, this.HarmonicNum).GetHashCode();
        }
    }
}
