/*
 * Holds one payload of T tagged with a FENROBEXType, and formats, counts, compares and converts it
 * by that tag rather than by T. The single-argument constructor infers the tag from T. Otherwise
 * the caller must keep T and the tag in step, because GetNumOfValues and the REAL and PQZTIME
 * branches of ToString cast the payload to what the tag implies. ToStringOneWord builds on
 * ToString, swapping list separators for commas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using TelroLor;

namespace FENROBEX.Data.Common.Values
{
    /// <summary>
    /// FENROBEXValue base class is generic use only use supollied tipes shown at all methods who return string
    /// </summary>
    public class FENROBEXValue<T> : BaseValue
    {
        #region Private Fields

        private T _Value;

        #endregion Private Fields

        #region C Ctors

        public FENROBEXValue(T value, FENROBEXType type) : base(type)
        {
            _Value = value;
        }

        /// <summary>
        /// The type follows T: string is STRING, bool BOOL, double REAL8 and a list of strings VSTRING.
        /// </summary>
        public FENROBEXValue(T value) : this(value, TypeOf(typeof(T)))
        {
        }

        /// <summary>
        /// Only string, bool, double and ListValuesContainer&lt;string&gt; are mapped, so
        /// FENROBEXValue&lt;int&gt;(5) with no type throws NotSupportedException.
        /// </summary>
        private static FENROBEXType TypeOf(Type type)
        {
            if (type == typeof(string))
                return FENROBEXType.STRING;
            if (type == typeof(bool))
                return FENROBEXType.BOOL;
            if (type == typeof(double))
                return FENROBEXType.REAL8;
            if (type == typeof(ListValuesContainer<string>))
                return FENROBEXType.VSTRING;
            throw new NotSupportedException("No FENROBEXType for " + type.Name);
        }

        #endregion C Ctors

        #region Properties

        public virtual T Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Numeric values converted to double; NaN for a value that is not convertible.
        /// </summary>
        public override double GetValueDouble()
        {
            // A null payload, or one that is not IConvertible such as a list container, gives NaN.
            // Numbers such as an int 3 become 3.0, and a string is parsed with the invariant
            // culture.
            IConvertible convertible = _Value as IConvertible;
            return convertible == null ? double.NaN : convertible.ToDouble(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Get the number of values in list or 1 if single value
        /// </summary>
        /// <returns></returns>
        public override int GetNumOfValues()
        {
            // Each vector tag casts with as to the matching container. If T is another type the
            // cast gives null and reading Count throws.
            switch (_Type)
            {
                case FENROBEXType.VSTRING:
                    return (_Value as ListValuesContainer<string>).Count;

                case FENROBEXType.VINT1:
                    return (_Value as ListValuesContainer<byte>).Count;

                case FENROBEXType.VINT4:
                    return (_Value as ListValuesContainer<int>).Count;

                case FENROBEXType.VREAL4:
                    return (_Value as ListValuesContainer<float>).Count;

                case FENROBEXType.VREAL8:
                    return (_Value as ListValuesContainer<double>).Count;

                case FENROBEXType.VBOOLEAN:
                    return (_Value as ListValuesContainer<bool>).Count;

                case FENROBEXType.VBINARY:
                    // VBINARY reads an int Count property by reflection, so any payload type
                    // exposing one works here.
                    return (int)_Value.GetType().GetProperty("Count").GetValue(_Value, null);

                default:
                    return base.GetNumOfValues();
            }
        }

        #region Override

        public override string ToString()
        {
            // The round-trip R format with the invariant culture gives text that parses back to
            // the same number whatever the machine culture.
            if (_Type == FENROBEXType.REAL8)
            {
                return Convert.ToDouble(_Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
            }
            if (_Type == FENROBEXType.REAL4)
            {
                // Narrowing to float first prints float digits: 0.1f widens to 0.10000000149011612
                // as a double but prints here as 0.1.
                return ((float)Convert.ToDouble(_Value, CultureInfo.InvariantCulture)).ToString("R", CultureInfo.InvariantCulture);
            }
            if (_Type == FENROBEXType.PQZTIME)
            {
                // The cast through object requires T to be PQZDateTime, or it throws
                // InvalidCastException.
                return ConfigurationParametersUtils.ConvertPQZDateTimeToString((PQZDateTime)(object)_Value);
            }
            if (_Value == null)
            {
                return "";
            }
            return _Value.ToString();
        }

        public override bool Equals(object obj)
        {
            FENROBEXValue<T> other = obj as FENROBEXValue<T>;
            if (other == null)
            {
                return false;
            }

            // A null payload is never equal, not even to another null payload.
            if (_Value == null)
            {
                return false;
            }

            // if the value is vector fo values
            if (!_Value.Equals(other.Value))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null value hashes as 0.
            return (_Value == null ? 0 : _Value.GetHashCode()) ^ base.GetHashCode();
        }

        public override string ToStringOneWord()
        {
            switch (this.Type)
            {
                case FENROBEXType.VBINARY:
                case FENROBEXType.VBOOLEAN:
                case FENROBEXType.VREAL4:
                case FENROBEXType.VREAL8:
                case FENROBEXType.VINT4:
                case FENROBEXType.VINT1:
                case FENROBEXType.VSTRING:
                        // Example: a VINT4 list of 1, 2 and 3 prints as 1$2$3 and becomes 1,2,3.
                        return this.ToString().Replace(ListValuesContainer<T>.SEPERATOR, ListValuesContainer<T>.SEPERATOR_ONE_WORD);
                default:
                    return this.ToString();
            }
        }

        #endregion Override

        public override int CompareTo(BaseValue other)
        {
            FENROBEXValue<T> value = other as FENROBEXValue<T>;
            if (value == null)
            {
                // A value of a different FENROBEXValue type, or null, sorts before this one.
                return 1;
            }
            // Comparer<T>.Default uses T's IComparable<T> or IComparable and orders null first.
            // For a T with neither, such as ListValuesContainer, two non-null payloads throw
            // ArgumentException.
            return Comparer<T>.Default.Compare(this.Value, value.Value);
        }

        #endregion Methods
    }
}
