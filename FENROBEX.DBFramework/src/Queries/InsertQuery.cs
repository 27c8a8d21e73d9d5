using System;
using System.Text;

namespace FENROBEX.DBFramework.Queries {
    /// <summary>
    /// Implements an INSERT query against the database.
    /// </summary>
    public sealed class InsertQuery : StandardQuery, IWriteQuery {
    #region " Constructors "
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertQuery"/> class.
        /// </summary>
        /// <param name="prmTableName">Name of the table to insert records into.</param>
        public InsertQuery(string prmTableName)
            : base(prmTableName) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertQuery"/> class.
        /// </summary>
        /// <param name="prmTableName">Name of the table to insert records into.</param>
        /// <param name="prmParameters">The parameters to substitute into the query.</param>
        public InsertQuery(string prmTableName, QueryParameters prmParameters)
            : base(prmTableName, prmParameters) { }
    #endregion
    #region " Methods "
        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<int> prmValue) {
            // Fixed-width types pass size 0; only the string and byte-array overloads pass a
            // length. A null value is passed on as null.
            this.AddParameter(prmFieldName, DBDataType.Integer, 0, prmValue ?? (Nullable<int>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<long> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.Long, 0, prmValue ?? (Nullable<long>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<float> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.Float, 0, prmValue ?? (Nullable<float>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<double> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.Double, 0, prmValue ?? (Nullable<double>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<decimal> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.Decimal, 0, prmValue ?? (Nullable<decimal>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<DateTime> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.DateTime, 0, prmValue ?? (Nullable<DateTime>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, Nullable<bool> prmValue) {
            this.AddParameter(prmFieldName, DBDataType.Boolean, 0, prmValue ?? (Nullable<bool>)null);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmSize">The size of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, int prmSize, string prmValue) {
            // The caller's size is passed as given and is not compared with the length of the
            // value here.
            this.AddParameter(prmFieldName, DBDataType.String, prmSize, prmValue);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, string prmValue) {
            // Without an explicit size, a null string gets size 50 and any other string gets its
            // own length, so "abc" gets size 3 and an empty string gets size 0.
            this.AddParameter(prmFieldName, DBDataType.String, ((prmValue == null) ? 50 : (prmValue.Length)), prmValue);
        }

        /// <summary>
        /// Adds the parameter with the specified <see cref="DBDataType"/> and value.
        /// </summary>
        /// <param name="prmFieldName">Name of the field.</param>
        /// <param name="prmValue">The value to set.</param>
        /// <remarks>If the value is <see langword="null"/>, then its database value will be set to <see cref="System.DBNull">DBNull</see>.</remarks>
        public void AddParameter(string prmFieldName, byte[] prmValue) {
            // A null array gets size 0; otherwise the size is the array length, so a 16-byte array
            // gets size 16.
            this.AddParameter(prmFieldName, DBDataType.ByteArray, ((prmValue == null) ? 0 : (prmValue.Length)), prmValue);
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="prmParameter">The parameter object to add to the collection.</param>
        /// <remarks>The parameter object cannot contain multiple values.</remarks>
        public new void AddParameter(QueryParameter prmParameter) {
            // This hides the base method rather than overriding it, so a call made through a
            // base-typed reference skips this check.
            if(prmParameter.HasMultiValues)
                throw new ArgumentException("A parameter for the Insert query cannot contain multiple values.", "prmParameter");
            base.AddParameter(prmParameter);
        }

        public override string GetQuery() {
            // With no parameters there is nothing to insert, so the caller gets an empty string
            // rather than a statement.
            if(_Parameters.Count == 0)
                return String.Empty;
            StringBuilder fields = new StringBuilder();
            StringBuilder values = new StringBuilder();
            string name;
            foreach(QueryParameter param in _Parameters) {
                // Multi-valued parameters are left out of both lists, which keeps the column list
                // and the placeholder list the same length.
                if(!param.HasMultiValues) {
                    name = param.ParameterName;
                    // The column and the placeholder both use the parameter name, so each
                    // parameter name must match its column name; "Qty" gives "[Qty]" and "@Qty".
                    fields.AppendFormat(",[{0}]", name);
                    values.AppendFormat(",@{0}", name);
                }
            }
            // If every parameter was multi-valued, nothing was appended, and an empty string is
            // returned instead of a statement with empty column lists.
            if(fields.Length == 0 || values.Length == 0)
                return String.Empty;
            // Each entry was appended with a leading comma, so dropping the first character turns
            // ",[Id],[Qty]" into "[Id],[Qty]".
            fields.Remove(0, 1);
            values.Remove(0, 1);
            // Columns follow the order of the parameter collection, giving for example "INSERT
            // INTO [Orders] ([Id],[Qty]) VALUES (@Id,@Qty)".
            return String.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", _TableName, fields.ToString(), values.ToString());
        }
    #endregion
    }
}
