using System;
using System.Windows;
using FENROBEX.Data;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.Client.Schedule.Data
{
    /// <summary>
    /// This class is specific to client - 
    /// server doesn't needs the HasTasksToRun property which is true
    /// if there are selected tasks under this particular task component
    /// </summary>
    public class ClientTaskListData : TaskListData
    {
        /// <summary>
        /// Passes null as the last base argument, so a list entry built this way has no last
        /// instance.
        /// </summary>
        public ClientTaskListData(Guid taskID, string taskName, TaskStatus status, TaskTriggerType triggerType,
            TaskSelectedComponentsAndTags componentsAndTags, string taskAddOnCode, double progress, bool ispopup,
            bool hasTasksToRun, long? nextTime)
            : base(taskID, taskName, status, triggerType, componentsAndTags, taskAddOnCode, progress, ispopup,
                nextTime, null)
        {
            this.HasTasksToRun = hasTasksToRun;
        }

        /// <summary>
        /// Copies every base field, including LastInstance; HasTasksToRun keeps its default of
        /// false.
        /// </summary>
        public ClientTaskListData(TaskListData data)
            : base(data.TaskID, data.TaskName, data.TaskStatus, data.TriggerType, data.TaskComponentsAndTags, data.TaskAddOnCode,
            data.Progress, data.IsPopupNeeded, data.NextExecutionTime, data.LastInstance)
        {
        }

        public bool HasTasksToRun { get; set; }
    }
}
