/*
 * Wraps caller-written SQL text together with its parameters. The constructors keep the text as
 * given, and GetQuery returns it unchanged, so the caller's text must already name each parameter
 * with '@'. The typed AddParameter overloads choose a DBDataType and size for each CLR type and
 * hand them to QueryBase, which builds the QueryParameter with the query's culture. ValidateQuery
 * lets subclasses reject text that contains any word from a list, using a regular expression built
 * by GetIllegalWordsPattern.
 */
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public abstract class GenericQuery : QueryBase
    {
        /// <summary>
        /// Null when the parameterless constructor is used, until InsertQuery assigns it.
        /// </summary>
        protected string _Query;

        //----------------------------------------------------------------------
        #region Constructors

        public GenericQuery()
            : base()
        { }

        /// <summary>
        /// With no explicit base call, this uses the parameterless QueryBase constructor, which
        /// starts a new, empty QueryParameters.
        /// </summary>
        public GenericQuery(string prmQuery)
        {
            Initialize(prmQuery);
        }

        public GenericQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmParameters)
        {
            Initialize(prmQuery);
        }

        /// <summary>
        /// Null throws ArgumentNullException and empty throws ArgumentException; text made only of
        /// whitespace is accepted.
        /// </summary>
        private void Initialize(string prmQuery)
        {
            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }
            if (prmQuery == string.Empty)
            {
                throw new ArgumentException("prmQuery can't be empty");
            }

            _Query = prmQuery;
        }

        #endregion
        //----------------------------------------------------------------------
        #region Public methods

        #region public void AddParameter(string prmParameterName, int/decimal/float/DateTime/string prmValue)

        public void AddParameter(string prmParameterName, Nullable<int> prmValue)
        {
            AddParameter(prmParameterName, DBDataType.Integer, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, Nullable<decimal> prmValue)
        {
            AddParameter(prmParameterName, DBDataType.Currency, 0, prmValue);
        }

        /// <summary>
        /// Null and both infinities are stored as double.NaN with the Float type rather than as a
        /// null value. Finite values, and NaN itself, pass through unchanged.
        /// </summary>
        public void AddParameter(string prmParameterName, Nullable<double> prmValue)
        {
            if (prmValue != null)
            {
                if(double.IsInfinity((double)prmValue))
                {
                    AddParameter(prmParameterName, DBDataType.Float, 0, double.NaN);
                }
                else
                {
                    AddParameter(prmParameterName, DBDataType.Float, 0, prmValue);
                }
            }
            else
            {
                AddParameter(prmParameterName, DBDataType.Float, 0, double.NaN);
            }
        }

        public void AddParameter(string prmParameterName, Nullable<DateTime> prmValue)
        {
            AddParameter(prmParameterName, DBDataType.DateTime, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, Nullable<bool> prmValue)
        {
            AddParameter(prmParameterName, DBDataType.Boolean, 0, prmValue);
        }

        public void AddParameter(string prmParameterName, int prmSize, string prmValue)
        {
            AddParameter(prmParameterName, DBDataType.String, prmSize, prmValue);
        }

        public void AddParameter(string prmParameterName, string prmValue)
        {
            // Size follows the string's length, so "abc" gives 3; a null string gets size 50.
            AddParameter(prmParameterName, DBDataType.String, (prmValue != null) ? prmValue.Length : 50, prmValue);
        }

        public void AddParameter(string prmParameterName, Nullable<long> prmValue)
        {
            AddParameter(prmParameterName, DBDataType.Long, 0, prmValue);
        }

        public void AddParameter(string prmFieldName, byte[] prmValue)
        {
            // A null array is stored with size 0.
            AddParameter(prmFieldName, DBDataType.ByteArray, prmValue != null ? prmValue.Length : 0, prmValue);
        }

        #endregion

        #region public void AddMultiValueParameter(string prmParameterName, int/bool/string prmValue)

        /// <summary>
        /// Makes the protected multi-value methods of QueryBase callable from outside the class.
        /// </summary>
        public void AddMultiValueParameter(string prmParameterName, DBDataType prmType, int prmSize, ICollection prmCollection)
        {
            base.AddMultiValueParameter(prmParameterName, prmType, prmSize, prmCollection);
        }

        public void AddMultiValueParameter(string prmParameterName, DBDataType prmType, int prmSize, string prmValue)
        {
            base.AddMultiValueParameter(prmParameterName, prmType, prmSize, prmValue);
        }

        #endregion

        /// <summary>
        /// Returns the stored text as is; multi-value parameters are not expanded here.
        /// </summary>
        public override string GetQuery()
        {
            return _Query;
        }

        public void InsertQuery(string query)
        {
            // Replaces the text without the null and empty checks the constructors apply.
            this._Query = query;
        }
        #endregion

        /// <summary>
        ///     Returns true if the query doesn't contain the words listed in the prmIllegalWords array.
        /// </summary>
        /// <param name="prmQuery">
        ///     The query to be validated.
        /// </param>
        /// <param name="prmIllegalWords">
        ///     The word to be searched in the providede query.
        /// </param>
        protected bool ValidateQuery(string prmQuery, string[] prmIllegalWords)
        {
            // If there are not illegal words then just return TRUE
            if (prmIllegalWords == null || prmIllegalWords.Length == 0)
            {
                return true;
            }

            // If there are not query provide then just return TRUE
            if (prmQuery == null)
            {
                return true;
            }

            string strPattern = GetIllegalWordsPattern(prmIllegalWords);
            if (strPattern == string.Empty)
            {
                return true;
            }

            // Matching ignores case, so with DROP in the list "drop table x" fails validation.
            // "DROPPED" passes, because the word boundaries require the whole word.
            return !Regex.IsMatch(prmQuery, strPattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        ///     Returns the illegal words as a string containing a regular expression.
        /// </summary>
        private string GetIllegalWordsPattern(string[] prmIllegalWords)
        {
            if (prmIllegalWords == null || prmIllegalWords.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder oSB = new StringBuilder();
            // Generate a pattern looking for matches like: 
            //     "(illegal word)|(illegal word)|(illegal word)"
            foreach (string illegalWord in prmIllegalWords)
            {
                // Each word gets word boundaries and must not sit right after '[' or right before
                // ']', so a bracketed name such as [USE] is ignored. Example: {"DROP","USE"} gives
                // |((?<!\[)\bDROP\b(?!\]))|((?<!\[)\bUSE\b(?!\])) before the leading bar is
                // removed.
                oSB.AppendFormat(@"|((?<!\[)\b{0}\b(?!\]))", illegalWord);
            }
            // If there is no illegal words then just return an empty string.
            if (oSB.Length == 0)
            {
                return string.Empty;
            }
            // Drops the '|' before the first alternative. Left in place, it would add an empty
            // branch that matches every string and so fail every query.
            oSB.Remove(0, 1);

            return oSB.ToString();
        }
    }
}
