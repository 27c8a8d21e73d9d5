/*
 * Answers a client's get-parameters request by creating a ManagerGetParametersResponse and walking
 * the requested parameters one by one, each in its own try so that an exception on one is
 * swallowed. The loop adds nothing to the response, which is returned as built.
 */
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Manager;
using FENROBEX.Server.Common.RequestResponse.Manager;
using System;
using System.ServiceModel;

namespace FENROBEX.Manager.Requests.DataComposers
{
    public static class ParametersRequestHandler
    {
        public static ManagerGetParametersResponse GetParameters(ManagerGetParametersRequest Request, FENROBEXManager Manager)
        {
            var Res = new ManagerGetParametersResponse();

            foreach (ManagerParameter requestedParam in Request.Parameters)
            {
                try
                {
                    ManagerParameter param = requestedParam;
                }
                catch (Exception)
                {
                    // Tolerating exceptions when failing to get a specific server parameter
                }
            }

            return Res;
        }
    }
}
