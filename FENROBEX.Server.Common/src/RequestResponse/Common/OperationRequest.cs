using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Server;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.RequestResponse.Manager;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    /// <summary>
    /// Request to perform server operation.
    /// </summary>
    [DataContract]
    [KnownType(typeof(NodeOperationRequest))]
    [KnownType(typeof(SiteOperationRequest))]
    [KnownType(typeof(ServerOperationRequest))]
    [KnownType(typeof(ManagerOperationRequest))]
    [KnownType(typeof(FENROBEXSiteComponentData))]
    [KnownType(typeof(EventTemplate))]
    [KnownType(typeof(SchedulerTrigger))]
    [KnownType(typeof(EventTrigger))]
    [KnownType(typeof(JobTypeEnum))]
    [KnownType(typeof(LogType))]
    [KnownType(typeof(List<int>))]
    [KnownType(typeof(List<string>))]
    //jobs parameter belong here
    [KnownType(typeof(JobParametersBase))]
    [KnownType(typeof(JobReportParameters))]
    [KnownType(typeof(JobNotificationParameters))]
    [KnownType(typeof(JobDeviceAndConfigurationParameters))]
    [KnownType(typeof(JobPQDifParameters))]
    [KnownType(typeof(JobEnergyMeterParameters))]
    //error response parameters
    [KnownType(typeof(ErrorResponse ))]
    //notificaiton messages
    [KnownType(typeof(Dictionary<NotifyMessage.MessageType, List<string>>))]
    [KnownType(typeof(Dictionary<string, byte[]>))]
    [KnownType(typeof(Dictionary<string, AttachmentType>))]
    [KnownType(typeof(NotifyMessage))]
    [KnownType(typeof(Dictionary<string, object> ))]
    [KnownType(typeof(Dictionary<string, string>))]
    [KnownType(typeof(Dictionary<BinaryParameter, float>))]
    [KnownType(typeof(BinaryParameter))]
    [KnownType(typeof(TimeFrameDefinition ))]
    public class OperationRequest<TOperationsType> : BaseRequest
    {
        /// <summary>
        /// Single operation
        /// </summary>
        [DataContract]
        public class Operation
        {
            /// <summary>
            /// Initializes a new instance of the Operation class.
            /// </summary>
            public Operation(TOperationsType OperationType, Dictionary<string, object> Arguments)
            {
                // The dictionary reference is stored as given. A null argument makes AddArgument
                // and both getters throw NullReferenceException.
                this._OperationType = OperationType;
                this._Arguments = Arguments;
            }

            private TOperationsType _OperationType;
            /// <summary>
            /// Which operation to perform
            /// </summary>
            [DataMember]
            public TOperationsType OperationType
            {
                get { return _OperationType; }
                private set { _OperationType = value; }
            }

            private Dictionary<string, object> _Arguments;
            /// <summary>
            /// Operation arguments to perform the operation
            /// </summary>
            [DataMember]
            private Dictionary<string, object> Arguments
            {
                get { return _Arguments; }
                set { _Arguments = value; }
            }

            // * accessing methods * //

            /// <summary>
            /// Adds new argument
            /// </summary>
            /// <param name="Parameter">Argument identifier</param>
            /// <param name="Value">Argument value</param>
            public void AddArgument(string Parameter, object Value)
            {
                // Using the indexer means a duplicate key overwrites the old value instead of
                // throwing.
                _Arguments[Parameter] = Value;
            }

            /// <summary>
            /// Get operation argument
            /// </summary>
            /// <typeparam name="T">Type casting of the argument</typeparam>
            /// <param name="Parameter">Argument identifider</param>
            /// <returns>Argument value</returns>
            public T GetArgument<T>(string Parameter) 
            {
                // Throws KeyNotFoundException when the key is absent, and InvalidCastException
                // when the stored value is not a T. Unboxing needs the exact value type, so a
                // boxed int cannot be read as a long.
                return (T)_Arguments[Parameter];
            }

            /// <summary>
            /// Try Get operation argument
            /// </summary>
            /// <typeparam name="T">Type casting of the argument</typeparam>
            /// <param name="Parameter">Argument identifider</param>
            /// <returns>Argument value</returns>
            public bool TryGetArgument<T>(string Parameter, out T Value)
            {
                object temp;
                // A missing key returns false with default(T). A present key of the wrong type
                // still throws on the cast.
                if (_Arguments.TryGetValue(Parameter, out temp))
                {
                    Value = (T)temp;
                    return true;
                }
                Value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the OperationRequest class.
        /// </summary>
        /// <param name="ID">Request identifier</param>
        public OperationRequest(Guid ID)
            : base(ID)
        {
            // Starts as an empty list, so callers can add operations without a null check.
            _Operations = new List<Operation>();
        }

        protected List<Operation> _Operations;
        /// <summary>
        /// Operations to perform
        /// </summary>
        [DataMember]
        public List<Operation> Operations
        {
            get { return _Operations; }
            private set { _Operations = value; }
        }

    }
}
