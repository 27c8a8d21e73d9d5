/*
 * Accumulates samples per harmonic number into HarmonicData records and turns them into per-cycle
 * binary signals and per-interval summary signals. Each AddQuantity call sets the vector, min/max
 * and average flags. It then binds DelgateSummUp and DelgateSummUpZero to the combined routine for
 * the current flags, taking the Source or Load min/max variant from the constructor's
 * isSourceType. SummUp creates a harmonic's record on demand and passes every sample to whatever
 * routine AddQuantity bound. GetBinaryComputedSignalsAllHarmonics reads the current per-harmonic
 * records. GetSummaryComputedSignalAllHarmonics walks the inherited per-interval lists
 * _harmonicsDataList, _isAllZeroStateList and _durationInSecondsList.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class CalculatedDataAllHarmonicPF : CalculatedDataAllHarmonic
    {
        /// <summary>
        /// Set once in the constructor. True selects the Source min/max rules and false the Load
        /// rules in every combination that tracks min/max.
        /// </summary>
        private bool _isSourceType;
        public CalculatedDataAllHarmonicPF(int numberOfharmonics, int numberOfCycles, AvgCalculationType avgType, bool isSourceType)
            : base(numberOfharmonics, numberOfCycles, avgType)
        {
            _isSourceType = isSourceType;
        }

        /// <summary>
        /// Flags accumulate across calls, so Vector followed by QMAX ends with the
        /// vectors-and-min/max routine bound. Quantities outside the four listed leave the flags
        /// alone but still re-run the selection below.
        /// </summary>
        public override void AddQuantity(QuantityEnum quantity)
        {
            switch (quantity)
            {

                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;
                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;
            }

            // Combinations without an average are bound here whatever _avgType is. If no flag has
            // been set yet, this method assigns neither delegate.
            if (_doVctor && !_doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpVectors;
                DelgateSummUpZero = SummUpVectors;
            }

            else if (!_doVctor && _doMinMax && !_doAvg)
            {
                if (_isSourceType)
                {
                    DelgateSummUp = SummUpMinMaxSource;
                    DelgateSummUpZero = SummUpMinMaxSource;
                }
                else
                {
                    DelgateSummUp = SummUpMinMaxLoad;
                    DelgateSummUpZero = SummUpMinMaxLoad;
                }
            }

            else if (_doVctor && _doMinMax && !_doAvg)
            {
                if (_isSourceType)
                {
                    DelgateSummUp = SummUpVectorsAndMinMaxSource;
                    DelgateSummUpZero = SummUpVectorsAndMinMaxSource;
                }
                else
                {
                    DelgateSummUp = SummUpVectorsAndMinMaxLoad;
                    DelgateSummUpZero = SummUpVectorsAndMinMaxLoad;
                }

            }

            // Combinations that include an average depend on the averaging type. Any type other
            // than Arithmetic or RMS throws NotSupportedException, even when no average was
            // requested, and it does so after the flags and any non-average delegate above have
            // been set.
            switch (_avgType)
            {
                case AvgCalculationType.Arithmetic:
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpAvarageArithmetic;
                        DelgateSummUpZero = SummUpAvarageArithmetic;
                    }
                    else if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgArithmetic;
                        DelgateSummUpZero = SummUpVectorsAndAvgArithmetic;
                    }
                    else if (!_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = SummUpMinMaxAndAvgArithmeticSource;
                            DelgateSummUpZero = SummUpMinMaxAndAvgArithmeticSource;
                        }
                        else
                        {
                            DelgateSummUp = SummUpMinMaxAndAvgArithmeticLoad;
                            DelgateSummUpZero = SummUpMinMaxAndAvgArithmeticLoad;
                        }
                    }
                    else if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = SummUpVectorsAndMinMaxAndAvgArithmeticSource;
                            DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmeticSource;
                        }
                        else
                        {
                            DelgateSummUp = SummUpVectorsAndMinMaxAndAvgArithmeticLoad;
                            DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmeticLoad;
                        }
                    }


                    break;
                case AvgCalculationType.RMS:

                    // Under RMS, DelgateSummUp gets the RMS routine while DelgateSummUpZero gets
                    // the matching arithmetic routine, in each of the four average combinations.
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpAvarageRMS;
                        DelgateSummUpZero = SummUpAvarageArithmetic;
                    }
                    else if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgRMS;
                        DelgateSummUpZero = SummUpVectorsAndAvgArithmetic;
                    }
                    else if (!_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = SummUpMinMaxAndAvgRMSSource;
                            DelgateSummUpZero = SummUpMinMaxAndAvgArithmeticSource;
                        }
                        else
                        {
                            DelgateSummUp = SummUpMinMaxAndAvgRMSLoad;
                            DelgateSummUpZero = SummUpMinMaxAndAvgArithmeticLoad;
                        }
                    }
                    else if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = SummUpVectorsAndMinMaxAndAvgRMSSource;
                            DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmeticSource;
                        }
                        else
                        {
                            DelgateSummUp = SummUpVectorsAndMinMaxAndAvgRMSLoad;
                            DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmeticLoad;
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Creates a harmonic's record the first time that harmonic number is seen. Sum starts at
        /// 0, min and max start at NaN, and the mode starts as AllZeros.
        /// </summary>
        public override void SummUp(int harmonicNumber, double value, double duration)
        {
            HarmonicData harmonicData;
            if (!_harmonicsData.TryGetValue(harmonicNumber, out harmonicData))
            {
                harmonicData = new HarmonicData(harmonicNumber);
                // The per-cycle vector is prepared only when vectors were requested; sum, min, max
                // and mode are initialised in every case.
                if (_doVctor)
                {
                    harmonicData.InitiateVector(_numberOfCycles);
                }
                harmonicData.SumValue = 0;
                harmonicData.MaxValue = double.NaN;
                harmonicData.MinValue = double.NaN;
                harmonicData.Mode = DataMode.AllZeros;
                _harmonicsData.Add(harmonicNumber, harmonicData);
            }

            // Mode only moves from AllZeros to StandardData here, on the first non-NaN value, and
            // a later NaN never sets it back.
            if (harmonicData.Mode != DataMode.StandardData && !double.IsNaN(value))
            {
                harmonicData.Mode = DataMode.StandardData;
            }

            // Hands the record and sample to the routine bound by AddQuantity, which does all the
            // accumulation.
            DelgateSummUp.Invoke(harmonicData, value, duration);
        }

        /// <summary>
        /// With a nonzero duration, MaxValue ends up holding the smallest value and MinValue the
        /// largest, because MaxValue is replaced when it exceeds the value and MinValue when it is
        /// below it. Example with a nonzero duration and values 0.8, 0.6, 0.9: MaxValue goes 0.8,
        /// 0.6, 0.6 and MinValue goes 0.8, 0.8, 0.9. A NaN value fails both comparisons, so it is
        /// stored only while a field is NaN or the duration is 0.
        /// </summary>
        protected void SummUpMinMaxLoad(HarmonicData harmonicData, double value, double duration)
        {
            // While _durationInSeconds is 0, each value overwrites both fields. The initial NaN
            // values are replaced by the first sample.
            if (double.IsNaN(harmonicData.MaxValue) || harmonicData.MaxValue > value || _durationInSeconds == 0)
            {
                harmonicData.MaxValue = value;
            }

            if ((double.IsNaN(harmonicData.MinValue) || harmonicData.MinValue < value || _durationInSeconds == 0))
            {
                harmonicData.MinValue = value;
            }

        }

        /// <summary>
        /// Sign-aware tracking. Once a negative value has been seen, MaxValue holds the negative
        /// value closest to zero and ignores positives; until then it holds the largest
        /// non-negative value. MinValue mirrors this: once a non-negative value has been seen, it
        /// holds the smallest non-negative value and ignores negatives; until then it holds the
        /// most negative value.
        /// </summary>
        protected void SummUpMinMaxSource(HarmonicData harmonicData, double value, double duration)
        {
            if (_durationInSeconds != 0)
            {

                // Example with a nonzero duration and values 0.9, 0.5, -0.7, -0.3, 0.95. MaxValue
                // goes 0.9, 0.9, -0.7, -0.3 and then ignores 0.95. MinValue goes 0.9, 0.5 and then
                // ignores the negatives and 0.95.
                if (harmonicData.MaxValue < 0)
                {
                    if (value < 0)
                    {
                        if (value > harmonicData.MaxValue)
                        {
                            harmonicData.MaxValue = value;
                        }
                    }

                }
                else
                {
                    // A NaN MaxValue fails the < 0 test and lands in this branch, so the first
                    // value replaces it. A NaN value fails every test and leaves a non-NaN field
                    // unchanged.
                    if ((value < 0 || double.IsNaN(harmonicData.MaxValue)))
                    {
                        harmonicData.MaxValue = value;
                    }
                    else if (value > harmonicData.MaxValue)
                    {
                        harmonicData.MaxValue = value;
                    }
                }


                if (harmonicData.MinValue >= 0)
                {
                    if (value >= 0)
                    {
                        if (value < harmonicData.MinValue)
                        {
                            harmonicData.MinValue = value;
                        }
                    }
                }
                else
                {
                    // A NaN MinValue fails the >= 0 test and lands in this branch, so the first
                    // value replaces it.
                    if ((value >= 0 || double.IsNaN(harmonicData.MinValue)))
                    {
                        harmonicData.MinValue = value;
                    }
                    else
                    {
                        if (value < harmonicData.MinValue)
                        {
                            harmonicData.MinValue = value;
                        }
                    }



                }
            }
            else
            {
                // While _durationInSeconds is 0, both fields simply take the value, NaN included,
                // discarding anything tracked so far.
                harmonicData.MaxValue = value;
                harmonicData.MinValue = value;
            }
        }

        /// <summary>
        /// The combined routines always run the steps in the same order: vector, then min/max, then
        /// average. Min/max therefore reads _durationInSeconds before the average step runs for the
        /// same sample.
        /// </summary>
        protected void SummUpVectorsAndMinMaxLoad(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxLoad(harmonicData, value, duration);

        }

        protected void SummUpVectorsAndMinMaxSource(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxSource(harmonicData, value, duration);

        }

        /// <summary>
        /// The four min/max-plus-average combinations are virtual so a subclass can replace them;
        /// the combinations that include vectors are not.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgArithmeticLoad(HarmonicData harmonicData, double value, double duration)
        {
            SummUpMinMaxLoad(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }

        protected virtual void SummUpMinMaxAndAvgArithmeticSource(HarmonicData harmonicData, double value, double duration)
        {
            SummUpMinMaxSource(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }

        protected virtual void SummUpMinMaxAndAvgRMSLoad(HarmonicData harmonicData, double value, double duration)
        {
            SummUpMinMaxLoad(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        protected virtual void SummUpMinMaxAndAvgRMSSource(HarmonicData harmonicData, double value, double duration)
        {
            SummUpMinMaxSource(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgArithmeticLoad(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxLoad(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgArithmeticSource(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxSource(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMSLoad(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxLoad(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMSSource(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMaxSource(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        /// <summary>
        /// Builds one binary signal per recorded harmonic from the current records, each with a
        /// parameter cloned for its harmonic number. The returned list always holds at least one
        /// signal.
        /// </summary>
        public override List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter standardParameter)
        {
            List<BinaryComputedSignal> binaryComputedSignalList = new List<BinaryComputedSignal>(_harmonicsData.Count);
            foreach (HarmonicData data in _harmonicsData.Values)
            {
                BinaryComputedSignal binary = new BinaryComputedSignal();
                var list = new List<double>();
                // Short vectors are padded at the front with NaN so the real samples sit at the
                // end. For 10 cycles and 7 samples, the array is 3 NaN followed by the 7 values;
                // longer vectors are kept whole.
                if (data.Vector.Count < _numberOfCycles)
                {
                    var d = _numberOfCycles - data.Vector.Count;
                    for (int i = 0; i < d; i++)
                    {
                        list.Add(double.NaN);
                    }
                }
                list.AddRange(data.Vector);
                binary.AttributeVectors = list.ToArray();
                binary.MaxValue = data.MaxValue;
                binary.MinValue = data.MinValue;
                // The average is SumValue divided by _durationInSeconds, with no square root for
                // either averaging type.
                binary.SetAvg(data.SumValue / _durationInSeconds);
                var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(data.Harmonic);
                binary.Parameter = newParameter;
                binaryComputedSignalList.Add(binary);
            }

            // Placeholder when no sample was ever summed: an all-NaN vector of _numberOfCycles
            // entries for harmonic 1, with min and max 0 and an average of 0 over the duration.
            if (binaryComputedSignalList.Count == 0)
            {
                int numberOfHarmonic = 1;
                BinaryComputedSignal binary = new BinaryComputedSignal();
                var list = new List<double>();
                for (int i = 0; i < _numberOfCycles; i++)
                {
                    list.Add(double.NaN);
                }
                binary.AttributeVectors = list.ToArray();
                binary.MaxValue = 0;
                binary.MinValue = 0;
                binary.SetAvg(0 / _durationInSeconds);
                var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(numberOfHarmonic);
                binary.Parameter = newParameter;

                binaryComputedSignalList.Add(binary);
            }

            return binaryComputedSignalList;
        }

        /// <summary>
        /// Index i of _harmonicsDataList, _isAllZeroStateList and _durationInSecondsList describes
        /// the same interval, and i is stored in every signal produced for it. The capacity of 50
        /// per interval is only a preallocation.
        /// </summary>
        public override List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter standardParameter)
        {
            List<SummaryComputedSignal> summaryComputedSignalList = new List<SummaryComputedSignal>(50 * _harmonicsDataList.Count);

            for (int i = 0; i < _harmonicsDataList.Count; i++)
            {
                // An all-zero interval yields exactly one NaN signal tied to harmonic 1, whatever
                // the quantity, so the quantity check below is skipped for it.
                if (_isAllZeroStateList[i])
                {
                    double val = double.NaN;
                    var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(1);
                    SummaryComputedSignal summaryComputedSignal = new SummaryComputedSignal(i, newParameter, val);
                    summaryComputedSignalList.Add(summaryComputedSignal);

                }
                else
                {
                    var harmonicsData = _harmonicsDataList[i];


                    switch (standardParameter.Quantity)
                    {
                        case QuantityEnum.QMIN:

                            // Harmonics still in AllZeros mode produce no signal at all, so an
                            // interval can contribute fewer entries than it has harmonics.
                            foreach (HarmonicData harmonicsValue in harmonicsData.Values)
                            {
                                double val = double.NaN;
                                if (harmonicsValue.Mode != DataMode.AllZeros)
                                {
                                    val = harmonicsValue.MinValue;
                                    var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicsValue.Harmonic);
                                    SummaryComputedSignal summaryComputedSignal = new SummaryComputedSignal(i, newParameter, val);
                                    summaryComputedSignalList.Add(summaryComputedSignal);
                                }
                            }
                            break;
                        case QuantityEnum.QMAX:

                            foreach (HarmonicData harmonicsValue in harmonicsData.Values)
                            {
                                double val = double.NaN;

                                if (harmonicsValue.Mode != DataMode.AllZeros)
                                {
                                    // MaxValue is reported as stored, so it follows whichever
                                    // Source or Load rule accumulated it.
                                    val = harmonicsValue.MaxValue;
                                    var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicsValue.Harmonic);
                                    SummaryComputedSignal summaryComputedSignal = new SummaryComputedSignal(i, newParameter, val);
                                    summaryComputedSignalList.Add(summaryComputedSignal);
                                }

                            }
                            break;

                        case QuantityEnum.QAVG:
                            // avg is declared once per interval, but every harmonic that reaches
                            // the constructor below assigns it first, so no value carries over
                            // between harmonics.
                            double avg = double.NaN;

                            foreach (HarmonicData harmonicsValue in harmonicsData.Values)
                            {
                                if (harmonicsValue.Mode != DataMode.AllZeros)
                                {


                                    // Arithmetic divides the interval's sum by its duration, and
                                    // RMS takes the square root of that quotient. Example: a sum
                                    // of 50 over a duration of 2 gives 25 arithmetic or 5 RMS. A
                                    // zero duration gives NaN.
                                    if (_durationInSecondsList[i] != 0)
                                    {
                                        switch (_avgType)
                                        {
                                            case AvgCalculationType.Arithmetic:
                                                avg = harmonicsValue.SumValue / _durationInSecondsList[i];
                                                break;
                                            case AvgCalculationType.RMS:
                                                avg = harmonicsValue.SumValue / _durationInSecondsList[i];
                                                avg = Math.Sqrt(avg);
                                                break;
                                            default:
                                                throw new NotSupportedException();
                                        }

                                    }
                                    else
                                    {
                                        avg = double.NaN;
                                    }

                                    var newParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicsValue.Harmonic);
                                    SummaryComputedSignal summaryComputedSignal = new SummaryComputedSignal(i, newParameter, avg);
                                    summaryComputedSignalList.Add(summaryComputedSignal);
                                }
                            }
                            break;
                        default:
                            // Only QMIN, QMAX and QAVG are accepted here. Vector or anything else
                            // throws, unless every interval was all-zero.
                            throw new Exception(@"Not Valid Quantity " + standardParameter.Quantity.ToString());
                    }
                }
            }
            return summaryComputedSignalList;
        }
    }
}
