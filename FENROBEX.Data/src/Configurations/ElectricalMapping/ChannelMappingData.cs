/*
 * Holds one channel mapping entry: a physical channel number, a float factor, a phase shift and a
 * component Guid, each readable and writable through a property. Equals and GetHashCode use only
 * the channel, the factor and the Guid, and PhysicalChannelAndComp pairs the channel with the
 * Guid.
 */
using System;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    public class ChannelMappingData
    {
        #region PROPERTIES

        private uint _physicalChannel;
        private float _factor;
        private float _phaseShift;
        private Guid _compGuid;

        public ChannelMappingData()
        {
            // Guid.Empty is already the default value of a Guid field, and the physical channel,
            // factor and phase shift stay 0 here.
            _compGuid = Guid.Empty;
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="phChannel">physical channel - 0 is default</param>
        /// <param name="factor"></param>
        /// <param name="compGuid"></param>
        public ChannelMappingData(uint phChannel, float factor, Guid compGuid)
        {
            // The phase shift is not a constructor argument, so it stays 0 until PhaseShift is
            // set.
            _physicalChannel = phChannel;
            _factor = factor;
            _compGuid = compGuid;
        }

        public Guid CompGuid
        {
            get { return _compGuid; }
            set { _compGuid = value; }
        }

        public Tuple<uint, Guid> PhysicalChannelAndComp
        {
            // A new Tuple is built on each read. Tuple compares and hashes by its items, so two
            // reads with the same channel and Guid match as dictionary keys.
            get { return new Tuple<uint, Guid>(_physicalChannel, _compGuid); }
        }

        public uint PhysicalChannel
        {
            get { return _physicalChannel; }
            set { _physicalChannel = value; }
        }

        public float Factor
        {
            get { return _factor; }
            set { _factor = value; }
        }

        public float PhaseShift
        {
            get { return _phaseShift; }
            set { _phaseShift = value; }
        }

        #endregion

        #region METHODS

        public override bool Equals(object obj)
        {
            ChannelMappingData other = obj as ChannelMappingData;
            // PhaseShift is not compared, so mappings that differ only in phase shift are equal. A
            // null argument returns false.
            if (other == null)
            {
                return false;
            }
            // float.Equals treats two NaN factors as equal, unlike the == operator.
            if (!this._factor.Equals(other.Factor))
            {
                return false;
            }
            if (!this._physicalChannel.Equals(other.PhysicalChannel))
            {
                return false;
            }
            if (!this._compGuid.Equals(other.CompGuid))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Only the fields that Equals compares are combined by XOR, so equal instances always
            // get the same hash.
            return this._physicalChannel.GetHashCode() ^ this._factor.GetHashCode() ^ this._compGuid.GetHashCode();
        }

        #endregion
    }
}
