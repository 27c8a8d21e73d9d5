/*
 * WCF contract for calls to the client: a service-start notice with a key-reload flag, and a
 * stream request/response.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;


namespace FENROBEX.Client.Communication.Interfaces
{
    [ServiceContract()]
    interface IClientListener
    {
        [OperationContract()]
        Task NotifyClientOnStartService(bool isNeedToReloadBinaryKeys);

        [OperationContract()]
        Task<Stream> NotifyClient(Stream request);
    }
}
