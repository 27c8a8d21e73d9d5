namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Ids of the headers appended after a channel's raw data when the server stores a chunk
    /// (FENROBEXPhysicalComponent: header count as two bytes, then per header its id byte and a
    /// six-byte value). The harmonics cycle count is the only header written, and nothing in the
    /// sources reads these trailers back, so its id is taken as the first one.
    /// </summary>
    public enum PacketRawMessageHeaders : byte
    {
        HarmonicsNumOfCycles = 1
    }
}
