/*
 * Turns floats into display text scaled by powers of 1000 with a matching ValueGroup, and parses
 * text back to numbers using the invariant culture. DecimalValue2String handles NaN, infinity and
 * zero first. It then picks the first group whose scaled magnitude is below 1000, trying Micro and
 * Milli only when allowed. The Try parsers report failure by returning false with NaN as output.
 */
using System;
using System.Globalization;

namespace FENROBEX.Common
{
    public static class NumericConverter
    {
        /// <summary>
        /// Applies whenever FractionDigits is negative, giving format F3.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_FRACTION_DIGITS = 3;
		
		public enum ValueGroup : int
		{
			NaN = 0,
			Infinity,
			Pico,
			Nano,
			Micro,
			Milli,
			Default,
			Kilo,
			Mega,
			Giga,
			Tera,
		}

		public static void DecimalValue2String(float Value, out string Text, out ValueGroup Group)
		{
			// Uses the current culture with sub-unit groups enabled; -1 selects the default three
			// fraction digits.
			DecimalValue2String(Value, true, CultureInfo.CurrentCulture, -1, out Text, out Group);
		}

        /// <summary>
        /// Formats value to a string and finds correct label
        /// </summary>
        /// <param name="Value">Value</param>
        /// <param name="Text">Formatted text (without label)</param>
        /// <param name="Group">Correct label</param>
        public static void DecimalValue2String(float Value, bool useSmallerThanOneValueGroups, CultureInfo culture, int FractionDigits, out string Text, out ValueGroup Group)
        {
            Text = String.Empty;
            if (Single.IsNaN(Value))
            {
                Text = "NaN";
                Group = ValueGroup.NaN;
                return;
            }

            if (Single.IsInfinity(Value))
            {
                Text = "Infinity";
                Group = ValueGroup.Infinity;
                return;
            }

			string Format;
			// Fixed-point format: FractionDigits 2 gives F2, so 2.5 renders as 2.50 in an
			// invariant culture.
			if (FractionDigits >= 0)
				Format = "F" + FractionDigits.ToString();
			else
				Format = "F" + DEFAULT_NUMBER_OF_FRACTION_DIGITS.ToString();
			
			// Zero is caught here because it would otherwise pass the Micro test below.
			if (Value == 0) {
                Text = Value.ToString(Format, culture);
                Group = ValueGroup.Default;
                return;
            }

			if (useSmallerThanOneValueGroups) {
	            // Micro takes any magnitude below 0.001, however small. For example, 0.0005
	            // becomes 500.000, while 1e-12 prints as 0.000.
	            if (Math.Abs(Value) * 1000000d < 1000) {
	                float Temp = (float) (Value * 1000d * 1000d);
	                Text = Temp.ToString(Format, culture);
					Group = ValueGroup.Micro;
					return;
	            }
	            // Magnitudes from 0.001 to below 1 land here, so 0.25 becomes 250.000 Milli. With
	            // sub-unit groups off, that value falls to Default as 0.250.
	            if (Math.Abs(Value) * 1000d < 1000) {
	                float Temp = (float) (Value * 1000d);
	                Text = Temp.ToString(Format, culture);
					Group = ValueGroup.Milli;
					return;
	            }
			}
			
            // Default
            if (Math.Abs(Value) < 1000) {
                Text = Value.ToString(Format, culture);
                Group = ValueGroup.Default;
                return;
            }

            // Kilo
            if (Math.Abs(Value) / 1000d < 1000) {
                float Temp = (float) (Value / 1000d);
                Text = Temp.ToString(Format, culture);
 				Group = ValueGroup.Kilo;
				return;
           }

            // Mega
            if (Math.Abs(Value) / 1000000d < 1000) {
                float Temp = (float) (Value / 1000000d);
                Text = Temp.ToString(Format, culture);
 				Group = ValueGroup.Mega;
				return;
            }

            // Giga
            if (Math.Abs(Value) / 1000000000d < 1000) {
                float Temp = (float) (Value / 1000000000d);
                Text = Temp.ToString(Format, culture);
 				Group = ValueGroup.Giga;
				return;
            }

            {
                // Everything from 1e12 upward lands here with no higher group, so 5e15 prints as
                // 5000.000 Tera.
                float Temp = (float) (Value / 1000000000000d);
                Text = Temp.ToString(Format, culture);
 				Group = ValueGroup.Tera;
				return;
            }
		}
		
        public static double String2Double(String value)
        {
            // Throws for null or malformed input, and the dot is the decimal separator whatever
            // the current culture.
            return Double.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool TryString2Double(String value, out double d)
        {
            // NumberStyles.Any also admits thousands separators, currency symbols, parentheses and
            // exponents.
            if (Double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out d)) {
                return true;
            }
            // TryParse leaves 0 on failure, and NaN replaces it so a failed parse cannot be taken
            // for zero.
            d = Double.NaN;
            return false;
        }

        public static float String2Float(String value)
        {
            return Single.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool TryString2Float(String value, out float f)
        {
            if (Single.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out f))
            {
                return true;
            }
            // Same as for double: NaN marks the failed parse instead of 0.
            f = Single.NaN;
            return false;
        }
    }
}
