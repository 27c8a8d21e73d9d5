/*
 * Accumulates samples for every harmonic of a measurement over successive intervals and turns them
 * into binary (per-cycle vector) and summary (min, max, average) computed signals. AddQuantity
 * must run first: it records which of vector, min/max and average are wanted and binds the two
 * accumulator delegates. SummUp and SummUpZero then feed samples into a live dictionary keyed by
 * harmonic number, while AddDuration grows the interval length. CloseCalculatedData moves the live
 * state into parallel snapshot lists and clears it. The binary getter reads the live state; the
 * summary getters read the snapshots.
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
    /// <summary>
    /// Serves only the all-harmonics getters of ICalculatedData; its single-signal, angle and
    /// waveform getters throw NotSupportedException.
    /// </summary>
    public class CalculatedDataAllHarmonic : ICalculatedData
    {

        #region Fields

        /// <summary>
        /// Expected length of each per-cycle vector: new entries size their vector with it, and the
        /// binary getter left-pads shorter vectors up to it.
        /// </summary>
        protected int _numberOfCycles;
        protected int _numberOfHarmonics;
        /// <summary>
        /// Live accumulation for the open interval, keyed by harmonic number; CloseCalculatedData
        /// copies it into a snapshot and then clears it.
        /// </summary>
        protected Dictionary<int, HarmonicData> _harmonicsData;
        /// <summary>
        /// Sum of the durations passed to AddDuration in the open interval. It divides SumValue for
        /// averages, and while it is still 0 the min/max routines overwrite Max and Min instead of
        /// comparing against them.
        /// </summary>
        protected double _durationInSeconds;
        /// <summary>
        /// Fixed at construction; RMS makes the average accumulators square each value and the
        /// summary getters take a square root of the averaged sum.
        /// </summary>
        protected AvgCalculationType _avgType;

        /// <summary>
        /// These four lists are parallel: entry i of each is written by the i-th
        /// CloseCalculatedData call, and i is the index given to every SummaryComputedSignal built
        /// from that snapshot.
        /// </summary>
        protected List<Dictionary<int, HarmonicData>> _harmonicsDataList;
        protected List<double> _durationInSecondsList;
        protected List<CalculatedStatus> _statusList;
        protected List<bool> _isAllZeroStateList;

        /// <summary>
        /// Accumulator used by SummUp, chosen by AddQuantity. It stays null until AddQuantity has
        /// switched on at least one of vector, min/max or average, so a SummUp before that throws
        /// NullReferenceException.
        /// </summary>
        protected delegate_SummUp DelgateSummUp;
        /// <summary>
        /// Accumulator used by SummUpZero. It matches DelgateSummUp except under RMS averaging,
        /// where the arithmetic variant is bound so harmonic 0 is summed linearly rather than
        /// squared.
        /// </summary>
        protected delegate_SummUp DelgateSummUpZero;

        /// <summary>
        /// Set by AddQuantity and never cleared in this class; neither Reset nor ResetValues
        /// touches them or the delegates.
        /// </summary>
        protected bool _doVctor;
        protected bool _doMinMax;
        protected bool _doAvg;

        #endregion

        /// <summary>
        /// Reset builds the empty dictionary and lists, so the instance can accept samples once
        /// AddQuantity has bound the accumulators.
        /// </summary>
        public CalculatedDataAllHarmonic(int numberOfharmonics, int numberOfCycles, AvgCalculationType avgType)
        {
            _numberOfCycles = numberOfCycles;
            _numberOfHarmonics = numberOfharmonics;
            _avgType = avgType;
            Reset();
        }

        #region Properties

        private CalculatedStatus _status;

        /// <summary>
        /// Set by the caller for the open interval; CloseCalculatedData appends it to StatusList,
        /// and ResetValues returns it to Ok.
        /// </summary>
        public CalculatedStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public List<CalculatedStatus> StatusList
        {
            get { return _statusList; }
        }

        /// <summary>
        /// Keys of the live dictionary only, so this is empty right after CloseCalculatedData.
        /// </summary>
        public IEnumerable<int> HarmonicsInCollection
        {
            get { return _harmonicsData.Keys; }
        }

        #endregion

        /// <summary>
        /// Flags accumulate across calls, and each call re-selects the delegate pair from the
        /// combined flags. Example: AddQuantity(QMAX) then AddQuantity(QAVG) with RMS binds
        /// SummUpMinMaxAndAvgRMS and SummUpMinMaxAndAvgArithmetic. A quantity outside Vector, QMAX,
        /// QMIN and QAVG changes no flag.
        /// </summary>
        public virtual void AddQuantity(QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
                case QuantityEnum.QMAX:
                case QuantityEnum.QMIN:
                    _doMinMax = true;
                    break;
                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;
                default:
                    break;
            }

            // The three blocks without averaging do not depend on the avg type; every combination
            // that includes averaging is handled in the switch below.
            if (_doVctor && !_doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpVectors;
                DelgateSummUpZero = SummUpVectors;
            }

            if (!_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpMinMax;
                DelgateSummUpZero = SummUpMinMax;
            }

            if (_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpVectorsAndMinMax;
                DelgateSummUpZero = SummUpVectorsAndMinMax;
            }

            // An avg type other than Arithmetic or RMS throws here on every call, even when no
            // average was requested.
            switch (_avgType)
            {
                case AvgCalculationType.Arithmetic:

                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpAvarageArithmetic;
                        DelgateSummUpZero = SummUpAvarageArithmetic;
                    }

                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgArithmetic;
                        DelgateSummUpZero = SummUpVectorsAndAvgArithmetic;
                    }

                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpMinMaxAndAvgArithmetic;
                        DelgateSummUpZero = SummUpMinMaxAndAvgArithmetic;
                    }

                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgArithmetic;
                        DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmetic;
                    }

                    break;
                // Under RMS the zero-harmonic path keeps the arithmetic accumulator, so the values
                // fed through SummUpZero are summed without squaring.
                case AvgCalculationType.RMS:

                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpAvarageRMS;
                        DelgateSummUpZero = SummUpAvarageArithmetic;
                    }

                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndAvgRMS;
                        DelgateSummUpZero = SummUpVectorsAndAvgArithmetic;
                    }

                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpMinMaxAndAvgRMS;
                        DelgateSummUpZero = SummUpMinMaxAndAvgArithmetic;
                    }

                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        DelgateSummUp = SummUpVectorsAndMinMaxAndAvgRMS;
                        DelgateSummUpZero = SummUpVectorsAndMinMaxAndAvgArithmetic;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Finds or lazily creates the entry for the harmonic, updates its mode, and then lets the
        /// bound accumulator update vector, min/max and sum.
        /// </summary>
        public virtual void SummUp(int harmonicNumber, double value, double duration)
        {
            HarmonicData harmonicData;
            if (!_harmonicsData.TryGetValue(harmonicNumber, out harmonicData))
            {
                // A new entry starts with 0 in SumValue, MaxValue and MinValue; the min/max
                // accumulators replace those seeds only while _durationInSeconds is still 0.
                harmonicData = new HarmonicData(harmonicNumber);
                if (_doVctor)
                {
                    harmonicData.InitiateVector(_numberOfCycles);
                }
                harmonicData.SumValue = 0;
                harmonicData.MaxValue = 0;
                harmonicData.MinValue = 0;

                harmonicData.Mode = DataMode.AllZeros;
                _harmonicsData.Add(harmonicNumber, harmonicData);
            }

            // An entry stays AllZeros until a non-zero, non-NaN value arrives and never reverts
            // within the interval. The summary getters skip AllZeros entries, and a snapshot whose
            // entries are all AllZeros is reported as a single zero signal.
            if (harmonicData.Mode != DataMode.StandardData && value != 0 && !(Double.IsNaN(value)))
            {
                harmonicData.Mode = DataMode.StandardData;
            }

            DelgateSummUp(harmonicData, value, duration);

        }

        /// <summary>
        /// Separate from the accumulators: their duration argument weights SumValue but is never
        /// added here, so the caller must report the interval length through this method.
        /// </summary>
        public void AddDuration(double duration)
        {
            _durationInSeconds += duration;
        }

        /// <summary>
        /// Same flow as SummUp, but it always targets harmonic 0 and goes through
        /// DelgateSummUpZero.
        /// </summary>
        public void SummUpZero(double value, double duration)
        {
            int harmonicNumber = 0;
            HarmonicData harmonicData;

            if (!_harmonicsData.TryGetValue(harmonicNumber, out harmonicData))
            {
                harmonicData = new HarmonicData(harmonicNumber);
                if (_doVctor)
                {
                    harmonicData.InitiateVector(_numberOfCycles);
                }
                harmonicData.SumValue = 0;
                harmonicData.MaxValue = 0;
                harmonicData.MinValue = 0;
                harmonicData.Mode = DataMode.AllZeros;
                _harmonicsData.Add(harmonicNumber, harmonicData);
            }

            // There is no NaN check here, and because NaN != 0 is true, a NaN value also switches
            // the entry to StandardData.
            if (harmonicData.Mode != DataMode.StandardData && value != 0)
            {
                harmonicData.Mode = DataMode.StandardData;
            }

            DelgateSummUpZero(harmonicData, value, duration);
        }

        /// <summary>
        /// Affects only entries created afterwards and the padding length used by the binary
        /// getter; vectors that already exist keep their size.
        /// </summary>
        public void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }

        /// <summary>
        /// Full reset that also discards every snapshot list. Quantity flags and bound delegates
        /// are kept, so AddQuantity need not be repeated.
        /// </summary>
        public virtual void Reset()
        {
            _harmonicsData = new Dictionary<int, HarmonicData>();
            _status = CalculatedStatus.Ok;
            _durationInSeconds = 0;
            _harmonicsDataList = new List<Dictionary<int, HarmonicData>>();
            _durationInSecondsList = new List<double>();
            _statusList = new List<CalculatedStatus>();
            _isAllZeroStateList = new List<bool>();
        }

        /// <summary>
        /// Clears only the open interval's state and keeps the snapshot history, so the summary
        /// getters still see every interval closed so far.
        /// </summary>
        public void ResetValues()
        {
            _harmonicsData.Clear();
            _status = CalculatedStatus.Ok;
            _durationInSeconds = 0;

        }

        /// <summary>
        /// Ends the open interval by appending one entry to each of the four parallel lists,
        /// keeping them the same length, and then clears the live state.
        /// </summary>
        public virtual void CloseCalculatedData()
        {
            var allZeros = false;

            // The snapshot is all-zero when nothing was recorded or when every entry is still
            // AllZeros; a single StandardData entry clears the flag.
            if (_harmonicsData.Count == 0)
            {
                allZeros = true;
            }
            else
            {
                allZeros = true;
                foreach (var item in _harmonicsData.Values)
                {
                    if (item.Mode != DataMode.AllZeros)
                    {
                        allZeros = false;
                        break;
                    }
                }
            }
            // A separate dictionary is stored, so the Clear in ResetValues empties only the live
            // one and leaves the snapshot's entries in place.
            var _harmonicsDataCopy = new Dictionary<int, HarmonicData>(_harmonicsData);
            _harmonicsDataList.Add(_harmonicsDataCopy);
            _durationInSecondsList.Add(_durationInSeconds);
            _statusList.Add(_status);
            _isAllZeroStateList.Add(allZeros);
            ResetValues();
        }

        /// <summary>
        /// Reads the live dictionary, not the snapshots, so it must be called before
        /// CloseCalculatedData clears the interval. It returns one signal per reported harmonic, or
        /// a single all-zero placeholder when none is reported.
        /// </summary>
        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter standardParameter)
        {
            List<BinaryComputedSignal> result = new List<BinaryComputedSignal>(_harmonicsData.Count);
            foreach (var harmonicData in _harmonicsData.Values)
            {
                // Frequency groups never report harmonics 0 and 1; the same skip appears in the
                // per-harmonic summary getter.
                if ((standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency) && (harmonicData.Harmonic == 0 || harmonicData.Harmonic == 1))
                {
                    continue;
                }
                var computedData = new BinaryComputedSignal();

                List<double> emptyVectors = new List<double>();
                // Pads at the front with zeros. Example: _numberOfCycles 10 and 7 stored values
                // give 3 zeros followed by the 7 values; a vector that is longer is passed through
                // whole.
                if (harmonicData.Vector.Count < _numberOfCycles)
                {
                    var emptyCounter = _numberOfCycles - harmonicData.Vector.Count;
                    for (int i = 0; i < emptyCounter; i++)
                    {
                        emptyVectors.Add(0.0);
                    }
                }

                emptyVectors.AddRange(harmonicData.Vector);

                computedData.AttributeVectors = emptyVectors.ToArray();
                computedData.MaxValue = harmonicData.MaxValue;
                computedData.MinValue = harmonicData.MinValue;
                // The average is the duration-weighted SumValue divided by the interval length
                // recorded through AddDuration.
                computedData.SetAvg(harmonicData.SumValue / _durationInSeconds);

                // Each signal gets its own clone of the parameter carrying this entry's harmonic
                // number.
                var signalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicData.Harmonic);
                computedData.Parameter = signalParameter;
                result.Add(computedData);
            }

            // Also reached when every entry was skipped, such as a frequency group holding only
            // harmonics 0 and 1. The placeholder uses harmonic 1, or 2 for frequency groups since
            // those never report 0 and 1.
            if (result.Count == 0)
            {
                int harmonic = 1;

                if (standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency)
                {
                    harmonic = 2;
                }
                var computedData = new BinaryComputedSignal();

                List<double> emptyVectors = new List<double>();
                
                {
                    var emptyCounter = _numberOfCycles;
                    for (int i = 0; i < emptyCounter; i++)
                    {
                        emptyVectors.Add(0.0);
                    }
                }

                computedData.AttributeVectors = emptyVectors.ToArray();
                computedData.MaxValue = 0;
                computedData.MinValue = 0;
                computedData.SetAvg(0 / _durationInSeconds);

                var signalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonic);
                computedData.Parameter = signalParameter;
                result.Add(computedData);
            }

            return result;
        }

        /// <summary>
        /// Walks every closed interval and emits signals only for the quantity named in
        /// standardParameter: minimum, maximum or average per reported harmonic.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter standardParameter)
        {
            var result = new List<SummaryComputedSignal>(50 * _harmonicsDataList.Count);

            for (int i = 0; i < _harmonicsDataList.Count; i++)
            {
                // An all-zero interval yields one 0 value at harmonic 1, or 2 for frequency
                // groups, so each interval appears in the output at least once.
                if (_isAllZeroStateList[i])
                {
                    int harmonic = 1;

                    if (standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency)
                    {
                        harmonic = 2;
                    }
                    var value = 0.0;
                    var newSignalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonic);
                    var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, value);
                    result.Add(newSummaryComputedSignal);
                }
                else
                {
                    var harmonicDataList = _harmonicsDataList[i];
                    // Any other quantity reaches the final else and throws; only QMIN, QMAX and
                    // QAVG are served.
                    if (standardParameter.Quantity == QuantityEnum.QMIN)
                    {
                        foreach (var harmonicData in harmonicDataList.Values)
                        {
                            if ((standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency) && (harmonicData.Harmonic == 0 || harmonicData.Harmonic == 1))
                            {
                                continue;
                            }
                            var value = 0.0;
                            // AllZeros entries are left out, so an interval that is not all-zero
                            // can still omit some harmonics.
                            if (harmonicData.Mode != DataMode.AllZeros)
                            {
                                value = harmonicData.MinValue;

                                var newSignalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicData.Harmonic);
                                var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, value);
                                result.Add(newSummaryComputedSignal);
                            }

                        }
                    }
                    else if (standardParameter.Quantity == QuantityEnum.QMAX)
                    {
                        foreach (var harmonicData in harmonicDataList.Values)
                        {

                            if ((standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency) && (harmonicData.Harmonic == 0 || harmonicData.Harmonic == 1))
                            {
                                continue;
                            }
                            var value = 0.0;
                            if (harmonicData.Mode != DataMode.AllZeros)
                            {
                                value = harmonicData.MaxValue;

                                var newSignalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicData.Harmonic);
                                var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, value);
                                result.Add(newSummaryComputedSignal);
                            }
                        }
                    }
                    else if (standardParameter.Quantity == QuantityEnum.QAVG)
                    {
                        // Several harmonics are skipped here: 0 and 1 for frequency groups and 0
                        // for current. Each entry that remains writes avg before it is emitted.
                        double avg = 0;
                        foreach (var harmonicData in harmonicDataList.Values)
                        {
                            if ((standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency) && (harmonicData.Harmonic == 0 || harmonicData.Harmonic == 1))
                            {
                                continue;
                            }

                            if (standardParameter.Group == Group.Current && harmonicData.Harmonic == 0)
                            {
                                continue;
                            }

                            if (harmonicData.Mode != DataMode.AllZeros)
                            {
                                // A zero interval duration reports 0 instead of dividing.
                                if (_durationInSecondsList[i] != 0.0)
                                {
                                    // DC at harmonic 0 is always a plain duration-weighted mean.
                                    // This matches SummUpZero, which sums linearly even under RMS.
                                    if (harmonicData.Harmonic == 0 && standardParameter.Group == Group.Dc)
                                    {
                                        avg = harmonicData.SumValue / _durationInSecondsList[i];
                                    }
                                    else
                                    {

                                        // Example with samples 3 and 4 of 0.5 s each and a 1 s
                                        // interval: Arithmetic gives 3*0.5+4*0.5=3.5; RMS sums
                                        // 9*0.5+16*0.5=12.5 and takes its square root, about
                                        // 3.536.
                                        switch (_avgType)
                                        {
                                            case AvgCalculationType.Arithmetic:
                                                avg = harmonicData.SumValue / _durationInSecondsList[i];
                                                break;
                                            case AvgCalculationType.RMS:
                                                avg = harmonicData.SumValue / _durationInSecondsList[i];
                                                avg = Math.Sqrt(avg);
                                                break;
                                            default:
                                                throw new NotSupportedException();
                                        }
                                    }
                                }
                                else
                                {
                                    avg = 0;
                                }

                                var newSignalParameter = (StandardMeasurementParameter)standardParameter.CloneWithDiffrentHarmonic(harmonicData.Harmonic);
                                var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, avg);
                                result.Add(newSummaryComputedSignal);
                            }

                        }
                    }
                    else
                    {
                        // Reached for any quantity other than QMIN, QMAX or QAVG.
                        throw new Exception("Not Valid Quantity " + standardParameter.Quantity.ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For each closed interval, emits a QMAX, QMIN and QAVG triple per reported harmonic, each
        /// on its own clone of the parameter. The list capacity assumes one triple per interval.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter standardParameter)
        {
            var result = new List<SummaryComputedSignal>(_statusList.Count * 3);

            for (int i = 0; i < _harmonicsDataList.Count; i++)
            {
                // An all-zero interval yields one triple of zeros at harmonic 1, or 2 for
                // frequency groups.
                if (_isAllZeroStateList[i])
                {
                    int harmonic = 1;

                    if (standardParameter.Group == Group.FREQ || standardParameter.Group == Group.InterHarmonicFrequency)
                    {
                        harmonic = 2;
                    }
                    var value = 0.0;
                    var newSignalParameter = (StandardMeasurementParameter)standardParameter.Clone();
                    newSignalParameter.Quantity = QuantityEnum.QMAX;
                    newSignalParameter.HarmonicNum = harmonic;
                    var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, value);
                    result.Add(newSummaryComputedSignal);

                    var newSignalParameter2 = (StandardMeasurementParameter)standardParameter.Clone();
                    newSignalParameter2.Quantity = QuantityEnum.QMIN;
                    newSignalParameter2.HarmonicNum = harmonic;
                    var newSummaryComputedSignal2 = new SummaryComputedSignal(i, newSignalParameter2, value);
                    result.Add(newSummaryComputedSignal2);

                    var newSignalParameter3 = (StandardMeasurementParameter)standardParameter.Clone();
                    newSignalParameter3.Quantity = QuantityEnum.QAVG;
                    newSignalParameter3.HarmonicNum = harmonic;
                    var newSummaryComputedSignal3 = new SummaryComputedSignal(i, newSignalParameter3, value);
                    result.Add(newSummaryComputedSignal3);


                }
                else
                {

                    // This getter has no group-based skipping and no DC special case, so the
                    // configured avg type applies to every harmonic, harmonic 0 included.
                    foreach (var harmonicData in _harmonicsDataList[i].Values)
                    {
                        if (harmonicData.Mode != DataMode.AllZeros)
                        {
                            double value = 0;
                            value = harmonicData.MaxValue;

                            var newSignalParameter = (StandardMeasurementParameter)standardParameter.Clone();
                            newSignalParameter.Quantity = QuantityEnum.QMAX;
                            newSignalParameter.HarmonicNum = harmonicData.Harmonic;
                            var newSummaryComputedSignal = new SummaryComputedSignal(i, newSignalParameter, value);
                            result.Add(newSummaryComputedSignal);


                            value = 0;
                            value = harmonicData.MinValue;

                            var newSignalParameter2 = (StandardMeasurementParameter)standardParameter.Clone();
                            newSignalParameter2.Quantity = QuantityEnum.QMIN;
                            newSignalParameter2.HarmonicNum = harmonicData.Harmonic;
                            var newSummaryComputedSignal2 = new SummaryComputedSignal(i, newSignalParameter2, value);
                            result.Add(newSummaryComputedSignal2);

                            var newSignalParameter3 = (StandardMeasurementParameter)standardParameter.Clone();
                            newSignalParameter3.Quantity = QuantityEnum.QAVG;
                            newSignalParameter3.HarmonicNum = harmonicData.Harmonic;
                            double avg = 0;

                            // A zero interval duration leaves avg at 0.
                            if (_durationInSecondsList[i] != 0.0)
                            {
                                switch (_avgType)
                                {
                                    case AvgCalculationType.Arithmetic:
                                        avg = harmonicData.SumValue / _durationInSecondsList[i];
                                        break;
                                    case AvgCalculationType.RMS:
                                        avg = harmonicData.SumValue / _durationInSecondsList[i];
                                        avg = Math.Sqrt(avg);
                                        break;
                                    default:
                                        throw new NotSupportedException();
                                }
                            }

                            // An average that exactly equals Double.MaxValue or Double.MinValue is
                            // reported as 0.
                            if (avg == System.Double.MaxValue || avg == System.Double.MinValue)
                            {
                                avg = 0;
                            }

                            var newSummaryComputedSignal3 = new SummaryComputedSignal(i, newSignalParameter3, avg);
                            result.Add(newSummaryComputedSignal3);

                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Every getter from here to the delegate region throws NotSupportedException; only the
        /// all-harmonics getters above produce results.
        /// </summary>
        public virtual BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter standardParameter)
        {
            throw new NotSupportedException();
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter standardParameter)
        {
            throw new NotSupportedException();
        }

        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        #region Delegates

        /// <summary>
        /// Shared signature of all the accumulators; each one updates the given entry in place.
        /// </summary>
        protected delegate void delegate_SummUp(HarmonicData harmonic, double value, double duration);

        /// <summary>
        /// Appends every value, zeros and NaN included, so the vector holds one element per sample;
        /// Counter counts those appends.
        /// </summary>
        protected void SummUpVectors(HarmonicData harmonicData, double value, double duration)
        {
            harmonicData.Vector.Add(value);
            harmonicData.Counter++;
        }

        /// <summary>
        /// While no duration has been added, each sample overwrites both extremes, so the last such
        /// sample sets them. After that it compares; a NaN value fails both comparisons and changes
        /// nothing.
        /// </summary>
        protected void SummUpMinMax(HarmonicData harmonicData, double value, double duration)
        {
            if (_durationInSeconds != 0.0)
            {
                if (harmonicData.MaxValue < value)
                {
                    harmonicData.MaxValue = value;
                }
                if (harmonicData.MinValue > value)
                {
                    harmonicData.MinValue = value;
                }
            }
            else
            {
                harmonicData.MaxValue = value;
                harmonicData.MinValue = value;
            }
        }

        /// <summary>
        /// Time-weighted sum, later divided by the interval duration. Example: 2 for 0.25 s then 6
        /// for 0.75 s adds 0.5+4.5=5.0. Samples with NaN value or duration are dropped.
        /// </summary>
        protected virtual void SummUpAvarageArithmetic(HarmonicData harmonicData, double value, double duration)
        {
            if (!(Double.IsNaN(value)) && !(Double.IsNaN(duration)))
            {
                harmonicData.SumValue += (value * duration);
            }
        }

        /// <summary>
        /// Adds value squared times duration, so the getters' square root of SumValue/duration
        /// gives the RMS. Example: 3 for 1 s adds 9.
        /// </summary>
        protected virtual void SummUpAvarageRMS(HarmonicData harmonicData, double value, double duration)
        {
            if (!(Double.IsNaN(value)) && !(Double.IsNaN(duration)))
            {
                harmonicData.SumValue += value * value * duration;
            }
        }

        /// <summary>
        /// Vector first, then min/max; neither part checks for NaN.
        /// </summary>
        protected void SummUpVectorsAndMinMax(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMax(harmonicData, value, duration);
        }

        protected void SummUpVectorsAndAvgArithmetic(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }
        protected void SummUpVectorsAndAvgRMS(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        /// <summary>
        /// Unlike the composed SummUpMinMax path, the NaN guard here covers min/max as well, so a
        /// NaN sample leaves Max, Min and SumValue untouched.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgArithmetic(HarmonicData harmonicData, double value, double duration)
        {
            if (!(Double.IsNaN(value)) && !(Double.IsNaN(duration)))
            {
                if (_durationInSeconds != 0.0)
                {
                    if (harmonicData.MaxValue < value)
                    {
                        harmonicData.MaxValue = value;
                    }
                    if (harmonicData.MinValue > value)
                    {
                        harmonicData.MinValue = value;
                    }
                }
                else
                {

                    harmonicData.MaxValue = value;
                    harmonicData.MinValue = value;
                }

                harmonicData.SumValue += (value * duration);
            }
        }

        /// <summary>
        /// RMS counterpart of the routine above: min/max use the raw value while the sum adds its
        /// square weighted by duration, all under the same NaN guard.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMS(HarmonicData harmonicData, double value, double duration)
        {
            if (!(Double.IsNaN(value)) && !(Double.IsNaN(duration)))
            {
                if (_durationInSeconds != 0.0)
                {
                    if (harmonicData.MaxValue < value)
                    {
                        harmonicData.MaxValue = value;
                    }
                    if (harmonicData.MinValue > value)
                    {
                        harmonicData.MinValue = value;
                    }
                }
                else
                {
                    harmonicData.MaxValue = value;
                    harmonicData.MinValue = value;
                }
                    harmonicData.SumValue += value * value * duration;
                
            }
        }

        /// <summary>
        /// Composed from the single routines: the vector and min/max parts take NaN samples, and
        /// only the average part drops them.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgArithmetic(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMax(harmonicData, value, duration);
            SummUpAvarageArithmetic(harmonicData, value, duration);
        }

        /// <summary>
        /// RMS counterpart of the composition above; only the sum is squared, so vector and min/max
        /// hold raw values.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgRMS(HarmonicData harmonicData, double value, double duration)
        {
            SummUpVectors(harmonicData, value, duration);
            SummUpMinMax(harmonicData, value, duration);
            SummUpAvarageRMS(harmonicData, value, duration);
        }

        #endregion
    }
}
