/*
 * Builds an UPDATE statement for one table whose rows are chosen by one or two key columns of type
 * int or long. Each constructor validates and stores the key column names, then registers the keys
 * as parameters whose DBDataType comes from KeyValueType. The collection constructor instead
 * registers one multi-value key. Parameters added later become the SET assignments, each written
 * as column = @column. GetQuery then places the keys in IN conditions and lets
 * ReplaceMultiParameters expand a multi-value key into numbered placeholders.
 */
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public sealed class UpdateQuery<KeyValueType> : StandardQuery , IWriteQuery
    {
        //----------------------------------------------------------------------
        #region Variables
        
        private string _PrimaryKey1FieldName;
        /// <summary>
        /// Stays null unless the two-key constructor is used; GetQuery relies on that to decide
        /// whether to add a second condition.
        /// </summary>
        private string _PrimaryKey2FieldName;

        #endregion
        //----------------------------------------------------------------------
        #region Constructors

        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, KeyValueType prmPrimaryKeyValue)
            : base(prmTableName)
        {
            Initialize(prmPrimaryKeyFieldName);

            // GetDBDataType runs after Initialize, so an empty name is reported before an
            // unsupported key type.
            AddParameter(prmPrimaryKeyFieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKeyValue);
        }

        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, KeyValueType prmPrimaryKeyValue , QueryParameters prmParameters)
            : base(prmTableName, prmParameters)
        {
            Initialize(prmPrimaryKeyFieldName);

            AddParameter(prmPrimaryKeyFieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKeyValue);
        }

        public UpdateQuery(string prmTableName, 
                           string prmPrimaryKey1FieldName, KeyValueType prmPrimaryKey1Value,
                           string prmPrimaryKey2FieldName, KeyValueType prmPrimaryKey2Value)
            : base(prmTableName)
        {
            Initialize(prmPrimaryKey1FieldName, prmPrimaryKey2FieldName);

            AddParameter(prmPrimaryKey1FieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKey1Value);
            // Both keys share KeyValueType and are registered as single-value parameters.
            AddParameter(prmPrimaryKey2FieldName, GetDBDataType(typeof(KeyValueType)), 0, prmPrimaryKey2Value);
        }

        public UpdateQuery(string prmTableName, string prmPrimaryKeyFieldName, ICollection<KeyValueType> prmPrimaryKeyValues)
            : base(prmTableName)
        {
            Initialize(prmPrimaryKeyFieldName);

            // Any KeyValueType other than int or long throws NotSupportedException here, during
            // construction. The values are then copied into a List<KeyValueType>, which the
            // non-generic ICollection overload accepts.
            DBDataType oDataType = GetDBDataType(typeof(KeyValueType));

            // prepare the parameter prmPrimaryKeyFieldName as a multi-valued parameter
            AddMultiValueParameter(prmPrimaryKeyFieldName, oDataType, 0, new List<KeyValueType>(prmPrimaryKeyValues));
        }

        /// <summary>
        /// Only exact matches count, so int? or short also reach the exception.
        /// </summary>
        private DBDataType GetDBDataType(Type prmType)
        {
            if (prmType == typeof(int))
            {
                return DBDataType.Integer;
            }
            else if (prmType == typeof(long))
            {
                return DBDataType.Long;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private void Initialize(string prmPrimaryKeyFieldName)
        {
            if (string.IsNullOrEmpty(prmPrimaryKeyFieldName))
            {
                throw new ArgumentNullException("prmPrimaryKeyFieldName");
            }

            _PrimaryKey1FieldName = prmPrimaryKeyFieldName;
        }

        /// <summary>
        /// Both names are checked before either is stored, so a failure leaves both fields unset.
        /// </summary>
        private void Initialize(string prmPrimaryKey1FieldName, string prmPrimaryKey2FieldName)
        {
            if(string.IsNullOrEmpty(prmPrimaryKey1FieldName))
            {
                throw new ArgumentNullException("prmPrimaryKey1FieldName");
            }

            if(string.IsNullOrEmpty(prmPrimaryKey2FieldName))
            {
                throw new ArgumentNullException("prmPrimaryKey2FieldName");
            }

            _PrimaryKey1FieldName = prmPrimaryKey1FieldName;
            _PrimaryKey2FieldName = prmPrimaryKey2FieldName;
        }

        #endregion
        //----------------------------------------------------------------------
        #region Public Methods

        #region public void AddParameter(string prmFieldName, int/decimal/float/DateTime/string prmValue)

        public void AddParameter(string prmFieldName, Nullable<int> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Integer, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<decimal> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Currency, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<DateTime> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.DateTime, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<bool> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Boolean, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, int prmSize, string prmValue)
        {
            AddParameter(prmFieldName, DBDataType.String, prmSize, prmValue);
        }

        public void AddParameter(string prmFieldName, string prmValue)
        {
            // A null string is given size 50; otherwise the size is its length.
            AddParameter(prmFieldName, DBDataType.String, (prmValue != null)? prmValue.Length : 50, prmValue);
        }

        #endregion

        /// <summary>
        /// This hides QueryBase.AddParameter, so the multi-value check applies only to calls made
        /// through an UpdateQuery reference.
        /// </summary>
        public new void AddParameter(QueryParameter prmParameter)
        {
            if (prmParameter.HasMultiValues)
            {
                throw new ArgumentException("A parameter for the Update query cannot contain multiple values.", "prmParameter");
            }

            base.AddParameter(prmParameter);
        }

        #endregion

        public override string GetQuery()
        {
            if (_Parameters.Count == 0)
            {
                // No parameters means there is neither a key nor anything to set.
                return string.Empty;
            }

            QueryParameter oKeyParameter;

            if (!_Parameters.TryGetValue(_PrimaryKey1FieldName, out oKeyParameter))
            {
                // A missing first key parameter yields an empty string rather than an exception;
                // the second key is not looked up.
                return string.Empty;
            }

            StringBuilder oFieldsList = new StringBuilder();

            // For every parameter in the list except the Primary key,
            // append the field name and the correspondant parameter.
            foreach (QueryParameter oParameter in _Parameters)
            {
                if (oParameter.ParameterName != _PrimaryKey1FieldName)
                {
                    // The second key is excluded only when one was set; with a single key this
                    // test passes for every parameter.
                    if (_PrimaryKey2FieldName == null || oParameter.ParameterName != _PrimaryKey2FieldName)
                    {
                        // A multi-value parameter cannot be assigned to a column, so it is left
                        // out of SET.
                        if (!oParameter.HasMultiValues)
                        {
                            oFieldsList.AppendFormat(",[{0}].[{1}] = @{1}", _TableName, oParameter.ParameterName);
                        }
                    }
                }
            }
            if (oFieldsList.Length == 0)
            {
                // When only key parameters exist there is nothing to assign, so no statement is
                // produced.
                return string.Empty;
            }
            // Remove the first , 
            oFieldsList.Remove(0, 1);

            // Build the conditional part of the query from the primary keys
            StringBuilder oConditionalQ = new StringBuilder();
            oConditionalQ.AppendFormat("[{0}].[{1}] IN (@{1})", _TableName, _PrimaryKey1FieldName);

            if (!string.IsNullOrEmpty(_PrimaryKey2FieldName))
            {
                // The second key is always a single value, so its IN list holds one placeholder.
                oConditionalQ.AppendFormat(" AND [{0}].[{1}] IN (@{1})", _TableName, _PrimaryKey2FieldName);
            }

            // Generate the query including the multi-value parameters.
            string strQuery = string.Format("UPDATE [{0}] SET {1} WHERE ({2})", _TableName, oFieldsList.ToString(), oConditionalQ.ToString());
            // Replace the multivalue parameters
            strQuery = ReplaceMultiParameters(strQuery);

            // Example: table Users, key Id with values {4, 7} and a Name parameter gives UPDATE
            // [Users] SET [Users].[Name] = @Name WHERE ([Users].[Id] IN (@Id0,@Id1)). A key whose
            // ValueCount is 1 keeps the plain @Id placeholder.
            return strQuery;
        }
    }
}
