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
    /// <summary>
    /// Turns a typed configuration value into an editable value, and an edited value back into a
    /// typed one.
    /// </summary>
    public class ConfigurationValueConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any failure, including a null from a cast that does not match the type tag, is
            // logged and the result is null.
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

                // NoValue reads as null, so an unset value shows as an empty field.
                if (baseValue is NoValue)
                {
                    return null;
                }

                FENROBEXType fenrobexType = baseValue.Type;

                switch (fenrobexType)
                {
                    case FENROBEXType.None:
                        return baseValue.ToString();

                    case FENROBEXType.byte_:
                        {
                            FENROBEXValue<byte> itemValue = baseValue as FENROBEXValue<byte>;

                            // A byte or string with a display name shows that name instead of the
                            // raw value.
                            if (baseValue is FENROBEXValueWithDisplayName<byte>)
                            {
                                return (baseValue as FENROBEXValueWithDisplayName<byte>).DisplayName;
                            }
                            else
                            {
                                return itemValue.Value;
                            }
                        }
                    case FENROBEXType.short_:
                    case FENROBEXType.ZERO_SHORT:
                        return (baseValue as FENROBEXValue<short>).Value;

                    case FENROBEXType.ushort_:
                        return (baseValue as FENROBEXValue<ushort>).Value;

                    case FENROBEXType.int_:
                        return (baseValue as FENROBEXValue<int>).Value;

                    case FENROBEXType.uint_:
                        return (baseValue as FENROBEXValue<uint>).Value;

                    case FENROBEXType.long_:
                        return (baseValue as FENROBEXValue<long>).Value;

                    case FENROBEXType.ulong_:
                        return (baseValue as FENROBEXValue<ulong>).Value;

                    case FENROBEXType.float_:
                        return (baseValue as FENROBEXValue<float>).Value;

                    case FENROBEXType.double_:
                        return (baseValue as FENROBEXValue<double>).Value;

                    case FENROBEXType.string_:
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
                    case FENROBEXType.bool_:
                        return (baseValue as FENROBEXValue<bool>).Value;

                    // Unlisted types, including PQZDateTime_, end at the final return null.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return null;
        }

        /// <summary>
        /// The runtime type of the edited value picks the type tag, so a control bound with int
        /// gives int_ even if the source was short_. A display name is not rebuilt, and ZERO_SHORT
        /// comes back as short_.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value is bool)
            {
                return new FENROBEXValue<bool>((bool)value, FENROBEXType.bool_);
            }
            else if (value is byte)
            {
                return new FENROBEXValue<byte>((byte)value, FENROBEXType.byte_);
            }
            else if (value is short)
            {
                return new FENROBEXValue<short>((short)value, FENROBEXType.short_);
            }
            else if (value is ushort)
            {
                return new FENROBEXValue<ushort>((ushort)value, FENROBEXType.ushort_);
            }
            else if (value is int)
            {
                return new FENROBEXValue<int>((int)value, FENROBEXType.int_);
            }
            else if (value is uint)
            {
                return new FENROBEXValue<uint>((uint)value, FENROBEXType.uint_);
            }
            else if (value is long)
            {
                return new FENROBEXValue<long>((long)value, FENROBEXType.long_);
            }
            else if (value is ulong)
            {
                return new FENROBEXValue<ulong>((ulong)value, FENROBEXType.ulong_);
            }
            else if (value is float)
            {
                return new FENROBEXValue<float>((float)value, FENROBEXType.float_);
            }
            else if (value is double)
            {
                return new FENROBEXValue<double>((double)value, FENROBEXType.double_);
            }
            else if (value is string)
            {
                return new FENROBEXValue<string>((string)value, FENROBEXType.string_);
            }

            // A value of any other type, a decimal for example, gives null.
            return null;
        }
    }
}
