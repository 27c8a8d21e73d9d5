/*
 * Accumulates statistics for one measured quantity over successive batches of values. The
 * statistics are a raw-value vector, a minimum and maximum, and a duration-weighted sum for an
 * arithmetic or RMS average. AddQuantity must run before SummUp: each call turns on a flag for the
 * given quantity and picks the one delegate that handles the current mix of flags. SummUp passes
 * each batch and its per-value durations through that delegate and adds the valid durations to a
 * running total. It can then close the summary through CloseCalculatedData. All accumulated state
 * lives in fields inherited from BaseCalculatedData.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    /// <summary>
    /// values and durationList are parallel lists: every summing method reads durationList at the
    /// index of values, so durationList needs at least as many entries as values.
    /// </summary>
    public class CalculatedDataRMSRW : BaseCalculatedData
    {
        /// <summary>
        /// Assigned only by AddQuantity and invoked once per batch by SummUp, so AddQuantity has to
        /// pick it before the first SummUp.
        /// </summary>
        protected delegate_SummUpList DelgateSummUpList;                                   // delegat metody do sumowania

        protected delegate void delegate_SummUpList(List<double> values, List<double> durationList, int binaryIndex);

        public CalculatedDataRMSRW(int numberOfCycles, AvgCalculationType avgType)
            : base(numberOfCycles, avgType)
        {
        }

        public override void AddQuantity(QuantityEnum quntity)                                        // info o tym dla jakich danych sa wyliczenia
        {
            // Flags are set here and never cleared, so repeated calls add up: RMSW followed by
            // RMSIL leaves both _doMinMax and _doAvg on. A quantity not listed here changes no
            // flag.
            switch (quntity)
            {
            case QuantityEnum.RMSW:
                _doMinMax = true;
                break;

            case QuantityEnum.RMSW_LOW:
                _doMinMax = true;
                break;

            case QuantityEnum.RMSIL:
                _doAvg   = true;
                break;

            case QuantityEnum.FREQL_LOW:
                _doVctor = true;
                break;
            }

            // Mixes without averaging are chosen here whatever the avg type is. Any mix that
            // includes _doAvg is left to the switch below, which picks the arithmetic or RMS
            // variant.
            if (_doVctor && _doMinMax == false && _doAvg == false)
            {
                DelgateSummUpList = SummUpVectorsList;
            }
            if (_doMinMax && _doVctor == false && _doAvg == false)
            {
                DelgateSummUpList = SummUpMinMaxList;
            }
            if (_doVctor && _doMinMax && _doAvg == false)
            {
                DelgateSummUpList = SummUpVectorsAndMinMaxList;
            }

            // Runs on every call, even when _doAvg is off. An _avgType other than Arithmethic or
            // RMS reaches default and throws after the flags and delegate above have already been
            // updated.
            switch (_avgType)
            {
            case AvgCalculationType.Arithmethic:

                if (_doVctor == false && _doMinMax == false && _doAvg)
                {
                    DelgateSummUpList = SummUpAvarageArithmeticList;
                }
                if (_doVctor && _doMinMax == false && _doAvg)
                {
                    DelgateSummUpList = SummUpVectorsAndAvgArithmeticList;
                }
                if (_doVctor == false && _doMinMax && _doAvg)
                {
                    DelgateSummUpList = SummUpMinMaxAndAvgArithmeticList;
                }
                if (_doVctor && _doMinMax && _doAvg)
                {
                    DelgateSummUpList = SummUpVectorsAndMinMaxAndAvgArithmeticList;
                    return;
                }
                break;

            case AvgCalculationType.RMS:
                {
                    if (_doVctor == false && _doMinMax == false && _doAvg)
                    {
                        DelgateSummUpList = SummUpAvarageRMSList;
                    }
                    if (_doVctor && _doMinMax == false && _doAvg)
                    {
                        DelgateSummUpList = SummUpVectorsAndAvgRMSList;
                    }
                    if (_doVctor == false && _doMinMax && _doAvg)
                    {
                        DelgateSummUpList = SummUpMinMaxAndAvgRMSList;
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUpList = SummUpVectorsAndMinMaxAndAvgRMSList;
                        return;
                    }
                    break;
                }

            default:
                throw new NotSupportedException();
            }

            return;
        }

        public virtual void SummUp(List<double> values, List<double> durationList, bool doCloseSummary, int binaryIndex = 0)  // sumowanie 
        {
            // The batch switches _mode to StandardData as soon as any value is strictly positive.
            // Zero, negative or NaN values alone leave _mode unchanged.
            if (values != null && values.Count > 0)
            {
                if (values.Exists(p => p > 0))
                {
                    _mode = DataMode.StandardData;
                }
            }

            DelgateSummUpList(values, durationList, binaryIndex);

            // A duration counts only where both the value and the duration are real numbers,
            // matching the NaN skip in the averaging methods. For example, values {2, NaN, 3} with
            // durations {0.5, 0.5, 1} add 1.5 s.
            for (int i = 0; i < values.Count; i++)
            {
                if (!double.IsNaN(values[i]) && !double.IsNaN(durationList[i]))
                {
                    _durationInSeconds += durationList[i];                          // potrzebujemy czasu całego trwania 
                }
            }

            // The caller can close the summary together with the last batch instead of making a
            // separate call.
            if (doCloseSummary)
            {
                CloseCalculatedData();
            }
        }

        protected void SummUpVectorsList(List<double> values, List<double> durationList, int binaryIndex)
        {
            // On the first call only, capacity is preset to _numberOfCycles. When binaryIndex > 0,
            // binaryIndex - 1 zeros are prepended, so binaryIndex 3 gives two zeros and the first
            // value lands at index 2. Later calls ignore binaryIndex.
            if (_data == null)
            {
                _data = new List<double>(_numberOfCycles);
                if (binaryIndex > 0)
                {
                    for (int i = 0; i < binaryIndex - 1; i++)
                    {
                        _data.Add(0);
                    }
                }
            }
            
            // Every value is appended, NaN included, and _counter grows by one per batch, not per
            // value.
            _data.AddRange(values);
            _counter++;
        }

        public void SummUpMinMaxList(List<double> values, List<double> durationList, int binaryIndex)
        {
            // Any comparison with NaN is false, so a NaN value never becomes the minimum or
            // maximum.
            foreach (double value in values)
            {
                if (_maxValue < value)
                {
                    _maxValue = value;
                }

                if (_minValue > value)
                {
                    _minValue = value;
                }
            }
        }

        /// <summary>
        /// Vector and min/max only; neither helper touches _sumTimesDuration.
        /// </summary>
        protected void SummUpVectorsAndMinMaxList(List<double> values, List<double> durationList, int binaryIndex)
        {
            SummUpVectorsList(values, durationList, binaryIndex);
            SummUpMinMaxList(values, durationList, binaryIndex);
        }

        /// <summary>
        /// Adds value × duration, skipping pairs with a NaN. Values {2, 4} with durations {1, 3}
        /// add 14, which over the 4 s counted by SummUp is a weighted mean of 3.5.
        /// </summary>
        protected virtual void SummUpAvarageArithmeticList(List<double> values, List<double> durationList, int binaryIndex = 0)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                var duration = durationList[i];

                if (!double.IsNaN(value) && !double.IsNaN(duration))
                {
                    _sumTimesDuration += value * duration;
                }
            }
        }


        protected void SummUpVectorsAndAvgArithmeticList(List<double> values, List<double> durationList, int binaryIndex)
        {
            SummUpVectorsList(values, durationList, binaryIndex);
            SummUpAvarageArithmeticList(values,durationList, binaryIndex);
        }

        /// <summary>
        /// Gives the same min/max and weighted sum as SummUpMinMaxList followed by
        /// SummUpAvarageArithmeticList, but in a single pass over the batch.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgArithmeticList(List<double> values, List<double> durationList, int binaryIndex)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                var duration = durationList[i];

                if (_maxValue < value)
                {
                    _maxValue = value;
                }

                if (_minValue > value)
                {
                    _minValue = value;
                }

                if (!double.IsNaN(value) && !double.IsNaN(duration))
                {
                    _sumTimesDuration += value * duration;
                }
            }

        }

        /// <summary>
        /// The combined variants do not merge loops; each helper walks the whole batch on its own.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgArithmeticList(List<double> values, List<double> durationList, int binaryIndex)
        {
            SummUpVectorsList(values, durationList, binaryIndex);
            SummUpMinMaxList(values, durationList, binaryIndex);
            SummUpAvarageArithmeticList(values, durationList, binaryIndex);
        }

        /// <summary>
        /// Adds value² × duration for the RMS average. Value 3 held for 2 s adds 18, which over
        /// those 2 s is a mean square of 9, that is an RMS of 3.
        /// </summary>
        protected virtual void SummUpAvarageRMSList(List<double> values, List<double> durationList, int binaryIndex = 0)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                var duration = durationList[i];

                if (!Double.IsNaN(value) && !double.IsNaN(duration))
                {
                    _sumTimesDuration += value * value * duration;
                }
            }
        }

        protected void SummUpVectorsAndAvgRMSList(List<double> values, List<double> durationList, int binaryIndex)
        {
            SummUpVectorsList(values,durationList, binaryIndex);
            SummUpAvarageRMSList(values, durationList, binaryIndex);
        }

        /// <summary>
        /// Single-pass form of SummUpMinMaxList followed by SummUpAvarageRMSList. Min/max still
        /// sees durations that are NaN, while the squared sum skips those pairs.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMSList(List<double> values, List<double> durationList, int binaryIndex)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                var duration = durationList[i];

                if (_maxValue < value)
                {
                    _maxValue = value;
                }

                if (_minValue > value)
                {
                    _minValue = value;
                }

                if (!double.IsNaN(value) && !double.IsNaN(duration))
                {
                    _sumTimesDuration += value * value * duration;
                }
            }
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMSList(List<double> values, List<double> durationList, int binaryIndex)
        {
            SummUpVectorsList(values,durationList,binaryIndex);
            SummUpMinMaxList(values, durationList, binaryIndex);
            SummUpAvarageRMSList(values, durationList, binaryIndex);
        }
    }
}
