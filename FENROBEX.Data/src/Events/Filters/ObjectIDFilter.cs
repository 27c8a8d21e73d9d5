/*
 * Passes events whose object ID is in a set of GUIDs. The set also gives the comma-joined text
 * form and the filter field bytes, and equality compares the sets in any order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Events.Filters
{
    public class ObjectIDFilter : FilterBase
    {
        private HashSet<Guid> _objectsList;
        public ObjectIDFilter() : base(FilterTypeEnum.OBJECT_ID)
        {
            _objectsList = new HashSet<Guid>();
        }
        /// <summary>
        /// Exposed as IEnumerable over the live set, so callers can read it but cannot add through
        /// this property without a cast.
        /// </summary>
        public IEnumerable<Guid> ObjectsList
        {
            get { return _objectsList; }
        }
        public void AddSingleValue(Guid objectID)
        {
            // Adding an ID that is already present has no effect, since the set keeps one copy.
            _objectsList.Add(objectID);
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            foreach (Guid val in _objectsList)
            {
                // Matches by GUID value, so an empty filter passes no event.
                if (ev.ObjectID == val)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Removes the last character to drop the trailing comma; with no IDs the string is empty
        /// and is returned as is.
        /// </summary>
        public override string ValuesToString()
        {
            string str = "";
            foreach (Guid objectID in _objectsList)
            {
                str = str + objectID.ToString() + ",";
            }
            return str.Length == 0 ? str : str.Remove(str.Count() - 1);
        }
        public override bool Equals(object obj)
        {
            ObjectIDFilter filter = obj as ObjectIDFilter;
            if (filter == null)
                return false;
            IEnumerable<Guid> valueList = filter.ObjectsList;
            // compare counts
            if (_objectsList.Count() != valueList.Count())
                return false;
            foreach (Guid objectId in _objectsList)
            {
                if (!valueList.Contains(objectId))
                    return false;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
           List<byte> filterFieldsBytes = new List<byte>();
            foreach (Guid objectID in _objectsList)
            {
                // Each ID is written as a type byte followed by the bytes of its string form, and
                // the out count is the number of IDs.
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.GENERATED_BY);
                filterFieldsBytes.AddRange(Utils.GetBytesFromString(objectID.ToString(), true));
            }
            numOfFilterFields = _objectsList.Count;
            return filterFieldsBytes;
        } 
    }
}
