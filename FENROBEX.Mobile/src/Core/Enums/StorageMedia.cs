namespace FENROBEX.Mobile.Core.Enums
{
    /// <summary>
    /// Where a G6 device stores its PQZIP files; PATH is the custom path.
    /// </summary>
    public enum StorageMedia : byte
    {
        PATH = 2
    }
}
