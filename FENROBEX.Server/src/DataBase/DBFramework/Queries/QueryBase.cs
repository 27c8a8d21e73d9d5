using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    /// <summary>
    /// Base for every query type: holds the shared parameter set and the culture used to format
    /// values, and leaves the statement text to GetQuery.
    /// </summary>
    public abstract class QueryBase : IQuery
    {
        /// <summary>
        /// Defaults to the thread's culture at construction; later changes to the thread culture do
        /// not reach this query.
        /// </summary>
        private CultureInfo _Culture = CultureInfo.CurrentCulture;
        protected QueryParameters _Parameters;

        //----------------------------------------------------------------------
        #region Constructors

        internal QueryBase()
        {
            // A fresh parameter set, so a query built this way shares its parameters with no other
            // query.
            Initialize(new QueryParameters());
        }

        /// <summary>
        /// The given parameter set is kept by reference, so queries built from the same set see
        /// each other's additions.
        /// </summary>
        internal QueryBase(QueryParameters prmParameters)
        {
            Initialize(prmParameters);
        }

        private void Initialize(QueryParameters prmParameters)
        {
            // Rejected here because every other member locks on or reads _Parameters without a
            // null check.
            if (prmParameters == null)
            {
                throw new ArgumentNullException("prmParameters");
            }

            _Parameters = prmParameters;
        }

        #endregion
        //----------------------------------------------------------------------
        #region Properties

        public QueryParameters Parameters
        {
            get
            {
                // The lock only covers handing out the reference; callers that change the returned
                // set afterwards do so outside this lock.
                lock (_Parameters)
                {
                    return _Parameters;
                }
            }
        }

        /// <summary>
        /// Formatting culture for parameters added from now on and for ToString without an
        /// argument.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return _Culture;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Culture");
                }
                // Same instance means nothing to push down, so the parameter set is left
                // untouched.
                if (ReferenceEquals(_Culture, value))
                {
                    return;
                }
                _Culture = value;
                // Kept in step with the parameter set so both format values the same way.
                _Parameters.Culture = value;
            }
        }

        #endregion
        //----------------------------------------------------------------------
        #region Protected Methods

        public abstract string GetQuery();

        /// <summary>
        ///     Adds a new query parameter.
        /// </summary>
        /// <param name="prmParameter">
        ///     A <see cref="QueryParameter" /> object which represents the parameter that
        ///     will be added to the Query class.
        /// </param>
        /// <exception cref="ArgumentException">
        ///     If the <paramref name="prmParameter" /> has the same name as an existing parameter
        ///     or if the prmParameter already specifies a customized SQL string to be rendered 
        ///     and the query alrady contains a parameter with that SQL string.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     If the <paramref name="prmParameter" /> should be sent to the data base in a different
        ///     data type than the on specified but it is not compatible with it.
        /// </exception>
        public void AddParameter(QueryParameter prmParameter)
        {
            // Locked because the same set may be shared with other queries on other threads.
            lock (_Parameters)
            {
                _Parameters.Add(prmParameter);
            }
        }

        /// <summary>
        ///     Adds a new parameter.
        /// 
        ///     This method is protected so derived classes can add parameters 
        ///     without exposing it outside the assembly.
        /// </summary>
        /// <param name="prmParameterName">
        ///     The parameter name.
        /// </param>
        /// <param name="prmDataType">
        ///     Specifies the parameter's data type.
        /// </param>
        /// <param name="prmSize">
        ///     The parameter size.
        /// </param>
        /// <param name="prmValue">
        ///     Object that represents the parameter's value.
        /// </param>
        /// <exception cref="ArgumentException">
        ///     If the <paramref name="prmParameterName" /> is the same as an existing parameter name.
        /// </exception>
        protected void AddParameter(string prmParameterName, DBDataType prmDataType, int prmSize, object prmValue)
        {
            // Unlike the public overload this adds without taking the lock.
            _Parameters.Add(new QueryParameter(prmParameterName, prmDataType, prmSize, prmValue, _Culture));
        }

        /// <summary>
        ///     Adds a multi-value parameter.
        /// 
        ///     This method is protected so derived classes can add parameters 
        ///     without exposing it outside the assembly.
        /// 
        ///     Multi-value parameters are useful for methods such as SELECT, UPDATE and DELETE which
        ///     sometimes need to deal with more than one row.
        /// </summary>
        /// <param name="prmParameterName">
        ///     A string containing the query parameter name.
        /// </param>
        /// <param name="prmDataType">
        ///     Specifies the parameter's data type.
        /// </param>
        /// <param name="prmSize">
        ///     The parameter size.
        /// </param>
        /// <param name="prmValues">
        ///     A <see cref="System.Collections.ICollection" /> object, possibly a list of <see cref="Int32" />,
        ///     containing values of a same data type.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     If the <paramref name="prmValues" /> collection is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     If the <paramref name="prmValues" /> collection is empty.
        /// </exception>
        protected void AddMultiValueParameter(string prmParameterName, DBDataType prmDataType, int prmSize, ICollection prmValues)
        {
            // No lock here, unlike the string overload below.
            _Parameters.Add(prmParameterName, prmDataType, prmSize, prmValues);
        }

        /// <summary>
        ///     Adds a multi-value parameter.
        /// 
        ///     This method is protected so derived classes can add parameters 
        ///     without exposing it outside the assembly.
        /// </summary>
        /// <param name="prmParameterName">
        ///     A string containing the query parameter name.
        /// </param>
        /// <param name="prmDataType">
        ///     Specifies the parameter's data type.
        /// </param>
        /// <param name="prmSize">
        ///     The parameter size.
        /// </param>
        /// <param name="prmValues">
        ///     A comma-separated string containing the values of the paremeter.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     If the <paramref name="prmValues" /> string is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     If the <paramref name="prmValues" /> string is empty.
        /// </exception>
        protected void AddMultiValueParameter(string prmParameterName, DBDataType prmDataType, int prmSize, string prmValues)
        {
            lock (_Parameters)
            {
                _Parameters.Add(prmParameterName, prmDataType, prmSize, prmValues);
            }
        }

        /// <summary>
        ///     This procedure returns a query where every multi-value '@' parameter is
        ///     replaced by a list of numbered parameters, one for each value.
        /// </summary>
        /// <param name="prmQuery">
        ///     The query to be modified.
        /// </param>
        protected string ReplaceMultiParameters(string prmQuery)
        {
            // Held for the whole pass so the set cannot change between counting values and
            // building names.
            lock(_Parameters)
            {
                foreach (QueryParameter oParam in _Parameters)
                {
                    // Count the values of the parameter
                    int iValueCount = oParam.ValueCount;

                    // A parameter with one value keeps its single placeholder; only two or more
                    // values are expanded.
                    if (iValueCount > 1)
                    {
                        // Prepare the replacement string
                        string strParameterName = oParam.ParameterName;
                        StringBuilder oSB = new StringBuilder();
                        for (int i = 0; i < iValueCount; i++)
                        {
                            // For a parameter "Id" with three values this builds
                            // ",@Id0,@Id1,@Id2", and the leading comma is removed next.
                            oSB.AppendFormat(",@{0}{1}", strParameterName, i);
                        }
                        // Removes the first
                        oSB.Remove(0, 1);

                        // The name is escaped and must not be followed by a word character, so
                        // "@Id" does not match the start of "@IdOwner"; matching ignores case.
                        prmQuery = Regex.Replace(prmQuery, '@' + Regex.Escape(strParameterName) + @"(?!\w)", oSB.ToString(), RegexOptions.IgnoreCase);
                    }
                }

                return prmQuery;
            }
        }

        #endregion
        //----------------------------------------------------------------------
        #region Public methods

        /// <summary>
        ///     Returns a string containing the parameters definitions.
        /// </summary>
        public string GetParametersDefs()
        {
            // Produces declarations such as "@Id int = NULL,@Name varchar(50) = NULL", one per
            // single-valued parameter, with the type text from DBDataTypeStr.
            lock(_Parameters)
            {
                StringBuilder oSB = new StringBuilder();
                
                // Multi-valued parameters are left out; their numbered placeholders are not
                // declared here.
                foreach (QueryParameter oParam in _Parameters.GetSingleValuesParameters())
                {
                    oSB.AppendFormat(",@{0} {1} = NULL", oParam.ParameterName, oParam.DBDataTypeStr);
                }

                // Remove the first ,
                if (oSB.Length > 0)
                {
                    // Only trimmed when something was appended, so an empty set yields an empty
                    // string.
                    oSB.Remove(0, 1);
                }

                return oSB.ToString();
            }
        }

        /// <summary>
        /// Renders with the query's own culture, not the thread's current one.
        /// </summary>
        public override string ToString()
        {
            return ToString(_Culture);
        }

        /// <summary>
        ///     Returns the full query including the values, replacing the parameter.
        ///     identifiers with the respective values.
        /// </summary>
        /// <param name="prmCulture">
        ///     The culture that will be used when formatting the query.
        /// </param>
        public string ToString(CultureInfo prmCulture)
        {
            if (prmCulture == null)
            {
                throw new ArgumentNullException("prmCulture");
            }

            // The statement text and the parameter values are read under one lock so they match.
            lock (_Parameters)
            {
                string strQuery = GetQuery();
                string strValue;

                // Only single-valued parameters are filled in; numbered placeholders from
                // multi-valued ones stay as they are.
                foreach (QueryParameter oParam in _Parameters.GetSingleValuesParameters())
                {
                    if (oParam.Value == null)
                    {
                        // A null value is written as the bare keyword NULL without quotes.
                        strValue = "NULL";
                    }
                    else
                    {
                        // Numbers and dates are written in the given culture, so a comma decimal
                        // separator changes how the text reads.
                        strValue = Convert.ToString(oParam.Value, prmCulture);
                        // Prepare the string for queries
                        if (oParam.DataType == DBDataType.String)
                        {
                            // Quotes are doubled, so "O'Neil" becomes 'O''Neil'. Only String is
                            // quoted; dates and other types are inserted bare.
                            strValue = "'" + strValue.Replace("'", "''") + "'";
                        }
                    }
                    // Prefix matching: "@Id" is also replaced
                    // inside "@IdOwner" when Id comes first.
                    strQuery = Regex.Replace(strQuery, '@' + oParam.ParameterName, strValue, RegexOptions.IgnoreCase);
                }

                return strQuery;
            }
        }

        #endregion
    }
}
