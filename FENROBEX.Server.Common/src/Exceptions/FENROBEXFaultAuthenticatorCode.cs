using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Exceptions
{
    /// <summary>
    /// Detail code sent with authenticator faults.
    /// </summary>
    [DataContract]
    public enum FENROBEXFaultAuthenticatorCode
    {
        [EnumMember]
        AuthorizationError,
        // Names the server and other parts use.
        General
    }
}
