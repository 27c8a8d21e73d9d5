using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security;

using System.ServiceProcess;


using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Data.Jobs;

namespace FENROBEX.Server.Common.Jobs
{
    #region JobStatus
    /// <summary>
    /// Holds information about various aspects of the job, the 'bean'
    /// that contains the state of what is considered to be a job.
    /// </summary>
    [DataContract]
    public class JobStatus
    {
        #region Public Methods
        /// <summary>
        /// Construct an empty job Status object.
        /// </summary>
        public JobStatus()
        {

        }

        #endregion Public Methods
        // ========================================================================

        #region Public Properties

        /// <summary>
        /// Returns the trigger type
        /// </summary>
        [DataMember]
        public TriggerTypeEnum TriggerType;

        /// <summary>
        /// Returns the name of the trigger that cause the job of fired
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// Returns the description of the trigger that cause the job of fired
        /// </summary>
        [DataMember]
        public string Description;

        /// <summary>
        /// Returns the job type
        /// </summary>
        [DataMember]
        public string JobType;

        /// <summary>
        /// Determines if the job is executing
        /// </summary>
        [DataMember]
        public bool IsExecuting;

        /// <summary>
        /// Contains the last executution date and time
        /// </summary>
        [DataMember]
        public DateTime LastExecution;

        /// <summary>
        /// Contains the date and time of the next fire time
        /// </summary>
        [DataMember]
        public DateTime NextFireTime;

        /// <summary>
        /// Contains information on the last time it was executed
        /// </summary>
        [DataMember]
        public JobResult LastResult;

        /// <summary>
        /// One entry per running instance of the job. No constructor sets it, so it is null unless
        /// assigned.
        /// </summary>
        [DataMember]
        public List<ExecutingDetails> ExecutingInstances;

        #endregion Public Properties
        // ========================================================================
        // ========================================================================
        
        [DataContract]
        public class ExecutingDetails
        {
            /// <summary>
            /// Identifies one instance within ExecutingInstances.
            /// </summary>
            [DataMember]
            public int InstanceID;

            /// <summary>
            /// No range is enforced on Progress here.
            /// </summary>
            [DataMember]
            public double Progress;

            [DataMember]
            public ExecutionStatus JobExecutionStatus;
        }


        /// <summary>
        /// Data contract enums travel by member name, so renaming a member breaks peers that use
        /// this contract.
        /// </summary>
        [DataContract]
        public enum ExecutionStatus
        {
            [EnumMember]
            Running = 0,
            [EnumMember]
            Canceling = 1
        }

    }

    #endregion jobStatus
}
