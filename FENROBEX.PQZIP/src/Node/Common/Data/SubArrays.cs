/*
 * Slices run-length encoded cycle data, where each entry holds a count of consecutive cycles and
 * the values that apply over them. Each method returns the entries covering a window of
 * NumberOfCycles cycles starting at the 1-based StartCycle. The walk is the same in all three:
 * counts are summed until the running total reaches StartCycle, and the first entry is trimmed to
 * the cycles left from StartCycle on. Whole entries are then copied while more cycles are wanted,
 * and the last entry is trimmed to what remains. If the window runs past the last entry, the
 * result stops there and covers fewer cycles.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data
{
    class SubArrays
    {
        public static UInt16[] SubArrayPack2(UInt16[] Data, UInt16 StartCycle, UInt16 NumberOfCycles, int NumberOfSamplesInCycle = 16)
        {
            if (Data == null)
            {
                throw new System.ArgumentNullException("Data is null");
            }
            if (StartCycle <= 0)
            {
                throw new System.ArgumentOutOfRangeException("StartCycle must be greater than 0");
            }
            if (NumberOfCycles <= 0)
            {
                throw new System.ArgumentOutOfRangeException("CycNum must be greater than 0");
            }
            // i is the number of value words after each count in Data. With the default of 16
            // samples per cycle it is 1, so entries are [count, value] pairs; with 32 they are
            // [count, v1, v2].
            int i = NumberOfSamplesInCycle/16, j = 0;
            int CurrentCycle = Data[j];
            bool found = false;
            while (!found)
            {
                if (CurrentCycle >= StartCycle)
                {
                    found = true;
                    //j points to the first cycle
                }
                else
                {
                    // Step to the next entry's count. A StartCycle beyond the sum of all counts
                    // moves j past the end of Data and throws IndexOutOfRangeException.
                    j = j + 1 + i;
                    CurrentCycle += Data[j];
                }
            }
            // Cycles left in the found entry from StartCycle on. Example: Data [3,A,2,B,4,C] with
            // StartCycle 4 gives totals 3 then 5, so j = 2 and cycleIndex = 5 - 4 + 1 = 2.
            UInt16 cycleIndex = (UInt16)(CurrentCycle - StartCycle + 1);
            List<UInt16> auxList = new List<UInt16>();
            while (NumberOfCycles != 0)
            {
                // Continuing the example with NumberOfCycles 4: entry B is copied with count 2,
                // leaving 2 cycles. Entry C's count of 4 is then trimmed to 2, giving [2,B,2,C].
                if (NumberOfCycles > cycleIndex)
                {
                    auxList.Add(cycleIndex);

                    for (int l = 1; l <= i; l++)
                    {
                        auxList.Add(Data[j + l]);
                    }
                    NumberOfCycles -= cycleIndex;
                    // Stop at the last entry even if more cycles are still wanted.
                    if (j == Data.Length - (1 + i))
                    {
                        break;
                    }
                    j = j + 1 + i;
                    cycleIndex = Data[j];
                }
                else
                {
                    auxList.Add(NumberOfCycles);
                    for (int k = 1; k <= i; k++)
                    {
                        auxList.Add(Data[j + k]);
                    }
                    break;
                }
            }

            return auxList.ToArray();
        }

        /// <summary>
        /// Same selection with counts and values in parallel arrays: Cycles[j] is how many cycles
        /// Data[j] covers. The outputs hold the trimmed counts and their matching values.
        /// </summary>
        public static void SubArray2Record(double[] Data, UInt16[] Cycles, out double[] OutData, out UInt16[] OutCycles, int StartCycle, int NumberOfCycles)
        {
            if (Data == null)
            {
                throw new System.ArgumentNullException("Data is null");
            }
            if (StartCycle <= 0)
            {
                throw new System.ArgumentOutOfRangeException("StartCycle must be greater than 0");
            }
            if (NumberOfCycles <= 0)
            {
                throw new System.ArgumentOutOfRangeException("CycNum must be greater than 0");
            }
            int j = 0;
            int CurrentCycle = Cycles[j];
            bool found = false;
            while (!found)
            {
                if (CurrentCycle >= StartCycle)
                {
                    found = true;
                    //j points to the first cycle
                }
                else
                {
                    j++;
                    CurrentCycle += Cycles[j];
                }
            }
            UInt16 cycleIndex = (UInt16)(CurrentCycle - StartCycle + 1);
            List<double> auxList = new List<double>();
            List<UInt16> cyclesAuxList = new List<UInt16>();
            while (NumberOfCycles != 0)
            {
                if (NumberOfCycles > cycleIndex)
                {
                    cyclesAuxList.Add(cycleIndex);
                    auxList.Add(Data[j]);
                    NumberOfCycles -= cycleIndex;
                    // The end is detected from Data.Length, so Data and Cycles are expected to
                    // have the same length.
                    if (j == Data.Length - 1)
                    {
                        break;
                    }
                    j++;
                    cycleIndex = Cycles[j];
                }
                else
                {

                    cyclesAuxList.Add((UInt16)NumberOfCycles);
                    auxList.Add(Data[j]);
                    break;
                }
            }

            OutData = auxList.ToArray();
            OutCycles = cyclesAuxList.ToArray();
        }

        /// <summary>
        /// Same walk over entries of exactly three words, [count, a, b], using a fixed stride of 3.
        /// </summary>
        public static UInt16[] SubArrayPack3(UInt16[] Data, UInt16 StartCyc, UInt16 CycNum)
        {
            int i = 0;
            int CurrentCycle = Data[i];
            bool found = false;
            while (!found)
            {
                if (CurrentCycle >= StartCyc)
                {
                    found = true;
                    //i points to the first needed cycle
                }
                else
                {
                    i = i + 3;
                    CurrentCycle += Data[i];
                }
            }
            UInt16 CycIndex = (UInt16)(CurrentCycle - StartCyc + 1);
            List<UInt16> auxList = new List<UInt16>();
            while (CycNum != 0)
            {
                if (CycNum > CycIndex)
                {
                    auxList.Add(CycIndex);
                    auxList.Add(Data[i + 1]);
                    auxList.Add(Data[i + 2]);
                    CycNum -= CycIndex;
                    // At the last entry, CycNum is set to 0 to end the loop. The read of Data[i]
                    // that follows reloads that entry's count, and the value is not used.
                    if (i != Data.Length - 3)
                    { i = i + 3; }
                    else
                    { CycNum = 0; }
                    CycIndex = Data[i];
                }
                else
                {
                    auxList.Add(CycNum);
                    auxList.Add(Data[i + 1]);
                    auxList.Add(Data[i + 2]);
                    CycNum = 0;
                }
            }

            return auxList.ToArray();
        }
    }
}
