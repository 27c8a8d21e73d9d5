/*
 * Add-in entry point that the host finds through the AddIn and QualificationData attributes and
 * uses to create export tasks. Initialize has to run before CreateInstance, because it stores the
 * four request callbacks that each new ExportComtradeTask receives; a task created earlier gets
 * nulls. Dispose clears the callbacks, so tasks created after it also get nulls.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Tasks.ExportComtradeTask.Data;

namespace FENROBEX.Tasks.ExportComtradeTask
{
    /// <summary>
    /// The version here matches AddonVersion.Version, and the qualification entries give the host
    /// the isolation domain, task group, task type and display name.
    /// </summary>
    [AddIn("ExportComtrade", Version = "1.0.0.53")]
    [QualificationData("Isolation", "ExportComtradeAppDomain")]
    [QualificationData("AddOnCode", "ExportComtrade")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "Comtrade")]
    [QualificationData("DisplayName", "Export Comtrade")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("CompyIntelDLL", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportComtradeTaskFactory : ITaskFactory
    {
        public string TaskGroup { get { return "Export"; } }
        public string TaskType { get { return "Comtrade"; } }

        /// <summary>
        /// These callbacks come from Initialize, stay null until then, and are passed unchanged to
        /// every task this factory creates.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportComtradeTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status
        {
            get
            {
                throw new NotImplementedException();
            }
        }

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
            get
            {
                return true;
            }
        }

        //implements IDisposable
        public void Dispose()
        {
            // Only the callback references are held, so clearing them is all the cleanup there is.
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
