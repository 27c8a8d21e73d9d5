/*
 * Caller-written SQL text typed as a read query. GenericQuery rejects null or empty text in the
 * text-taking constructors and returns the text unchanged from GetQuery. The parameterless
 * constructor leaves the text null until InsertQuery sets it.
 */
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public sealed class SelectQuery : GenericQuery, IReadQuery
    {
        private static string[] ILEGAL_WORDS = new string[] { "DELETE", "INSERT", "UPDATE", "DROP", "CREATE", "EXECUTE", "sp_executesql","RESTORE","BACKUP","USE","sp_rename","sp_renamedb" };

        //----------------------------------------------------------------------
        #region Constructors

        public SelectQuery()
            : base()
        { }

        public SelectQuery(string prmQuery)
            : base(prmQuery)
        {
            Initialize(prmQuery);
        }

        public SelectQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmQuery, prmParameters)
        {
            Initialize(prmQuery);
        }

        public void Initialize(string prmQuery)
        {
        }

        #endregion
    }
}
