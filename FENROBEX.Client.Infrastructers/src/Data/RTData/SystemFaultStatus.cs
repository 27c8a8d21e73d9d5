/*
 * Marks that a component on a server is in a particular system fault state, with the time that
 * state began. Equality and hashing use only the component and the status type, so each component
 * can match at most one status of each type.
 */
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Data;
using TelroLor;
using System;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class SystemFaultStatus : IEquatable<SystemFaultStatus>
    {
        public SystemFaultStatus(ServerCompositeKey serverCompositeKey, Guid componentID, SystemFaultStatusType statusType, TelroLor.PQZDateTime pQZDateTime)
        {
            StatustType = statusType;
            StartTime = pQZDateTime;
            ServerKey = serverCompositeKey;
            ComponentID = componentID;
        }

        public SystemFaultStatusType StatustType { get; set; }
        public PQZDateTime StartTime { get; set; }
        public ServerCompositeKey ServerKey { get; set; }
        public Guid ComponentID { get; set; }
        public string DisplayName { get; set; }

        #region IEquatable<SystemFaultStatus> Members

        public bool Equals(SystemFaultStatus other)
        {
            if (other == null)
            {
                return false;
            }

            // StartTime, ServerKey and DisplayName are ignored, so a later start of the same
            // status type still compares equal.
            return this.ComponentID == other.ComponentID && this.StatustType == other.StatustType;
        }

        #endregion

        public override int GetHashCode()
        {
            // Hashes the same two fields Equals compares, so equal statuses always share a hash.
            return ComponentID.GetHashCode() ^ StatustType.GetHashCode();
        }
    }
}
