using System;

namespace FENROBEX.PQZIPToPQZConverter.Server.Common
{
	/// <summary>
	/// Static class of constant converting operations and functions 
	/// </summary>
	public static class FENROBEXConverters
	{
		/// <summary>
		/// Endian Switch byte array
		/// </summary>
		/// <param name="Data">array to switch</param>
		public static void EndianSwitchByteArray(byte[] Data)
		{
			// Reverses the array in place; lengths other than 2, 4 or 8 bytes are left unchanged.
			byte b;

			switch (Data.Length)
			{
				case sizeof(short):
					b = Data[0];
					Data[0] = Data[1];
					Data[1] = b;
					break;
				case sizeof(int):
					b = Data[0];
					Data[0] = Data[3];
					Data[3] = b;
					b = Data[1];
					Data[1] = Data[2];
					Data[2] = b;
					break;
				case sizeof(long):
					b = Data[0];
					Data[0] = Data[7];
					Data[7] = b;
					b = Data[1];
					Data[1] = Data[6];
					Data[6] = b;
					b = Data[2];
					Data[2] = Data[5];
					Data[5] = b;
					b = Data[3];
					Data[3] = Data[4];
					Data[4] = b;
					break;
				default:
					break;
			}
		}


		#region Convert511

		/// <summary>
		/// One step of the 511 format is 1/2048, so the low 11 bits hold the fraction, e.g. 0x0C00
		/// decodes to 1.5.
		/// </summary>
		private static readonly double N211d = 1.0 / 2048.0;
		private static readonly float N211f = 1f / 2048f;

		/// <summary>
		/// Convert 511 Fix Float to 32 bit
		/// </summary>
		/// <param name="I">Number in 511 format</param>
		/// <returns>converted floating point value</returns>
		public static float Convert511ToFloat(ushort I)
		{
			// Bit 15 is a sign flag over a magnitude, not two's complement, so 0x8000 decodes to
			// zero too.
			if ((I & 0x8000) > 0)
			{
				return -(I & 0x7fff) * N211f;
			}
			else
			{
				return (I & 0x7fff) * N211f;
			}
		}

		/// <summary>
		/// Convert 511 Fix Float to 64 bit
		/// </summary>
		/// <param name="I">Number in 511 format</param>
		/// <returns>converted floating point value</returns>
		public static double Convert511ToDouble(ushort I)
		{
			if ((I & 0x8000) > 0)
			{
				return -(I & 0x7fff) * N211d;
			}
			else
			{
				return (I & 0x7fff) * N211d;
			}
		}

		/// <summary>
		/// Convert Floating point value to 511 format Fix Float
		/// </summary>
		/// <param name="F">Floating point value</param>
		/// <returns>converted 511 format value</returns>
		public static ushort ConvertFloatTo511(float F)
		{
			bool IsNeg = F < 0.0f;
			F = Math.Abs(F);

			// The integer part goes into bits 11 to 14 and the fraction is truncated to 11 bits,
			// e.g. 2.75 gives (2 << 11) | 1536 = 0x1600.
			int R = (int)F;
			F -= R;
			F *= 0x800;

			// An integer part of 16 or more does not fit in four bits and saturates to 0x7FFF,
			// about 15.9995.
			if (R >= 0x10)
			{
				R = 0x7fff;
			}
			else
			{
				R <<= 11;
				R |= (int)F;
			}
			if (IsNeg) R |= 0x8000;
			return (ushort)R;
		}

		/// <summary>
		/// Convert Floating point value to 511 format Fix Float
		/// </summary>
		/// <param name="U">Floating point value</param>
		/// <returns>converted 511 format value</returns>
		public static ushort ConvertDoubleTo511(double U)
		{
			bool IsNeg = U < 0.0;
			U = Math.Abs(U);

			// Same layout as ConvertFloatTo511: sign in bit 15, four integer bits, eleven fraction
			// bits, saturating at 16.
			int R = (int)U;
			U -= R;
			U *= 0x800;

			if (R >= 0x10)
			{
				R = 0x7fff;
			}
			else
			{
				R <<= 11;
				R |= (int)U;
			}
			if (IsNeg) R |= 0x8000;
			return (ushort)R;
		}
		#endregion

		#region Convert115
		/// <summary>
		/// Convert 115 Fix Float to 32 bit
		/// </summary>
		/// <param name="I">Number in 115 format</param>
		/// <returns>converted floating point value</returns>
		public static float Convert115ToFloat(ushort I)
		{
			// Bit 15 is the integer part (0 or 1), not a sign; the low 15 bits are the fraction
			// over 32768, e.g. 0xC000 is 1.5.
			return ((I & 0x8000) >> 15) + (I & 0x7fff) / 32768f;
		}

		/// <summary>
		/// Convert 115 Fix Float to 64 bit
		/// </summary>
		/// <param name="I">Number in 115 format</param>
		/// <returns>converted floating point value</returns>
		public static double Convert115ToDouble(ushort I)
		{
			return ((I & 0x8000) >> 15) + (I & 0x7fff) / 32768d;
		}

		/// <summary>
		/// Convert Floating point value to 115 format Fix Float
		/// </summary>
		/// <param name="U">Floating point value</param>
		/// <returns>converted 115 format value</returns>
		public static ushort ConvertDoubleTo115(double U)
		{
			// Rounds to the nearest step of 1/32768; the cast does not clamp, so only values from
			// 0 up to just under 2 round-trip.
			return (ushort)Math.Round(U * 32768.0);
		}

		/// <summary>
		/// Convert Floating point value to 115 format Fix Float
		/// </summary>
		/// <param name="U">Floating point value</param>
		/// <returns>converted 115 format value</returns>
		public static ushort ConvertFloatTo115(float U)
		{
			return (ushort)Math.Round(U * 32768f);
		}
		#endregion
	}

}
