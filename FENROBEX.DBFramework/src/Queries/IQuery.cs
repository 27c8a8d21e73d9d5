using System.Data.Common;

namespace FENROBEX.DBFramework.Queries
{
	/// <summary>
	/// GetParametersDefs lists only the parameters used by the query text, so parameters unused
	/// there may be left out.
	/// </summary>
	public interface IQuery
	{
		/// <summary>
		/// Gets the parameters.
		/// </summary>
		QueryParameters Parameters { get; }


		/// <summary>
		/// Gets the query.
		/// </summary>
		string GetQuery();


		/// <summary>
		/// Gets the parameters defs.
		/// Returns only the relvant (those that are used in the query) parameters to keep the query as small as possible.
		/// Useful when queries are passed over the network.
		/// </summary>
		string GetParametersDefs();
	}
}
