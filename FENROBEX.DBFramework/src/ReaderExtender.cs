using System.Data.Common;

namespace FENROBEX.DBFramework
{
	/// <summary>
	/// Typed value access for data readers
	/// </summary>
	public static class ReaderExtender
	{
		/// <summary>
		/// Gets the value of the field at the given index converted to T.
		/// </summary>
		/// <param name="prmReader">The reader.</param>
		/// <param name="prmIndex">The field index.</param>
		public static T GetValue<T>(this DbDataReader prmReader, int prmIndex)
		{
			// A DBNull or any conversion behaviour is left to TypeConverter.Convert.
			return TypeConverter.Convert<T>(prmReader[prmIndex]);
		}

		/// <summary>
		/// Gets the value of the field with the given name converted to T.
		/// </summary>
		/// <param name="prmReader">The reader.</param>
		/// <param name="prmFieldName">The field name.</param>
		public static T GetValue<T>(this DbDataReader prmReader, string prmFieldName)
		{
			// Unknown field names throw from the reader's indexer.
			return TypeConverter.Convert<T>(prmReader[prmFieldName]);
		}
	}
}
