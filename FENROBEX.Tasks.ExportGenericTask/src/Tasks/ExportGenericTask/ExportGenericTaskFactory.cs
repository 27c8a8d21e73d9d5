/*
 * Serves as the System.AddIn entry point that the host finds through the AddIn and
 * QualificationData attributes. These attributes give the add-in's code, group, type, display name
 * and out-of-process settings. The host calls Initialize to hand over four request delegates.
 * CreateInstance then builds an ExportGenericTask for each task id and name, passing those
 * delegates and a fixed translation-key prefix. Dispose clears the delegates, so any task created
 * after it receives nulls.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Tasks.ReportTask;

namespace FENROBEX.Tasks.ExportGenericTask
{
    [AddIn("ReportGeneric", Version = "1.0.0.37")]
    [QualificationData("AddOnCode", "ReportGeneric")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "Generic")]
    [QualificationData("DisplayName", "Generic Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportGenericTaskFactory : ITaskFactory, IAddOnBase
    {
        /// <summary>
        /// Handed to every task created here as its preTranslationStr.
        /// </summary>
        private string _preTranslationStr = "FENROBEX.Tasks.ExportGenericTask_ExportGenericTask";
        public string TaskGroup
        {
            get { return "Report"; }
        }

        public string TaskType
        {
            get { return "Generic"; }
        }

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            // Uses whatever delegates Initialize stored last; before Initialize, or after Dispose,
            // all four are null.
            return new ExportGenericTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID: taskID, taskName: taskName, preTranslationStr: _preTranslationStr);
        }

        public string Status { get { throw new NotImplementedException(); } }

        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public void Initialize(string configuration,
            Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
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


        public void Dispose()
        {
            // Releases only the four delegate references, which is everything this factory holds.
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
