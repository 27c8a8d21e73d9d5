/*
 * A unit taken from UnitsEnum, whose name is the enum member's ToString text. Equality needs
 * another StandartUnits with the same enum member, then the same name through UnitBase. The hash
 * uses the name alone, which stays consistent because equal units always share their name. Clone
 * goes through the protected copy constructor, which copies both the enum and the name.
 */
using System;

namespace FENROBEX.Data.Common.Units
{
    public class StandartUnits : UnitBase
    {
        #region Private Fields

        private UnitsEnum _stdUnit;

        #endregion Private Fields

        #region Ctors

        /// <summary>
        /// The name is fixed from the enum at construction, so two instances made from the same
        /// member compare equal.
        /// </summary>
        public StandartUnits(UnitsEnum stdUnit) : base(stdUnit.ToString())
        {
            _stdUnit = stdUnit;
        }

        #endregion Ctors

        #region Copy ctor

        protected StandartUnits(StandartUnits other) : base(other)
        {
            _stdUnit = other._stdUnit;
        }

        #endregion Copy ctor

        #region Properites

        public UnitsEnum Units
        {
            get
            {
                return _stdUnit;
            }
            private set
            {
                _stdUnit = value;
            }
        }

        #endregion Properites

        #region Methods

        #region Override

        public override bool Equals(object obj)
        {
            StandartUnits other = obj as StandartUnits;
            if (other == null)
            {
                return false;
            }

            if (!_stdUnit.Equals(other.Units))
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
            // Adds the enum's storage size to one per character of Name.
            long size = 0;

            // for _stdUnit
            size += sizeof (UnitsEnum);

            // for _name
            size += this.Name.Length;

            return size;
        }

        public override object Clone()
        {
            return new StandartUnits(this);
        }

        #endregion Implement abstract
    }
}
