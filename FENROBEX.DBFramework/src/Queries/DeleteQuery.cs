/*
 * Builds a SQL DELETE statement for one table, either unfiltered or limited to rows whose key
 * column matches one or several integer values. The keyed constructors check the key column name
 * and store the key values as a parameter in the shared QueryParameters collection, under the key
 * column's name. GetQuery reads that collection. With no parameters it returns a DELETE of the
 * whole table. With the key parameter present it returns a WHERE ... IN clause, and
 * ReplaceMultiParameters expands that clause when there are several keys.
 */
namespace FENROBEX.DBFramework.Queries {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public sealed class DeleteQuery : StandardQuery {
        /// <summary>
        /// Key column name, also used as the key parameter's name; the table-only constructor
        /// leaves it null.
        /// </summary>
        private string _PrimaryKeyFieldName;

        #region # Constructor #
        /// <summary>
        /// Initializes a new instance of the DeleteQuery class.
        /// </summary>
        /// <param name="prmTableName">The table name.</param>
        public DeleteQuery(string prmTableName)
            : base(prmTableName) {
        }

        /// <summary>
        /// Deletes one row: the key value is stored as an Integer parameter named after the key
        /// column, so @&lt;column&gt; in GetQuery refers to it.
        /// </summary>
        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, int prmPrimaryKeyValue)
            : base(prmTableName) {
            Initialize(prmPrimaryKeyFieldName);
            AddParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValue);
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, int prmPrimaryKeyValue, QueryParameters prmParameters)
            : base(prmTableName, prmParameters) {
            // The key parameter is added to the caller's collection, which may already hold other
            // parameters that all end up in the same query.
            Initialize(prmPrimaryKeyFieldName);
            AddParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValue);
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection prmPrimaryKeyValues)
            : base(prmTableName) {
            Initialize(prmPrimaryKeyFieldName);
            // A null collection is replaced by an empty ArrayList, so the key parameter is still
            // registered.
            AddMultiValueParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValues ?? new ArrayList());
        }

        public DeleteQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection prmPrimaryKeyValues, QueryParameters prmParameters)
            : base(prmTableName, prmParameters) {
            Initialize(prmPrimaryKeyFieldName);
            AddMultiValueParameter(prmPrimaryKeyFieldName, DBDataType.Integer, 0, prmPrimaryKeyValues ?? new ArrayList());
        }

        private void Initialize(string prmPrimaryKeyFieldName) {
            if (string.IsNullOrEmpty(prmPrimaryKeyFieldName)) {
                // An empty name is rejected too, with the same exception type as null.
                throw new ArgumentNullException("prmPrimaryKeyParmName", "The PrimaryKey parameter name cannot be null");
            }

            _PrimaryKeyFieldName = prmPrimaryKeyFieldName;
        }
        #endregion

        #region # IQuery Members #
        /// <summary>
        /// If the key parameter is missing, the result is an empty string, so callers must treat an
        /// empty result as nothing to run.
        /// </summary>
        public override string GetQuery() {
            //if there is no parameter found, delete all records from the table.
            if (_Parameters.Count == 0) {
                string query1 = string.Format("DELETE FROM [{0}] ", _TableName);
                return query1;
            }

            //If no primary key is found, make no query
            QueryParameter primaryKeyParameter;
            if (!_Parameters.TryGetValue(_PrimaryKeyFieldName, out primaryKeyParameter)) {
                return string.Empty;
            }

            // For table Orders and key Id this gives "[Orders].[Id] IN (@Id)".
            string pKey = string.Format("[{0}].[{1}] IN (@{1})", _TableName, _PrimaryKeyFieldName);
            string query2 = string.Format("DELETE FROM [{0}] WHERE ({1})", _TableName, pKey);
            // With three key values @Id becomes "@Id0,@Id1,@Id2"; with a single value @Id stays as
            // written.
            query2 = ReplaceMultiParameters(query2);

            return query2;
        }
        #endregion
    }
}
