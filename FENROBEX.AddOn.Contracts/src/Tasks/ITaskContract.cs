using System;
using System.AddIn.Contract;

namespace FENROBEX.AddOn.Contracts.Tasks
{
    /// <summary>
    /// Contract of a task a task factory created. The TaskStateChanged event crosses as handler contracts the
    /// host side registers.
    /// </summary>
    public interface ITaskContract : IContract
    {
        void Run(string xmlConfiguration);

        void RunAsync(string xmlConfiguration);

        OperationStatusData Stop();

        OperationStatusData Suspend();

        OperationStatusData Resume();

        OperationStatusData Validate(string xmlConfiguration);

        OperationStatusData Notify(string request);

        OperationStatusData Notify(byte[] request);

        OutputData[] GetOutput();

        Guid[] GetProcessedComponents();

        string Request(string request);

        byte[] Request(byte[] request);

        void Dispose();

        void AddTaskStateChanged(ITaskStateChangedHandlerContract handler);

        void RemoveTaskStateChanged(ITaskStateChangedHandlerContract handler);
    }

    /// <summary>Receives the task's state changes on the host side.</summary>
    public interface ITaskStateChangedHandlerContract : IContract
    {
        void Handler(TaskStateData state);
    }
}
