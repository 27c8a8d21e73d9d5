/*
 * Gives fault codes for the data contract; only the first five carry EnumMember, and
 * DataContractSerializer cannot serialize the unmarked members.
 */
using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Exceptions
{
    [DataContract]
    public enum FENROBEXFaultCode
    {
        [EnumMember]
        GeneralError,
        [EnumMember]
        ArgumentException,
        [EnumMember]
        StatusException,
        [EnumMember]
        DatabaseException,
        [EnumMember]
        AuthenticatorException,
        // Names the server and other parts use.
        SystemError,
        /// <summary>
        /// Unmarked members continue the implicit numbering, so SystemError is 5 and
        /// ServerNotRunning is 6.
        /// </summary>
        ServerNotRunning,
        EmptyRequest,
        DatabaseError,
        GeneralFault,
        AuthenticatorError,
        Unknown,
        UnknownError,
        BadRequest,
        ServerError,
        Runtime
    }
}
