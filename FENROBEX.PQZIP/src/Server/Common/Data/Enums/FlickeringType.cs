/*
 * Flicker kinds PST (1) and PLT (2); default(FlickeringType) is 0, which matches no member.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum FlickeringType
    {
        PST = 1,
        PLT = 2
    }
}
