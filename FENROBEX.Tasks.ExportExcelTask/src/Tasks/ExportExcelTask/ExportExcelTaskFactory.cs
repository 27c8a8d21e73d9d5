/*
 * Creates Excel export task instances for the add-in host and hands the host's four request
 * callbacks to each one. Initialize stores the callbacks, and CreateInstance passes whatever is
 * stored at that moment. Calling CreateInstance before Initialize or after Dispose therefore gives
 * the new task nulls. The attributes publish the same group, type and licence values that the
 * properties return. OperationStatus is a small immutable result that pairs a description with an
 * operation code.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportExcelTask

{
    /// <summary>
    /// The version here is the same string that AddonVersion.Version returns.
    /// </summary>
    [AddIn("ExportExcel", Version = "1.0.0.72")]
    [QualificationData("Isolation", "ExportExcelAppDomain")]
    [QualificationData("AddOnCode", "ExportExcel")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "Excel")]
    [QualificationData("DisplayName", "Export Excel")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportExcelTaskFactory : ITaskFactory
    {
        Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        Action<string, Action<string>> _xmlAsyncRequest;
        Func<byte[], byte[]> _binaryReques;
        Func<string, string> _xmlRequest;

        #region ITaskFactory Members

        public string TaskGroup
        {
            get
            {
                return "Export";
            }
        }

        public string TaskType
        {
            get
            {
                return "Excel";
            }
        }

        /// <summary>
        /// Each call builds a fresh task and gives its constructor the factory's current callbacks
        /// together with the task ID and name.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportExcelTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion



        #region IAddon

        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        #endregion

        #region IAddonCommunicator

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ILicensedAddon

        public bool IsLicenseRequired
        {
            get { return false; }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Nulling the fields does not change the delegates already passed to earlier tasks; only
        /// tasks created afterwards receive nulls.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }

        #endregion
    }




    public class OperationStatus : IOperationStatus
    {
        /// <summary>
        /// Both fields are readonly, so a status cannot change after construction.
        /// </summary>
        private readonly OperationCode _code;
        private readonly string _description;

        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }

        public OperationCode StatusCode
        {
            get
            {
                return _code;
            }
        }

        public string Description { get { return _description; }}

        /// <summary>
        /// A new instance is built on each access, with an empty description and the Successfull
        /// code.
        /// </summary>
        public static OperationStatus SuccessfullStatus { get { return new OperationStatus("", OperationCode.Successfull); } }
    }
}
