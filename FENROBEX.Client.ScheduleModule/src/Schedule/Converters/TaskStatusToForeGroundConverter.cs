/*
 * Maps a boxed task status to a brush for foregrounds in one-way WPF bindings, using the same
 * status grouping as the background converter with stronger colours. Failure states get Red,
 * Success gets Green, the Incomplete, InComplete and Lose states get Brown, and WaitRun and Active
 * get Blue. WaitSchedule gets a brush built from a hex colour string. Null returns null, while
 * unmapped or uncastable values return Black.
 */
using FENROBEX.Data.Tasks.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FENROBEX.Client.Schedule.Converters
{
    /// <summary>
    /// 任务运行状态转换器
    /// </summary>
    public class TaskStatusToForeGroundConverter : IValueConverter
    {
        /// <summary>
        /// 状态转换方法
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            try
            {
                // An incompatible boxed type throws here and is caught below, which returns Black.
                TaskStatus taskStatus = (TaskStatus)value;
                switch (taskStatus)
                {
                    case TaskStatus.Fail:
                    case TaskStatus.MaintainFailed:
                    case TaskStatus.WaitRunFailed:
                        return Brushes.Red;
                    case TaskStatus.WaitSchedule:
                        // Unlike the shared Brushes members, this creates and parses a new,
                        // unfrozen brush on every call for WaitSchedule.
                        return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#717A71"));
                    case TaskStatus.Success:
                        return Brushes.Green;
                    case TaskStatus.Incomplete:
                    // Both Incomplete and InComplete are listed, so either member shows Brown.
                    case TaskStatus.InComplete:
                    case TaskStatus.Lose:
                        return Brushes.Brown;
                    case TaskStatus.WaitRun:
                    case TaskStatus.Active:
                        return Brushes.Blue;
                    default:
                        // Statuses without a case fall back to Black, the same result as a failed
                        // cast.
                        return Brushes.Black;
                }
            }
            catch (Exception ex)
            {
                return Brushes.Black;
            }
        }

        /// <summary>
        /// 反向
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion throws, so the binding must be one-way.
            throw new NotImplementedException();
        }
    }
}
