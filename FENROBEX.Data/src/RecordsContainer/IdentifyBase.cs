/*
 * Gives identify messages a Guid identity that is fixed at construction. Equality and hashing use
 * only that ID, so any two instances, subclasses included, with the same ID count as equal and
 * hash alike.
 */
using System;

namespace FENROBEX.Data.RecordsContainer
{
    public class IdentifyBase
    {
        public Guid ID { get; private set; }

        public IdentifyBase(Guid id)
        {
            ID = id;
        }

        public override bool Equals(object obj)
        {
            IdentifyBase identifyBase = obj as IdentifyBase;

            if (identifyBase == null)
            {
                return false;
            }

            if (!ID.Equals(identifyBase.ID))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
