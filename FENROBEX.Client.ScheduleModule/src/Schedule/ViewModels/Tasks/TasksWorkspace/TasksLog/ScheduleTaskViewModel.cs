using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.ViewModels.TasksWorkspace;
using FENROBEX.Data;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using TelroLor;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog
{
    /// <summary>
    /// Represents task view object
    /// </summary>
    public class ScheduleTaskViewModel : TaskViewModelBase
    {
        /// <summary>
        /// GMT Time
        /// </summary>
        private long _utcPQZTimeInTicks;

        /// <summary>
        /// Initializes a new instance of the ScheduleTaskViewModel class
        /// </summary>
        /// <param name="taskID">ID of task</param>
        /// <param name="name">Name of task</param>
        /// <param name="taskType">Type of task</param>
        /// <param name="taskTrigger">Trigger Type of task</param>
        /// <param name="taskStatus">Status of task</param>
        /// <param name="progress">Task progress (percentage)</param>
        /// <param name="startTime">GMT start time of task</param>
        /// <param name="endTime">GMT end time of task</param>
        /// <param name="serverKey">Server key</param>
        /// <param name="taskMessage">Message of task</param>
        /// <param name="pqzStartTime">pqZ start time of task</param>
        public ScheduleTaskViewModel(Guid taskID, string name, string taskType, TaskTriggerType taskTrigger, TaskStatus taskStatus, double progress, DateTime startTime, DateTime endTime, ServerCompositeKey serverKey, string taskMessage, long pqzStartTime, long? taskResult)
            : base(taskID, name, taskType, taskTrigger, taskStatus, progress, serverKey)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            // The local start is computed once, from the UTC start and the offset current at that
            // moment.
            this.LocalStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
            this.TaskMessage = taskMessage;
            this.TaskResult = taskResult;
            // The raw PQZ start ticks are kept only for building ScheduleKey.
            this._utcPQZTimeInTicks = pqzStartTime;
        }

        /// <summary>
        /// Gets or sets local start time of task
        /// </summary>
        public DateTime LocalStartTime { get; set; }

        /// <summary>
        /// Gets or sets GMT start time of task
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets GMT end time of task
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets status of task
        /// </summary>
        public int Status
        {
            // Mirrors TaskStatus as an int; the setter ignores any value.
            get
            {
                return (int)TaskStatus;
            }

            set
            { }
        }

        /// <summary>
        /// Gets the ScheduleKey
        /// </summary>
        public string ScheduleKey
        {
            get
            {
                return CreateKey(TaskID, _utcPQZTimeInTicks);
            }
        }

        /// <summary>
        /// Gets message of task
        /// </summary>
        public string TaskMessage { get; private set; }

        /// <summary>
        /// Create a key based o taskID and startTime
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="pqzTicks"></param>
        /// <returns>Return a key to identify a task</returns>
        public static string CreateKey(Guid taskID, long pqzTicks)
        {
            // The Guid text is followed directly by the tick digits with no separator. For
            // example, ticks 5 append "5" to the 36-character Guid form.
            return taskID + pqzTicks.ToString();
        }

        /// <summary>
        /// Applies a fresh instance report. The attachment map is cleared and refilled rather than
        /// replaced, so holders of the dictionary see the new contents. A null list leaves the map
        /// empty.
        /// </summary>
        public void Update(TaskInstanceStatus taskInstance)
        {
            TaskStatus = taskInstance.Status;
            Progress = taskInstance.Progress;
            var eTime = new PQZDateTime(taskInstance.EndTime);
            // The PQZ minimum maps to DateTime.MinValue instead of being converted.
            if (eTime == PQZDateTime.MinValue)
            {
                EndTime = DateTime.MinValue;
            }
            else
            {
                EndTime = eTime.DateTime;
            }
            this.TaskResult = taskInstance.ResultID;
            if (this.Attachments == null)
            {
                this.Attachments = new Dictionary<string, long>();
            }
            else
            {
                this.Attachments.Clear();
            }
            if (taskInstance.AttachmentsFileNameAndSize != null)
            {
                foreach (var field in taskInstance.AttachmentsFileNameAndSize)
                {
                    // The indexer lets a repeated name keep the last size instead of throwing.
                    Attachments[field.Key] = field.Value;
                }

            }
            // Status is raised too, since it reads TaskStatus. TaskResult and Attachments raise
            // nothing here.
            RaisePropertyChanged(nameof(TaskStatus), nameof(Progress), nameof(EndTime), nameof(Status), nameof(TaskStatusDescription));
        }

    }
}
