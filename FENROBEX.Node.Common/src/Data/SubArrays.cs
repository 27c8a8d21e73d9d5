using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// Cuts a run of cycles out of run-length arrays in which each group begins with a repeat count
    /// giving how many consecutive cycles share that group's values.
    /// </summary>
    class SubArrays
    {

        /// <summary>
        /// Extracts an Array and Responses the Real Array. This Routins assumes that it the Array is in the format of Repeat, N, M
        /// Where Repeat is cycle repeat, N Nth cycle to select and M is the number of cycles to select.
        /// </summary>
        /// <param name="Data">The Celsius Ushort Array, Must not be null</param>
        /// <param name="StartCycle">The Cycle to start the search on, must be great than or equal to 1</param>
        /// <param name="NumberOfCycles">The Number of Cycles to extract, Must be great than or equal to 1</param>
        /// <returns></returns>
        public static ushort[] SubArrayPack2(ushort[] Data, ushort StartCycle, ushort NumberOfCycles)
        {
            if (Data == null)
            {
                throw new ArgumentNullException("Data is null");
            }

            // ushort cannot be negative, so this only rejects zero; cycle numbering starts at 1.
            if (StartCycle <= 0)
            {
                throw new ArgumentOutOfRangeException("StartCycle must be greater than 0");
            }

            if (NumberOfCycles <= 0)
            {
                throw new ArgumentOutOfRangeException("CycNum must be greater than 0");
            }

            // We will start at Array Index 0
            int ArrayIndex = 0;
            // The Sum of all Cycles in the Celsius Array
            int TotalCycles = Data[ArrayIndex];
            // Flag showing if we have filled the TotalCycles with the Cycles as the Start
            bool FoundStart = false;

            // Work through until we find the Cycles which represents the Start
            while (!FoundStart)
            {
                // Cycles are numbered from 1, so the group that contains StartCycle is the first
                // one whose running total reaches it. Example: pairs (3,a),(4,b) with StartCycle 5
                // give a total of 3, then 7, so the start is in group b.
                if (TotalCycles >= StartCycle)
                {
                    // We have just added on a repeat which has caused the Total Cycles to become more or equal to the StartCycle
                    // Which means we are at a Start for sure
                    FoundStart = true;
                }
                else
                {
                    // We need to add on that repeat cycle to the whlole lot
                    ArrayIndex += 2;
                    // Runs past the end of Data and throws IndexOutOfRangeException if StartCycle
                    // is beyond the sum of all repeats.
                    TotalCycles += Data[ArrayIndex];
                }
            }

            // Calculate the Cycle Count
            ushort CycleCount = (ushort)(TotalCycles - StartCycle + 1);
            // Store the result cycles in a List, we dont know what length it would be
            List<ushort> R = new List<ushort>();


            // What we have to do now is just loop around groupping them up until we the Number of Cycles
            // field is equal to 0, meaning we have got all our cycles
            while (NumberOfCycles != 0)
            {

                // We need to set the Cycle Count, If the Cycle Count is greater than CycCount then we need to split it up
                if (NumberOfCycles > CycleCount)
                {
                    // The output keeps the same (repeat, value) pair layout, with the repeat
                    // trimmed to the part actually taken.
                    R.Add(CycleCount);
                    R.Add(Data[ArrayIndex + 1]);
                    NumberOfCycles -= CycleCount;
                    // When the last pair is used up, the output stops short, so it can hold fewer
                    // cycles than were asked for.
                    if (ArrayIndex == Data.Length - 2)
                    {
                        // We have now reached the end
                        break;
                    }

                    // We need to go to the next Grouping
                    ArrayIndex += 2;
                    CycleCount = Data[ArrayIndex];
                }
                else
                {
                    // We have now reached a whole Cycle group
                    R.Add(NumberOfCycles);
                    // The final group is trimmed to the cycles still needed, so the repeats in the
                    // output add up to NumberOfCycles when the data is long enough.
                    R.Add(Data[ArrayIndex + 1]);
                    break;
                }
            }

            return R.ToArray();
        }



        /// <summary>
        /// Extracts an Array and Responses the Real Array. This Routins assumes that it the Array is in the format of Repeat, N, M
        /// Where Repeat is cycle repeat, N Nth cycle to select and M is the number of cycles to select.
        /// </summary>
        /// <param name="Data">The Celsius Ushort Array, Must not be null</param>
        /// <param name="Cycles">The Cycles Celsius Array, Must not be null</param>
        /// <param name="OutData">The Output Data array, contains the data values extracted from the array</param>
        /// <param name="OutCycles">The Output Cycles Array, contains the cycle values Extracted from the cycle array</param>
        /// <param name="StartCycle">The Cycle to start the search on, must be great than or equal to 1</param>
        /// <param name="NumberOfCycles">The Number of Cycles to extract, Must be great than or equal to 1</param>
        /// <returns></returns>
        public static void SubArray2Record(double[] Data, ushort[] Cycles, out double[] OutData, out ushort[] OutCycles, int StartCycle, int NumberOfCycles)
        {
            // Cycles is not checked, so a null Cycles fails with NullReferenceException when first
            // read.
            if (Data == null)
            {
                throw new ArgumentNullException("Data is null");
            }


            if (StartCycle <= 0)
            {
                throw new ArgumentOutOfRangeException("StartCycle must be greater than 0");
            }

            if (NumberOfCycles <= 0)
            {
                throw new ArgumentOutOfRangeException("CycNum must be greater than 0");
            }

            // We will start at Array Index 0
            int ArrayIndex = 0;
            // The Sum of all Cycles in the Celsius Array
            int TotalCycles = Cycles[ArrayIndex];
            // Flag showing if we have filled the TotalCycles with the Cycles as the Start
            bool FoundStart = false;

            // Work through until we find the Cycles which represents the Start
            while (!FoundStart)
            {
                if (TotalCycles >= StartCycle)
                {
                    // We have just added on a repeat which has caused the Total Cycles to become more or equal to the StartCycle
                    // Which means we are at a Start for sure
                    FoundStart = true;
                }
                else
                {
                    // We need to add on that repeat cycle to the whlole lot
                    ArrayIndex++;
                    // Data and Cycles are parallel, so one index steps through both. A StartCycle
                    // beyond the sum of Cycles throws IndexOutOfRangeException.
                    TotalCycles += Cycles[ArrayIndex];
                }
            }

            // Calculate the Cycle Count
            ushort CycleCount = (ushort)(TotalCycles - StartCycle + 1);
            // Store the result cycles in a List, we dont know what length it would be
            List<double> R = new List<double>();
            List<ushort> RC = new List<ushort>();


            // What we have to do now is just loop around groupping them up until we the Number of Cycles
            // field is equal to 0, meaning we have got all our cycles
            while (NumberOfCycles != 0)
            {

                // We need to set the Cycle Count, If the Cycle Count is greater than CycCount then we need to split it up
                if (NumberOfCycles > CycleCount)
                {
                    RC.Add(CycleCount);
                    R.Add(Data[ArrayIndex]);
                    NumberOfCycles -= CycleCount;
                    // The end is tested against Data.Length, so Cycles must be at least as long as
                    // Data.
                    if (ArrayIndex == Data.Length - 1)
                    {
                        // We have now reached the end
                        break;
                    }

                    // We need to go to the next Grouping
                    ArrayIndex++;
                    CycleCount = Cycles[ArrayIndex];
                }
                else
                {
                    // We have now reached a whole Cycle group
                    RC.Add((ushort)NumberOfCycles);
                    R.Add(Data[ArrayIndex]);
                    break;
                }
            }

            OutData = R.ToArray();
            OutCycles = RC.ToArray();
        }


        /// <summary>
        /// Extracts an Array and Responses the Real Array. This Routins assumes that it the Array is in the format of Repeat, N, M
        /// Where Repeat is cycle repeat, N Nth cycle to select and M is the number of cycles to select.
        /// </summary>
        /// <param name="Data">An array, N, M, R. Maybe also 0, 1, 2, 450000, 1, 0, 0, 0, 0, 0 with a parameter size of 3</param>
        /// <param name="StartCyc">The start cycle to extract from the array, must be &lt; TS0 and greater than 0</param>
        /// <param name="CycNum">The total number of cycles to extract from the array.</param>
        /// <returns></returns>
        public static ushort[] SubArrayPack3(ushort[] Data, ushort StartCyc, ushort CycNum)
        {
            // We will start at Array Index 0
            int i = 0;
            // The Sum of all Cycles in the Celsius Array
            int TotalCycles = Data[i];
            // Flag showing if we have filled the TotalCycles with the Cycles as the Start
            bool FoundStart = false;

            // Work through until we find the Cycles which represents the Start
            while (!FoundStart)
            {
                if (TotalCycles >= StartCyc)
                {
                    // We have just added on a repeat which has caused the Total Cycles to become more or equal to the StartCycle
                    // Which means we are at a Start for sure
                    FoundStart = true;
                }
                else
                {
                    // We need to add on that repeat cycle to the whlole lot
                    i += 3;
                    // Throws IndexOutOfRangeException if StartCyc is beyond the sum of all
                    // repeats.
                    TotalCycles += Data[i];
                }
            }

            // Calculate the Cycle Count
            ushort CycleCount = (ushort)(TotalCycles - StartCyc + 1);
            // Store the result cycles in a List, we dont know what length it would be
            List<ushort> R = new List<ushort>();

            // What we have to do now is just loop around groupping them up until we the Number of Cycles
            // field is equal to 0, meaning we have got all our cycles
            while (CycNum != 0)
            {
                // We need to set the Cycle Count, If the Cycle Count is greater than CycCount then we need to split it up
                if (CycNum > CycleCount)
                {
                    R.Add(CycleCount);
                    R.Add(Data[i + 1]);
                    R.Add(Data[i + 2]);
                    CycNum -= CycleCount;
                    // At the last group the loop ends by zeroing CycNum, and Data[i] is read again
                    // harmlessly because i is unchanged.
                    if ((i  )!= Data.Length - 3)
                    {
                        i += 3;
                    }
                    else
                    {
                        CycNum = 0;
                    }

                    CycleCount = Data[i];
                }
                else
                {
                    R.Add(CycNum);
                    R.Add(Data[i + 1]);
                    R.Add(Data[i + 2]);
                    CycNum = 0;
                }
            }

            return R.ToArray();
        }
    }
}
