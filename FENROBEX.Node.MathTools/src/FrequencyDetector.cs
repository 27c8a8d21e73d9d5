/*
 * Turns a stream of zero-crossing events into per-period frequencies, timing each period from one
 * up crossing to the next up crossing. Detect appends each call's crossings to two parallel
 * buffers and consumes complete up-down-up triples. It leaves any unmatched tail in the buffers,
 * so a period that spans two calls is still measured. Its inputs have the shape of the lists
 * ZeroCrossingFilter.Filter produces, where true marks an up crossing.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools
{
    public class FrequencyDetector
    {
        #region Constructors

        //this class represents NET frequency calculation algorithem.
        //frequency is calculated by 1/T for each interval.

        public FrequencyDetector()
        {
            _ZeroCrossingUporDownWithDigitalFilter = new List<bool>();
            _ZeroCrossingTimeIntervalWithDigitalFilter = new List<long>();
        }

        #endregion

        #region Consts

        /// <summary>
        /// Frequencies at or beyond these limits are reported as NaN rather than dropped, so the
        /// output lists keep one entry per measured period.
        /// </summary>
        private const double MAX_FREQUENCY = 80;
        private const double MIN_FREQUENCY = 20;

        #endregion

        #region Parameters

        /// <summary>
        /// Parallel buffers: index i holds a crossing's direction and its time in ticks. Every
        /// removal below is applied to both lists to keep them aligned.
        /// </summary>
        private List<bool> _ZeroCrossingUporDownWithDigitalFilter;
        private List<long> _ZeroCrossingTimeIntervalWithDigitalFilter;

        #endregion

        #region Calculations
		
		/// <summary>
		/// There are 10,000,000 ticks per second, so a 200,000-tick period gives 0.02 s and 50 Hz.
		/// </summary>
		readonly double TICKS_IN_SECOND=TimeSpan.FromSeconds(1).Ticks;

        public void Detect(List<bool> UpAndDownVector, List<long> TimeVector, out List<double> FrequencyIntervalWithDigitalFilter, out List<long> StartFrequencyIntervalWithDigitalFilter, out List<long> EndFrequencyIntervalWithDigitalFilter)
        {
            _ZeroCrossingUporDownWithDigitalFilter.AddRange(UpAndDownVector);
            _ZeroCrossingTimeIntervalWithDigitalFilter.AddRange(TimeVector);
           
            FrequencyIntervalWithDigitalFilter = new List<double>();
            StartFrequencyIntervalWithDigitalFilter = new List<long>();
            EndFrequencyIntervalWithDigitalFilter = new List<long>();

            // Discards leading down crossings, since a period must start on an up crossing.
            while (_ZeroCrossingUporDownWithDigitalFilter.Count > 0 && _ZeroCrossingUporDownWithDigitalFilter[0] == false)
            {
                _ZeroCrossingUporDownWithDigitalFilter.RemoveAt(0);
                _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveAt(0);
            }

            // Fewer than three crossings stay buffered for the next call.
            while (_ZeroCrossingTimeIntervalWithDigitalFilter.Count >= 3)
            {
                if (_ZeroCrossingUporDownWithDigitalFilter[0] == true)
                {
                    if (_ZeroCrossingUporDownWithDigitalFilter[1] == false)
                    {
                        if (_ZeroCrossingUporDownWithDigitalFilter[2] == true)
                        {
                            long Interval = _ZeroCrossingTimeIntervalWithDigitalFilter[2] - _ZeroCrossingTimeIntervalWithDigitalFilter[0];
                            double seconds = Interval / TICKS_IN_SECOND;
                            double frequency = 1 / seconds;

                            // Both limits are exclusive: exactly 20 Hz (500,000 ticks) and exactly
                            // 80 Hz (125,000 ticks) become NaN. A zero interval gives infinity and
                            // also becomes NaN.
                            if ((frequency <= MIN_FREQUENCY) || (frequency >= MAX_FREQUENCY))
                            {
                                frequency = double.NaN;
                            }
                            FrequencyIntervalWithDigitalFilter.Add(frequency);
                            StartFrequencyIntervalWithDigitalFilter.Add(_ZeroCrossingTimeIntervalWithDigitalFilter[0]);
                            EndFrequencyIntervalWithDigitalFilter.Add(_ZeroCrossingTimeIntervalWithDigitalFilter[2]);
                            // Only two entries are removed, so the closing up crossing opens the
                            // next period.
                            _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveRange(0, 2);
                            _ZeroCrossingUporDownWithDigitalFilter.RemoveRange(0, 2);
                        }
                        else
                        {
                            // For the pattern up, down, down, all three crossings are dropped.
                            _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveRange(0, 3);
                            _ZeroCrossingUporDownWithDigitalFilter.RemoveRange(0, 3);
                        }
                    }
                    else
                    {
                        // When two up crossings come in a row, the first is dropped and the second
                        // becomes the period start.
                        _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveAt(0);
                        _ZeroCrossingUporDownWithDigitalFilter.RemoveAt(0);
                    }
                }
                else
                {
                    _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveAt(0);
                    _ZeroCrossingUporDownWithDigitalFilter.RemoveAt(0);
                }

            }
        }

        #endregion

        #region Methods

        public void InitiateDetector()
        {
            _ZeroCrossingUporDownWithDigitalFilter.Clear();
            _ZeroCrossingTimeIntervalWithDigitalFilter.Clear();
        }

        #endregion
    }
}
