using FENROBEX.AddOn.HostView.Tasks.Events;
using System;
using System.Collections.Generic;

namespace FENROBEX.AddOn.HostView.Tasks
{
    /// <summary>
    /// Represents a task interface
    /// </summary>
    public interface ITask : IDisposable
    {
        /// <summary>
        /// Synchronous task run
        /// </summary>
        /// <param name="xmlConfiguration"></param>
        void Run(string xmlConfiguration);

        /// <summary>
        /// Asynchronous task run
        /// </summary>
        /// <param name="xmlConfiguration"></param>
        void RunAsync(string xmlConfiguration);

        /// <summary>
        /// Stop the task
        /// </summary>
        /// <returns></returns>
        IOperationStatus Stop();

        /// <summary>
        /// Suspend the task
        /// </summary>
        /// <returns></returns>
        IOperationStatus Suspend();

        /// <summary>
        /// request the task to resume task the task
        /// </summary>
        /// <returns></returns>
        IOperationStatus Resume();

        /// <summary>
        /// When hostview loads the task this method is called to validate the configuration
        /// </summary>
        /// <param name="xmlConfiguration"></param>
        /// <returns></returns>
        IOperationStatus Validate(string xmlConfiguration);

        /// <summary>
        /// Hostview publishes data to the task
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IOperationStatus Notify(string request);

        /// <summary>
        /// Hostview publish data to the task
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IOperationStatus Notify(byte[] request);

        /// <summary>
        /// When task is done it generates Output
        /// </summary>
        /// <returns></returns>
        IEnumerable<IOutput> GetOutput();

        /// <summary>
        /// Returned the processed device from the configuration
        /// </summary>
        /// <returns></returns>
        IEnumerable<Guid> GetProcessedComponents();

        /// <summary>
        /// Task can communicate with device.
        /// Call this method to issue a request to a device
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        string Request(string request);

        /// <summary>
        /// Task can communicate with device.
        /// Call this method to issue a request to a device
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        byte[] Request(byte[] request);


        /// <summary>
        /// Dispose the task
        /// </summary>
        void Dispose();

        /// <summary>
        /// When task state is changed
        /// </summary>
        event EventHandler<TaskStateChangendArgs> TaskStateChanged;
    }
}
