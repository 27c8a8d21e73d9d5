/*
 * Binds a bool control to an ILCalcTypeEnum property, with the parameter text naming the member
 * the control stands for. Convert returns true only when the bound value is the member the
 * parameter names. ConvertBack turns a true into that member. Text is lowercased before it is
 * compared, so "Total", "total" and "TOTAL" all match.
 */
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ILCalculateTypeToBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter becomes an empty string, which matches no member, so Convert
            // returns false.
            string strParameter = parameter == null ? string.Empty : parameter.ToString();

            if (value is ILCalcTypeEnum)
            {
                switch ((ILCalcTypeEnum)value)
                {
                    case ILCalcTypeEnum.Total:
                        if (strParameter.ToLower() == "total")
                        {
                            return true;
                        }
                        break;

                    case ILCalcTypeEnum.ByPhase:
                        if (strParameter.ToLower() == "byphase")
                        {
                            return true;
                        }
                        break;

                    default:
                        break;
                }
            }


            // A value that is not an ILCalcTypeEnum, or any member other than Total and ByPhase,
            // gives false.
            return false;
        }

        /// <summary>
        /// A true value chooses the type named by the parameter. A non-bool or an unknown parameter
        /// gives ByPhase. False leaves the source unchanged, so the button unchecked by the user's
        /// new choice does not overwrite it.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strParameter = parameter == null ? string.Empty : parameter.ToString();

            // ByPhase is the fallback result, also used for a true value whose parameter names
            // neither member.
            ILCalcTypeEnum calcMode = ILCalcTypeEnum.ByPhase;

            if (value is bool)
            {
                bool boolResult = (bool)value;

                if (boolResult)
                {
                    // For example, true with parameter "Total" gives ILCalcTypeEnum.Total.
                    if (strParameter.ToLower() == "total")
                    {
                        calcMode = ILCalcTypeEnum.Total;
                    }
                    else if (strParameter.ToLower() == "byphase")
                    {
                        calcMode = ILCalcTypeEnum.ByPhase;
                    }
                }
                else
                {
                    return Binding.DoNothing;
                }
            }


            return calcMode;
        }
    }
}
