/*
 * Holds one real-time compliance result for a component, feeder and network on a server. The
 * constructor fixes every value except the end time and display name, which can be set later.
 * Equality ignores the server, the times and the result, so a newer result for the same code,
 * component, feeder and network matches the older one. Hash-based collections pick this up through
 * EqualityComparer.Default.
 */
using FENROBEX.Data;
using FENROBEX.Data.PowerQuality.Enums;
using TelroLor;
using System;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class ComplianceRealTimeStatus : IEquatable<ComplianceRealTimeStatus>
    {


        public ComplianceRealTimeStatus(ServerCompositeKey sk, Guid componentID, string complianceCode, PQZDateTime utcDateTime,
            ComplianceResultEnum result, uint feeder, uint network)
        {
            ServerKey = sk;
            ComponentID = componentID;
            UTCStartDateTime = utcDateTime;
            Result = result;
            Feeder = feeder;
            Network = network;
            ComplianceCode = complianceCode;
        }

        public ServerCompositeKey ServerKey { get; private set; }

        public Guid ComponentID { get; private set; }
        public string ComplianceCode { get; private set; }
        public PQZDateTime UTCStartDateTime { get; private set; }
        /// <summary>
        /// Not set in the constructor, so it stays at its default until a caller assigns it.
        /// </summary>
        public PQZDateTime UTCEndDateTime { get; set; }
        public ComplianceResultEnum Result { get; private set; }
        public uint Feeder { get; private set; }
        public uint Network { get; private set; }

        public string DisplayName { get; set; }

        #region IEquatable<ComplianceRealTimeStatus> Members

        public bool Equals(ComplianceRealTimeStatus other)
        {
            if (other == null)
            {
                return false;
            }

            // ServerKey, the times, Result and DisplayName are left out of the comparison, so two
            // statuses with different results still compare equal.
            return other.ComplianceCode == ComplianceCode
                && other.ComponentID == ComponentID
                && this.Feeder == other.Feeder
                && this.Network == other.Network;
        }

        #endregion

        public override int GetHashCode()
        {
            // Uses only fields that Equals also compares, so equal objects get equal hashes.
            // ComplianceCode must be non-null here or the call throws.
            return ComplianceCode.GetHashCode() ^ Network.GetHashCode() ^ Feeder.GetHashCode();
        }
    }
}
