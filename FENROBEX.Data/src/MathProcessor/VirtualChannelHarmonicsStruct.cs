/*
 * Merges the harmonic-number lists of one to four channels into a sorted, duplicate-free union.
 * For each channel it builds a map from the position of a harmonic in that channel's list to its
 * position in the union, and it keeps the per-channel factors. Every constructor follows the same
 * order: build the union with UnionList, then index it in a dictionary from harmonic number to
 * union position, then fill each channel's map with InitHarmonicsIndexesMap. The one-channel
 * constructors take the given list as the union unchanged, with no sorting or duplicate removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.MathProcessor
{
    public class VirtualChannelHarmonicsStruct
    {
        public Int32[] IntersectHarmonicList { get; private set; }
        public Int32[] Channel1IntersectHarmonicList { get; private set; }
        public Int32[] Channel2IntersectHarmonicList { get; private set; }
        public Int32[] Channel3IntersectHarmonicList { get; private set; }

        //Канали 12
        public Int32[] IntersectHarmonicListChannel12 { get; private set; }
        public Int32[] Channel1IntersectHarmonicListChannel12 { get; private set; }
        public Int32[] Channel2IntersectHarmonicListChannel12 { get; private set; }


        //Канали 23
        public Int32[] IntersectHarmonicListChannel23 { get; private set; }
        public Int32[] Channel2IntersectHarmonicListChannel23 { get; private set; }
        public Int32[] Channel3IntersectHarmonicListChannel23 { get; private set; }


        //Канали 31
        public Int32[] IntersectHarmonicListChannel31 { get; private set; }
        public Int32[] Channel3IntersectHarmonicListChannel31 { get; private set; }
        public Int32[] Channel1IntersectHarmonicListChannel31 { get; private set; }



        public Int32[] Channel1_ActiveHarmonicList { get; private set; }
        public Int32[] Channel2_ActiveHarmonicList { get; private set; }
        public Int32[] Channel3_ActiveHarmonicList { get; private set; }
        public Int32[] Channel4_ActiveHarmonicList { get; private set; }

        public Int32[] Channel1_ActiveHarmonicListPlace { get; private set; }
        public Int32[] Channel2_ActiveHarmonicListPlace { get; private set; }
        public Int32[] Channel3_ActiveHarmonicListPlace { get; private set; }


        /// <summary>
        /// For the multi-channel constructors this holds ascending distinct harmonic numbers. The
        /// UnionIndexMap_ChannelN arrays below hold positions into it, not harmonic numbers. With
        /// the example from the constructor comment, Channel2 (1,5,7) maps to [0,2,3] in the union
        /// 1,3,5,7.
        /// </summary>
        public Int32[] UnionHarmonicIndex { get; private set; }
        //Мапа індексів між каналами
        public Int32[] UnionIndexMap_Channel1 { get; private set; }
        public Int32[] UnionIndexMap_Channel2 { get; private set; }
        public Int32[] UnionIndexMap_Channel3 { get; private set; }
        public Int32[] UnionIndexMap_Channel4 { get; private set; }


        /// <summary>
        /// The constructors store the factors as given and do not apply them to any harmonic data.
        /// Factors for channels that a constructor does not take stay 0.
        /// </summary>
        public Double Factor_Channel1 { get; private set; }
        public Double Factor_Channel2 { get; private set; }
        public Double Factor_Channel3 { get; private set; }
        public Double Factor_Channel4 { get; private set; }

        //Об'єднанний список гармонік з усіх каналів
        //Мапа Канал->Об'єднаний список
        //Наприклад в Channel1 присутні гармоніки 1,3,5, в Channel2 1,5,7, в Channel3 1,3,7
        //UnionList 1,3,5,7
        //Channel1->Union 1->1,3->3,5->5
        //Channel2->Union 1->1,5->5,7->7
        //Channel3->Union 1->1,3->3,7->7
        public VirtualChannelHarmonicsStruct(PhysicalData channel1, PhysicalData channel2, PhysicalData channel3, PhysicalData channel4, Double factor_Channel1, Double factor_Channel2, Double factor_Channel3, Double factor_Channel4)
        {
            // Four-channel form. Channel3 (1,3,7) against the union 1,3,5,7 gives the map [0,1,3].
            Factor_Channel1 = factor_Channel1;
            Factor_Channel2 = factor_Channel2;
            Factor_Channel3 = factor_Channel3;
            Factor_Channel4 = factor_Channel4;

            // Each map has one entry per harmonic in that channel's own list and is filled only
            // after the dictionary below is complete.
            UnionIndexMap_Channel1 = new Int32[channel1.HarmonicList.Length];
            UnionIndexMap_Channel2 = new Int32[channel2.HarmonicList.Length];
            UnionIndexMap_Channel3 = new Int32[channel3.HarmonicList.Length];
            UnionIndexMap_Channel4 = new Int32[channel4.HarmonicList.Length];

            // Each UnionList call removes duplicates and sorts again, so merging two lists at a
            // time gives the same union whatever the channel order.
            UnionHarmonicIndex = UnionList(channel1.HarmonicList, channel2.HarmonicList);
            UnionHarmonicIndex = UnionList(UnionHarmonicIndex, channel3.HarmonicList);
            UnionHarmonicIndex = UnionList(UnionHarmonicIndex, channel4.HarmonicList);

            var harmonicsIndex = new Dictionary<Int32, Int32>();

            // The union has no repeats here, so each harmonic number becomes a key exactly once
            // and points at its sorted position.
            for (var i = 0; i < UnionHarmonicIndex.Length; i++)
            {
                var harmonicNum = UnionHarmonicIndex[i];
                harmonicsIndex[harmonicNum] = i;
            }

            // Every harmonic of a channel is in the union, so no lookup misses at this point.
            InitHarmonicsIndexesMap(channel1.HarmonicList, harmonicsIndex, UnionIndexMap_Channel1);
            InitHarmonicsIndexesMap(channel2.HarmonicList, harmonicsIndex, UnionIndexMap_Channel2);
            InitHarmonicsIndexesMap(channel3.HarmonicList, harmonicsIndex, UnionIndexMap_Channel3);
            InitHarmonicsIndexesMap(channel4.HarmonicList, harmonicsIndex, UnionIndexMap_Channel4);
        }

        /// <summary>
        /// Same steps as the four-channel form without channel4. UnionIndexMap_Channel4 stays null
        /// and Factor_Channel4 stays 0.
        /// </summary>
        public VirtualChannelHarmonicsStruct(PhysicalData channel1, PhysicalData channel2, PhysicalData channel3, Double factor_Channel1, Double factor_Channel2, Double factor_Channel3)
        {
            Factor_Channel1 = factor_Channel1;
            Factor_Channel2 = factor_Channel2;
            Factor_Channel3 = factor_Channel3;

            UnionIndexMap_Channel1 = new Int32[channel1.HarmonicList.Length];
            UnionIndexMap_Channel2 = new Int32[channel2.HarmonicList.Length];
            UnionIndexMap_Channel3 = new Int32[channel3.HarmonicList.Length];

            UnionHarmonicIndex = UnionList(channel1.HarmonicList, channel2.HarmonicList);
            UnionHarmonicIndex = UnionList(UnionHarmonicIndex, channel3.HarmonicList);

            var harmonicsIndex = new Dictionary<Int32, Int32>();

            for (var i = 0; i < UnionHarmonicIndex.Length; i++)
            {
                var harmonicNum = UnionHarmonicIndex[i];
                harmonicsIndex[harmonicNum] = i;
            }

            InitHarmonicsIndexesMap(channel1.HarmonicList, harmonicsIndex, UnionIndexMap_Channel1);
            InitHarmonicsIndexesMap(channel2.HarmonicList, harmonicsIndex, UnionIndexMap_Channel2);
            InitHarmonicsIndexesMap(channel3.HarmonicList, harmonicsIndex, UnionIndexMap_Channel3);
        }

        /// <summary>
        /// Two-channel form. Here the maps are allocated after the dictionary is built, which is
        /// harmless because the fill comes last.
        /// </summary>
        public VirtualChannelHarmonicsStruct(PhysicalData channel1, PhysicalData channel2, Double factor_Channel1, Double factor_Channel2)
        {
            Factor_Channel1 = factor_Channel1;
            Factor_Channel2 = factor_Channel2;

            UnionHarmonicIndex = UnionList(channel1.HarmonicList, channel2.HarmonicList);

            var harmonicsIndex = new Dictionary<Int32, Int32>();

            for (int i = 0; i < UnionHarmonicIndex.Length; i++)
            {
                Int32 harmonicNum = UnionHarmonicIndex[i];
                harmonicsIndex[harmonicNum] = i;
            }

            UnionIndexMap_Channel1 = new Int32[channel1.HarmonicList.Length];
            UnionIndexMap_Channel2 = new Int32[channel2.HarmonicList.Length];

            InitHarmonicsIndexesMap(channel1.HarmonicList, harmonicsIndex, UnionIndexMap_Channel1);
            InitHarmonicsIndexesMap(channel2.HarmonicList, harmonicsIndex, UnionIndexMap_Channel2);
        }

        /// <summary>
        /// One channel: the union is the channel's own list, taken as it is.
        /// </summary>
        public VirtualChannelHarmonicsStruct(PhysicalData channel1, Double factor_Channel1)
        {
            Factor_Channel1 = factor_Channel1;

            // This is the same array object as channel1.HarmonicList, so its order and any
            // duplicates carry through. For 3,5,3 the dictionary ends as {3→2, 5→1}, because a
            // later write overwrites the earlier one, and the map becomes [2,1,2].
            UnionHarmonicIndex = channel1.HarmonicList;
            Dictionary<Int32, Int32> harmonicsIndex = new Dictionary<Int32, Int32>();

            for (var i = 0; i < UnionHarmonicIndex.Length; i++)
            {
                var harmonicNum = UnionHarmonicIndex[i];
                harmonicsIndex[harmonicNum] = i;
            }

            UnionIndexMap_Channel1 = new Int32[channel1.HarmonicList.Length];


            InitHarmonicsIndexesMap(channel1.HarmonicList, harmonicsIndex, UnionIndexMap_Channel1);
        }

        /// <summary>
        /// Same as the one-channel PhysicalData form, but it starts from a bare harmonic array. The
        /// union refers to that same array.
        /// </summary>
        public VirtualChannelHarmonicsStruct(Int32[] harmonicList, Double factor_Channel1)
        {
            Factor_Channel1 = factor_Channel1;

            UnionHarmonicIndex = harmonicList;
            var harmonicsIndex = new Dictionary<Int32, Int32>();

            for (var i = 0; i < UnionHarmonicIndex.Length; i++)
            {
                var harmonicNum = UnionHarmonicIndex[i];
                harmonicsIndex[harmonicNum] = i;
            }

            UnionIndexMap_Channel1 = new Int32[harmonicList.Length];


            InitHarmonicsIndexesMap(harmonicList, harmonicsIndex, UnionIndexMap_Channel1);
        }

        /// <summary>
        /// Writes into the array the caller passes, which must be at least as long as
        /// harmonicsList. A harmonic number that is missing from the dictionary makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private void InitHarmonicsIndexesMap(Int32[] harmonicsList, Dictionary<Int32, Int32> harmonicNumToIndexInUnionHarmonics,
            Int32[] harmonicChannelIndex)
        {
            for (var i = 0; i < harmonicsList.Length; i++)
            {
                var harmonicNum = harmonicsList[i];
                harmonicChannelIndex[i] = harmonicNumToIndexInUnionHarmonics[harmonicNum];
            }
        }

        /// <summary>
        /// The HashSet drops duplicates and the sort makes the order ascending. For example {5,1}
        /// and {3,1} give [1,3,5], and two empty lists give an empty array.
        /// </summary>
        private static Int32[] UnionList(Int32[] list1, Int32[] list2)
        {
            var hashSet = new HashSet<Int32>();
            hashSet.UnionWith(list1);
            hashSet.UnionWith(list2);

            var union = hashSet.ToList();
            union.Sort();
            return union.ToArray();
        }

        /// <summary>
        /// Enumerable.Intersect yields each value found in both lists once, and the result is then
        /// sorted. For example {3,1,3} and {3,5,1} give [1,3].
        /// </summary>
        private Int32[] IntersectList(Int32[] list1, Int32[] list2)
        {
            var List1 = new List<Int32>(list1);
            var List2 = new List<Int32>(list2);
            var iList = List1.Intersect(List2).ToList();

            iList.Sort();
            return iList.ToArray();
        }

        /// <summary>
        /// The code keeps only the elements of list1 that do not appear in list2, and it keeps
        /// duplicates among them before sorting. For example {5,3,1,5} with {3} gives [1,5,5].
        /// List.Contains scans list2 for every element, so the cost grows with the product of the
        /// two lengths.
        /// </summary>
        private Int32[] RemoveAllDifferentFromFirstList(Int32[] list1, Int32[] list2)
        {
            var List1 = new List<Int32>(list1);
            var List2 = new List<Int32>(list2);
            List1.RemoveAll(p => List2.Contains(p));

            List1.Sort();
            return List1.ToArray();
        }


    }
}
