using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
    /// <summary>
    /// <see cref="Exception"/> to be thrown when actual password doesn't match the one entered by user.
    /// </summary>
    public class AuthenticatorPasswordIncorrectException : AuthenticatorException
    {
        public AuthenticatorPasswordIncorrectException() : base()
        {
        }

        public AuthenticatorPasswordIncorrectException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// All three constructors only forward to AuthenticatorException; this one keeps the
        /// underlying error as the inner exception.
        /// </summary>
        public AuthenticatorPasswordIncorrectException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }
    }
}
