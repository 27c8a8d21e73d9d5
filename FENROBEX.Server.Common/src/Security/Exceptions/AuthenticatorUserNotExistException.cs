/*
 * Defines a subtype of AuthenticatorException whose three constructors pass no arguments, a
 * message, or a message and an inner exception straight to the base constructor.
 */
using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
    public class AuthenticatorUserNotExistException : AuthenticatorException
    {
        public AuthenticatorUserNotExistException() : base()
        {
        }
        public AuthenticatorUserNotExistException(String msg) : base(msg)
        {

        }
        public AuthenticatorUserNotExistException(String msg, Exception innerException) : base(msg, innerException)
        {
        }
    }
}
