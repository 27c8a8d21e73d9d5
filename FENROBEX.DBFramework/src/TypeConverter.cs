/*
 * Converts an untyped value to T in a fixed order: null handling, then unwrapping of a Nullable
 * target (where DBNull gives null), then enum conversion with a check that the value is a defined
 * member, and otherwise Convert.ChangeType under the invariant culture.
 */
using System;
using System.Globalization;

namespace FENROBEX.DBFramework
{
    public static class TypeConverter
    {
        public static T Convert<T>(object prmValue)
        {
            Type lInferredType = typeof(T);

            // A null gives default(T) for reference types and nullables; primitive and enum
            // targets throw, but other structs such as decimal or DateTime are not IsPrimitive and
            // come back as their default.
            if (prmValue == null)
            {
                //Trying to convert null into a non nullable type (other than string)
                if (lInferredType.IsPrimitive || lInferredType.IsEnum)
                    throw new InvalidCastException(string.Format("The type {0} cannot contain null values", lInferredType.ToString()));

                return default(T);
            }

            Type lUnderlyingType = Nullable.GetUnderlyingType(lInferredType);
            if (lUnderlyingType != null)
            {
                // DBNull maps to null only for nullable targets; for any other T it falls through
                // to ChangeType below and fails there.
                if (prmValue is DBNull)
                    return default(T);
                //The inferred type is of the form Nullable<someValueType>
                lInferredType = lUnderlyingType;
            }

            if (lInferredType.IsEnum)
            {
                if (!(prmValue is string))
                {
                    try
                    {
                        // Non-strings are normalised to the enum's underlying type, e.g. 2L becomes
                        // 2 for an int enum and 2.6 rounds to 3.
                        prmValue = System.Convert.ChangeType(prmValue, Enum.GetUnderlyingType(lInferredType), CultureInfo.InvariantCulture);
                    }
                    catch (OverflowException oe)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, lInferredType.ToString()), oe);
                    }
                    catch (FormatException fe)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, lInferredType.ToString()), fe);
                    }
                    catch (InvalidCastException ice)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, lInferredType.ToString()), ice);
                    }
                }

                // For a string this checks member names, case-sensitively; for a number it checks
                // declared values, so with a Flags enum a combined value like 3 fails unless 3 is
                // itself declared.
                if (!Enum.IsDefined(lInferredType, prmValue))
                    throw new InvalidCastException(string.Format("The value {0} is not defined in the enum {1}", prmValue, lInferredType.ToString()), null);

                if (prmValue.GetType().Equals(Enum.GetUnderlyingType(lInferredType)))
                    return (T)Enum.ToObject(lInferredType, prmValue);
                if (prmValue is string)
                    return (T)Enum.Parse(lInferredType, (string)prmValue);
                throw new InvalidCastException(string.Format("The type {0} cannot be converted to the enum {1}", prmValue.GetType().ToString(), lInferredType.ToString()), null);
            }

            try
            {
                // The invariant culture makes "1.5" parse the same under any thread culture; only
                // InvalidCastException is rewrapped, while FormatException and OverflowException
                // propagate unchanged.
                return (T)System.Convert.ChangeType(prmValue, lInferredType, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException ice)
            {
                throw new InvalidCastException(string.Empty, ice);
            }
        }
    }
}
