/*
 * Holds the extra values for one task on a DependencyObject: its status, trigger type, start and
 * end times, a type description, the task Guid and a server key. Each value is a registered
 * dependency property with a CLR wrapper that only calls GetValue or SetValue, so bindings and
 * code read and write the same stored value. No property has a change callback, coercion or
 * validation, so the values are independent and nothing checks that the end comes after the start.
 * An unset instance reads back None, MinValue, an empty string, Guid.Empty or
 * ServerCompositeKey.Empty.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Tasks.Enums;

using System;
using System.Windows;

namespace FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog
{
    /// <summary>
    /// Extra per-task data attached to a scheduler appointment. These are dependency properties so
    /// templates can bind to them.
    /// </summary>
    public class CustomAppointmantData : DependencyObject
    {
        /// <summary>
        /// Undefined is the value used when no status has been assigned.
        /// </summary>
        public static readonly DependencyProperty TaskStatusProperty =
            DependencyProperty.Register("TaskStatus", typeof(TaskStatus), typeof(CustomAppointmantData), new UIPropertyMetadata(TaskStatus.None));

        /// <summary>
        /// This wrapper only forwards to the property system. Bindings and styles call GetValue and
        /// SetValue directly, so any logic added here would be skipped for them.
        /// </summary>
        public TaskStatus TaskStatus
        {
            get { return (TaskStatus)GetValue(TaskStatusProperty); }
            set { SetValue(TaskStatusProperty, value); }
        }

        /// <summary>
        /// An unset trigger reads as TaskTriggerType.None. No coercion limits which enum values can
        /// be stored.
        /// </summary>
        public static readonly DependencyProperty TaskTriggerProperty =
            DependencyProperty.Register("TaskTrigger", typeof(TaskTriggerType), typeof(CustomAppointmantData), new UIPropertyMetadata(TaskTriggerType.None));

        public TaskTriggerType TaskTrigger
        {
            get { return (TaskTriggerType)GetValue(TaskTriggerProperty); }
            set { SetValue(TaskTriggerProperty, value); }
        }

        /// <summary>
        /// DateTime.MinValue marks an unset start time; TaskEndTime uses the same marker.
        /// </summary>
        public static readonly DependencyProperty TaskStartTimeProperty =
            DependencyProperty.Register("TaskStartTime", typeof(DateTime), typeof(CustomAppointmantData), new UIPropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// No callback links this property to TaskEndTime, so setting one time leaves the other
        /// unchanged.
        /// </summary>
        public DateTime TaskStartTime
        {
            get { return (DateTime)GetValue(TaskStartTimeProperty); }
            set { SetValue(TaskStartTimeProperty, value); }
        }

        /// <summary>
        /// The default is an empty string rather than null, though null can still be assigned.
        /// </summary>
        public static readonly DependencyProperty TaskTypeDescriptionProperty =
            DependencyProperty.Register("TaskTypeDescription", typeof(string), typeof(CustomAppointmantData), new UIPropertyMetadata(string.Empty));

        public string TaskTypeDescription
        {
            get { return (string)GetValue(TaskTypeDescriptionProperty); }
            set { SetValue(TaskTypeDescriptionProperty, value); }
        }

        public static readonly DependencyProperty TaskEndTimeProperty =
            DependencyProperty.Register("TaskEndTime", typeof(DateTime), typeof(CustomAppointmantData), new UIPropertyMetadata(DateTime.MinValue));

        public DateTime TaskEndTime
        {
            get { return (DateTime)GetValue(TaskEndTimeProperty); }
            set { SetValue(TaskEndTimeProperty, value); }
        }

        /// <summary>
        /// Guid.Empty means that no task is attached.
        /// </summary>
        public static readonly DependencyProperty TaskIDProperty =
            DependencyProperty.Register("TaskID", typeof(Guid), typeof(CustomAppointmantData), new UIPropertyMetadata(Guid.Empty));

        public Guid TaskID
        {
            get { return (Guid)GetValue(TaskIDProperty); }
            set { SetValue(TaskIDProperty, value); }
        }

        /// <summary>
        /// An instance that never sets a key reads back ServerCompositeKey.Empty from the metadata
        /// default.
        /// </summary>
        public static readonly DependencyProperty ServerKeyProperty =
            DependencyProperty.Register("ServerKey", typeof(ServerCompositeKey), typeof(CustomAppointmantData), new UIPropertyMetadata(ServerCompositeKey.Empty));

        public ServerCompositeKey ServerKey
        {
            get { return (ServerCompositeKey)GetValue(ServerKeyProperty); }
            set { SetValue(ServerKeyProperty, value); }
        }
    }
}
