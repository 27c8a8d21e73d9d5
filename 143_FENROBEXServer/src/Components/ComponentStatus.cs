namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Started is 0, so an unassigned status reads as Started.
    /// </summary>
    public enum ComponentStatus : byte
    {
        Started = 0,
        Stoped = 1
    }
}
