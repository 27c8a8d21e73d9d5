namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// The index the server's DALs build source-level (network) parameter rows with: the source
    /// network is number 1, as the SQLite and SQL Server DALs write it.
    /// </summary>
    public enum SourceTypeEnum : uint
    {
        Network = 1
    }
}
