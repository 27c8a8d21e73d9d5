using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.AddOn.AddInSideAdapters.Tasks
{
    /// <summary>
    /// Adapts a task factory add-in (FENROBEX.AddOn.Views.Tasks.ITaskFactory) to the task factory contract;
    /// the tasks it creates cross as task contracts.
    /// </summary>
    [AddInAdapter]
    public class TaskFactoryViewToContractAddInAdapter : AddOnBaseViewToContractAdapter, ITaskFactoryContract
    {
        private readonly ITaskFactory _view;

        public TaskFactoryViewToContractAddInAdapter(ITaskFactory view) : base(view)
        {
            _view = view;
        }

        public string TaskGroup
        {
            get { return _view.TaskGroup; }
        }

        public string TaskType
        {
            get { return _view.TaskType; }
        }

        public ITaskContract CreateInstance(Guid taskID, string taskName)
        {
            ITask task = _view.CreateInstance(taskID, taskName);
            return task == null ? null : new TaskViewToContractAdapter(task);
        }
    }
}
