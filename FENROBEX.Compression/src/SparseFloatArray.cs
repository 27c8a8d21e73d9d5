using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Compression
{
    /// <summary>
    /// Handling sparse float arrays
    /// </summary>
    public static class SparseFloatArray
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
        public static float[] CompressArray(float[] Values)
        {
            // Counts the current run of NaNs; a run of n is stored as one NaN holding n-1.
            int NanCounter = 0;
            List<float> Result = new List<float>();
            for (int i = 0; i < Values.Length; i++)
            {
                if (float.IsNaN(Values[i]))
                {
                    NanCounter++;
                    if (NanCounter == 0x10000)
                    {
                        Result.Add(GetFloatNaNWithNumber(NanCounter - 1));
                        NanCounter = 0;
                    }
                }
                else
                {
                    if (NanCounter != 0)
                    {
                        // Example: three NaNs become one NaN carrying 2. Only the low 16 bits are
                        // stored, so a run over 65536 is written as several NaNs.
                        Result.Add(GetFloatNaNWithNumber(NanCounter - 1));
                        NanCounter = 0;
                    }
                    Result.Add(Values[i]);
                }
            }

            // Writes a run that reaches the end of the array.
            if (NanCounter != 0)
                Result.Add(GetFloatNaNWithNumber(NanCounter - 1));

            return Result.ToArray();
        }

        /// <summary>
        /// Compresses an array using a list of index positions for non-a-number values
        /// </summary>
        /// <param name="Values">Array of values</param>
        /// <param name="Index">List of index positions</param>
        /// <returns>Compress data</returns>
        public static float[] CompressArray(List<float> Values, List<int> Index)
        {
            // Index must be ascending and the same length as Values.
            List<float> Result = new List<float>(Values.Count);
            int i = 0;
            int Previous = -1;
            for (i = i; i < Values.Count; i++)
            {
                // Example: Previous -1, Index 3 gives a gap of three positions, stored as a NaN
                // carrying 2.
                // A marker holds at most 0x10000 NaNs, so a longer gap is split over several markers.
                for (int Gap = Index[i] - Previous - 1; Gap > 0; Gap -= 0x10000)
                    Result.Add(GetFloatNaNWithNumber(Math.Min(Gap, 0x10000) - 1));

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
        public static float[] DeCompressArray(float[] Values)
        {
            List<float> Result = new List<float>(Values.Length);
            for (int i = 0; i < Values.Length; i++)
            {
                if (float.IsNaN(Values[i]))
                {
                    int Counter = GetNumberFromFloatNaNWithNumber(Values[i]);
                    // The stored count is one less than the run length.
                    for (int j = 0; j < (Counter + 1); j++)
                        Result.Add(float.NaN);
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
        public static float GetValue(float[] Values, int Index)
        {
            int Location = 0;
            for (int i = 0; i < Values.Length; i++)
            {
                if (float.IsNaN(Values[i]))
                {
                    // Index lies in the gap when it falls before the end of this run.
                    int Run = GetNumberFromFloatNaNWithNumber(Values[i]) + 1;
                    if (Location + Run > Index)
                        return float.NaN;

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
        public static void GetValues(float[] Data, out float[] Values, out int[] Index)
        {
            List<float> ValueList = new List<float>();
            List<int> IndexList = new List<int>();

            int Location = 0;

            for (int i = 0; i < Data.Length; i++)
            {
                float Value = Data[i];
                if (float.IsNaN(Value))
                {
                    Location += GetNumberFromFloatNaNWithNumber(Value) + 1;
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
        /// Extracts harmonics from compressed data
        /// </summary>
        /// <param name="Harmonics">List of harmonics</param>
        /// <param name="Data">List of data</param>
        /// <returns>Harmonic data</returns>
        public static List<List<float>> ExtractHarmonics(List<int> Harmonics, List<float[]> Data)
        {
            if (Harmonics == null)
                throw new ArgumentNullException("Harmonics");

            if (Data == null)
                throw new ArgumentNullException("Data");

            List<List<float>> Result = new List<List<float>>(Harmonics.Count);
            for (int i = 0; i < Harmonics.Count; i++)
                Result.Add(new List<float>(Data.Count));

            for (int h = 0; h < Data.Count; h++)
            {
                if (Data[h] != null)
                {
                    for (int i = 0; i < Harmonics.Count; i++)
                    {
                        Result[i].Add(GetValue(Data[h], Harmonics[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < Harmonics.Count; i++)
                    {
                        Result[i].Add(float.NaN);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Converts a float array into its byte data representation
        /// </summary>
        /// <param name="Data">Array to be converted</param>
        /// <returns>Byte array</returns>
        public static byte[] FloatArrayToByteArray(float[] Data)
        {
            // Four bytes per float, in the machine's byte order.
            byte[] Result = new byte[Data.Length * 4];

            long Position = 0;
            int DataLength = Data.Length;

            for (int i = 0; i < DataLength; i++)
            {
                byte[] Cache = BitConverter.GetBytes(Data[i]);
                Cache.CopyTo(Result, Position);
                Position += 4;
            }
            return Result;
        }

        /// <summary>
        /// Converts a byte array into its float array representation
        /// </summary>
        /// <param name="Data">Array to be converted</param>
        /// <returns>Float array</returns>
        public static float[] ByteArrayToFloatArray(byte[] Data)
        {
            // Trailing bytes beyond a multiple of four are ignored.
            float[] Result = new float[Data.Length >> 2];
            int ResultLength = Result.Length;
            for (int i = 0; i < ResultLength; i++)
                Result[i] = BitConverter.ToSingle(Data, (i << 2));
            return Result;
        }

        /// <summary>
        /// 0xC0 0xFF in the top bytes keep the float a NaN whatever the two low bytes hold; only 16
        /// bits of the count fit.
        /// </summary>
        private static float GetFloatNaNWithNumber(int Value)
        {
            byte[] Cache = new byte[4] { 0, 0, 0xC0, 0xFF };
            // Little endian copy
            Cache[0] = (byte)((Value) & 0x000000FF);
            Cache[1] = (byte)((Value >> 8) & 0x000000FF);
            return BitConverter.ToSingle(Cache, 0);
        }

        /// <summary>
        /// Clears the top two bytes so only the stored 16-bit count is read.
        /// </summary>
        private static int GetNumberFromFloatNaNWithNumber(float Value)
        {
            byte[] Cache = BitConverter.GetBytes(Value);
            Cache[2] = 0;
            Cache[3] = 0;
            return BitConverter.ToInt32(Cache, 0);
        }

        /// <summary>
        /// Gives the 32 bits most significant first.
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

        private static string GetBitsString(float Value)
        {
            return GetBitsString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0));
        }
    }
}
