/*
 * Builds fault location report tasks for an add-in host. The host first calls Initialize, which
 * stores its four request callbacks. Each later CreateInstance passes those callbacks, the task id
 * and name, and a fixed string to a new FaultLocationTask. Dispose clears the callbacks, and the
 * factory's own Status and Request members throw NotSupportedException.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.FaultLocationTasks
{
    [AddIn("ReportFaultLocation", Version = "1.0.0.21")]
    [QualificationData("AddOnCode", "ReportFaultLocation")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "ReportFaultLocation")]
    [QualificationData("DisplayName", "Fault Location Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportFaultLocationTaskFactory : ITaskFactory
    {
        /// <summary>
        /// Fixed string passed unchanged to every task this factory creates.
        /// </summary>
        private const string _preTranslationStr = "FENROBEX.Tasks.ExportEN50160Task_ExportEN50160Task";

        /// <summary>
        /// Set only by Initialize, so tasks created before it runs receive null callbacks.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        public string TaskGroup => "Report";

        public string TaskType => "FaultLocation";

        public ITask CreateInstance(Guid taskID, String taskName)
        {
            // Each call builds a separate task that shares the callback references the fields hold
            // at that moment.
            return new FaultLocationTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        public string Status
        {
            get { throw new NotSupportedException(); }
        }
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


        /// <summary>
        /// 要使用此附加元件(Add-On)特性，是否需要首先激活(点击Active等操作)
        /// </summary>
        public bool IsLicenseRequired => false;

        /// <summary>
        /// Nulling these fields does not alter the references already passed to existing tasks, but
        /// tasks created afterwards get nulls.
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
