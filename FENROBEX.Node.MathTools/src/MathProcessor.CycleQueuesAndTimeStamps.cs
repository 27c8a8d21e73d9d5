/*
 * Sets up the cycle-by-cycle and Class A signal collections and passes each parameter's current
 * cycle from the first to the second. It can reset the synchronised group when a chunk sync time
 * falls inside the cycle. It builds per-cycle and per-group time stamps from the current cycles,
 * or estimates them from the running frequency when there are none. It also checks whether blocks
 * follow each other, expands waveform stamps into start and end lists, and maps angles into [0,
 * 2π).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Node.MathTools.ClassA;

namespace FENROBEX.Node.MathTools
{
   public partial class MathProcessor
   {
      #region Member's

      /// <summary>
      /// Ticks per millisecond.
      /// </summary>
      private static readonly long TICKS_PER_MILLISECOND = 10000;
      /// <summary>
      /// Count of milliseconds in 1 second.
      /// </summary>
      private static readonly double MILLISECONDS_IN_ONE_SECOND = 1000.0;

      #endregion Member's

      /// <summary>
      /// The -1 values mark that no signal collection index or block start has been seen yet. A
      /// last block end of 0 makes IsBlocksFollows treat the next block as following.
      /// </summary>
      private void Initialize() {
         _SignalCollection = new FENROBEX.Node.MathTools.CycleByCycle.SignalCollection(this._SystemFrequency, this._Scheduler);
         this._SignalClassACollection = new FENROBEX.Node.MathTools.ClassA.SignalClassACollection(_SystemFrequency, this._Scheduler, this._Logger);
         _LastSignalCollectionIndex = -1;
         _LastBlockStartTime = -1;
         _DataStreaQueue = new List<MathProcessorDataObject>();
         _LastBlockEndTime = 0L;
         _LastNominals = new Dictionary<BinaryParameter, double>();
         _NumberOfPointsInWaveform = DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM;
         _NumberOfPointsInStatisticWaveform = DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM;
      }

      #region Flags

      /// <summary>
      /// With every flag false, UpdateTimeStamp appends to none of its lists until a flag is set.
      /// </summary>
      private void InitializeFlags() {
         _IsRMSTimeIntervalNeeded = false;
         _IsCycleWaveformTimeIntervalNeeded = false;
         _IsGroupWaveformTimeIntervalNeeded = false;
         _IsGroupTimeIntervalNeeded = false;
         _IsStatisticWaveformTimeIntervalNeeded = false;
         _IsStatisticCalculated = false;
      }
      #endregion Flags

      /// <summary>
      /// The dictionary is kept in _CurrentCycles because UpdateTimeStamp later takes its cycle
      /// times from it.
      /// </summary>
      private void InsertCurrentCyclesToQueues(FENROBEX.Node.MathTools.CycleByCycle.SignalCollection SigCollection) {
         _CurrentCycles = SigCollection.GetCurrentCyclesDictionary();
         foreach (BinaryParameter parameter in _CurrentCycles.Keys) {
            _SignalClassACollection.AddCycle(parameter, _CurrentCycles[parameter]);
         }
      }

      /// <summary>
      /// Only the first parameter's cycle, in dictionary enumeration order, is tested. If its span
      /// includes ChunkSychTime, every parameter's group is reset before its cycle is added, so the
      /// new group begins with this cycle. An empty dictionary changes nothing.
      /// </summary>
      private void CheckAndInsertCurrentCyclesToQueues(FENROBEX.Node.MathTools.CycleByCycle.SignalCollection SignalCollection, long ChunkSychTime) {
         _CurrentCycles = SignalCollection.GetCurrentCyclesDictionary();
         if (_CurrentCycles.Keys.Count > 0) {
            FENROBEX.Node.MathTools.ClassA.CycleBase cb;
            List<BinaryParameter> binParams = new List<BinaryParameter>(_CurrentCycles.Keys);
            BinaryParameter parameter = binParams[0];
            cb = _CurrentCycles[parameter];
            if (cb.StartTime <= ChunkSychTime && cb.EndTime >= ChunkSychTime) {
               foreach (BinaryParameter bp in _CurrentCycles.Keys) {
                  _SignalClassACollection.ResetSynchronizeGroup(bp);
                  _SignalClassACollection.AddCycle(bp, _CurrentCycles[bp]);
               }
            } else {
               foreach (BinaryParameter bp in _CurrentCycles.Keys) {
                  _SignalClassACollection.AddCycle(bp, _CurrentCycles[bp]);
               }
            }
         }
      }

      /// <summary>
      /// Gets the aggregation group sync time.
      /// </summary>
      /// <param name="ClassACollection"></param>
      /// <param name="ChunkStartTime"></param>
      /// <returns></returns>
      private long GetChunckSyncTime(SignalClassACollection ClassACollection, long ChunkStartTime) {
         // Returns the current group start only when it is nonzero and not before the chunk start;
         // otherwise 0. For example, a group start of 500 and a chunk start of 400 give 500, while
         // a chunk start of 600 gives 0.
         long tenMinAggSyncTime = ClassACollection.CurrentGroupStartTime;
         if ((tenMinAggSyncTime != 0) && (tenMinAggSyncTime >= ChunkStartTime)) {
            return tenMinAggSyncTime;
         }
         return 0L;
      }
      /// <summary>
      /// Updates the time Stamps.
      /// </summary>
      private void UpdateTimeStamp(
         ref List<long> CycleStartTime, ref List<long> CycleEndTime, ref double RMSCyclesDuration,
         ref List<long> GroupStartTime, ref List<long> GroupEndTime, ref double GroupDuration,
         ref List<WaveformTimeStamp> CycleWaveformAttributeTimeStamp, ref List<WaveformTimeStamp> GroupWaveformAttributeTimeStamp,
         ref List<WaveformTimeStamp> StatisticWaveformAttributeTimeStamp
         ) {
         long cycleStartTime, cycleEndTime;
         double cycleDuration;
         // When current cycles exist, the first parameter's cycle supplies the start, end and
         // duration for every list filled below.
         if (_CurrentCycles != null && _CurrentCycles.Keys.Count > 0) {
            List<BinaryParameter> binParams = new List<BinaryParameter>(_CurrentCycles.Keys);
            cycleStartTime = _CurrentCycles[binParams[0]].StartTime;
            cycleEndTime = _CurrentCycles[binParams[0]].EndTime;
            cycleDuration = _CurrentCycles[binParams[0]].DurationInSeconds;
         } else {
            // With no current cycle, the start is estimated as the last block start plus the
            // seconds accumulated so far, in ticks. For example, 0.04 s is 40 ms, which is 400,000
            // ticks. A 0.02 s cycle then ends 200,000 ticks later, and the running total moves to
            // 0.06 s, so the next estimate starts where this one ends.
            SignalDataFrequency frequency = _SignalCollection.Frequency;
            double durationTillCurrentCycleInMsec = _DurationTillCurrentCycle * MILLISECONDS_IN_ONE_SECOND;
            long durationTillCurrentCycleInTicks = (long)Math.Round(durationTillCurrentCycleInMsec * ((double)TICKS_PER_MILLISECOND));
            cycleStartTime = _LastBlockStartTime + durationTillCurrentCycleInTicks;
            cycleDuration = frequency.CurrentCycleDuration;
            double cycleDurationInMsec = cycleDuration * MILLISECONDS_IN_ONE_SECOND;
            long cycleDurationInTicks = (long)Math.Round(cycleDurationInMsec * ((double)TICKS_PER_MILLISECOND));
            cycleEndTime = cycleStartTime + cycleDurationInTicks;
            _DurationTillCurrentCycle += frequency.CurrentCycleDuration;
         }

         if (_IsRMSTimeIntervalNeeded) {
            CycleStartTime.Add(cycleStartTime);
            CycleEndTime.Add(cycleEndTime);
            RMSCyclesDuration += cycleDuration;
         }

         if (_IsCycleWaveformTimeIntervalNeeded) {
            WaveformTimeStamp waveformStartTime = new WaveformTimeStamp(cycleStartTime, cycleEndTime, _NumberOfPointsInWaveform);
            CycleWaveformAttributeTimeStamp.Add(waveformStartTime);
         }

         // A value of -1 from the collection means it is not available. Each value is skipped on
         // its own, so the start and end lists can differ in length.
         if (_IsGroupTimeIntervalNeeded) {
            long groupStartTime = _SignalClassACollection.GroupsStartTime;
            if (groupStartTime != -1) {
               GroupStartTime.Add(groupStartTime);
            }
            long groupEndTime = _SignalClassACollection.GroupsEndTime;
            if (groupEndTime != -1) {
               GroupEndTime.Add(groupEndTime);
            }
            double groupDuration = _SignalClassACollection.GroupsDurationInSeconds;
            if (groupDuration != -1) {
               GroupDuration += groupDuration;
            }
         }

         if (_IsGroupWaveformTimeIntervalNeeded) {
            long groupStartTime = _SignalClassACollection.GroupsStartTime;
            long groupEndTime = _SignalClassACollection.GroupsEndTime;

            // A group waveform stamp needs both ends, unlike the separate group start and end
            // lists above.
            if ((groupStartTime != -1) && (groupEndTime != -1)) {
               WaveformTimeStamp groupWaveformTimeStamp = new WaveformTimeStamp(groupStartTime, groupEndTime, _NumberOfPointsInWaveform);
               GroupWaveformAttributeTimeStamp.Add(groupWaveformTimeStamp);
            }
         }

         // Uses the same cycle span as the cycle waveform stamp, but with the statistic waveform
         // point count.
         if (_IsStatisticWaveformTimeIntervalNeeded) {
            WaveformTimeStamp waveformStartTime = new WaveformTimeStamp(cycleStartTime, cycleEndTime, _NumberOfPointsInStatisticWaveform);
            StatisticWaveformAttributeTimeStamp.Add(waveformStartTime);
         }

      }

      /// <summary>
      /// Checks weather the current and last blocks follow each other.
      /// </summary>
      /// <param name="CurrentBlockStartTime"></param>
      /// <param name="LastBolckEndTime"></param>
      /// <returns></returns>
      private bool IsBlocksFollows(long CurrentBlockStartTime, long LastBolckEndTime) {
         // A last end of 0 means there is no earlier block, so the block is taken to follow.
         if (LastBolckEndTime == 0L) {
            return true;
         }
         long delta = CurrentBlockStartTime - LastBolckEndTime;
         if (delta < 0L) {
            delta *= -1L;
         }
         // The gap is compared in either direction: an end of 1,000 and a start of 1,200 give 200,
         // which follows, while a start of 1,300 gives 300, which does not.
         bool follows = (delta < 250L);
         return follows;

      }

      /// <summary>
      /// Gets time intervals same as it comming from the sensor server
      /// </summary>
      /// <param name="StatisticWaveformAttributeTimeStamp"></param>
      /// <param name="StatisticWaveformStart"></param>
      /// <param name="StatisticWaveformEnd"></param>
      private void GetTrueRMSTime(List<WaveformTimeStamp> StatisticWaveformAttributeTimeStamp, out List<long> StatisticWaveformStart, out List<long> StatisticWaveformEnd) {
         WaveformTimeStamp tempWaveformStamp = null;

         StatisticWaveformStart = new List<long>();
         StatisticWaveformEnd = new List<long>();
         int i;
         List<long> tempStamps;
         // Each stamp except the last adds all its points to the starts, and the first stamp
         // leaves its first point out of the ends. So each end equals the next start. For example,
         // stamps [a0,a1,a2] and [b0,b1,b2] give starts a0,a1,a2,b0 and ends a1,a2,b0,b2+Duration.
         for (i = 0; i < StatisticWaveformAttributeTimeStamp.Count - 1; i++) {
            tempWaveformStamp = StatisticWaveformAttributeTimeStamp[i];
            tempStamps = new List<long>(tempWaveformStamp.GetWaveformTimeVector());
            StatisticWaveformStart.AddRange(tempStamps);

            if (i == 0) {
               tempStamps.RemoveAt(0);
            }
            StatisticWaveformEnd.AddRange(tempStamps);
         }
         // The list must hold at least one stamp; if it is empty, the index is -1 and the indexer
         // throws ArgumentOutOfRangeException.
         i = StatisticWaveformAttributeTimeStamp.Count - 1;
         tempWaveformStamp = StatisticWaveformAttributeTimeStamp[i];
         tempStamps = new List<long>(tempWaveformStamp.GetWaveformTimeVector());
         // For a single stamp the loop adds nothing, so the result is one start, its first point,
         // and one end, its last point plus Duration.
         if (i > 0) {
            StatisticWaveformEnd.Add(tempStamps[0]);
         }
         StatisticWaveformStart.Add(tempStamps[0]);

         long onecycleDuration = tempWaveformStamp.Duration;
         long lastTimestamp = tempStamps[tempStamps.Count - 1] + onecycleDuration;
         StatisticWaveformEnd.Add(lastTimestamp);
      }
      public static double GetAngleBetweenZeroAnd2PI(double Angle) {
         // C# % keeps the sign of the dividend, so a negative angle stays in (-2π, 0] and is
         // lifted by 2π. For example, -π/2 becomes 3π/2.
         Angle %= TWOPI;

         if (Angle < 0) {
            Angle += TWOPI;
         }
         // A tiny negative angle can round to exactly 2π when 2π is added, and this check brings
         // it back to 0.
         if (Angle >= TWOPI) {
            Angle -= TWOPI;
         }

         return Angle;
      }
   }
}
