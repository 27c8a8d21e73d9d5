/*
 * A unit known only by its free-text name. Equality needs the other object to be a CustomUnit too
 * and then compares names through UnitBase, and Clone copies through the protected copy
 * constructor.
 */
using System;

namespace FENROBEX.Data.Common.Units
{
    public class CustomUnit : UnitBase
    {
        #region Ctor

        public CustomUnit(string unit) : base(unit)
        {
        }

        #endregion Ctor

        #region Copy ctor

        protected CustomUnit(CustomUnit other) : base(other)
        {
        }

        #endregion Copy ctor

        #region Methods

        #region Override

        public override bool Equals(object obj)
        {
            if (!(obj is CustomUnit))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Override

        #endregion Methods

        #region Implement abstract

        /// <summary>
        /// Gets the size of internal fields in an instance
        /// </summary>
        /// <returns>Number of bytes used by this instance</returns>
        public override long GetSizeInBytes()
        {
            // Counts one per character of Name, so a unit named kg reports 2, and a null Name
            // throws here.
            long size = 0;
            // for _name
            size += this.Name.Length;

            return size;
        }

        public override object Clone()
        {
            return new CustomUnit(this);
        }

        #endregion Implement abstract
    }
}
