/*
 * Byte code that picks an arithmetic mean or a root-mean-square average.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum AvgCalculationType : byte
    {
        Arithmetic,
        RMS
    }
}
