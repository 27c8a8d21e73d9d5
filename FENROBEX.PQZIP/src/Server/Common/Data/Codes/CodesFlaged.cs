/*
 * Flag on a value: OK, or MissingCycles.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesFlaged : byte
    {
        OK,
        MissingCycles
    }
}
