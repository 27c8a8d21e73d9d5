using System;
using System.Collections.Generic;
using System.Threading;

namespace FENROBEX.DBFramework.StoredProcedures
{
    public class SPParameters : IEnumerable<SPParameter>
    {
        #region "..:: Private constant: THRESHOLD VALUES FOR FLOAT AND DOUBLE ::.."
        /// <summary>
        /// Floats with magnitude at or below 1e-6 are sent as exactly 0, e.g. 5e-7f or -1e-6f
        /// becomes 0f.
        /// </summary>
        private const float THRESHOLD_FLOAT_VALUE_FOR_ZERO = 0.000001f;
        /// <summary>
        /// Double counterpart: magnitudes up to 1e-8 become 0.
        /// </summary>
        private const double THRESHOLD_DOUBLE_VALUE_FOR_ZERO = 0.00000001d;
        #endregion

        private Dictionary<string, SPParameter> _InnerList = new Dictionary<string, SPParameter>();

        #region "..:: Private Methods (Enumerators) ::.."
        #region "..:: sub-Class: OutputParamsEnumerator ::.."
        /// <summary>
        /// This enumerator wraps the values enumerator and skips anything that is not an
        /// SPOutputParameter. After MoveNext returns true, Current is always an output parameter.
        /// </summary>
        private class OutputParamsEnumerator : IEnumerator<SPOutputParameter>
        {
            private IEnumerator<SPParameter> _InnerEnumerator;

            internal OutputParamsEnumerator(IEnumerator<SPParameter> prmInnerEnumerator)
            {
                _InnerEnumerator = prmInnerEnumerator;
            }

            #region IEnumerator<SPOutputParameter> Members
            public SPOutputParameter Current
            {
                get { return (_InnerEnumerator.Current as SPOutputParameter); }
            }

            public void Dispose()
            {
                // The wrapped enumerator is owned here; callers should dispose this one.
                _InnerEnumerator.Dispose();
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return (_InnerEnumerator.Current as SPOutputParameter); }
            }

