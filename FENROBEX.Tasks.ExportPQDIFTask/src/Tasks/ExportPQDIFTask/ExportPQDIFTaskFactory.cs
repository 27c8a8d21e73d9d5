/*
 * Registers the PQDIF export task as an add-in and builds task instances for the host. Initialize
 * stores four host request callbacks, CreateInstance hands them to each new ExportPQDIFTask, and
 * Dispose clears them. An instance created before Initialize or after Dispose therefore receives
 * null callbacks.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Tasks;
namespace FENROBEX.Tasks.ExportPQDIFTask
{
    /// <summary>
    /// The add-in pipeline uses this metadata to find and qualify the factory, and its Version
    /// matches the string AddonVersion reports.
    /// </summary>
    [AddIn("ExportPQDIF", Version = "1.0.0.49")]
    [QualificationData("Isolation", "ExportPQDIFAppDomain")]
    [QualificationData("AddOnCode", "ExportPQDIF")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "PQDIF")]
    [QualificationData("DisplayName", "Export PQDIF")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportPQDIFTaskFactory : ITaskFactory, IDisposable
    {
        /// <summary>
        /// These host callbacks are set only by Initialize, and the async ones deliver their reply
        /// through a handler instead of a return value.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public string TaskGroup => "Export";

        public string TaskType => "PQDIF";

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportPQDIFTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status => throw new NotImplementedException();

        /// <summary>
        /// Only the four callbacks are kept, and the configuration string is never read.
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

        public bool IsLicenseRequired => false;

        /// <summary>
        /// Tasks already created keep the delegates they were given.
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
