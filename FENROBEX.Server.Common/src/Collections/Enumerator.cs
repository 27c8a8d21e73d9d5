using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.Collections
{
	/// <summary>
	/// Type specific enumerator that wraps an IEnumerator.
	/// </summary>
	/// <typeparam name="T">Type to cast enumeration results to.</typeparam>
	public class Enumerator<T> : IEnumerator<T>
	{
		/// <summary>
		/// The inner enumerator being wrapped.
		/// </summary>
		private IEnumerator _InnerEnumerator;

		/// <summary>
		/// Initializes a new instance of this Enumerator.
		/// </summary>
		public Enumerator(IEnumerator InnerEnumerator)
		{
			if(InnerEnumerator == null)
			{
				throw new ArgumentNullException("InnerEnumerator can't be null");
			}

			this._InnerEnumerator = InnerEnumerator;
		}

		#region IEnumerator<T> Members

		/// <summary>
		/// Current element in the enumeration cast as type T.
		/// </summary>
		public T Current
		{
			get 
			{
				// The cast throws InvalidCastException if an element is not a T, and
				// NullReferenceException for a null element when T is a value type.
				return (T)_InnerEnumerator.Current;
			}
		}

		/// <summary>
		/// Releases the reference to the inner enumerator.
		/// </summary>
		public void Dispose()
		{
			// Only the reference is dropped; the inner enumerator is not disposed, and any later
			// member call throws NullReferenceException.
			_InnerEnumerator = null;
		}

		#endregion

		#region IEnumerator Members

		/// <summary>
		/// The non-generic Current returns the element uncast, so no cast exception can occur here.
		/// </summary>
		object System.Collections.IEnumerator.Current 
		{
			get 
			{
				return _InnerEnumerator.Current;
			}
		}

		/// <summary>
		/// Moves to the next element of the collection.
		/// </summary>
		/// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		public bool MoveNext()
		{
			return _InnerEnumerator.MoveNext();
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{
			_InnerEnumerator.Reset();
		}

		#endregion
	}
}
