/*
 * Base for queries whose SQL text comes from the caller rather than being generated. It stores the
 * text after rejecting null or empty input. Typed AddParameter overloads map CLR types to
 * DBDataType and pass them on to QueryBase. GetQuery returns the text with multi-value
 * placeholders expanded. ValidateQuery lets subclasses reject text that contains listed words.
 */
namespace FENROBEX.DBFramework.Queries {

    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public abstract class GenericQuery : QueryBase, IQuery {
        /// <summary>
        /// Caller's SQL, never null or empty after construction; it is returned by GetQuery with
        /// only multi-value placeholders rewritten.
        /// </summary>
        protected string _Query;

        #region # Constructor #
        public GenericQuery(string prmQuery)
            : base() {
            Initialize(prmQuery);
        }

        public GenericQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmParameters) {
            Initialize(prmQuery);
        }

        private void Initialize(string prmQuery) {
            if (prmQuery == null) {
                throw new ArgumentNullException("prmQuery");
            }

            // Whitespace-only text passes this check.
            if (prmQuery == string.Empty) {
                throw new ArgumentException("prmQuery can't be empty");
            }

            _Query = prmQuery;
        }
        #endregion

        #region # Public methods #
        /// <summary>
        /// Nullable overloads pass null through as the parameter value; fixed-size types use size
        /// 0.
        /// </summary>
        public void AddParameter(string prmParameterName, int? prmValue) {
            AddParameter(prmParameterName, DBDataType.Integer, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, decimal? prmValue) {
            AddParameter(prmParameterName, DBDataType.Decimal, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, double? prmValue) {
            AddParameter(prmParameterName, DBDataType.Double, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, DateTime? prmValue) {
            AddParameter(prmParameterName, DBDataType.DateTime, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, bool? prmValue) {
            AddParameter(prmParameterName, DBDataType.Boolean, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, int prmSize, string prmValue) {
            AddParameter(prmParameterName, DBDataType.String, prmSize, prmValue);
        }

        public void AddParameter(string prmParameterName, string prmValue) {
            // The size is the string's length, so "abc" gives 3; a null string gets size 50.
            AddParameter(prmParameterName, DBDataType.String, prmValue != null ? prmValue.Length : 50, prmValue);
        }

        public void AddParameter(string prmParameterName, long? prmValue) {
            AddParameter(prmParameterName, DBDataType.Long, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, byte[] prmValue) {
            // A null array gets size 0 and a null value.
            AddParameter(prmFieldName, DBDataType.ByteArray, prmValue != null ? prmValue.Length : 0, prmValue);
        }

        /// <summary>
        /// These public wrappers expose QueryBase's protected multi-value methods to users of
        /// generic queries.
        /// </summary>
        public void AddMultiValueParameter(string prmParameterName, DBDataType prmType, int prmSize, System.Collections.ICollection prmCollection) {
            base.AddMultiValueParameter(prmParameterName, prmType, prmSize, prmCollection);
        }

        public void AddMultiValueParameter(string prmParameterName, DBDataType prmType, int prmSize, string prmValue) {
            base.AddMultiValueParameter(prmParameterName, prmType, prmSize, prmValue);
        }
        #endregion

        #region # Protected methods #
        /// <summary>
        /// Returns true when there is no word list, no query or no pattern. Otherwise it returns
        /// false if any listed word occurs as a whole word, ignoring case.
        /// </summary>
        protected bool ValidateQuery(string prmQuery, string[] prmIllegalWords) {
            if (prmIllegalWords == null || prmIllegalWords.Length == 0) {
                return true;
            }

            if (prmQuery == null) {
                return true;
            }

            string cmdIllegalWordsPattern = GetIllegalWordsPattern(prmIllegalWords);

            if (cmdIllegalWordsPattern == string.Empty) {
                return true;
            }

            return !Regex.IsMatch(prmQuery, cmdIllegalWordsPattern, RegexOptions.IgnoreCase);
        }
        #endregion

        #region # Private methods #
        private string GetIllegalWordsPattern(string[] prmIllegalWords) {
            if (prmIllegalWords == null || prmIllegalWords.Length == 0) {
                return string.Empty;
            }

            StringBuilder pattern = new StringBuilder();
            foreach (string word in prmIllegalWords) {
                // Each word becomes one alternative bounded by \b. It is excluded when directly
                // preceded by '[' or followed by ']', so a bracketed identifier such as [USE] does
                // not match. Words are inserted unescaped, so regex characters in a word act as
                // pattern syntax.
                pattern.AppendFormat(@"|((?<!\[)\b{0}\b(?!\]))", word);
            }

            if (pattern.Length == 0) {
                return string.Empty;
            }

            // Drops the '|' in front of the first alternative; for {"DROP","USE"} the result is
            // "((?<!\[)\bDROP\b(?!\]))|((?<!\[)\bUSE\b(?!\]))".
            pattern.Remove(0, 1);
            return pattern.ToString();
        }
        #endregion

        #region # IQuery Members #
        public override string GetQuery() {
            return ReplaceMultiParameters(_Query);
        }
        #endregion
    }
}
