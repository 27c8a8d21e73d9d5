/*
 * Aligns the harmonic lists of a plus input and a minus input. Each constructor builds the sorted
 * union of both lists and then walks it with one cursor into each input. The walk sorts every
 * harmonic into shared, plus-only or minus-only, and records its index in the input it came from
 * and its place in the union. Four overloads accept either PhysicalData or an earlier instance of
 * this class on each side, because both expose a HarmonicList, so results can be chained. All work
 * happens in the constructors; the properties afterwards only expose the resulting arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.MathProcessor;

namespace FENROBEX.Server.MathProcessor.OneCycleSignals.Structures
{
    /// <summary>
    /// Entries at the same position k in PlusIntersectHarmonicList, MinusIntersectHarmonicList and
    /// IntersectHarmonicListPlace describe one shared harmonic. Each Active list pairs the same way
    /// with its Place list. The setters replace one array alone and so can break that pairing.
    /// </summary>
    public class DeltaSignalHarmonicsStruct
    {
        /// <summary>
        /// Sorted, distinct union of both inputs' harmonic numbers; every Place array holds indices
        /// into it.
        /// </summary>
        private int[] _HarmonicList;

        /// <summary>
        /// For each shared harmonic, its index within the minus input's HarmonicList.
        /// </summary>
        private int[] _MinusIntersectHarmonicList;

        /// <summary>
        /// For each shared harmonic, its index within the plus input's HarmonicList.
        /// </summary>
        private int[] _PlusIntersectHarmonicList;

        /// <summary>
        /// For each harmonic present only in the plus input, its index within that input's list.
        /// </summary>
        private int[] _PlusActiveHarmonicList;

        /// <summary>
        /// For each harmonic present only in the minus input, its index within that input's list.
        /// </summary>
        private int[] _MinusActiveHarmonicList;

        /// <summary>
        /// For each shared harmonic, its index within _HarmonicList.
        /// </summary>
        private int[] _IntersectHarmonicListPlace;

        /// <summary>
        /// Index within _HarmonicList of each plus-only harmonic, in the same order as
        /// _PlusActiveHarmonicList.
        /// </summary>
        private int[] _PlusActiveHarmonicListPlace;

        /// <summary>
        /// Index within _HarmonicList of each minus-only harmonic, in the same order as
        /// _MinusActiveHarmonicList.
        /// </summary>
        private int[] _MinusActiveHarmonicListPlace;

        /// <summary>
        /// Example with plus [1,3,5] and minus [1,2,5,7]: the union is [1,2,3,5,7] and two
        /// harmonics are shared, giving 2 shared, 1 plus-only and 2 minus-only slots. The walk
        /// yields PlusIntersect [0,2], MinusIntersect [0,2], IntersectPlace [0,3], PlusActive [1]
        /// at place [2], and MinusActive [1,3] at places [1,4]. Each input's HarmonicList must be
        /// ascending with no repeats, since the walk compares only against the element under each
        /// cursor. If one list is empty, every harmonic of the other lands in its active arrays.
        /// </summary>
        public DeltaSignalHarmonicsStruct(PhysicalData plusLine, PhysicalData minusLine)
        {
            _HarmonicList = UnionList(plusLine.HarmonicList, minusLine.HarmonicList);
            // Only the length of this result is used, to size the shared arrays and, by
            // subtraction, the active ones.
            int[] TempHarmonicList = IntersectList(plusLine.HarmonicList, minusLine.HarmonicList);

            _IntersectHarmonicListPlace = new int[TempHarmonicList.Length];
            _PlusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _MinusIntersectHarmonicList = new int[TempHarmonicList.Length];
            // Plus-only count is the plus length minus the shared count; for [1,3,5] with two
            // shared harmonics that is 1 slot.
            _PlusActiveHarmonicList = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicList = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];
            _PlusActiveHarmonicListPlace = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicListPlace = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            int intersectIndex = 0;
            int activePlusIndex = 0;
            int activeMinusIndex = 0;

            int plusIndex = 0;
            int minusIndex = 0;
            // Because the union and both inputs are ascending, each union entry equals the element
            // under at least one cursor. A cursor advances by exactly one when its element is
            // consumed, so both reach the end of their lists together with the loop.
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                // The index checks come first so that a finished list is never read past its end.
                // A shared harmonic must match the element under both cursors.
                if (plusIndex < plusLine.HarmonicList.Length && _HarmonicList[i] == plusLine.HarmonicList[plusIndex] &&
                    minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _PlusIntersectHarmonicList[intersectIndex] = plusIndex;
                    _MinusIntersectHarmonicList[intersectIndex] = minusIndex;
                    _IntersectHarmonicListPlace[intersectIndex] = i;
                    intersectIndex++;
                    plusIndex++;
                    minusIndex++;
                }
                else if (minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _MinusActiveHarmonicList[activeMinusIndex] = minusIndex;
                    _MinusActiveHarmonicListPlace[activeMinusIndex] = i;
                    activeMinusIndex++;
                    minusIndex++;
                }
                else
                {
                    // Reached only when the minus cursor does not match. Under the sorted,
                    // distinct precondition the plus cursor therefore holds this harmonic, so no
                    // bounds check is repeated here.
                    _PlusActiveHarmonicList[activePlusIndex] = plusIndex;
                    _PlusActiveHarmonicListPlace[activePlusIndex] = i;
                    activePlusIndex++;
                    plusIndex++;
                }
            }
        }

        /// <summary>
        /// Same walk as the first constructor, with the minus side taken from an earlier instance.
        /// Its HarmonicList, as built by a constructor, is already a sorted distinct union and
        /// meets the precondition.
        /// </summary>
        public DeltaSignalHarmonicsStruct(PhysicalData plusLine, DeltaSignalHarmonicsStruct minusLine)
        {
            _HarmonicList = UnionList(plusLine.HarmonicList, minusLine.HarmonicList);
            int[] TempHarmonicList = IntersectList(plusLine.HarmonicList, minusLine.HarmonicList);

            _PlusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _MinusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicList = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicList = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            _IntersectHarmonicListPlace = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicListPlace = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicListPlace = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            int intersectIndex = 0;
            int activePlusIndex = 0;
            int activeMinusIndex = 0;

            int plusIndex = 0;
            int minusIndex = 0;
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                if (plusIndex < plusLine.HarmonicList.Length && _HarmonicList[i] == plusLine.HarmonicList[plusIndex] &&
                    minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _PlusIntersectHarmonicList[intersectIndex] = plusIndex;
                    _MinusIntersectHarmonicList[intersectIndex] = minusIndex;
                    _IntersectHarmonicListPlace[intersectIndex] = i;
                    intersectIndex++;
                    plusIndex++;
                    minusIndex++;
                }
                else if (minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _MinusActiveHarmonicList[activeMinusIndex] = minusIndex;
                    _MinusActiveHarmonicListPlace[activeMinusIndex] = i;
                    activeMinusIndex++;
                    minusIndex++;
                }
                else
                {
                    _PlusActiveHarmonicList[activePlusIndex] = plusIndex;
                    _PlusActiveHarmonicListPlace[activePlusIndex] = i;
                    activePlusIndex++;
                    plusIndex++;
                }
            }
        }

        /// <summary>
        /// Same walk again, with an earlier instance as the plus side.
        /// </summary>
        public DeltaSignalHarmonicsStruct(DeltaSignalHarmonicsStruct plusLine, PhysicalData minusLine)
        {
            _HarmonicList = UnionList(plusLine.HarmonicList, minusLine.HarmonicList);
            int[] TempHarmonicList = IntersectList(plusLine.HarmonicList, minusLine.HarmonicList);

            _PlusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _MinusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicList = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicList = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            _IntersectHarmonicListPlace = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicListPlace = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicListPlace = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            int intersectIndex = 0;
            int activePlusIndex = 0;
            int activeMinusIndex = 0;

            int plusIndex = 0;
            int minusIndex = 0;
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                if (plusIndex < plusLine.HarmonicList.Length && _HarmonicList[i] == plusLine.HarmonicList[plusIndex] &&
                    minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _PlusIntersectHarmonicList[intersectIndex] = plusIndex;
                    _MinusIntersectHarmonicList[intersectIndex] = minusIndex;
                    _IntersectHarmonicListPlace[intersectIndex] = i;
                    intersectIndex++;
                    plusIndex++;
                    minusIndex++;
                }
                else if (minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _MinusActiveHarmonicList[activeMinusIndex] = minusIndex;
                    _MinusActiveHarmonicListPlace[activeMinusIndex] = i;
                    activeMinusIndex++;
                    minusIndex++;
                }
                else
                {
                    _PlusActiveHarmonicList[activePlusIndex] = plusIndex;
                    _PlusActiveHarmonicListPlace[activePlusIndex] = i;
                    activePlusIndex++;
                    plusIndex++;
                }
            }
        }

        /// <summary>
        /// Same walk with earlier instances on both sides, so combined inputs can be nested to any
        /// depth.
        /// </summary>
        public DeltaSignalHarmonicsStruct(DeltaSignalHarmonicsStruct plusLine, DeltaSignalHarmonicsStruct minusLine)
        {
            _HarmonicList = UnionList(plusLine.HarmonicList, minusLine.HarmonicList);
            int[] TempHarmonicList = IntersectList(plusLine.HarmonicList, minusLine.HarmonicList);

            _PlusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _MinusIntersectHarmonicList = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicList = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicList = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            _IntersectHarmonicListPlace = new int[TempHarmonicList.Length];
            _PlusActiveHarmonicListPlace = new int[plusLine.HarmonicList.Length - TempHarmonicList.Length];
            _MinusActiveHarmonicListPlace = new int[minusLine.HarmonicList.Length - TempHarmonicList.Length];

            int intersectIndex = 0;
            int activePlusIndex = 0;
            int activeMinusIndex = 0;

            int plusIndex = 0;
            int minusIndex = 0;
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                if (plusIndex < plusLine.HarmonicList.Length && _HarmonicList[i] == plusLine.HarmonicList[plusIndex] &&
                    minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _PlusIntersectHarmonicList[intersectIndex] = plusIndex;
                    _MinusIntersectHarmonicList[intersectIndex] = minusIndex;
                    _IntersectHarmonicListPlace[intersectIndex] = i;
                    intersectIndex++;
                    plusIndex++;
                    minusIndex++;
                }
                else if (minusIndex < minusLine.HarmonicList.Length && _HarmonicList[i] == minusLine.HarmonicList[minusIndex])
                {
                    _MinusActiveHarmonicList[activeMinusIndex] = minusIndex;
                    _MinusActiveHarmonicListPlace[activeMinusIndex] = i;
                    activeMinusIndex++;
                    minusIndex++;
                }
                else
                {
                    _PlusActiveHarmonicList[activePlusIndex] = plusIndex;
                    _PlusActiveHarmonicListPlace[activePlusIndex] = i;
                    activePlusIndex++;
                    plusIndex++;
                }
            }
        }

        /// <summary>
        /// Later instances read this as their input list, which lets the chained constructors take
        /// this class in place of PhysicalData.
        /// </summary>
        public int[] HarmonicList
        {
            get
            {
                return _HarmonicList;
            }
            set
            {
                _HarmonicList = value;
            }
        }

        public int[] PlusIntersectHarmonicList
        {
            get
            {
                return _PlusIntersectHarmonicList;
            }
            set
            {
                _PlusIntersectHarmonicList = value;
            }
        }

        public int[] MinusIntersectHarmonicList
        {
            get
            {
                return _MinusIntersectHarmonicList;
            }
            set
            {
                _MinusIntersectHarmonicList = value;
            }
        }

        public int[] PlusActiveHarmonicList
        {
            get
            {
                return _PlusActiveHarmonicList;
            }
            set
            {
                _PlusActiveHarmonicList = value;
            }
        }

        public int[] MinusActiveHarmonicList
        {
            get
            {
                return _MinusActiveHarmonicList;
            }
            set
            {
                _MinusActiveHarmonicList = value;
            }
        }

        public int[] IntersectHarmonicListPlace
        {
            get
            {
                return _IntersectHarmonicListPlace;
            }
            set
            {
                _IntersectHarmonicListPlace = value;
            }
        }

        public int[] PlusActiveHarmonicListPlace
        {
            get
            {
                return _PlusActiveHarmonicListPlace;
            }
            set
            {
                _PlusActiveHarmonicListPlace = value;
            }
        }

        public int[] MinusActiveHarmonicListPlace
        {
            get
            {
                return _MinusActiveHarmonicListPlace;
            }
            set
            {
                _MinusActiveHarmonicListPlace = value;
            }
        }

        /// <summary>
        /// The HashSet drops duplicates from both lists before sorting; two empty inputs give an
        /// empty array.
        /// </summary>
        private static int[] UnionList(int[] list1, int[] list2)
        {
            HashSet<int> set = new HashSet<int>(list1);
            set.UnionWith(list2);
            List<int> UnionList = set.ToList();
            UnionList.Sort();
            return UnionList.ToArray();
        }

        /// <summary>
        /// LINQ Intersect also yields distinct values, so for [1,3,5] and [1,2,5,7] the result is
        /// [1,5] with length 2. It reads no instance state despite not being static.
        /// </summary>
        private int[] IntersectList(int[] list1, int[] list2)
        {
            List<int> list11 = new List<int>(list1);
            List<int> list22 = new List<int>(list2);
            List<int> interList = list11.Intersect(list22).ToList();
            interList.Sort();
            return interList.ToArray();
        }
    }
}
