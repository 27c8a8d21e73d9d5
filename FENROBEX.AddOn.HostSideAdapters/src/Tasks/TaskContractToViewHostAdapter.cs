using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.AddOn.HostView.Tasks.Events;

namespace FENROBEX.AddOn.HostSideAdapters.Tasks
{
    /// <summary>
    /// The host's task (FENROBEX.AddOn.HostView.Tasks.ITask) over a task contract. While the host listens to
    /// TaskStateChanged, a handler contract is registered with the task, and each state it receives is raised
    /// with this adapter as the sender.
    /// </summary>
    public class TaskContractToViewHostAdapter : ITask
    {
        private readonly ITaskContract _contract;
        private readonly ContractHandle _handle;
        private readonly object _eventLock = new object();
        private EventHandler<TaskStateChangendArgs> _taskStateChanged;
        private TaskStateChangedHandlerViewToContractHostAdapter _handler;

        public TaskContractToViewHostAdapter(ITaskContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public event EventHandler<TaskStateChangendArgs> TaskStateChanged
        {
            add
            {
                lock (_eventLock)
                {
                    if (_handler == null)
                    {
                        _handler = new TaskStateChangedHandlerViewToContractHostAdapter(this);
                        _contract.AddTaskStateChanged(_handler);
                    }
                    _taskStateChanged += value;
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _taskStateChanged -= value;
                    if (_taskStateChanged == null && _handler != null)
                    {
                        _contract.RemoveTaskStateChanged(_handler);
                        _handler = null;
                    }
                }
            }
        }

        public void Run(string xmlConfiguration)
        {
            _contract.Run(xmlConfiguration);
        }

        public void RunAsync(string xmlConfiguration)
        {
            _contract.RunAsync(xmlConfiguration);
        }

        public IOperationStatus Stop()
        {
            return StatusAdapters.ContractToTaskView(_contract.Stop());
        }

        public IOperationStatus Suspend()
        {
            return StatusAdapters.ContractToTaskView(_contract.Suspend());
        }

        public IOperationStatus Resume()
        {
            return StatusAdapters.ContractToTaskView(_contract.Resume());
        }

        public IOperationStatus Validate(string xmlConfiguration)
        {
            return StatusAdapters.ContractToTaskView(_contract.Validate(xmlConfiguration));
        }

        public IOperationStatus Notify(string request)
        {
            return StatusAdapters.ContractToTaskView(_contract.Notify(request));
        }

        public IOperationStatus Notify(byte[] request)
        {
            return StatusAdapters.ContractToTaskView(_contract.Notify(request));
        }

        public IEnumerable<IOutput> GetOutput()
        {
            OutputData[] outputs = _contract.GetOutput();
            return outputs == null ? null : outputs.Select(StatusAdapters.ContractToView).ToList();
        }

        public IEnumerable<Guid> GetProcessedComponents()
        {
            return _contract.GetProcessedComponents();
        }

        public string Request(string request)
        {
            return _contract.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            return _contract.Request(request);
        }

        public void Dispose()
        {
            try
            {
                _contract.Dispose();
            }
            finally
            {
                _handle.Dispose();
            }
        }

        internal void RaiseTaskStateChanged(TaskStateData state)
        {
            EventHandler<TaskStateChangendArgs> handler = _taskStateChanged;
            if (handler != null)
            {
                handler(this, new TaskStateChangedArgs(StatusAdapters.ContractToView(state)));
            }
        }
    }

    /// <summary>The handler contract by which a task's state changes reach its host adapter.</summary>
    internal class TaskStateChangedHandlerViewToContractHostAdapter : ContractBase, ITaskStateChangedHandlerContract
    {
        private readonly TaskContractToViewHostAdapter _task;

        public TaskStateChangedHandlerViewToContractHostAdapter(TaskContractToViewHostAdapter task)
        {
            _task = task;
        }

        public void Handler(TaskStateData state)
        {
            _task.RaiseTaskStateChanged(state);
        }
    }
}
