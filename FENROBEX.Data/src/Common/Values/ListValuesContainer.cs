/*
 * Wraps a List<T> as an ordered, growable collection whose text form joins items with '$'.
 * ToString uses round-trip invariant formatting for float and double lists and each item's own
 * ToString otherwise, dropping the trailing separator in every case. Equality and hashing follow
 * the items in order. ToList and the enumerable constructor copy the list rather than share it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FENROBEX.Data.Common.Values
{
    public class ListValuesContainer<T> : IEnumerable, IEnumerable<T>
    {
        #region Public Fields

        /// <summary>
        /// '$' joins the items in ToString; ToStringOneWord in FENROBEXValue swaps it for ','.
        /// </summary>
        public static readonly char SEPERATOR = '$';
        public static readonly char SEPERATOR_ONE_WORD = ',';

        #endregion Public Fields

        #region Private Fields

        private List<T> _values;

        #endregion Private Fields

        public ListValuesContainer()
        {
            _values = new List<T>();
        }

        public ListValuesContainer(IEnumerable<T> values)
        {
            // A null sequence throws ArgumentNullException from the List constructor.
            _values = new List<T>(values);
        }

        #region Methods

        #region Override

        public override string ToString()
        {
            // Checks the runtime list type, so only a T of exactly float or double takes the
            // numeric path.
            if (_values.GetType().Equals(typeof(List<float>)))
            {
                return ToStringFloat();
            }
            if (_values.GetType().Equals(typeof(List<double>)))
            {
                return ToStringDouble();
            }
            StringBuilder builder = new StringBuilder(_values.Count * 2);
            int i = 0;
            foreach (T value in _values)
            {
                // A null item throws here, and items with a culture-sensitive ToString follow the
                // current culture.
                builder.Append(value.ToString());
                builder.Append(ListValuesContainer<T>.SEPERATOR);
                i++;
            }
            // Every item appends one separator, so removing the last character leaves separators
            // only between items. For example 1, 2, 3 gives 1$2$3, and an empty list gives an
            // empty string.
            if (builder.Length > 0)
            {
                return builder.Remove(builder.Length - 1, 1).ToString();
            }

            return string.Empty;
        }

        public string ToStringFloat()
        {
            StringBuilder builder = new StringBuilder(_values.Count * 2);
            int i = 0;
            foreach (T value in _values)
            {
                // Each item goes through double before narrowing, so any IConvertible T works, and
                // a non-convertible item throws InvalidCastException.
                float current = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                string ToSave = current.ToString("R", CultureInfo.InvariantCulture);
                builder.Append(ToSave);
                builder.Append(ListValuesContainer<T>.SEPERATOR);
                i++;
            }
            if (builder.Length > 0)
            {
                return builder.Remove(builder.Length - 1, 1).ToString();
            }

            return string.Empty;
        }

        public string ToStringDouble()
        {
            StringBuilder builder = new StringBuilder(_values.Count * 2);
            int i = 0;
            foreach (T value in _values)
            {
                double current = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                string ToSave = current.ToString("R", CultureInfo.InvariantCulture);
                builder.Append(ToSave);
                builder.Append(ListValuesContainer<T>.SEPERATOR);
                i++;
            }
            if (builder.Length > 0)
            {
                return builder.Remove(builder.Length - 1, 1).ToString();
            }

            return string.Empty;
        }

        #endregion Override

        #region Public

        public List<T> ToList()
        {
            // Returns a copy, so changing it leaves the container untouched.
            return new List<T>(_values);
        }

        public T this[int number]
        {
            get
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
                return _values[number];
            }
        }

        public void Add(T value)
        {
            _values.Add(value);
        }

        public void AddRange(List<T> values)
        {
            _values.AddRange(values);
        }

        public bool Remove(T value)
        {
            // Removes only the first matching item and reports whether one was found.
            return _values.Remove(value);
        }

        public int Count
        {
            get
            {
                return _values.Count;
            }
        }

        public bool Contains(T value)
        {
            return _values.Contains(value);
        }

        #endregion Public

        #region IEnumerable Members

        /// <summary>
        /// Adding or removing items while an enumeration is running makes the next MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #region Override

        public override bool Equals(object obj)
        {
            ListValuesContainer<T> other = obj as ListValuesContainer<T>;
            if (other == null)
            {
                return false;
            }

            // SequenceEqual compares item by item in order with the default equality, so [1, 2]
            // and [2, 1] differ. A container of another T fails the cast above and is never equal.
            if (!_values.SequenceEqual(other._values))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Built from the items in order, so two containers that are Equal hash the same.
            int hash = 17;
            foreach (T value in _values)
            {
                // For ints, which hash to themselves, [1, 2] gives (17 * 31 + 1) * 31 + 2 = 16370.
                // unchecked lets long lists wrap instead of throwing.
                hash = unchecked(hash * 31 + (value == null ? 0 : EqualityComparer<T>.Default.GetHashCode(value)));
            }
            return hash;
        }

        #endregion Override

        #endregion IEnumerable Members

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion IEnumerable<T> Members

        #endregion Methods
    }
}
