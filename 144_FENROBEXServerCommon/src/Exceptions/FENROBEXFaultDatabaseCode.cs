using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Exceptions
{
    /// <summary>
    /// Detail code sent with database faults.
    /// </summary>
    [DataContract]
    public enum FENROBEXFaultDatabaseCode
    {
        [EnumMember]
        GeneralError,
        [EnumMember]
        Offline
    }
}
