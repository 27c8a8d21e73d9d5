/*
 * An AuthenticatorException subtype whose constructors each pass their arguments unchanged to the
 * matching base constructor.
 */
using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
    public class AuthenticatorDatabaseException : AuthenticatorException
    {
        public AuthenticatorDatabaseException() : base() { }
        public AuthenticatorDatabaseException(String msg) : base(msg) { }
        /// <summary>
        /// Keeps the underlying cause reachable through InnerException.
        /// </summary>
        public AuthenticatorDatabaseException(String msg, Exception innerException) : base(msg, innerException) { }
    }
}
