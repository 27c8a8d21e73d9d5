/*
 * Formats a float with a metric prefix chosen from its magnitude, returning the scaled text and
 * the ValueGroup that names the prefix. It also parses numbers from text in the invariant culture.
 * The formatter tests NaN, infinity and zero first, then walks the thresholds from smallest to
 * largest and stops at the first that fits. The parse helpers either throw on bad input or report
 * failure with a NaN result.
 */
using System;
using System.Linq;
using System.Globalization;

namespace FENROBEX.Server.Common
{
    public static class NumericConverter
    {
        /// <summary>
        /// The formatter returns only NaN, Infinity, Micro, Milli, Default, Kilo, Mega, Giga or
        /// Tera; it never produces the other members.
        /// </summary>
        public enum ValueGroup
        {
            NaN, Infinity, Pico, Nano, Micro, Milli, Default, Kilo, Mega, Giga, Tera,
            // Names the server and other parts use.
            B,
            kB,
            MB
        }

        const int DEFAULT_NUMBER_OF_FRACTION_DIGITS = 3;

        public static void DecimalValue2String(float Value, out string Text, out ValueGroup Group)
        {
            // Short overload: micro and milli groups on, the current culture, and the default of
            // three fraction digits.
            DecimalValue2String(Value, true, CultureInfo.CurrentCulture, -1, out Text, out Group);
        }

        public static void DecimalValue2String(float Value, bool useSmallerThanOneValueGroups,
            CultureInfo culture, int FractionDigits, out string Text, out ValueGroup Group)
        {
            Text = string.Empty;
            if (float.IsNaN(Value))
            {
                Text = "NaN";
                Group = ValueGroup.NaN;
                return;
            }

            if (float.IsInfinity(Value))
            {
                Text = "Infinity";
                Group = ValueGroup.Infinity;
                return;
            }

            string FractionFormat; // "F3"
            // Any negative FractionDigits, such as the -1 the short overload passes, falls back to
            // three digits.
            if (FractionDigits >= 0)
                FractionFormat = "F" + FractionDigits.ToString();
            else
                FractionFormat = "F" + DEFAULT_NUMBER_OF_FRACTION_DIGITS.ToString(); //"F3"

            if (Value == 0.0f)
            {
                Text = Value.ToString(FractionFormat, culture);
                Group = ValueGroup.Default;
                return;
            }

            float Converted;
            if (useSmallerThanOneValueGroups)
            {
                // Applies only when small groups are on. Below 0.001 in magnitude the value is
                // shown in micro, so 0.0005 gives "500.000"; anything tinier still lands here
                // because no pico or nano step is taken. Values below 1 use milli.
                if (Math.Abs(Value) * 1000000.0 < 1000.0)
                {
                    Converted = (float)(Value * 1000.0 * 1000.0);
                    Text = Converted.ToString(FractionFormat, culture);
                    Group = ValueGroup.Micro;
                    return;
                }

                if (Math.Abs(Value) * 1000.0 < 1000.0)
                {
                    Converted = (float)(Value * 1000.0);
                    Text = Converted.ToString(FractionFormat, culture);
                    Group = ValueGroup.Milli;
                    return;
                }
            }

            // The tests use the absolute value, so negatives get the same prefix as positives;
            // with small groups off, values under 1 stay in Default. For example, 12345 fails this
            // test and becomes "12.345" Kilo.
            if (Math.Abs(Value) < 1000.0)
            {
                Text = Value.ToString(FractionFormat, culture);
                Group = ValueGroup.Default;
                return;
            }

            if (Math.Abs(Value) / 1000.0 < 1000.0)
            {
                Converted = (float)(Value / 1000.0);
                Text = Converted.ToString(FractionFormat, culture);
                Group = ValueGroup.Kilo;
                return;
            }

            if (Math.Abs(Value) / 1000000.0 < 1000.0)
            {
                Converted = (float)(Value / 1000000.0);
                Text = Converted.ToString(FractionFormat, culture);
                Group = ValueGroup.Mega;
                return;
            }

            if (Math.Abs(Value) / 1000000000.0 < 1000.0)
            {
                Converted = (float)(Value / 1000000000.0);
                Text = Converted.ToString(FractionFormat, culture);
                Group = ValueGroup.Giga;
                return;
            }

            // Every magnitude at or above 10^12 is shown in Tera, however large.
            Converted = (float)(Value / 1000000000000.0);
            Text = Converted.ToString(FractionFormat, culture);
            Group = ValueGroup.Tera;
        }

        public static double String2Double(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool TryString2Double(string value, out double d)
        {
            // Unlike String2Double, which uses the default float styles and throws on bad text,
            // this accepts NumberStyles.Any and sets the output to NaN on failure instead of
            // TryParse's zero.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out d))
                return true;
            else
            {
                d = double.NaN;
                return false;
            }
        }

        public static float String2Float(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool TryString2Float(string value, out float f)
        {
            if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out f))
                return true;
            else
            {
                f = float.NaN;
                return false;
            }
        }
    }
}
