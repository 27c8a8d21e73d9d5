using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Says whether a job runs on a schedule or when an event occurs.
    /// </summary>
    [DataContract]
    public enum TriggerTypeEnum
    {
        [EnumMember]
        Schedule,          
        
        [EnumMember]
        Event,
        // Names the server and other parts use.
        TimedTrigger,
        EventTrigger,
        Scheduled,
        EventTriggered
    }
}
