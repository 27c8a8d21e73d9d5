namespace FENROBEX.Tasks.ExportPQZTask
{
    using System;
    using System.AddIn;
    using System.AddIn.Pipeline;
    using FENROBEX.AddOn.Views.Tasks;

    /// <summary>
    /// Task factory
    /// </summary>
    [AddIn("ExportPQZ", Version = "1.0.0.48")]
    [QualificationData("Isolation", "ExportPQZAppDomain")]
    [QualificationData("AddOnCode", "ExportPQZ")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "PQZ")]
    [QualificationData("DisplayName", "Export PQZ")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportPQZTaskFactory : ITaskFactory
    {
        /// <summary>
        /// These callbacks come from the host through Initialize and stay null until it runs; every
        /// task created afterwards receives the same references.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        /// <summary>
        /// Task Group
        /// </summary>
        public string TaskGroup => "Export";

        /// <summary>
        /// Task Type
        /// </summary>
        public string TaskType => "PQZ";

        /// <summary>
        /// Create Instance
        /// </summary>
        /// <param name="taskID">Task ID</param>
        /// <param name="taskName">Task Name</param>
        /// <returns></returns>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            // Before Initialize or after Dispose this passes nulls to the task. Each call builds a
            // new task, even for a taskID already used.
            return new ExportPQZTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest,taskID, taskName);
        }
        /// <summary>
        /// Status
        /// </summary>
        public string Status { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Initialize add-in
        /// </summary>
        /// <param name="configuration">Add-In configuration</param>
        /// <param name="binaryAsyncRequest">setter - binary task async request, task set the value</param>
        /// <param name="xmlAsyncRequest">setter - xml task async request, task set the value</param>
        /// <param name="binaryRequest">setter - binary task request, task set the value</param>
        /// <param name="xmlRequest">setter - xml task request, task set the value</param>
        public void Initialize(string configuration,
                               Action<byte[], Action<byte[]>> binaryAsyncRequest,
                               Action<string, Action<string>> xmlAsyncRequest,
                               Func<byte[], byte[]> binaryRequest,
                               Func<string, string> xmlRequest)
        {
            // A repeated Initialize replaces the stored callbacks but not those already passed to
            // created tasks; configuration is not kept.
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        /// <summary>
        /// Request
        /// </summary>
        /// <param name="request">XML request</param>
        /// <returns></returns>
        public string Request(string request)
        {
            // The factory answers no direct XML requests; every call throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Request
        /// </summary>
        /// <param name="request">Binary request</param>
        /// <returns></returns>
        public byte[] Request(byte[] request)
        {
            // Binary requests throw the same way.
            throw new NotImplementedException();
        }

        /// <summary>
        /// True if licence is required
        /// </summary>
        public bool IsLicenseRequired => true;

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // This drops only the factory's references to the host callbacks; tasks created
            // earlier are not touched here.
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
