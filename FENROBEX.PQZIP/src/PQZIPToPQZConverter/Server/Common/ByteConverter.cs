using System;

namespace FENROBEX.PQZIPToPQZConverter.Server.Common
{
	/// <summary>
	/// Provides fast conversion between number of bytes to other number of bytes in different forms
	/// </summary>
	public static class ByteConverter
	{
		/// <summary>
		/// Groups of values for converting between different bytes representations
		/// </summary>
		public enum ByteGroup
		{
			Bytes,
			KiloBytes,
			MegaBytes,
			GigaBytes,
			TeraBytes
		}

		/// <summary>
		/// Convert between different byte bases
		/// </summary>
		/// <param name="Value">Value to convert</param>
		/// <param name="Group">Byte group</param>
		/// <returns>converted</returns>
		public static double ConvertBytesTo(long Value, ByteGroup Group)
		{
			// Divides by powers of 1024; a fractional result is kept rather than truncated.
			double ValueM = Value;
			switch (Group)
			{
				default: throw new NotSupportedException();
				case ByteGroup.Bytes: 
					return ValueM;
				case ByteGroup.KiloBytes: 
					ValueM = ValueM / 1024;
					return ValueM;
				case ByteGroup.MegaBytes: 
					ValueM = ValueM / (1024 * 1024);
					return ValueM;
				case ByteGroup.GigaBytes: 
					ValueM = ValueM / (1024 * 1024 * 1024);
					return ValueM;
				case ByteGroup.TeraBytes: 
					// The long literal keeps 1024^4 from overflowing int; the smaller divisors
					// still fit in int.
					ValueM = ValueM / (1024l * 1024 * 1024 * 1024);
					return ValueM;
			}
		}

		/// <summary>
		///  Convert Megabytes to other byte base
		/// </summary>
		/// <param name="Value">Value in Megabytes</param>
		/// <param name="Group">Group to convert to</param>
		/// <returns></returns>
		public static double ConvertMegaBytesTo(int Value, ByteGroup Group)
		{
			return ConvertMegaBytesTo((double)Value, Group);
		}

		/// <summary>
		///  Convert Megabytes to other byte base
		/// </summary>
		/// <param name="Value">Value in Megabytes</param>
		/// <param name="Group">Group to convert to</param>
		/// <returns></returns>
		public static double ConvertMegaBytesTo(double Value, ByteGroup Group)
		{
			switch (Group)
			{
				default: throw new NotSupportedException();
				// Values are multiplied or divided by 1024 per step, e.g. 2 MB gives 2048 KB and
				// 2,097,152 bytes.
				case ByteGroup.Bytes: Value = Value * 1024 * 1024; break;
				case ByteGroup.KiloBytes: Value = Value * 1024; break;
				case ByteGroup.MegaBytes: break;
				case ByteGroup.GigaBytes: Value = Value / 1024; break;
				case ByteGroup.TeraBytes: Value = Value / (1024 * 1024); break;
			}
			return Value;
		}
	}
}
