namespace FENROBEX.Server.DataBase.DBFramework
{
    /// <summary>
    /// This interface defines methods which executed:
    /// after system has initialised and in that approach  we delete from dabase primary key with null value rows,
    /// reindex rows if neccessary and rebuilding all indexes.
    /// </summary>
    public interface IDatabaseMaintenance
    {
        /// <summary>
        /// The only member that reports a result. The other members return nothing.
        /// </summary>
        bool CheckDatabaseConnection();
        void TruncateDatabaseLog();
        void ShrinkDatabaseLog();
        void ShrinkDatabase();
        void ReindexTablesIfNeeded();
        void RebuildAllIndexes();
        void DeleteNullRows();
    }
}
