/*
 * Builds a SQL UPDATE that sets one column per single-value parameter, filtered by one or two key
 * columns whose values are int or long. Each constructor checks the key name(s) and adds the key
 * value(s) as parameters named after the key columns. The caller then adds column values through
 * AddParameter. GetQuery builds the SET list from every parameter that is not a key and holds a
 * single value. It builds the WHERE clause from the keys and expands multi-value keys into
 * numbered placeholders. Any missing piece yields an empty string instead of SQL.
 */
namespace FENROBEX.DBFramework.Queries {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    
    public sealed class UpdateQuery<KeyValueType> : StandardQuery {
        private string _PrimaryKey1FieldName;
        /// <summary>
        /// Null unless the two-key constructor was used; GetQuery checks it before adding the
        /// second key condition.
        /// </summary>
        private string _PrimaryKey2FieldName;

        #region # Constructor #
        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, KeyValueType prmPrimaryKeyValue)
            : base(prmTableName) {
            Initialize(prmPrimaryKeyFieldName);
            // GetDBDataType throws NotSupportedException for any key type other than int or long,
            // so for example UpdateQuery<Guid> fails here.
            AddParameter(prmPrimaryKeyFieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKeyValue);
        }

        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, KeyValueType prmPrimaryKeyValue, QueryParameters prmParameters)
            : base(prmTableName, prmParameters) {
            Initialize(prmPrimaryKeyFieldName);
            AddParameter(prmPrimaryKeyFieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKeyValue);
        }

        /// <summary>
        /// Composite key: both key values share KeyValueType and both must match for a row to be
        /// updated.
        /// </summary>
        public UpdateQuery(string prmTableName, string prmPrimaryKey1FieldName, KeyValueType prmPrimaryKey1Value,
            string prmPrimaryKey2FieldName, KeyValueType prmPrimaryKey2Value)
            : base(prmTableName) {
            Initialize(prmPrimaryKey1FieldName, prmPrimaryKey2FieldName);
            AddParameter(prmPrimaryKey1FieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKey1Value);
            AddParameter(prmPrimaryKey2FieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKey2Value);
        }

        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection<KeyValueType> prmPrimaryKeyValues)
            : base(prmTableName) {
            Initialize(prmPrimaryKeyFieldName);
            DBDataType primaryKeyDataType = GetDBDataType(typeof(KeyValueType));
            // The values are copied into a new List, so later changes to the caller's collection
            // do not reach the parameter; null becomes an empty list.
            AddMultiValueParameter(prmPrimaryKeyFieldName, primaryKeyDataType, 0, new List<KeyValueType>(prmPrimaryKeyValues ?? new List<KeyValueType>()));
        }

        /// <summary>
        /// Only exact int and long are mapped; nullable or other types throw.
        /// </summary>
        private DBDataType GetDBDataType(System.Type prmType) {
            if (prmType == typeof(int)) {
                return DBDataType.Integer;
            }

            if (prmType == typeof(long)) {
                return DBDataType.Long;
            }

            throw new NotSupportedException();
        }

        private void Initialize(string prmPrimaryKeyFieldName) {
            if (string.IsNullOrEmpty(prmPrimaryKeyFieldName)) {
                throw new ArgumentNullException("prmPrimaryKeyFieldName");
            }

            _PrimaryKey1FieldName = prmPrimaryKeyFieldName;
        }

        private void Initialize(string prmPrimaryKey1FieldName, string prmPrimaryKey2FieldName) {
            if (string.IsNullOrEmpty(prmPrimaryKey1FieldName)) {
                throw new ArgumentNullException("prmPrimaryKey1FieldName");
            }

            if (string.IsNullOrEmpty(prmPrimaryKey2FieldName)) {
                throw new ArgumentNullException("prmPrimaryKey2FieldName");
            }

            _PrimaryKey1FieldName = prmPrimaryKey1FieldName;
            _PrimaryKey2FieldName = prmPrimaryKey2FieldName;
        }
        #endregion

        #region # Public methods #
        public void AddParameter(string prmFieldName, int? prmValue) {
            AddParameter(prmFieldName, DBDataType.Integer, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, decimal? prmValue) {
            AddParameter(prmFieldName, DBDataType.Decimal, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, DateTime? prmValue) {
            AddParameter(prmFieldName, DBDataType.DateTime, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, bool? prmValue) {
            AddParameter(prmFieldName, DBDataType.Boolean, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, int prmSize, string prmValue) {
            AddParameter(prmFieldName, DBDataType.String, prmSize, prmValue);
        }

        public void AddParameter(string prmFieldName, string prmValue) {
            AddParameter(prmFieldName, DBDataType.String, prmValue != null ? prmValue.Length : 50, prmValue);
        }

        /// <summary>
        /// Rejects multi-value parameters, since GetQuery would leave them out of the SET list.
        /// </summary>
        public void AddParameter(QueryParameter prmParameter) {
            if (prmParameter.HasMultiValues) {
                throw new ArgumentException("A parameter for the Update query cannot contain multiple values.", "prmParameter");
            }

            base.AddParameter(prmParameter);
        }
        #endregion

        #region # IQuery Members #
        public override string GetQuery() {
            //If no parameter is found, make no query
            if (_Parameters.Count == 0) {
                return string.Empty;
            }

            //If no primary key is found, make no query
            QueryParameter primaryKeyParameter;
            // Without the first key's parameter there is no WHERE clause, so nothing is built.
            if (!_Parameters.TryGetValue(_PrimaryKey1FieldName, out primaryKeyParameter)) {
                return string.Empty;
            }

            #region # Build (col = @val) part of the query #
            StringBuilder cols = new StringBuilder();
            foreach (QueryParameter prmParameter in _Parameters) {
                // Key columns are left out of SET; names are compared with case-sensitive string
                // equality.
                if (prmParameter.ParameterName == _PrimaryKey1FieldName) {
                    continue;
                }

                if (_PrimaryKey2FieldName != null && prmParameter.ParameterName == _PrimaryKey2FieldName) {
                    continue;
                }

                // Multi-value parameters are skipped here because they can only appear in the IN
                // filter.
                if (prmParameter.HasMultiValues) {
                    continue;
                }

                // For table Users with parameters Id (key), Name and Age this gives
                // ",[Users].[Name] = @Name,[Users].[Age] = @Age".
                cols.AppendFormat(",[{0}].[{1}] = @{1}", _TableName, prmParameter.ParameterName);
            }

            // Only keys and no columns to set gives an empty string.
            if (cols.Length == 0) {
                return string.Empty;
            }
            // Removes the comma in front of the first assignment.
            cols.Remove(0, 1);
            #endregion

            #region # Build (key in (value, value, ...)) part of the query #
            StringBuilder pKey = new StringBuilder();
            pKey.AppendFormat("[{0}].[{1}] IN (@{1})", _TableName, _PrimaryKey1FieldName);

            if (!string.IsNullOrEmpty(_PrimaryKey2FieldName)) {
                // The second key adds an AND condition, e.g. "[Users].[Id] IN (@Id) AND
                // [Users].[Site] IN (@Site)".
                pKey.AppendFormat(" AND [{0}].[{1}] IN (@{1})", _TableName, _PrimaryKey2FieldName);
            }
            #endregion

            // Continuing the example: "UPDATE [Users] SET [Users].[Name] = @Name,[Users].[Age] =
            // @Age WHERE ([Users].[Id] IN (@Id))".
            string query = string.Format("UPDATE [{0}] SET {1} WHERE ({2})", _TableName, cols.ToString(), pKey.ToString());
            // A key with two values turns "IN (@Id)" into "IN (@Id0,@Id1)".
            query = ReplaceMultiParameters(query);

            return query;
        }
        #endregion
    }
}
