namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Started is 0, so an unassigned status reads as Started.
    /// </summary>
    public enum ComponentStatus : byte
    {
        Started = 0,
        Stoped = 1,
        // Names the server and other parts use.
        Online = 2,
        Running = 3,
        Connected = 4,
        Active = 5,
        Normal = 6,
        NoDbConnection = 7,
        NeedToUpgrade = 8,
        BlackListed = 9,
        FETCHING = 10,
        Handling = 11
    }
}
