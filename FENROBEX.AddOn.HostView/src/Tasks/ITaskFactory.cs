using System;

namespace FENROBEX.AddOn.HostView.Tasks
{
    /// <summary>
    /// CreateInstance takes the task ID from the caller rather than generating one. TaskGroup and
    /// TaskType describe the kind of task this factory creates.
    /// </summary>
    public interface ITaskFactory:IDisposable,IAddOnBase
    {
        /// <summary>
        /// Create an instance of a task
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="taskName"></param>
        /// <returns></returns>
        ITask CreateInstance(Guid taskID, string taskName);

        /// <summary>
        /// Returns the TaskGroup type
        /// </summary>
        String TaskGroup { get; }

        /// <summary>
        /// Return the task type name
        /// </summary>
        String TaskType { get; }
    }
}
