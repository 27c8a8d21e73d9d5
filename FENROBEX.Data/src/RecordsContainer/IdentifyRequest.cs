/*
 * Narrows the inherited ID equality so that only another IdentifyRequest can match.
 * IdentifyBase.Equals on its own accepts any subclass with the same ID.
 */
using System;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Data.RecordsContainer
{
    public class IdentifyRequest:IdentifyBase
    {
        public IdentifyRequest(Guid id)
            :base(id)
        {
        }

        public override bool Equals(object obj)
        {
            if (!(obj is IdentifyRequest))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
