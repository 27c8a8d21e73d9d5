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
            // Maps one enum to the other by case, never by numeric value, so the two can be
            // numbered differently.
            switch (monthName)
            {
                case MonthNames.January:
                    return MonthEnum.January;
                case MonthNames.February:
                    return MonthEnum.February;
                case MonthNames.March:
                    return MonthEnum.March;
                case MonthNames.April:
                    return MonthEnum.April;
                case MonthNames.May:
                    return MonthEnum.May;
                case MonthNames.June:
                    return MonthEnum.June;
                case MonthNames.July:
                    return MonthEnum.July;
                case MonthNames.August:
                    return MonthEnum.August;
                case MonthNames.September:
                    return MonthEnum.September;
                case MonthNames.October:
                    return MonthEnum.October;
                case MonthNames.November:
                    return MonthEnum.November;
                case MonthNames.December:
                    return MonthEnum.December;
                default:
                    // Any value outside the twelve months, such as one cast from an int, throws
                    // with a translated message.
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_MonthNameNotSupported", "Month name not supported"));
            }
        } 
        #endregion
    }
}
