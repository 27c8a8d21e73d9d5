/*
 * Energy parameters numbered 0 to 4: active in and out, apparent, and reactive in and out.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum EnergyType
    {
        kw_in = 0,
        kw_out,
        kVA,
        kVAr_in,
        kVAr_out
    }
}
