/*
 * Holds the settings of one measurement channel: topology, IDs, phase, nominal value, scaling
 * factors, offsets, phase shift and channel type. Every setting has a public setter. Identity
 * rests only on topology and channel ID, which Equals and GetHashCode use together.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Server.MathProcessor.Data
{
    public class  ConfigurationsOfChannel
    {
        TopologyEnum _topology;
        uint _channelID;
        double _nominal;
        uint _networkID;
        uint _feederID;
        PhaseMeasurementEnum _phase;
        float _multFactor;
        float _multFactorVI;
        float _mainPriFactor;
        float _mainSecFactor;
        float _auxPriFactor;
        float _auxSecFactor;
        float _dcOffset;
        float _phaseShift;
        float _manualDCOffset;
        ChannelTypeEnum _channelType;

        /// <summary>
        /// Sets only topology and channel ID; every other field keeps its default, which is zero
        /// for numbers and the zero value for enums.
        /// </summary>
        public ConfigurationsOfChannel(FENROBEX.Data.Configurations.Enums.TopologyEnum topology, uint channelID)
        {
            this._channelID = channelID;
            this._topology = topology;
        }

        /// <summary>
        /// The parameter order differs from the field order: dcOffset comes before multFactorVI,
        /// followed by phaseShift, manualDCOffset and channelType. Callers passing arguments by
        /// position must follow this signature.
        /// </summary>
        public ConfigurationsOfChannel(TopologyEnum topology, uint channelID, uint networkID, uint feederID, PhaseMeasurementEnum phase, double nominal, float multFactor, float mainPriFactor, float mainSecFactor, float auxPriFactor, float auxSecFactor, float dcOffset, float multFactorVI, float phaseShift,float manualDCOffset,ChannelTypeEnum channelType)
        {
         


            this._channelID = channelID;
            this._topology = topology;
            this._networkID = networkID;
            this._feederID = feederID;
            this._nominal = nominal;
            this._phase = phase;
            this._multFactor = multFactor;
            this._multFactorVI = multFactorVI;
            this._dcOffset = dcOffset;
            this._mainPriFactor = mainPriFactor;
            this._mainSecFactor = mainSecFactor;
            this._auxPriFactor = auxPriFactor;
            this._auxSecFactor = auxSecFactor;
            this._phaseShift = phaseShift;
            this._manualDCOffset = manualDCOffset;
            this._channelType = channelType;
        }

        public uint NetworkID { get { return _networkID; } set { _networkID = value; } }
        public uint FeederID { get { return _feederID; } set { _feederID = value; } }
        public PhaseMeasurementEnum Phase { get { return _phase; }set { _phase = value; } }

        public ChannelTypeEnum ChannelType { get { return _channelType; } set { _channelType = value; } }

        public double Nominal { get { return _nominal; } set { _nominal = value; } }
        public float MultFactor { get { return _multFactor; } set { _multFactor = value; } }
        public float MultFactorVI { get { return _multFactorVI; } set { _multFactorVI = value; } }

        public float AuxSecFactor { get { return _auxSecFactor; } set { _auxSecFactor = value; } }
        public float MainPriFactor { get { return _mainPriFactor; } set { _mainPriFactor = value; } }
        public float MainSecFactor { get { return _mainSecFactor; } set { _mainSecFactor = value; } }
        public float AuxPriFactor { get { return _auxPriFactor; } set { _auxPriFactor = value; } }

        /// <summary>
        /// Topology and ChannelID feed Equals and GetHashCode, so changing either while the object
        /// sits in a hashed collection leaves it under its old hash, where lookups no longer find
        /// it.
        /// </summary>
        public TopologyEnum Topology { get { return _topology; } set { _topology = value; } }
        public uint ChannelID { get { return _channelID; } set { _channelID = value; } }

        public float DCOffset { get { return _dcOffset; } set { _dcOffset = value; } }

        public float PhaseShift { get { return _phaseShift; } set { _phaseShift = value; } }

        public float ManualDCOffset { get { return _manualDCOffset; } set { _manualDCOffset = value; } }

        /// <summary>
        /// Two instances are equal when topology and channel ID match, whatever their factors or
        /// offsets; for example, the same topology with channel 3 and nominals 230 and 400 compares
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConfigurationsOfChannel other = obj as ConfigurationsOfChannel;

            if (other == null)
            {
                return false;
            }

            if (!_topology.Equals(other._topology))
            {
                return false;
            }

            if (!_channelID.Equals(other.ChannelID))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return _topology.GetHashCode() ^ _channelID.GetHashCode();
        }

        /// <summary>
        /// Returns a fixed total built from sizeof terms, not from the field values: 1 + 4 + 8 + 4
        /// + 1 + 7 × 4 = 46 bytes.
        /// </summary>
        public long GetSizeInBytes()
        {
            return sizeof(byte) +
            sizeof(uint) +
            sizeof(double) +
             sizeof(uint) +
            sizeof(byte) +
            sizeof(float) +
            sizeof(float) +
            sizeof(float) +
            sizeof(float) +
            sizeof(float) +
            sizeof(float) +
            sizeof(float);

        }
    }
}
