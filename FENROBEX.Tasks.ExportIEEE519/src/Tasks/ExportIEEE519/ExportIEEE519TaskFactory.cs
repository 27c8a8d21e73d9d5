using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// The AddIn name and the AddOnCode, TaskGroup and TaskType values must match the TaskGroup and
    /// TaskType properties below, because the host selects the factory by this qualification data.
    /// </summary>
    [AddIn("ReportIEEE519", Version = "1.0.0.21")]
    [QualificationData("Isolation", "ReportIEEE519AppDomain")]
    [QualificationData("AddOnCode", "ReportIEEE519")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "IEEE519")]
    [QualificationData("DisplayName", "IEEE519 Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportIEEE519TaskFactory : ITaskFactory
    {
        #region Fields

        // Callback fields

        /// <summary>
        /// asyncRequest function using byte[]
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;

        /// <summary>
        /// asyncRequest function using string
        /// </summary>
        private Action<string, Action<string>> _xmlAsyncRequest;

        /// <summary>
        /// request function using byte[]
        /// </summary>
        private Func<byte[], byte[]> _binaryReques;

        /// <summary>
        /// request function using string
        /// </summary>
        private Func<string, string> _xmlRequest;

        /// <summary>
        /// prefix for the translation of the task
        /// </summary>
        private string _preTranslationStr = "FENROBEX.Tasks.ExportIEEE519Task_ExportIEEE519Task";
        #endregion

        #region Properties

        /// <summary>
        /// taskGroup from the interface which is implemented in this assembly's factory.
        /// If you add new CalculationTask class, you have to fix this.
        /// </summary>
        /// <value>
        /// The task group.
        /// </value>
        public string TaskGroup
        {
            get { return "Report"; }
        }

        /// <summary>
        /// taskType from the interface which is implemented in this assembly's factory.
        /// If you add new CalculationTask class, you have to fix this.
        /// </summary>
        /// <value>
        /// The type of the task.
        /// </value>
        public string TaskType
        {
            get { return "IEEE519"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of ExportIEEE519Task class
        /// </summary>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            // Uses the callbacks stored by Initialize, so it must run after Initialize and before
            // Dispose. Otherwise the task receives null callbacks.
            return new ExportIEEE519Task(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        #endregion

        #region Not used methods

        /// <summary>
        /// The status of the factory to provide additional information about state.
        ///            Can contain XML, simple text, or empty string.
        /// </summary>
        public string Status
        {
            // Reading Status always throws.
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Invoked once after AddOn is loaded.
        /// </summary>
        /// <param name="configuration">Configuration string from QualificationData's Configuration tag.</param>
        /// <param name="binaryAsyncRequest">asyncRequest function using byte[].</param>
        /// <param name="xmlAsyncRequest">asyncRequest function using string.</param>
        /// <param name="binaryRequest">request function using byte[].</param>
        /// <param name="xmlRequest">request function using string.</param>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        /// <summary>
        /// This function invoked on FENROBEX console requests.
        /// </summary>
        /// <param name="request">Incoming request string.</param>
        /// <returns>Outgoing response string.</returns>
        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This function invoked on FENROBEX console requests.
        /// </summary>
        /// <param name="request">Incoming request.</param>
        /// <returns>Outgoing response.</returns>
        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checking that user need task license
        /// If any of the task instances require licese, this method returns true.
        /// If user doesn't have license, all of the instances will NOT be created!
        /// </summary>
        /// <value>
        ///   <c>true</c> if [license required]; otherwise, <c>false</c>.
        /// </value>
        public bool IsLicenseRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Will be invoked when Console application has been closed.
        /// </summary>
        public void Dispose()
        {
            // Clears the host callbacks. Instances created earlier keep their own references.
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
        #endregion
    }
}
