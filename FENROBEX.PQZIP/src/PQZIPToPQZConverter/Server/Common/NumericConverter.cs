using System;
using System.Globalization;

namespace FENROBEX.PQZIPToPQZConverter.Server.Common
{
	/// <summary>
	/// Processes numerical Conversions from value to human readable string or from string to value
	/// </summary>
	public static class NumericConverter
	{
		/// <summary>
		/// Represents the range group of a specific value or string
		/// </summary>
		public enum ValueGroup
		{
			/// <summary>
			/// Not a number
			/// </summary>
			NaN,
			/// <summary>
			/// Infinity
			/// </summary>
			Infinity,
			/// <summary>
			/// smaller than 10^-12
			/// </summary>
			Pico,
			/// <summary>
			/// smaller than 10^-9 and larger than 10^-12
			/// </summary>
			Nano,
			/// <summary>
			/// smaller than 10^-6 and larger than 10^-9
			/// </summary>
			Micro,
			/// <summary>
			/// smaller than 10^-3 and larger than 10^-6
			/// </summary>
			Milli,
			/// <summary>
			/// the default value, smaller than 10^3 and larger than 10^-3
			/// </summary>
			Default,
			/// <summary>
			/// larger than 10^3 and smaller than 10^6
			/// </summary>
			Kilo,
			/// <summary>
			/// larger than 10^6 and smaller than 10^9
			/// </summary>
			Mega,
			/// <summary>
			/// larger than 10^9 and smaller than 10^12
			/// </summary>
			Giga,
			/// <summary>
			/// larger than 10^12
			/// </summary>
			Tera
		}

		/// <summary>
		/// Converts a value to a human readable string
		/// </summary>
		/// <param name="Value">value to convert</param>
		/// <param name="Text">output, string representation</param>
		/// <param name="Group">output, group of value</param>
		private const int DEFAULT_NUMBER_OF_FRACTION_DIGITS = 3;
		/// <summary>
		/// Passes -1 so the default of three fraction digits is used, with milli and micro groups
		/// enabled.
		/// </summary>
		public static void DecimalValue2String(float Value, out string Text, out ValueGroup Group)
		{
			DecimalValue2String(Value, true, CultureInfo.CurrentCulture,-1, out Text, out Group);
		}

		/// <summary>
		/// Converts a value to a human readable string according to the supplied culture information.
		/// </summary>
		/// <param name="Value">value to convert</param>
		/// <param name="culture">the culture to use in formatting to value to the human readable string</param>
		/// <param name="FractionDigits">Number of fractional decimal digits to use to represent the return string</param>
		/// <param name="Text">output, string representation</param>
		/// <param name="Group">output, group of value</param>
		public static void DecimalValue2String(float Value, bool useSmallerThanOneValueGroups, CultureInfo culture, int FractionDigits, out string Text, out ValueGroup Group)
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

			string FancyFormat;

			// A negative digit count selects the default format "F3".
			if (FractionDigits >= 0)
				FancyFormat = 'F' + FractionDigits.ToString();
			else
				FancyFormat = 'F' + DEFAULT_NUMBER_OF_FRACTION_DIGITS.ToString();

			// Zero is handled first, otherwise it would fall into the micro group.
			if (Value == 0)
			{
				Text = Value.ToString(FancyFormat, culture);    
				Group = ValueGroup.Default;
			}

			else if (useSmallerThanOneValueGroups && Math.Abs(Value) * 1000000.0 < 1000)
			{
				// Scaled by one million, e.g. 0.00025 gives "250.000" in the micro group.
				float Vls = (float)(Value * 1000.0 * 1000.0);
				Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Micro;
			}
			else if (useSmallerThanOneValueGroups && Math.Abs(Value) * 1000.0 < 1000)
			{
				float Vls = (float)(Value * 1000.0);
                Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Milli;
			}
			else if (Math.Abs(Value) < 1000)
			{
				Text = Value.ToString(FancyFormat, culture);
				Group = ValueGroup.Default;
			}
			else if ((Math.Abs(Value) / 1000.0) < 1000)
			{
				float Vls = (float)(Value / 1000.0);
				Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Kilo;
			}
			else if ((Math.Abs(Value) / (1000.0 * 1000)) < 1000)
			{
				float Vls = (float)(Value / (1000.0 * 1000));
				Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Mega;
			}
			else if ((Math.Abs(Value) / (1000.0 * 1000 * 1000)) < 1000)
			{
				float Vls = (float)(Value / (1000.0 * 1000 * 1000));
				Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Giga;
			}
			else
			{
				float Vls = (float)(Value / (1000.0 * 1000 * 1000 * 1000));
				Text = Vls.ToString(FancyFormat, culture);
				Group = ValueGroup.Tera;
			}
		}


		/// <summary>
		/// Converts a string to a number in double precision using CultureInfo.InvariantCulture
		/// </summary>
		/// <param name="value">string to be converted</param>
		/// <returns>The number converted</returns>
		public static double String2Double(string value)
		{
			return double.Parse(value, CultureInfo.InvariantCulture);
		}

		public static bool TryString2Double(string value, out double d)
		{
			// NumberStyles.Any accepts signs, thousands separators, currency symbols and exponents
			// with the invariant culture.
			if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out d))
				return true;
			// On failure the output is NaN rather than the zero left by TryParse.
			d = double.NaN;
			return false;
		}

		/// <summary>
		/// Converts a string to a number in single precision using CultureInfo.InvariantCulture
		/// </summary>
		/// <param name="value">string to be converted</param>
		/// <returns>The number converted</returns>
		public static float String2Float(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Tries to convert a string to a number in single precision using CultureInfo.InvariantCulture.NumberFormat
		/// </summary>
		/// <param name="value">string to be converted</param>
		public static bool TryString2Float(string value, out float f)
		{
			if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out f))
				return true;
			f = float.NaN;
			return false;
		}
	}

}
