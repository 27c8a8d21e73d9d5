/*
 * Maps the wizard's MonthNames values one-to-one onto MonthEnum, from January to JAN through
 * December to DEC. The method is static, so it is called on the class with no instance needed, and
 * it throws instead of guessing when a value has no matching case.
 */
using System;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Triggers.Schedule.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    /// <summary>
    /// Convert month name to matching month enum
    /// </summary>
    public class MonthNamesToMonthEnumConverter
    {
        #region Public Methods

        /// <summary>
        /// Convert month name to matching month enum
        /// </summary>
        /// <param name="monthName">the month name to convert</param>
        /// <returns>Convert month name to matching month enum</returns>
        public static MonthEnum ConvertMonthNameIntoMonthEnum(MonthNames monthName)
        {
            // Each listed name returns at once, so no case falls through and the order of the
            // cases has no effect on the result.
            switch (monthName)
            {
                case MonthNames.January:
                    return MonthEnum.JAN;
                case MonthNames.February:
                    return MonthEnum.FEB;
                case MonthNames.March:
                    return MonthEnum.MAR;
                case MonthNames.April:
                    return MonthEnum.APR;
                case MonthNames.May:
                    return MonthEnum.MAY;
                case MonthNames.June:
                    return MonthEnum.JUN;
                case MonthNames.July:
                    return MonthEnum.JUL;
                case MonthNames.August:
                    return MonthEnum.AUG;
                case MonthNames.September:
                    return MonthEnum.SEP;
                case MonthNames.October:
                    return MonthEnum.OCT;
                case MonthNames.November:
                    return MonthEnum.NOV;
                case MonthNames.December:
                    return MonthEnum.DEC;
                // Reached by any MonthNames value without a case, such as an integer cast to the
                // enum. The message is requested from the translation manager by key, with the
                // English text passed alongside as the default.
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_MonthNameNotSupported", "Month name not supported"));
            }
        } 
        #endregion
    }
}
