/*
 * Formats measured values as text with SI prefixes chosen by powers of 1000, and formats byte
 * counts with binary units. Format, FormatValueWithoutUnits and RoundValue divide a value by
 * 1000^power. The power is a base-1000 logarithm, truncated toward zero, of the value or of a
 * shared maxValue. GetPrefixKey turns the same power into a MetricPrefix description. NaN,
 * infinities and double.MinValue or MaxValue count as no value and give an empty string.
 */
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Extensions;
using FENROBEX.Data.Common.Units;
using FENROBEX.Translator;
using System;
using System.Globalization;

namespace FENROBEX.Data.Common
{
    public static class NumericFormatUtils
    {
        private const ushort DEFAULT_PRECISION = 3;
        private const long KILO = 1024;
        private const long MEGA = 1048576;  //1024 * KILO
        private const long GIGA = 1073741824; //1024 * MEGA

        /// <summary>
        /// The logarithm is truncated toward zero. For example, 2500 gives 1.13 and so power 1,
        /// while 0.5 gives -0.10 and so power 0. Powers outside -4 to 8 get no prefix.
        /// </summary>
        public static string GetPrefixKey(float? maxValue)
        {
            if (!maxValue.HasValue) { return string.Empty; }
            if (float.IsNaN(maxValue.Value)) { return string.Empty; }
            int power = (int)Math.Log(Math.Abs(maxValue.Value), 1000);
            if (power >= -4 && power <= 8) { return GetPrefixKey(power); }
            return string.Empty;
        }

        /// <summary>
        /// Scaling follows the larger magnitude of value and maxValue, so values measured against
        /// one maximum share a prefix. For example, value 250000 with maxValue 2000000 gives power
        /// 2 and the text 0.25. The prefix itself is not part of the result, and ignoreMetrix skips
        /// scaling and only rounds.
        /// </summary>
        public static string FormatValueWithoutUnits(double value, CultureInfo culture, double? maxValue = null,
            ushort precision = DEFAULT_PRECISION, bool ignoreMetrix = false)
        {
            if (IsValidValue(value))
            {
                if (ignoreMetrix) { return Math.Round(value, precision).ToString(culture); }
                double val;
                if (maxValue != null && IsValidValue(maxValue.Value)) { val = Math.Max(Math.Abs(value), Math.Abs(maxValue.Value)); }
                else { val = value; }

                int power = (int)Math.Log(Math.Abs(val), 1000);
                if (power >= -4 && power <= 8) { value = value / Math.Pow(1000, power); }

                string returnValue = Math.Round(value, precision).ToString(culture);

                return returnValue;
            }
            return string.Empty;
        }

