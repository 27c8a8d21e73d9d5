/*
 * Defines an abstract exception base with two concrete subclasses whose constructors only forward
 * the message and inner exception to Exception, so one catch on the base type handles both
 * subclasses.
 */
using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
    /// <summary>
    /// Abstract, so it is never thrown directly; only a subclass instance can be raised.
    /// </summary>
    public abstract class AuthenticatorException : Exception
    {
        public AuthenticatorException()
			: base()
		{
		}
		public AuthenticatorException(string msg)
			: base(msg)
		{
		}
        public AuthenticatorException(string msg, Exception innerException)
			: base(msg, innerException)
		{
		}
    }

    /// <summary>
    /// Adds no members; only its type tells it apart from its sibling when caught.
    /// </summary>
    public class AuthenticatorUserDeletedException : AuthenticatorException
    {
        public AuthenticatorUserDeletedException()
			: base()
		{
		}
		public AuthenticatorUserDeletedException(string msg)
			: base(msg)
		{
		}
        public AuthenticatorUserDeletedException(string msg, Exception innerException)
			: base(msg, innerException)
		{
		}
    }

    public class AuthenticatorAuthorizationException : AuthenticatorException
    {
        public AuthenticatorAuthorizationException()
			: base()
		{
		}
		public AuthenticatorAuthorizationException(string msg)
			: base(msg)
		{
		}
        public AuthenticatorAuthorizationException(string msg, Exception innerException)
			: base(msg, innerException)
		{
		}
    }
}
