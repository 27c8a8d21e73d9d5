/*
 * Accumulates per-sample amplitude histograms of fixed-length waveform cycles into time intervals
 * and reports them as waveform cycle statistics signals. Each instance holds one open accumulator
 * plus three parallel lists of closed intervals: start times, end times and finished accumulators.
 * The summary path opens an interval aligned to the minute of the incoming cycle and feeds cycles
 * into it. It closes that interval when a cycle reaches the interval end, when a gap appears, or
 * on a flush request. The binary path only widens the open interval and reports the open
 * accumulator, without closing anything.
 */
using System;
using System.Collections.Generic;
using Common.Logging;

using System.Numerics;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CalculatedData;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.CalculatedData 
{
    public class CalculatedDataAggregationWaveCycStat : ICalculatedData
    {
        /// <summary>
        /// Evaluates to 600,000,000 ticks. The last factor is cast, so the final product is
        /// computed as a long.
        /// </summary>
        private const long ONE_MINUTES_IN_TICKS = 60 * 1000 * 1000 * (long)10;
        /// <summary>
        /// long.MaxValue means no interval is open. The constructor, CloseCalculatedData and Reset
        /// all set it back to this value.
        /// </summary>
        private long _currStartTimeInterval;
        /// <summary>
        /// long.MinValue means no interval end is known yet. AddSummaryWaveformCycle only checks
        /// for gaps once this value has changed.
        /// </summary>
        private long _currEndTimeInterval;

        private WaveformCycleStatisticsCalculation _currWaveformCycleStatisticsMatrix;

        /// <summary>
        /// These three lists are parallel: index i in each describes the same closed interval, and
        /// CloseCalculatedData appends to all three together.
        /// </summary>
        private List<long> _startTimeIntervalList;
        private List<long> _endTimeIntervalList;
        private List<WaveformCycleStatisticsCalculation> _waveformCycleStatisticsMatrixList;

        public CalculatedDataAggregationWaveCycStat(double nominal)
        {
            _startTimeIntervalList = new List<long>();
            _endTimeIntervalList = new List<long>();
            _currWaveformCycleStatisticsMatrix = new WaveformCycleStatisticsCalculation(nominal);
            _waveformCycleStatisticsMatrixList = new List<WaveformCycleStatisticsCalculation>();
            _currStartTimeInterval = long.MaxValue;
            _currEndTimeInterval = long.MinValue;
        }

        /// <summary>
        /// Stays true until the first CloseCalculatedData; cycles still in the open accumulator do
        /// not count.
        /// </summary>
        public bool IsEmpty
        {
            get { return (_startTimeIntervalList.Count == 0); }
        }

        public long CurrStartTimeInterval
        {
            get { return _currStartTimeInterval; }
            set { _currStartTimeInterval = value; }
        }

        public long CurrEndTimeInterval
        {
            get { return _currEndTimeInterval; }
            set { _currEndTimeInterval = value; }
        }

        /// <summary>
        /// Binary path: the first cycle after a close or reset fixes the interval start, and each
        /// later cycle moves the end to its endTime. The interval is never closed here, so the
        /// binary signal covers every cycle since then. A null waveform is ignored and leaves both
        /// times unchanged.
        /// </summary>
        public void AddBinaryWaveformCycle(float[] waveform, long startTime, long endTime, double durationInSec)
        {
            if (waveform == null)
            {
                return;
            }

            if (_currStartTimeInterval == long.MaxValue)
            {
                _currStartTimeInterval = startTime;
            }

            _currWaveformCycleStatisticsMatrix.AddWaveformCycle(waveform);
            _currEndTimeInterval = endTime;

        }


        public void AddSummaryWaveformCycle(float[] waveform, long startTime, long endTime, double durationInSec, bool doFlash)
        {
            // A start time of long.MaxValue together with doFlash is a pure flush request: the
            // open interval is closed and no cycle is added.
            if (startTime == long.MaxValue & doFlash)
            {
                CloseCalculatedData();
                return;
            }

            // A cycle that starts after the open interval's end means cycles are missing in
            // between. The old interval is therefore closed before this cycle opens a new one.
            if ((_currEndTimeInterval != long.MinValue) && (startTime > _currEndTimeInterval))//Found Not syncWave
            {
                CloseCalculatedData();
            }

            // With no interval open, the new one is aligned to the whole minute containing
            // endTime. For example, an endTime of 10:37:42 gives an interval from 10:37:00 to
            // 10:38:00.
            if (_currStartTimeInterval == long.MaxValue)
            {
                FindeSyncOneMinStartAndEndTimeStamps(endTime, out _currStartTimeInterval, out _currEndTimeInterval);
            }

            // A null waveform adds no counts, but it can still open or close an interval.
            if (waveform != null)
            {
                _currWaveformCycleStatisticsMatrix.AddWaveformCycle(waveform);    
            }


            // The cycle that reaches or passes the interval end is counted in that interval before
            // it closes. doFlash closes the interval regardless of time.
            if (endTime >= _currEndTimeInterval | doFlash)
            {
                CloseCalculatedData();
            }

        }



        /// <summary>
        /// Moves the open accumulator into the lists by reference and starts a fresh one with the
        /// same nominal. This way, accumulators already stored are not changed by later cycles.
        /// </summary>
        public void CloseCalculatedData()
        {
            _startTimeIntervalList.Add(_currStartTimeInterval);
            _endTimeIntervalList.Add(_currEndTimeInterval);
            _waveformCycleStatisticsMatrixList.Add(_currWaveformCycleStatisticsMatrix);

            double nominal = _currWaveformCycleStatisticsMatrix.Nominal;

            _currWaveformCycleStatisticsMatrix = new WaveformCycleStatisticsCalculation(nominal);

            _currStartTimeInterval = long.MaxValue;
            _currEndTimeInterval = long.MinValue;
        }

        /// <summary>
        /// AddSummaryWaveformCycle passes the cycle end time as startTime. The date is rebuilt with
        /// a seconds argument of 0 to get the start of that minute, and one minute is added to get
        /// the end.
        /// </summary>
        private void  FindeSyncOneMinStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime date = new PQZDateTime(startTime);
            int minute = date.Minute;
            PQZDateTime endTimeSync = new PQZDateTime(date.Year, date.Month, date.Day, date.Hour, minute,0);
            syncStartTime = endTimeSync.TicksTelroLor;
            syncEndTime = syncStartTime + (ONE_MINUTES_IN_TICKS);
        }



        /// <summary>
        /// Reports only the open accumulator with its current start and end, each as a
        /// single-element list; closed intervals are not included. Before any cycle arrives, the
        /// times are still the sentinel values.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            List<WaveformCycleStatisticsMatrix> waveforCycletStatMatrixList = new List<WaveformCycleStatisticsMatrix>();
            WaveformCycleStatisticsMatrix waveforCycletStatMatrix = _currWaveformCycleStatisticsMatrix.GetMatrixDataAndInfo();
            waveforCycletStatMatrixList.Add(waveforCycletStatMatrix);
           
            List<long> startTimeIntervalList = new List<long>() { _currStartTimeInterval };
            List<long> endTimeIntervalList = new List<long>() { _currEndTimeInterval };

            return new WaveformCycleStatisticsComputedSignal(parameter, waveforCycletStatMatrixList, startTimeIntervalList, endTimeIntervalList);
        }


        /// <summary>
        /// Converts each closed accumulator in list order and passes this instance's own interval
        /// lists alongside them, so matrix i matches interval i.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            List<WaveformCycleStatisticsMatrix> waveforCycletStatMatrixList = new List<WaveformCycleStatisticsMatrix>();
            for (int i = 0; i < this._startTimeIntervalList.Count; i++)
            {
                WaveformCycleStatisticsMatrix waveforCycletStatMatrix = _waveformCycleStatisticsMatrixList[i].GetMatrixDataAndInfo();
                waveforCycletStatMatrixList.Add(waveforCycletStatMatrix);
            }
          
            return new WaveformCycleStatisticsComputedSignal(parameter, waveforCycletStatMatrixList, _startTimeIntervalList, _endTimeIntervalList);
        }

        public BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }


        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }


        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public CalculatedStatus Status
        {
            get { throw new NotImplementedException(); }
        }

        public List<CalculatedStatus> StatusList
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Drops all closed intervals and clears the open accumulator in place, keeping its
        /// nominal, so the instance can be reused.
        /// </summary>
        public void Reset()
        {
            _startTimeIntervalList.Clear();
            _endTimeIntervalList.Clear();
            _waveformCycleStatisticsMatrixList.Clear();
            _currStartTimeInterval = long.MaxValue;
            _currEndTimeInterval = long.MinValue;

            _currWaveformCycleStatisticsMatrix.Reset();

        }
    }
}
