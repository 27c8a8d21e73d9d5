using System;
using System.AddIn.Pipeline;

namespace FENROBEX.AddOn.Contracts.Tasks
{
    /// <summary>
    /// Contract of a task factory add-on (host view FENROBEX.AddOn.HostView.Tasks.ITaskFactory, add-in view
    /// FENROBEX.AddOn.Views.Tasks.ITaskFactory).
    /// </summary>
    [AddInContract]
    public interface ITaskFactoryContract : IAddOnBaseContract
    {
        ITaskContract CreateInstance(Guid taskID, string taskName);

        string TaskGroup { get; }

        string TaskType { get; }
    }
}
