/*
 * Builds a DELETE statement for one table, limited by a primary-key column when one is given. Each
 * key constructor validates and stores the column name, then registers the key as a parameter
 * named after that column. The key is either a single int value or a collection of values held as
 * one multi-value parameter. GetQuery turns that parameter into an IN condition and lets
 * ReplaceMultiParameters expand it into numbered placeholders. When a QueryParameters object is
 * passed in, the key is added to it alongside whatever it already holds.
 */
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public sealed class DeleteQuery : StandardQuery, IWriteQuery
    {
        //----------------------------------------------------------------------
        #region Variables

        private string _PrimaryKeyFieldName;

        #endregion
        //----------------------------------------------------------------------
        #region Constructors

        public DeleteQuery(string prmTableName)
            : base(prmTableName)
        { }

        /// <summary>
        /// Validation runs first, so a missing column name throws before any parameter is
        /// registered under it.
        /// </summary>
        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, int prmPrimaryKeyValue)
            : base(prmTableName)
        {
            Initialize(prmPrimaryKeyFieldName);

            AddParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValue);
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, int prmPrimaryKeyValue, QueryParameters prmParameters)
            : base(prmTableName, prmParameters)
        {
            Initialize(prmPrimaryKeyFieldName);

            AddParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValue);
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection prmPrimaryKeyValues)
            : base(prmTableName)
        {
            Initialize(prmPrimaryKeyFieldName);

            // prepare the parameter prmPrimaryKeyFieldName as a multi-valued parameter
            AddMultiValueParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValues);
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection prmPrimaryKeyValues, QueryParameters prmParameters)
            : base(prmTableName, prmParameters)
        {
            Initialize(prmPrimaryKeyFieldName);

            // prepare the parameter prmPrimaryKeyFieldName as a multi-valued parameter
            AddMultiValueParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValues);
        }

        /// <summary>
        /// Null and empty names both throw ArgumentNullException.
        /// </summary>
        private void Initialize(string prmPrimaryKeyFieldName)
        {
            if (string.IsNullOrEmpty(prmPrimaryKeyFieldName))
            {
                throw new ArgumentNullException("prmPrimaryKeyParmName", "The PrimaryKey parameter name cannot be null");
            }

            _PrimaryKeyFieldName = prmPrimaryKeyFieldName;
        }

        #endregion

        public override string GetQuery()
        {
            // if there is no parameters at all, then delete everything
            if (_Parameters.Count == 0)
            {
                // The key constructors always add a parameter, so only the table-only constructor,
                // while nothing has been added, reaches this statement without a WHERE clause.
                return string.Format("DELETE FROM [{0}] ", _TableName);
            }

            QueryParameter oKeyParameter;

            // gets the key parameter
            if (!_Parameters.TryGetValue(_PrimaryKeyFieldName, out oKeyParameter))
            {
                // An empty string, not an exception, signals that no parameter carries the key
                // column's name.
                return string.Empty;
            }
            // generates a conditional query from the PrimaryKey parameter
            string strConditionalQ = string.Format("[{0}].[{1}] IN (@{1})", _TableName, _PrimaryKeyFieldName);

            // Generate the query including the multi-value parameters.
            string strQuery = string.Format("DELETE FROM [{0}] WHERE ({1})", _TableName, strConditionalQ);
            // Replace the multivalue parameters
            strQuery = ReplaceMultiParameters(strQuery);

            // Example: table Orders, key Id with values {3, 8, 9} gives DELETE FROM [Orders] WHERE
            // ([Orders].[Id] IN (@Id0,@Id1,@Id2)). Placeholders are expanded only when a
            // parameter's ValueCount exceeds 1. Parameters other than the key never appear in the
            // text.
            return strQuery;
        }
    }
}
