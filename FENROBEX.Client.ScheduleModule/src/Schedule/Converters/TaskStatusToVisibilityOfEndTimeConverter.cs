/*
 * Controls the visibility of end-time content by task status for one-way WPF bindings. Only
 * WaitRun and Active hide it, and every other status is Visible, including statuses without a
 * case. Null returns null. A value that cannot be unboxed as TaskStatus returns Hidden, which is
 * the opposite of the default branch for unmapped statuses.
 */
using FENROBEX.Data.Tasks.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    /// <summary>
    /// 任务的状态对于出现的时间图标的函数
    /// </summary>
    public class TaskStatusToVisibilityOfEndTimeConverter : IValueConverter
    {
        /// <summary>
        /// 状态转换的方法
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            try
            {
                // An incompatible boxed type throws here, and the catch below hides the element.
                TaskStatus taskStatus = (TaskStatus)value;
                switch (taskStatus)
                {
                    case TaskStatus.Fail:
                    case TaskStatus.MaintainFailed:
                    case TaskStatus.WaitRunFailed:
                        return Visibility.Visible;
                    case TaskStatus.WaitSchedule:
                        return Visibility.Visible;
                    case TaskStatus.Success:
                        return Visibility.Visible;
                    case TaskStatus.Incomplete:
                    case TaskStatus.InComplete:
                    case TaskStatus.Lose:
                        return Visibility.Visible;
                    // These two states hide the end time, while every other status shows it.
                    case TaskStatus.WaitRun:
                    case TaskStatus.Active:
                        return Visibility.Hidden;
                    default:
                        // Any status not listed is shown, so enum members added later stay
                        // visible.
                        return Visibility.Visible;

                }
            }
            catch (Exception ex)
            {
                // A failed cast gives Hidden, unlike the Visible default for an unknown but valid
                // status.
                return Visibility.Hidden;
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
