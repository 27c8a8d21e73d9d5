/*
 * Names argument fault reasons for the data contract: Unknown is 0, Null 1, OutOfRange 2.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Exceptions
{
    [DataContract]
    public enum FENROBEXFaultArgumentCode
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Null,
        [EnumMember]
        OutOfRange
    }
}
