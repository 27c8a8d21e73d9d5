namespace FENROBEX.Server.MathProcessor.Enums
{
    /// <summary>
    /// The enum is backed by a byte. Ignore takes the top value 0xff, which keeps it apart from the
    /// low status codes.
    /// </summary>
    public enum CalculatedStatus : byte
    {
        Ok,
        PartialData, // partial data because of voltage drop
        NoSync,      // no sync signal
        Ignore = 0xff,
    }
}
