/*
 * Describes one fault event for a component on a server, with its time span, network and feeder
 * numbers, and the source event. Every property stays settable after construction. Equality is
 * decided by the component, system index, event class and both times, and ToString builds a short
 * label.
 */
using FENROBEX.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class FaultStatus : IEquatable<FaultStatus>
    {

        public FaultStatus(ServerCompositeKey serverKey, Guid componentID, string displayName, EventClass eventClass,
            long systemIndex, 
            PQZDateTime startTime, PQZDateTime endTime,
            IEnumerable<uint> network, IEnumerable<uint> feeder,
            PQEvent eventSource)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
            DisplayName = displayName;
            EventClass = eventClass;
            StartTime = startTime;
            EndTime = endTime;
            Network = network;
            Feeder = feeder;
            EventSource = eventSource;
            SystemIndex = systemIndex;
        }

        public ServerCompositeKey ServerKey { get; set; }

        public System.Guid ComponentID { get; set; }
        public string DisplayName { get; set; }
        public EventClass EventClass { get; set; }
        public long SystemIndex { get; set; }
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        /// <summary>
        /// Both this and Feeder keep whatever sequence the caller passed in. Nothing is copied.
        /// </summary>
        public IEnumerable<uint> Network { get; set; }
        public IEnumerable<uint> Feeder { get; set; }

        public PQEvent EventSource { get; set; }

        #region IEquatable<FaultStatus> Members

        public bool Equals(FaultStatus other)
        {
            if (other == null)
            {
                return false;
            }

            // ServerKey, DisplayName, Network, Feeder and EventSource are not compared, so the
            // same fault with a different source object still counts as equal.
            return ComponentID == other.ComponentID && SystemIndex == other.SystemIndex && EventClass == other.EventClass &&
                    StartTime == other.StartTime && EndTime == other.EndTime;
        }

        #endregion

        public override int GetHashCode()
        {
            return ServerKey.GetHashCode() ^ ServerKey.GetHashCode() ^ SystemIndex.GetHashCode() ^ EventClass.GetHashCode();
        }

        public override string ToString()
        {
            // For example, DisplayName "Bay 1" and SystemIndex 42 give "Bay 1 42 " followed by the
            // enum name. A null DisplayName is treated as empty, so the result starts with a
            // space.
            return DisplayName + " " + SystemIndex.ToString() + " " + EventClass.ToString();
        }
    }
}
