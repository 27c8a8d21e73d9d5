using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.HostView.Tasks;

namespace FENROBEX.AddOn.HostSideAdapters.Tasks
{
    /// <summary>
    /// The host's task factory (FENROBEX.AddOn.HostView.Tasks.ITaskFactory) over the task factory contract;
    /// the tasks it creates are host views over task contracts.
    /// </summary>
    [HostAdapter]
    public class TaskFactoryContractToViewHostAdapter : AddOnBaseContractToViewHostAdapter, ITaskFactory
    {
        private readonly ITaskFactoryContract _contract;

        public TaskFactoryContractToViewHostAdapter(ITaskFactoryContract contract) : base(contract)
        {
            _contract = contract;
        }

        public string TaskGroup
        {
            get { return _contract.TaskGroup; }
        }

        public string TaskType
        {
            get { return _contract.TaskType; }
        }

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            ITaskContract task = _contract.CreateInstance(taskID, taskName);
            return task == null ? null : new TaskContractToViewHostAdapter(task);
        }
    }
}
