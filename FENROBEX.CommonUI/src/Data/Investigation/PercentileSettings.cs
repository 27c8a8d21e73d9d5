/*
 * Holds a percentile and its calculation interval, defaulting to B1MIN and 95. Both round-trip
 * through an "interval;percentile" text that uses the invariant culture. FromString keeps each
 * default when its part is missing or does not parse.
 */
using FENROBEX.Data.Measurements.Enums;
using System.Globalization;

namespace FENROBEX.CommonUI.Data.Investigation
{
    public class PercentileSettings
    {
        public CalculationBase Interval { get; set; } = CalculationBase.B1MIN;
        public double Percentile { get; set; } = 95;

        public override string ToString()
        {
            // For example, B1MIN and 99.5 give "B1MIN;99.5". The invariant culture writes a dot
            // decimal separator whatever the current culture, which matches the parsing in
            // FromString.
            return $"{Interval};{Percentile.ToString(CultureInfo.InvariantCulture)}";
        }

        public static PercentileSettings FromString(string value)
        {
            PercentileSettings ret = new PercentileSettings();
            if (!string.IsNullOrEmpty(value))
            {
                string[] split = value.Split(';');
                // Any count of parts other than two, as in "B1MIN;95;x", keeps both defaults. A
                // part that fails to parse, as in "B1MIN;abc", keeps only that part's default.
                if (split.Length == 2)
                {
                    CalculationBase calculationBase;
                    if (System.Enum.TryParse(split[0], out calculationBase))
                    {
                        ret.Interval = calculationBase;
                    }
                    double d;
                    if (double.TryParse(split[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        ret.Percentile = d;
                    }
                }
            }

            return ret;
        }
    }
}
