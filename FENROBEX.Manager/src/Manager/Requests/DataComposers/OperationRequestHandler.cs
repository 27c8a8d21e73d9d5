using FENROBEX.Server.Common.Manager;
using FENROBEX.Server.Common.RequestResponse.Manager;
using System;
using System.ServiceModel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Configuration;

namespace FENROBEX.Manager.Requests.DataComposers
{
    public static class OperationRequestHandler
    {

        private static object _ServiceStateLock = new object();

        // Handling an operation request coming from the client application
        internal static ManagerOperationResponse DoOperation(ManagerOperationRequest OperationRequest, FENROBEXManager Manager)
        {
            var Res = new ManagerOperationResponse();
            bool res;

            foreach (var Request in OperationRequest.Operations)
            {
                try
                {
                    switch (Request.OperationType)
                    {
                        // Deleting config.xml file
                        case OperationRequestType.Delete_ManagerConfigurationFile:

                            // A failed delete is reported to the client as a false result for that
                            // operation instead of as a fault.
                            res = true;
                            try
                            {
                                Manager.DeleteConfigurationFile();
                            }
                            catch
                            {
                                res = false;
                            }

                            Res.AddOperationResponse(Request.OperationType, res);

                            break;

                        // Restarting server
                        case OperationRequestType.RestartServer:

                            // No result entry is added for a restart, so the response holds
                            // nothing for this operation.
                            Manager.RestartServer();
                            break;

                        // Checking if server is configured
                        case OperationRequestType.CheckConfiguration:
                            bool isConfigured = false;
                            isConfigured = Manager.Server.GetConfiguration<bool>(ConfigParams.IsConfigured);
                            if (isConfigured)
                            {
                                // Once the server reports it is configured, the pending
                                // ConfigurationRequested entry is removed. The configured state
                                // is added as the result entry for this operation.
                                Manager.Server.DeleteConfiguration(ConfigParams.ConfigurationRequested);
                            }
                            Res.AddOperationResponse(Request.OperationType, isConfigured);
                            break;
                        default:
                            // There is no way to get here, the protocol messages contain the operation type
                            //  encoded using a set of defined types
                            throw new NotSupportedException();
                    }
                }
                catch (FaultException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other exception becomes an FENROBEXFault with the Runtime code, and only
                    // its message is passed on to the client.
                    throw new FaultException<FENROBEXFault>(new FENROBEXFault(ex.Message, FENROBEXFaultCode.Runtime));
                }
            }

            return Res;
        }

        

    }
}
