/*
 * Holds the parameter collection and culture that every query type shares, and locks on the
 * collection object for each read or change. It turns multi-value parameters into numbered
 * placeholder lists and writes declarations for single-value parameters. It can also print the
 * query with values inlined as literals. Subclasses supply the SQL through GetQuery, which
 * ToString calls.
 */
namespace FENROBEX.DBFramework.Queries {
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    public abstract class QueryBase : IQuery {
        /// <summary>
        /// Can be a caller-supplied collection shared with other queries; since every lock targets
        /// this object, access is serialized across all of them.
        /// </summary>
        protected QueryParameters _Parameters;
        /// <summary>
        /// Passed to each QueryParameter created here and used by ToString() with no argument.
        /// </summary>
        private CultureInfo _Culture = CultureInfo.CurrentCulture;

        #region # Constructor #
        internal QueryBase() {
            Initialize(new QueryParameters());
        }

        internal QueryBase(QueryParameters prmParameters) {
            Initialize(prmParameters);
        }

        private void Initialize(QueryParameters prmParameters) {
            if (prmParameters == null) {
                throw new System.ArgumentNullException("prmParameters");
            }

            _Parameters = prmParameters;
        }
        #endregion

        #region # Properties #
        public QueryParameters Parameters {
            get {
                // The lock covers only reading the field; use of the returned collection
                // afterwards is not covered by it.
                lock (_Parameters) {
                    return _Parameters;
                }
            }
        }

        public CultureInfo Culture {
            get {
                return _Culture;
            }

            set {
                if (value == null) {
                    throw new System.ArgumentNullException("Culture");
                }

                if (_Culture == value) {
                    return;
                }

                _Culture = value;
                // The collection also receives the new culture, and later AddParameter calls pass
                // it to new parameters.
                _Parameters.Culture = value;
            }
        }
        #endregion

        #region # Public methods #
        public void AddParameter(QueryParameter prmParameter) {
            lock (_Parameters) {
                _Parameters.Add(prmParameter);
            }
        }
        #endregion

        #region # Protected methods #
        protected void AddParameter(string prmParameterName, DBDataType prmDataType, int prmSize, object prmValue) {
            lock (_Parameters) {
                _Parameters.Add(new QueryParameter(prmParameterName, prmDataType, prmSize, prmValue, _Culture));
            }
        }

        protected void AddMultiValueParameter(string prmParameterName, DBDataType prmDataType, int prmSize, ICollection prmValues) {
            lock (_Parameters) {
                _Parameters.Add(prmParameterName, prmDataType, prmSize, prmValues);
            }
        }

        protected void AddMultiValueParameter(string prmParameterName, DBDataType prmDataType, int prmSize, string prmValues) {
            lock (_Parameters) {
                _Parameters.Add(prmParameterName, prmDataType, prmSize, prmValues);
            }
        }

        protected string ReplaceMultiParameters(string prmQuery) {
            lock (_Parameters) {
                foreach (QueryParameter prmParameter in _Parameters) {
                    int cnt = prmParameter.ValueCount;

                    if (cnt <= 1) {
                        continue;
                    }

                    string parameterName = prmParameter.ParameterName;

                    StringBuilder parameterValues = new StringBuilder();
                    for (int i = 0; i < cnt; i++) {
                        parameterValues.AppendFormat(",@{0}{1}", parameterName, i);
                    }

                    // Removes the comma in front of the first numbered name.
                    parameterValues.Remove(0, 1);

                    // The name must not be followed by a word character, so "@Id" does not
                    // match inside "@Id2" or "@IdType".
                    prmQuery = Regex.Replace(prmQuery, "@" + Regex.Escape(parameterName) + @"(?!\w)", parameterValues.ToString(), RegexOptions.IgnoreCase);
                }

                return prmQuery;
            }
        }
        #endregion

        #region # Public methods #
        public string GetParametersDefs() {
            lock (_Parameters) {
                StringBuilder parametersDefs = new StringBuilder();
                foreach (QueryParameter prmParameter in _Parameters.GetSingleValuesParameters()) {
                    parametersDefs.AppendFormat(",@{0} {1} = NULL", prmParameter.ParameterName, prmParameter.DBDataType);
                }

                if (parametersDefs.Length > 0) {
                    parametersDefs.Remove(0, 1);
                }

                return parametersDefs.ToString();
            }
        }

        public override string ToString() {
            return ToString(_Culture);
        }

        /// <summary>
        /// Inlines values for display. Null becomes NULL. Strings are quoted with inner quotes
        /// doubled, so O'Neil becomes 'O''Neil'. Other values are formatted with the given culture.
        /// </summary>
        public string ToString(CultureInfo prmCulture) {
            if (prmCulture == null) {
                throw new System.ArgumentNullException("prmCulture");
            }

            lock (_Parameters) {
                // GetQuery may lock the same collection again through ReplaceMultiParameters; C#
                // locks are re-entrant on the same thread, so this does not block.
                string query = GetQuery();

                foreach (QueryParameter prmParameter in _Parameters.GetSingleValuesParameters()) {
                    string value;

                    if (prmParameter.Value == null) {
                        value = "NULL";
                    }
                    else {
                        value = System.Convert.ToString(prmParameter.Value, prmCulture);

                        if (prmParameter.DataType == DBDataType.String) {
                            value = "'" + value.Replace("'", "''") + "'";
                        }
                    }

                    // Prefix matching: a shorter parameter name can
                    // overwrite part of a longer one.
                    query = Regex.Replace(query, "@" + prmParameter.ParameterName, value, RegexOptions.IgnoreCase);
                }

                return query;
            }
        }
        #endregion

        #region # IQuery Members #
        public abstract string GetQuery();
        #endregion
    }
}
