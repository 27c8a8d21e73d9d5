/*
 * Feeds the positive, negative and zero sequence, unbalance and zero-unbalance values of each
 * three-phase half-cycle signal into separate accumulators, and adds waveform cycle statistics for
 * single half-cycles. Each Initiate method creates its accumulator on its first call and appends
 * the matching SummUp method to the shared _summUpParameterList, from which it can be called for
 * each cycle. Later Initiate calls only add a quantity. Each SummUp method reads one window array
 * from the cycle and sums its values. Only the last value carries the caller's doCloseSummary. The
 * waveform statistics methods do nothing until their aggregator is initialized.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;



using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {

        /// <summary>
        /// This signature is shared by every SummUp method here, so each one can be stored in
        /// _summUpParameterList and called the same way with a cycle, its duration, a close flag
        /// and a binary index.
        /// </summary>
        private delegate void delegate_SummUpParameters(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex);
        private delegate void delegate_UpdateNumOfCycles(int numOfCycles);

        #region Calculated months and all cycles functions

        /// <summary>
        /// Only the first call creates the accumulator, so only the first call's numberOfCycles and
        /// avgType are used. Later calls skip creation and just add another quantity. The other
        /// Initiate methods below follow the same pattern.
        /// </summary>
        public void InitiatePositiveSequenceCalculatedDataHalfCycle(int numberOfCycles, QuantityEnum quntity, AvgCalculationType avgType)
        {
            if (_halfCyclePositiveSequenceCalculation == null)
            {
                _halfCyclePositiveSequenceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters tmpDelegate = new delegate_SummUpParameters(HalfCyclePositiveSequenceSummUp);
                // Registering inside the null check adds the delegate once. Outside it, every
                // added quantity would register another delegate, and each cycle would be summed
                // that many times.
                _summUpParameterList.Add(tmpDelegate);
            }

            _halfCyclePositiveSequenceCalculation.AddQuantity(quntity);
        }

        /// <summary>
        /// Precondition: cycle must be a SignalHalfCycleTriple. For any other type the as cast
        /// yields null, and reading the window then throws NullReferenceException.
        /// </summary>
        public void HalfCyclePositiveSequenceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycleTriple tmpCycle = cycle as SignalHalfCycleTriple;

            double[] halfCyclePositiveSequence = tmpCycle.HalfCyclePositiveSequenceWindow;

            // When the phases are equal, only element 0 of the window is read, and it is summed
            // twice, with the second call carrying doCloseSummary. For example, a window [5.0,
            // 5.1] adds 5.0 and 5.0, not 5.0 and 5.1.
            if (tmpCycle.IsEqualSignals)
            {
                _halfCyclePositiveSequenceCalculation.SummUp(halfCyclePositiveSequence[0], duration, false , 0);
                _halfCyclePositiveSequenceCalculation.SummUp(halfCyclePositiveSequence[0], duration, doCloseSummary , 0);
                return;
            }

            // Every value except the last is summed with closing off, so doCloseSummary applies
            // only once, to the final value. For a window [a, b, c] the calls are (a, false), (b,
            // false) and (c, doCloseSummary).
            for (int i = 0; i < halfCyclePositiveSequence.Length - 1; i++)
            {
                _halfCyclePositiveSequenceCalculation.SummUp(halfCyclePositiveSequence[i], duration, false , 0);
            }

            _halfCyclePositiveSequenceCalculation.SummUp(halfCyclePositiveSequence[halfCyclePositiveSequence.Length - 1], duration, doCloseSummary , 0); // only one value
        }

        /// <summary>
        /// This works the same way as the positive-sequence initiation, but it creates and
        /// registers the negative-sequence accumulator.
        /// </summary>
        public void InitiateNegativeSequenceCalculatedDataHalfCycle(int numberOfCycles, QuantityEnum quntity, AvgCalculationType avgType)
        {
            if (_halfCycleNegativeSequenceCalculation == null)
            {
                _halfCycleNegativeSequenceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters tmpDelegate = new delegate_SummUpParameters(HalfCycleNegativeSequenceSummUp);
                _summUpParameterList.Add(tmpDelegate);
            }

            _halfCycleNegativeSequenceCalculation.AddQuantity(quntity);
        }

        /// <summary>
        /// This follows the same flow as HalfCyclePositiveSequenceSummUp but reads
        /// HalfCycleNegativeSequenceWindow. The cycle must again be a SignalHalfCycleTriple.
        /// </summary>
        public void HalfCycleNegativeSequenceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycleTriple tmpCycle = cycle as SignalHalfCycleTriple;

            double[] halfCycleNegativeSequence = tmpCycle.HalfCycleNegativeSequenceWindow;

            if (tmpCycle.IsEqualSignals)
            {
                _halfCycleNegativeSequenceCalculation.SummUp(halfCycleNegativeSequence[0], duration, false , 0);
                _halfCycleNegativeSequenceCalculation.SummUp(halfCycleNegativeSequence[0], duration, doCloseSummary , 0);
                return;
            }

            for (int i = 0; i < halfCycleNegativeSequence.Length - 1; i++)
            {
                _halfCycleNegativeSequenceCalculation.SummUp(halfCycleNegativeSequence[i], duration, false , 0);
            }

            _halfCycleNegativeSequenceCalculation.SummUp(halfCycleNegativeSequence[halfCycleNegativeSequence.Length - 1], duration, doCloseSummary , 0); // only one value
        }

        /// <summary>
        /// This works the same way as the positive-sequence initiation, but it creates and
        /// registers the zero-sequence accumulator.
        /// </summary>
        public void InitiateZeroSequenceCalculatedDataHalfCycle(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleZeroSequenceCalculation == null)
            {
                _halfCycleZeroSequenceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters tmpDelegate = new delegate_SummUpParameters(HalfCycleZeroSequenceSummUp);
                _summUpParameterList.Add(tmpDelegate);
            }

            _halfCycleZeroSequenceCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// This follows the same flow as HalfCyclePositiveSequenceSummUp, with the equal-signals
        /// shortcut and the close flag on the last value only, but it reads
        /// HalfCycleZeroSequenceWindow.
        /// </summary>
        public void HalfCycleZeroSequenceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycleTriple tmpCycle = cycle as SignalHalfCycleTriple;

            double[] halfCycleZeroSequence = tmpCycle.HalfCycleZeroSequenceWindow;

            if (tmpCycle.IsEqualSignals)
            {
                _halfCycleZeroSequenceCalculation.SummUp(halfCycleZeroSequence[0], duration, false , 0);
                _halfCycleZeroSequenceCalculation.SummUp(halfCycleZeroSequence[0], duration, doCloseSummary , 0);
                return;
            }

            for (int i = 0; i < halfCycleZeroSequence.Length - 1; i++)
            {
                _halfCycleZeroSequenceCalculation.SummUp(halfCycleZeroSequence[i], duration, false , 0);
            }

            _halfCycleZeroSequenceCalculation.SummUp(halfCycleZeroSequence[halfCycleZeroSequence.Length - 1], duration, doCloseSummary , 0); // only one value
        }

        /// <summary>
        /// This works the same way as the positive-sequence initiation, but it creates and
        /// registers the unbalance accumulator.
        /// </summary>
        public void InitiateUnbalanceCalculatedDataHalfCycle(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleUnbalanceCalculation == null)
            {
                _halfCycleUnbalanceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters tmpDelegate = new delegate_SummUpParameters(HalfCycleUnbalanceSummUp);
                _summUpParameterList.Add(tmpDelegate);
            }

            _halfCycleUnbalanceCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// This follows the same flow as HalfCyclePositiveSequenceSummUp but reads
        /// HalfCycleUnbalanceWindow. The cycle must be a SignalHalfCycleTriple.
        /// </summary>
        public void HalfCycleUnbalanceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycleTriple tmpCycle = cycle as SignalHalfCycleTriple;

            double[] halfCycleUnbalance = tmpCycle.HalfCycleUnbalanceWindow;

            if (tmpCycle.IsEqualSignals)
            {
                _halfCycleUnbalanceCalculation.SummUp(halfCycleUnbalance[0], duration, false , 0);
                _halfCycleUnbalanceCalculation.SummUp(halfCycleUnbalance[0], duration, doCloseSummary , 0);
                return;
            }

            for (int i = 0; i < halfCycleUnbalance.Length - 1; i++)
            {
                _halfCycleUnbalanceCalculation.SummUp(halfCycleUnbalance[i], duration, false , 0);
            }

            _halfCycleUnbalanceCalculation.SummUp(halfCycleUnbalance[halfCycleUnbalance.Length - 1], duration, doCloseSummary , 0); // only one value
        }

        /// <summary>
        /// This works the same way as the positive-sequence initiation, but it creates and
        /// registers the zero-unbalance accumulator.
        /// </summary>
        public void InitiateZeroUnbalanceCalculatedDataHalfCycle(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleZeroUnbalanceCalculation == null)
            {
                _halfCycleZeroUnbalanceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters tmpDelegate = new delegate_SummUpParameters(HalfCycleZeroUnbalanceSummUp);
                _summUpParameterList.Add(tmpDelegate);
            }

            _halfCycleZeroUnbalanceCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// This follows the same flow as HalfCyclePositiveSequenceSummUp but reads
        /// HalfCycleZeroUnbalanceWindow. The cycle must be a SignalHalfCycleTriple.
        /// </summary>
        public void HalfCycleZeroUnbalanceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycleTriple tmpCycle = cycle as SignalHalfCycleTriple;

            double[] halfCycleZeroUnbalance = tmpCycle.HalfCycleZeroUnbalanceWindow;

            if (tmpCycle.IsEqualSignals)
            {
                _halfCycleZeroUnbalanceCalculation.SummUp(halfCycleZeroUnbalance[0], duration, false , 0);
                _halfCycleZeroUnbalanceCalculation.SummUp(halfCycleZeroUnbalance[0], duration, doCloseSummary , 0);
                return;
            }

            for (int i = 0; i < halfCycleZeroUnbalance.Length - 1; i++)
            {
                _halfCycleZeroUnbalanceCalculation.SummUp(halfCycleZeroUnbalance[i], duration, false , 0);
            }

            _halfCycleZeroUnbalanceCalculation.SummUp(halfCycleZeroUnbalance[halfCycleZeroUnbalance.Length - 1], duration, doCloseSummary , 0); // only one value
        }

        #endregion

        /// <summary>
        /// Only the first call's nominal takes effect, because later calls leave the existing
        /// aggregator in place. Unlike the sequence accumulators, no delegate is registered in
        /// _summUpParameterList here.
        /// </summary>
        public void InitiateHalfCycleWaveformCycleStatisticsCalculatedData(double nominal)
        {
            if (_halfCycleWaveformCycleStatisticsCalculation == null)
            {
                _halfCycleWaveformCycleStatisticsCalculation = new CalculatedDataAggregationWaveCycStat(nominal);
            }
        }

        /// <summary>
        /// Until the aggregator is initialized, this call does nothing. The cycle must be a
        /// SignalHalfCycle, because the direct cast throws InvalidCastException for any other type.
        /// Its synchronized samples are passed along with the start and end times and the duration.
        /// </summary>
        public void WaveformCycleStatisticsHalfCycleBinarySummUp(ICycleSignal cycle, long startTime, long endTime, double duration, int binaryIndex = 0)
        {
            if (_halfCycleWaveformCycleStatisticsCalculation != null)
            {
                _halfCycleWaveformCycleStatisticsCalculation.AddBinaryWaveformCycle(((SignalHalfCycle)cycle).SyncWaveSamples, startTime, endTime, duration);
            }
        }

        /// <summary>
        /// This uses the same guard and cast as the binary variant. It passes doflash through to
        /// AddSummaryWaveformCycle along with the synchronized samples, the time range and the
        /// duration.
        /// </summary>
        public void WaveformCycleStatisticsHalfCycleSummarySummUp(ICycleSignal cycle, long startTime, long endTime, double duration, bool doflash, int binaryIndex = 0)
        {
            if (_halfCycleWaveformCycleStatisticsCalculation != null)
            {
                _halfCycleWaveformCycleStatisticsCalculation.AddSummaryWaveformCycle(((SignalHalfCycle)cycle).SyncWaveSamples, startTime, endTime, duration, doflash);
            }
        }

    }
}
