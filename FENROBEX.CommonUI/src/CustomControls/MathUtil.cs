/*
 * Clamps integers into an inclusive range and steps them by one within it. The integers are parsed
 * from text or given directly. IncrementDecrementNumber parses and clamps through ValidateNumber
 * before it steps.
 */
using System;

namespace FENROBEX.CommonUI.CustomControls
{
    class MathUtil
    {
        public static int IncrementDecrementNumber(string num, int minValue, int maxVal, bool increment)
        {

            int currentValue = ValidateNumber(num, minValue, maxVal);

            if (increment)
            {
                // Example: "7" with range 0..7 gives Math.Min(8, 7), which stays 7.
                currentValue = Math.Min(currentValue + 1, maxVal);
            }
            else
            {
                currentValue = Math.Max(currentValue - 1, minValue);
            }

            return currentValue;
        }

        public static int ValidateNumber(string newNum, int minValue, int maxValue)
        {
            if (int.TryParse(newNum, out int currentValue) == false)
            {
                // Unparsable text returns 0 as is, even when 0 lies outside the range.
                return 0;
            }

            return ValidateNumber(currentValue, minValue, maxValue);
        }

        public static int ValidateNumber(int newNum, int minValue, int maxValue)
        {
            newNum = Math.Max(newNum, minValue);
            newNum = Math.Min(newNum, maxValue);

            return newNum;
        }
    }
}
