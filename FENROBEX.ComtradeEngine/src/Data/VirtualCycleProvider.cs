/*
 * Builds one set of harmonic phasors per cycle as a weighted sum of one, two or three PhysicalData
 * channels, stored in a dictionary keyed by the entries of UnionHarmonicIndex. Each constructor
 * stores its channels, records how many were given, and computes the first cycle at once.
 * NextCycle advances every stored channel and rebuilds the values only when at least one channel
 * reports a cycle change. BuildSpecificCycle repeats NextCycle until channel A reaches a target
 * cycle. The dictionary object is created once; later cycles overwrite its values in place.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Common.Data;

namespace FENROBEX.ComtradeEngine.Data
{
    public class VirtualCycleProvider
    {
        #region Fields
        private PhysicalData _channel_A;
        private PhysicalData _channel_B;
        private PhysicalData _channel_C;
        private PhysicalData _channel_D;
        private VirtualChannelHarmonicsStruct _harmonicStruct;
        /// <summary>
        /// Set to 1, 2 or 3 by the constructor used; it picks which channels NextCycle advances and
        /// which UpdateRealAndImageVectors overload runs, since the channel fields not passed in
        /// stay null.
        /// </summary>
        private int _numberOfChannels;
        /// <summary>
        /// True only when the most recent NextCycle call found a changed cycle and rebuilt
        /// CurrentCycleHarmonicsData.
        /// </summary>
        private bool _isCycleChange;
        #endregion


        #region Constructors

        public VirtualCycleProvider(
            PhysicalData channel_A,
            PhysicalData channel_B,
            PhysicalData channel_C,
            VirtualChannelHarmonicsStruct harmonicStruct
            )
        {
            // Dictionary.Add below throws ArgumentException if UnionHarmonicIndex holds the same
            // value twice, so construction fails on duplicate harmonic indices.
            CurrentCycleHarmonicsData = new Dictionary<int, HarmonicValue>();
            _channel_A = channel_A;
            _channel_B = channel_B;
            _channel_C = channel_C;
            _harmonicStruct = harmonicStruct;
            _numberOfChannels = 3;

            double[] real;
            double[] image;
            UpdateRealAndImageVectors(_harmonicStruct, _channel_A, _channel_B, _channel_C, out real, out image);

            for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
            {

                // The summed doubles are narrowed to float when stored, so precision is lost here,
                // not during the summing.
                HarmonicValue harmVal = new HarmonicValue(
                    (float)real[i],
                    (float)image[i]
                    );

                // Position i in the summed arrays belongs to harmonic UnionHarmonicIndex[i]; this
                // pairing is what gives each key its value.
                CurrentCycleHarmonicsData.Add(_harmonicStruct.UnionHarmonicIndex[i], harmVal);
            }
        }

        public VirtualCycleProvider(
            PhysicalData channel_A,
            PhysicalData channel_B,
            VirtualChannelHarmonicsStruct harmonicStruct
            )
        {
            CurrentCycleHarmonicsData = new Dictionary<int, HarmonicValue>();
            _channel_A = channel_A;
            _channel_B = channel_B;
            _harmonicStruct = harmonicStruct;
            _numberOfChannels = 2;

            double[] real;
            double[] image;
            UpdateRealAndImageVectors(_harmonicStruct, _channel_A, _channel_B, out real, out image);

            for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
            {

                HarmonicValue harmVal = new HarmonicValue(
                    (float)real[i],
                    (float)image[i]
                    );

                CurrentCycleHarmonicsData.Add(_harmonicStruct.UnionHarmonicIndex[i], harmVal);
            }
        }

        public VirtualCycleProvider(
            PhysicalData channel_A,
            VirtualChannelHarmonicsStruct harmonicStruct
            )
        {
            CurrentCycleHarmonicsData = new Dictionary<int, HarmonicValue>();
            _channel_A = channel_A;
            _harmonicStruct = harmonicStruct;
            _numberOfChannels = 1;

            double[] real;
            double[] image;
            UpdateRealAndImageVectors(_harmonicStruct, _channel_A, out real, out image);

            for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
            {

                HarmonicValue harmVal = new HarmonicValue(
                    (float)real[i],
                    (float)image[i]
                    );

                CurrentCycleHarmonicsData.Add(_harmonicStruct.UnionHarmonicIndex[i], harmVal);
            }
        }


        #endregion

        #region Properties
        public Dictionary<int, HarmonicValue> CurrentCycleHarmonicsData { get; private set; }
        public bool IsCycleChange { get { return _isCycleChange; } }

        #endregion

        #region Public member

        public void NextCycle()
        {
            // Reset first so IsCycleChange reports only on this call, including when the method
            // returns early.
            _isCycleChange = false;
            if (_numberOfChannels == 3)
            {
                // All three channels are advanced before any flag is read, so every channel moves
                // one step whether or not another has already changed.
                _channel_A.NextCycle();
                _channel_B.NextCycle();
                _channel_C.NextCycle();

                // If no channel changed cycle, the earlier values stay in the dictionary and
                // IsCycleChange remains false.
                if (!(_channel_A.IsCycleChanged || _channel_B.IsCycleChanged || _channel_C.IsCycleChanged)) return;
                _isCycleChange = true;
                double[] real;
                double[] image;

                UpdateRealAndImageVectors(_harmonicStruct, _channel_A, _channel_B, _channel_C, out real, out image);

                for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
                {

                    HarmonicValue harmVal = new HarmonicValue(
                        (float)real[i],
                        (float)image[i]
                        );

                    // The indexer replaces the value for an existing key instead of adding one, so
                    // the same dictionary instance holds the new cycle.
                    CurrentCycleHarmonicsData[_harmonicStruct.UnionHarmonicIndex[i]] = harmVal;
                }
            }
            else
            {
                if (_numberOfChannels == 2)
                {
                    _channel_A.NextCycle();
                    _channel_B.NextCycle();

                    if (!(_channel_A.IsCycleChanged || _channel_B.IsCycleChanged)) return;
                    _isCycleChange = true;
                    double[] real;
                    double[] image;
                    UpdateRealAndImageVectors(_harmonicStruct, _channel_A, _channel_B, out real, out image);

                    for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
                    {

                        HarmonicValue harmVal = new HarmonicValue(
                            (float)real[i],
                            (float)image[i]
                            );

                        CurrentCycleHarmonicsData[_harmonicStruct.UnionHarmonicIndex[i]] = harmVal;
                    }
                }
                else
                {
                    if (_numberOfChannels == 1)
                    {
                        _channel_A.NextCycle();

                        // A single channel is rebuilt only on its own change flag.
                        if (!_channel_A.IsCycleChanged) return;
                        _isCycleChange = true;
                        double[] real;
                        double[] image;

                        UpdateRealAndImageVectors(_harmonicStruct, _channel_A, out real, out image);

                        for (int i = 0; i < _harmonicStruct.UnionHarmonicIndex.Length; i++)
                        {

                            HarmonicValue harmVal = new HarmonicValue(
                                (float)real[i],
                                (float)image[i]
                                );

                            CurrentCycleHarmonicsData[_harmonicStruct.UnionHarmonicIndex[i]] = harmVal;
                        }
                    }
                }
            }


        }
        /// <summary>
        /// Advances forward only, until channel A's CurrentCycleIndex reaches cycleNumber. If the
        /// index stops growing, the loop never ends.
        /// </summary>
        public void BuildSpecificCycle(int cycleNumber)
        {
            // Asking for the current cycle is allowed and returns without stepping; only a smaller
            // target throws.
            if (cycleNumber < _channel_A.CurrentCycleIndex) throw new ArgumentException("destination cycle must be bigger than current cycle");
            while (cycleNumber > _channel_A.CurrentCycleIndex)
            {
                // A call that finds no change still advances the channels, so the loop moves
                // forward one step per pass.
                NextCycle();
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// Sums the three channels into fresh arrays of length UnionHarmonicIndex.Length. Each
        /// channel's map sends its element i to a union position, and values that land on the same
        /// position add up. Example: map1 [0,2], Real1 [1,3], factor1 2 gives real [2,0,6]; then
        /// map2 [1,2], Real2 [4,5], factor2 -1 gives real [2,-4,1]. Union positions that no map
        /// reaches stay 0.
        /// </summary>
        private unsafe void UpdateRealAndImageVectors(VirtualChannelHarmonicsStruct harmonicStruct, PhysicalData dataChannel1, PhysicalData dataChannel2, PhysicalData dataChannel3, out double[] real, out double[] image)
        {

            double factorChannel1 = harmonicStruct.Factor_Channel1;
            double factorChannel2 = harmonicStruct.Factor_Channel2;
            double factorChannel3 = harmonicStruct.Factor_Channel3;

            real = new double[harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[harmonicStruct.UnionHarmonicIndex.Length];

            // Pinning keeps the arrays in place while raw pointers walk them. Pointer writes are
            // not bounds-checked, so each map entry must lie below the union length and each map
            // must be no longer than its channel's Real and Image arrays.
            fixed (double* preal = real, pimage = image)
            fixed (double* preal1 = dataChannel1.Real, pimage1 = dataChannel1.Image,
                preal2 = dataChannel2.Real, pimage2 = dataChannel2.Image,
                preal3 = dataChannel3.Real, pimage3 = dataChannel3.Image)
            {

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel1.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel1[i];
                    *(preal + index) += (*(preal1 + i)) * factorChannel1;
                    *(pimage + index) += (*(pimage1 + i)) * factorChannel1;
                }

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel2.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel2[i];
                    *(preal + index) += (*(preal2 + i)) * factorChannel2;
                    *(pimage + index) += (*(pimage2 + i)) * factorChannel2;
                }

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel3.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel3[i];
                    *(preal + index) += (*(preal3 + i)) * factorChannel3;
                    *(pimage + index) += (*(pimage3 + i)) * factorChannel3;
                }
            }

        }

        /// <summary>
        /// Works like the three-channel overload but adds only channels 1 and 2, each scaled by its
        /// own factor.
        /// </summary>
        private unsafe void UpdateRealAndImageVectors(VirtualChannelHarmonicsStruct harmonicStruct, PhysicalData dataChannel1, PhysicalData dataChannel2, out double[] real, out double[] image)
        {
            double factorChannel1 = harmonicStruct.Factor_Channel1;
            double factorChannel2 = harmonicStruct.Factor_Channel2;

            real = new double[harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[harmonicStruct.UnionHarmonicIndex.Length];

            fixed (double* preal = real, pimage = image)
            fixed (double* preal1 = dataChannel1.Real, pimage1 = dataChannel1.Image,
                preal2 = dataChannel2.Real, pimage2 = dataChannel2.Image)
            {

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel1.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel1[i];
                    *(preal + index) += (*(preal1 + i)) * factorChannel1;
                    *(pimage + index) += (*(pimage1 + i)) * factorChannel1;
                }

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel2.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel2[i];
                    *(preal + index) += (*(preal2 + i)) * factorChannel2;
                    *(pimage + index) += (*(pimage2 + i)) * factorChannel2;
                }

            }
        }

        private unsafe void UpdateRealAndImageVectors(VirtualChannelHarmonicsStruct harmonicStruct, PhysicalData dataChannel1,
            out double[] real, out double[] image)
        {
            double factorChannel1 = harmonicStruct.Factor_Channel1;
            // With a factor of exactly 1 the channel's own Real and Image arrays are returned as
            // they are: no new arrays are made and UnionIndexMap_Channel1 is not applied.
            if (factorChannel1 == 1)
            {
                real = dataChannel1.Real;
                image = dataChannel1.Image;
                return;
            }

            // For any other factor each value is scaled and placed through UnionIndexMap_Channel1,
            // in the same way as in the multi-channel overloads.
            real = new double[harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[harmonicStruct.UnionHarmonicIndex.Length];


            fixed (double* preal = real, pimage = image)
            fixed (double* preal1 = dataChannel1.Real, pimage1 = dataChannel1.Image)
            {

                for (int i = 0; i < harmonicStruct.UnionIndexMap_Channel1.Length; i++)
                {
                    int index = harmonicStruct.UnionIndexMap_Channel1[i];
                    *(preal + index) += (*(preal1 + i)) * factorChannel1;
                    *(pimage + index) += (*(pimage1 + i)) * factorChannel1;
                }
            }
        }
        #endregion

    }

}
