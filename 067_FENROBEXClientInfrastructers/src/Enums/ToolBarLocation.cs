namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Where a toolbar is placed; None means no placement.
    /// </summary>
    public enum ToolBarLocation
    {
        None,
        Left,
        Center,
        Right
    }
}
