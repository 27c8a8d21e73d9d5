using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.Common
{
	/// <summary>
	/// Tidies up the Sparse Double Array Transform
	/// </summary>
	public class SparseDoubleArray
	{
        /// <summary>
        /// Compression Types when sending parameter data to database
        /// </summary>
        public enum CompressionType:byte
        {
            Standard = 0x01
        }
        /// <summary>
        /// Compress an array of double using sparse array algorithm
        /// </summary>
        /// <param name="Values">Data array consisiting of NaN and double values</param>
        /// <returns>Compressed array of encode doubles</returns>
        public static double[] CompressArray(double[] Values)
		{
			int NaNCount = 0;
			List<double> R = new List<double>();

			for (int i = 0; i < Values.Length; i++)
			{
				if (double.IsNaN(Values[i]))
				{
					NaNCount++;
					// A marker holds at most 65536 NaNs, so a longer run is split over several markers.
					if (NaNCount == 65536)
					{
						R.Add(GetDoubleNaNWithNumber(NaNCount - 1));
						NaNCount = 0;
					}
				}
				else
				{
					if (NaNCount != 0)
					{
						// A run of n NaNs is written as n - 1, so one marker can cover 1 to 65536
						// NaNs.
						R.Add(GetDoubleNaNWithNumber(NaNCount - 1));
						NaNCount = 0;
					}
					R.Add(Values[i]);
				}
			}

			// A trailing run of NaNs is kept, so decompressing gives back the original length.
			if (NaNCount != 0)
			{
				R.Add(GetDoubleNaNWithNumber(NaNCount - 1));
			}

			return R.ToArray();
		}

		/// <summary>
		/// Complesses and array using sparse array algorithm with values and indexes
		/// </summary>
		/// <param name="Values">Values of the array</param>
		/// <param name="Index">Indexes of the array</param>
		/// <returns>Compressed array of encoded doubles</returns>
		public static double[] CompressArray(List<double> Values, List<int> Index)
		{
			// Index must be strictly increasing and parallel to Values. Gaps after the last index
			// are not written, so the unpacked length ends at the last value.
			List<double> R = new List<double>(Values.Count);

			int StartDataIndex = 0;
			// Starting at -1 means a first index of 0 adds no marker. Example: indexes 0, 3 give a
			// marker encoding 3 - 0 - 2 = 1, which is 2 NaNs.
			int PreviousIndex = -1;

			for (int i = StartDataIndex; i < Values.Count; i++)
			{
				// A gap over 65536 positions is split over several markers.
				for (int Gap = Index[i] - PreviousIndex - 1; Gap > 0; Gap -= 65536)
				{
					R.Add(GetDoubleNaNWithNumber(Math.Min(Gap, 65536) - 1));
				}
				R.Add(Values[i]);

				PreviousIndex = Index[i];
			}
			return R.ToArray();
		}
		
		/// <summary>
		/// Uncompress an array using Sparse Double technology
		/// </summary>
		/// <param name="Values">Array encoded array that we are trying to transfer and make uncompressed</param>
		/// <returns>De-Compressed array of encoded doubles</returns>
		public static double[] DeCompressArray(double[] Values)
		{
			List<double> R = new List<double>(Values.Length);
			for (int i = 0; i < Values.Length; i++)
			{
				// Any NaN is read as a run marker, so a NaN that was not written by the encoder
				// expands to some run length.
				if (double.IsNaN(Values[i]))
				{
					int NaNCount = GetNumberFromDoubleNaNWithNumber(Values[i]);
					for (int x = 0; x < NaNCount + 1; x++)
					{
						R.Add(double.NaN);
					}
				}
				else
				{
					R.Add(Values[i]);
				}
			}

			return R.ToArray();
		}

		/// <summary>
		/// Selects a double value from the compressed and encoded double array
		/// </summary>
		/// <param name="Values">Compressed and encoded double array</param>
		/// <param name="Index">Global index of the value we are looking for</param>
		/// <returns>The double value of interest</returns>
		public static double GetValue(double[] Values, int Index)
		{
			int GlobalIndexPointer = 0;

			for (int i = 0; i < Values.Length; i++)
			{
				if (double.IsNaN(Values[i]))
				{
					// Returns NaN when the index falls inside this gap.
					int Run = GetNumberFromDoubleNaNWithNumber(Values[i]) + 1;
					if (GlobalIndexPointer + Run > Index)
					{
						return double.NaN;
					}
					GlobalIndexPointer += Run;
				}
				else
				{
					if (GlobalIndexPointer == Index)
					{
						return Values[i];
					}
					else
					{
						GlobalIndexPointer++;
					}
				}
			}

			return 0.0;
		}

		/// <summary>
		/// Decode a compressed and encoded array of double with NaNs
		/// </summary>
		/// <param name="Data">Array of compressed double numbers</param>
		/// <param name="Values">Returns the decompressed values array</param>
		/// <param name="Index">Returns the global index of the decompressed values array</param>
		public static void GetValues(double[] Data, out double[] Values, out int[] Index)
		{
			List<double> v = new List<double>();
			List<int> idx = new List<int>();

			int GlobalIndex = 0;
			for (int i = 0; i < Data.Length; i++)
			{
				double Value = Data[i];
				if (double.IsNaN(Value))
				{
					// Skips the whole run of NaNs so that later values keep their global
					// positions.
					GlobalIndex += GetNumberFromDoubleNaNWithNumber(Value) + 1;
				}
				else
				{
					v.Add(Value);
					idx.Add(GlobalIndex);
					GlobalIndex++;
				}
			}

			Values = v.ToArray();
			Index = idx.ToArray();
		}

		/// <summary>
		/// Merges two compressed arrays and does Min or Max operations on them.
		/// </summary>
		/// <param name="Data1">Compressed array 1</param>
		/// <param name="Data2">Compressed array 2</param>
		/// <param name="Att">Signifies what operation to be done. Min or Max</param>
		/// <returns>Merged compressed array</returns>
        public static double[] MergeValues(double[] Data1, double[] Data2, CodesAttribute Att)
        {
            // An average needs weights, so without durations only Min and Max are allowed.
            if (Att == CodesAttribute.Avg)
            {
                throw new ArgumentException("Avarage must supply duration");
            }
            return MergeValues(Data1, 0, Data2, 0, Att);
        }

        /// <summary>
		/// Merges two compressed arrays and does Average in addition to Min or Max operations on them.
		/// </summary>
        /// <param name="Data1">Compressed array with doubles</param>
        /// <param name="Duration1"> Duration associated with Data1 </param>
        /// <param name="Data2">Compressed array with doubles</param>
        /// <param name="Duration2">Duration associated with Data2</param>
        /// <param name="Att">Enumeration what type of merge operations to be performed: Min, Max or Average</param>
        /// <returns>Merged compressed array</returns>
        public static double[] MergeValues(double[] Data1, double Duration1, double[] Data2, double Duration2, CodesAttribute Att)
        {
            double[] Values1;
            int[] Index1;
            GetValues(Data1, out Values1, out Index1);

            double[] Values2;
            int[] Index2;
            GetValues(Data2, out Values2, out Index2);

            List<double> V = new List<double>(Values1.Length + Values2.Length);
            List<int> I = new List<int>(Values1.Length + Values2.Length);

            int i1 = 0;
            int i2 = 0;
            // A sorted merge by global index. Where only one side has a value it is taken as it
            // is; where both do, Att combines them.
            while (i1 < Index1.Length || i2 < Index2.Length)
            {
                if (i1 >= Index1.Length)
                {
                    for (; i2 < Index2.Length; i2++)
                    {
                        V.Add(Values2[i2]);
                        I.Add(Index2[i2]);
                    }
                }
                else if (i2 >= Index2.Length)
                {
                    for (; i1 < Index1.Length; i1++)
                    {
                        V.Add(Values1[i1]);
                        I.Add(Index1[i1]);
                    }
                }
                else if (Index1[i1] == Index2[i2])
                {
                    switch (Att)
                    {
                        case CodesAttribute.Max: V.Add(Math.Max(Values1[i1], Values2[i2])); break;
                        case CodesAttribute.Min: V.Add(Math.Min(Values1[i1], Values2[i2])); break;
                        case CodesAttribute.Avg:
                            // Duration-weighted mean. Example: 10 over 60 s and 20 over 120 s
                            // gives 3000 / 180 = 16.67. With both durations 0 the result is NaN,
                            // which then packs as a run marker.
                            double MergedAvg = (Values1[i1] * Duration1 + Values2[i2] * Duration2) / (Duration1 + Duration2);
                            V.Add(MergedAvg);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    I.Add(Index1[i1]);
                    i1++;
                    i2++;
                }
                else if (Index1[i1] > Index2[i2])
                {
                    V.Add(Values2[i2]);
                    I.Add(Index2[i2]);
                    i2++;
                }
                else
                {
                    V.Add(Values1[i1]);
                    I.Add(Index1[i1]);
                    i1++;
                }
            }

            double[] R = CompressArray(V, I);
            return R;
        }

		/// <summary>
		/// Returns a list of lists of values associated with User Specified Parameters
		/// Two lists are returned, First list is the Index of parameters and the second list are values associated
		/// with User Specified Parameters
		/// </summary>
		/// <param name="UserValueParameters">Parameters that are of interest</param>
		/// <param name="Data">Array or records for that parameter type with double Values</param>
		/// <returns>A List of Lists of values associated with User Specified Parameters</returns>
		public static List<List<double>> ExtractUserValueParameters(List<int> UserValueParameters, List<double[]> Data)
		{
			if (UserValueParameters == null)
			{
				throw new ArgumentNullException("User Defined Parameters");
			}
			if (Data == null)
			{
				throw new ArgumentNullException("Data");
			}
			List<List<double>> R = new List<List<double>>(UserValueParameters.Count);
			for (int i = 0; i < UserValueParameters.Count; i++)
			{
				R.Add(new List<double>(Data.Count));
			}

			for (int i = 0; i < Data.Count; i++)
			{
				if (Data[i] != null)
				{
					// We need to traverse the list of Indexes we got passed in Userdefned Parameters
					// If we've go an array, traw along the list of given indices we want
					for (int j = 0; j < UserValueParameters.Count; j++)
					{
						// Positions that are missing come out as NaN from GetValue, as null
						// records do.
						R[j].Add(GetValue(Data[i], UserValueParameters[j]));
					}
				}
				else
				{
					// We got Null List. Add Doble.NaN
					for (int j = 0; j < UserValueParameters.Count; j++)
					{
						R[j].Add(double.NaN);
					}
				}
			}
			return R;
		}

		/// <summary>
		/// This function is used to convert Double datatype array into Byte Array.
		/// All Doubles in the Array are encoded in 8 consecutive bytes
		/// </summary>
		/// <param name="Data">Array of doubles</param>
		/// <returns>Byte array of designated data</returns>
		public static byte[] DoubleArrayToByteArray(double[] Data)
		{
			// Length × 8 bytes, one double per 8 bytes, in machine byte order.
			byte[] R = new byte[Data.Length << 3];

			long index = 0;
			for (int i = 0, j = Data.Length; i < j; i++)
			{
				byte[] v = BitConverter.GetBytes(Data[i]);
				v.CopyTo(R, index);
				index += 8;
			}

			return R;
		}

		/// <summary>
		/// This function converts byte array into array of double values by encoding
		/// 8 consecutive bytes into a single double
		/// </summary>
		/// <param name="Data">Array of bytes</param>
		/// <returns>Array of doubles</returns>
		public static double[] ByteArrayToDoubleArray(byte[] Data)
		{
			// Trailing bytes that do not make a full 8 are ignored.
			double[] r = new double[Data.Length >> 3];

			for (int i = r.Length, j = 0; j < i; j++)
			{
				r[j] = BitConverter.ToDouble(Data, j << 3);
			}

			return r;
		}

		
		/// <summary>
		/// This function is the encoder of array indices. The first two bytes in the double 
		/// represent the value of NaN. They will indicate how many consecutive NaNs in the 
		/// array should be read
		/// </summary>
		/// <param name="Value">Index integer in the data array</param>
		/// <returns>Double byte encoded value of NaN indication</returns>
		private static double GetDoubleNaNWithNumber(int Value)
		{
			byte[] b = new byte[8];

			b[0] = (byte)(Value & 0x000000FF);
			b[1] = (byte)(Value >> 8);
			// Bytes 6 and 7 of 248 and 255 set the sign bit, all the exponent bits and the top
			// mantissa bit, so the result is a quiet NaN. The count is in bytes 0 and 1.
			b[6] = 248;
			b[7] = 255;

			return BitConverter.ToDouble(b, 0);
		}

		/// <summary>
		/// Inverse of GetDoubleNaNWithNumber. This function gets the index value 
		/// encoded as a double number
		/// </summary>
		/// <param name="Value">Number to transform to double</param>
		/// <returns>Double representation of a number</returns>
		private static int GetNumberFromDoubleNaNWithNumber(double Value)
		{
			byte[] b = BitConverter.GetBytes(Value);
			// Clears the NaN bits and reads the low four bytes. Bytes 2 to 5 are zero for
			// encoder-made values, so this returns the 16-bit count.
			b[6] = 0;
			b[7] = 0;

			return BitConverter.ToInt32(b, 0);
		}

        /// <summary>
        /// This function allows to view the bits representation of a double
        /// in case binary operations are to applied and investigate the results of these operations
        /// </summary>
        /// <param name="Value">Unsigned integer that presents the 8 bytes</param>
        /// <returns>8 byte number correspondent to the double number representation</returns>
        private static string GetBitsString(uint Value)
        {
            StringBuilder R = new StringBuilder(32);

            uint MaskBits = 0x80000000;
            for (int i = 0; i < 32; i++)
            {
                if ((MaskBits & Value) > 0)
                {
                    R.Append("1");
                }
                else
                {
                    R.Append("0");
                }

                MaskBits >>= 1;
            }

            return R.ToString();
        }
        /// <summary>
        /// This function allows to view the bits representation of a double
        /// in case binary operations are to applied and investigate the results of these operations
        /// </summary>
        /// <param name="Value">The double number to view</param>
        /// <returns>8 byte number correspondent to the double number representation</returns>
        private static string GetBitsString(double Value)
        {
            // Only the low 32 bits of the double are shown, on a little-endian machine.
            return GetBitsString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0));
        }

	}
}
