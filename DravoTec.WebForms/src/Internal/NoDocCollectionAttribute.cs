#region Using directives

using System;

#endregion

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// The <see cref="NoDocCollectionAttribute"/> marks a collection property 
	/// whose elements are not listed within the documentation of the type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NoDocCollectionAttribute : Attribute
	{
		#region Constructor

		/// <summary>
		/// Creates a <see cref="NoDocCollectionAttribute"/> object.
		/// </summary>
		public NoDocCollectionAttribute()
		{
		}

		#endregion
	}
}
