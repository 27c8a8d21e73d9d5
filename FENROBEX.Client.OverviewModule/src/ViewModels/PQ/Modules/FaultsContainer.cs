/*
 * Holds fault rows keyed by component ID, system index and event class, so a realtime update
 * naming those three values can find or remove its row. Adding with an existing key replaces the
 * row. Removing or looking up a missing key returns null, and RemoveRange leaves misses out of its
 * result.
 */
using FENROBEX.Client.Infrastructers.Data.RTData;
using System;
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{    
    public class FaultsContainer
    {
        /// <summary>
        /// Dictionary's default comparer uses this IEquatable&lt;EventKey&gt; Equals, so keys match
        /// by value even though Equals(object) is not overridden.
        /// </summary>
        class EventKey : IEquatable<EventKey>
        {
            public EventKey(Guid id, long systemID, EventClass ec)
            {
                this.ID = id;
                this.SystemID = systemID;
                this.EventClass = ec;
            }
            public Guid ID { get; set; }
            public long SystemID { get; set; }
            public EventClass EventClass { get; set; }

            public bool Equals(EventKey other)
            {
                return ID == other.ID && SystemID == other.SystemID && EventClass == other.EventClass;
            }

            public override int GetHashCode()
            {
                // XOR of the three hashes can collide for different keys. Equals still tells them
                // apart, so a collision affects only lookup speed.
                return ID.GetHashCode() ^ SystemID.GetHashCode() ^ EventClass.GetHashCode();
            }
        }

        Dictionary<EventKey, ComponentFaultViewModel> _map;

        public FaultsContainer()
        {
            _map = new Dictionary<EventKey, ComponentFaultViewModel>();
        }

        public ComponentFaultViewModel Remove(Guid component, long systemId, EventClass ec)
        {
            EventKey key = new EventKey(component, systemId, ec);
            ComponentFaultViewModel fs = null;
            if (_map.TryGetValue(key, out fs))
            {
                _map.Remove(key);
            }
            return fs;
        }
        public IEnumerable<ComponentFaultViewModel> RemoveRange(IEnumerable<FaultStatus> statusesToRemove)
        {
            List<ComponentFaultViewModel> removed = new List<ComponentFaultViewModel>();
            foreach (var status in statusesToRemove)
            {
                ComponentFaultViewModel faultStatus = Remove(status.ComponentID, status.SystemIndex, status.EventClass);
                if (faultStatus != null)
                {
                    removed.Add(faultStatus);
                }
            }
            return removed;
        }
        public void AddRange(IEnumerable<ComponentFaultViewModel> values)
        {
            foreach (ComponentFaultViewModel status in values)
            {
                // The key is built from the row's ID, SystemIndex and EventClass when it is added.
                // Later changes to those settable properties don't move the row to a new key.
                _map[new EventKey(status.ID, status.SystemIndex, status.EventClass)] = status;
            }
        }

        public IEnumerable<ComponentFaultViewModel> GetAllStatuses()
        {
          // Returns a copy, so the caller can change the container while iterating over it.
          List<ComponentFaultViewModel> vms = new List<ComponentFaultViewModel>();
            vms.AddRange(_map.Values);
            return vms;
        }

        internal ComponentFaultViewModel GetFaultStatus(Guid component, long systemId, EventClass ec)
        {
            EventKey key = new EventKey(component, systemId, ec);
            ComponentFaultViewModel status = null;
            _map.TryGetValue(key,out status);
            return status;
        }

        internal bool IsEmpty()
        {
            return _map.Count == 0;
        }
    }
}
