/*
 * Add-in entry point that the host finds through the AddIn and QualificationData attributes.
 * Initialize stores the host's four request callbacks. CreateInstance passes them, with the task
 * ID and name, to each new DataAvailabilityNotificationTask, and Dispose clears them. Initialize
 * therefore has to run before CreateInstance, or tasks receive null callbacks. Status and both
 * direct Request overloads throw NotSupportedException.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTask
{
    /// <summary>
    /// This version string matches AddonVersion.Version.
    /// </summary>
    [AddIn("DataAvailabilityNotification", Version = "1.0.0.8")]
    [QualificationData("Isolation", "DataAvailabilityNotificationTaskAppDomain")]
    [QualificationData("AddOnCode", "DataAvailabilityNotification")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Control")]
    [QualificationData("TaskType", "Data Availability Notification")]
    [QualificationData("DisplayName", "Data Availability Notification")]
    [QualificationData("RunInAnotherProcess", "false")]
    [QualificationData("CompyIntelDLL", "false")]
    [QualificationData("StartWhenServiceStart", "True")]
    [QualificationData("RunOnLocal", "false")]
    public class DataAvailabilityNotificationTaskFactory : ITaskFactory, IAddOnBase, IDisposable
    {
        /// <summary>
        /// These callbacks are set only by Initialize and shared by every task this factory
        /// creates.
        /// </summary>
        Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        Action<string, Action<string>> _xmlAsyncRequest; 
        Func<byte[], byte[]> _binaryReques;
        Func<string, string> _xmlRequest;

        public string TaskGroup
        {
            get { return "Control"; }
        }

        public string TaskType
        {
            get { return ""; }
        }

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new DataAvailabilityNotificationTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status { get { throw new NotSupportedException(); } }

        /// <summary>
        /// The configuration string is not used; only the callbacks are kept.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        public string Request(string request) { throw new NotSupportedException(); }

        public byte[] Request(byte[] request) { throw new NotSupportedException(); }

        public bool IsLicenseRequired { get { return true; } }

        /// <summary>
        /// Tasks created after Dispose receive null callbacks.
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
