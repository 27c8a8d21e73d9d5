/*
 * Abstract base for units identified by a name string. Equals and GetHashCode depend only on that
 * name, and subclasses supply a size estimate and a copy through Clone.
 */
using System;

namespace FENROBEX.Data.Common.Units
{
    public abstract class UnitBase : ICloneable
    {
        #region Private Fields

        private string _name;

        #endregion Private Fields

        #region Ctor

        public UnitBase(string name)
        {
            // The name is not checked, and a null name makes Equals and GetHashCode throw
            // NullReferenceException.
            _name = name;
        }

        #endregion Ctor

        #region Copy ctor

        protected UnitBase(UnitBase other)
        {
            _name = other._name;
        }

        #endregion Copy ctor

        #region Properites

        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        #endregion Properites

        #region Methods

        #region Override

        public override bool Equals(object obj)
        {
            UnitBase other = obj as UnitBase;

            if (other == null)
            {
                return false;
            }

            // string.Equals here is ordinal and case-sensitive, so Kg and kg are different units.
            // Any UnitBase subclass passes this check, which is why subclasses add their own type
            // test first.
            return _name.Equals(other.Name);
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        #endregion Override

        #endregion Methods

        #region Abstract

        /// <summary>
        /// Gets the size of internal fields in an instance
        /// </summary>
        /// <returns>Number of bytes used by this instance</returns>
        public abstract long GetSizeInBytes();

        public abstract object Clone();

        #endregion Abstract
    }
}
