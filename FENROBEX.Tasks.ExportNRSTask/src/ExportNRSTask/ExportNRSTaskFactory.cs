/*
 * Add-in factory for NRS report tasks, discovered through its System.AddIn attributes. The host
 * calls Initialize to hand over four request delegates. The factory stores them and passes them,
 * together with a fixed translation prefix, into each ExportNRSTask that CreateInstance builds.
 * Dispose drops the delegates, so tasks created before Initialize or after Dispose receive nulls.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.CommonTask;
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Tasks.ExportNRSTask
{
    /// <summary>
    /// The TaskGroup and TaskType qualification values match the TaskGroup and TaskType properties
    /// below.
    /// </summary>
    [AddIn("ReportNRS", Version = "1.0.0.61")]
    [QualificationData("Isolation", "ReportNRSAppDomain")]
    [QualificationData("AddOnCode", "ReportNRS")]
    [QualificationData("IsLicenceRequired", "false")]

    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "NRS")]
    [QualificationData("DisplayName", "NRS Report")]

    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportNRSTaskFactory : ITaskFactory
    {
        /// <summary>
        /// Prefix passed to each task and used to build translation keys for report captions.
        /// </summary>
        private string _preTranslationStr = "FENROBEX.Tasks.ExportNRSTask_ExportNRSTask";
        #region private members
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;
        #endregion

        #region ITaskFactory Members

        public string TaskGroup
        {
            get { return "Report"; }
        }

        public string TaskType
        {
            get { return "NRS"; }
        }

        /// <summary>
        /// Each call returns a new task that shares the same stored delegates.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportNRSTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        public string Status
        {
            get { throw new NotImplementedException(); }
        }

        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        #endregion

        #region IConfigurable Members

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IAddin Members

        public bool IsLicenseRequired => false;
        /// <summary>
        /// Clears the delegate references. Tasks that were already created keep the delegates they
        /// were given.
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
}
