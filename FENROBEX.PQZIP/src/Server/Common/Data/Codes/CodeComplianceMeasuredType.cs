/*
 * Tells whether a compliance result is a status or a percentage.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeComplianceMeasuredType : byte
    {
        Status = 0,
        Percent = 1
    }
}
