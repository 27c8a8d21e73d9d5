/*
 * Helpers for chart axes: choose a tick step of 1, 2, 5 or 10 times a power of ten, align the axis
 * start to that step, convert radian angles to the range chosen by AngleModeEnum, and name the
 * matching unit.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Data.CommonUI
{
    public static class DataChartUtils
    {
        /// <summary>
        /// Splits the range into numOfTicks - 1 gaps, then snaps the gap's leading digits, rounded
        /// to two decimals, to 1, 2, 5 or 10. Example: 0 to 100 with 6 ticks gives a gap of 20,
        /// power 10 and leading value 2.0, so the step is 20. 0 to 37 with 5 ticks gives 9.25 with
        /// power 1, so the step is 10.
        /// </summary>
        public static float CalculateStep(float min, float max, int numOfTicks)
        {
            float tickDiff = Math.Abs(max - min) / (float)(numOfTicks - 1);
            var exp = 1.0;
            exp = GetLog10(tickDiff);
            float power = Convert.ToSingle(Math.Pow(10, exp));
            float roundTickDiff = Convert.ToSingle(Math.Round((tickDiff / power),2));
            float factor = 1.0f;
            if (roundTickDiff < 1.5)
            {
                factor = 1.0f;
            }
            else if (roundTickDiff < 3.5)
            {
                factor = 2.0f;
            }
            else if (roundTickDiff < 7.5)
            {
                factor = 5.0f;
            }
            else
            {
                factor = 10.0f;
            }
            return factor * power;
        }

        public static int GetLog10(double number)
        {
            int roundExp;
            // An int cast truncates toward zero, which is wrong for negative logarithms: 0.05 has
            // a log of -1.30, which must floor to -2, whereas the cast gives -1.
            if (number < 1.0)
            {
                roundExp = (int)Math.Floor(Math.Log10(number));
            }
            else
            {
                roundExp = (int)Math.Log10(number);
            }
            return roundExp;
        }

        /// <summary>
        /// Rounds min down to a multiple of step; e.g. min -7, step 5 gives -10.
        /// </summary>
        public static float FindFirstRoundedPoint(float min, float step)
        {
            // C# % keeps the sign of min, so step is added and % applied again to get a remainder
            // of at least zero. Example: min -12, step 5 gives -2, then 3, so the result is -15.
            return min - (((min % step) + step) % step);
        }

        /// <summary>
        /// Values above π are moved down by 2π in the signed modes, so 3π/2 becomes -π/2, or -90 in
        /// the ±180 degree mode. The 0 to 360 mode only scales, so π/2 becomes 90.
        /// </summary>
        public static double ConvertAngleInRadiansToValueAccordingAngeMode(double valueDouble, AngleModeEnum angleMode)
        {
            double value = valueDouble;
            switch (angleMode)
            {
                case AngleModeEnum.FromMinusPiToPiRadians:
                    if (valueDouble > Math.PI)
                    {
                        value = valueDouble - 2 * Math.PI;
                    }
                    break;
                case AngleModeEnum.From0To360Degrees:
                    value = (valueDouble / Math.PI) * 180;
                    break;
                case AngleModeEnum.FromMinus180ToPlus180Degrees:
                    {
                        if (valueDouble > Math.PI)
                        {
                            valueDouble -= 2 * Math.PI;
                        }

                        value = (valueDouble / Math.PI) * 180;
                        break;
                    }

                case AngleModeEnum.From0ToTwoPiRadians:
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Both degree modes get the degrees unit text, and every other mode gets radians.
        /// </summary>
        public static string GetAngleDescription(AngleModeEnum angleMode)
        {
            string angleDesc = string.Empty;
            if (angleMode == AngleModeEnum.From0To360Degrees || angleMode == AngleModeEnum.FromMinus180ToPlus180Degrees)
            {
                angleDesc = UnitsEnum.STD_DEGREES.Description();
            }
            else
            {
                angleDesc = UnitsEnum.STD_RADIANS.Description();
            }
            return angleDesc;
        }
    }
}
