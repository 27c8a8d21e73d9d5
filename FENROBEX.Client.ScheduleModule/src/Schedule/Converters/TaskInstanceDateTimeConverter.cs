/*
 * Formats a DateTime for one-way WPF display, turning DateTime.MinValue into null and everything
 * else into a string. Most values are first shifted from UTC by the client offset held in the
 * shared LocalizationSettings instance. The string is then formatted with a pattern from that
 * instance's time format provider. The binding parameter picks the variant: "time" uses the Task
 * format option, "local" formats the unshifted value with the Mdhms option, and anything else
 * formats the shifted value with Mdhms.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    /// <summary>
    /// 实例时间转换类
    /// </summary>
    public class TaskInstanceDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// 转换方法
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-DateTime value skip all formatting and fall through to the final
            // null.
            if (value is DateTime)
            {

                DateTime dt = (DateTime)value;
                // MinValue is also default(DateTime), so an unset time renders as null instead of
                // a formatted minimum date.
                if (dt == DateTime.MinValue)
                {
                    return null;
                }

                // The shift runs before the parameter is checked, so it is computed even for
                // "local", which then ignores it.
                DateTime clientDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dt);
                if (parameter != null && parameter.ToString() == "time")
                {
                    return clientDateTime.ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Task, true));
                }
                else if (parameter != null && parameter.ToString() == "local")
                {
                    // "local" formats dt as received, without the UTC offset shift applied above.
                    return dt.ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Mdhms, true));
                }

                return clientDateTime.ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Mdhms, true));
            }

            return null;
        }

        /// <summary>
        /// 反向转换方法
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion throws, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
