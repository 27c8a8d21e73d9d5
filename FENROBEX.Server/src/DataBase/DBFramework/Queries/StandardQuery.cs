/*
 * Base for statements built from a table name rather than from written SQL. Both constructors
 * require a non-empty table name, throwing ArgumentNullException otherwise, and store it for
 * subclasses to write in brackets. The constructor without a QueryParameters argument starts from
 * a new, empty collection.
 */
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public abstract class StandardQuery : QueryBase , IWriteQuery
    {
        protected string _TableName;
        
        //----------------------------------------------------------------------
        #region Constructors

        public StandardQuery(string prmTableName)
        {
            Initialize(prmTableName);
        }
        
        public StandardQuery(string prmTableName ,  QueryParameters prmParameters)
            : base( prmParameters )
        {
            Initialize(prmTableName);
        }

        private void Initialize(string prmTableName)
        {
            if (string.IsNullOrEmpty(prmTableName))
            {
                throw new ArgumentNullException("prmTableName");
            }

            _TableName = prmTableName;
        }

        #endregion
    }
}
