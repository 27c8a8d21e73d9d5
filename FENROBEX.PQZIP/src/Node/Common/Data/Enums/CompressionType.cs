/*
 * Codes for how a data block is compressed; 100 and 255 lie well outside the 0 to 4 range.
 */
namespace FENROBEX.Node.Common.Data.Enums
{
	public enum CompressionType
	{
		Uncompressed = 0,
		Zlib = 1,
		LZOx = 2,
		LZOy = 3,
		LZOz = 4,
		DIGITAL_ReadNumber_Of_Samples = 100,
		CompressionAtStartOfBinary = 255
	}
}
