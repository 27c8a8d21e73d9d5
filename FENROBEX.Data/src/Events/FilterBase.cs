using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events
{
    /// <summary>
    /// Base class of a filter over events
    /// </summary>
    public abstract class FilterBase
    {
        /// <summary>
        /// the type of the filter
        /// </summary>
        private FilterTypeEnum _FilterType;

        /// <summary>
        /// Returns the filter values as string
        /// </summary>
        public abstract string ValuesToString();

        /// <summary>
        /// Returns the bytes of the filter fields
        /// </summary>
        /// <param name="numOfFilterFields">number of filter fields written</param>
        public abstract List<byte> GetFilterFieldsBytes(out int numOfFilterFields);

        /// <summary>
        /// indicate if the event pass the filter
        /// </summary>
        /// <param name="ev">the event</param>
        public abstract bool IsEventPassFilter(EventBase ev);

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterBase" /> class.
        /// </summary>
        /// <param name="filterType">Type of the filter.</param>
        public FilterBase(FilterTypeEnum filterType)
        {
            // The type is fixed at construction; FiltersGroup uses it as the key that allows at
            // most one filter of each type.
            _FilterType = filterType;
        }

        /// <summary>
        /// Gets the type of the filter.
        /// </summary>
        public FilterTypeEnum FilterType
        {
            get { return _FilterType; }
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        public override bool Equals(object obj)
        {
            // At this level, equality depends on FilterType alone. Two filters of the same type
            // but with different values compare equal unless a subclass overrides Equals.
            var compare = obj as FilterBase;
            if (compare == null)
                return false;

            if (!FilterType.Equals(compare.FilterType))
                return false;

            return true;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash uses the same single field as Equals, so filters that compare equal always
            // hash alike.
            return FilterType.GetHashCode();
        }
    }
}
