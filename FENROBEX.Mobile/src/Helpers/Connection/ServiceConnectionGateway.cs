using System;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;

namespace FENROBEX.Mobile.Helpers.Connection
{
    /// <summary>
    /// The gateway of a service (server) login: every request goes to the FENROBEX server's REST
    /// interface at URL ({URL}/rpqz/identify, bin, xml) through FENROBEXCommunicationUtils, which
    /// also reconnects when the server no longer knows the session.
    /// </summary>
    public class ServiceConnectionGateway : ConnectionGateway
    {
        public override FENROBEXRequest CreateOpenSessionRequest(string user, string pswrd, bool isAdminCradentials)
        {
            return FENROBEXCommunicationUtils.CreateOpenSessionRequest(user, pswrd);
        }

        public override Tuple<IdentifyResponse, PQZStatus> Identify(string url)
        {
            return FENROBEXCommunicationUtils.Identify(url);
        }

        public override Task<Tuple<IdentifyResponse, PQZStatus>> IdentifyAsync(string url)
        {
            return FENROBEXCommunicationUtils.IdentifyAsync(url, IsHttps);
        }

        public override Tuple<FENROBEXResponse, PQZStatus> SendResponse(FENROBEXRequest request, TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            return FENROBEXCommunicationUtils.SendResponse(URL, request, timeout);
        }

        public override Task<Tuple<FENROBEXResponse, PQZStatus>> SendRequestResponseAsync(FENROBEXRequest request, TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            return FENROBEXCommunicationUtils.SendResponseAsync(URL, request, timeout);
        }

        public override Task<Tuple<FENROBEXResponse, PQZStatus>> SendResponseAsync(FENROBEXRequest request, TimeSpan timeout,
            bool isFromRefresh = false, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            return FENROBEXCommunicationUtils.SendResponseAsync(URL, request, timeout, isFromRefresh);
        }

        protected override Task<Tuple<FENROBEXResponse, PQZStatus>> HandleReconnection(FENROBEXRequest request, TimeSpan timeout,
            Tuple<FENROBEXResponse, PQZStatus> originalResToStatus, GatewayConnectionTypeEnum gatewayConnectionTypeEnum, bool isFromRefresh = false)
        {
            return FENROBEXCommunicationUtils.HandleReconnection(URL, request, timeout, originalResToStatus, isFromRefresh);
        }

        /// <summary>
        /// The server answers with the component's phase angle unit configuration.
        /// </summary>
        public override Task<Tuple<PQZStatus, bool>> IsAngleInDegree(Guid compGuid)
        {
            return FENROBEXApplication.IsAngleInDegree(compGuid);
        }
    }
}
