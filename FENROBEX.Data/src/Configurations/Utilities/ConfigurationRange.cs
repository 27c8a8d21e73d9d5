/*
 * Holds a configuration range as two text bounds, From and To, built from or written as "From,To".
 * Equality and hashing compare the two texts, so ranges work as dictionary keys.
 */
using TelroLor;
using System;
using System.Linq;

namespace FENROBEX.Data.Configurations.Utilities
{
    public class ConfigurationRange
    {
        #region Properties
        public string From { get; private set; }
        public string To { get; private set; }
        #endregion Properties

        #region Constructors
        public ConfigurationRange(string from, string to)
        {
            this.From = from;
            this.To = to;
        }
        public ConfigurationRange(string fromto)
        {
            // Text is split on ',', so "0,1" gives From 0 and To 1. Parts after the second are
            // dropped, and text with no comma throws IndexOutOfRangeException.
            var ss = fromto.Split(',');
            this.From = ss[0];
            this.To = ss[1];
        }
        #endregion Constructors
        #region Overrides
        public override string ToString()
        {
            return From + ',' + To;
        }
        /// <summary>
        /// compare by string doesnt call base class compare because the DB saves with : " { 0 , 1 } "
        /// and the configuration will have currentRange : " {0,1} " even if pattern doesnt have the same format
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var other = obj as ConfigurationRange;
            if (other == null)
            {
                return false;
            }
            // Comparison is ordinal and whitespace counts, so " 0" does not equal "0".
            if (!this.From.Equals(other.From))
            {
                return false;
            }
            if (!this.To.Equals(other.To))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {

            unchecked
            {
                // Equal From and To give equal hashes, and a null bound contributes 0.
                return ((From != null ? From.GetHashCode() : 0) * 397) ^ (To != null ? To.GetHashCode() : 0);
            }
        }
        #endregion Overrides

    }
}
