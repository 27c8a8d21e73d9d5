namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    /// <summary>
    /// A query that reads: the data agents run it through GetValue and ExecuteReader.
    /// </summary>
    public interface IReadQuery : IQuery
    {
    }
}
