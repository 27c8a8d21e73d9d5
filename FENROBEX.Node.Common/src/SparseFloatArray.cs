/*
 * Stores float arrays in which each run of NaN is replaced by one NaN marker whose low 16 bits
 * hold the run length minus one, so one marker stands for 1 to 65536 NaNs. CompressArray builds
 * this form from a dense array or from values with their positions. DeCompressArray, GetValue and
 * GetValues read it back by walking the markers and counting dense positions. MergeValues unpacks
 * two compressed arrays to value/position pairs, merges them by position and recompresses the
 * result. ExtractHarmonics picks fixed positions out of many arrays, and two helpers convert float
 * arrays to and from bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;


namespace FENROBEX.Node.Common
{
    public static class SparseFloatArray
    {
        /// <summary>
        /// Example: {1, NaN, NaN, NaN, 2} becomes {1, marker(2), 2}. Every NaN in the input counts
        /// toward a run, whatever its bits.
        /// </summary>
        public static float[] CompressArray(float[] Values)
        {
            int i;
            int NA;
            List<float> CompData;

            NA = 0;
            CompData = new List<float>();

            for (i = 0; i < Values.Length; i++)
            {
                if (float.IsNaN(Values[i]))
                {
                    NA++;
                    // A marker holds at most 0x10000 NaNs, so a longer run is split over several markers.
                    if(NA == 0x10000)
                    {
                        CompData.Add(GetFloatNaNWithNumber(NA - 1));
                        NA = 0;
                    }
                }
                else
                {
                    if(NA != 0)
                    {
                        // A run is stored as its count minus one.
                        CompData.Add(GetFloatNaNWithNumber(NA - 1));
                        NA = 0;
                    }
                    CompData.Add(Values[i]);
                }
            }
            // Flushes a run that reaches the end of the input, so trailing NaNs are kept.
            if(NA != 0)
            {
                CompData.Add(GetFloatNaNWithNumber(NA - 1));
            }
            return CompData.ToArray();
        }
        /// <summary>
        /// Values and Index are parallel lists, Index must ascend, and each gap before an index
        /// becomes markers. For example, values {5, 7} at {0, 4} give {5, marker(2), 7}, and a
        /// first index of 3 puts marker(2) in front. Nothing follows the last value, so the dense
        /// length ends at the last index plus one.
        /// </summary>
        public static float[] CompressArray(List<float> Values, List<int> Index)
        {
            int i;
            int PrevIdx;
            
            List<float> CompData;


            CompData = new List<float>(Values.Count);

            i = 0;
            PrevIdx = -1;

            for(i = i; i < Values.Count; i++)
            {
                // The gap between indexes is the difference minus one, and the marker stores
                // that minus one again; a gap over 0x10000 is split over several markers.
                for(int Gap = Index[i] - PrevIdx - 1; Gap > 0; Gap -= 0x10000)
                {
                    // A gap of 70000 yields marker(65535) and then marker(4463).
                    CompData.Add(GetFloatNaNWithNumber(Math.Min(Gap, 0x10000) - 1));
                }
                CompData.Add(Values[i]);
                PrevIdx = Index[i];
            }
            return CompData.ToArray();
        }

        /// <summary>
        /// Expands each marker into its count plus one NaNs. The result matches the dense input
        /// given to CompressArray, except that each NaN comes back as float.NaN.
        /// </summary>
        public static float[] DeCompressArray(float[] Values)
        {
            int i,k;
            int Ni;
            List<float> Array;


            Array = new List<float>(Values.Length);
            
            for (i = 0; i < Values.Length; i++)
            {
                if(float.IsNaN(Values[i]))
                {
                    Ni = GetNumberFromFloatNaNWithNumber(Values[i]);
                    for(k = 0; k < (Ni + 1);k++)
                    {
                        Array.Add(float.NaN);
                    }
                }
                else
                {
                    Array.Add(Values[i]);
                }
            }
            return Array.ToArray();
        }

        /// <summary>
        /// Returns NaN when the index falls inside a NaN run, and 0 past the end.
        /// </summary>
        public static float GetValue(float[] Values, int Index)
        {
            int i;
            int CurIdx;


            // CurIdx is the dense position of the current element, so markers are skipped by count
            // without being expanded. For {1, marker(2), 2}, index 2 falls in the run covering 1
            // to 3 and gives NaN, and index 4 gives 2.
            CurIdx = 0;


            for (i = 0; i < Values.Length; i++)
            {
                if (float.IsNaN(Values[i]))
                {
                    int Run = GetNumberFromFloatNaNWithNumber(Values[i]) + 1;
                    if(CurIdx + Run > Index)
                    {
                        return float.NaN;
                    }
                    CurIdx += Run;
                }
                else
                {
                    if (CurIdx == Index)
                    {
                        return Values[i];
                    }
                    CurIdx++;
                }
            }
            return 0.0f;
        }
        /// <summary>
        /// Lists the non-NaN values with their dense positions; for {1, marker(2), 2} that is
        /// values {1, 2} at {0, 4}. The positions ascend, as the Index argument of CompressArray
        /// requires.
        /// </summary>
        public static void GetValues(float[] Data, out float[] Values, out int[] Index)
        {
            int i,j;
            float Val;
            List<float> vs;
            List<int> vi;
                        
            vs = new List<float>();
            vi = new List<int>();

            j = 0;

            for(i = 0; i < Data.Length; i++)
            {
                Val = Data[i];
                if(float.IsNaN(Val))
                {
                    j += GetNumberFromFloatNaNWithNumber(Val) + 1;
                }
                else
                {
                    vs.Add(Val);
                    vi.Add(j);
                    j++;
                }
            }
            Values = vs.ToArray();
            Index = vi.ToArray();
        }

        /// <summary>
        /// Avg is refused because both durations would be zero here, and the weighted average would
        /// divide zero by zero.
        /// </summary>
        public static float[] MergeValues(float[] Data1, float[] Data2, CodesAttribute Att)
        {
            if (Att == CodesAttribute.Avg)
            {
                throw new ArgumentException("Avarage must supply duration");
            }
            return MergeValues(Data1, 0, Data2, 0, Att);
        }
        /// <summary>
        /// A two-pointer merge over the ascending positions from GetValues. A position found in one
        /// input is copied; a position found in both is combined by Att. An attribute other than
        /// Max, Min or Avg throws only when positions coincide. Avg weights by duration: 2 with
        /// duration 60 and 4 with duration 30 give (120 + 120) / 90 ≈ 2.67.
        /// </summary>
        public static float[] MergeValues(float[] Data1, double Duration1,float[] Data2,  double Duration2, CodesAttribute Att)
        {
            float[] Val1,Val2,ValC;
            float temp;
            int[] Ind1, Ind2;
            List<float> vs;
            List<int> vi;
            int i,j;


            GetValues(Data1, out Val1 , out Ind1);
            GetValues(Data2, out Val2 , out Ind2);

            vs = new List<float>(Val1.Length + Val2.Length);
            vi = new List<int>(Val1.Length + Val2.Length);
            i = 0;
            j = 0;

            while ((i < Ind1.Length) || (j < Ind2.Length))
            {
                // Once one side is used up, the rest of the other is copied in one pass, which
                // also ends the outer loop.
                if (i >= Ind1.Length)
                {
                    for (; j < Ind2.Length; j++)
                    {
                        vs.Add(Val2[j]);
                        vi.Add(Ind2[j]);
                    }
                }
                else if (j >= Ind2.Length)
                {
                    for (; i < Ind1.Length; i++)
                    {
                        vs.Add(Val1[i]);
                        vi.Add(Ind1[i]);
                    }
                }
                else if(Ind1[i] == Ind2[j])
                {
                    switch (Att)
                    {
                        case CodesAttribute.Max:
                            vs.Add(Math.Max(Val1[i], Val2[j]));
                            break;
                        case CodesAttribute.Min:
                            vs.Add(Math.Min(Val1[i], Val2[j]));
                            break;
                        case CodesAttribute.Avg:
                            temp = (float)(((double)Val1[i] * Duration1 + (double)Val2[j] * Duration2) / (Duration1 + Duration2));
                            vs.Add(temp);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    vi.Add(Ind1[i]);
                    i++;
                    j++;
                }
                else if (Ind1[i] > Ind2[j])
                {
                    vs.Add(Val2[j]);
                    vi.Add(Ind2[j]);
                    j++;
                }
                else
                {
                    vs.Add(Val1[i]);
                    vi.Add(Ind1[i]);
                    i++;
                }
            }
            // The positions in vi ascend, so the gaps between them turn back into NaN markers.
            ValC = CompressArray(vs, vi);

            return ValC;
        }

        /// <summary>
        /// Result[j] collects, for each array in Data, the value at dense position Harmonics[j], so
        /// each inner list has Data.Count items. A null array adds NaN for every harmonic, and a
        /// position past an array's end adds 0 through GetValue.
        /// </summary>
        public static List<List<float>> ExtractHarmonics(List<int> Harmonics, List<float[]> Data)
        {
            int i,j;
            List<List<float>> Result;
            float v;

            if (Harmonics == null)
            {
                throw new ArgumentNullException("Harmonics");
            }
            if (Data == null)
            {
                 throw new ArgumentNullException("Data");
            }

            Result = new List<List<float>>(Harmonics.Count);
            for (i = 0; i < Harmonics.Count; i++)
            {
                Result.Add(new List<float>(Data.Count));
            }
            for (i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null)
                {
                    for (j = 0; j < Harmonics.Count; j++)
                    {
                        v = GetValue(Data[i], Harmonics[j]);
                        Result[j].Add(v);

                    }
                }
                else
                {
                    for (j = 0; j < Harmonics.Count; j++)
                    {
                        Result[j].Add(float.NaN);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Writes four bytes per float in the machine's byte order, so N floats give 4N bytes.
        /// </summary>
        public static byte[] FloatArrayToByteArray(float[] Data)
        {
            int i;
            int N;
            int S;
            byte[] v;
            byte[] D;

            N = Data.Length;
            D = new byte[N * 4];
            S = 0;
            for (i = 0; i < N; i++)
            {
                v = BitConverter.GetBytes(Data[i]);
                v.CopyTo(D, S);
                S += 4;
            }
            return D;
        }
        public static float[] ByteArrayToFloatArray(byte[] Data)
        {
            int i;
            int N;

            // Integer division drops trailing bytes that do not make a whole float, so 10 bytes
            // give 2 floats.
            N = Data.Length / 4;

            float[] D;

            D = new float[N];

            for (i = 0; i < N; i++)
            {
                D[i] = BitConverter.ToSingle(Data, i * 4);
            }
            return D;
        }



        /// <summary>
        /// Bytes 0 and 1 take the low 16 bits of Value, low byte first. Bytes 2 and 3 stay fixed,
        /// so the result is a NaN for any count. Bits above 16 are lost, which is why callers keep
        /// the stored count at or below 0xFFFF.
        /// </summary>
        private static float GetFloatNaNWithNumber(int Value)
        {
            byte[] Fval,v;
            v = new byte[] { 0x00, 0x00, 0xC0, 0xFF };
            Fval = v;
            Fval[0] = (byte)(Value & 0x00FF);
            Fval[1] = (byte)((Value & 0xFF00) >> 8);

            return BitConverter.ToSingle(Fval, 0);
        }
        /// <summary>
        /// Reverses the packing by clearing bytes 2 and 3, which leaves a count from 0 to 65535.
        /// </summary>
        private static int GetNumberFromFloatNaNWithNumber(float Value)
        {
            byte[] V;

            V = BitConverter.GetBytes(Value);
            V[2] = 0x00;
            V[3] = 0x00;
            return BitConverter.ToInt32(V, 0);
        }
        
        /// <summary>
        /// Formats all 32 bits, most significant first; 5 gives 29 zeros followed by 101.
        /// </summary>
        private static string GetBitsString(UInt32 Value)
        {
            StringBuilder SB;
            UInt32 Bit;
            int i;

            SB = new StringBuilder(32);
            
            Bit = 0x80000000;

            for (i = 0; i < 32; i++)
            {
                if ((Bit & Value) > 0)
                {
                    SB.Append("1");
                }
                else
                {
                    SB.Append("0");
                }
                Bit >>= 1;
            }
            return SB.ToString();
        }
        private static string GetBitsString(float Value)
        {
            return GetBitsString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0));
        }

        public enum CompressionType : byte
        {
            Standard = 0x01
        }
    }
}
