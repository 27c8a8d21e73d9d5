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
        Offline,
        // Names the server and other parts use.
        General,
        ERROR_RECOVERABLE_CONNECTION_PROBLEM,
        ConnectionError
    }
}
