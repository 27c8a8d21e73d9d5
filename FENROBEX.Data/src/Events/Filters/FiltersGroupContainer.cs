/*
 * Holds a list of filter groups combined with OR: an event passes when any group passes it, so an
 * empty container passes nothing. The two "only" checks need at least one group, and every group
 * must agree. Equality compares the groups by count and containment, in any order.
 */
using System.Collections.Generic;

namespace FENROBEX.Data.Events.Filters
{
    public class FiltersGroupContainer
    {
        private List<FiltersGroup> _filterGroups;
        public FiltersGroupContainer()
        {
            _filterGroups = new List<FiltersGroup>();
        }
        
        public List<FiltersGroup> FilterGroups
        {
            get { return _filterGroups;}
        }
        public void AddFilterGroup(FiltersGroup filterGroup)
        {
            // Null groups are dropped silently, so every stored group can be called without a null
            // check.
            if (filterGroup != null)
                _filterGroups.Add(filterGroup);
        }
        public bool IsEventPassFilters(EventBase baseEvent)
        {
            foreach (FiltersGroup group in _filterGroups)
            {
                if (group.IsEventPassFilters(baseEvent))
                    return true;
            }
            return false;
        }
        public bool IsEventPassFiltersExceptObjectIDFilter(EventBase baseEvent)
        {
            foreach (FiltersGroup group in _filterGroups)
            {
                if (group.IsEventPassFiltersExceptObjectIDFilter(baseEvent))
                    return true;
            }
            return false;
        }

        public bool IsOnlySystemEVents()
        {
            // With no groups the answer is false, not the true a bare loop over zero groups would
            // give.
            if (_filterGroups.Count == 0)
                return false;
            foreach (FiltersGroup group in _filterGroups)
            {
                if (!group.IsOnlySystemEVents())
                    return false;
            }
            return true;
        }

        public bool IsOnlyPQEVents()
        {
            if (_filterGroups.Count == 0)
                return false;
            foreach (FiltersGroup group in _filterGroups)
            {
                if (!group.IsOnlyPQEVents())
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            FiltersGroupContainer container = obj as FiltersGroupContainer;
            if (container == null)
                return false;
            
            // compare counts
            List<FiltersGroup> containreFilterGrops = container.FilterGroups;
            // Counts are compared first, then each local group is looked up in the other list with
            // FiltersGroup equality, so order does not matter. Duplicates are not tallied: lists
            // [A, A, B] and [A, B, B] compare equal.
            if (_filterGroups.Count != containreFilterGrops.Count)
                return false;
            
            foreach (FiltersGroup groupInContainerA in _filterGroups)
            {
                if (!containreFilterGrops.Contains(groupInContainerA))
                    return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    
}
