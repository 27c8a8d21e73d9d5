/*
 * Caller-written SQL text usable as both a read and a write query, with its text and parameters
 * held and checked by GenericQuery. The parameterless constructor leaves the text unset.
 */
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public sealed class ScriptQuery : GenericQuery , IReadQuery , IWriteQuery
    {
        //----------------------------------------------------------------------
        #region Constructors

        public ScriptQuery()
            : base()
        { }

        public ScriptQuery(string prmQuery)
            : base(prmQuery)
        { }

        public ScriptQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmQuery, prmParameters)
        {
            Initialize(prmQuery);
        }

        void Initialize(string prmQuery)
        {
        }

        #endregion
    }
}
