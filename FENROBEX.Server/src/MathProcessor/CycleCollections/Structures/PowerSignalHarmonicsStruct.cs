/*
 * Pairs the harmonics of a voltage signal and a current signal. HarmonicList is the ascending set
 * of harmonic numbers both share, and the two Active lists give, for each entry, its position in
 * the voltage and the current source list. Each constructor takes the same steps for a different
 * input type: intersect, map positions with forward-only scans, then mark the DC entry, the
 * fundamental and the first higher harmonic, using -1 when absent. The 400 Hz path keeps only
 * indexes divisible by 8 and divides them by 8, and Equals compares the three arrays as sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.MathProcessor;

namespace FENROBEX.Server.MathProcessor.CycleCollections.Structures
{
    public class PowerSignalHarmonicsStruct : IEquatable<PowerSignalHarmonicsStruct>
    {
        public int[] HarmonicList;
        /// <summary>
        /// Position of HarmonicList[k] in the voltage input's list; in the 400 Hz path the position
        /// counts only entries divisible by 8.
        /// </summary>
        public int[] ActiveHarmonicListVoltage;
        public int[] ActiveHarmonicListCurrent;
        public int IndexOfDC;
        /// <summary>
        /// Position in HarmonicList of harmonic 1, or -1.
        /// </summary>
        public int IndexOfFirstHarmonic;
        /// <summary>
        /// Position of the first entry that is neither 0 nor 1, or -1; the scan stops there.
        /// </summary>
        public int IndexOfFirstHarmonicGreaterThanOne;

        /// <summary>
        /// Example: voltage [0,1,3,5] and current [1,2,3] give HarmonicList [1,3],
        /// ActiveHarmonicListVoltage [1,2], ActiveHarmonicListCurrent [0,2], IndexOfDC -1,
        /// IndexOfFirstHarmonic 0 and IndexOfFirstHarmonicGreaterThanOne 1.
        /// </summary>
        public PowerSignalHarmonicsStruct(PhysicalData voltageSignal, PhysicalData currentSignal)
        {
            IndexOfDC = -1;
            IndexOfFirstHarmonic = -1;
            IndexOfFirstHarmonicGreaterThanOne = -1;

            HarmonicList = IntersectList(voltageSignal.HarmonicList, currentSignal.HarmonicList);
            int n = HarmonicList.Length;

            ActiveHarmonicListVoltage = new int[HarmonicList.Length];
            ActiveHarmonicListCurrent = new int[HarmonicList.Length];
            int i = 0, j = 0;
            // The cursors i and j only move forward, so the scan relies on the source lists being
            // in ascending order like HarmonicList; after a match each cursor steps past it.
            for (int k = 0; k < n; k++)
            {
                if (i < voltageSignal.HarmonicList.Length)
                {
                    while (HarmonicList[k] != voltageSignal.HarmonicList[i])
                        i++;
                }
                ActiveHarmonicListVoltage[k] = i;
                i++;
                if (j < currentSignal.HarmonicList.Length)
                {
                    while (HarmonicList[k] != currentSignal.HarmonicList[j])
                        j++;
                }
                ActiveHarmonicListCurrent[k] = j;
                j++;
            }
            // Because HarmonicList is sorted, DC can only sit at position 0; an empty list keeps
            // -1.
            if (HarmonicList.Length > 0)
            {
                if (HarmonicList[0] == 0)
                    IndexOfDC = 0;
                else
                    IndexOfDC = -1;
            }

            int l = 0;
            bool flag = false;
            // Stops at the first entry that is neither 0 nor 1; with ascending non-negative
            // harmonics any 1 lies before it and is already recorded.
            while ((l < n) && !flag)
            {
                if (HarmonicList[l] == 1)
                    IndexOfFirstHarmonic = l;

                if (HarmonicList[l] != 0 && HarmonicList[l] != 1 && IndexOfFirstHarmonicGreaterThanOne == -1)
                {
                    IndexOfFirstHarmonicGreaterThanOne = l;
                    flag = true;
                }

                l++;
            }

        }

        /// <summary>
        /// Works on UnionHarmonicIndex lists. With is400HZ an index i stands for harmonic i/8, and
        /// only multiples of 8 are kept.
        /// </summary>
        public PowerSignalHarmonicsStruct(VirtualChannelHarmonicsStruct voltageSignal, VirtualChannelHarmonicsStruct currentSignal, bool is400HZ)
        {
            IndexOfDC = -1;
            IndexOfFirstHarmonic = -1;
            IndexOfFirstHarmonicGreaterThanOne = -1;

            int[] list = IntersectList(voltageSignal.UnionHarmonicIndex, currentSignal.UnionHarmonicIndex);


            if (is400HZ)
            {
                List<int> res = new List<int>(); 
                 foreach(int index in list) 
                 {

                     // Example: common indexes [0,4,8,16] become harmonics [0,1,2].
                     if (index % 8 == 0)
                         res.Add(index / 8);
                 }
                 HarmonicList = res.ToArray();
            }
            else
            HarmonicList = list;
       
            int n = HarmonicList.Length;

            ActiveHarmonicListVoltage = new int[HarmonicList.Length];
            ActiveHarmonicListCurrent = new int[HarmonicList.Length];
            int voltageIndex = 0, currentIndex = 0;

            if (is400HZ)
            {
                int i = 0, j = 0;
                for (int k = 0; k < n; k++)
                {
                    if (i < voltageSignal.UnionHarmonicIndex.Length)
                    {

                        // The voltage cursor skips unmatched entries, but voltageIndex grows only
                        // for skipped multiples of 8, so the stored value is a position among kept
                        // entries. Example: voltage [0,4,8,12,16] against harmonics [0,1,2] stores
                        // 0, 1 and 2.
                        while ((HarmonicList[k] * 8) != voltageSignal.UnionHarmonicIndex[i])
                        {
                            if (voltageSignal.UnionHarmonicIndex[i] % 8 == 0)
                                voltageIndex++;
                            i++;

                        }

                    }
                    ActiveHarmonicListVoltage[k] = voltageIndex;
                    i++;
                    voltageIndex++;

                    if (currentIndex < currentSignal.UnionHarmonicIndex.Length)
                    {
                      
                        while ((HarmonicList[k] * 8) != currentSignal.UnionHarmonicIndex[j])
                        {
                            if (currentSignal.UnionHarmonicIndex[j] % 8 == 0)
                                currentIndex++;
                            j++;
                        }
                    }
                    ActiveHarmonicListCurrent[k] = currentIndex;
                    j++;
                    currentIndex++;

                 
                }
            }
            else
            {
 
                // Without is400HZ the mapping is the same forward scan as in the first
                // constructor, with voltageIndex and currentIndex as the cursors.
                for (int k = 0; k < n; k++)
                {
                    if (voltageIndex < voltageSignal.UnionHarmonicIndex.Length)
                    {
                        while (HarmonicList[k] != voltageSignal.UnionHarmonicIndex[voltageIndex])
                            voltageIndex++;
                    }
                    ActiveHarmonicListVoltage[k] = voltageIndex;
                    voltageIndex++;
                    if (currentIndex < currentSignal.UnionHarmonicIndex.Length)
                    {
                        while (HarmonicList[k] != currentSignal.UnionHarmonicIndex[currentIndex])
                            currentIndex++;
                    }
                    ActiveHarmonicListCurrent[k] = currentIndex;
                    currentIndex++;
                }
               
            }
            if (HarmonicList.Length > 0)
            {
                if (HarmonicList[0] == 0)
                    IndexOfDC = 0;
                else
                    IndexOfDC = -1;
            }

            int l = 0;
            bool flag = false;
            while ((l < n) && !flag)
            {
                if (HarmonicList[l] == 1)
                    IndexOfFirstHarmonic = l;

                if (HarmonicList[l] != 0 && HarmonicList[l] != 1 && IndexOfFirstHarmonicGreaterThanOne == -1)
                {
                    IndexOfFirstHarmonicGreaterThanOne = l;
                    flag = true;
                }

                l++;
            }

        }

        /// <summary>
        /// Same steps as the first constructor, applied to the HarmonicIndex arrays of two cycle
        /// objects.
        /// </summary>
        public PowerSignalHarmonicsStruct(SignalCycleData voltageSignal, SignalCycleData currentSignal)
        {
            IndexOfDC = -1;
            IndexOfFirstHarmonic = -1;
            IndexOfFirstHarmonicGreaterThanOne = -1;

            HarmonicList = IntersectList(voltageSignal.HarmonicIndex, currentSignal.HarmonicIndex);
            int n = HarmonicList.Length;

            ActiveHarmonicListVoltage = new int[HarmonicList.Length];
            ActiveHarmonicListCurrent = new int[HarmonicList.Length];
            int i = 0, j = 0;
            for (int k = 0; k < n; k++)
            {
                if (i < voltageSignal.HarmonicIndex.Length)
                {
                    while (HarmonicList[k] != voltageSignal.HarmonicIndex[i])
                        i++;
                }
                ActiveHarmonicListVoltage[k] = i;
                i++;
                if (j < currentSignal.HarmonicIndex.Length)
                {
                    while (HarmonicList[k] != currentSignal.HarmonicIndex[j])
                        j++;
                }
                ActiveHarmonicListCurrent[k] = j;
                j++;
            }
            if (HarmonicList.Length > 0)
            {
                if (HarmonicList[0] == 0)
                    IndexOfDC = 0;
                else
                    IndexOfDC = -1;
            }

            int l = 0;
            bool flag = false;
            while ((l < n) && !flag)
            {
                if (HarmonicList[l] == 1)
                    IndexOfFirstHarmonic = l;

                if (HarmonicList[l] != 0 && HarmonicList[l] != 1 && IndexOfFirstHarmonicGreaterThanOne == -1)
                {
                    IndexOfFirstHarmonicGreaterThanOne = l;
                    flag = true;
                }

                l++;
            }

        }

        /// <summary>
        /// Intersect yields each common value once, so duplicates collapse; the result is sorted
        /// ascending and is empty when either input is empty.
        /// </summary>
        private int[] IntersectList(int[] list1, int[] list2)
        {

            List<int> set1 = new List<int>(list1);
            List<int> set2 = new List<int>(list2);

            List<int> list = set1.Intersect(set2).ToList();
            list.Sort();
            return list.ToArray();
        }

        /// <summary>
        /// Each array pair is compared as a set: equal intersection and union counts mean the same
        /// distinct values, so order and repeats are ignored, e.g. [2,1,1] equals [1,2]. A null
        /// argument returns false.
        /// </summary>
        public bool Equals(PowerSignalHarmonicsStruct other)
        {

            if (other == null)
                return false;


            if (ActiveHarmonicListVoltage.Intersect(other.ActiveHarmonicListVoltage).Count() == ActiveHarmonicListVoltage.Union(other.ActiveHarmonicListVoltage).Count()
                 && ActiveHarmonicListCurrent.Intersect(other.ActiveHarmonicListCurrent).Count() == ActiveHarmonicListCurrent.Union(other.ActiveHarmonicListCurrent).Count()
                   && HarmonicList.Intersect(other.HarmonicList).Count() == HarmonicList.Union(other.HarmonicList).Count())
                return true;
            else
                return false;


        }
    }
}
