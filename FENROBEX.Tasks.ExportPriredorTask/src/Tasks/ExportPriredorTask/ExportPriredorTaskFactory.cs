/*
 * Makes a report task add-in discoverable through System.AddIn attributes and creates task
 * instances on demand. The host should call Initialize first: it stores four request callbacks
 * that CreateInstance passes, with a fixed prefix string, into each new ExportPriredorTask. Before
 * Initialize or after Dispose, those callbacks are null. Status and both Request overloads throw
 * NotSupportedException.
 */
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using System;
using System.AddIn;
using System.AddIn.Pipeline;

namespace FENROBEX.Tasks.ExportPriredorTask
{
    /// <summary>
    /// The version here must change together with AddonVersion.Version. The qualification pairs are
    /// metadata that a System.AddIn host can read before activating the add-in.
    /// </summary>
    [AddIn("ReportPriredor", Version = "1.0.0.14")]
    [QualificationData("AddOnCode", "ReportPriredor")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "ReportPriredor")]
    [QualificationData("DisplayName", "AU/NZ 61000 Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportPriredorTaskFactory : ITaskFactory
    {
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;
        /// <summary>
        /// Readonly, so every task instance from this factory gets the same value.
        /// </summary>
        private readonly string _preTranslationStr = "FENROBEX.Tasks.ExportPriredorTask_ExportPriredorTask";

        public string TaskGroup => "Report";

        /// <summary>
        /// This differs from the "ReportPriredor" task type in the qualification data, so lookups
        /// by either value see different strings.
        /// </summary>
        public string TaskType => "Priredor";

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportPriredorTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        public string Status
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The configuration argument is ignored. Calling this again replaces the callbacks only
        /// for instances created afterwards, because earlier instances already hold their own
        /// delegate references.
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
            throw new NotSupportedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotSupportedException();
        }

        public bool IsLicenseRequired => false;

        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
