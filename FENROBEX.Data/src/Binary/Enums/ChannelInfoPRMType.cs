namespace FENROBEX.Data.Binary.Enums
{
    /// <summary>
    /// Has 8 bits reperesentation. If binary field format then
    /// [2:0] 001 - unsigned int; 010 - string; 
    /// [3]   0 - value; 1 - array
    /// [4]   1 - has range
    /// [6:5] 00 -  8bit; 01 - 16bit; 10 - 32bit 
    /// [7]   1-5bits are hex
    /// [8]  unicode 
    /// </summary>
    public enum ChannelInfoPRMType: uint
    {
        /// <summary>
        /// The top byte of each value carries the flags; Type also sets 0x10 in that byte, which
        /// marks it as having a range.
        /// </summary>
        Type = 0xD0010001,
        Tag = 0xC0000009,
        Nominal = 0xC0000002,
        MultiplyFactor = 0xC000000B

    }
}
