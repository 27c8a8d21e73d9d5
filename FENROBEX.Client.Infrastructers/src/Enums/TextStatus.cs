namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Validation severity of a text value, ordered from valid to error.
    /// </summary>
    public enum TextStatus
    {
        Valid,
        Warning,
        Error,
        // Names the server and other parts use.
        Red,
        Black
    }
}
