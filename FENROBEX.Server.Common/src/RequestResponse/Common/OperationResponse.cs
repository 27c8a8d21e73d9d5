/*
 * A generic base for responses that batch the results of several operations. Each result is tagged
 * with an operation kind of type TOperationsType and holds an untyped result. AddOperationResponse
 * appends results, and the list keeps them in the order they were added. Because Response is
 * declared as object, the data-contract serializer must know every concrete type that can appear
 * there. The KnownType list supplies those types, including the subclass responses themselves, so
 * they can be nested as results. ConstrcutionTime records when the response was built, in UTC.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace FENROBEX.Server.Common.RequestResponse.Common
{
    /// <summary>
    /// A new kind of result object must be listed here; otherwise serializing a response that
    /// contains it fails.
    /// </summary>
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(Data.DatabaseDataStatisticsSite))]
    [KnownType(typeof(Data.DatabaseDataStatisticsServer))]
    [KnownType(typeof(Dictionary<string, NotificationService.AttachmentType>))]
    [KnownType(typeof(Dictionary<string, Byte[]>))]
    [KnownType(typeof(Node.NodeOperationResponse))]
    [KnownType(typeof(Site.SiteOperationResponse))]
    [KnownType(typeof(Server.ServerOperationResponse))]
    [KnownType(typeof(Manager.ManagerOperationResponse))]
    [KnownType(typeof(Data.EventTemplates.EventTemplate))]
    [KnownType(typeof(Jobs.JobPQDifParameters))]
    [KnownType(typeof(Jobs.EventTriggeredJobs.EventTrigger))]
    [KnownType(typeof(Data.Enums.JobTypeEnum))]
    [KnownType(typeof(TimeFrameDefinition))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(Jobs.JobInfo))]
    [KnownType(typeof(List<Int32>))]
    [KnownType(typeof(Jobs.JobParametersBase))]
    [KnownType(typeof(Jobs.JobReportParameters))]
    [KnownType(typeof(Jobs.JobNotificationParameters))]
    [KnownType(typeof(Jobs.JobDeviceAndConfigurationParameters))]
    [KnownType(typeof(Data.DatabaseDataStatisticsNode))]
    [KnownType(typeof(Jobs.JobEnergyMeterParameters))]
    [KnownType(typeof(ErrorResponse))]
    [KnownType(typeof(Jobs.SchedulerTriggeredJobs.SchedulerTrigger))]
    [DataContract]
    [KnownType(typeof(DatabaseDataStatisticBase))]
    [KnownType(typeof(Jobs.OutputFileData))]
    public abstract class OperationResponse<TOperationsType> : IResponse
    {
        private List<Operation> _OperationsResults;
        private DateTime        _ConstrcutionTime;

        // The serializer skips this constructor, so after deserialization both values come from
        // the payload.
        public OperationResponse()
        {
            _OperationsResults = new List<Operation>();
            _ConstrcutionTime = DateTime.UtcNow;
        }

        [DataMember]
        public DateTime ConstrcutionTime
        {
            get { return _ConstrcutionTime; }
            set { _ConstrcutionTime = value; }
        }

        [DataMember]
        public List<Operation> OperationsResults
        {
            // The private setter exists for the serializer; callers add entries through
            // AddOperationResponse.
            private set { _OperationsResults = value; }
            get { return _OperationsResults; }
        }

        // No checks are made: the same operation kind can be added more than once, and the
        // response can be null.
        public void AddOperationResponse(TOperationsType OperationsType, object Response)
        {
            _OperationsResults.Add(new Operation(OperationsType, Response));
        }

        // Because it is nested in a generic class, Operation is a distinct type for each
        // TOperationsType.
        [DataContract]
        public class Operation
        {
            private TOperationsType _OperationType;
            private object _Response;

            public Operation(TOperationsType OperationType, object Response)
            {
                _OperationType = OperationType;
                _Response = Response;
            }

            #region Properties

            [DataMember]
            public TOperationsType OperationType
            {
                // The kind cannot be changed from outside after construction, while Response stays
                // writable.
                private set { _OperationType = value; }
                get { return _OperationType; }
            }

            [DataMember]
            public object Response
            {
                set { _Response = value; }
                get { return _Response; }
            }

            #endregion
        }



    }
}
