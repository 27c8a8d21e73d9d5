namespace FENROBEX.Server.Common.Security.Exceptions
{
    /// <summary>
    /// 인증 시 Time-out 오류.
    /// </summary>
    public class AuthenticatorTimeoutException : AuthenticatorException
    {
        #region Constructors
        /// <summary>
        /// Carries no message; it is told apart from other authentication errors by its type only.
        /// </summary>
        public AuthenticatorTimeoutException()
        {
        }
        #endregion
    }

}
