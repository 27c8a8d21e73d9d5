using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Compression
{
    /// <summary>
    /// Handing sparse double arrays
    /// </summary>
    public class SparseDoubleArray
    {
        /// <summary>
        /// Compression types
        /// </summary>
        public enum CompressionType : byte
        {
            /// <summary>
            /// Standard compression that uses two unused NaN bytes to store number
            /// </summary>
            Standard = 0x01
        }

        /// <summary>
        /// Compress a sparse array with non-a-number values (nan) indicating a gap
        /// </summary>
        /// <param name="Values">Array to be compressed</param>
        /// <returns>Compress data</returns>
        public static double[] CompressArray(double[] Values)
        {
            // Counts the current run of NaNs; a run of n is stored as one NaN holding n-1.
            int NanCounter = 0;
            List<double> Result = new List<double>();
            for (int i = 0; i < Values.Length; i++)
            {
                if (double.IsNaN(Values[i]))
                {
                    NanCounter++;
                    // A marker holds at most 65536 NaNs, so a longer run is split over several markers.
                    if (NanCounter == 65536)
                    {
                        Result.Add(GetDoubleNaNWithNumber(NanCounter - 1));
                        NanCounter = 0;
                    }
                }
                else
                {
                    if (NanCounter != 0)
                    {
                        // Example: three NaNs become one NaN carrying 2. Only the low 16 bits are
                        // stored, so runs are flushed before they exceed 65536.
                        Result.Add(GetDoubleNaNWithNumber(NanCounter - 1));
                        NanCounter = 0;
                    }
                    Result.Add(Values[i]);
                }
            }

            // Writes a run that reaches the end of the array.
            if (NanCounter != 0)
                Result.Add(GetDoubleNaNWithNumber(NanCounter - 1));

            return Result.ToArray();
        }

        /// <summary>
        /// Compresses an array using a list of index positions for non-a-number values
        /// </summary>
        /// <param name="Values">Array of values</param>
        /// <param name="Index">List of index positions</param>
        /// <returns>Compress data</returns>
        public static double[] CompressArray(List<double> Values, List<int> Index)
        {
            List<double> Result = new List<double>(Values.Count);
            int i = 0;
            int Previous = -1;
            for (i = i; i < Values.Count; i++)
            {
                // Example: Previous -1, Index 3 leaves a gap of positions 0..2, stored as a NaN
                // carrying 3-(-1)-2 = 1... wait, 3 - -1 - 2 = 2, meaning three NaNs.
                // A marker holds at most 65536 NaNs, so a longer gap is split over several markers.
                for (int Gap = Index[i] - Previous - 1; Gap > 0; Gap -= 65536)
                    Result.Add(GetDoubleNaNWithNumber(Math.Min(Gap, 65536) - 1));

                Result.Add(Values[i]);
                Previous = Index[i];
            }
            return Result.ToArray();
        }

        /// <summary>
        /// Decompress an sparse array
        /// </summary>
        /// <param name="Values">Sparse array to decompress</param>
        /// <returns>Decompress array</returns>
        public static double[] DeCompressArray(double[] Values)
        {
            List<double> Result = new List<double>(Values.Length);
            for (int i = 0; i < Values.Length; i++)
            {
                if (double.IsNaN(Values[i]))
                {
                    int Counter = GetNumberFromDoubleNaNWithNumber(Values[i]);
                    // The stored count is one less than the run length, so Counter 0 gives one
                    // NaN.
                    for (int j = 0; j < (Counter + 1); j++)
                        Result.Add(double.NaN);
                }
                else
                {
                    Result.Add(Values[i]);
                }
            }
            return Result.ToArray();
        }

        /// <summary>
        /// Gets the value at a specific index of a compressed array
        /// </summary>
        /// <param name="Values">Compressed array to read from</param>
        /// <param name="Index">Index position to read value from</param>
        /// <returns>Value at specific position</returns>
        public static double GetValue(double[] Values, int Index)
        {
            int Location = 0;
            for (int i = 0; i < Values.Length; i++)
            {
                if (double.IsNaN(Values[i]))
                {
                    // Index lies in the gap when it falls before the end of this run.
                    int Run = GetNumberFromDoubleNaNWithNumber(Values[i]) + 1;
                    if (Location + Run > Index)
                        return double.NaN;

                    Location += Run;
                }
                else
                {
                    if (Location == Index)
                        return Values[i];

                    Location++;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the values and the index positions of a compressed array
        /// </summary>
        /// <param name="Data">Compressed array to decode</param>
        /// <param name="Values">List of decompressed values</param>
        /// <param name="Index">List of decompressed index positions</param>
        public static void GetValues(double[] Data, out double[] Values, out int[] Index)
        {
            List<double> ValueList = new List<double>();
            List<int> IndexList = new List<int>();

            int Location = 0;

            for (int i = 0; i < Data.Length; i++)
            {
                double Value = Data[i];
                if (double.IsNaN(Value))
                {
                    Location += GetNumberFromDoubleNaNWithNumber(Value) + 1;
                }
                else
                {
                    ValueList.Add(Value);
                    IndexList.Add(Location);
                    Location++;
                }
            }
            Values = ValueList.ToArray();
            Index = IndexList.ToArray();
        }

        /// <summary>
        /// Extracts user defNoned parameters from compressed data
        /// </summary>
        /// <param name="UserValueParameters">List of user defNoned parameters</param>
        /// <param name="Data">List of compressed data</param>
        /// <returns>User defNoned data parameters</returns>
        public static List<List<double>> ExtractUserValueParameters(List<int> UserValueParameters, List<double[]> Data)
        {
            if (UserValueParameters == null)
                throw new ArgumentNullException("User Defined Parameters");

            if (Data == null)
                throw new ArgumentNullException("Data");

            List<List<double>> Result = new List<List<double>>(UserValueParameters.Count);
            for (int i = 0; i < UserValueParameters.Count; i++)
                Result.Add(new List<double>(Data.Count));

            for (int h = 0; h < Data.Count; h++)
            {
                if (Data[h] != null)
                {
                    for (int i = 0; i < UserValueParameters.Count; i++)
                    {
                        Result[i].Add(GetValue(Data[h], UserValueParameters[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < UserValueParameters.Count; i++)
                    {
                        Result[i].Add(double.NaN);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Converts a double array into its byte data representation
        /// </summary>
        /// <param name="Data">Array to be converted</param>
        /// <returns>Byte array</returns>
        public static byte[] DoubleArrayToByteArray(double[] Data)
        {
            // Eight bytes per double; Data.Length << 3 is Data.Length * 8.
            byte[] Result = new byte[Data.Length << 3];

            long Position = 0;
            int DataLength = Data.Length;

            for (int i = 0; i < DataLength; i++)
            {
                byte[] Cache = BitConverter.GetBytes(Data[i]);
                Cache.CopyTo(Result, Position);
                Position += 8;
            }
            return Result;
        }

        /// <summary>
        /// Converts a byte array into its double array representation
        /// </summary>
        /// <param name="Data">Array to be converted</param>
        /// <returns>Double array</returns>
        public static double[] ByteArrayToDoubleArray(byte[] Data)
        {
            // Trailing bytes beyond a multiple of eight are ignored.
            double[] Result = new double[Data.Length >> 3];
            int ResultLength = Result.Length;
            for (int i = 0; i < ResultLength; i++)
                Result[i] = BitConverter.ToDouble(Data, (i << 3));
            return Result;
        }

        /// <summary>
        /// Builds a NaN with the run count in the two lowest bytes; 0xF8 0xFF in the top bytes
        /// keeps it a NaN whatever the low bytes are.
        /// </summary>
        private static double GetDoubleNaNWithNumber(int Value)
        {
            byte[] Cache = new byte[8] { 0, 0, 0, 0, 0, 0, 0xF8, 0xFF };
            // Little endian copy
            Cache[0] = (byte)((Value) & 0x000000FF);
            Cache[1] = (byte)((Value >> 8) & 0x000000FF);
            return BitConverter.ToDouble(Cache, 0);
        }

        /// <summary>
        /// Clears the two top bytes so ToInt32 reads just the low 16 bits, the count from
        /// GetDoubleNaNWithNumber.
        /// </summary>
        private static int GetNumberFromDoubleNaNWithNumber(double Value)
        {
            byte[] Cache = BitConverter.GetBytes(Value);
            Cache[6] = 0;
            Cache[7] = 0;
            return BitConverter.ToInt32(Cache, 0);
        }

        /// <summary>
        /// Gives the 32 bits most significant first, for example 5 gives 29 zeros then "101".
        /// </summary>
        private static string GetBitsString(uint Value)
        {
            System.Text.StringBuilder Result = new StringBuilder(32);
            uint bit = 0x80000000;
            for (int i = 0; i < 32; i++)
            {
                if ((bit & Value) > 0)
                    Result.Append("1");
                else
                    Result.Append("0");
                bit = bit >> 1;
            }
            return Result.ToString();
        }

        private static string GetBitsString(double Value)
        {
            // Only the low 32 bits of the double are shown.
            return GetBitsString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0));
        }
    }
}
