/*
 * An add-in factory, described to the host by its attributes, that creates UnitMaintenanceTask
 * instances. The host hands four request delegates to Initialize, which stores them.
 * CreateInstance then passes them with the task ID and name to each new task. Dispose clears the
 * stored references, so the order Initialize, then CreateInstance, then Dispose determines what
 * each task receives.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Net.Http;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonTask;

namespace FENROBEX.Tasks.UnitMaintenanceTask
{
    [AddIn("UnitMaintenance", Version = "1.0.0.25")]
    [QualificationData("Isolation", "UnitMaintenanceAppDomain")]
    [QualificationData("AddOnCode", "UnitMaintenance")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Control")]
    [QualificationData("TaskType", "Unit Maintenance")]
    [QualificationData("DisplayName", "Unit Maintenance")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("RunOnLocal", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class UnitMaintenanceTaskFactory : ITaskFactory
    {
        /// <summary>
        /// These four delegates stay null until Initialize runs and are held only to be forwarded
        /// to created tasks.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest = null;
        private Action<string, Action<string>> _xmlAsyncRequest = null;
        private Func<byte[], byte[]> _binaryReques = null;
        private Func<string, string> _xmlRequest = null;
      
        public string TaskGroup
        {
            //this is used to constrain tasks into groups in the PQIV. 
            get { return "Control"; }
        }

        public string TaskType
        {

            get { return "UnitMaintenance"; }
        }

        public ITask CreateInstance(Guid taskID, string taskName)
        {
           
            // The delegates are passed as they stand at call time, so a task created before
            // Initialize or after Dispose receives nulls.
            return new UnitMaintenanceTask(_binaryAsyncRequest, _xmlAsyncRequest,_binaryReques, _xmlRequest, taskID, taskName);
        }

        public string Status
        {
           
            get
            {
                throw new NotImplementedException();

            }
        }

        public void Initialize(string configuration, Action<byte[],Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
           
            // Only the delegates are stored and the configuration string is not used; a second
            // call replaces the earlier delegates.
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
                 // This matches the IsLicenceRequired value of "false" given in the qualification
                 // attributes.
                 return false;
             }
        }
     

        public void Dispose()
        {
            // This drops only the factory's references; tasks already created keep the delegates
            // they were given.
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
