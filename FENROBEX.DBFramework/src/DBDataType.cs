namespace FENROBEX.DBFramework
{
	/// <summary>
	/// The data types of query and stored procedure parameters
	/// </summary>
	public enum DBDataType
	{
		/// <summary>
		/// The numeric values may be stored or passed around, so keep existing numbers when adding
		/// types.
		/// </summary>
		String = 0,
		Integer = 1,
		Long = 2,
		Decimal = 3,
		Real = 4,
		Float = 5,
		Double = 6,
		DateTime = 7,
		Boolean = 8,
		ByteArray = 9,
		Byte = 10,
	}
}
