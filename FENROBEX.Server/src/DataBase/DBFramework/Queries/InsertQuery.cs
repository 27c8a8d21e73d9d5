/*
 * Builds an INSERT statement for one table from its parameters, using each parameter name as both
 * the column name and the '@' placeholder. The typed AddParameter overloads map CLR types to
 * DBDataType values and hand them to QueryBase. The QueryParameter overload refuses multi-value
 * parameters. GetQuery walks the parameters in the collection's enumeration order and writes
 * columns and placeholders in that same order, so they stay paired.
 */
using FENROBEX.Server.DataBase.Data;
using System;
using System.Text;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public sealed class InsertQuery : StandardQuery , IWriteQuery
    {
        //----------------------------------------------------------------------
        #region Constructors

        public InsertQuery(string prmTableName)
            : base(prmTableName)
        { }

        public InsertQuery(string prmTableName, QueryParameters prmParameters)
            : base(prmTableName, prmParameters)
        { }

        #endregion
        #region Public Methods

        #region public void AddParameter( string prmFieldName , int/decimal/float/DateTime/string prmValue)

        public void AddParameter(string prmFieldName, Nullable<int> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Integer, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<long> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Long, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<float> prmValue)
        {
            // Here float maps to Float and double to Double, whereas GenericQuery sends double as
            // Float.
            AddParameter(prmFieldName, DBDataType.Float, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, Nullable<double> prmValue)
        {
            AddParameter(prmFieldName, DBDataType.Double, 0, prmValue);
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
            AddParameter(prmFieldName, DBDataType.String, (prmValue != null) ? prmValue.Length : 50, prmValue);
        }

        public void AddParameter(string prmFieldName, byte[] prmValue)
        {
            AddParameter(prmFieldName, DBDataType.ByteArray, prmValue != null ? prmValue.Length : 0, prmValue);
        }

        #endregion

        /// <summary>
        /// This hides rather than overrides the QueryBase method, so the multi-value check runs
        /// only when the call is made through an InsertQuery reference.
        /// </summary>
        public new void AddParameter(QueryParameter prmParameter)
        {
            if (prmParameter.HasMultiValues)
            {
                throw new ArgumentException("A parameter for the Insert query cannot contain multiple values.", "prmParameter");
            }

            base.AddParameter(prmParameter);
        }

        #endregion

        public override string GetQuery()
        {
            // The query text
            if (_Parameters.Count == 0)
            {
                // With no parameters there are no columns to insert, so an empty string is
                // returned instead of a statement.
                return string.Empty;
            }

            StringBuilder oFieldsList = new StringBuilder();
            StringBuilder oParmsList = new StringBuilder();
            string strParameterName;
            // Multi-value parameters can still arrive through a supplied QueryParameters object,
            // so they are skipped here rather than written.
            foreach (QueryParameter oParameter in _Parameters)
            {
                // if the paramer is multiValues then skipit
                if (!oParameter.HasMultiValues)
                {
                    // appends the parameter name with the '@' character
                    strParameterName = oParameter.ParameterName;
                    oFieldsList.AppendFormat(",[{0}]", strParameterName);
                    oParmsList.AppendFormat(",@{0}", strParameterName);
                }
            }
            // if no valid parameter then returns an empty query
            if (oFieldsList.Length == 0 || oParmsList.Length == 0)
            {
                // This case is reached when every parameter held multiple values.
                return string.Empty;
            }
            // removes the first , from the string.
            oFieldsList.Remove(0, 1);
            // Both lists begin with a comma; removing it from each keeps them aligned entry for
            // entry.
            oParmsList.Remove(0, 1);

            // Example: table Users with parameters Name and Age gives INSERT INTO [Users]
            // ([Name],[Age]) VALUES (@Name,@Age).
            return string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", _TableName, oFieldsList.ToString(), oParmsList.ToString());
        }
    }
}
