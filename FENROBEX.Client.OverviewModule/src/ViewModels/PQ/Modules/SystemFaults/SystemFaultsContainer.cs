/*
 * Keeps the fault view models of one server, indexed by component ID and fault status type, so
 * each pair has at most one entry and a later add with the same pair replaces the earlier one. The
 * owning view model adds faults through Add and AddRange and renames them through UpdateStatus. It
 * removes deleted faults through RemoveRange, which returns only the entries it actually found so
 * they can also be taken off the displayed list. GetAllStatuses returns a copied list, so callers
 * can walk it while removing from the container.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules.SystemFaults
{
    public class SystemFaultsContainer
    {
        /// <summary>
        /// The key is the (component, status type) pair and the start time is not part of it, so
        /// two faults of the same type on one component share one slot.
        /// </summary>
        private Dictionary<EventKey, ComponentSystemFaultViewModel> _map;

        public SystemFaultsContainer()
        {
            _map = new Dictionary<EventKey, ComponentSystemFaultViewModel>();
        }
        /// <summary>
        /// Returns the entry that was removed, or null when no entry has that pair; the start time
        /// argument plays no part in the lookup.
        /// </summary>
        public ComponentSystemFaultViewModel Remove(Guid component, SystemFaultStatusType type, PQZDateTime st)
        {
            EventKey key = new EventKey(component, type);
            ComponentSystemFaultViewModel res = null;
            if (_map.TryGetValue(key, out res))
            {
                _map.Remove(key);
            }
            return res;
        }

        public void AddRange(IEnumerable<ComponentSystemFaultViewModel> values)
        {
            foreach (var val in values)
            {
                _map[new EventKey(val.ID, val.FaultStatus)] = val;
            }
        }

        internal void UpdateStatus(SystemFaultStatus status)
        {
            EventKey key = new EventKey(status.ComponentID, status.StatustType);
            ComponentSystemFaultViewModel cmp = null;
            if (_map.TryGetValue(key, out cmp))
            {
                if (cmp.ComponentName != status.DisplayName)
                {
                    cmp.ComponentName = status.DisplayName;
                }
            }
        }

        /// <summary>
        /// Statuses without a matching entry are skipped, so three deletions of which one is
        /// unknown return a list of two view models.
        /// </summary>
        internal IEnumerable<ComponentSystemFaultViewModel> RemoveRange(IEnumerable<SystemFaultStatus> statusesToRemove)
        {
            List<ComponentSystemFaultViewModel> toRemoveBearings = new List<ComponentSystemFaultViewModel>();
            foreach (var status in statusesToRemove)
            {
                var cmp = Remove(status.ComponentID, status.StatustType, status.StartTime);
                if (cmp != null)
                {
                    toRemoveBearings.Add(cmp);
                }
            }
            return toRemoveBearings;
        }

        internal void Add(ComponentSystemFaultViewModel cmp)
        {
            _map[new EventKey(cmp.ID, cmp.FaultStatus)] = cmp;
        }

        /// <summary>
        /// The dictionary's default comparer uses this IEquatable Equals, so two key instances
        /// built from the same pair find the same entry.
        /// </summary>
        class EventKey : IEquatable<EventKey>
        {
            public EventKey(Guid id, SystemFaultStatusType faultType)
            {
                this.ID = id;
                FaultType = faultType;
            }
            public Guid ID { get; set; }
            public SystemFaultStatusType FaultType { get; set; }

            public bool Equals(EventKey other)
            {
                return ID == other.ID && FaultType == other.FaultType;
            }
            public override int GetHashCode()
            {
                // XOR of the two hashes, so equal keys always give equal hashes, which is what the
                // dictionary needs.
                return ID.GetHashCode() ^ FaultType.GetHashCode();
            }
        }


        internal bool IsEmpty()
        {
            return _map.Count == 0;
        }

        internal IEnumerable<ComponentSystemFaultViewModel> GetAllStatuses()
        {
            // This is a new list, so removing from the container while iterating it does not
            // disturb the loop.
            List<ComponentSystemFaultViewModel> all = new List<ComponentSystemFaultViewModel>(_map.Values);
            return all;
        }
    }
}
