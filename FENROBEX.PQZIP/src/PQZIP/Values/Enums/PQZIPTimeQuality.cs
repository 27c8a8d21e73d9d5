namespace FENROBEX.PQZIP.Values.Enums
{
    /// <summary>
    /// Clock state byte of a type 2 data record. 0 means the device did not report it.
    /// </summary>
    public enum PQZIPTimeQuality : byte
    {
        NotReported = 0,
        Locked = 1,
        Acquiring = 2,
        NotLockedGoodClock = 3,
        NotLockedPoorClock = 4
    }
}
