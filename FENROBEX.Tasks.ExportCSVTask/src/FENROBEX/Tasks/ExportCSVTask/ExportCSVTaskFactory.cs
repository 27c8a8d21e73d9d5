/*
 * Builds CSV export tasks for an add-in host. The attributes let the System.AddIn pipeline
 * discover the factory and read its grouping, licensing and process settings. The host calls
 * Initialize with four request delegates: binary and XML, each in an asynchronous and a
 * synchronous form. CreateInstance then passes the stored delegates to each new ExportCSVTask,
 * along with that task's ID and name. OperationStatus is a small immutable status value.
 */
using FENROBEX.AddOn.Views;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Tasks.ExportCSVTask.Data;
using System;
using System.AddIn;
using System.AddIn.Pipeline;


namespace FENROBEX.Tasks.ExportCSVTask
{
    /// <summary>
    /// The add-in version comes from AddonVersion.VERSION, so the attribute and the version view
    /// always report the same number.
    /// </summary>
    [AddIn("ExportCSV", Version = AddonVersion.VERSION)]
    [QualificationData("Isolation", "ExportCSVAppDomain")]
    [QualificationData("AddOnCode", "ExportCSV")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "CSV")]
    [QualificationData("DisplayName", "Export CSV")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportCSVTaskFactory : ITaskFactory, IDisposable
    {
        private Action<byte[],Action<byte[]>> _binaryAsyncRequest;
        private Action<string,Action<string>> _xmlAsyncRequest;

        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public string TaskGroup
        {
            get { return "Export"; }
        }
        public string TaskType
        {
            get { return "CSV"; }
        }
        /// <summary>
        /// If this is called before Initialize, every delegate passed to the task is null.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportCSVTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Only stores the delegates; the configuration string is not used.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;

            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }
        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        public bool IsLicenseRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Clearing the fields does not change delegates already passed to tasks created earlier,
        /// but any later CreateInstance call passes nulls.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }

    }

    public class OperationStatus : AddOn.Views.Tasks.IOperationStatus
    {
        private readonly OperationCode _code;
        private readonly string _description;

        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }

        public OperationCode StatusCode { get { return _code; } }
        public string Description { get { return _description; } }

        /// <summary>
        /// Each access builds a new instance with an empty description.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get { return new OperationStatus("", OperationCode.Successfull); }
        }
    }
}
