using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace FENROBEX.DBFramework.Queries
{
    /// <summary>
    ///     Encapsulates a parameter that will be used when executing a SQL query.
    /// </summary>
    public class QueryParameter
    {
        /// <summary>
        ///     The parameter name.
        /// </summary>
        private string _ParameterName;
        /// <summary>
        ///     The specific data type of the parameter
        /// </summary>
        private DBDataType _DataType;
        /// <summary>
        ///     The size of the value of the parameter. This is used for strings but could idealy be used for all datatypes.
        /// </summary>
        private int _Size;
        /// <summary>
        ///     The parameter value.
        /// </summary>
        private object _Value;

        #region Constructors

        /// <summary>
        ///     Constructor for parameters with multiple values.
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmDataType">
        /// The data type. This data type will be used as the type for all the values specified in the collection.
        /// </param>
        /// <param name="prmSize">The parameter size which will be used by all the values</param>
        /// <param name="prmValues">The parameter differents values separated by commas.</param>
        /// <param name="prmCulture">
        /// The culture to use when converting the values to the type specified in prmDataType.
        /// </param>
        public QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, ICollection prmValues, 
            CultureInfo prmCulture)
            : this(prmParameterName, prmDataType, prmSize, (object)prmValues, prmCulture)
        {
        }

        /// <summary>
        ///     Constructor for parameters with multiple values.
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmValues">
        /// The parameter different values separated by commas. All the values are converted to a string.
        /// </param>
        public QueryParameter(string prmParameterName, ICollection<string> prmValues)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.String, GetMaxLangth(prmValues), prmValues)
        {
        }

        /// <summary>
        /// Longest non-null string, for example {"ab", null, "abcd"} gives 4. Null or empty input
        /// gives 0, and null items are skipped.
        /// </summary>
        static int GetMaxLangth(ICollection<string> prmValues)
        {
            if (prmValues == null)
                return 0;
            if (prmValues.Count == 0)
                return 0;

            // The lock is taken on the collection object itself, so it only orders this scan
            // against other code that locks the same object.
            lock (prmValues)
            {
                int ret = 0;
                foreach (string item in prmValues)
                {
                    if (item != null)
                        ret = Math.Max(ret, item.Length);
                }
                return ret;
            }
        }


        /// <summary>
        ///     Constructor for parameters with a value of type byte[]
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmValue">The value.</param>
        public QueryParameter(string prmParameterName, byte[] prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.ByteArray, (prmValue == null) ? 0 : prmValue.Length, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type int?
        /// </summary>
        public QueryParameter(string prmParameterName, int? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.Integer, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type long?
        /// </summary>
        public QueryParameter(string prmParameterName, long? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.Long, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type decimal?
        /// </summary>
        public QueryParameter(string prmParameterName, decimal? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.Decimal, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type float?
        /// </summary>
        public QueryParameter(string prmParameterName, float? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.Real, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type bool?
        /// </summary>
        public QueryParameter(string prmParameterName, bool? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.Boolean, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for parameters with a value of type DateTime?
        /// </summary>
        public QueryParameter(string prmParameterName, DateTime? prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.DateTime, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for the strings with size.
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmSize">The maximum size that this parameter will take (in characters or bytes).</param>
        /// <param name="prmValue">The parameter string value</param>
        public QueryParameter(string prmParameterName, int prmSize, string prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.String, prmSize, prmValue)
        {
        }

        /// <summary>
        ///     Constructor for string parameters.
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmValue">The parameter string value.</param>
        public QueryParameter(string prmParameterName, string prmValue)
            : this(prmParameterName, FENROBEX.DBFramework.DBDataType.String, (prmValue == null) ? 0 : prmValue.Length, prmValue)
        {
        }

        /// <summary>
        ///     Internal contructor. Allows converting the value to the specified type.
        ///     Discriminate between constructor versions with and without CultureInfo
        /// </summary>
        /// <param name="prmParameterName"></param>
        /// <param name="prmDataType"></param>
        /// <param name="prmValue"></param>
        /// <param name="prmCulture"></param>
        internal QueryParameter(string prmParameterName, DBDataType prmDataType, object prmValue, CultureInfo prmCulture)
            : this(prmParameterName, prmDataType, (prmDataType == FENROBEX.DBFramework.DBDataType.String && prmValue != null) ? System.Convert.ToString(prmValue, prmCulture).Length : 0, prmValue, prmCulture)
        {
        }

        /// <summary>
        ///     Constructor for the query parameter 
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmDataType">The parameter data type.</param>
        /// <param name="prmValue">The parameter value.</param>
        public QueryParameter(string prmParameterName, DBDataType prmDataType, object prmValue)
            : this(prmParameterName, prmDataType, (prmDataType == FENROBEX.DBFramework.DBDataType.String && prmValue != null) ? prmValue.ToString().Length : 0, prmValue)
        {
        }

        internal QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, object prmValue)
            : this(prmParameterName, prmDataType, prmSize, prmValue, CultureInfo.CurrentCulture)
        {
        }



        /// <summary>
        ///     Constructor for parameters of any type.
        /// </summary>
        /// <param name="prmParameterName">The parameter name.</param>
        /// <param name="prmDataType">The specific data type of the parameter.</param>
        /// <param name="prmSize">The parameter size.</param>
        /// <param name="prmValue">The parameter value.</param>
        /// <param name="prmCulture">The culture to use with all the values in the multiple value query parameters.</param>
        internal QueryParameter(string prmParameterName, DBDataType prmDataType, int prmSize, 
            object prmValue, CultureInfo prmCulture)
        {
            // A null name and an empty name both raise ArgumentNullException.
            if (string.IsNullOrEmpty(prmParameterName))
            {
                throw new ArgumentNullException("prmParameterName");
            }

            // Rejects numbers cast to DBDataType that match no named member, so the switches below
            // only see defined members.
            if (!Enum.IsDefined(typeof (DBDataType), prmDataType))
            {
                throw new ArgumentOutOfRangeException("prmDBDataType doesn't exists in the Enum: " + prmDataType);
            }

            // Zero is allowed and gets special handling below. Only negative sizes are rejected.
            if (prmSize < 0)
            {
                throw new ArgumentException(string.Format("The size for parameter {0} is not valid. The prmSize argument cannot be negative.", prmParameterName));
            }

            if (prmCulture == null)
            {
                throw new ArgumentNullException("prmCulture");
            }

           _ParameterName = prmParameterName;
           _DataType = prmDataType;
           _Size = prmSize;

           // A string with no size and a null or empty value gets 50. A non-empty value keeps 0,
           // which the DBDataType property renders as NVARCHAR(MAX).
           if (prmSize == 0 && prmDataType == FENROBEX.DBFramework.DBDataType.String)
           {
               if (prmValue == null)
                {
                    _Size = 50;
                }
                else if (prmValue.ToString().Length == 0)
                {
                    _Size = 50;
                }
                else
                {
                    _Size = prmSize;
                }
            }
            else
            {
                _Size = prmSize;
            }


            // A null value is stored without conversion, so ValueCount reports 0 and Value returns
            // null.
            if (prmValue == null)
            {
                _Value = null;
            }
            else
            {
                // A byte[] is an ICollection. Excluding ByteArray keeps the whole array as one
                // value instead of a list of bytes. A string is not an ICollection, so it takes
                // the scalar path.
                if (prmValue is ICollection && prmDataType != FENROBEX.DBFramework.DBDataType.ByteArray)
                {
                    ICollection arr = prmValue as ICollection;
                    // Empty collections are rejected here, so the null that the converters return
                    // for empty input is never stored.
                    if (arr.Count == 0)
                    {
                        throw new ArgumentException(string.Format("The value specified for parameter {0} is an empty collection. "
                            + "If using a collection as a value for the parameter, it must contain at least one value.", prmParameterName));
                    }
                    // A single element is stored as a scalar, so HasMultiValues is false and
                    // ValueCount is 1.
                    if (arr.Count == 1)
                    {
                        // Collection with only one value, dont create a list!
                        _Value = this.ConvertFirst(arr, prmDataType, prmCulture);
                    }
                    else
                    {
                        // Two or more values are stored as a List<object>. HasMultiValues,
                        // ValueCount and Value all test for that exact type.
                        _Value = this.ConvertCollection(arr, prmDataType, prmCulture);
                        
                    }
                }
                else
                {
                    _Value = this.Convert(prmValue, prmDataType, prmCulture);
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        ///     The parameter name.
        /// </summary>
        public string ParameterName
        {
            get{return _ParameterName;}
        }

		/// <summary>
		///     The parameter data type.
		/// </summary>
		public DBDataType DataType
		{
			get{return _DataType;}
		}

        /// <summary>
        ///     The size of a value used in this parameter.
        /// </summary>
        public int Size
        {
            get{return _Size;}
        }

		/// <summary>
		///     Parameter value.
		/// </summary>
		public object Value
		{
			get
		{
			if (_Value == null)
			{
				return null;
			}
			else if (this.HasMultiValues)
			{
                // The stored list is wrapped in a new read-only MultiValues on each call, so
                // callers cannot change it through the returned object.
                List<object> lv = _Value as List<object>;
                return new MultiValues(lv);
			}
			else
			{
				return _Value;
			}
		}
	}

    /// <summary>
    /// Null gives 0, a list gives its length, and anything else gives 1. A byte[] value also counts
    /// as 1.
    /// </summary>
    public int ValueCount
    {
        get
        {
            if (_Value == null)
                return 0;
            else if (_Value is List<object>)
                return ((List<object>)_Value).Count;
            else
                return 1;
        }
    }

		/// <summary>
		/// This property shares its name with the enum, which is why every case spells out
		/// FENROBEX.DBFramework.DBDataType in full.
		/// </summary>
		public string DBDataType
		{
			get
			{
				 switch(_DataType)
					{
						case FENROBEX.DBFramework.DBDataType.Integer:
							return "INT";

                        case FENROBEX.DBFramework.DBDataType.Long:
							return "BIGINT";
						
						case FENROBEX.DBFramework.DBDataType.String:
							// Both branches yield NVARCHAR(MAX), so Size does not change the
							// declared type.
							if (this.Size == 0)
							{
								return  "NVARCHAR(MAX)";
							}
							else
							{
								return  string.Format("NVARCHAR(MAX)");
							}

						case FENROBEX.DBFramework.DBDataType.Decimal:
							return "DECIMAL";

                        case FENROBEX.DBFramework.DBDataType.Real:
                            return "REAL";

						case FENROBEX.DBFramework.DBDataType.Float:
							return "FLOAT(53)";
			
						case FENROBEX.DBFramework.DBDataType.DateTime:
							return "DATETIME";

						case FENROBEX.DBFramework.DBDataType.Boolean:
							return "BIT";

						case FENROBEX.DBFramework.DBDataType.ByteArray:
							return "IMAGE";

						// The constructor has already rejected undefined values, so this is
						// reached only for a defined member without a case above.
						default:
							return "NVARCHAR (50)";
					}
		}
		}

		public bool HasMultiValues
		{
			get
			{
				// ByteArray is excluded explicitly, so a byte value never reports multiple values.
				return _Value != null && _Value is List<object> && _DataType != FENROBEX.DBFramework.DBDataType.ByteArray;
			}
		}


        #endregion

        #region Conversions
        /// <summary>
        ///     Converts the parameter value to the parameter data type.
        /// </summary>
        /// <param name="prmValue">The parameter value.</param>
        /// <param name="prmType">The data type.</param>
        /// <returns>The converted value.</returns>
        private object Convert(object prmValue, DBDataType prmType, CultureInfo prmCulture)
        {
            if (prmValue == null)
            {
                return null;
            }

            // The culture governs parsing. For example, "1,5" becomes 1.5 as a Decimal under a
            // culture whose decimal separator is a comma. FormatException and OverflowException
            // are not caught and pass through unchanged.
            try
            {
                switch (prmType)
                {
                    case FENROBEX.DBFramework.DBDataType.Integer:
                        return System.Convert.ToInt32(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.Long:
                        return System.Convert.ToInt64(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.Decimal:
                        return System.Convert.ToDecimal(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.Real:
                        // REAL maps to System.Single. ChangeType performs the culture-aware
                        // conversion to float.
                        return System.Convert.ChangeType(prmValue, typeof(float), prmCulture);
                    case FENROBEX.DBFramework.DBDataType.Float:
                        return System.Convert.ToDouble(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.String:
                        return System.Convert.ToString(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.Boolean:
                        return System.Convert.ToBoolean(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.DateTime:
                        return System.Convert.ToDateTime(prmValue, prmCulture);
                    case FENROBEX.DBFramework.DBDataType.ByteArray:
                        // No culture applies here. A byte[] is not IConvertible, so ChangeType
                        // succeeds only when the value is already a byte[].
                        return System.Convert.ChangeType(prmValue, typeof(byte[]));
                    default:
                        throw new NotSupportedException(string.Format("The type '{0}' is not suported in the " +
                            "QueryParameter class as part of the DBDataType enum.", prmType));
                }
            }
            catch (InvalidCastException ex)
            {
                // The failing value is formatted with the same culture, and the original exception
                // is kept as the inner exception.
                throw new InvalidCastException(string.Format("The value '{0}' cannot be converted to '{1}'", 
                    System.Convert.ToString(prmValue, prmCulture), prmType.ToString()), ex);
            }
        }

        /// <summary>
        ///     Convert just the first item on a collection.
        /// </summary>
        /// <param name="prmCollection"></param>
        /// <param name="prmType"></param>
        /// <param name="prmCulture"></param>
        /// <returns></returns>
        private object ConvertFirst(ICollection prmCollection, DBDataType prmType, CultureInfo prmCulture)
        {
            if (prmCollection == null)
                return null;
            if (prmCollection.Count == 0)
                return null;

            lock (prmCollection.SyncRoot)
            {
                IEnumerator enumerator = prmCollection.GetEnumerator();
                enumerator.Reset();
                // Count was checked to be above zero, so MoveNext lands on the first item.
                enumerator.MoveNext();
                return this.Convert(enumerator.Current, prmType, prmCulture);
            }
        }

        /// <summary>
        ///     Converts each of the parameter values to the parameter data type, returning a generic list with the 
        ///     converted values.
        /// </summary>
        /// <param name="prmCollection">The collection of parameter values.</param>
        /// <param name="prmDataType">The data type.</param>
        /// <returns>The converted values of the collection.</returns>
        private List<object> ConvertCollection(ICollection prmCollection, DBDataType prmDataType, CultureInfo prmCulture)
        {
            if (prmCollection == null)
                return null;
            if (prmCollection.Count == 0)
                return null;

            lock (prmCollection.SyncRoot)
            {
                // Capacity is preset to Count. Items keep their order, and null items stay null
                // because Convert returns null for them.
                List<object> ret = new List<object>(prmCollection.Count);
                foreach (object item in prmCollection)
                {
                    ret.Add(this.Convert(item, prmDataType, prmCulture));
                }
                return ret;
            }
        }
        #endregion Conversions
    }
}
