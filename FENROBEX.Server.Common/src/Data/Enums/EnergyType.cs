/*
 * Energy directions, numbered 0 to 4 with kw_in as the default.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum EnergyType
    {
        kw_in,
        kw_out,
        kVA,
        kVAr_in,
        kVAr_out
    }
}
