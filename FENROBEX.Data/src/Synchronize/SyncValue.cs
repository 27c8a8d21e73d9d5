/*
 * Accumulates a stream of measurement values over one interval into the aggregates chosen by a set
 * of SyncAction values: minimum, maximum, duration-weighted and unweighted averages, RMS,
 * amplitude/angle vector sums, first sample, a cube-mean PLT value, an incremental sum and a union
 * of waveform-cycle statistics. At construction, Reset or addAction, each needed accumulator is
 * seeded as a zero with HOLE status and one update routine is stored in DelegateUpdateVal.
 * UpdateValue sends every non-HOLE input through that routine and counts values and covered
 * seconds. FinalValue then derives one action's result from the accumulators, so the call order
 * is: construct or Reset, UpdateValue repeatedly, then FinalValue.
 */
using System;
using FENROBEX.Logging;
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using System.Linq;

namespace FENROBEX.Data.Synchronize
{
    /// <summary>
    /// Repsresents the Synchronized value with a given collection of SyncAction enums.
    /// </summary>
    public class SyncValue
    {
        /// <summary>
        /// Running accumulators, each created as 0 with HOLE status by
        /// InitUpdateValueDelegateOneAction, so HOLE means no input has been accepted yet.
        /// _minValue/_maxValue hold extremes; _avgValue holds a running sum (of val*seconds, val or
        /// val squared) that FinalValue divides; _avgAngleSumSin/_avgAngleSumCos hold sums of
        /// amp*sin/amp*cos or pre-summed components; _avgAMPValue holds a sum of squared
        /// amplitudes; _pltSampleValue holds a sum of cubes. Several actions share one field, e.g.
        /// Min, MinAngle, MinPFLoad and MinPFSource all use _minValue.
        /// </summary>
        private BaseDataValue<double> _minValue, _maxValue, _avgValue, _avgAMPValue, _avgAngleSumSin, _avgAngleSumCos, _sampleValue,_pltSampleValue;
        /// <summary>
        /// Merged statistics matrix; each accepted input is folded in through UnionMatrixes, and
        /// FinalValue turns it back into a float list.
        /// </summary>
        private WaveformCycleStatisticsMatrix _unionWaveCycStatValue;
        /// <summary>
        /// Sum of each input scaled by the share of the input's span that is relevant to this
        /// interval, as worked out in UpdateIncrementalValue.
        /// </summary>
        private BaseDataValue<double> _incrementalValue;
        /// <summary>
        /// Seconds actually covered, summed from valRelevantDurationSec for accepted (non-NaN)
        /// inputs only; FinalValue compares it with _neededDuration to decide between OK and
        /// flagged status.
        /// </summary>
        private double _actualDuration;
        /// <summary>
        /// Seconds the interval should cover; a result is promoted to OK only when the covered
        /// seconds are within MAX_DEVIATION_FOR_FLAG_DATA of this.
        /// </summary>
        private double _neededDuration;
        /// <summary>
        /// A set, so a duplicate action passed to the constructor or addAction is kept once.
        /// </summary>
        private HashSet<SyncAction> _actions;
        /// <summary>
        /// Counts every non-HOLE input, NaN included; it is the divisor for the PLT mean and is
        /// compared with NUM_OF_VALUES_FOR_PLT_VALUE.
        /// </summary>
        private int _numOfValues;
        /// <summary>
        /// Counts accepted inputs only; it is the divisor for RMS, unweighted averages and the
        /// non-summup vector amplitude.
        /// </summary>
        private int _numOfValuesNotNAN;
        /// <summary>
        /// Count carried inside pre-summed inputs (third list element, or the third constructor's
        /// triple); it replaces _numOfValuesNotNAN as the divisor for the summup vector-amplitude
        /// actions.
        /// </summary>
        private int _numOfValuesNotNANForSummaryImpedanceAmp;
        /// <summary>
        /// Sticky: set once any input with FLAG_MISSED_DATA status is seen, after which FinalValue
        /// never promotes a result to OK.
        /// </summary>
        private bool _isFinalValueMustBeWithFlagStatus;
        /// <summary>
        /// Set by the vector-average actions; UpdateMinMaxAVG uses it only together with _doMin and
        /// _doMax to choose the combined min/max/vector routine.
        /// </summary>
        private bool _doAvgVecAmp;
        /// <summary>
        /// Common signature of all update routines. isNanValue arrives as true and a routine sets
        /// it to false when it accepted the input, which UpdateValue then uses to add duration and
        /// count the value.
        /// </summary>
        private delegate void delegate_UpdateVal(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue);
        private delegate_UpdateVal DelegateUpdateVal;
        /// <summary>
        /// Selection flags set by InitUpdateValueDelegateOneAction and read by UpdateMinMaxAVG.
        /// They are only ever set to true, so each addAction widens the combination the next
        /// selection sees.
        /// </summary>
        private bool _doMin, _doMax, _doAvgRMS, _doAvgArithmetic, _doMinAngle, _doMaxAngle;
        private bool _doMinPFSource, _doMaxPFSource, _doMinPFLoad, _doMaxPFLoad, _doAvgArithmeticWithoutWeights;
        /// <summary>
        /// Tolerance of 10 ms, in TelroLor ticks, between covered and needed duration; within it
        /// (and with no flagged input) FinalValue reports OK status.
        /// </summary>
        private readonly long MAX_DEVIATION_FOR_FLAG_DATA = (long)TelroLor.PQZTimeSpan.FromMilliseconds(10).TicksTelroLor;
        /// <summary>
        /// PLTSample is reported OK only when exactly this many non-HOLE inputs were counted; any
        /// other count gives FLAG_MISSED_DATA.
        /// </summary>
        private readonly int NUM_OF_VALUES_FOR_PLT_VALUE = 12;
        #region Ctor + properties

        /// <summary>
        /// Initialize a new instance of the SyncValue class with the given actions,
        /// the given needed duration in seconds the actual duration will be 0.
        /// </summary>
        /// <param name="actions">The actions that are to be made.</param>
        /// <param name="neededDuartionInSec">The number of seconds that are the needed duration.</param>
		public SyncValue(List<SyncAction> actions, double neededDuartionInSec)
        {
            _actualDuration = 0;
            // _actions must be filled before InitUpdateValueDelegate, which iterates this set to
            // create accumulators and pick the update routine.
            _actions = new HashSet<SyncAction>(actions);
            // With an empty or unrecognized action set no routine gets assigned, and the first
            // UpdateValue then invokes a null delegate, which throws NullReferenceException.
            InitUpdateValueDelegate();
            _neededDuration = neededDuartionInSec;
            _numOfValues = 0;
            _numOfValuesNotNAN = 0;
            _numOfValuesNotNANForSummaryImpedanceAmp = 0;
            _isFinalValueMustBeWithFlagStatus = false;
        }

