/*
 * Identifies an event by the pair of its source GUID and its index, with value equality, so two
 * instances holding the same pair compare equal.
 */
using System;
using System.Linq;

namespace FENROBEX.Data.Events
{
	public class EventSourceAndIndex
	{
        public Guid SourceID { get; private set; }

        public long Index { get; private set; }
        
        public EventSourceAndIndex(Guid sourceID, long index)
        {
            SourceID = sourceID;
            Index = index;
        }

        public override bool Equals(object obj)
        {
            var compare = obj as EventSourceAndIndex;
            if (compare == null)
                return false;

            if (compare.SourceID != this.SourceID)
                return false;

            if (compare.Index != this.Index)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Both fields that Equals compares feed the hash, so equal pairs always produce equal
            // hash codes.
            return this.SourceID.GetHashCode() + this.Index.GetHashCode();
        }
    }
}
