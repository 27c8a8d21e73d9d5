/*
 * Holds one named, typed database query parameter, either a single value or a collection of
 * values. Every constructor funnels into the validating constructor, which stores the name, the
 * type, the size and the value. The size is taken from the caller, from the longest string in a
 * collection, from a byte array's length, or from the text form of a string value. DBDataTypeStr
 * turns the type into a SQL type name. The private Convert helpers coerce raw values into the .NET
 * type that matches a DBDataType, one value or a whole collection at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public class QueryParameter
    {
        private string _ParameterName;
        private DBDataType _DataType;
        private int _Size;
        private object _Value;

        /// <summary>
        /// Number of values in a multi-value parameter; only the collection constructors set it, so
        /// single-value parameters keep 0.
        /// </summary>
        public int ValueCount { get; set; }

        public QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, ICollection prmValues, CultureInfo prmCulture) : this(prmParameterName, prmDataType, prmSize,(object)prmValues,prmCulture)
        {
            // Runs after the chained constructor has validated and stored the collection itself as
            // Value.
            this.ValueCount = prmValues.Count;
            this.HasMultiValues = true;
        }

        /// <summary>
        /// Size becomes the longest string, so {"ab", null, "xyz"} gives 3; the chained
        /// four-argument constructor uses the current culture.
        /// </summary>
        public QueryParameter(string prmParameterName, ICollection<string> prmValues) 
            : this(prmParameterName, DBDataType.String, GetMaxLangth(prmValues), prmValues)
        {
            // A null collection yields a ValueCount of 0 instead of throwing here.
            this.ValueCount = prmValues != null ? prmValues.Count : 0;
            this.HasMultiValues = true;
        }

        /// <summary>
        /// Returns 0 for a null or empty collection and skips null entries while scanning, locking
        /// on the collection instance during the enumeration.
        /// </summary>
        private static int GetMaxLangth(ICollection<string> prmValues)
        {
            if (prmValues == null) return 0;
            if (prmValues.Count == 0) return 0;
            lock (prmValues)
            {
                int r = 0;
                foreach(string s in prmValues)
                {
                    if (s == null) continue;
                    r = Math.Max(r, s.Length);
                }
                return r;
            }
        }

        /// <summary>
        /// Size is the array length, or 0 for a null array.
        /// </summary>
        public QueryParameter(string prmParameterName, byte[] prmValue)
            : this(prmParameterName, DBDataType.ByteArray, prmValue != null ? prmValue.Length : 0, (object)prmValue)
        {

        }

        public QueryParameter(string prmParameterName, int prmSize, string prmValue) 
            : this (prmParameterName, DBDataType.String, prmSize, prmValue)
        {
        }

        public QueryParameter(string prmParameterName, string prmValue) 
            : this(prmParameterName, DBDataType.String, prmValue != null ? prmValue.Length : 0, prmValue)
        {
        }

        /// <summary>
        /// Only String values get a size: the length of their text in the given culture, so 1.5m in
        /// a culture using a comma gives "1,5" and size 3; every other type gets size 0.
        /// </summary>
        internal QueryParameter(string prmParameterName, DBDataType prmDataType, object prmValue, CultureInfo prmCulture)
            : this(prmParameterName, prmDataType, (prmDataType == DBDataType.String && prmValue != null) ? System.Convert.ToString((object)prmValue, (IFormatProvider)prmCulture).Length : 0, prmValue,prmCulture)
        {
        }

        /// <summary>
        /// Same as the culture-taking overload, but the string length comes from ToString, which
        /// follows the current culture.
        /// </summary>
        public QueryParameter(string prmParameterName, DBDataType prmDataType, object prmValue)
            : this(prmParameterName, prmDataType, (prmDataType == DBDataType.String && prmValue != null) ? (prmValue.ToString()).Length : 0, prmValue)
        {

        }

        internal QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, object prmValue) : this(prmParameterName, prmDataType, prmSize, prmValue, CultureInfo.CurrentCulture)
        { }

        /// <summary>
        /// Checks run in order: name, enum membership, size, culture. The first failing check
        /// throws, and no field is assigned before all checks pass.
        /// </summary>
        internal QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, object prmValue, CultureInfo prmCulture)
        {
            // Validate parameters.
            if (string.IsNullOrEmpty(prmParameterName))
                throw new ArgumentNullException("prmParameterName");
            // Rejects integers cast to DBDataType that match no named member.
            if (!Enum.IsDefined(typeof(DBDataType), prmDataType))
                throw new ArgumentOutOfRangeException("prmDBDataType doesn't exists in the Enum: " + prmDataType.ToString());
            if (prmSize < 0)
                throw new ArgumentException(string.Format("The size for parameter {0} is not valid. The prmSize argument cannot be negative.", prmParameterName));
            if (prmCulture == null)
                throw new ArgumentNullException("prmCulture");

            this._ParameterName = prmParameterName;
            this._DataType = prmDataType;
            this._Size = prmSize;
            if (prmValue == null)
            { this._Value = null; }
            else
            {
                this._Value = prmValue;
            }
        }

        /// <summary>
        /// Name of the parameter, this name has to correspond with the parameter used in the QueryCommand.
        /// </summary>
        public string ParameterName { get { return this._ParameterName; } }

        /// <summary>
        /// SQL DBType representation of the QueryParameter.
        /// </summary>
        public DBDataType DataType
        {
            get { return _DataType; }
        }

        public int Size
        {
            get
            {
                return _Size;
            }
        }

        public object Value
        {
            get
            {
                if (this._Value == null)
                { return null; }
                else
                { return this._Value; }
            }
        }

        /// <summary>
        /// Maps the parameter type to a SQL Server type declaration, falling back to NVARCHAR (50)
        /// for members not listed.
        /// </summary>
        public string DBDataTypeStr
        {
            get
            {
                switch (_DataType)
                {
                    case DBDataType.Integer:
                        return "INT";
                    case DBDataType.Long:
                        return "BIGINT";
                    // Strings map to NVARCHAR(MAX) whatever Size holds.
                    case DBDataType.String:
                        if (Size == 0)
                        {
                            return "NVARCHAR(MAX)";
                        }
                        else
                        {
                            return string.Format("NVARCHAR(MAX)");
                        }
                    case DBDataType.Decimal:
                        return "DECIMAL";
                    case DBDataType.Real:
                        return "REAL";
                    case DBDataType.Float:
                        return "FLOAT(53)";
                    case DBDataType.DateTime:
                        return "DATETIME";
                    case DBDataType.Boolean:
                        return "BIT";
                    case DBDataType.ByteArray:
                        return "IMAGE";
                    default:
                        return "NVARCHAR (50)";
                }
            }
        }

        /// <summary>
        /// True only when set by a collection constructor; the containing collection checks it to
        /// decide whether to expand this parameter into single values.
        /// </summary>
        public bool HasMultiValues { get; set; }

        /// <summary>
        /// Returns null for null input; otherwise each type goes through System.Convert using the
        /// given culture for parsing text.
        /// </summary>
        private object Convert(object prmValue, DBDataType prmType, CultureInfo prmCulture)
        {
            if (prmValue == null) return null;
            try
            {
                switch (prmType)
                {
                    case DBDataType.Integer:
                        {
                            return System.Convert.ToInt32(prmValue, prmCulture);
                        }
                    case DBDataType.Long:
                        {
                            return System.Convert.ToInt64(prmValue, prmCulture);
                        }
                    case DBDataType.Decimal:
                        {
                            return System.Convert.ToDecimal(prmValue, prmCulture);
                        }
                    case DBDataType.Real:
                        {
                            // Real values become System.Single by way of ChangeType.
                            return System.Convert.ChangeType(prmValue, typeof(float), prmCulture);
                        }
                    case DBDataType.Float:
                        {
                            return System.Convert.ToDouble(prmValue, prmCulture);
                        }
                    case DBDataType.String:
                        {
                            return System.Convert.ToString(prmValue, prmCulture);
                        }
                    case DBDataType.Boolean:
                        {
                            return System.Convert.ToBoolean(prmValue, prmCulture);
                        }
                    case DBDataType.DateTime:
                        {
                            return System.Convert.ToDateTime(prmValue, prmCulture);
                        }
                    case DBDataType.ByteArray:
                        {
                            // No culture applies here; a value that is already a byte[] is
                            // returned as is, and other inputs raise InvalidCastException.
                            return System.Convert.ChangeType(prmValue, typeof(byte[]));
                        }
                    default:
                        throw new NotSupportedException(string.Format("The type '{0}' is not suported in the QueryParameter class as part of the DBDataType enum.", prmType));
                }
            }
            catch (InvalidCastException e)
            {
                throw new InvalidCastException(string.Format("The value '{0}' cannot be converted to '{1}'", System.Convert.ToString(prmValue, prmCulture), prmType.ToString()), e);
            }
        }

        /// <summary>
        /// Null or empty input gives null; otherwise only the first element is converted, under a
        /// lock on the collection's SyncRoot.
        /// </summary>
        private object ConvertFirst(ICollection prmCollection, DBDataType prmDataType, CultureInfo prmCulture)
        {
            if (prmCollection == null) return null;
            if (prmCollection.Count == 0) return null;
            lock (prmCollection.SyncRoot)
            {
                var e = prmCollection.GetEnumerator();
                // The enumerator is fresh, so Reset and MoveNext land on the first element, and
                // the Count check guarantees that MoveNext succeeds.
                e.Reset();
                e.MoveNext();
                return Convert(e.Current, prmDataType, prmCulture);
            }
        }

        /// <summary>
        /// Produces a list the same length and order as the input, with null elements kept as null;
        /// null or empty input returns null, not an empty list.
        /// </summary>
        private List<object> ConvertCollection(ICollection prmCollection, DBDataType prmDataType, CultureInfo prmCulture)
        {
            if (prmCollection == null) return null;
            if (prmCollection.Count == 0) return null;
            lock (prmCollection.SyncRoot)
            {
                List<object> r = new List<object>(prmCollection.Count);
                foreach (var o in prmCollection)
                {
                    r.Add(Convert(o, prmDataType, prmCulture));
                }
                return r;
            }
        }
    }
}
