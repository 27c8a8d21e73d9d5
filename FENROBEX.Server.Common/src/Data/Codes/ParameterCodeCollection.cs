using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// The set of parameter codes asked for by a request. A code equal to one already held is not
    /// added again.
    /// </summary>
    public class ParameterCodeCollection : ICloneable
    {
        private HashSet<ParameterCode> _Codes;

        public ParameterCodeCollection()
        {
            _Codes = new HashSet<ParameterCode>();
        }

        /// <summary>
        /// Number of codes in the collection
        /// </summary>
        public int Count
        {
            get { return _Codes.Count; }
        }

        /// <summary>
        /// Adds a code to the collection
        /// </summary>
        public void AddNewCode(ParameterCode Code)
        {
            _Codes.Add(Code);
        }

        /// <summary>
        /// Returns a new set with the codes of the given type
        /// </summary>
        public HashSet<T> GetCodes<T>() where T : ParameterCode
        {
            return new HashSet<T>(_Codes.OfType<T>());
        }

        /// <summary>
        /// Returns a new collection holding the same codes
        /// </summary>
        public object Clone()
        {
            ParameterCodeCollection clone = new ParameterCodeCollection();
            foreach (ParameterCode code in _Codes)
            {
                clone._Codes.Add(code);
            }
            return clone;
        }
    }
}
