/*
 * Two exception types let callers handle network failures and rejected usernames separately while
 * still catching both through the shared AuthenticatorException base. Each one offers an empty
 * constructor, a message constructor, and a message-plus-inner-exception constructor, all passed
 * to the base.
 */
using System;

namespace FENROBEX.Server.Common.Security.Exceptions
{
	public class AuthenticatorNetworkException : AuthenticatorException
	{
		public AuthenticatorNetworkException()
		{
		}
        public AuthenticatorNetworkException(string msg): base(msg)
        {
        }
        public AuthenticatorNetworkException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }
	}
    public class AuthenticatorInvalidUsernameException : AuthenticatorException
    {
        public AuthenticatorInvalidUsernameException()
        {
        }
        public AuthenticatorInvalidUsernameException(string msg)
            : base(msg)
        {
        }
        public AuthenticatorInvalidUsernameException(string msg, Exception innerException): base(msg, innerException)
        {
        }
    }
}
