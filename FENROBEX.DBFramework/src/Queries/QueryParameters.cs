using System.Collections.Generic;
using System.Globalization;

namespace FENROBEX.DBFramework.Queries
{
	/// <summary>
	/// Contain a collection of query parameters (see QueryParameter class)
	/// </summary>
	public class QueryParameters : IEnumerable<QueryParameter>
	{
		/// <summary>
		/// The inner list, containing all parameters
		/// </summary>
		private Dictionary<string, QueryParameter> _InnerList = new Dictionary<string, QueryParameter>();

		/// <summary>
		/// Indicates if any of the parameters as a multi-values parameters
		/// </summary>
		private bool _HasMultiValuesParameters;

		/// <summary>
		/// The culture used for the parameters' values and for the list separator
		/// </summary>
		private CultureInfo _Culture = CultureInfo.CurrentCulture;

		/// <summary>
		/// Initializes a new instance of the <see cref="QueryParameters" /> class.
		/// </summary>
		public QueryParameters()
		{
		}


		/// <summary>
		/// Adds an array of parameters into the object
		/// </summary>
		/// <param name="prmQueryParameters">The prm query parameters.</param>
		public QueryParameters(params QueryParameter[] prmQueryParameters)
		{
			// A null or empty array leaves the collection empty; a duplicate name among the
			// arguments throws from the dictionary and keeps the parameters added before it.
			if (prmQueryParameters != null && prmQueryParameters.Length > 0)
			{
				for (int i = 0; i < prmQueryParameters.Length; i++)
				{
					this.Add(prmQueryParameters[i]);
				}
			}
		}


		public CultureInfo Culture
		{
			get { return _Culture; }
			// Only parameters added after the change use the new culture; those already in the
			// collection keep the culture they were built with.
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("Culture");
				}
				if (_Culture == value)
				{
					return;
				}

