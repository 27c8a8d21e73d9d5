/*
 * Maps the module's DateTimeResolution onto a DevExpress SchedulerViewType, so a resolution chosen
 * elsewhere can drive the scheduler's active view. Any other input gives null.
 */
using DevExpress.XtraScheduler;
using FENROBEX.Client.Schedule.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    public class FromTimeResolutionToSchedualActiveViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or wrongly typed value, and any resolution other than the three below, falls
            // through to null.
            if (value is DateTimeResolution)
            {
                DateTimeResolution timeResulution = (DateTimeResolution)value;

                switch (timeResulution)
                {
                    case DateTimeResolution.Day:
                        return SchedulerViewType.Day;

                    // A week resolution opens the work-week view, not the full seven-day week
                    // view.
                    case DateTimeResolution.Week:
                        return SchedulerViewType.WorkWeek;

                    case DateTimeResolution.Month:
                        return SchedulerViewType.Month;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back is a no-op that returns null, unlike the module's other converters,
            // which throw.
            return null;
        }
    }
}
