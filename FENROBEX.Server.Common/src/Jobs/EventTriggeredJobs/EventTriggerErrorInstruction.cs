using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// What happens to an event trigger when its job fails. FireAgain runs it again, while Ignore
    /// leaves it in the error state.
    /// </summary>
    [DataContract]
    public enum EventTriggerErrorInstruction
    {
        [EnumMember]
        FireAgain,            
        
        /// <summary>
        /// Default option; puts your trigger in the error state, therefore it will never fire again
        /// </summary>
        [EnumMember]
        Ignore
    }
}
