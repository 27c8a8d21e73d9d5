namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Started is 0, so an unassigned status reads as Started.
    /// </summary>
    public enum ComponentStatus : byte
    {
        Started = 0,
        Stoped = 1,
        // Reported to the client (request manager) for components that are not loaded:
        // no database connection, an older software version, blacklisted.
        NoDbConnection = 7,
        NeedToUpgrade = 8,
        BlackListed = 9
    }
}
