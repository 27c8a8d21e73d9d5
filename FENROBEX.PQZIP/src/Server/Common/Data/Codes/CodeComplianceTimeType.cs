/*
 * Tells whether a compliance value covers a period or a window.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeComplianceTimeType : byte
    {
        Period,
        Window
    }
}
