namespace FENROBEX.DBFramework.Queries
{
    /// <summary>
    /// A query that writes: the data agents run it through ExecuteNonQuery.
    /// </summary>
    public interface IWriteQuery : IQuery
    {
    }
}
