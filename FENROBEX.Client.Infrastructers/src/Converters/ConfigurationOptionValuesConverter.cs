/*
 * Unwraps a BaseValue into the plain CLR value that WPF can bind to, choosing the FENROBEXValue<T>
 * to cast to from the value's Type tag. ConvertBack hands the edited value straight back, so the
 * source gets the raw value and not a wrapped one.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ConfigurationOptionValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input and any object that is not a BaseValue both give null.
            if (value == null)
            {
                return null;
            }

            BaseValue baseValue = value as BaseValue;

            if (baseValue == null)
            {
                return null;
            }

            FENROBEXType fenrobexType = baseValue.Type;

            switch (fenrobexType)
            {
                case FENROBEXType.None:
                    return baseValue.ToString();

                case FENROBEXType.UINT1:
                    // The tag must match the generic argument: if the object is not a
                    // FENROBEXValue<byte>, the as-cast gives null and reading Value throws, since
                    // nothing here catches it.
                    return (baseValue as FENROBEXValue<byte>).Value;

                case FENROBEXType.INT2:
                // ZERO_SHORT values are stored as short, like INT2.
                case FENROBEXType.ZERO_SHORT:
                    return (baseValue as FENROBEXValue<short>).Value;

                case FENROBEXType.UINT2:
                    return (baseValue as FENROBEXValue<ushort>).Value;

                case FENROBEXType.INT4:
                    return (baseValue as FENROBEXValue<int>).Value;

                case FENROBEXType.UINT4:
                    return (baseValue as FENROBEXValue<uint>).Value;

                case FENROBEXType.INT8:
                    return (baseValue as FENROBEXValue<long>).Value;

                case FENROBEXType.UINT8:
                    return (baseValue as FENROBEXValue<ulong>).Value;

                case FENROBEXType.REAL4:
                    return (baseValue as FENROBEXValue<float>).Value;

                case FENROBEXType.REAL8:
                    return (baseValue as FENROBEXValue<double>).Value;

                case FENROBEXType.STRING:
                    return (baseValue as FENROBEXValue<string>).Value;

                case FENROBEXType.BOOL:
                    return (baseValue as FENROBEXValue<bool>).Value;

                default:
                    // Unlisted tags give an empty string, where ConfigurationValueConverter gives
                    // null.
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
