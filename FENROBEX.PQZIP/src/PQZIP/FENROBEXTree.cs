namespace FENROBEX.PQZIP
{
    /// <summary>
    /// Networks and feeders an event belongs to. A PQZIP device has one network and one feeder,
    /// both numbered 1 ("Network 1", "Feeder 1"), so All is that number.
    /// </summary>
    public enum FENROBEXTree : uint
    {
        All = 1
    }
}
