/*
 * Translates the wizard's WeekDaysNames into System.DayOfWeek, with one case per day from Sunday
 * to Saturday, and rejects any other value with an ArgumentException.
 */
using System;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    public class WeekDaysNamesToDayOfWeekConverter
    {

        #region Public Methods

        public static DayOfWeek GetDayOfWeek(WeekDaysNames weekDayName)
        {
            switch (weekDayName)
            {
                case WeekDaysNames.Sunday:
                    return DayOfWeek.Sunday;
                case WeekDaysNames.Monday:
                    return DayOfWeek.Monday;
                case WeekDaysNames.Tuesday:
                    return DayOfWeek.Tuesday;
                case WeekDaysNames.Wednesday:
                    return DayOfWeek.Wednesday;
                case WeekDaysNames.Thursday:
                    return DayOfWeek.Thursday;
                case WeekDaysNames.Friday:
                    return DayOfWeek.Friday;
                case WeekDaysNames.Saturday:
                    return DayOfWeek.Saturday;
                // Any value without a case ends here, for instance an integer cast to
                // WeekDaysNames. The message is looked up by translation key, with the English
                // wording passed along as the default.
                default:
                    throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_WeekDaysNamesParameterIsNotValid", "WeekDaysNames parameter is not valid"));
            }
        }

        #endregion 
    }
}
