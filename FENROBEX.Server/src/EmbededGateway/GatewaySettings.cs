/*
 * Holds a single settable port number and nothing else.
 */
namespace FENROBEX.Server.EmbededGateway
{
    class GatewaySettings
    {
        public int Port { get; set; }
    }
}
