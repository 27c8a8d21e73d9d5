/*
 * Turns a boxed DayOfWeek into a translated weekday name for one-way bindings, such as day-of-week
 * column headers. Each weekday is looked up under its own translation key, with the English name
 * as the fallback text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    public class CustomDayOfWeekHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is anything other than a boxed
            // DayOfWeek, for example a boxed int or null.
            switch ((DayOfWeek)value)
			{
                case DayOfWeek.Sunday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday");
                case DayOfWeek.Monday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday");
                case DayOfWeek.Tuesday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Tuesday", "Tuesday");
                case DayOfWeek.Wednesday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Wednesday", "Wednesday");
                case DayOfWeek.Thursday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Thursday", "Thursday");
                case DayOfWeek.Friday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday");
                case DayOfWeek.Saturday:
                    return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday");
                // Reached only for numbers outside 0 to 6 cast to DayOfWeek; these give an empty
                // header.
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only, so a two-way binding that writes back
            // will throw here.
            throw new NotImplementedException();
        }
    }
}
