/*
 * Converts an object to T using the invariant culture. It handles null, DBNull, Nullable<T> and
 * enums. For an enum, the value may be a defined member name as a string or a number of any
 * convertible type, and the result must be a defined member. Every other target type goes through
 * Convert.ChangeType.
 */
using FENROBEX.Server.DataBase.DBFramework;
using System;
using System.Globalization;

namespace FENROBEX.Server.DataBase.DBFramework
{
    public static class TypeConverter
    {
        public static T Convert<T>(object prmValue)
        {
            Type returnType = typeof(T);
            // if a none nullable type raise exception
            if (prmValue == null)
            {
                // Null into a primitive or an enum throws. For any other T, such as string,
                // decimal, DateTime or a Nullable, null gives default. DBNull is not null, so
                // DBNull into int reaches ChangeType below and fails there.
                if (returnType.IsPrimitive || returnType.IsEnum)
                    throw new InvalidCastException(string.Format("The type {0} cannot contain null values", returnType.ToString()));
                else
                    return default(T);
            }

            // get the underlying type if is a nullable variable
            Type underlyingReturnType = Nullable.GetUnderlyingType(returnType);
            // For Nullable<X>, DBNull gives null; any other value is converted as X.
            if (underlyingReturnType != null)
            {
                if (prmValue is DBNull)
                    return default(T);
                returnType = underlyingReturnType;
            }

            if (returnType.IsEnum)
            {
                // Non-string values go through the enum's underlying type first. Example: 2L
                // becomes 2 for an int enum, which must be a defined member.
                if (!(prmValue is string))
                {
                    // ChangeType failures are rethrown as InvalidCastException. Example: 300 into
                    // an enum based on byte overflows.
                    try
                    {
                        // allow only convertion from numeric values and string to an enum type
                        prmValue = System.Convert.ChangeType(prmValue, Enum.GetUnderlyingType(returnType), CultureInfo.InvariantCulture);
                    }
                    catch (OverflowException ex)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, returnType.ToString()), ex);
                    }
                    catch (FormatException ex)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, returnType.ToString()), ex);
                    }
                    catch (InvalidCastException ex)
                    {
                        throw new InvalidCastException(string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue, returnType.ToString()), ex);
                    }
                }

                // Parse the number to a contant on enum
                if (!Enum.IsDefined(returnType, prmValue))
                    throw new InvalidCastException(string.Format("The value {0} is not defined in the enum {1}", prmValue, returnType.ToString()), null);

                // After the numeric step the value has the enum's underlying type and becomes the
                // constant. A string is parsed by name, and IsDefined above already required an
                // exact, case-sensitive name match. Example: for an int enum with Red = 2, both 2L
                // and "Red" give Red, while "2" and "red" throw.
                if (prmValue.GetType().Equals(Enum.GetUnderlyingType(returnType)))
                {
                    return (T)Enum.ToObject(returnType, prmValue);
                }
                else if (prmValue is string)
                {
                    return (T)Enum.Parse(returnType, (string)prmValue);
                }
                else
                    throw new InvalidCastException(string.Format("The type {0} cannot be converted to the enum {1}", prmValue.GetType().ToString(), returnType.ToString()), null);
            }
            else
            {
                try
                {
                    return (T)System.Convert.ChangeType(prmValue, returnType, CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException ex)
                {
                    // The new exception has an empty message and keeps the cause as its inner
                    // exception. FormatException and OverflowException from ChangeType are not
                    // caught here and reach the caller unchanged.
                    throw new InvalidCastException(string.Empty, ex);
                }
            }
        }
    }
}
