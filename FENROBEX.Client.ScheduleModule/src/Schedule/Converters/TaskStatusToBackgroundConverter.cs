/*
 * Maps a boxed task status to a shared brush for backgrounds in one-way WPF bindings. Fail,
 * MaintainFailed, WaitRunFailed, Incomplete, InComplete and Lose all get Tomato. WaitSchedule gets
 * SlateGray, Success gets DarkSeaGreen, and WaitRun and Active get CornflowerBlue. Null passes
 * through as null, while any status without a case, or a value that cannot be unboxed as
 * TaskStatus, yields Black.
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
    class TaskStatusToBackgroundConverter : IValueConverter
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
                // A boxed value of an incompatible type makes this unboxing cast throw, and the
                // catch below turns that into Black.
                TaskStatus taskStatus = (TaskStatus)value;
                switch (taskStatus)
                {
                    case TaskStatus.Fail:
                    case TaskStatus.MaintainFailed:
                    case TaskStatus.WaitRunFailed:
                        return Brushes.Tomato;
                    case TaskStatus.WaitSchedule:
                        return Brushes.SlateGray;
                    case TaskStatus.Success:
                        return Brushes.DarkSeaGreen;
                    case TaskStatus.Incomplete:
                    // Both the Incomplete and InComplete members are matched here, so either
                    // spelling gets the same colour as the failure states.
                    case TaskStatus.InComplete:
                    case TaskStatus.Lose:
                        return Brushes.Tomato;
                    case TaskStatus.WaitRun:
                    case TaskStatus.Active:
                        return Brushes.CornflowerBlue;
                    // Any status not listed above, including members added to the enum later,
                    // shows Black.
                    default:
                        return Brushes.Black;
                }
            }
            catch (Exception ex)
            {
                // Black here matches the default branch, so a bad input looks the same as an
                // unmapped status.
                return Brushes.Black;
            }
        }

        /// <summary>
        /// 反向
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion throws, so bindings must be one-way.
            throw new NotImplementedException();
        }
    }
}
