using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs
{
    /// <summary>
    /// Defines the properties of a Quartz.Net SchedulerTrigger object
    /// </summary>
    [DataContract]
    public class SchedulerTrigger : Trigger
    {
        /// <summary>
        /// These fields are the data-contract state that is sent to and from the service. The
        /// Schedule trigger type is set by the constructor.
        /// </summary>
        private string _TriggerName;
        private string _TriggerGroup;
        private string _Description;
        private FiringDetails _FiringDetails;
        private MisfireInstructionOption _MisfireInstruction;

        /// <summary>
        /// Default constructor that sets the valid trigger Type 
        /// </summary>
        public SchedulerTrigger():base(TriggerTypeEnum.Schedule)
        {}

        #region Properties

        /// <summary>
        /// Trigger's name 
        /// </summary>
        [DataMember]
        public override string TriggerName
        {
            get { return _TriggerName; }
            set { _TriggerName = value; }
        }

        /// <summary>
        /// Trigger's group name
        /// </summary>
        [DataMember]
        public override string TriggerGroup
        {
            get { return _TriggerGroup; }
            set { _TriggerGroup = value; }
        }

        /// <summary>
        /// Trigger's description
        /// </summary>
        [DataMember]
        public override string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Class that controls the SchedulerTrigger's FiringDetail
        /// </summary>
        [DataMember]
        public FiringDetails FiringDetails
        {
            get { return _FiringDetails; }
            set { _FiringDetails = value; }
        }

        /// <summary>
        /// Trigger's MisfireInstruction.  This specifies what the Quartz.Net Scheduler shoud do 
        /// when a Trigger misfires.  G is for global or general MisfireInstructions that can be used with
        /// all Trigger types.
        /// </summary>
        [DataMember]
        public MisfireInstructionOption MisfireInstruction
        {
            get { return _MisfireInstruction; }
            set { _MisfireInstruction = value; }
        }

        #endregion
    }
}
