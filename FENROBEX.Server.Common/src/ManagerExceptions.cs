/*
 * Maps exceptions: communication failures and timeouts become CommunicationException, service
 * faults ServerException; anything else returns unchanged.
 */
using System;
using System.ServiceModel;

namespace FENROBEX.Server.Common
{
    public static class ManagerExceptions
    {
        public static Exception TranslateException(Exception ex)
        {
            // FaultException derives from CommunicationException, so it is excluded here to reach
            // the ServerException branch.
            if (ex is System.ServiceModel.CommunicationException && !(ex is FaultException))
            {
                return new CommunicationException(ex);
            }
            else if (ex is TimeoutException)
            {
                return new CommunicationException(ex);
            }
            else if (ex is FaultException)
            {
                return new ServerException(ex);
            }

            return ex;
        }
    }
}
