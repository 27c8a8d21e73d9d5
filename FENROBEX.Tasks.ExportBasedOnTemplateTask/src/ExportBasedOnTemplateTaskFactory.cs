/*
 * Exposes the export-based-on-template task to the System.AddIn pipeline and creates its task
 * instances. The host first calls Initialize, which stores four request callbacks: asynchronous
 * and synchronous, each in a binary and an XML form. CreateInstance then passes these callbacks,
 * with the task id and name, into every new ExportBasedOnTemplateTask. Dispose clears the
 * callbacks, so instances created after it receive nulls.
 */
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using System;
using System.AddIn;
using System.AddIn.Pipeline;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask
{
    /// <summary>
    /// The AddIn attribute makes the class discoverable by the System.AddIn pipeline, and each
    /// QualificationData entry is a key/value pair the host can read before it activates the
    /// add-in.
    /// </summary>
    [AddIn("ExportBasedOnTemplate", Version = "1.0.0.14")]
    [QualificationData("Isolation", "ExportBasedOnTemplateAppDomain")]
    [QualificationData("AddOnCode", "ExportBasedOnTemplate")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Export")]
    [QualificationData("TaskType", "BasedOnTemplate")]
    [QualificationData("DisplayName", "Export Based On Template")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportBasedOnTemplateTaskFactory : ITaskFactory
    {
        #region public_properties

        /// <summary>
        /// Same value as the "TaskGroup" qualification entry; the two are kept in sync by hand.
        /// </summary>
        public string TaskGroup { get { return "Export"; } }

        /// <summary>
        /// Same value as the "TaskType" qualification entry; the two are kept in sync by hand.
        /// </summary>
        public string TaskType { get { return "BasedOnTemplate"; } }


        #endregion


        #region public_methods

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            // Uses whatever callbacks the last Initialize or Dispose call left in the fields, so
            // calling this before Initialize gives the task null callbacks.
            return new ExportBasedOnTemplateTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName);
        }

        #endregion


        #region IAddOnBase implementation

        public string Status
        {
            get { throw new NotImplementedException(); }
        }


        /// <summary>
        /// Only stores the delegates; the configuration string is not read here.
        /// </summary>
        public void Initialize(string configuration
            , Action<byte[], Action<byte[]>> binaryAsyncRequest
            , Action<string, Action<string>> xmlAsyncRequest
            , Func<byte[], byte[]> binaryRequest
            , Func<string, string> xmlRequest
            )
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


        public bool IsLicenseRequired { get { return false; } }


        #endregion


        #region IDisposable implementation

        /// <summary>
        /// Nulls the stored callbacks so the factory no longer holds references to the host's
        /// delegates.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }

        #endregion


        #region private_fields

        //Callback for making request async to binary request to execution cycle container
        Action<byte[], Action<byte[]>> _binaryAsyncRequest = null;
        //Callback for making request async to xml request to the execution cycle container
        Action<string, Action<string>> _xmlAsyncRequest = null;
        //Callback for making request synchronious to binary request to the execution cycle containe
        Func<byte[], byte[]> _binaryReques = null;
        //Callback for making request synchronious to xml request to the execution cycle container
        Func<string, string> _xmlRequest = null;

        #endregion
    }
}
