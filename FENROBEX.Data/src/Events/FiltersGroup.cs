using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;

namespace FENROBEX.Data.Events
{
    /// <summary>
    /// Represent filters over a user defined events
    /// </summary>
    public class FiltersGroup
    {
        /// <summary>
        /// a containeer which contain the the differnt filters
        /// </summary>
        private Dictionary<FilterTypeEnum, FilterBase> _filters;

        /// <summary>
        /// empty constructor
        /// </summary>
        public FiltersGroup()
        {
            // The dictionary is keyed by filter type, so a group holds at most one filter of each
            // FilterTypeEnum.
            _filters = new Dictionary<FilterTypeEnum, FilterBase>();
        }

        /// <summary>
        /// Returns the number of filters 
        /// </summary>
        /// <value>
        /// The filters count.
        /// </value>
        public int FiltersCount
        {
            get { return _filters.Count; }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="filterType">Type of the filter.</param>
        public FilterBase GetFilter(FilterTypeEnum filterType)
        {
            // This returns null rather than throwing when no filter of that type is present.
            if (_filters.ContainsKey(filterType))
                return _filters[filterType];
            else
                return null;
        }

        /// <summary>
        /// Add new filter to the group
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>true if success</returns>
        public bool AddFilter(FilterBase filter)
        {
            // A second filter of an existing type is rejected; the existing filter is kept and not
            // replaced.
            if (_filters.ContainsKey(filter.FilterType))
            {
                return false;
            }
            else
            {
                _filters.Add(filter.FilterType, filter);
                return true;
            }
        }

        /// <summary>
        /// Removes the filter.
        /// </summary>
        /// <param name="filterType">Type of the filter.</param>
        /// <returns>
        /// true if success
        /// </returns>
        public bool RemoveFilter(FilterTypeEnum filterType)
        {
            if (!_filters.ContainsKey(filterType))
                return false;
            else
            {
                _filters.Remove(filterType);
                return true;
            }
        }

        /// <summary>
        /// indicates if the filter type exists in group
        /// </summary>
        public bool IsFilterTypeExists(FilterTypeEnum filterType)
        {
            return _filters.ContainsKey(filterType);
        }

        /// <summary>
        /// Returns all the group's filters 
        /// </summary>
        public IEnumerable<FilterBase> GetAllFilters()
        {
            return _filters.Values;
        }

        /// <summary>
        /// Returns all the group's filter types
        /// </summary>
        public IEnumerable<FilterTypeEnum> GetAllFilterTypes()
        {
            return _filters.Keys;
        }

        /// <summary>
        /// indicate if the event pass all the filters
        /// </summary>
        public bool IsEventPassFilters(EventBase baseEvent)
        {
            // An event must pass every filter. An empty group lets every event pass.
            foreach (var filter in _filters.Values)
            {
                if (!filter.IsEventPassFilter(baseEvent))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// indicate if the event pass all the filters except FilterTypeEnum.OBJECT_ID filter because an id
        /// is a pratical one and is not part of the recipe
        /// </summary>
        public bool IsEventPassFiltersExceptObjectIDFilter(EventBase baseEvent)
        {
            foreach (var filter in _filters)
            {
                // The OBJECT_ID filter is skipped because it refers to a specific object and is
                // not part of the recipe's criteria.
                if (filter.Key == FilterTypeEnum.OBJECT_ID)
                    continue;

                if (!filter.Value.IsEventPassFilter(baseEvent))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the recipe contain class filter that has only system events
        /// </summary>
        public bool IsOnlySystemEVents()
        {
            // Since keys are unique, this list holds at most one ClassFilter. An `as` cast that
            // fails would add null.
            List<ClassFilter> classFilters = new List<ClassFilter>();
            foreach (FilterTypeEnum key in _filters.Keys)
            {
                if (key == FilterTypeEnum.CLASS)
                {
                    classFilters.Add(_filters[key] as ClassFilter);
                }
            }

            //for the case of a recipe with no class filters
            if (classFilters.Count == 0)
                return false;

            foreach (ClassFilter filter in classFilters)
            {
                if (!filter.IsOnlySystemEventsNeeded())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the recipe contain class filter that has only pq events
        /// </summary>
        public bool IsOnlyPQEVents()
        {
            List<ClassFilter> classFilters = new List<ClassFilter>();
            bool pqRecipeExists = false;
            foreach (FilterTypeEnum key in _filters.Keys)
            {
                if (key == FilterTypeEnum.CLASS)
                {
                    classFilters.Add(_filters[key] as ClassFilter);
                }
                // A CONFIG_ID filter by itself marks the recipe as PQ-only, whatever any class
                // filter contains.
                if(key == FilterTypeEnum.CONFIG_ID)
                {
                    pqRecipeExists = true;
                }
            }

            if(pqRecipeExists)
                return true;

            //for the case of a recipe with no class filters
            if (classFilters.Count == 0)
                return false;

            foreach (ClassFilter filter in classFilters)
            {
                if (!filter.IsOnlyPQEventsNeeded())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var compare = obj as FiltersGroup;
            if (compare == null)
                return false;

            // Both groups must hold the same number of filters, and each of this group's filter
            // types must be present in the other group with an equal filter.
            if (compare.FiltersCount != FiltersCount)
                return false;

            foreach (FilterTypeEnum filterType in _filters.Keys)
            {
                if (!compare.IsFilterTypeExists(filterType))
                    return false;

                else
                {
                    FilterBase filter = compare.GetFilter(filterType);
                    if (!_filters[filterType].Equals(filter))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the object's default hash, so groups that compare equal do not
            // necessarily hash alike.
            return base.GetHashCode();
        }
    }
}
