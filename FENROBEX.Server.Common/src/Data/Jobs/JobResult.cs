/*
 * Lists job outcomes as data contract members numbered 0 to 7 in order, so inserting a member
 * renumbers the later ones.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data.Jobs
{
    [DataContract]
    public enum JobResult
    {
        [EnumMember]
        Succeeded,
        [EnumMember]
        Failed,
        [EnumMember]
        NoData,
        [EnumMember]
        Error,
        [EnumMember]
        Interrupted,
        [EnumMember]
        Crashed,
        [EnumMember]
        NeverFired,
        [EnumMember]
        CompleteWithErrors
    }
}
