using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.GroupBuilder
{
    /// <summary>
    /// Collects the incoming signal cycles into class A groups of 10 cycles (50 Hz) or 12 cycles
    /// (60 Hz). Until a synchronization boundary (a multiple of the synchronization time, 10 minutes
    /// by default) is found inside a group, groups are taken as the cycles come; from the boundary
    /// on, every group starts where the previous one ended and the first group starts exactly on the
    /// boundary, the boundary cycle being cut there. A break in the cycles' continuity drops back to
    /// unsynchronized groups. Times are in PQZ ticks.
    /// </summary>
    public class CycleSelector
    {
        #region Members

        /// <summary>
        /// Two cycles are consecutive when the end of one and the start of the next are less than
        /// 25 microseconds apart (gap or overlap alike).
        /// </summary>
        private const long MAX_CYCLES_DISTANCE_IN_TICKS = 25 * PQZTimeSpan.PQZTicksPerMicrosecond;

        private readonly Queue<SignalsCycle> _cycleQueue = new Queue<SignalsCycle>();
        private readonly CycleGroup _synchronizeCycleGroup = new CycleGroup();
        private readonly CycleGroup _notSynchronizeCycleGroup = new CycleGroup();
        private readonly int _numberOfCyclesInGroup;
        private PQZTimeSpan _syncTime;

        private bool _synchronize;
        private bool _exactZeroMesured;
        private bool _isFullGroupNeeded;
        private int _cyclesInSynchronizeGroup;
        private long _startTimeDifference;
        private SignalsCycle _lastCycle;

        #endregion

        #region Constructors

        public CycleSelector(BaseFrequencyEnum frequencyNominal, PQZTimeSpan synchronizationTime)
        {
            _numberOfCyclesInGroup = IsSixtyHertz(frequencyNominal) ? 12 : 10;
            SynchronizationTime = synchronizationTime;
            _synchronizeCycleGroup.IsSynchronize = true;
        }

        #endregion

        #region Properties

        public bool IsSynchronize
        {
            get { return _synchronize; }
        }

        /// <summary>
        /// The synchronization time must divide a day and be at least one second.
        /// </summary>
        public PQZTimeSpan SynchronizationTime
        {
            get { return _syncTime; }
            private set
            {
                if (value.TotalSeconds < 1)
                {
                    throw new Exception("Sync Time Must be bigger than one second");
                }
                if ((PQZTimeSpan.PQZTicksPerDay % value.TicksTelroLor) != 0)
                {
                    throw new Exception("Sync Time Don't divide a day");
                }
                _syncTime = value;
            }
        }

        public SignalsCycle LastCycle
        {
            get { return _lastCycle; }
        }

        /// <summary>
        /// The start of the synchronized group being filled; 0 while not synchronized.
        /// </summary>
        public long SyncGroupStartTime
        {
            get { return _synchronize ? _synchronizeCycleGroup.StartTime : 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cycles are only queued here; they are grouped by GetNextFullGroup.
        /// </summary>
        public void AddCycle(SignalsCycle newCycle)
        {
            _cycleQueue.Enqueue(newCycle);
        }

        /// <summary>
        /// The next complete group, or null while the queued cycles do not complete one.
        /// </summary>
        public CycleGroup GetNextFullGroup()
        {
            _isFullGroupNeeded = true;
            return _synchronize ? GetNextSynchronizeGroup() : GetNextNotSynchronizeGroup();
        }

        /// <summary>
        /// Synchronizes on a boundary known from elsewhere: the next queued cycle starts a
        /// synchronized group, shifted by startTimeDifference ticks to the boundary.
        /// </summary>
        public void SetStartTimeDifferenceAndResetSynchronizeGroup(long startTimeDifference)
        {
            _startTimeDifference = startTimeDifference;
            _notSynchronizeCycleGroup.Clear();
            _synchronizeCycleGroup.Clear();
            _synchronizeCycleGroup.IsSynchronize = true;
            _synchronizeCycleGroup.IsStartAt10Min = true;
            _cyclesInSynchronizeGroup = 0;
            _exactZeroMesured = false;
            _synchronize = true;
        }

        private static bool IsSixtyHertz(BaseFrequencyEnum frequency)
        {
            switch (frequency)
            {
                case BaseFrequencyEnum.Base60Freq:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsFollowCycle(SignalsCycle cycle1, SignalsCycle cycle2)
        {
            return Math.Abs(cycle2.StartTime - cycle1.EndTime) < MAX_CYCLES_DISTANCE_IN_TICKS;
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// A synchronized group takes one cycle more than the group size: the cycle that crosses the
        /// next boundary sets EndTime and, unless the boundary is exactly at its start, stays queued
        /// to start the next group too.
        /// </summary>
        private CycleGroup GetNextSynchronizeGroup()
        {
            CycleGroup newGroup;

            while (_cyclesInSynchronizeGroup < (_numberOfCyclesInGroup + 1))
            {
                if (_cycleQueue.Count == 0)
                {
                    return null;
                }

                SignalsCycle cycleFromQueue = _cycleQueue.Peek();
                if ((_synchronizeCycleGroup.Count == 0) || IsFollowCycle(_lastCycle, cycleFromQueue))
                {
                    _synchronizeCycleGroup.Add(cycleFromQueue);
                    _cyclesInSynchronizeGroup++;
                    if (_synchronizeCycleGroup.Count == 1)
                    {
                        _synchronizeCycleGroup.StartTime = cycleFromQueue.StartTime + _startTimeDifference;
                        _cycleQueue.Dequeue();
                        _lastCycle = cycleFromQueue;
                    }
                    else if (_cyclesInSynchronizeGroup == (_numberOfCyclesInGroup + 1))
                    {
                        if (_exactZeroMesured)
                        {
                            _synchronizeCycleGroup.EndTime = cycleFromQueue.EndTime;
                            _cycleQueue.Dequeue();
                            _lastCycle = cycleFromQueue;
                        }
                        else
                        {
                            // The boundary falls inside this cycle: the group ends there and the
                            // cycle stays queued for the next group.
                            _synchronizeCycleGroup.EndTime = cycleFromQueue.StartTime + _startTimeDifference;
                        }
                    }
                    else
                    {
                        _cycleQueue.Dequeue();
                        _lastCycle = cycleFromQueue;
                    }
                }
                else
                {
                    // Synchronization lost: the partial group is dropped and the cycles are
                    // grouped unsynchronized again.
                    _synchronize = false;
                    _synchronizeCycleGroup.Clear();
                    _synchronizeCycleGroup.IsSynchronize = true;
                    _cyclesInSynchronizeGroup = 0;
                    return GetNextNotSynchronizeGroup();
                }
            }

            newGroup = (CycleGroup)_synchronizeCycleGroup.Clone();
            _synchronizeCycleGroup.Clear();
            _synchronizeCycleGroup.IsSynchronize = true;

            // After an exact boundary the counter starts at 1: the boundary cycle already belongs
            // to the next group. Otherwise the kept boundary cycle is counted when read again.
            _cyclesInSynchronizeGroup = _exactZeroMesured ? 1 : 0;

            int firstSynchronizeCycle = CheckSynchronizationForGroup(newGroup);
            if (firstSynchronizeCycle != -1)
            {
                InitializeSychronizeGroup(newGroup, firstSynchronizeCycle);
            }
            newGroup.IsFull = true;
            return newGroup;
        }

        #endregion

        #region NotSynchronization

        private CycleGroup GetNextNotSynchronizeGroup()
        {
            _cyclesInSynchronizeGroup = 0;
            while (_notSynchronizeCycleGroup.Count < _numberOfCyclesInGroup)
            {
                if (_cycleQueue.Count == 0)
                {
                    return null;
                }

                SignalsCycle cycleFromQueue = _cycleQueue.Dequeue();
                bool isFollow = (_notSynchronizeCycleGroup.Count == 0) || IsFollowCycle(_lastCycle, cycleFromQueue);
                _lastCycle = cycleFromQueue;
                if (isFollow)
                {
                    _notSynchronizeCycleGroup.Add(cycleFromQueue);
                }
                else
                {
                    // A cycle that breaks continuity is discarded with the partial group; it is
                    // still the last cycle the next group is checked against.
                    _notSynchronizeCycleGroup.Clear();
                    return null;
                }
            }

            _notSynchronizeCycleGroup.StartTime = _notSynchronizeCycleGroup[0].StartTime;
            _notSynchronizeCycleGroup.EndTime = _notSynchronizeCycleGroup[_notSynchronizeCycleGroup.Count - 1].EndTime;
            _notSynchronizeCycleGroup.IsFull = true;
            int firstSynchronizeCycle = CheckSynchronizationForGroup(_notSynchronizeCycleGroup);
            if (firstSynchronizeCycle != -1)
            {
                InitializeSychronizeGroup(_notSynchronizeCycleGroup, firstSynchronizeCycle);
            }
            CycleGroup newGroup = (CycleGroup)_notSynchronizeCycleGroup.Clone();
            _notSynchronizeCycleGroup.Clear();
            return newGroup;
        }

        #endregion

        #region CheckSynchronize

        /// <summary>
        /// Looks for a synchronization boundary inside the group. The unit is the largest non-zero
        /// one of the synchronization time among minutes, hours and seconds (in that order of
        /// preference, as for a 10 minutes sync time). Returns the index of the cycle the boundary
        /// falls in (the offset from its start to the boundary goes to _startTimeDifference), 0 for
        /// a group that starts exactly on a boundary while not synchronized, or -1.
        /// </summary>
        private int CheckSynchronizationForGroup(CycleGroup group)
        {
            PQZDateTime startTime = group.StartTimeDT;
            PQZDateTime endTime = group.EndTimeDT;
            int period;
            Func<PQZDateTime, int> unit;
            Func<PQZDateTime, PQZDateTime> truncate;
            bool isStartOnBoundary;

            if (_syncTime.Minutes != 0)
            {
                period = _syncTime.Minutes;
                unit = t => t.Minute;
                truncate = t => new PQZDateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0);
                isStartOnBoundary = startTime.Second == 0 && startTime.Millisecond == 0;
            }
            else if (_syncTime.Hours != 0)
            {
                period = _syncTime.Hours;
                unit = t => t.Hour;
                truncate = t => new PQZDateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0);
                isStartOnBoundary = startTime.Minute == 0 && startTime.Second == 0 && startTime.Millisecond == 0;
            }
            else if (_syncTime.Seconds != 0)
            {
                period = _syncTime.Seconds;
                unit = t => t.Second;
                truncate = t => new PQZDateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
                isStartOnBoundary = startTime.Millisecond == 0;
            }
            else
            {
                return -1;
            }

            if ((unit(startTime) != unit(endTime)) && ((unit(endTime) % period) == 0))
            {
                PQZDateTime syncDate = truncate(endTime);
                // The last cycle that crosses a unit change holds the boundary.
                int firstSynchronizeCycle = -1;
                for (int i = 0; i < group.Count; i++)
                {
                    if (unit(group[i].StartTimeDT) != unit(group[i].EndTimeDT))
                    {
                        firstSynchronizeCycle = i;
                    }
                }

                if (firstSynchronizeCycle != -1)
                {
                    _startTimeDifference = (syncDate - group[firstSynchronizeCycle].StartTimeDT).TicksTelroLor;
                    return firstSynchronizeCycle;
                }

                // No cycle crosses the change: the boundary lies between two cycles, at the start
                // of the first cycle in the boundary's unit (Count when there is none).
                int i2 = 0;
                while (i2 < group.Count && unit(group[i2].StartTimeDT) != unit(syncDate))
                {
                    i2++;
                }
                _startTimeDifference = 0;
                return i2;
            }

            if (!_synchronize && ((unit(startTime) % period) == 0) && isStartOnBoundary)
            {
                _startTimeDifference = 0;
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Seeds the synchronized group with the cycles from the boundary cycle to the end of the
        /// given group and switches to synchronized mode.
        /// </summary>
        private void InitializeSychronizeGroup(CycleGroup group, int firstSynchronizeCycle)
        {
            _synchronize = true;
            _synchronizeCycleGroup.Clear();
            _synchronizeCycleGroup.IsSynchronize = true;
            _synchronizeCycleGroup.IsStartAt10Min = true;

            // The boundary is exactly at the end of the group: the next queued cycle starts the
            // synchronized group, which then takes whole cycles (the counter starts at 1).
            if (firstSynchronizeCycle == group.Count)
            {
                _exactZeroMesured = true;
                _cyclesInSynchronizeGroup = 1;
                return;
            }

            _exactZeroMesured = false;
            for (int i = firstSynchronizeCycle; i < group.Count; i++)
            {
                _synchronizeCycleGroup.Add(group[i]);
            }

            _cyclesInSynchronizeGroup = _synchronizeCycleGroup.Count;
            _synchronizeCycleGroup.StartTime = _synchronizeCycleGroup[0].StartTime + _startTimeDifference;

            // A synchronized group ends with the boundary cycle still queued; it is in the seeded
            // group now, so it is taken off the queue.
            SignalsCycle lastOfGroup = group[group.Count - 1];
            if (_cycleQueue.Count > 0 && ReferenceEquals(_cycleQueue.Peek(), lastOfGroup))
            {
                _cycleQueue.Dequeue();
            }
            _lastCycle = lastOfGroup;
        }

        #endregion
    }
}
