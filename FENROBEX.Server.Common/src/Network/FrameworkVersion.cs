/*
 * Lists framework versions as ordinals, from Fx10 at 0 to Fx35 at 4.
 */
namespace FENROBEX.Server.Common.Network
{
    public enum FrameworkVersion
    {
        Fx10,
        Fx11,
        Fx20,
        Fx30,
        Fx35
    }
}