            public bool MoveNext()
            {
                while (_InnerEnumerator.MoveNext())
                {
                    if (_InnerEnumerator.Current is SPOutputParameter)
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Rewinds the wrapped enumerator; filtering resumes on the next MoveNext.
            /// </summary>
            public void Reset()
            {
                _InnerEnumerator.Reset();
            }

            #endregion
        }//End of class OutputParamsEnumerator
        #endregion

        /// <summary>
        /// Taken without a lock. Adding or removing while walking makes MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<SPOutputParameter> GetOutputParamsEnumerator()
        {
            return new OutputParamsEnumerator(_InnerList.Values.GetEnumerator());
        }

        /// <summary>
        /// Returns the first SPReturnParameter found, or null when there is none. If several exist,
        /// which one wins depends on dictionary order.
        /// </summary>
        public SPReturnParameter GetReturnParam()
        {
            foreach (SPParameter lParam in _InnerList.Values)
            {
                if (lParam is SPReturnParameter)
                    return lParam as SPReturnParameter;
            }

            return null;
        }
        #endregion

        #region "..:: Public Methods ::.."
        #region "..:: Properties: Count, this[string] ::.."
        public int Count
        {
            get { return _InnerList.Count; }
        }

        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">The "prmParameterName" argument does not match the stored procedure parameter collection.</exception>
        public SPParameter this[string prmParameterName]
        {
            // Unlocked lookup. Unknown names throw KeyNotFoundException, unlike TryGetValue.
            get { return _InnerList[prmParameterName]; }
        }
        #endregion

        #region "..:: Methods: AddInputParam, AddNullInputParam, AddOutputParam, AddReturnParam, AddParam ::.."
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, int? prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Integer, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, long? prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Long, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, decimal? prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Decimal, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, float? prmValue)
        {
            // NaN and both infinities become null. Tiny magnitudes snap to zero before the
            // parameter is built.
            if (prmValue.HasValue)
            {
                if (float.IsNaN(prmValue.Value))
                    prmValue = null;
                else if (float.IsPositiveInfinity(prmValue.Value))
                    prmValue = null;
                else if (float.IsNegativeInfinity(prmValue.Value))
                    prmValue = null;
                else if (Math.Abs(prmValue.Value) <= THRESHOLD_FLOAT_VALUE_FOR_ZERO)
                    prmValue = 0.0f;
            }

            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Real, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, double? prmValue)
        {
            // Same rules as the float overload, with the double threshold.
            if (prmValue.HasValue)
            {
                if (double.IsNaN(prmValue.Value))
                    prmValue = null;
                else if (double.IsPositiveInfinity(prmValue.Value))
                    prmValue = null;
                else if (double.IsNegativeInfinity(prmValue.Value))
                    prmValue = null;
                else if (Math.Abs(prmValue.Value) <= THRESHOLD_DOUBLE_VALUE_FOR_ZERO)
                    prmValue = 0.0d;
            }
            
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Float, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, int prmSize, string prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.String, prmSize, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, bool? prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.Boolean, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, DateTime? prmValue)
        {
            SPParameter lParam = new SPInputParameter(prmParameterName, DBDataType.DateTime, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. The "prmValue" argument is null.</exception>
        public void AddInputParam(string prmParameterName, byte[] prmValue)
        {
            // An empty array is treated like null. Size is the array length, e.g. a 16-byte array
            // gives 16, and null gives 0.
            if (prmValue != null && prmValue.Length == 0)
                prmValue = null;

            SPParameter lParam = null;

            if (prmValue != null)
                lParam = new SPInputParameter(prmParameterName, DBDataType.ByteArray, prmValue.Length, prmValue);
            else
                lParam = new SPInputParameter(prmParameterName, DBDataType.ByteArray, 0, prmValue);

            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null. Someone tries to use the prmValue. -or- The "prmValue" argument is null.</exception>
        /// <exception cref="System.NotSupportedException">The "prmValue" argument is of an unsupported type.</exception>
        public void AddInputParam(string prmParameterName, object prmValue)
        {
            // Null carries no type to infer from. Use a typed overload or AddNullInputParam
            // instead.
            if (prmValue == null)
                throw new ArgumentNullException("prmValue", "You must specify the data type of the argument if you use a null value.");

            DBDataType lDBDataType;
            int lSize = 0;

            // Type tests are exact. Boxed nullables arrive as their underlying value, but short,
            // byte, Guid and similar types end in NotSupportedException. Float and double here
            // skip the NaN, infinity and near-zero handling of the typed overloads.
            if (prmValue is float)
                lDBDataType = DBDataType.Real;
            else if (prmValue is double)
                lDBDataType = DBDataType.Float;
            else if (prmValue is decimal)
                lDBDataType = DBDataType.Decimal;
            else if (prmValue is long)
                lDBDataType = DBDataType.Long;
            else if (prmValue is int)
                lDBDataType = DBDataType.Integer;
            else if (prmValue is DateTime)
                lDBDataType = DBDataType.DateTime;
            else if (prmValue is bool)
                lDBDataType = DBDataType.Boolean;
            else if (prmValue is byte[])
            {
                lDBDataType = DBDataType.ByteArray;
                lSize = ((byte[])prmValue).Length;
            }
            else if (prmValue is string)
            {
                lDBDataType = DBDataType.String;
                // String size is the character count, e.g. "abcd" gives 4.
                lSize = prmValue.ToString().Length;
            }
            else
            {
                throw new NotSupportedException();
            }

            SPParameter lParam = new SPInputParameter(prmParameterName, lDBDataType, lSize, prmValue);
            Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        public void AddInputParam(string prmParameterName, DBDataType prmDBDataType, object prmValue)
        {
            // A string takes its own length as size, so a statement is never cut to a default size.
            int lSize = (prmDBDataType == DBDataType.String && prmValue != null) ? prmValue.ToString().Length : 0;
            SPParameter lParam = new SPInputParameter(prmParameterName, prmDBDataType, lSize, prmValue);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        public void AddNullInputParam(string prmParameterName, DBDataType Type)
        {
            // The caller supplies the type because a null value carries none.
            SPParameter lParam = new SPInputParameter(prmParameterName, Type, null);
            this.Add(lParam);
        }

        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        /// <exception cref="System.ArgumentException">The "prmParameterName" argument is empty. -or- The "prmParameterName" argument is just white spaces. The "prmSize" argument is negative.</exception>
        public void AddOutputParam(string prmParameterName, DBDataType prmDBDataType)
        {
            SPParameter lParam = new SPOutputParameter(prmParameterName, prmDBDataType);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        /// <exception cref="System.ArgumentException">The "prmParameterName" argument is empty. -or- The "prmParameterName" argument is just white spaces. The "prmSize" argument is negative.</exception>
        public void AddOutputParam(string prmParameterName, DBDataType prmDBDataType, int prmSize)
        {
            SPParameter lParam = new SPOutputParameter(prmParameterName, prmDBDataType, prmSize);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentException">The "prmParameterName" argument is empty. -or- The "prmParameterName" argument is just white spaces. The "prmSize" argument is negative.</exception>
        public void AddReturnParam()
        {
            // Defaults to "@ReturnValue", Integer, size 50. A second default return parameter
            // throws on Add because the name repeats.
            SPParameter lParam = new SPReturnParameter();
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentNullException">The "prmParameterName" argument is null.</exception>
        /// <exception cref="System.ArgumentException">The "prmParameterName" argument is empty. -or- The "prmParameterName" argument is just white spaces. The "prmSize" argument is negative.</exception>
        public void AddReturnParam(string prmParameterName, DBDataType prmDBDataType)
        {
            SPParameter lParam = new SPReturnParameter(prmParameterName, prmDBDataType);
            this.Add(lParam);
        }
        /// <exception cref="System.ArgumentException">The "prmParameterName" argument is empty. -or- The "prmParameterName" argument is just white spaces. The "prmSize" argument is negative.</exception>
        public void AddReturnParam(string prmParameterName, DBDataType prmDBDataType, int prmSize)
        {
            SPParameter lParam = new SPReturnParameter(prmParameterName, prmDBDataType, prmSize);
            this.Add(lParam);
        }

        /// <exception cref="System.ArgumentNullException">Argument "prmParameter" cannot be null.</exception>
        public void Add(SPParameter prmParameter)
        {
            if (prmParameter == null) { throw new ArgumentNullException("prmParameter"); }

            lock (_InnerList)
            {
                // Dictionary.Add throws ArgumentException on a duplicate name; an existing entry
                // is never replaced.
                _InnerList.Add(prmParameter.ParameterName, prmParameter);
            }
        }

        /// <exception cref="System.ArgumentNullException">Argument "prmParameter" cannot be null.</exception>
        public void Add(SPParameters prmParameters)
        {
            if (prmParameters == null) { throw new ArgumentNullException("prmParameters"); }
            // An empty source has nothing to add, so no lock is taken.
            if (prmParameters.Count == 0) { return; }

            // Items are added one at a time. A duplicate name throws partway and leaves the
            // earlier items added. Adding a collection to itself throws on its first item.
            lock (prmParameters)
            {
                foreach (SPParameter lParam in prmParameters)
                {
                    Add(lParam);
                }
            }
        }
        #endregion

        #region "..:: Methods: Contains, TryGet, Remove, Clear ::.."
        public bool Contains(string prmParameterName)
        {
            // Null or empty names answer false instead of throwing, as the dictionary would for
            // null.
            if (String.IsNullOrEmpty(prmParameterName))
                return false;

            // The flag lets finally release only a lock that was actually acquired.
            bool lLocked = false;
            try
            {
                Monitor.Enter(_InnerList, ref lLocked);

                return _InnerList.ContainsKey(prmParameterName);
            }
            finally
            {
                if (lLocked)
                    Monitor.Exit(_InnerList);
            }
        }

        public bool TryGetValue(string prmParameterName, out SPParameter prmParameter)
        {
            bool lLocked = false;
            try
            {
                Monitor.Enter(_InnerList, ref lLocked);

                // A null name throws ArgumentNullException from the dictionary.
                return _InnerList.TryGetValue(prmParameterName, out prmParameter);
            }
            finally
            {
                if (lLocked)
                    Monitor.Exit(_InnerList);
            }
        }

        /// <exception cref="System.ArgumentNullException">The key parameter name is null.</exception>
        public bool Remove(string prmParameterName)
        {
            // Monitor is reentrant, so the nested lock in TryGetValue on this thread does not
            // block.
            lock (_InnerList)
            {
                SPParameter lParam;
                bool lExists = TryGetValue(prmParameterName, out lParam);
                if (!lExists)
                    return false;

                return _InnerList.Remove(prmParameterName);
            }
        }

        public void Clear()
        {
            lock (_InnerList)
            {
                _InnerList.Clear();
            }
        }
        #endregion
        #endregion

        #region IEnumerable<SPParameter> Members
        /// <summary>
        /// The lock covers only creating the enumerator. Iteration runs unlocked and throws
        /// InvalidOperationException if the collection changes meanwhile.
        /// </summary>
        public IEnumerator<SPParameter> GetEnumerator()
        {
            lock (_InnerList)
            {
                return _InnerList.Values.GetEnumerator();
            }
        }
        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Same behaviour as the generic enumerator.
            lock (_InnerList)
            {
                return _InnerList.Values.GetEnumerator();
            }
        }
        #endregion
    }//End of class SPParameters
}
