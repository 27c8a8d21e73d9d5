using System.Data;
using FENROBEX.DBFramework.Queries;

namespace FENROBEX.DBFramework.StoredProcedures
{
	/// <summary>
	/// Used for all Input/InputOutput Parameters
	/// </summary>
	public class SPInputParameter : SPParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SPInputParameter" /> class.
		/// The default size will be set to 50 characters.
		/// </summary>
		/// <param name="prmParameterName">Name of the prm parameter.</param>
		/// <param name="prmDBDataType">Type of the prm DB data.</param>
		/// <param name="prmValue">The prm value.</param>
		public SPInputParameter(string prmParameterName, DBDataType prmDBDataType, object prmValue)
			: this(prmParameterName, prmDBDataType, 50, prmValue)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SPInputParameter" /> class.
		/// </summary>
		/// <param name="prmParameterName">Name of the prm parameter.</param>
		/// <param name="prmDBDataType">Type of the prm DB data.</param>
		/// <param name="prmSize">Size of the prm.</param>
		/// <param name="prmValue">The prm value.</param>
		public SPInputParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize, object prmValue)
			: base(prmParameterName, prmDBDataType, ParameterDirection.Input, prmSize, prmValue)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SPInputParameter" /> class.
		/// </summary>
		/// <param name="prmParam">The prm param.</param>
		public SPInputParameter(QueryParameter prmParam)
			: this(prmParam.ParameterName, prmParam.DataType, prmParam.Size, prmParam.Value)
		{

		}
	}
}
