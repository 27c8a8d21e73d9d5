/*
 * Export file formats: COMTRADE, PQDif, or PQDifXML.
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
