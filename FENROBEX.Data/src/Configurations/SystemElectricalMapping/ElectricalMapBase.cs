/*
 * Root of the electrical map types. It is identified by a uint ID that is set once in the
 * constructor, and equality and hashing rest on that ID.
 */
using System;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// base type for electrical mapping
    /// </summary>
    public class ElectricalMapBase
    {
        #region Properties

        /// <summary>
        /// id of the electrical mapping
        /// </summary>
        public uint ID { get; private set; }

        #endregion

        public ElectricalMapBase(uint id)
        {
            ID = id;
        }

        #region Methods

        public override bool Equals(object obj)
        {
            // The cast accepts any subclass, so this comparison is true for two maps of any kind
            // with the same ID. Subclasses run their own checks before calling it.
            ElectricalMapBase other = obj as ElectricalMapBase;
            if (other == null)
            {
                return false;
            }
            if (!this.ID.Equals(other.ID))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        #endregion

    }
}
