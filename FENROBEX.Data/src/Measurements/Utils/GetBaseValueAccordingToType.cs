/*
 * Parses a textual measurement into a typed BaseValue chosen by a FENROBEXType, keeping the given
 * status. Scalar types use the matching .NET TryParse, but when the status is HOLE the text is not
 * parsed and a per-type placeholder is stored instead. Vector types split the text on the list
 * container's separator and parse each element. A failed parse raises InvalidCastException, and an
 * unsupported type raises NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class GetBaseValueAccordingToType
    {
        public static BaseValue ConvertStringToBaseDataValue(FENROBEXType conftype, string valueSTR, DataValueStatus status)
        {
            // This check runs before the switch, so even a HOLE status or a STRING type needs
            // non-empty text; null or "" throws ArgumentException.
            if (string.IsNullOrEmpty(valueSTR))
            {
                throw new ArgumentException("Value can't be null");
            }
            switch (conftype)
            {
                // Signed and unsigned one-byte types both map to byte, so text such as "-1" fails
                // for INT1 and throws.
                case FENROBEXType.INT1:
                case FENROBEXType.UINT1:
                    {
                        byte value;
                        // A HOLE gets a placeholder instead of a parsed value; for the unsigned
                        // and boolean types that placeholder is 0 or false, which only the status
                        // tells apart from a real zero.
                        if (status == DataValueStatus.HOLE)
                        {
                            value = 0;
                        }
                        else if (!byte.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<byte>(value, conftype, status);
                    }
                case FENROBEXType.INT2:
                    {
                        short value;
                        if (status == DataValueStatus.HOLE)
                        {
                            // Signed types use their MinValue as the HOLE placeholder, e.g. -32768
                            // for INT2, while unsigned types use 0.
                            value = short.MinValue;
                        }
                        else if (!short.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<short>(value, conftype, status);
                    }
                case FENROBEXType.UINT2:
                    {
                        ushort value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = 0;
                        }
                        else if (!ushort.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<ushort>(value, conftype, status);
                    }
                case FENROBEXType.INT4:
                    {
                        int value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = int.MinValue;
                        }
                        else if (!int.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<int>(value, conftype, status);
                    }
                case FENROBEXType.UINT4:
                    {
                        uint value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = uint.MinValue;
                        }
                        else if (!uint.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<uint>(value, conftype, status);
                    }
                case FENROBEXType.INT8:
                    {
                        long value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = long.MinValue;
                        }
                        else if (!long.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<long>(value, conftype, status);
                    }
                case FENROBEXType.UINT8:
                    {
                        ulong value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = ulong.MinValue;
                        }
                        else if (!ulong.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<ulong>(value, conftype, status);
                    }
                case FENROBEXType.REAL4:
                    {
                        float value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = float.NaN;
                        }
                        else if (valueSTR.ToUpper().Equals("NAN"))
                        {
                            value = float.NaN;
                        }
                        else if (
                            !float.TryParse(valueSTR, NumberStyles.Any, CultureInfo.InvariantCulture,
                                out value))
                        {
                            // Reached only when the text is neither "NAN" nor parsable under
                            // NumberStyles.Any with the invariant culture; that style takes "." as
                            // decimal point and allows thousands separators and exponents, so
                            // "1.5E3" gives 1500 on any machine locale.
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<float>(value, conftype, status);
                    }
                case FENROBEXType.REAL8:
                    {
                        double value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = double.NaN;
                        }
                        else if (valueSTR.Equals("NAN"))
                        {
                            value = double.NaN;
                        }
                        else if (
                            !double.TryParse(valueSTR, NumberStyles.Any | NumberStyles.Integer,
                                CultureInfo.InvariantCulture, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<double>(value, conftype, status);
                    }
                case FENROBEXType.STRING:
                    // The text is stored unchanged, and a HOLE status gets no special handling for
                    // strings.
                    return new BaseDataValue<string>(valueSTR, conftype, status);
                case FENROBEXType.BOOL:
                    {
                        bool value;
                        if (status == DataValueStatus.HOLE)
                        {
                            value = false;
                        }
                        else if (!bool.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<bool>(value, conftype, status);
                    }
                // PQZTIME is parsed the same way as INT8: a long, with long.MinValue for a HOLE.
                case FENROBEXType.PQZTIME:
                    {
                        long value;

                        if (status == DataValueStatus.HOLE)
                        {
                            value = long.MinValue;
                        }
                        else if (!long.TryParse(valueSTR, out value))
                        {
                            throw new InvalidCastException("cant parse value to its type. " + value + " , " + conftype);
                        }
                        return new BaseDataValue<long>(value, conftype, status);
                    }
                case FENROBEXType.VSTRING:
                    {

                        // Each separator-delimited piece becomes one list entry. The status is not
                        // consulted, and empty pieces between adjacent separators stay as empty
                        // strings.
                        return new BaseDataValue<ListValuesContainer<string>>(
                            new ListValuesContainer<string>(new List<string>(valueSTR.Split(ListValuesContainer<object>.SEPERATOR))), conftype, status);
                    }

                case FENROBEXType.VREAL4:
                    {
                        // Vector parsing ignores the HOLE status: every element must be "NAN" in
                        // exact case or a number, or the whole call throws.
                        var strValues = valueSTR.Split(ListValuesContainer<object>.SEPERATOR);
                        var result = new float[strValues.Length];
                        for (int i = 0; i < result.Length; i++)
                        {
                            if (strValues[i].Equals("NAN"))
                            {
                                result[i] = float.NaN;
                            }
                            else if (
                                !float.TryParse(strValues[i], NumberStyles.Any, CultureInfo.InvariantCulture,
                                    out result[i]))
                            {
                                // The message names the offending element text, so the piece that
                                // failed can be identified.
                                throw new InvalidCastException("cant parse value to its type. " + strValues[i] + " , " + conftype);
                            }
                        }
                        // Elements keep their input order; the float array is copied into a List
                        // for the container.
                        return new BaseDataValue<ListValuesContainer<float>>(
                            new ListValuesContainer<float>(new List<float>(result)), conftype, status);
                    }
                case FENROBEXType.VINT8:
                    {
                        var strValues = valueSTR.Split(ListValuesContainer<object>.SEPERATOR);
                        var result = new long[strValues.Length];
                        for (int i = 0; i < result.Length; i++)
                        {
                            // Elements use NumberStyles.Any with the invariant culture; this
                            // integer vector has no NaN marker.
                            if (!long.TryParse(strValues[i], NumberStyles.Any, CultureInfo.InvariantCulture,
                                    out result[i]))
                            {
                                throw new InvalidCastException("cant parse value to its type. " + strValues[i] + " , " + conftype);
                            }
                        }
                        return new BaseDataValue<ListValuesContainer<long>>(
                            new ListValuesContainer<long>(new List<long>(result)), conftype, status);
                    }
                case FENROBEXType.VINT1:
                    // VINT1 yields null rather than a value, so callers must handle a null result
                    // for this type.
                    return null;

                case FENROBEXType.UNKNOWN:
                default:
                    // UNKNOWN and any type not listed above throw NotSupportedException, with the
                    // type name as the message.
                    throw new NotSupportedException(conftype.ToString());
            }


        }
    }
}
