using System.Data;

namespace FENROBEX.DBFramework.StoredProcedures
{
	/// <summary>
	/// Used for all Output Parameters
	/// </summary>
	public class SPOutputParameter : SPParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SPOutputParameter" /> class.
		/// Default size is 50.
		/// </summary>
		/// <param name="prmParameterName">Name of the prm parameter.</param>
		/// <param name="prmDBDataType">Type of the prm DB data.</param>
		public SPOutputParameter(string prmParameterName, DBDataType prmDBDataType)
			: this(prmParameterName, prmDBDataType, 50)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SPOutputParameter" /> class.
		/// </summary>
		/// <param name="prmParameterName">Name of the prm parameter.</param>
		/// <param name="prmDBDataType">Type of the prm DB data.</param>
		/// <param name="prmSize">Size of the prm.</param>
		public SPOutputParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize)
			: base(prmParameterName, prmDBDataType, ParameterDirection.Output, prmSize, null)
		{
		}
	}
}
