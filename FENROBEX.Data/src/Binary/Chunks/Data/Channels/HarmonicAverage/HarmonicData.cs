using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Enums;

namespace FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage
{
    /// <summary>
    /// One harmonic's runs: Cycles[i] is the run length and X/Y hold either full ints or shorts.
    /// The shorts are scaled by the factor whose CyclleFactorIndex entry marks the cycle where it
    /// starts.
    /// </summary>
    public class HarmonicData
    {
        int _factorIndex;
        ushort _currentFactor;

        #region Properties
        public List<ushort> Cycles { get; private set; }
        public List<int> XParams { get; private set; }
        public List<int> YParams { get; private set; }
        public List<short> XParamsShort { get; private set; }
        public List<short> YParamsShort { get; private set; }
        public List<int> CyclleFactorIndex { get; private set; }
        public List<ushort> CyclleFactor { get; private set; }
        public List<HighLowRangeEnum> HighLowRange { get; private set; }
        #endregion Properties

        #region Constractors
        public HarmonicData()
        {
            Cycles = new List<ushort>();
            XParams = new List<int>();
            YParams = new List<int>();
            XParamsShort = new List<short>();
            YParamsShort = new List<short>();
            CyclleFactorIndex = new List<int>();
            CyclleFactor = new List<ushort>();
            HighLowRange = new List<HighLowRangeEnum>();
            _factorIndex = 0;
            _currentFactor = 0;
        }

        /// <summary>
        /// The factor cursor is reset rather than copied, so the copy starts decoding from the
        /// first factor.
        /// </summary>
        public HarmonicData(HarmonicData copyHarmonic)
        {
            Cycles = new List<ushort>(copyHarmonic.Cycles);
            XParams = new List<int>(copyHarmonic.XParams);
            YParams = new List<int>(copyHarmonic.YParams);
            XParamsShort = new List<short>(copyHarmonic.XParamsShort);
            YParamsShort = new List<short>(copyHarmonic.YParamsShort);
            CyclleFactorIndex = new List<int>(copyHarmonic.CyclleFactorIndex);
            CyclleFactor = new List<ushort>(copyHarmonic.CyclleFactor);
            HighLowRange = new List<HighLowRangeEnum>(copyHarmonic.HighLowRange);
            _factorIndex = 0;
            _currentFactor = 0;
        }
        #endregion Constractors

        #region public methods
        /// <summary>
        /// Keeps absolute cycles startCycleIndex through endCycleIndex inclusive. Partial runs at
        /// both ends are shortened, e.g. runs [10,10] trimmed from 5 to 14 become [5,5]. Throws if
        /// either index lies beyond the total cycle count. XParams and YParams are not trimmed.
        /// </summary>
        public void TrimData(int startCycleIndex, int endCycleIndex)
        {
            List<ushort> newCycles = new List<ushort>(Cycles);
            List<short> newXParamsShort = new List<short>(XParamsShort);
            List<short> newYParamsShort = new List<short>(YParamsShort);
            List<int> newCyclleFactorIndex = new List<int>(CyclleFactorIndex);
            List<ushort> newCyclleFactor = new List<ushort>(CyclleFactor);
            List<HighLowRangeEnum> newHighLowRange = new List<HighLowRangeEnum>(HighLowRange);

            int cyclesInNewHarmonic = 0;
            ushort firstCycleLen = newCycles[0];

            int cycleToRemove = 0;

            //remove cycle 0 to avoid AHCSZ in every harmonoc
            if (newCycles[cyclesInNewHarmonic] == 0)
            {
                cycleToRemove++;
                cyclesInNewHarmonic++;
                firstCycleLen = newCycles[cyclesInNewHarmonic];
            }

            int summedCycles = 0;

            //find the index of the New First Cycle and set the start index of
            //Cyclle factor in 0(the index need to be 0).

            cycleToRemove = -1;
            // Ends with cycleToRemove pointing at the run that contains startCycleIndex; the runs
            // before it are dropped.
            for (int i = 0; summedCycles <= startCycleIndex; i++)
            {
                cycleToRemove++;
                summedCycles += newCycles[cycleToRemove];
            }

            if (cycleToRemove != -1)
            {
                firstCycleLen = (ushort)(summedCycles - startCycleIndex);

                if (cycleToRemove > 0)
                {
                    newCycles.RemoveRange(0, cycleToRemove);
                    newXParamsShort.RemoveRange(0, cycleToRemove);
                    newYParamsShort.RemoveRange(0, cycleToRemove);
                    if (newHighLowRange.Count > 0)
                    {
                        newHighLowRange.RemoveRange(0, cycleToRemove);
                    }
                }

                int factorIndex = -1;

                //find The last index with a cycle before the start
                //in order to start the harmonic.
                for (int i = newCyclleFactorIndex.Count - 1; i >= 0; i--)
                {
                    if (newCyclleFactorIndex[i] <= startCycleIndex)
                    {
                        factorIndex = i;
                        break;
                    }
                }

                int startIndex = 0;
                //remove the cyclle factors and move the indexes to 0.
                if (factorIndex != -1)
                {
                    newCyclleFactorIndex.RemoveRange(0, factorIndex);
                    newCyclleFactor.RemoveRange(0, factorIndex);

                    newCyclleFactorIndex[0] = 0;
                    startIndex = 1;
                }

                for (int i = startIndex; i < newCyclleFactorIndex.Count; i++)
                {
                    if (newCyclleFactorIndex[i] > startCycleIndex)
                    {
                        newCyclleFactorIndex[i] -= startCycleIndex;
                    }
                }

                newCycles[0] = firstCycleLen;
            }

            //TrimEnd
            endCycleIndex -= startCycleIndex;
            summedCycles = 0;
            cyclesInNewHarmonic = 0;

            // Ends one past the run containing endCycleIndex; the decrement below steps back to
            // that run.
            for (int i = 0; summedCycles <= endCycleIndex; i++)
            {
                summedCycles += newCycles[i];
                cyclesInNewHarmonic++;
            }

            cyclesInNewHarmonic--;
            // Shortens the last kept run so it ends exactly at endCycleIndex; the +1 makes the end
            // inclusive.
            firstCycleLen = (ushort)(newCycles[cyclesInNewHarmonic] - (summedCycles - endCycleIndex - 1));

            newCycles.RemoveRange((cyclesInNewHarmonic + 1), newYParamsShort.Count - (cyclesInNewHarmonic + 1));
            newXParamsShort.RemoveRange((cyclesInNewHarmonic + 1), newYParamsShort.Count - (cyclesInNewHarmonic + 1));
            newYParamsShort.RemoveRange((cyclesInNewHarmonic + 1), newYParamsShort.Count - (cyclesInNewHarmonic + 1));
            if(newHighLowRange.Count > 0)
            {
                newHighLowRange.RemoveRange((cyclesInNewHarmonic + 1), newHighLowRange.Count - (cyclesInNewHarmonic + 1));
            }

            newCycles[newCycles.Count - 1] = firstCycleLen;


            if (newCyclleFactorIndex.Count > 0)
            {
                int indexToRemove = 0;
                for (; indexToRemove < newCyclleFactorIndex.Count; indexToRemove++)
                {
                    if (newCyclleFactorIndex[indexToRemove] > endCycleIndex)
                    {
                        break;
                    }
                }

                if (indexToRemove != newCyclleFactorIndex.Count)
                {
                    newCyclleFactorIndex.RemoveRange(indexToRemove, newCyclleFactorIndex.Count - indexToRemove);
                    newCyclleFactor.RemoveRange(indexToRemove, newCyclleFactor.Count - indexToRemove);
                }
            }

            Cycles = newCycles;
            XParamsShort = newXParamsShort;
            YParamsShort = newYParamsShort;
            CyclleFactorIndex = newCyclleFactorIndex;
            CyclleFactor = newCyclleFactor;
            HighLowRange = newHighLowRange;
        }