				_Culture = value;
			}
		}


		/// <summary>
		/// Gets the amount of parameters in the object
		/// </summary>
		public int Count
		{
			get
			{
				return _InnerList.Count;
			}
		}


		/// <summary>
		/// Adds a parameter with int? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, int? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter with float? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, float? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter with decimal? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, decimal? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}


		/// <summary>
		/// Adds a parameter with string value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, string prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter with long? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, long? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter with bool? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, bool? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter with DateTime? value.
		/// </summary>
		/// <param name="ParameterName">Name of the parameter.</param>
		/// <param name="Value">The value.</param>
		public void Add(string prmParameterName, System.DateTime? prmValue)
		{
			QueryParameter parameter = new QueryParameter(prmParameterName, prmValue);
			this.Add(parameter);
		}


		/// <summary>
		/// Adds a multi-values parameter.
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <param name="prmDataType">Type of the parameter.</param>
		/// <param name="prmSize">The size of the value. For Dates you can provide the short date size. </param>
		/// <param name="Values">The values. Any ICollection type can be passed. The values will be treated as (prameter)type parameters</param>
		public void Add(string prmParameterName, DBDataType prmDataType, int prmSize, System.Collections.ICollection prmValues)
		{
			QueryParameter parameter;

			// The multi-value parameter captures the culture current at this call, so set Culture
			// before adding.
			parameter = new QueryParameter(prmParameterName, prmDataType, prmSize, prmValues, _Culture);
			this.Add(parameter);
		}
		
		/// <summary>
		/// Adds a single parameter.
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <param name="prmDataType">Type of the parameter.</param>
		/// <param name="prmValue">The value.</param>
		public void Add(string prmParameterName, DBDataType prmDataType, object prmValue)
		{
			QueryParameter parameter;

			parameter = new QueryParameter(prmParameterName, prmDataType, prmValue, _Culture);
			this.Add(parameter);
		}

		/// <summary>
		/// Adds a parameter which takes multiple values where the values are seperated by the current culture's ListSeperator.
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <param name="prmDataType">Type of the parameter.</param>
		/// <param name="prmSize">The prm size.</param>
		/// <param name="prmValues">The values as a single string (where each value is seperated by the ListSeperator)</param>
		public void Add(string prmParameterName, DBDataType prmDataType, int prmSize, string prmValues)
		{
			// The message holds a literal {0} placeholder that is never formatted.
			if (string.IsNullOrEmpty(prmValues))
			{
				throw new System.ArgumentException("The values collections for a MultiParameters cannot be empty. It has to have at least one value. The prmValues sould be a string containing a list of values seperated by {0}.", "prmValues");
			}

			// The separator comes from the culture, e.g. "," for en-US and ";" for many European
			// cultures, so the same string splits differently per culture.
			string seperatedList = _Culture.TextInfo.ListSeparator;
			Add(prmParameterName, prmDataType, prmSize, prmValues, seperatedList);
		}

		/// <summary>
		/// Adds a parameter which takes multiple values where the values are seperated by the prmListSeparator
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <param name="prmType">Type of the parameter.</param>
		/// <param name="prmSize">The prm size.</param>
		/// <param name="prmValues">The values as a single string (where each value is seperated by the prmListSeparator)</param>
		/// <param name="prmListSeparator">The seperator used to seperate the values in the prmValues parameter</param>
		public void Add(string prmParameterName, DBDataType prmType, int prmSize, string prmValues, string prmListSeparator)
		{
			if (string.IsNullOrEmpty(prmValues))
			{
				throw new System.ArgumentException("The values collections for a MultiParameters cannot be empty. It has to have at least one value. The prmValues sould be a string containing a list of values seperated by {0}.", "prmValues");
			}
			if (string.IsNullOrEmpty(prmListSeparator))
			{
				throw new System.ArgumentException("The ListSeperator must be specified. It represents the seperator used to seperate the values in the prmValues string", "prmListSeparator");
			}

			// Empty items are kept: "a,,b" with "," gives "a", "" and "b", so the parameter may
			// receive an empty value.
			List<string> valuesCollection = StringToCollection(prmValues, prmListSeparator);
			QueryParameter parameter = new QueryParameter(prmParameterName, prmType, prmSize, valuesCollection, _Culture);

			this.Add(parameter);
		}

		/// <summary>
		/// Adds the specified parameter.
		/// If the parameter name already exsits a system exception will arise.
		/// </summary>
		/// <param name="prmParameter">The param.</param>
		public void Add(QueryParameter prmParameter)
		{
			if (prmParameter == null)
			{
				throw new System.ArgumentNullException("prmParameter");
			}

			// Dictionary.Add throws ArgumentException on a duplicate name and leaves the
			// multi-value flag unchanged; names are matched case-sensitively.
			lock (_InnerList)
			{
				_InnerList.Add(prmParameter.ParameterName, prmParameter);
				if (prmParameter.HasMultiValues)
				{
					_HasMultiValuesParameters = true;
				}
			}
		}


		/// <summary>
		/// Adds all parameters inside the prmParameters into the object.
		/// If parameter name from prmParameters already exsits in this object a system exception will arise.
		/// </summary>
		/// <param name="prmParameters">The prm parameters.</param>
		public void Add(QueryParameters prmParameters)
		{
			if (prmParameters == null)
			{
				throw new System.ArgumentNullException("prmParameters");
			}
			if (prmParameters.Count == 0)
			{
				return;
			}


			// This locks the other collection object, not its inner list, so it does not block
			// that collection's own Add or Remove, which lock the inner list.
			lock (prmParameters)
			{
				foreach (QueryParameter parameter in prmParameters)
				{
					// A duplicate stops the loop part way, leaving the earlier parameters added.
					this.Add(parameter);
				}
			}
		}


		/// <summary>
		/// Determines whether this object contains a parameter with the prmParameterName name
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <returns></returns>
		public bool Contains(string prmParameterName)
		{
			bool result;

			// Null or empty names return false here instead of throwing from the dictionary.
			if (string.IsNullOrEmpty(prmParameterName))
			{
				return false;
			}
			lock (_InnerList)
			{
				result = _InnerList.ContainsKey(prmParameterName);
			}

			return result;
		}


		/// <summary>
		/// Tries to get the value of the parameter with prmParameterName parameter name
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <param name="prmParameter">The parameter if found, otherwise null.</param>
		/// <returns>True if found, otherwise false</returns>
		public bool TryGetValue(string prmParameterName, out QueryParameter prmParameter)
		{
			bool result;
			
			lock (_InnerList)
			{
				// Unlike Contains, a null name reaches the dictionary and throws
				// ArgumentNullException.
				result = _InnerList.TryGetValue(prmParameterName, out prmParameter);
			}
			
			return result;
		}

		
		/// <summary>
		/// Removes the parameter with prmParameterName parameter name
		/// </summary>
		/// <param name="prmParameterName">Name of the parameter.</param>
		/// <returns>True if the parameter was found and removed. False otherwise</returns>
		public bool Remove(string prmParameterName)
		{
			// The nested TryGetValue takes the same lock again, which is allowed because Monitor
			// locks are reentrant on one thread.
			lock (_InnerList)
			{
				QueryParameter parameter;
				bool result = TryGetValue(prmParameterName, out parameter);
				if (!result) return false;

				result = _InnerList.Remove(prmParameterName);
				// Removing a multi-value parameter rescans the remainder, because another
				// multi-value parameter may still keep the flag true.
				if (result && parameter.HasMultiValues)
				{
					_HasMultiValuesParameters = false;
					foreach (QueryParameter queryParameter in _InnerList.Values)
					{
						if (queryParameter.HasMultiValues)
						{
							_HasMultiValuesParameters = true;
							break;
						}
					}
					
				}

				return result;
			}
		}


		/// <summary>
		/// Removes all parameters inside the object
		/// </summary>
		public void Clear()
		{
			lock (_InnerList)
			{
				_InnerList.Clear();
				_HasMultiValuesParameters = false;
			}
		}


		/// <summary>
		/// Generates new QueryParameters collection of single value params that represents the current collection. (Works only if the current collection has multivalue params)
		/// </summary>
		/// <returns></returns>
		internal QueryParameters GetSingleValuesParameters()
		{
			// With no multi-value parameters the same instance is returned, not a copy, so changes
			// to the result change this collection.
			if (_InnerList.Count == 0) return this;
			if (!_HasMultiValuesParameters) return this;

			QueryParameters Result;

			lock (_InnerList)
			{
				Result = new QueryParameters();

				QueryParameter newParam;
				foreach (QueryParameter param in _InnerList.Values)
				{
					if (param.HasMultiValues)
					{
						int ValueCount = param.ValueCount; // will return the number of values in the multi-values object
						int index = 0;
						string newParameterName;
						
						foreach (object value in (param.Value as MultiValues))
						{
							// Each value gets the name plus "__" and its zero-based position:
							// "ids" with three values gives "ids__0", "ids__1" and "ids__2".
							newParameterName = param.ParameterName + "__" + index++;
							// The expanded single parameters are built without the collection's
							// culture.
							newParam = new QueryParameter(newParameterName, param.DataType, param.Size, value);

							// A name clash such as an existing "ids__0" throws here.
							Result.Add(newParam);
						}
	
					}
					else
					{
						// Single-value parameters are shared with this collection, not copied.
						Result.Add(param);
					}
					
				}
			}

			return Result;
		}


		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<QueryParameter> GetEnumerator()
		{
			IEnumerator<QueryParameter> result;
			lock(_InnerList)
			{
				// The lock covers only creating the enumerator; enumerating while another thread
				// adds or removes can still throw InvalidOperationException.
				result = _InnerList.Values.GetEnumerator();
			}
			return result;
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator result;
			lock (_InnerList)
			{
				result = _InnerList.Values.GetEnumerator();
			}
			return result;
		}


		/// <summary>
		/// Null or empty input gives an empty list; a missing separator gives the whole string as
		/// one item.
		/// </summary>
		public static List<string> StringToCollection(string String, string Separator)
		{
			List<string> valuesCollection = new List<string>();

			if (string.IsNullOrEmpty(String))
			{
				return valuesCollection;
			}
			if (string.IsNullOrEmpty(Separator))
			{
				valuesCollection.Add(String);
				return valuesCollection;
			}

			// otherwise
			int vSize = String.Length;
			int sSize = Separator.Length;

			int nStart = 0;
			int nLoc = String.IndexOf(Separator, 0);

			// The nLoc < vSize test always holds, since IndexOf returns -1 or an index inside the
			// string.
			while (nLoc >= 0 && nLoc < vSize)
			{
				valuesCollection.Add(String.Substring(nStart, nLoc - nStart));
				nStart = nLoc + sSize;
				nLoc = String.IndexOf(Separator, nStart);
			}

			// Always true after the loop, so the remainder is always added: "a,b," with "," gives
			// "a", "b" and "".
			if (nLoc < vSize)
			{
				valuesCollection.Add(String.Substring(nStart, vSize - nStart));
			}

			return valuesCollection;
		}
	}
}
