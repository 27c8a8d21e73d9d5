/*
 * Key that combines a parameter, its quantity type, feeder and channel names and a component ID,
 * with equality over all five fields.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using System;

namespace FENROBEX.CommonUI.Data {
    public class MeasurementParamBaseWithQuantityFeederNameChannelName : IEquatable<MeasurementParamBaseWithQuantityFeederNameChannelName> {
        public MeasurementParameterBase Parameter;
        public QuantityType Quantity;

        public string FeederName;
        public string ChannelName;
        public Guid CompID;


        public MeasurementParamBaseWithQuantityFeederNameChannelName(MeasurementParameterBase parameter, QuantityType quantity, string feederName, string channelName, Guid comp) {
            Parameter = parameter;
            Quantity = quantity;
            FeederName = feederName;
            ChannelName = channelName;
            CompID = comp;
        }

        /// <summary>
        /// Compares field by field and returns false at the first difference. Two names are equal
        /// when both are null or both hold the same text; one null and one non-null are unequal.
        /// This instance's Parameter must be non-null, since its Equals is called directly.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as MeasurementParamBaseWithQuantityFeederNameChannelName;

            if (other == null) {
                return false;
            }

            if (!Parameter.Equals(other.Parameter)) {
                return false;
            }

            if (!Quantity.Equals(other.Quantity)) {
                return false;
            }

            if (FeederName != null && other.FeederName == null) {
                return false;
            }

            if (FeederName == null && other.FeederName != null) {
                return false;
            }

            if (FeederName != null && other.FeederName != null && !FeederName.Equals(other.FeederName)) {
                return false;
            }

            if (ChannelName != null && other.ChannelName == null) {
                return false;
            }

            if (ChannelName == null && other.ChannelName != null) {
                return false;
            }

            if (ChannelName != null && other.ChannelName != null && !ChannelName.Equals(other.ChannelName)) {
                return false;
            }

            if (CompID != other.CompID) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Combines parameter, quantity and any non-null names with XOR and leaves out CompID, so
        /// keys that differ only by component compare unequal but share a hash code. The fields are
        /// public; changing one after the key is stored in a hash collection changes its hash.
        /// </summary>
        public override int GetHashCode() {
            var hash = Parameter.GetHashCode() ^ Quantity.GetHashCode();
            if (FeederName != null) {
                hash ^= FeederName.GetHashCode();
            }

            if (ChannelName != null) {
                hash ^= ChannelName.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Delegates to the object overload so both paths apply the same rules.
        /// </summary>
        public bool Equals(MeasurementParamBaseWithQuantityFeederNameChannelName other) {
            return Equals((object)other);
        }
    }
}
