using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public class QueryParameters : IEnumerable<QueryParameter>
    {
        private bool _HasMultiValuesParameters;
        private Dictionary<string, QueryParameter> _InnerList = new Dictionary<string, QueryParameter>();
        private CultureInfo _Culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Gets a list of all the single parameters contained inside the QueryParemeters
        /// </summary>
        /// <returns>If the parameters doens't contain any multivalues parameter the same instance is return. Otherwise a new instance with the single valued parameters is returned.</returns>
        internal QueryParameters GetSingleValuesParameters()
        {
            // If this QueryParameters object is empty or doesn't contain any multi valued object the same instance is return.
            if (this._InnerList.Count == 0) return this;
            if (!_HasMultiValuesParameters) return this;
            // Loop over the whole list a return a new instance with only single valued objects.
            lock (_InnerList)
            {
                QueryParameters r = new QueryParameters();
                QueryParameter np;
                foreach(QueryParameter p in _InnerList.Values)
                {
                    if (p.HasMultiValues)
                    {
                        // Each value becomes its own parameter named name__0, name__1 and so on,
                        // in enumeration order, with the parent's type and size. For example,
                        // "ids" holding three values gives ids__0, ids__1 and ids__2.
                        int c = p.ValueCount;
                        // The value is cast to MultiValues with as, so a value of any other type
                        // gives null here and the foreach throws.
                        var s = (p.Value) as MultiValues;
                        int i = 0;
                        foreach (var o in s)
                        {
                            np = new QueryParameter(p.ParameterName + @"__" + (i++).ToString(), p.DataType, p.Size, o);
                            r.Add(np);
                        }
                    }
                    else
                    {
                        r.Add(p);
                    }
                }
                return r;
            }
        }

        public QueryParameters()
        {

        }

        /// <summary>
        /// Each item goes through Add, so duplicate names and null entries throw just as they do
        /// there.
        /// </summary>
        public QueryParameters(params QueryParameter[] prmQueryParameters)
        {
            if ((prmQueryParameters != null) && (prmQueryParameters.Length > 0))
            {
                for (int i = 0; i < prmQueryParameters.Length; i++)
                {
                    this.Add(prmQueryParameters[i]);
                }
            }
        }

        /// <summary>
        /// This is the culture for all the parameters defined in this object (prmQueryParameters) used with the MultiParameter feature.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _Culture; }
            // Null is rejected. The culture is applied to values only when later Add calls convert
            // them. Parameters already added keep the culture they were built with.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Culture");

                if (_Culture == value) return;
                _Culture = value;
            }
        }

        public int Count
        {
            get { return _InnerList.Count; }
        }

        #region Overload Add (with nullable objects)
        /// <summary>
        /// Each nullable overload in this region passes the boxed value to a QueryParameter
        /// with the matching DBDataType. The string overload takes its size from the
        /// string's length.
        /// </summary>
        public void Add(string prmParameterName, int? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.Integer, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, float? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.Real, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, decimal? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.Decimal, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, string prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, long? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.Long, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, bool? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.Boolean, prmValue);
            this.Add(_p);
        }

        public void Add(string prmParameterName, DateTime? prmValue)
        {
            QueryParameter _p = new QueryParameter(prmParameterName, DBDataType.DateTime, prmValue);
            this.Add(_p);
        }
        #endregion

        #region Overload Add (with not nullable values)

        public void Add(string prmParameterName, DBDataType prmDataType, int prmSize, ICollection prmValues)
        {
            QueryParameter _qp = new QueryParameter(prmParameterName, prmDataType, prmSize, prmValues, this._Culture);
            this.Add(_qp);
        }

        public void Add(string prmParameterName, DBDataType prmDataType, object prmValue)
        {
            QueryParameter _qp = new QueryParameter(prmParameterName, prmDataType, prmValue, this._Culture);
            this.Add(_qp);
        }
        #endregion

        #region Methods for MultiValues parameters use

        /// <summary>
        /// Adds a MultiValued Parameter to the the prmQueryParameters. This method uses the list Cultured Separator to separate the values in the prmValues supplied string.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter in the command.</param>
        /// <param name="prmDataType">Data type of the parameter (DBDataType enum).</param>
        /// <param name="prmSize">Size of the column used in the Database table. This is needed for String objects in order to build query filters.</param>
        /// <param name="prmValues">string containing the values needed for the MultiValued parameter. The values must be separated with the ListSeparator got from the Culture of this object. This method can be overload with a variable containing the ListSeparator.</param>
        public void Add(string prmParameterName, DBDataType prmDataType, int prmSize, string prmValues)
        {
            // The culture's list separator is read when this method is called, so changing Culture
            // afterwards does not affect values already split.
            if (string.IsNullOrEmpty(prmValues))
                throw new ArgumentException("The values collections for a MultiParameters cannot be empty. It has to have at least one value. The prmValues sould be a string containing a list of values seperated by {0}.", "prmValues");
            string _CultureListSeparator = this._Culture.TextInfo.ListSeparator;
            this.Add(prmParameterName, prmDataType, prmSize, prmValues, _CultureListSeparator);
        }

        /// <summary>
        /// Adds a MultiValued Parameter to the the prmQueryParameters. This method uses the list Cultured Separator to separate the values in the prmValues supplied string.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter in the command.</param>
        /// <param name="prmType">Data type of the parameter (DBDataType enum).</param>
        /// <param name="prmSize">Size of the column used in the Database table. This is needed for String objects in order to build query filters.</param>
        /// <param name="prmValues">string containing the values needed for the MultiValued parameter. The values must be separated with the ListSeparator supplied in the prmListSeparator parameter.</param>
        /// <param name="prmListSeparator">String representing the character that separates the list of values inside the prmValues string.</param>
        public void Add(string prmParameterName, DBDataType prmType, int prmSize, string prmValues, string prmListSeparator)
        {
            if (string.IsNullOrEmpty(prmValues))
                throw new ArgumentException("The values collections for a MultiParameters cannot be empty. It has to have at least one value. The prmValues sould be a string containing a list of values seperated by {0}.", "prmValues");
            if (string.IsNullOrEmpty(prmListSeparator))
                throw new ArgumentException("The ListSeperator must be specified. It represents the seperator used to seperate the values in the prmValues string", "prmListSeparator");

            // StringToCollection returns List<string>, so this cast succeeds. Empty pieces between
            // adjacent separators are kept as empty strings.
            List<string> _ValuesCollection = QueryParameters.StringToCollection(prmValues, prmListSeparator) as List<string>;
            QueryParameter _qp = new QueryParameter(prmParameterName, prmType, prmSize, _ValuesCollection, this._Culture);
            this.Add(_qp);
        }

        #endregion

        public void Add(QueryParameter prmParameter)
        {
            if (prmParameter == null)
                throw new ArgumentNullException("prmParameter");
            // Dictionary.Add throws ArgumentException on a duplicate name, so each parameter name
            // can appear only once.
            _InnerList.Add(prmParameter.ParameterName, prmParameter);
            // The flag is only ever set to true here. Remove and Clear recompute it.
            if (prmParameter.HasMultiValues)
                _HasMultiValuesParameters = true;
        }

        public void Add(QueryParameters prmParameters)
        {
            if (prmParameters == null)
                throw new ArgumentNullException("prmParameters");
            if (prmParameters.Count == 0)
                return;
            // Every item goes through Add, so a name that already exists here throws partway
            // through, and the items added before it stay.
            lock (prmParameters)
            {
                foreach(QueryParameter qp in prmParameters)
                {
                    this.Add(qp);
                }
            }
            
        }

        public bool Contains(string prmParameterName)
        {
            if (string.IsNullOrEmpty(prmParameterName))
                return false;
            lock (_InnerList)
            { return this._InnerList.ContainsKey(prmParameterName); }
        }

        public bool TryGetValue(string prmParameterName, out QueryParameter prmParameter)
        {
            lock (_InnerList)
            { return _InnerList.TryGetValue(prmParameterName, out prmParameter); }
        }

        public bool Remove(string prmParameterName)
        {
            lock (_InnerList)
            {
                //Check if the Parameter exists in the QueryParameters
                QueryParameter _qp;
                // TryGetValue takes the same lock again. This works because Monitor locks are
                // re-entrant on the same thread.
                bool _r = this.TryGetValue(prmParameterName, out _qp);
                if (!_r) return false;
                _r = this._InnerList.Remove(prmParameterName);
                //If the Parameter exists in the QueryParameters update HasMultiValuesParameters
                if (_r && _qp.HasMultiValues) { _HasMultiValuesParameters = false; foreach(var p in _InnerList.Values) { if (p.HasMultiValues) { _HasMultiValuesParameters = true; break; } } }
            return _r;
            }
        }

        public void Clear()
        {
            lock (_InnerList)
            {
                _InnerList.Clear();
                _HasMultiValuesParameters = false;
            }
        }

        #region IEnumerable<QueryParameter> methods

        /// <summary>
        /// The lock is released as soon as the enumerator is returned, so it does not guard the
        /// enumeration itself. Changing the collection while enumerating makes the enumerator
        /// throw.
        /// </summary>
        public IEnumerator<QueryParameter> GetEnumerator()
        {
            lock (_InnerList)
            { return this._InnerList.Values.GetEnumerator(); }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (_InnerList)
            { return this._InnerList.Values.GetEnumerator(); }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Splits on the exact separator string. A null or empty input gives an empty list, and an
        /// empty separator gives the whole string as one item. Empty pieces are kept. For example,
        /// "1;;2" with ";" gives "1", "", "2", and "1;" gives "1", "".
        /// </summary>
        public static List<string> StringToCollection(
            string String, 
            string Separator
        )
        {
            var emptyResults = new List<string>();
            if (string.IsNullOrEmpty(String)) return emptyResults;
            if (string.IsNullOrEmpty(Separator))
            {
                emptyResults.Add(String);
                return emptyResults;
            }
            int StringLen = String.Length;
            int SeparatorLen = Separator.Length;
            int StartIndex = 0;
            int CurIndex = String.IndexOf(Separator, 0);
            while ((CurIndex >= 0) && (CurIndex < StringLen))
            {
                emptyResults.Add(String.Substring(StartIndex, (CurIndex-StartIndex)));
                StartIndex = CurIndex + SeparatorLen;
                CurIndex = String.IndexOf(Separator, StartIndex);
            }
            // After the loop CurIndex is always -1, so this always runs and adds the text after
            // the last separator.
            if (CurIndex < StringLen)
            {
                //Add the last value
                emptyResults.Add(String.Substring(StartIndex, (StringLen - StartIndex)));
            }
            return emptyResults;
        }

        #endregion
    }
}
