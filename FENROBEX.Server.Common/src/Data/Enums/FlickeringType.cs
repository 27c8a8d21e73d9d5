/*
 * There is no member for 0, so the default value has no name.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum FlickeringType
    {
        PST = 1,
        PLT = 2
    }
}
