namespace FENROBEX.Server.MathProcessor.Enums
{
    /// <summary>
    /// The enum is backed by a ushort. Ignore takes the top byte value 0xff, which keeps it apart
    /// from the low status codes.
    /// </summary>
    public enum CalculatedStatus : ushort
    {
        Ok,
        PartialData, // partial data because of voltage drop
        NoSync,      // no sync signal
        Ignore = 0xff,
        // Names the server and other parts use.
        NotInSync = 256,
    }
}
