/*
 * Registers the notification add-in with the host and builds NotificationTask instances.
 * Initialize stores the four request callbacks the host supplies, CreateInstance passes those same
 * callbacks to every new task, and Dispose clears them. Calls must therefore follow that order: a
 * task created before Initialize or after Dispose gets null callbacks. The class attributes
 * describe the add-in to the host, including its isolation domain, task group and task type.
 */
using System;

using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Tasks.NotificationTask.Data;
using FENROBEX.Translator;


namespace FENROBEX.Tasks.NotificationTask
{
    [AddIn("Notification", Version = "1.0.0.23")]
    [QualificationData("Isolation", "NotificationTaskAppDomain")]
    [QualificationData("AddOnCode", "Notification")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Control")]
    [QualificationData("TaskType", "Notification")]
    [QualificationData("DisplayName", "Notification")]
    [QualificationData("RunInAnotherProcess", "false")]
    [QualificationData("CompyIntelDLL", "false")]
    [QualificationData("RunOnLocal", "false")]
    public partial class NotificationTaskFactory : ITaskFactory
    {
        /// <summary>
        /// Host request callbacks set in Initialize; every task built by CreateInstance shares
        /// these same references.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public string TaskGroup => "Control";

        /// <summary>
        /// Returns "Notification", matching the TaskType qualification data.
        /// </summary>
        public string TaskType => "Notification";

        /// <summary>
        /// Each call returns a new task given the task ID, the name and the four stored callbacks.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new NotificationTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID,
                taskName);
        }
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        public bool IsLicenseRequired => true;

        /// <summary>
        /// After this, CreateInstance passes null for every callback until Initialize runs again.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }

    }
}
