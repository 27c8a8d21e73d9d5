using System;
using System.Globalization;
using System.Security.Permissions;

namespace FENROBEX.Common
{
    public static class TypeConverter
    {
        #region Primitive Types

        // https://msdn.microsoft.com/en-us/library/ms177659
        public static T Convert<T>(object prmValue)
        {
            var inputType = typeof(T);

            // Validate the input value.
            if (prmValue == null)
            {
                // Value types other than primitives and enums (such as DateTime, decimal or
                // Nullable<T>) fall through and return default(T) for a null input instead of
                // throwing.
                if (inputType.IsPrimitive || inputType.IsEnum)
                    throw new InvalidCastException(string.Format("The type {0} cannot contain null values", inputType.ToString()));

                return default(T);
            }


            // If the underlying type is NULLABLE, do the conversion against the underlying type.
            Type underlyingType = Nullable.GetUnderlyingType(inputType);
            if (underlyingType != null) inputType = underlyingType;


            // Test if the requested type is an ENUM.
            if (inputType.IsEnum)
            {
                if (!(prmValue is string))
                {
                    try
                    {
                        // Non-string inputs are normalised to the enum's underlying type, so a
                        // value beyond that type's range fails here. For example, 2.7 becomes 3,
                        // because the conversion rounds to the nearest even integer.
                        prmValue = System.Convert.ChangeType(prmValue, Enum.GetUnderlyingType(inputType), CultureInfo.InvariantCulture);
                    }
                    catch (System.OverflowException e)
                    {
                        throw new InvalidCastException(
                            string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue,
                                          inputType.ToString()), e);
                    }
                    catch (System.FormatException e)
                    {
                        throw new InvalidCastException(
                            string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue,
                                          inputType.ToString()), e);
                    }
                    catch (System.InvalidCastException e)
                    {
                        throw new InvalidCastException(
                            string.Format("The value {0} is not a vaild value to be converted into the enum {1}", prmValue,
                                          inputType.ToString()), e);
                    }
                }

                // Enum.IsDefined checks a string against member names, case-sensitively, so "Red"
                // passes where "red" fails, and a combined flags value such as 3 fails even when 1
                // and 2 are both defined.
                if (!Enum.IsDefined(inputType, prmValue))
                    throw new InvalidCastException(
                        string.Format("The value {0} is not defined in the enum {1}", prmValue, inputType.ToString()));


                // A value of the underlying type reaching this point is always the result of the
                // normalisation above, so this test and the string test cover every input that
                // passed IsDefined.
                if (prmValue.GetType().Equals(Enum.GetUnderlyingType(inputType)))
                    return (T)System.Enum.ToObject(inputType, prmValue);

                if (prmValue is string)
                    return (T)System.Enum.Parse(inputType, (string)prmValue);

                throw new InvalidCastException(
                    string.Format("The type {0} cannot be converted to the enum {1}", prmValue.GetType().ToString(),
                                  inputType.ToString()));

            }


            // Primitive types conversion goes here.
            try
            {
                // ChangeType cannot produce a Nullable<T> directly, which is why the underlying
                // type is used here. The boxed result still unboxes into T? because of the cast.
                return (T)System.Convert.ChangeType(prmValue, inputType, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException e)
            {
                // Only InvalidCastException is wrapped. FormatException and OverflowException from
                // ChangeType (for example "abc" to int) reach the caller unchanged.
                throw new InvalidCastException(string.Empty, e);
            }
        }

        #endregion
    }
}
