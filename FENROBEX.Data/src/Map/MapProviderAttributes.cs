/*
 * Int identifiers for map provider attributes; only MapProvider is assigned a value, so the rest
 * count up and License is 5.
 */
namespace FENROBEX.Data.Map
{
    public enum MapProviderAttributes : int
    {
        MapProvider = 0,
        MapProviderCode,
        Status,
        Enable,
        Disable,
        License
    }
}
