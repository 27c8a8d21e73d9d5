/*
 * Byte-backed scan scope: 0 for all components, 1 for nodes only, 2 for sites only.
 */
namespace FENROBEX.Server.Common.Network.SolsaVel
{
    public enum SolsaVelScannerCode : byte
    {
        AllComponents = 0,
        NodesOnly = 1,
        SitesOnly = 2,
    }
}