        /// <summary>
        /// Builds a new action set and copies the accumulators, durations, counters and flag status
        /// from copyObj through its properties and fields.
        /// </summary>
        public SyncValue(SyncValue copyObj)
        {
            _actions = new HashSet<SyncAction>();
            foreach (var action in copyObj.Actions)
                _actions.Add(action);
            _minValue = copyObj.MinValue;
            _maxValue = copyObj.MaxValue;
            _avgValue = copyObj.AvgValue;
            _avgAMPValue = copyObj.AvgAMPValue;
            _avgAngleSumSin = copyObj.AvgAngleSumSin;
            _avgAngleSumCos = copyObj.AvgAngleSumCos;
            _sampleValue = copyObj.SampleValue;
            _pltSampleValue = copyObj.PLTSampleVal;
            _unionWaveCycStatValue = copyObj.UnionWaveCycStatValue;
            _actualDuration = copyObj.DurationInSeconds;
            _neededDuration = copyObj.NeededDuration;
            _isFinalValueMustBeWithFlagStatus = copyObj.IsFinalValueMustBeWithFlagStatus;
            _numOfValues = copyObj.NumOfValues;
            _numOfValuesNotNAN = copyObj.NumOfValuesNotNAN;
            _numOfValuesNotNANForSummaryImpedanceAmp = copyObj._numOfValuesNotNANForSummaryImpedanceAmp;
            _incrementalValue = copyObj._incrementalValue;
        }

        /// <summary>
        /// Rebuilds a value from a pre-summed triple [sum of sines, sum of cosines, count] carried
        /// in one list container, together with given durations. Only the sin/cos sums and the
        /// summary count are populated from it; the triple's status is applied to both sums.
        /// Example: {3, 4, 5} gives sums 3 and 4 and a count of 5, so FinalValue(AVGAmpVecSummup)
        /// yields sqrt(9+16)/5 = 1.
        /// </summary>
        public SyncValue(List<SyncAction> actions, BaseValue sinCosCountVal, double actualDurationInSec, double neededDuration)
        {
            _actions = new HashSet<SyncAction>(actions);
            _neededDuration = neededDuration;
            _actualDuration = actualDurationInSec;

            var valTuproleContainer = sinCosCountVal as BaseDataValue<ListValuesContainer<double>>;
            // Element order is fixed: index 0 is the sine sum, 1 the cosine sum, 2 the count,
            // which the cast below truncates to an int.
            var vals = valTuproleContainer.Value.ToList();
            _avgAngleSumSin = new BaseDataValue<double>(vals[0], FENROBEXType.REAL8, valTuproleContainer.Status);
            _avgAngleSumCos = new BaseDataValue<double>(vals[1], FENROBEXType.REAL8, valTuproleContainer.Status);
            _numOfValuesNotNANForSummaryImpedanceAmp = (int)vals[2];
        }

        public int NumOfValuesNotNAN => _numOfValuesNotNAN;
        public WaveformCycleStatisticsMatrix UnionWaveCycStatValue => _unionWaveCycStatValue;
        public BaseDataValue<double> PLTSampleVal => _pltSampleValue;
        public BaseDataValue<double> AvgAMPValue => _avgAMPValue;
        public BaseDataValue<double> AvgAngleSumSin => _avgAngleSumSin;
        public BaseDataValue<double> AvgAngleSumCos => _avgAngleSumCos;
        /// <summary>
        /// True once any flagged input was seen; Equals compares it directly.
        /// </summary>
        public bool IsFinalValueMustBeWithFlagStatus => _isFinalValueMustBeWithFlagStatus;

        /// <summary>
        /// Gets and sets the needed duration in seconds.
        /// </summary>
        public double NeededDuration
        {
            // Changing this after values were added changes only the tolerance test that
            // FinalValue performs, not the accumulated sums.
            get { return _neededDuration; }
            set { _neededDuration = value; }
        }

        /// <summary>
        /// Gets the minimum value, none if none value added.
        /// </summary>
		public BaseDataValue<double> MinValue { get { return _minValue; } }

        /// <summary>
        /// Gets the maximum value, none if none value added.
        /// </summary>
		public BaseDataValue<double> MaxValue { get { return _maxValue; } }

        /// <summary>
        /// Gets the average value, none if none value added.
        /// </summary>
		public BaseDataValue<double> AvgValue { get { return _avgValue; } }

        /// <summary>
        /// Gets the sample value, none if none value added.
        /// </summary>
		public BaseDataValue<double> SampleValue { get { return _sampleValue; } }

        /// <summary>
        /// Gets the actual duration in seconds that has already been added.
        /// </summary>
		public double DurationInSeconds { get { return _actualDuration; } }

        /// <summary>
        /// Includes NaN inputs but not HOLE inputs, since UpdateValue returns early for HOLE before
        /// counting.
        /// </summary>
        public int NumOfValues { get { return _numOfValues; } }

        /// <summary>
        /// Gets all the synchronize actions applied.
        /// </summary>
		public List<SyncAction> Actions { get { return _actions.ToList(); } }

        /// <summary>
        /// Only removes the action from the set; its accumulator, selection flag and the chosen
        /// update routine stay as they were.
        /// </summary>
        public void RemoveAction(SyncAction action)
        {
            _actions.Remove(action);
        }
        /// <summary>
        /// Resets the value to its default. 
        /// </summary>
        public void Reset()
        {
            // Clears duration and counters; the accumulators themselves are replaced by
            // InitUpdateValueDelegate with fresh HOLE zeros for every action in the set.
            _actualDuration = 0;
            // Re-running initialization also re-selects DelegateUpdateVal, so the routine matches
            // the current action set after RemoveAction or addAction.
            InitUpdateValueDelegate();
            _numOfValues = 0;
            _numOfValuesNotNAN = 0;
             _numOfValuesNotNANForSummaryImpedanceAmp = 0;
        }

        /// <summary>
        /// Ignores actions already present. A new action gets its own fresh accumulator and the
        /// update routine is chosen again; e.g. with {Min} present, addAction(Max) sets _doMax,
        /// creates a HOLE _maxValue and UpdateMinMaxAVG switches from UpdateMinValue to
        /// UpdateMinMaxValue.
        /// </summary>
        public void addAction(SyncAction action)
        {
            if (!_actions.Contains(action))
            {
                _actions.Add(action);
                // Because accumulators are shared, adding an action that uses the same field as an
                // existing one (e.g. MinAngle next to Min) replaces that field with a new HOLE
                // zero.
                InitUpdateValueDelegate(action);
            }
        }

        /// <summary>
        /// Feeds one input into the accumulators. newVal must implement IValueStatus and have the
        /// concrete type the selected routine casts to (a double value or a list container).
        /// valRelevantDurationSec is the part of the input inside this interval; the start/end
        /// ticks are used only by the incremental routine.
        /// </summary>
        public void UpdateValue(BaseValue newVal, double valRelevantDurationSec, long allNewDataStartTime, long allNewDataEndTime)
        {
            //is hole?
            var status = (newVal as IValueStatus).Status;
            // HOLE inputs are skipped completely: they are not counted, add no duration and do not
            // set the flag status.
            if (status == DataValueStatus.HOLE)
                return;
            bool isNanValue = true;
            // The selected routine updates the accumulators and clears isNanValue if it accepted
            // the input; NaN inputs leave it true.
            DelegateUpdateVal(newVal, valRelevantDurationSec, allNewDataStartTime, allNewDataEndTime, ref isNanValue);
            // Counted before the NaN test, so NaN inputs raise _numOfValues (used by PLT) but not
            // _numOfValuesNotNAN.
            _numOfValues++;
            if (!isNanValue)
            {
                // Only accepted inputs add to the covered duration; e.g. three 200 s inputs where
                // one is NaN give 400 s, which against a needed 600 s keeps results flagged.
                _actualDuration += valRelevantDurationSec;
                _numOfValuesNotNAN++;
            }

            // Checked even when the input was NaN, so a flagged NaN input still blocks the later
            // promotion to OK.
            if (status == DataValueStatus.FLAG_MISSED_DATA)
            {
                _isFinalValueMustBeWithFlagStatus = true;
            }
        }

