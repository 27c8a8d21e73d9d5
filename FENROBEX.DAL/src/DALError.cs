using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.DAL
{
	/// <summary>
	/// DALErrors contains DALError objects hierarchy.
	/// </summary>
	public class DALErrors : IEnumerable<DALError>
	{
		private List<DALError> _InnerList;
		
		/// <summary>
		/// Create new instance of the DALErrors
		/// </summary>
		public DALErrors()
		{
			_InnerList = new List<DALError>();
		}

		/// <summary>
		/// Number of errors collected so far; zero for a new collection.
		/// </summary>
		public int Count
		{
			get { return _InnerList.Count; }
		}
		
		/// <summary>
		/// Add new DALError to the internal list.
		/// </summary>
		/// <param name="prmError">New DALError object.</param>
		public void Add(DALError prmError)
		{
			// Null and duplicate entries are accepted as given.
			_InnerList.Add(prmError);
		}
		
		/// <summary>
		/// Create new DALError object and adding it to the internal list.
		/// </summary>
		/// <param name="prmErrorMessage">Error message.</param>
		/// <param name="prmSeverity">Error severity.</param>
		public void Add(string prmErrorMessage, Severity prmSeverity)
		{
			_InnerList.Add(new DALError(prmErrorMessage, prmSeverity));
		}
		
		/// <summary>
		/// Create new DALError object and adding it to the internal list.
		/// </summary>
		/// <param name="prmErrorMessage">Error message.</param>
		/// <param name="prmInnerException">Raized exception.</param>
		/// <param name="prmSeverity">Error severity.</param>
		public void Add(string prmErrorMessage, Exception prmInnerException, Severity prmSeverity)
		{
			_InnerList.Add(new DALError(prmErrorMessage, prmInnerException, prmSeverity));
		}

		/// <summary>
		/// Returns a read-only IList wrapper for the current collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.ObjectModel.ReadOnlyCollection`1"/> that acts as a read-only wrapper around the current collection.
		/// </returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<DALError> AsReadOnly()
		{
			// The wrapper reflects later additions to this collection, but callers cannot modify
			// it.
			return _InnerList.AsReadOnly();
		}
		
		/// <summary>
		/// Add new DALError object to the collection.
		/// </summary>
		/// <param name="prmErrors">DALErrors collection.</param>
		/// <param name="prmNewError">New DALError object.</param>
		public static DALErrors operator +(DALErrors prmErrors, DALError prmNewError)
		{
			prmErrors.Add(prmNewError);
			return prmErrors;
		}
		
		/// <summary>
		/// Concat contents two DALErrors collections.
		/// </summary>
		/// <param name="prmErrors1">First DALErrors collection.</param>
		/// <param name="prmErrors2">Second DALErrors collection.</param>
		public static DALErrors operator +(DALErrors prmErrors1, DALErrors prmErrors2)
		{
			// A null on either side returns the other operand unchanged. When both are non-null,
			// the first collection receives the second's errors and is returned, so the right
			// operand's contents end up shared.
			if (prmErrors2 == null)
				return prmErrors1;
			if (prmErrors1 == null)
				return prmErrors2;
			foreach (DALError prmError in prmErrors2._InnerList)
				prmErrors1._InnerList.Add(prmError);
			return prmErrors1;
		}

		#region IEnumerable<DALError> Members

		/// <summary>
		/// Returns an enumerator that iterates through DALError objects.
		/// </summary>
		public IEnumerator<DALError> GetEnumerator()
		{
			return _InnerList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _InnerList.GetEnumerator();
		}

		#endregion
	}
	
	/// <summary>
	/// DALError contains data graber errors.
	/// </summary>
	public class DALError
	{
		/// <summary>
		/// Extra keyed details attached to the error; empty for every newly created error.
		/// </summary>
		private Dictionary<string, object> _ErrorInfo;
		private string _ErrorMessage;
		private Exception _InnerException;
		private Severity _Severity;
		
		/// <summary>
		/// Create new DALError.
		/// </summary>
		/// <param name="prmErrorMessage">Error message.</param>
		/// <param name="prmSeverity">Error severity.</param>
		public DALError(string prmErrorMessage, Severity prmSeverity)
		{
			_ErrorInfo = new Dictionary<string, object>();
			_ErrorMessage = prmErrorMessage;
			// Errors made without an exception always report a null InnerException.
			_InnerException = null;
			_Severity = prmSeverity;
		}
		
		/// <summary>
		/// Create new DALError.
		/// </summary>
		/// <param name="prmErrorMessage">Error message.</param>
		/// <param name="prmInnerException">Raized exception.</param>
		/// <param name="prmSeverity">Error severity.</param>
		public DALError(string prmErrorMessage, Exception prmInnerException, Severity prmSeverity)
		{
			_ErrorInfo = new Dictionary<string, object>();
			_ErrorMessage = prmErrorMessage;
			_InnerException = prmInnerException;
			_Severity = prmSeverity;
		}
		
		/// <summary>
		/// Get error specific information.
		/// </summary>
		/// <param name="prmInfoKey">Information key.</param>
		public object this[string prmInfoKey]
		{
			// Reading a key that was never set throws KeyNotFoundException. Setting a key
			// overwrites any earlier value, so write before reading.
			get { return _ErrorInfo[prmInfoKey]; }
			set { _ErrorInfo[prmInfoKey] = value; }
		}

		/// <summary>
		/// Get error message.
		/// </summary>
		public string ErrorMessage
		{
			get { return _ErrorMessage; }
		}
		
		/// <summary>
		/// Get raized exception.
		/// </summary>
		public Exception InnerException
		{
			get { return _InnerException; }
		}
		
		/// <summary>
		/// Get error severity.
		/// </summary>
		public Severity Severity
		{
			get { return _Severity; }
		}
	}
}
