using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Tasks;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;

namespace FENROBEX.AddOn.AddInSideAdapters.Tasks
{
    /// <summary>
    /// Adapts a task of a task add-in (FENROBEX.AddOn.Views.Tasks.ITask) to the task contract. The task's
    /// TaskStateChanged events go to every handler the host side registered, as TaskStateData.
    /// </summary>
    public class TaskViewToContractAdapter : ContractBase, ITaskContract
    {
        private readonly ITask _view;
        private readonly List<ContractHandle> _handlers = new List<ContractHandle>();

        public TaskViewToContractAdapter(ITask view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            _view = view;
            _view.TaskStateChanged += OnTaskStateChanged;
        }

        public void Run(string xmlConfiguration)
        {
            _view.Run(xmlConfiguration);
        }

        public void RunAsync(string xmlConfiguration)
        {
            _view.RunAsync(xmlConfiguration);
        }

        public OperationStatusData Stop()
        {
            return StatusAdapters.ViewToContract(_view.Stop());
        }

        public OperationStatusData Suspend()
        {
            return StatusAdapters.ViewToContract(_view.Suspend());
        }

        public OperationStatusData Resume()
        {
            return StatusAdapters.ViewToContract(_view.Resume());
        }

        public OperationStatusData Validate(string xmlConfiguration)
        {
            return StatusAdapters.ViewToContract(_view.Validate(xmlConfiguration));
        }

        public OperationStatusData Notify(string request)
        {
            return StatusAdapters.ViewToContract(_view.Notify(request));
        }

        public OperationStatusData Notify(byte[] request)
        {
            return StatusAdapters.ViewToContract(_view.Notify(request));
        }

        public OutputData[] GetOutput()
        {
            IEnumerable<IOutput> outputs = _view.GetOutput();
            return outputs == null ? null : outputs.Select(StatusAdapters.ViewToContract).ToArray();
        }

        public Guid[] GetProcessedComponents()
        {
            IEnumerable<Guid> components = _view.GetProcessedComponents();
            return components == null ? null : components.ToArray();
        }

        public string Request(string request)
        {
            return _view.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            return _view.Request(request);
        }

        public void AddTaskStateChanged(ITaskStateChangedHandlerContract handler)
        {
            lock (_handlers)
            {
                _handlers.Add(new ContractHandle(handler));
            }
        }

        public void RemoveTaskStateChanged(ITaskStateChangedHandlerContract handler)
        {
            lock (_handlers)
            {
                ContractHandle handle = _handlers.FirstOrDefault(h => h.Contract.RemoteEquals(handler));
                if (handle != null)
                {
                    _handlers.Remove(handle);
                    handle.Dispose();
                }
            }
        }

        public void Dispose()
        {
            _view.TaskStateChanged -= OnTaskStateChanged;
            _view.Dispose();
            lock (_handlers)
            {
                foreach (ContractHandle handle in _handlers)
                {
                    handle.Dispose();
                }
                _handlers.Clear();
            }
        }

        private void OnTaskStateChanged(object sender, TaskStateChangendArgs e)
        {
            TaskStateData state = StatusAdapters.ViewToContract(e == null ? null : e.TaskState);
            ContractHandle[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (ContractHandle handle in handlers)
            {
                ((ITaskStateChangedHandlerContract)handle.Contract).Handler(state);
            }
        }
    }
}
