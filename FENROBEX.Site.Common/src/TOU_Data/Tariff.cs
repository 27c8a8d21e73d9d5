/*
 * An immutable tariff made of an integer ID and a name. Equality, hashing and ordering all use the
 * ID alone, so tariffs with the same ID but different names are equal and sort together.
 */
using System;

namespace FENROBEX.Site.Common.TOU_Data
{
    [Serializable]
    public class Tariff : IComparable<Tariff>
    {
        /// <summary>
        /// The shared sentinel uses ID -1, so it sorts before any non-negative ID.
        /// </summary>
        public static readonly Tariff Empty = new Tariff(-1, "Empty");

        private int _ID;
        private string _Name;

        public Tariff(int id, string name)
        {
            _ID = id;
            _Name = name;
        }

        public int ID
        {
            get { return _ID; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public override int GetHashCode()
        {
            return _ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Tariff other = obj as Tariff;
            if ((object)other == null)
                return false;

            if (this._ID == other.ID)
                return true;

            return false;
        }

        public override string ToString()
        {
            // For example, a tariff with ID 3 and name Peak prints as Peak(3).
            return _Name + '(' + _ID + ')';
        }

        /// <summary>
        /// Sorts by ascending ID and returns 0 exactly when Equals is true.
        /// </summary>
        public int CompareTo(Tariff other)
        {
            if (this._ID > other.ID)
                return 1;

            if (this._ID < other.ID)
                return -1;

            return 0;
        }
    }
}
