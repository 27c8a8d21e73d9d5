/*
 * Declares an AuthenticatorException subtype that adds no members of its own, so it differs only
 * by type; each constructor passes its arguments unchanged to the matching base constructor.
 */
namespace FENROBEX.Server.Common.Security.Exceptions
{
    public class AuthenticatorWeakPasswordException : AuthenticatorException
    {
        public AuthenticatorWeakPasswordException()
            : base()
        {
            // Empty
        }

        public AuthenticatorWeakPasswordException(string msg)
            : base(msg)
        {
            // Empty
        }

        public AuthenticatorWeakPasswordException(string msg, System.Exception innerException)
            : base(msg, innerException)
        {
            // Empty
        }
    }
}