        public int GetNumberOfCycles()
        {
            int numberOfCycles = 0;
            foreach (ushort cyclesInSeq in Cycles)
            {
                numberOfCycles += cyclesInSeq;
            }
            return numberOfCycles;
        }

        /// <summary>
        /// Throws if obj is not a HarmonicData. Two distinct instances with equal runs, values and
        /// factors compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            HarmonicData harmonicData = obj as HarmonicData;

            return this.Cycles.SequenceEqual(harmonicData.Cycles)
                && this.XParams.SequenceEqual(harmonicData.XParams)
                && this.YParams.SequenceEqual(harmonicData.YParams)
                && this.XParamsShort.SequenceEqual(harmonicData.XParamsShort)
                && this.YParamsShort.SequenceEqual(harmonicData.YParamsShort)
                && this.CyclleFactorIndex.SequenceEqual(harmonicData.CyclleFactorIndex)
                && this.CyclleFactor.SequenceEqual(harmonicData.CyclleFactor);
        }

        public override int GetHashCode()
        {
            return Cycles.Count;
        }

        public long GetSize()
        {
            long size = 0;
            for (int i = 0; i < Cycles.Count; i++)
            {
                size += 2;//2 byte for uint16
            }
            for (int i = 0; i < XParams.Count; i++)
            {
                size += 2; //2 byte for uint16
            }
            for (int i = 0; i < YParams.Count; i++)
            {
                size += 2; //2 byte for uint16
            }
            return size;
        }

        /// <summary>
        /// Must be called with increasing cycle numbers; the cursor only moves forward and advances
        /// when the cycle exactly matches the next factor start.
        /// </summary>
        public ushort GetFactor(int cycleNumber)
        {
            if (CyclleFactorIndex.Count > _factorIndex)
            {
                if (cycleNumber == CyclleFactorIndex[_factorIndex])
                {
                    _currentFactor = CyclleFactor[_factorIndex];
                    ++_factorIndex;
                }
            }

            return _currentFactor;
        }
        public void GetDataWithFactor(int dataIndex, int cycleNumber, out int xData, out int yData)
        {
            ushort factor = GetFactor(cycleNumber);
            xData = (int)XParamsShort[dataIndex] << factor;
            yData = (int)YParamsShort[dataIndex] << factor;
        }

        public void initFactorIndex()
        {
            _factorIndex = 0;
            _currentFactor = 0;
        }
        #endregion
    }
}
