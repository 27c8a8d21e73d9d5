/*
 * Finds the sign changes in a sampled signal and estimates each crossing time by linear
 * interpolation between the two samples around it. Filter keeps the last sample value and time
 * between calls, so a crossing between the end of one block and the start of the next is still
 * found. A NaN stored value marks that no sample has been seen yet, and InitiateFilter sets that
 * marker again.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools
{
    public class ZeroCrossingFilter
    {
        #region Constructors

        public ZeroCrossingFilter()
        {
            _LastPointValueWithDigitalFilter = float.NaN;
        }

        #endregion

        #region Parameters

        private float _LastPointValueWithDigitalFilter;
        private long _LastPointTimeWithDigitalFilter;

        #endregion

        #region Calculations

        public void Filter(float[] SampleVector, long[] TimeVector, int StartIndex, int EndIndex,out List<bool> ZeroCrossingUporDownWithDigitalFilter,out List<long> ZeroCrossingTimeIntervalWithDigitalFilter)
        {
            ZeroCrossingUporDownWithDigitalFilter = new List<bool>();
            ZeroCrossingTimeIntervalWithDigitalFilter = new List<long>();

            // On the first call, the sample at StartIndex only seeds the stored point and is not
            // tested.
            if (float.IsNaN(_LastPointValueWithDigitalFilter))
            {
                _LastPointValueWithDigitalFilter = SampleVector[StartIndex];
                _LastPointTimeWithDigitalFilter = TimeVector[StartIndex];
                ++StartIndex;
            }

            // EndIndex is exclusive.
            for (int i = StartIndex; i < EndIndex; i++)
            {
                // A sample of exactly zero gives a product of zero and is not a crossing. It then
                // becomes the stored point, so a sign change passing through an exact zero is not
                // reported.
                if (_LastPointValueWithDigitalFilter * SampleVector[i] < 0)
                {
                    float AbsOld = Math.Abs(_LastPointValueWithDigitalFilter);
                    long deltaTime = TimeVector[i] - _LastPointTimeWithDigitalFilter;
                    double AbsNew = Math.Abs(SampleVector[i]);
                    double denominator = AbsOld + AbsNew;
                    double numerator = (double)AbsOld * deltaTime;
                    // Example: a stored -1 at time 0 and a new 3 at time 400 give 1*400/4 = 100,
                    // so the crossing is at 100 and marked up. The cast to long truncates any
                    // fraction.
                    double deltaTime2 = numerator / denominator;
                    long CaluculatedZcTime = _LastPointTimeWithDigitalFilter + (long)deltaTime2;
                    ZeroCrossingTimeIntervalWithDigitalFilter.Add(CaluculatedZcTime);

                    if (_LastPointValueWithDigitalFilter < 0)
                    {
                        ZeroCrossingUporDownWithDigitalFilter.Add(true);
                    }
                    else
                    {
                        ZeroCrossingUporDownWithDigitalFilter.Add(false);
                    }
                }

                _LastPointValueWithDigitalFilter = SampleVector[i];
                _LastPointTimeWithDigitalFilter = TimeVector[i];
            }
        }

        #endregion

        #region Methods

        public void InitiateFilter()
        {
            _LastPointValueWithDigitalFilter = float.NaN;
        }

        #endregion
    }
}
