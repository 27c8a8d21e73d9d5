/*
 * Two-way converter between BaseValue objects and values a WPF control can show and edit. Convert
 * picks a branch from the value's Type tag and unwraps the value. For byte and string values that
 * carry a display name, it returns the name instead. Every failure in Convert is logged and gives
 * null. ConvertBack goes the other way, wrapping a boxed primitive in a new FENROBEXValue<T> whose
 * tag is chosen from the primitive's CLR type.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ConfigurationValueConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any exception is logged and execution falls to the final return null. One example is
            // a tag that does not match the object's generic type, where the as-cast gives null
            // and reading Value throws.
            try
            {
                if (value == null)
                {
                    return null;
                }

                BaseValue baseValue = value as BaseValue;

                if (baseValue == null)
                {
                    return null;
                }

                // NoValue is rejected before its tag is read, so its tag never matters here.
                if (baseValue is NoValue)
                {
                    return null;
                }

                FENROBEXType fenrobexType = baseValue.Type;

                switch (fenrobexType)
                {
                    case FENROBEXType.None:
                        return baseValue.ToString();

                    case FENROBEXType.UINT1:
                        {
                            FENROBEXValue<byte> itemValue = baseValue as FENROBEXValue<byte>;

                            // The display-name check comes first, so a byte value that carries a
                            // name shows that name, not its number. Such a value then comes back
                            // through ConvertBack as a string tagged STRING, not UINT1.
                            if (baseValue is FENROBEXValueWithDisplayName<byte>)
                            {
                                return (baseValue as FENROBEXValueWithDisplayName<byte>).DisplayName;
                            }
                            else
                            {
                                return itemValue.Value;
                            }
                        }
                    case FENROBEXType.INT2:
                    case FENROBEXType.ZERO_SHORT:
                        // Both INT2 and ZERO_SHORT read as short. ConvertBack tags every short as
                        // INT2, so a ZERO_SHORT value that is edited returns with the INT2 tag.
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
                        {
                            FENROBEXValue<string> itemValue = baseValue as FENROBEXValue<string>;

                            if (baseValue is FENROBEXValueWithDisplayName<string>)
                            {
                                return (baseValue as FENROBEXValueWithDisplayName<string>).DisplayName;
                            }
                            else
                            {
                                return itemValue.Value;
                            }
                        }
                    case FENROBEXType.BOOL:
                        return (baseValue as FENROBEXValue<bool>).Value;

                    default:
                        // Unlisted tags leave the switch and reach the return null below.
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Matching is on the exact boxed type, so no widening takes place. For example, a
            // boxed int 5 becomes FENROBEXValue<int>(5, INT4), and a boxed long 5 becomes an INT8
            // value.
            if (value is bool)
            {
                return new FENROBEXValue<bool>((bool)value, FENROBEXType.BOOL);
            }
            else if (value is byte)
            {
                return new FENROBEXValue<byte>((byte)value, FENROBEXType.UINT1);
            }
            else if (value is short)
            {
                return new FENROBEXValue<short>((short)value, FENROBEXType.INT2);
            }
            else if (value is ushort)
            {
                return new FENROBEXValue<ushort>((ushort)value, FENROBEXType.UINT2);
            }
            else if (value is int)
            {
                return new FENROBEXValue<int>((int)value, FENROBEXType.INT4);
            }
            else if (value is uint)
            {
                return new FENROBEXValue<uint>((uint)value, FENROBEXType.UINT4);
            }
            else if (value is long)
            {
                return new FENROBEXValue<long>((long)value, FENROBEXType.INT8);
            }
            else if (value is ulong)
            {
                return new FENROBEXValue<ulong>((ulong)value, FENROBEXType.UINT8);
            }
            else if (value is float)
            {
                return new FENROBEXValue<float>((float)value, FENROBEXType.REAL4);
            }
            else if (value is double)
            {
                return new FENROBEXValue<double>((double)value, FENROBEXType.REAL8);
            }
            else if (value is string)
            {
                return new FENROBEXValue<string>((string)value, FENROBEXType.STRING);
            }

            // Any other type, such as decimal or DateTime, gives null. No display-name wrapper is
            // ever built here.
            return null;
        }
    }
}
