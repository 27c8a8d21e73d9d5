/*
 * Wraps a nullable value with a display name so that an empty entry can sit beside real values.
 * Equality and hashing follow only the wrapped value and ignore the display name, so two wrappers
 * holding 5 with different names are equal, and two empty wrappers are equal.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Data
{
     public class NullableValueWrapper<T> : IEquatable<NullableValueWrapper<T>> where T : struct,IComparable
    {
        public NullableValueWrapper(Nullable<T> val, String displayName)
        {
            this.Value = val;
            _displayName = displayName;
        }

        public Nullable<T> Value { get; private set; }

        /// <summary>
        /// An empty wrapper shows as an empty string, and a wrapper with a value shows its display
        /// name instead of the value.
        /// </summary>
        public override string ToString()
        {
            if (Value != null)
            {
                return _displayName;
            }
            else
            {
                return string.Empty;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var t = obj as NullableValueWrapper<T>;

            if (t == null)
            { return false; }

            if (t.Value != null && this.Value != null)
            {
                return t.Value.Value.Equals(this.Value.Value);
            }

            if ((t.Value == null && this.Value == null))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empty wrappers hash to 0, which matches Equals treating all empty wrappers as equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Value != null)
            {
                return this.Value.Value.GetHashCode();
            }

            return 0;
        }

        public bool Equals(NullableValueWrapper<T> other)
        {
            // Uses the same rule as Equals(object): when both are set the values are compared,
            // when both are empty they are equal, and when one is set and one is empty they are
            // unequal.
            if (other.Value != null && this.Value != null)
            {
                return other.Value.Value.Equals(this.Value.Value);
            }

            if ((other.Value == null && this.Value == null))
            {
                return true;
            }

            return false;
        }

        private String _displayName;
    }
}
