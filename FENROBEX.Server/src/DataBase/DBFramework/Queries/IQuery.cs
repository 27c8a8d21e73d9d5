using FENROBEX.Server.DataBase.DBFramework.DataAgents;
namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    /// <summary>
    /// GetParametersDefs declares the same parameters listed in Parameters, and the SQL from
    /// GetQuery refers to them. All three must agree.
    /// </summary>
    public interface IQuery
    {
        /// <summary>
        /// This method is used to get a list of parameters that 
        /// are associated with this query wrapper
        /// </summary>
        QueryParameters Parameters { get; }

        /// <summary>
        /// This method is used to get the actual query's sql string
        /// </summary>
        /// <returns>Returns sql string</returns>
        string GetQuery();

        /// <summary>
        /// This method is used to get the query the sql declaration 
        /// values of all the parameters that are associated with this query.
        /// </summary>
        /// <returns>Returns the sql declaration of all parameters</returns>
        string GetParametersDefs();

    }
}
