namespace FENROBEX.Server.Managers.DataFetcher.Enum
{
    /// <summary>
    /// A byte-backed type. FirstTimeFetch is 0, so an unassigned value reads as a first-time fetch.
    /// </summary>
    public enum FetchConfEnum:byte
    {
        FirstTimeFetch = 0,
        FetchAllEnabled = 1,
        FetchOnlyEnabledChChanges = 2,
        FetchOnlyChanges=3,
        FetchAllChangesEnabled = 4,
        // Names the server and other parts use.
        FetchOnlyEnabled = 5
    }
}
