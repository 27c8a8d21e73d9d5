/*
 * Byte-sized two-way range choice, where Low is 0 and High is 1.
 */
namespace FENROBEX.Data.Binary.Chunks.Data.Channels.Enums
{
    public enum HighLowRangeEnum : byte
    {
        Low,
        High
    }
}
