using System.Runtime.Serialization;

using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;


namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// This is the base class for every trigger.
    /// every trigger has to define its name, group , description and type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(EventTriggeredJobs.EventTrigger))]
    [KnownType(typeof(SchedulerTrigger))]
    public abstract class Trigger
    {
        /// <summary>
        /// Serialized as part of the contract; it is set only through the constructor, so each
        /// subclass fixes its own trigger type when it is built.
        /// </summary>
        [DataMember]
        public TriggerTypeEnum TriggerType;
        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="TriggerType"></param>
        public Trigger(TriggerTypeEnum TriggerType)
        {
            this.TriggerType = TriggerType;
        }
        /// <summary>
        /// Abstract data members let each derived trigger choose its own storage while still
        /// serializing under these names.
        /// </summary>
        [DataMember]
        public abstract string TriggerName { get; set; }
        [DataMember]
        public abstract string TriggerGroup { get; set; }
        [DataMember]
        public abstract string Description { get; set; }
    }
}
