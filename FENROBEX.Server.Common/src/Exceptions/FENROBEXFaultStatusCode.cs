/*
 * Lists service states for the data contract, numbered 0 for Stopped through 5 for Paused in
 * declaration order.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Exceptions
{
    [DataContract]
    public enum FENROBEXFaultStatusCode
    {
        [EnumMember]
        Stopped,

        [EnumMember]
        Stopping,

        [EnumMember]
        Running,

        [EnumMember]
        Starting,

        [EnumMember]
        Pausing,

        [EnumMember]
        Paused
    }
}
