/*
 * Wraps exceptions raised while talking to the server in a small hierarchy rooted at
 * DataException. Each wrapper keeps the original as InnerException and reuses its message.
 * TranslateException picks the wrapper by type: communication failures and timeouts become
 * CommunicationException, faults sent back by the server become ServerException, and anything else
 * is returned unchanged.
 */
using System;
using System.ServiceModel;

namespace FENROBEX.Server.Common
{
    public static class ClientExceptions
    {
        /// <summary>
        /// Translates fenrobex server/communication exceptions to more descriptive ones.
        /// </summary>
        public static Exception TranslateException(Exception ex)
        { 
            // FaultException derives from WCF's CommunicationException, so it has to be excluded
            // here or server faults would be reported as communication failures. The full
            // namespace is needed because the bare name resolves to the local wrapper class.
            if (ex is System.ServiceModel.CommunicationException && !(ex is FaultException))
                return new CommunicationException(ex);
            else if (ex is TimeoutException)
                return new CommunicationException((TimeoutException)ex);
            else if (ex is FaultException)
                return new ServerException((FaultException)ex);
            return ex;
        }
    }

    public class DataException : System.Exception
    {
        /// <summary>
        /// The inner exception's message becomes this exception's message; a null inner exception
        /// leaves the base class's default message.
        /// </summary>
        public DataException(Exception prmInnerException) 
            : base(prmInnerException != null ? prmInnerException.Message : null, prmInnerException)
        { }
    }

    public class ServerException : DataException
    {
        public ServerException(Exception prmInnerException)
            : base(prmInnerException)
        { }
    }

    public class CommunicationException : DataException
    {
        public CommunicationException(Exception prmInnerException)
            : base(prmInnerException)
        { }
    }

    public class AuthorizationException : DataException
    {
        public AuthorizationException(Exception prmInnerException)
            : base(prmInnerException)
        { }
    }
}
