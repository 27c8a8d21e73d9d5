/*
 * Declares three small int-backed enums: a code set with 2 and 4 left unnamed, a selector of file
 * properties, and a file-or-folder kind.
 */
namespace FENROBEX.Data.File
{
	#region FilePathCodeEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum FilePathCodeEnum
	{
		N = 1,
		V = 3,
		Y = 5, 
		M = 6,
		D = 7,
		C = 8,
		T = 9,
	}

	#endregion // FilePathCodeEnum

	#region FileProperty

	public enum FileProperty
	{
		FileRecords = 0,
		FileRecord = 1,
		FullFilePath = 2,
		IsFolder = 3,
		FileCreationTime = 4
	}

	#endregion // FileProperty

	#region FileType

	public enum FileType
	{
		File = 0,
		Folder = 1
	}

	#endregion // FileType
}
