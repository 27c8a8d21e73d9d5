/*
 * Four names, TimeZones to Index, numbered implicitly 0 to 3.
 */
namespace FENROBEX.Data.Configurations.MappingFiles
{
    public enum TimeZoneMappingXMLAttributes
    {
        TimeZones,

        TimeZone,

        Name,

        Index
    }
}
