/*
 * Runs an in-process WCF listener on a per-user named pipe that the server calls back into.
 * OpenHost must be called to start it; after that the same instance serves every call, possibly on
 * several threads at once and not on the UI thread. When the server announces that it has started,
 * the handler optionally reloads binary keys. It then registers the local server as a root server
 * through the data service, retrying until the server is accepted or the attempts run out.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Communication.Interfaces;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{

    /// <summary>
    /// Single mode is required because OpenHost passes this existing instance to ServiceHost.
    /// Multiple concurrency means calls are not serialized.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        Namespace = "FENROBEXClient")]
    public class NotifyClientService : IClientListener
    {
        #region Private Members

        IDataService _service;
        ServiceHost _serviceHost;
        #endregion

        #region Constructor
        public NotifyClientService()
        {
            // The data service must be registered in the service locator before this class is
            // constructed, or construction fails.
            _service = ServiceLocator.Current.GetInstance<IDataService>();
        }
        #endregion

        #region NotifyClient

        public async Task<Stream> NotifyClient(Stream request)
        {
            Stream result = new MemoryStream();
            return result;
        }

        #endregion

        #region NotifyClientOnStartSevice
        public async Task NotifyClientOnStartService(bool isNeedToReloadBinaryKeys)
        {
            try
            {
                if (isNeedToReloadBinaryKeys)
                {
                    FENROBEXClientWorkspace.Instance.ReloadBinaryKeys();
                }

                UILoggerUtils.Log("NotifyClientOnStartService: isNeedToReloadBinaryKeys: " + isNeedToReloadBinaryKeys, global::FENROBEX.Data.Common.Log.LogLevel.Trace, false);

                // Both credential parts are encrypted before they are placed in the server
                // settings.
                string name = global::FENROBEX.Security.Encryption.EncryptWithTripleDES("admin");
                string password = global::FENROBEX.Security.Encryption.EncryptWithTripleDES("<local-server-password>");
                ServerSettings newServerSettings = new ServerSettings(
                    null,
                    string.Format("{0}/FENROBEX5", FENROBEXClientGlobals.FENROBEXLocalServerURLPRefix),
                    new global::FENROBEX.Data.Common.Credentials(name, password), null,
                    Infrastructers.Enums.ConnectionState.Unknown, false, null);
                // Up to seven attempts, each failed one followed by a 2-second wait; if none
                // succeeds the loop has waited 14 seconds in total. An exception from
                // AddRootServer ends the retries and is logged below.
                for (int i = 0; i < 7; i++)
                {
                    if ((await _service.AddRootServer(newServerSettings, CancellationToken.None, false, true)).ResponseStatus == global::FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        break;
                    }
                    await Task.Delay(2000);
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        #endregion

        #region Host
        public void OpenHost()
        {
            try
            {
                // Spaces are removed and the name is appended so that each Windows user gets a
                // separate pipe address. For example, a user name "a b" gives the listen URL
                // followed by "ab".
                string name = Environment.UserName.Replace(" ", "");
                string uriPath = FENROBEXClientGlobals.FENROBEXClientLocalListenURL;
                if (!string.IsNullOrEmpty(name))
                {
                    uriPath += name;
                }
                Uri uriAddress = new Uri(uriPath);
                _serviceHost = new ServiceHost(this, uriAddress);
                // Buffers, messages, strings and arrays are each limited to 16777216 bytes (16
                // MiB), and sends and receives time out after ten minutes.
                var pipeBinding = new NetNamedPipeBinding()
                {
                    Namespace = "FENROBEXServer",
                    Name = "FENROBEXListenOnChangesNamedPipeBinding",
                    MaxBufferSize = 16777216,
                    MaxReceivedMessageSize = 16777216,
                    MaxBufferPoolSize = 16777216,
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                    SendTimeout = new TimeSpan(0, 10, 0),
                    ReceiveTimeout = new TimeSpan(0, 10, 0),
                    ReaderQuotas =
            {
                MaxStringContentLength = 16777216,
                MaxArrayLength = 16777216
            },
                    Security =
            {
                Mode = NetNamedPipeSecurityMode.None
            }
                };

                // The service endpoint sits at the base address itself, so the server must call
                // exactly this per-user URL.
                _serviceHost.AddServiceEndpoint(typeof(IClientListener), pipeBinding, uriPath);

                var MetadataExchangeBehavior = _serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                // Adds the metadata behavior only if it is absent, because adding a duplicate type
                // to the behavior collection throws.
                if (MetadataExchangeBehavior == null)
                {
                    MetadataExchangeBehavior = new ServiceMetadataBehavior();
                    _serviceHost.Description.Behaviors.Add(MetadataExchangeBehavior);
                }
                // Metadata exchange is offered over a named pipe at the same address plus /mex.
                _serviceHost.AddServiceEndpoint(typeof(IMetadataExchange),
                    MetadataExchangeBindings.CreateMexNamedPipeBinding(),
                    uriPath + "/mex");
                _serviceHost.Open();
            }
            catch(Exception ex)
            {
                // Failures such as the address already being in use are only logged, and the host
                // is left unopened.
                UILoggerUtils.LogException(ex, false);
            }
        }
        #endregion
    }

}
