/*
 * Declares a subtype of AuthenticatorException whose three constructors pass any message and inner
 * exception unchanged to the matching base constructors.
 */
using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
    public class AuthenticatorLoginException : AuthenticatorException
    {
        public AuthenticatorLoginException()
        {
        }

        public AuthenticatorLoginException(string msg)
            : base(msg)
        {
        }

        public AuthenticatorLoginException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }
    }
}