        /// <summary>
        /// Gets the final value after synchronization. <br></br>
        /// <i>Note: returns null incase the argument <see cref="action"/> is unrecognized.</i>
        /// </summary>
        /// <param name="action">The synchronize action that was made upon this Value</param>
        /// <returns></returns>
		public BaseValue FinalValue(SyncAction action)
        {
            // Most cases follow one pattern: a HOLE accumulator is returned as it is; otherwise,
            // if |covered - needed| seconds is at most 10 ms in ticks and no flagged input was
            // seen, the stored status is overwritten with OK, else it keeps the FLAG_MISSED_DATA
            // set during updates. Example: needed 600 s, covered 599.995 s gives 5 ms and OK;
            // covered 599.9 s gives 100 ms and stays flagged.
            switch (action)
            {
                // The stored minimum stays as accumulated; only the returned copy is passed
                // through AngleUtility.GetAngleBetweenZeroAnd2PI, carrying the status decided
                // above.
                case SyncAction.MinAngle:
                    if (_minValue.Status == DataValueStatus.HOLE)
                        return _minValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _minValue.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(AngleUtility.GetAngleBetweenZeroAnd2PI(_minValue.Value), FENROBEXType.REAL8, _minValue.Status);
                // Unlike Min, a PF extreme that received no input is returned with its value set
                // to NaN instead of the 0 placeholder.
                case SyncAction.MinPFLoad:
                case SyncAction.MinPFSource:
                    if (_minValue.Status == DataValueStatus.HOLE)
                    {
                        _minValue.Value = double.NaN;
                        return _minValue;
                    }
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _minValue.Status = DataValueStatus.OK;
                    return _minValue;
                // Plain minimum: the stored accumulator itself is returned, so its status change
                // persists.
                case SyncAction.Min:
                    if (_minValue.Status == DataValueStatus.HOLE)
                        return _minValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _minValue.Status = DataValueStatus.OK;
                    return _minValue;
                // Same as MinAngle but on the maximum accumulator.
                case SyncAction.MaxAngle:
                    if (_maxValue.Status == DataValueStatus.HOLE)
                        return _maxValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _maxValue.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(AngleUtility.GetAngleBetweenZeroAnd2PI(_maxValue.Value), FENROBEXType.REAL8, _maxValue.Status);
                // Same as the PF minimum case: no input gives NaN with HOLE status.
                case SyncAction.MaxPFLoad:
                case SyncAction.MaxPFSource:
                    if (_maxValue.Status == DataValueStatus.HOLE)
                    {
                        _maxValue.Value = double.NaN;
                        return _maxValue;
                    }
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _maxValue.Status = DataValueStatus.OK;
                    return _maxValue;
                case SyncAction.Max:
                    if (_maxValue.Status == DataValueStatus.HOLE)
                        return _maxValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _maxValue.Status = DataValueStatus.OK;
                    return _maxValue;
                // _avgValue holds a sum of squares, so the result is sqrt(sum / accepted count).
                // Example: inputs 3 and 4 give 9 + 16 = 25, 25 / 2 = 12.5, sqrt = 3.536.
                case SyncAction.AvgRMS:
                    if (_avgValue.Status == DataValueStatus.HOLE)
                        return _avgValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgValue.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(Math.Sqrt(_avgValue.Value / _numOfValuesNotNAN), FENROBEXType.REAL8, _avgValue.Status);

                // _avgValue holds the sum of value times seconds, so dividing by covered seconds
                // gives a time-weighted mean. Example: 10 for 2 s and 20 for 3 s give 20 + 60 =
                // 80, 80 / 5 = 16.
                case SyncAction.AvgAritmetic:
                    if (_avgValue.Status == DataValueStatus.HOLE)
                        return _avgValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgValue.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(_avgValue.Value / _actualDuration, FENROBEXType.REAL8, _avgValue.Status);
                // _avgValue holds the plain sum, divided by the accepted count. Example: 10 and 20
                // give 30 / 2 = 15, regardless of their durations.
                case SyncAction.AvgAritmeticWitoutWeights:
                    if (_avgValue.Status == DataValueStatus.HOLE)
                        return _avgValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgValue.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(_avgValue.Value / _numOfValuesNotNAN, FENROBEXType.REAL8, _avgValue.Status);
                // The mean angle is the direction of the summed vector: atan2(sum of amp*sin, sum
                // of amp*cos), so larger amplitudes weigh more. Example: amplitude 1 at 0 and
                // amplitude 1 at pi/2 give sums 1 and 1, atan2 = pi/4. Status follows the sine
                // sum.
                case SyncAction.AvgAngle:
                case SyncAction.AvgAngleSummup:
                    if (_avgAngleSumSin.Status == DataValueStatus.HOLE)
                        return _avgAngleSumSin;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgAngleSumSin.Status = DataValueStatus.OK;
                    return new BaseDataValue<double>(AngleUtility.GetAngleBetweenZeroAnd2PI(Math.Atan2(_avgAngleSumSin.Value, _avgAngleSumCos.Value)), FENROBEXType.REAL8, _avgAngleSumSin.Status);
                // Returns the list [amplitude, angle]. The amplitude is the length of the summed
                // vector divided by a count; the summup variant divides by the count carried in
                // pre-summed inputs instead of the local accepted count.
                case SyncAction.AVGAngleAndAmpVec:
                case SyncAction.AVGAngleAndAmpVecSummup:
                    {
                        // A HOLE result is a new list {0, 0} rather than the stored sum, because
                        // callers of these actions expect a list value.
                        if (_avgAngleSumSin.Status == DataValueStatus.HOLE) //when enter to Table if this is NaN - don't show values!
                            return new BaseDataValue<ListValuesContainer<double>>(new ListValuesContainer<double>(new List<double> { 0, 0 }), FENROBEXType.VREAL8, DataValueStatus.HOLE);
                        DataValueStatus finalStatus = _avgAngleSumSin.Status;
                        // The status is decided in a local variable here, so the stored sine-sum
                        // status is not changed by these cases.
                        if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                            finalStatus = DataValueStatus.OK;

                        double angle = Math.Atan2(_avgAngleSumSin.Value, _avgAngleSumCos.Value);
                        angle = AngleUtility.GetAngleBetweenZeroAnd2PI(angle);

                        int numOfValuesNotNAN = NumOfValuesNotNAN;
                        if (action == SyncAction.AVGAngleAndAmpVecSummup)
                        {
                            numOfValuesNotNAN = _numOfValuesNotNANForSummaryImpedanceAmp;
                        }

                        // Example: sums sin = 3, cos = 4 with a count of 5 give sqrt(9 + 16) / 5 =
                        // 1.
                        var rmsImpedance = Math.Sqrt(Math.Pow(_avgAngleSumSin.Value, 2) + Math.Pow(_avgAngleSumCos.Value, 2)) / numOfValuesNotNAN;

                        return new BaseDataValue<ListValuesContainer<double>>(new ListValuesContainer<double>(new List<double> { rmsImpedance, angle }), FENROBEXType.VREAL8, finalStatus);
                    }
                // Same [amplitude, angle] list, but the amplitude is an RMS of individual
                // amplitudes: sqrt(sum of squared amplitudes / accepted count), while the angle
                // still comes from the vector sums. Both variants divide by NumOfValuesNotNAN.
                case SyncAction.AvgAngleAndAmp:
                case SyncAction.AvgAngleAndAmpSummup:
                    {
                        if (_avgAngleSumSin.Status == DataValueStatus.HOLE) //when enter to Table if this is NaN - don't show values!
                            return new BaseDataValue<ListValuesContainer<double>>(new ListValuesContainer<double>(new List<double> { 0, 0 }), FENROBEXType.VREAL8, DataValueStatus.HOLE);
                        DataValueStatus finalStatus = _avgAngleSumSin.Status;
                        if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                            finalStatus = DataValueStatus.OK;

                        double angle = Math.Atan2(_avgAngleSumSin.Value, _avgAngleSumCos.Value);
                        angle = AngleUtility.GetAngleBetweenZeroAnd2PI(angle);

                        // Example: amplitudes 3 and 4 give _avgAMPValue 25, 25 / 2 = 12.5, sqrt =
                        // 3.536, independent of their angles.
                        var rmsImpedance = Math.Sqrt(_avgAMPValue.Value / NumOfValuesNotNAN);

                        return new BaseDataValue<ListValuesContainer<double>>(new ListValuesContainer<double>(new List<double> { rmsImpedance, angle }), FENROBEXType.VREAL8, finalStatus);
                    }
                // Returns the raw sine sum, with the usual status decision, so a caller can
                // combine sums from several instances itself.
                case SyncAction.AVGAngleSumSin:
                    if (_avgAngleSumSin.Status == DataValueStatus.HOLE)
                        return _avgAngleSumSin;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgAngleSumSin.Status = DataValueStatus.OK;
                    return _avgAngleSumSin;

                // Raw cosine sum counterpart of the previous case; its HOLE test uses the cosine
                // sum's own status.
                case SyncAction.AVGAngleSumCos:
                    if (_avgAngleSumCos.Status == DataValueStatus.HOLE)
                        return _avgAngleSumCos;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _avgAngleSumCos.Status = DataValueStatus.OK;
                    return _avgAngleSumCos;


                // Returns only the vector amplitude: length of the summed vector divided by the
                // accepted count, or by the carried count for the summup variant. Example: sums 6
                // and 8 over 2 accepted values give 10 / 2 = 5.
                case SyncAction.AvgVecAmp:
                case SyncAction.AVGAmpVecSummup:
                    {
                        if (_avgAngleSumCos.Status == DataValueStatus.HOLE)
                            return _avgAngleSumCos;
                        DataValueStatus holeStatus = _avgAngleSumCos.Status;
                        if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        {
                            holeStatus = DataValueStatus.OK;
                        }

                        int numOfValuesNotNAN = NumOfValuesNotNAN;
                        if (action == SyncAction.AVGAmpVecSummup)
                        {
                            numOfValuesNotNAN = _numOfValuesNotNANForSummaryImpedanceAmp;
                        }

                        return new BaseDataValue<double>(Math.Sqrt(Math.Pow(_avgAngleSumSin.Value, 2) + Math.Pow(_avgAngleSumCos.Value, 2)) / numOfValuesNotNAN, FENROBEXType.REAL8, holeStatus);
                    }

                // No duration check: the sample keeps the OK status set by the first accepted
                // input and is downgraded only by the flag status, which also applies when no
                // sample was stored and the status was HOLE.
                case SyncAction.Sample:
                    if (_isFinalValueMustBeWithFlagStatus)
                    {
                        _sampleValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    }
                    return _sampleValue;
                // _pltSampleValue holds a sum of cubes; the result is the cube root of their mean
                // over _numOfValues, which includes NaN inputs. Example: inputs 1 and 2 give (1 +
                // 8) / 2 = 4.5, cube root = 1.651, flagged because 2 is not 12.
                case SyncAction.PLTSample:
                    if (_pltSampleValue.Status == DataValueStatus.HOLE)
                    {
                        return _pltSampleValue;
                    }
                    // The division and root are written back into the stored accumulator, so the
                    // stored value and status hold the final PLT result after this case runs.
                    _pltSampleValue.Value /= _numOfValues;
                    _pltSampleValue.Value = Math.Pow(_pltSampleValue.Value, 1.0 / 3.0);
                    if (_numOfValues != NUM_OF_VALUES_FOR_PLT_VALUE)
                    {
                        _pltSampleValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    }
                    else
                    {
                        _pltSampleValue.Status = DataValueStatus.OK;
                    }
                    return _pltSampleValue;
                // No duration or flag test: a null list from the matrix means no statistics and
                // gives an empty HOLE list; otherwise the list is returned with OK status.
                case SyncAction.UnionWaveCycStat:
                    List<float> list = _unionWaveCycStatValue.ConvertToListFormat();
                    if (list == null)
                        return new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(new List<float>()), FENROBEXType.VREAL4, DataValueStatus.HOLE);
                    return new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(list), FENROBEXType.VREAL4, DataValueStatus.OK);

