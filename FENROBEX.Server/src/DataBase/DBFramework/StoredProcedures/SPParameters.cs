/*
 * Collects named stored-procedure parameters, each an SPParameter that fixes name, DBDataType,
 * direction and size at construction and keeps only Value mutable. SPParameters stores them in a
 * dictionary keyed by parameter name, so names must be unique. The typed AddInputParam overloads
 * pick the DBDataType, normalise some values and build an SPInputParameter, the output and return
 * helpers build their own subclasses, and every path ends in Add(SPParameter). Mutating and lookup
 * calls lock the inner dictionary, and readers can enumerate all parameters, only output
 * parameters, or fetch the return parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.StoredProcedures
{
    #region SPParameter class
    public abstract class SPParameter
    {
        /// <summary>
        /// Protected constructor for the SPParameter class.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter (e.g.: @Name).</param>
        /// <param name="prmDBDataType">See DBDataType.</param>
        /// <param name="prmDirection">See ParameterDirection.</param>
        /// <param name="prmSize">Size of the paramter in bytes (used for strings and arrays).</param>
        /// <param name="prmValue">Value of the parameter.</param>
        protected SPParameter(string prmParameterName, DBDataType prmDBDataType, System.Data.ParameterDirection prmDirection, int prmSize, object prmValue)
        {
            // Validation runs before any field is set, so a rejected parameter is never half
            // built. The name must be non-empty, both enum values must be defined members, and the
            // size must not be negative; zero is allowed.
            if (string.IsNullOrEmpty(prmParameterName))
            {
                throw new ArgumentNullException("prmParameterName");
            }
            if (!Enum.IsDefined(typeof(DBDataType), prmDBDataType))
            {
                throw new ArgumentOutOfRangeException("prmDBDataType doesn't exists as an enum");
            }
            if (!Enum.IsDefined(typeof(System.Data.ParameterDirection), prmDirection))
            {
                throw new ArgumentOutOfRangeException("prmDirectiond oesn't exists as an enum");
            }
            if (prmSize < 0)
            {
                throw new ArgumentException("The prmSize argument cannot be negative");
            }

            this.ParameterName = prmParameterName;
            this.DBDataType = prmDBDataType;
            this.Size = prmSize;
            this.Direction = prmDirection;
            this._Value = prmValue;
        }

        public readonly string ParameterName;
        public readonly DBDataType DBDataType;
        public readonly int Size;
        public readonly System.Data.ParameterDirection Direction;

        /// <summary>
        /// Value is the only member that can change after construction, so the same parameter
        /// object can take a new value without being rebuilt.
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private object _Value;
    }
    #endregion

    #region SPParameters class
    /// <summary>
    /// A list of SPParameter objects.
    /// </summary>
    public class SPParameters : global::System.Collections.Generic.IEnumerable<SPParameter>
    {
        /// <summary>
        /// Wraps an enumerator over the dictionary values and yields only SPOutputParameter
        /// entries; it does not take the lock.
        /// </summary>
        public IEnumerator<SPOutputParameter> GetOutputParamsEnumerator()
        {
            return new OutputParamsEnumerator(_InnerList.Values.GetEnumerator());
        }

        #region OutputParamsEnumerator class
        private class OutputParamsEnumerator : global::System.Collections.Generic.IEnumerator<SPOutputParameter>
        {
            internal OutputParamsEnumerator(global::System.Collections.Generic.IEnumerator<SPParameter> prmInnerEnumerator)
            {
                this._InnerEnumerator = prmInnerEnumerator;
            }

            public SPOutputParameter Current
            {
                get
                {
                    return _InnerEnumerator.Current as SPOutputParameter;
                }
            }

            public void Dispose()
            {
                _InnerEnumerator.Dispose();
            }

            object System.Collections.IEnumerator.Current
            {
                get { return this._InnerEnumerator.Current as SPOutputParameter; }
            }

            /// <summary>
            /// Skips every inner item that is not an SPOutputParameter, so Current is an output
            /// parameter after a true return; returns false once the inner sequence is exhausted.
            /// </summary>
            public bool MoveNext()
            {
                while (_InnerEnumerator.MoveNext())
                {
                    if (_InnerEnumerator.Current is SPOutputParameter)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Delegates to the inner dictionary enumerator, which restarts from the first value.
            /// </summary>
            public void Reset()
            {
                _InnerEnumerator.Reset();
            }

            private global::System.Collections.Generic.IEnumerator<SPParameter> _InnerEnumerator;
        }
        #endregion

        /// <summary>
        /// Returns the first SPReturnParameter met in dictionary enumeration order, or null when
        /// there is none; this enumeration does not lock.
        /// </summary>
        public SPReturnParameter GetReturnParam()
        {
            foreach(SPParameter i in this._InnerList.Values)
            {
                if (i is SPReturnParameter)
                {
                    return i as SPReturnParameter;
                }
            }
            return null;
        }
        #region Exposed Methods (Public)

        #region Without Direction
        /// <summary>
        /// Adds an input parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, int? prmValue)
        {
            // A nullable int maps to DBDataType.Integer; a null keeps that type and stores a null
            // value.
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Integer, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Adds an input parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, long? prmValue)
        {
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Long, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Adds an input parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, decimal? prmValue)
        {
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Decimal, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// NaN and both infinities become null, and magnitudes at or below 0.000001 become exactly
        /// 0 before the Real parameter is built. For example, 5E-7f is stored as 0, while 2E-6f is
        /// kept.
        /// </summary>
        public void AddInputParam(string prmParameterName, float? prmValue)
        {
            if (prmValue.HasValue)
            {
                if (float.IsNaN(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (float.IsPositiveInfinity(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (float.IsNegativeInfinity(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (global::System.Math.Abs(prmValue.Value) <= THRESHOLD_FLOAT_VALUE_FOR_ZERO)
                {
                    prmValue = 0;
                }
            }
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Real, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Applies the same normalisation to double, with an inclusive threshold of 1E-8; for
        /// example, -3E-9 becomes 0, and the type is Float.
        /// </summary>
        public void AddInputParam(string prmParameterName, double? prmValue)
        {
            if (prmValue.HasValue)
            {
                if (double.IsNaN(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (double.IsPositiveInfinity(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (double.IsNegativeInfinity(prmValue.Value))
                {
                    prmValue = null;
                }
                else if (global::System.Math.Abs(prmValue.Value) <= THRESHOLD_DOUBLE_VALUE_FOR_ZERO)
                {
                    prmValue = 0;
                }
            }
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Float, prmValue);
            this.Add(p);
        }

        private const float  THRESHOLD_FLOAT_VALUE_FOR_ZERO  = 0.000001f;
        private const double THRESHOLD_DOUBLE_VALUE_FOR_ZERO = 0.00000001;


        /// <summary>
        /// Adds an input string parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, int prmSize, string prmValue)
        {
            // The caller's size is passed through unchanged and is not compared with the string
            // length.
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.String, prmSize, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Adds an input parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, bool? prmValue)
        {
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.Boolean, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Adds an input DateTime parameter to the collection.
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name).</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, DateTime? prmValue)
        {
            SPParameter p = new SPInputParameter(prmParameterName, DBDataType.DateTime, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Adds a byte array input parameter to the collection
        /// </summary>
        /// <param name="prmParameterName">Name of the parameter used on the quieries (eg: @Name)</param>
        /// <param name="prmValue">The value of the parameter.</param>
        public void AddInputParam(string prmParameterName, byte[] prmValue)
        {
            // An empty array is treated the same as null, so the parameter gets size 0 and a null
            // value. Otherwise the size is the array length, for example 3 for a three-byte array.
            if (prmValue != null)
            {
                if (prmValue.Length == 0)
                {
                    prmValue = null;
                }
            }

            SPParameter p = null;
            if (prmValue != null)
            {
                p = new SPInputParameter(prmParameterName, DBDataType.ByteArray, prmValue.Length, prmValue);
            }
            else
            {
                p = new SPInputParameter(prmParameterName, DBDataType.ByteArray, 0, prmValue);
            }
            this.Add(p);
        }

        /// <summary>
        /// Infers the DBDataType from the runtime type, checked in this order; null is rejected
        /// because no type can be inferred from it.
        /// </summary>
        public void AddInputParam(string prmParameterName, object prmValue)
        {
            if (prmValue == null)
            {
                throw new ArgumentNullException("prmValue", "You must specify the data type of the argument if you use a null value.");
            }

            DBDataType type;
            int size = 0;

            if (prmValue is global::System.Single)
            {
                type = DBDataType.Real;
            }
            else if (prmValue is double)
            {
                type = DBDataType.Float;
            }
            else if (prmValue is decimal)
            {
                type = DBDataType.Decimal;
            }
            else if (prmValue is long)
            {
                type = DBDataType.Long;
            }
            else if (prmValue is int)
            {
                type = DBDataType.Integer;
            }
            else if (prmValue is DateTime)
            {
                type = DBDataType.DateTime;
            }
            else if (prmValue is bool)
            {
                type = DBDataType.Boolean;
            }
            else if (prmValue is global::System.Byte[])
            {
                type = DBDataType.ByteArray;
                // Unlike the typed byte[] overload, this path keeps an empty array as the value,
                // with size 0.
                size = ((byte[])prmValue).Length;
            }
            else if (prmValue is string)
            {
                type = DBDataType.String;
                // Size is the string length in characters, for example 5 for "hello".
                size = prmValue.ToString().Length;
            }
            else
            {
                // Other types, including short, byte and Guid, are not mapped and throw
                // NotSupportedException.
                throw new global::System.NotSupportedException();
            }
            SPParameter p = new SPInputParameter(prmParameterName, type, size, prmValue);
            this.Add(p);
        }

        /// <summary>
        /// Lets a null value be added with an explicit type, where the object overload would throw.
        /// </summary>
        public void AddNullInputParam(string prmParameterName, DBDataType Type)
        {
            SPParameter p = new SPInputParameter(prmParameterName, Type, null);
            this.Add(p);
        }

        /// <summary>
        /// Adds an input parameter of the given type to the collection.
        /// </summary>
        public void AddInputParam(string prmParameterName, DBDataType prmDBDataType, object prmValue)
        {
            SPParameter p = new SPInputParameter(prmParameterName, prmDBDataType, prmValue);
            this.Add(p);
        }

        public void AddOutputParam(string prmParameterName, DBDataType prmDBDataType)
        {
            SPParameter p = new SPOutputParameter(prmParameterName, prmDBDataType);
            this.Add(p);
        }

        public void AddOutputParam(string prmParameterName, DBDataType prmDBDataType, int prmSize)
        {
            SPParameter p = new SPOutputParameter(prmParameterName, prmDBDataType, prmSize);
            this.Add(p);
        }

        public void AddReturnParam()
        {
            SPParameter p = new SPReturnParameter();
            this.Add(p);
        }

        public void AddReturnParam(string prmParameterName, DBDataType prmDBDataType)
        {
            SPParameter p = new SPReturnParameter(prmParameterName, prmDBDataType);
            this.Add(p);
        }

        public void AddReturnParam(string prmParameterName, DBDataType prmDBDataType, int prmSize)
        {
            SPParameter p = new SPReturnParameter(prmParameterName, prmDBDataType, prmSize);
            this.Add(p);
        }

        /// <summary>
        /// Parameters are keyed by ParameterName through Dictionary.Add, so a second parameter with
        /// the same name throws ArgumentException and the first is kept. Name lookup is
        /// case-sensitive.
        /// </summary>
        public void Add(SPParameter prmParameter)
        {
            if (prmParameter == null)
            {
                throw new ArgumentNullException("prmParameter");
            }

            lock (this._InnerList)
            {
                this._InnerList.Add(prmParameter.ParameterName, prmParameter);
            }
        }

        /// <summary>
        /// Copies each parameter of another collection under a lock on that collection object. If a
        /// name already exists here, Add throws, and the parameters copied before it stay added.
        /// </summary>
        public void Add(SPParameters prmParameters)
        {
            if (prmParameters == null)
            {
                throw new ArgumentNullException("prmParameters");
            }

            if (prmParameters.Count == 0) { return; }

            lock (prmParameters)
            {
                foreach (SPParameter i in prmParameters)
                {
                    this.Add(i);
                }
            }
        }

        /// <summary>
        /// Null or empty names return false instead of reaching the dictionary, which would throw
        /// for null.
        /// </summary>
        public bool Contains(string prmParameterName)
        {
            if (string.IsNullOrEmpty(prmParameterName))
            {
                return false;
            }

            lock (this._InnerList)
            {
                return this._InnerList.ContainsKey(prmParameterName);
            }
        }

        /// <summary>
        /// A null name reaches the dictionary and throws ArgumentNullException.
        /// </summary>
        public bool TryGetValue(string prmParameterName, out SPParameter prmParameter)
        {
            lock (this._InnerList)
            {
                return this._InnerList.TryGetValue(prmParameterName, out prmParameter);
            }
        }

        /// <summary>
        /// TryGetValue takes the same lock again; Monitor locks are re-entrant for the owning
        /// thread, so this does not deadlock. Returns false when the name is absent.
        /// </summary>
        public bool Remove(string prmParameterName)
        {
            lock (this._InnerList)
            {
                SPParameter i;

                if (!TryGetValue(prmParameterName, out i))
                {
                    return false;
                }

                return this._InnerList.Remove(prmParameterName);
            }
        }

        public void Clear()
        {
            lock (this._InnerList)
            {
                this._InnerList.Clear();
            }
        }

        /// <summary>
        /// Reads the dictionary count without taking the lock.
        /// </summary>
        public int Count
        {
            get
            {
                return this._InnerList.Count;
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown name; Contains or TryGetValue can
        /// test the name first.
        /// </summary>
        public SPParameter this[string prmParameterName]
        {
            get
            {
                return this._InnerList[prmParameterName];
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The lock covers only the creation of the enumerator; iteration runs after it is
        /// released, and adding or removing during iteration makes the dictionary enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public global::System.Collections.Generic.IEnumerator<SPParameter> GetEnumerator()
        {
            lock (this._InnerList)
            {
                return this._InnerList.Values.GetEnumerator();
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (this._InnerList)
            {
                return this._InnerList.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// Holds the parameters by name and also serves as the lock object for this collection's
        /// synchronised members.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<string, SPParameter> _InnerList = new global::System.Collections.Generic.Dictionary<string, SPParameter>();
    }
    #endregion

    public class SPReturnParameter : SPParameter
    {
        public SPReturnParameter()
            : this("@ReturnValue", DBDataType.Integer, 50)
        { ; }

        public SPReturnParameter(string prmParameterName, DBDataType prmDBDataType)
            : this(prmParameterName, prmDBDataType, 50)
        { ; }

        public SPReturnParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize)
            : base(prmParameterName, prmDBDataType, System.Data.ParameterDirection.ReturnValue, prmSize, null)
        { ; }
    }
}
