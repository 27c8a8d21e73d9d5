/*
 * Export formats, numbered 0 to 2 with COMTRADE as the default.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum FileFormatType
    {
        COMTRADE, 
        PQDif,
        PQDifXML
    }
}
