/*
 * Decides whether an element is shown for a task status, with a string parameter of exactly
 * "Description" selecting a second variant. Failure states, Success and every unlisted status show
 * only the "Description" element. WaitRun does the opposite: the "Description" element is hidden
 * and any other element is shown. WaitSchedule, Incomplete and Lose hide both. Hidden keeps the
 * element's layout space. Null returns null, and a failed cast returns Hidden.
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
    public class TaskStatusToVisibilityConverter : IValueConverter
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
                TaskStatus taskStatus = (TaskStatus)value;
                switch (taskStatus)
                {
                    case TaskStatus.Fail:
                    case TaskStatus.MaintainFailed:
                    case TaskStatus.WaitRunFailed:
                        // Only a string parameter equal to "Description" counts; any other
                        // parameter, including null, takes the Hidden result.
                        if (parameter != null && parameter is string && (string)parameter == "Description")
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Hidden;
                    case TaskStatus.WaitSchedule:
                        return Visibility.Hidden;
                    case TaskStatus.Success:
                        if (parameter != null && parameter is string && (string)parameter == "Description")
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Hidden;
                    // InComplete and Active have no case in this switch, so they fall to the
                    // default branch, which applies the "Description" rule.
                    case TaskStatus.Incomplete:
                    case TaskStatus.Lose:
                        return Visibility.Hidden;
                    case TaskStatus.WaitRun:
                        // Inverted rule: with "Description" WaitRun is Hidden, and with any other
                        // parameter it is Visible.
                        if (parameter != null && parameter is string && (string)parameter == "Description")
                        {
                            return Visibility.Hidden;
                        }
                        return Visibility.Visible;
                    default:
                        // Unlisted statuses behave like failure and success: for example, Active
                        // with "Description" gives Visible and with no parameter gives Hidden.
                        if (parameter != null && parameter is string && (string)parameter == "Description")
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Hidden;

                }
            }
            catch (Exception ex)
            {
                // An incompatible boxed value hides the element whatever the parameter is.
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
