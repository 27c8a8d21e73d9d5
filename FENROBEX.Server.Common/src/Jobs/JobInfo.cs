using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Represents a Job definition in the application.
    /// JobInfo contains all static information about the Job and all associated Triggers.
    ///</summary>
    [DataContract]
    public class JobInfo
    {
        #region Ctor

        /// <summary>
        /// DataMap and Triggers are non-null for jobs built in code. DataContractSerializer doesn't
        /// run constructors, so a received job lacking these members has them null.
        /// </summary>
        public JobInfo()
        {
            DataMap = new Dictionary<string, object>();
            Triggers = new List<Trigger>();
        }
        #endregion

        #region Members

        [DataMember]
        public TriggerTypeEnum TriggerType;
        [DataMember]
        public string Name;
        [DataMember]
        public string Group;
        [DataMember]
        public string Description;

        [DataMember]
        public string JobType;
        /// <summary>
        /// Values are typed as object, so every runtime type placed here must be known to the
        /// serializer for the job to cross WCF.
        /// </summary>
        [DataMember]
        public Dictionary<string, Object> DataMap;
        [DataMember]
        public List<Trigger> Triggers;

        [DataMember]
        public JobParametersBase JobParameters; 
        #endregion
    }
}
