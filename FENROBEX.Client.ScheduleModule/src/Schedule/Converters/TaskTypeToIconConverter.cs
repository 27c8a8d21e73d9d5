/*
 * Picks and loads a task icon from two bound values: a TaskTriggerType at index 0 and a TaskStatus
 * at index 1. The trigger type selects one of the resource path constants. For Schedule the status
 * also matters: WaitSchedule gets its own icon and any other status gets the regular schedule
 * icon. The chosen path is handed to IfrastructuresUtils.LoadImageFromApplicationBin, and its
 * result is returned. A null array, fewer than two values, wrongly typed values, or a trigger
 * without an icon all return null.
 */
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Tasks.Enums;
using System;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.Schedule.Converters
{
    /// <summary>
    /// Meant for a MultiBinding in which the first binding supplies the trigger type and the second
    /// the status. Any values after the second are ignored.
    /// </summary>
    public class TaskTypeToIconConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// 定时任务的Icon
        /// </summary>
        private const string SCHEDULE_TASK_ICON = "Resources_FENROBEX.Client.ScheduleModule\\ScheduleTaskIcon.png";

        /// <summary>
        /// 即时任务的Icon
        /// </summary>
        private const string INSTANT_TASK_ICON = "Resources_FENROBEX.Client.ScheduleModule\\ImmediateTaskIcon.png";

        /// <summary>
        /// 事件驱动任务的Icon
        /// </summary>
        private const string EVENT_BASED_TASK_ICON = "Resources_FENROBEX.Client.ScheduleModule\\EventTaskIcon.png";

        /// <summary>
        /// 等待触发的定时任务的Icon
        /// </summary>
        private const string WAIT_SCHEDULE_TASK_ICON = "Resources_FENROBEX.Client.ScheduleModule\\WaitSchceduleTaskIcon.png";

     

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values==null)
            {
                return null;
            }
            // With a single value the status is missing, so no icon is chosen even when the
            // trigger type alone would decide it.
            if (values.Length < 2)
            {
                return null;
            }

            // The type checks also reject DependencyProperty.UnsetValue, which WPF passes while a
            // MultiBinding source is unresolved, so the result is null and no exception is thrown.
            if(!(values[0] is TaskTriggerType))
            {
                return null;
            }
            TaskTriggerType triggerType = (TaskTriggerType) values[0];
            // The status is required even for trigger types whose icon ignores it.
            if (!(values[1] is FENROBEX.Data.Tasks.Enums.TaskStatus))
            {
                return null;
            }
            FENROBEX.Data.Tasks.Enums.TaskStatus taskStatus = (FENROBEX.Data.Tasks.Enums.TaskStatus)values[1];
            BitmapImage result = null;
            string imagePath = string.Empty;
            switch (triggerType)
            {
                case TaskTriggerType.EventBase:
                    imagePath = EVENT_BASED_TASK_ICON;
                    break;
                case TaskTriggerType.Schedule:
                    // For example, Schedule with WaitSchedule selects WAIT_SCHEDULE_TASK_ICON,
                    // while Schedule with Success selects SCHEDULE_TASK_ICON.
                    imagePath = taskStatus == FENROBEX.Data.Tasks.Enums.TaskStatus.WaitSchedule ? WAIT_SCHEDULE_TASK_ICON : SCHEDULE_TASK_ICON;
                    break;
                case TaskTriggerType.Immediate:
                    imagePath = INSTANT_TASK_ICON;
                    break;
                // None and unknown trigger values leave imagePath empty, so no load is attempted
                // and null is returned.
                case TaskTriggerType.None:
                default:
                    break;
            }
            // The empty check is what turns a trigger without an icon into a null result.
            if (!string.IsNullOrEmpty(imagePath))
            {
                result = IfrastructuresUtils.LoadImageFromApplicationBin(imagePath);
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Reverse conversion throws, so the MultiBinding must be one-way.
            throw new NotImplementedException();
        }
    }
}
