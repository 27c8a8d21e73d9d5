/*
 * Steps through the cycles of a run-length encoded set of harmonics and gives, for each harmonic,
 * the scaled X and Y values that apply to the current cycle. Each HarmonicData has Cycles, a list
 * of run lengths, with matching XParams and YParams. For each harmonic, the provider tracks which
 * run it is in and its position inside that run, using parallel arrays indexed by the order in
 * which the dictionary keys are enumerated. BuildNextCycle moves forward by one cycle, and
 * BuildSpecificCycle jumps to any cycle. Both then call UpdateHarmonicData, which refreshes
 * HarmonicsValuesInCycle and records whether any value changed.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Data;

namespace FENROBEX.ComtradeEngine
{
    // This code is used to Convert from COMTRADE AND PQZ chunk
    internal class CyclesProvider
    {
        #region Private Fields

        /// <summary>
        /// Run index for each harmonic, in key enumeration order. It starts at 0.
        /// </summary>
        private int[] _harmonicIndexInCyclesArray;

        /// <summary>
        /// Position inside the current run for each harmonic. It is reset to 0 when the run ends.
        /// </summary>
        private int[] _indexOfCycleInArrayCell;

        private Dictionary<int, HarmonicValue> _harmonicsValuesInCycle;
        private Dictionary<int, HarmonicData> _harmonicsData;

        private bool _isHarmonicsValuesChangedFromLastCycle;
        private int cyclesCounter;
        private float channelMultFactor;

        #endregion

        #region Public Properties

        public bool IsHarmonicsValuesChangedFromLastCycle
        {
            get { return _isHarmonicsValuesChangedFromLastCycle; }
        }

        public int[] Harmonics { get; private set; }

        public float[] Real { get; private set; }

        public float[] Image { get; private set; }

        public int CyclesCounter
        {
            get { return this.cyclesCounter; }
        }

        public Dictionary<int, HarmonicValue> HarmonicsValuesInCycle
        {
            get { return _harmonicsValuesInCycle; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Values start at (0, 0) and stay that way until BuildNextCycle or BuildSpecificCycle is
        /// called.
        /// </summary>
        public CyclesProvider(Dictionary<int, HarmonicData> harmonics, float multFactor, float dcOffset)
        {
            this.channelMultFactor = multFactor;
            this.Harmonics = harmonics.Keys.ToArray();
            this.Real = new float[this.Harmonics.Length];
            this.Image = new float[this.Harmonics.Length];

            int numOfHarmonics = harmonics.Count;

            _harmonicIndexInCyclesArray = new int[numOfHarmonics];
            _indexOfCycleInArrayCell = new int[numOfHarmonics];

            this._harmonicsValuesInCycle = new Dictionary<int, HarmonicValue>();
            _harmonicsData = harmonics;

            var i = 0;
            foreach (var originalHarmonic in harmonics.Keys)
            {
                var harmonicValue = new HarmonicValue(0, 0);
                this._harmonicsValuesInCycle.Add(originalHarmonic, harmonicValue);
                i++;
            }
        }

        #endregion

        /// <summary>
        /// 2^23 − 1 = 8388607, the largest signed 24-bit value. Raw parameters are divided by it,
        /// then scaled by the channel factor.
        /// </summary>
        private static double TWOIN23 = Math.Pow(2, 23);

        #region Public Methods

        /// <summary>
        /// Moves each harmonic forward by one cycle inside its run, and goes to the next run once
        /// the position reaches the run length. With Cycles [3, 2], starting at run 0, the third
        /// call reaches position 3, switches to run 1, and matches cycle 3. Callers must not step
        /// beyond the total of Cycles, or the run index will go past the lists.
        /// </summary>
        public void BuildNextCycle()
        {
            var cursor = 0;
            foreach (var key in _harmonicsData.Keys)
            {
                this._indexOfCycleInArrayCell[cursor]++;

                var currentIndexInCellArray = _indexOfCycleInArrayCell[cursor];
                var currentHarmonicSize = this._harmonicsData[key].Cycles[_harmonicIndexInCyclesArray[cursor]];
                if (currentIndexInCellArray >= currentHarmonicSize)
                {
                    this._harmonicIndexInCyclesArray[cursor]++;
                    this._indexOfCycleInArrayCell[cursor] = 0;
                }
                cursor++;
            }

            this.cyclesCounter ++;
            

            this.UpdateHarmonicData();
        }

        /// <summary>
        /// Finds the run that contains cycleNumber for each harmonic by adding up run lengths. With
        /// Cycles [3, 2], runs cover cycles 0–2 and 3–4, so cycle 4 gives run 1 at position 1. If
        /// cycleNumber is past the last run, that harmonic keeps its previous position, but
        /// CyclesCounter is still set.
        /// </summary>
        public void BuildSpecificCycle(int cycleNumber)
        {
            this.cyclesCounter = cycleNumber;
            
            var cursor = 0;
            foreach (var key in _harmonicsData.Keys)
            {
                var cycleCounter = 0;
                var accumCycles = 0;

                var currentHarmonicData = this._harmonicsData[key];

                var findCycle = false;
                for (int i = 0; i < currentHarmonicData.Cycles.Count; i++)
                {
                    if (!findCycle)
                    {
                        accumCycles = cycleCounter + currentHarmonicData.Cycles[i];
                        if (cycleNumber >= cycleCounter && cycleNumber < accumCycles)
                        {
                            this._harmonicIndexInCyclesArray[cursor] = i;

                            var relativeCycleIndex = cycleNumber - cycleCounter;
                            this._indexOfCycleInArrayCell[cursor] = relativeCycleIndex;
                            findCycle = true;
                        }

                        cycleCounter += currentHarmonicData.Cycles[i];
                    }
                }

                cursor++;
            }

            this.UpdateHarmonicData();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The value is raw × channelMultFactor / 8388607. For example, raw 8388607 with a factor
        /// of 100 gives 100. The change flag is cleared first and set if any X or Y differs, so it
        /// reflects only the latest step.
        /// </summary>
        private void UpdateHarmonicData()
        {
            this._isHarmonicsValuesChangedFromLastCycle = false;
            var cursor = 0;
            foreach (var key in _harmonicsData.Keys)
            {
                var newXValue = _harmonicsData[key].XParams[_harmonicIndexInCyclesArray[cursor]] * channelMultFactor;
                newXValue /= (float)(TWOIN23 - 1);
                if (newXValue != this._harmonicsValuesInCycle[key].XParam)
                {
                    this._harmonicsValuesInCycle[key].XParam = newXValue;
                    this._isHarmonicsValuesChangedFromLastCycle = true;
                }

                var newYValue = _harmonicsData[key].YParams[_harmonicIndexInCyclesArray[cursor]] * channelMultFactor;
                newYValue /= (float)(TWOIN23 - 1);
                if (newYValue != this._harmonicsValuesInCycle[key].YParam)
                {
                    this._harmonicsValuesInCycle[key].YParam = newYValue;
                    this._isHarmonicsValuesChangedFromLastCycle = true;
                }
                cursor++;
            }
        }

        #endregion
    }
}