        public static string FormatPercentValueWithoutUnits(double value, CultureInfo culture, ushort precision = DEFAULT_PRECISION)
        {
            if (IsValidValue(value))
            {
                string returnValue = Math.Round(value, precision).ToString(culture);
                return returnValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the rounded value, an optional space, the prefix and the units. Zero returns "0"
        /// plus units at once. Percent units, the translated capacitive and inductive unit texts,
        /// and null units are rounded but never scaled.
        /// </summary>
        public static string Format(this double value, string units, CultureInfo culture, ushort precision = DEFAULT_PRECISION,
            double? maxValue = null, bool addSpaceBetweenValueAndUnits = false)
        {
            string addSpace = string.Empty;
            if (addSpaceBetweenValueAndUnits) { addSpace = " "; }

            if (value == 0) { return "0" + addSpace + units; }

            if (IsValidValue(value))
            {
                string prefix = string.Empty;
                int power = 0;

                bool addMetricPrefix = true;
                if(units == UnitsEnum.STD_PERCENT.Description() ||
                    units == TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", UnitsEnum.CAP.ToString()) ||
                    units == TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", UnitsEnum.IND.ToString()) ||
                    units == null)
                { addMetricPrefix = false; }
                if (addMetricPrefix)
                {
                    double val;
                    if (maxValue != null && IsValidValue(maxValue.Value)) { val = Math.Max(Math.Abs(value), Math.Abs(maxValue.Value)); }
                    else { val = value; }

                    double absValue = Math.Abs(val);
                    // Below 0.1 the prefix comes from counting the decimal shifts needed to reach
                    // 0.1 rather than from a logarithm. For example, 0.004 needs two shifts,
                    // giving Milli. More than eleven shifts matches no case and leaves power 0.
                    if (absValue < 0.1)
                    {
                        int mili = 0;
                        double currentVal = absValue;
                        while (currentVal < 0.1)
                        {
                            currentVal *= 10;
                            mili++;
                        }
                        switch (mili)
                        {
                            case 1:
                            case 2:
                                // The power is the prefix's numeric value from GetByteT, the same
                                // number that GetPrefixKey later casts back to MetricPrefix.
                                power = MetricPrefix.Milli.GetByteT(); ;
                                break;
                            case 3:
                            case 4:
                            case 5:
                                power = MetricPrefix.Micro.GetByteT(); ;
                                break;
                            case 6:
                            case 7:
                            case 8:
                                power = MetricPrefix.Nano.GetByteT(); ;
                                break;
                            case 9:
                            case 10:
                            case 11:
                                power = MetricPrefix.Pico.GetByteT(); ;
                                break;
                        }
                    }
                    else { power = (int)Math.Log(absValue, 1000); }

                    // Values of 0.1 and up use the truncated base-1000 logarithm instead; for
                    // example, 45000 gives power 1 and becomes 45 before rounding to precision.
                    if (power >= -4 && power <= 8) { value = value / Math.Pow(1000, power); }
                }
                return (Math.Round(value, precision).ToString(culture) + addSpace + GetPrefixKey(power) + units);
            }
            return string.Empty;
        }

        /// <summary>
        /// Divides by 1000^power as Format does, so the result matches the number shown beside
        /// GetPrefixKey(power). Powers outside -4 to 8 only round.
        /// </summary>
        public static double RoundValue(double value, int power, int precision = DEFAULT_PRECISION)
        {
            if (power >= -4 && power <= 8) { value = value / Math.Pow(1000, power); }
            return Math.Round(value, precision);
        }

        /// <summary>
        /// Casts the power straight to MetricPrefix and returns its Description. Powers below -4,
        /// and any exception from Description, give an empty string.
        /// </summary>
        public static string GetPrefixKey(int power)
        {
            try
            {
                if (power < -4) { return string.Empty; }
                return ((MetricPrefix)power).Description();
            }
            catch (Exception) { return string.Empty; }
        }

        /// <summary>
        /// Returns the truncated base-1000 logarithm of |value|; for example, -3000000 gives 2.
        /// Zero and invalid values give 0.
        /// </summary>
        public static int GetValuePower(double value)
        {
            int power = 0;
            if (IsValidValue(value))
            {
                if (value != 0)
                {
                    string prefix = string.Empty;
                    power = (int)Math.Log(Math.Abs(value), 1000);
                }
            }
            return power;
        }

        #region Bytes Format
        /// <summary>
        /// Converts a number of bytes to a string in byte, kB, MB, GB or TB.
        /// The value is rounded to the given precision (3 decimal places by default).
        /// </summary>
        public static string FormatBytes(double value, bool includingUnits = true, int precission = -1)
        {
            // Units are chosen by the base-1024 logarithm; for example, 1536 gives log 1.06 and
            // the text "1.5 kB". Zero has a logarithm of negative infinity and so stays in bytes.
            // ToString gets no culture here, so the current culture applies.
            if (double.IsNaN(value) || value == double.MaxValue || value == double.MinValue)
                return string.Empty;
            if (precission < 0) precission = DEFAULT_PRECISION;
            double log = Math.Log(value, KILO);

            if (log < 1.0)
            {
                if (includingUnits) return Math.Round(value, precission).ToString() + " " + "byte";
                else return Math.Round(value, 3).ToString();
            }
            if (log < 2.0)
            {
                if (includingUnits) return Math.Round(value / KILO, precission).ToString() + " " + "kB";
                else return Math.Round(value / KILO, 3).ToString();
            }
            if (log < 3.0)
            {
                if (includingUnits) return Math.Round(value / MEGA, precission).ToString() + " " + "MB";
                else return Math.Round(value / MEGA, precission).ToString();
            }
            if (log < 4.0)
            {
                if (includingUnits) return Math.Round(value / GIGA, precission).ToString() + " " + "GB";
                else return Math.Round(value / GIGA, precission).ToString();
            }

            if (includingUnits) return Math.Round(value / GIGA / KILO, precission).ToString() + " " + "TB";
            else return Math.Round(value / GIGA / KILO, precission).ToString();
        }
        #endregion

        #region private functions
        /// <summary>
        /// Treats NaN, both infinities, and exactly double.MinValue or MaxValue as no value.
        /// </summary>
        static bool IsValidValue(double value)
        {
            return !(double.IsNaN(value) || double.MinValue == value || double.MaxValue == value || double.IsInfinity(value));
        }

        #endregion
    }
}