                // Returns the stored incremental sum itself, with the usual status decision.
                case SyncAction.Incremental:
                    if (_incrementalValue.Status == DataValueStatus.HOLE)
                        return _incrementalValue;
                    if (TelroLor.PQZTimeSpan.FromSeconds(Math.Abs(_actualDuration - _neededDuration)).TicksTelroLor <= MAX_DEVIATION_FOR_FLAG_DATA && !_isFinalValueMustBeWithFlagStatus)
                        _incrementalValue.Status = DataValueStatus.OK;
                    return _incrementalValue;

                default:
                    // Actions not listed above yield null; Equals treats two nulls as a match.
                    return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Two instances are equal when their action sets match, needed durations and flag statuses
        /// are equal, and every action's FinalValue is equal (both null counts as equal). Covered
        /// durations and counters are compared only through those final values.
        /// </summary>
        public override bool Equals(object obj)
        {
            SyncValue newVal = obj as SyncValue;
            if (newVal == null)
                return false;
            // Actions builds a new list on every call, so the count and Contains checks below each
            // allocate.
            if (_actions.Count != newVal.Actions.Count)
                return false;
            if (!_neededDuration.Equals(newVal.NeededDuration))
                return false;
            if (!_isFinalValueMustBeWithFlagStatus.Equals(newVal.IsFinalValueMustBeWithFlagStatus))
                return false;
            foreach (var item in _actions)
            {
                if (!newVal.Actions.Contains(item))
                    return false;
                // Final values are computed on both instances, so the status decisions FinalValue
                // writes into stored accumulators happen here too.
                var val1 = newVal.FinalValue(item);
                var val2 = FinalValue(item);
                if (val2 == null || val1 == null)
                {
                    if (!(val2 == null && val1 == null)) //one is null
                        return false;
                }
                else
                {
                    // Value comparison is delegated to the result type's Equals.
                    if (!val2.Equals(val1))
                        return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Needs _minValue, _maxValue and _avgValue to be set; if an action set did not create one
        /// of them, calling ToString on null throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return "MIN : " + _minValue.ToString() + "    MAX : " + _maxValue.ToString() + "    AVG : " + _avgValue.ToString();
        }

        /// <summary>
        /// Rough size estimate: 8 bytes for each non-null accumulator test, 21 fixed bytes, and one
        /// byte per action. Example: actions Min, Max, AvgRMS give 8 (min) + 8 (max) + 8 (avg) + 8
        /// (second min test) = 32, plus 21, plus 3 = 56.
        /// </summary>
        public long GetSizeInBytes()
        {
            long mem = 0;
            if (_minValue != null) mem += 2 * 4;
            if (_maxValue != null) mem += 2 * 4;
            if (_avgValue != null) mem += 2 * 4;
            if (_avgAMPValue != null) mem += 2 * 4;
            if (_minValue != null) mem += 2 * 4;
            if (_avgAngleSumSin != null) mem += 2 * 4;
            if (_avgAngleSumCos != null) mem += 2 * 4;
            if (_sampleValue != null) mem += 2 * 4;
            if (_pltSampleValue != null) mem += 2 * 4;
            // Fixed part: two doubles, one int and one bool, 8 + 8 + 4 + 1 = 21 bytes.
            mem += sizeof(double);
            mem += sizeof(double);
            mem += sizeof(int);
            mem += sizeof(bool);

            if (_actions != null)
            {
                // One byte per action in the set.
                for (int i = 0; i < _actions.Count; i++)
                {
                    mem += sizeof(byte);
                }
            }

            return mem;
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Initializes one action and then re-runs the combined selection, so a combination flag
        /// set here can override the routine the single action assigned.
        /// </summary>
        private void InitUpdateValueDelegate(SyncAction action)
        {
            InitUpdateValueDelegateOneAction(action);
            UpdateMinMaxAVG();
        }

        /// <summary>
        /// Each case sets the matching flag and replaces the action's accumulator with a HOLE zero.
        /// Min/max/average actions only set flags and leave the routine to UpdateMinMaxAVG; the
        /// vector, sample, PLT, statistics and incremental actions assign their routine directly,
        /// so with several of those the last one initialized wins.
        /// </summary>
        private void InitUpdateValueDelegateOneAction(SyncAction action)
        {
            switch (action)
            {
                case SyncAction.Min:
                    _doMin = true;
                    _minValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MinPFLoad:
                    _doMinPFLoad = true;
                    _minValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MinPFSource:
                    _doMinPFSource = true;
                    _minValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MinAngle:
                    _doMinAngle = true;
                    _minValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.Max:
                    _doMax = true;
                    _maxValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MaxPFLoad:
                    _doMaxPFLoad = true;
                    _maxValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MaxPFSource:
                    _doMaxPFSource = true;
                    _maxValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.MaxAngle:
                    _doMaxAngle = true;
                    _maxValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.AvgRMS:
                    _doAvgRMS = true;
                    _avgValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.AvgAritmetic:
                    _doAvgArithmetic = true;
                    _avgValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.AvgAritmeticWitoutWeights:
                    _doAvgArithmeticWithoutWeights = true;
                    _avgValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                // These three actions share UpdateAvgAngle and the sin/cos sums; _doAvgVecAmp lets
                // UpdateMinMaxAVG pick the combined routine when Min and Max are also present.
                case SyncAction.AvgAngle:
                case SyncAction.AvgVecAmp:
                case SyncAction.AVGAngleAndAmpVec:
                    _doAvgVecAmp = true;
                    DelegateUpdateVal = UpdateAvgAngle;
                    _avgAngleSumSin = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAngleSumCos = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                // Besides the vector sums, this action also needs the squared-amplitude sum read
                // by FinalValue.
                case SyncAction.AvgAngleAndAmp:
                    DelegateUpdateVal = UpdateAvgAngleAndAmp;
                    _avgAngleSumSin = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAngleSumCos = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAMPValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                // Summup actions take already-summed [sin, cos, optional count] inputs and just
                // add them.
                case SyncAction.AvgAngleSummup:
                case SyncAction.AVGAmpVecSummup:
                case SyncAction.AVGAngleAndAmpVecSummup:
                    DelegateUpdateVal = SummUpAngleValue;
                    _avgAngleSumSin = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAngleSumCos = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                // Pre-summed input whose third element is squared into the amplitude sum.
                case SyncAction.AvgAngleAndAmpSummup:
                    DelegateUpdateVal = SummUpAngleAndAmpValue;
                    _avgAngleSumSin = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAngleSumCos = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    _avgAMPValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.Sample:
                    DelegateUpdateVal = UpdateSampleValue;
                    _sampleValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.PLTSample:
                    DelegateUpdateVal = UpdatePLTSampleValue;
                    _pltSampleValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                case SyncAction.UnionWaveCycStat:
                    DelegateUpdateVal = UpdateWaveCycStat;
                    _unionWaveCycStatValue = new WaveformCycleStatisticsMatrix();
                    break;
                case SyncAction.Incremental:
                    DelegateUpdateVal = UpdateIncrementalValue;
                    _incrementalValue = new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.HOLE);
                    break;
                // These read sums created by other actions or by the triple constructor, so they
                // have no accumulator or routine of their own.
                case SyncAction.AVGAngleSumSin:
                case SyncAction.AVGAngleSumCos:
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds every accumulator for the current set and then chooses the routine once more from
        /// the final flag combination.
        /// </summary>
        private void InitUpdateValueDelegate()
        {
            foreach (var action in _actions)
                InitUpdateValueDelegate(action);
            UpdateMinMaxAVG();
        }

        /// <summary>
        /// Picks one routine from the flags; the first matching test wins, so three-way
        /// combinations come before pairs and pairs before single extremes. If no flag matches,
        /// nothing is assigned and the routine set directly by InitUpdateValueDelegateOneAction
        /// stays. Example: Min + Max + AvgAritmetic selects UpdateMinMaxAvgAritmeticValue; Min +
        /// AvgRMS falls through to UpdateMinAvgRMSValue.
        /// </summary>
        private void UpdateMinMaxAVG()
        {
            //Min,Max,AvgRMS together
            if (_doMin && _doMax && _doAvgRMS)
            {
                DelegateUpdateVal = UpdateMinMaxAvgRMSValue;
                return;
            }
            if (_doMin && _doMax && _doAvgArithmetic)
            {
                DelegateUpdateVal = UpdateMinMaxAvgAritmeticValue;
                return;
            }

            // Requires all three flags; AvgAngleAndAmp does not set _doAvgVecAmp, so it never
            // reaches this routine.
            if (_doMin && _doMax && _doAvgVecAmp)
            {
                DelegateUpdateVal = UpdateMinMaxAvgVecAmpValue;
                return;
            }

            if (_doMin && _doMax)
            {
                DelegateUpdateVal = UpdateMinMaxValue;
                return;
            }
            // RMS alone is only chosen without any plain extreme; with Min or Max the paired
            // routines further down handle it.
            if (_doAvgRMS && !_doMax && !_doMin)
            {
                DelegateUpdateVal = UpdateAvgRMS;
                return;
            }

            // The PF combinations are tested before the generic arithmetic-only test below, which
            // would otherwise match them because _doMin and _doMax are false for PF actions.
            if (_doMinPFLoad && _doMaxPFLoad && _doAvgArithmetic)
            {
                DelegateUpdateVal = UpdateMinMaxPFLoadAvgArithmeticValue;
                return;
            }

            if (_doMinPFSource && _doMaxPFSource && _doAvgArithmetic)
            {
                DelegateUpdateVal = UpdateMinMaxPFSourceAVGArithmetic;
                return;
            }

            if (_doAvgArithmetic && !_doMax && !_doMin)
            {
                DelegateUpdateVal = UpdateAvgAritmetic;
                return;
            }
            // A single extreme with an average: these routines update one extreme and the average
            // in one pass.
            if (_doMin && _doAvgArithmetic)
            {
                DelegateUpdateVal = UpdateMinAvgAritmeticValue;
                return;
            }
            if (_doMin && _doAvgRMS)
            {
                DelegateUpdateVal = UpdateMinAvgRMSValue;
                return;
            }
            if (_doMax && _doAvgArithmetic)
            {
                DelegateUpdateVal = UpdateMaxAvgAritmeticValue;
                return;
            }
            if (_doMax && _doAvgRMS)
            {
                DelegateUpdateVal = UpdateMaxAvgRMSValue;
                return;
            }
            if (_doMin)
            {
                DelegateUpdateVal = UpdateMinValue;
                return;
            }
            if (_doMax)
            {
                DelegateUpdateVal = UpdateMaxValue;
                return;
            }
            // Reached only when no plain Min or Max is requested, since the tests above return
            // first.
            if (_doAvgArithmeticWithoutWeights)
            {
                DelegateUpdateVal = UpdateAvgAritmeticWithoutWeights;
                return;
            }
            // Angle extremes compare raw angle values as they arrive; normalization happens only
            // in FinalValue.
            if (_doMinAngle && _doMaxAngle)
            {
                DelegateUpdateVal = UpdateMinMaxValueForAngle;
                return;
            }
            if (_doMinAngle)
            {
                DelegateUpdateVal = UpdateMinValueForAngle;
                return;
            }
            if (_doMaxAngle)
            {
                DelegateUpdateVal = UpdateMaxValueForAngle;
                return;
            }
            // PF load extremes use ordinary ordering, unlike the PF source extremes below.
            if (_doMinPFLoad && _doMaxPFLoad)
            {
                DelegateUpdateVal = UpdateMinMaxPFLoadValue;
                return;
            }
            if (_doMinPFLoad)
            {
                DelegateUpdateVal = UpdateMinPFLoadValue;
                return;
            }
            if (_doMaxPFLoad)
            {
                DelegateUpdateVal = UpdateMaxPFLoadValue;
                return;
            }

            if (_doMinPFSource && _doMaxPFSource)
            {
                DelegateUpdateVal = UpdateMinMaxPFSource;
                return;
            }
            if (_doMinPFSource)
            {
                DelegateUpdateVal = UpdateMinPFSource;
                return;
            }
            if (_doMaxPFSource)
            {
                DelegateUpdateVal = UpdateMaxPFSource;
                return;
            }

        }

        /// <summary>
        /// Input is the list [amplitude, angle]. A valid amplitude is accepted even when the angle
        /// is NaN; only then is the vector sum skipped. Min and max track the amplitude, and the
        /// first accepted input seeds both from it.
        /// </summary>
        private void UpdateMinMaxAvgVecAmpValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var newDelta = (newVal as BaseDataValue<ListValuesContainer<double>>).Value.ToList();
            var amp = newDelta[0];
            var angle = newDelta[1];
            if (!amp.Equals(double.NaN))
            {
                if ((!angle.Equals(double.NaN)) && (!amp.Equals(double.NaN)))
                {
                    _avgAngleSumSin.Value += amp * Math.Sin(angle);
                    _avgAngleSumCos.Value += amp * Math.Cos(angle);
                    _avgAngleSumSin.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _avgAngleSumCos.Status = DataValueStatus.FLAG_MISSED_DATA;
                }

                // If either extreme is still HOLE both are seeded from this amplitude, so they
                // always start from the same first value.
                if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE)//if is first time update
                {
                    _minValue.Value = amp;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _maxValue.Value = amp;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }

                if (amp < _minValue.Value)
                    _minValue.Value = amp;
                if (amp > _maxValue.Value)
                    _maxValue.Value = amp;

                isNanValue = false;
            }
        }

        /// <summary>
        /// Adds the input scaled by the share of the input's whole span (allNewDataEndTime -
        /// allNewDataStartTime ticks) that falls in this interval, capped at 1. Example: value 100,
        /// 30 relevant seconds of a 60 s span give ratio 0.5 and add 50; 90 relevant seconds would
        /// give 1.5, capped to 1, adding 100.
        /// </summary>
        private void UpdateIncrementalValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;

            if (!val.Equals(double.NaN))
            {
                var allNewDataDeltaTime = new TelroLor.PQZTimeSpan(allNewDataEndTime - allNewDataStartTime);
                var ratio = valRelevantDuration / allNewDataDeltaTime.TotalSeconds;
                // A zero span with a positive relevant duration gives an infinite ratio, which the
                // cap also turns into 1.
                if (ratio > 1)
                    ratio = 1;
                _incrementalValue.Value += val * ratio;
                _incrementalValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }


        /// <summary>
        /// Expects a float list container; HOLE inputs are not merged and count as NaN for
        /// UpdateValue.
        /// </summary>
        private void UpdateWaveCycStat(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var casting = newVal as BaseDataValue<ListValuesContainer<float>>;
            if (casting.Status != DataValueStatus.HOLE)
            {
                var newWaveCycStatMatrix = new WaveformCycleStatisticsMatrix(casting.Value.ToList());
                _unionWaveCycStatValue.UnionMatrixes(newWaveCycStatMatrix);
                isNanValue = false;
            }
        }

        /// <summary>
        /// Sums cubes so FinalValue can take the cube root of their mean. Example: inputs 1 and 2
        /// add 1 + 8 = 9. Status goes straight to OK, and FinalValue replaces it after counting
        /// inputs.
        /// </summary>
        private void UpdatePLTSampleValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (!val.Equals(double.NaN))
            {
                _pltSampleValue.Value += val * val * val;
                _pltSampleValue.Status = DataValueStatus.OK;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Keeps only the first accepted value; later non-NaN inputs are still accepted, so they
        /// add duration and count without changing the sample.
        /// </summary>
        private void UpdateSampleValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (!val.Equals(double.NaN))
            {
                if (_sampleValue.Status == DataValueStatus.HOLE)
                {
                    _sampleValue.Value = val;
                    _sampleValue.Status = DataValueStatus.OK;
                }
                isNanValue = false;
            }
        }

        /// <summary>
        /// First accepted input seeds the minimum and starts the weighted sum; later ones lower the
        /// minimum and add value times seconds. A NaN first input leaves both HOLE, so the next
        /// valid one still seeds them.
        /// </summary>
        private void UpdateMinAvgAritmeticValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;

            if (_minValue.Status == DataValueStatus.HOLE || _avgValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _avgValue.Value += val * (valRelevantDuration);
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }

            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Mirror of the min variant: only the maximum's HOLE status decides the seeding step, and
        /// the average is a sum of value times seconds.
        /// </summary>
        private void UpdateMaxAvgAritmeticValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_maxValue.Status == DataValueStatus.HOLE) //if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _avgValue.Value += val * (valRelevantDuration);
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Sync with average aritmetic and min and max for the first time
        /// </summary>
        /// <param name="newVal"></param>
        private void UpdateMinMaxAvgAritmeticValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            // Any accumulator still HOLE means nothing was accepted yet, so the first valid value
            // seeds min and max and starts the sum.
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE || _avgValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _avgValue.Value += val * (valRelevantDuration);
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// The average here is a sum of squares without duration weights, matching the RMS division
        /// in FinalValue. Example: inputs 3 then 5 give max 5 and sum 9 + 25 = 34.
        /// </summary>
        private void UpdateMaxAvgRMSValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_maxValue.Status == DataValueStatus.HOLE) //if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    // Squaring happens after the comparison so the maximum keeps the unsquared
                    // value.
                    val *= val;
                    _avgValue.Value += val;
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                val *= val;
                _avgValue.Value += val;
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Minimum plus sum of squares; the minimum is compared before val is squared.
        /// </summary>
        private void UpdateMinAvgRMSValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _avgValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    val *= val;
                    _avgValue.Value += val;
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                val *= val;
                _avgValue.Value += val;
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// All three in one pass; seeding sets min and max to the raw value and adds its square to
        /// the sum.
        /// </summary>
        private void UpdateMinMaxAvgRMSValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE || _avgValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    val *= val;
                    _avgValue.Value += val;
                    _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }

            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                val *= val;
                _avgValue.Value += val;
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Both extremes start from the first accepted value; NaN inputs change neither and stay
        /// not accepted.
        /// </summary>
        private void UpdateMinMaxValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// A NaN first input leaves the minimum HOLE, so the first valid input later still seeds
        /// it.
        /// </summary>
        private void UpdateMinValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Same as UpdateMinValue with the comparison reversed.
        /// </summary>
        private void UpdateMaxValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }

            }
            if (!val.Equals(double.NaN))
            {
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Plain sum of values; FinalValue divides it by the accepted count.
        /// </summary>
        private void UpdateAvgAritmeticWithoutWeights(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (!val.Equals(double.NaN))
            {
                _avgValue.Value += val;
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Sum of value times relevant seconds; FinalValue divides it by covered seconds.
        /// </summary>
        private void UpdateAvgAritmetic(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (!val.Equals(double.NaN))
            {
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Sum of squares; FinalValue divides by the accepted count and takes the square root.
        /// </summary>
        private void UpdateAvgRMS(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (!val.Equals(double.NaN))
            {
                val *= val;
                _avgValue.Value += val;
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Accepts either the list [amplitude, angle], using the angle at index 1, or a plain
        /// double angle; any other type throws InvalidCastException. Only the minimum's HOLE status
        /// triggers seeding, and that step sets both extremes.
        /// </summary>
        private void UpdateMinMaxValueForAngle(BaseValue newValAmpAngle, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            double val;
            if (newValAmpAngle is BaseDataValue<ListValuesContainer<double>>)
            {
                val = (newValAmpAngle as BaseDataValue<ListValuesContainer<double>>).Value.ToList()[1];
            }

            else if (newValAmpAngle is BaseDataValue<double>)
                val = (newValAmpAngle as BaseDataValue<double>).Value;
            else
                throw new InvalidCastException("newValAmpAngle in SyncValue.UpdateMinMaxValueForAngle");
            if (_minValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Takes the angle at index 1 of the list; a plain double input would make the cast yield
        /// null and the access throw.
        /// </summary>
        private void UpdateMinValueForAngle(BaseValue newValAmpAngle, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newValAmpAngle as BaseDataValue<ListValuesContainer<double>>).Value.ToList()[1];
            if (_minValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _minValue.Value = val;
                    _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }
            }
            if (!val.Equals(double.NaN))
            {
                if (val < _minValue.Value)
                    _minValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Maximum counterpart of UpdateMinValueForAngle, with the same list-only input.
        /// </summary>
        private void UpdateMaxValueForAngle(BaseValue newValAmpAngle, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newValAmpAngle as BaseDataValue<ListValuesContainer<double>>).Value.ToList()[1];
            if (_maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                if (!val.Equals(double.NaN))
                {
                    _maxValue.Value = val;
                    _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                    isNanValue = false;
                    return;
                }

            }
            if (!val.Equals(double.NaN))
            {
                if (val > _maxValue.Value)
                    _maxValue.Value = val;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Input [amplitude, angle]; only the angle is tested for NaN. Each input adds its vector
        /// components amp*sin and amp*cos. Example: amplitude 2 at pi/2 adds 2 to the sine sum and
        /// about 0 to the cosine sum.
        /// </summary>
        private void UpdateAvgAngle(BaseValue newValAmpAngle, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var newDelta = (newValAmpAngle as BaseDataValue<ListValuesContainer<double>>).Value.ToList();
            var val = newDelta[1];
            if (!val.Equals(double.NaN))
            {
                _avgAngleSumSin.Value += newDelta.First() * Math.Sin(val);
                _avgAngleSumCos.Value += newDelta.First() * Math.Cos(val);
                _avgAngleSumSin.Status = DataValueStatus.FLAG_MISSED_DATA;
                _avgAngleSumCos.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Same vector sums as UpdateAvgAngle plus the squared amplitude, which FinalValue uses for
        /// an RMS amplitude. Example: amplitude 3 at angle 0 adds 0 to the sine sum, 3 to the
        /// cosine sum and 9 to the amplitude sum.
        /// </summary>
        private void UpdateAvgAngleAndAmp(BaseValue newValAmpAngle, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var newDelta = (newValAmpAngle as BaseDataValue<ListValuesContainer<double>>).Value.ToList();
            var val = newDelta[1];
            if (!val.Equals(double.NaN))
            {
                _avgAngleSumSin.Value += newDelta.First() * Math.Sin(val);
                _avgAngleSumCos.Value += newDelta.First() * Math.Cos(val);
                _avgAngleSumSin.Status = DataValueStatus.FLAG_MISSED_DATA;
                _avgAngleSumCos.Status = DataValueStatus.FLAG_MISSED_DATA;
                newDelta[0] *= newDelta[0];
                _avgAMPValue.Value += newDelta[0];
                _avgAMPValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Input is already summed: [sine sum, cosine sum, optional count]. Only the first element
        /// is tested for NaN. The optional count feeds the divisor used by the summup amplitude
        /// actions; it is truncated to an int when added.
        /// </summary>
        private void SummUpAngleValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var newDelta = (newVal as BaseDataValue<ListValuesContainer<double>>).Value.ToList();
            
            if (!newDelta[0].Equals(double.NaN))
            {
                _avgAngleSumSin.Value += newDelta[0];

                _avgAngleSumCos.Value += newDelta[1];

                if (newDelta.Count > 2)
                {
                    _numOfValuesNotNANForSummaryImpedanceAmp += (int)newDelta[2];
                }

                _avgAngleSumSin.Status = DataValueStatus.FLAG_MISSED_DATA;
                _avgAngleSumCos.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Pre-summed input whose first two elements add to the vector sums and whose third element
        /// is squared into the amplitude sum; the list must have at least three elements.
        /// </summary>
        private void SummUpAngleAndAmpValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var newDelta = (newVal as BaseDataValue<ListValuesContainer<double>>).Value.ToList();
            if (!newDelta[0].Equals(double.NaN))
            {
                _avgAngleSumSin.Value += newDelta[0];

                _avgAngleSumCos.Value += newDelta[1];
                _avgAngleSumSin.Status = DataValueStatus.FLAG_MISSED_DATA;
                _avgAngleSumCos.Status = DataValueStatus.FLAG_MISSED_DATA;

                newDelta[2] *= newDelta[2];
                _avgAMPValue.Value += newDelta[2];
                _avgAMPValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Power-factor source extremes prefer the sign: the minimum is the smallest non-negative
        /// value once any non-negative value appears, and the maximum is the negative value nearest
        /// zero once any negative appears. There is no NaN test; a NaN first input seeds both, and
        /// a NaN extreme is replaced by the next input. Example: -0.5, 0.9, 0.8, -0.95 give min 0.8
        /// and max -0.5.
        /// </summary>
        private void UpdateMinMaxPFSource(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE) // if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }
            // While the minimum is non-negative, only smaller non-negative inputs replace it;
            // negative and NaN inputs are ignored here but still count as accepted.
            if (_minValue.Value >= 0)
            {
                if (val >= 0 && val < _minValue.Value)
                    _minValue.Value = val;
            }
            else
            {
                // A negative or NaN minimum is replaced by any non-negative input; otherwise only
                // a more negative input replaces it.
                if (val >= 0 || double.IsNaN(_minValue.Value))
                    _minValue.Value = val;
                else if (val < _minValue.Value)
                    _minValue.Value = val;
            }

            // Mirror rule for the maximum: while it is negative, only negative inputs closer to
            // zero replace it; while it is non-negative or NaN, any negative input takes over.
            if (_maxValue.Value < 0)
            {
                if (val < 0 && val > _maxValue.Value)
                    _maxValue.Value = val;
            }
            else
            {
                if (val < 0 || double.IsNaN(_maxValue.Value))
                    _maxValue.Value = val;
                else if (val > _maxValue.Value)
                    _maxValue.Value = val;
            }
            isNanValue = false;
        }

        /// <summary>
        /// Minimum half of the PF source rule on its own; the first input seeds it even when NaN.
        /// </summary>
        private void UpdateMinPFSource(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }

            if (_minValue.Value >= 0)
            {
                if (val >= 0 && val < _minValue.Value)
                    _minValue.Value = val;
            }
            else
            {
                if (val >= 0 || double.IsNaN(_minValue.Value))
                    _minValue.Value = val;
                else if (val < _minValue.Value)
                    _minValue.Value = val;
            }

            isNanValue = false;
        }

        /// <summary>
        /// Maximum half of the PF source rule on its own. Example: 0.9 then -0.5 then -0.3 give
        /// 0.9, then -0.5 (a negative replaces a non-negative), then -0.3.
        /// </summary>
        private void UpdateMaxPFSource(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }

            if (_maxValue.Value < 0)
            {
                if (val < 0 && val > _maxValue.Value)
                    _maxValue.Value = val;
            }
            else
            {
                if (val < 0 || double.IsNaN(_maxValue.Value))
                    _maxValue.Value = val;
                else if (val > _maxValue.Value)
                    _maxValue.Value = val;
            }
            isNanValue = false;
        }

        /// <summary>
        /// PF source extremes plus a time-weighted average. The seeding step does not return, so
        /// the first input also reaches the average; only non-NaN inputs add to it.
        /// </summary>
        private void UpdateMinMaxPFSourceAVGArithmetic(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
            else
            {

                if (_minValue.Value >= 0)
                {
                    if (val >= 0 && val < _minValue.Value)
                        _minValue.Value = val;
                }
                else
                {
                    if (val >= 0 || double.IsNaN(_minValue.Value))
                        _minValue.Value = val;
                    else if (val < _minValue.Value)
                        _minValue.Value = val;
                }

                if (_maxValue.Value < 0)
                {
                    if (val < 0 && val > _maxValue.Value)
                        _maxValue.Value = val;
                }
                else
                {
                    if (val < 0 || double.IsNaN(_maxValue.Value))
                        _maxValue.Value = val;
                    else if (val > _maxValue.Value)
                        _maxValue.Value = val;
                }
                isNanValue = false;
            }
            // The average test is separate from the extremes, so a NaN input can still move the
            // extremes while adding nothing to the sum.
            if (!val.Equals(double.NaN))
            {
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        /// <summary>
        /// Power-factor load extremes use ordinary ordering, except that a NaN extreme, possible
        /// when the first input was NaN, is replaced by the next input. NaN inputs fail both
        /// comparisons and change nothing, yet they count as accepted.
        /// </summary>
        private void UpdateMinMaxPFLoadValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }

            if (val > _maxValue.Value || double.IsNaN(_maxValue.Value))
                _maxValue.Value = val;

            if (val < _minValue.Value || double.IsNaN(_minValue.Value))
                _minValue.Value = val;

            isNanValue = false;
        }

        /// <summary>
        /// Minimum half of the PF load rule; the first input seeds it without a NaN test.
        /// </summary>
        private void UpdateMinPFLoadValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }

            if (val < _minValue.Value || double.IsNaN(_minValue.Value))
                _minValue.Value = val;

            isNanValue = false;
        }

        /// <summary>
        /// Maximum half of the PF load rule; the first input seeds it without a NaN test.
        /// </summary>
        private void UpdateMaxPFLoadValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
                return;
            }

            if (val > _maxValue.Value || double.IsNaN(_maxValue.Value))
                _maxValue.Value = val;
            isNanValue = false;
        }

        /// <summary>
        /// PF load extremes plus a time-weighted average. As in the source variant, the first input
        /// both seeds the extremes and adds to the sum. Example: 0.8 for 10 s then 0.9 for 20 s
        /// give min 0.8, max 0.9 and sum 8 + 18 = 26, which FinalValue divides by 30 s to get
        /// 0.867.
        /// </summary>
        private void UpdateMinMaxPFLoadAvgArithmeticValue(BaseValue newVal, double valRelevantDuration, long allNewDataStartTime, long allNewDataEndTime, ref bool isNanValue)
        {
            var val = (newVal as BaseDataValue<double>).Value;
            if (_minValue.Status == DataValueStatus.HOLE || _maxValue.Status == DataValueStatus.HOLE)//if is first time update
            {
                _minValue.Value = val;
                _minValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                _maxValue.Value = val;
                _maxValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
            else
            {
                if (val > _maxValue.Value || double.IsNaN(_maxValue.Value))
                    _maxValue.Value = val;

                if (val < _minValue.Value || double.IsNaN(_minValue.Value))
                    _minValue.Value = val;
                isNanValue = false;
            }
            if (!val.Equals(double.NaN))
            {
                _avgValue.Value += val * (valRelevantDuration);
                _avgValue.Status = DataValueStatus.FLAG_MISSED_DATA;
                isNanValue = false;
            }
        }

        #endregion
    }
}
