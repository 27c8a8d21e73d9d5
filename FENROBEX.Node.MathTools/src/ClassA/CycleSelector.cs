/*
 * Buffers incoming measurement cycles in a queue and cuts them into groups of consecutive cycles,
 * 10 per group at 50 Hz and 12 at 60 Hz. Callers push cycles with AddCycle and pull groups with
 * GetNextGroup, which may return a partial group, or with GetNextFullGroup, which returns null
 * unless a complete group is ready. Groups are built on one of two paths. The non-synchronized
 * path takes fixed runs of cycles. When a returned group is seen to cross a multiple of
 * SynchronizationTime, CheckSynchronizationForGroup and InitializeSychronizeGroup seed a second
 * group aligned to that boundary and switch to the synchronized path, which keeps groups aligned
 * until a gap between cycles sends it back. Both paths share the queue, _LastCycle and the
 * synchronization fields, so the result of each call depends on every call before it.
 */
using FENROBEX.Node.Common.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FENROBEX.Node.MathTools.ClassA
{
    public class CycleSelector
    {
        #region Members

        /// <summary>
        /// Two cycles count as consecutive when the gap, or overlap, between one's end and the next
        /// one's start is under this many units; see IsFollowCycle.
        /// </summary>
        private const long MAX_CYCLES_DISTANCE_IN_TICKS = 250;
        /// <summary>
        /// Restored on construction and on every frequency change; 10 minutes is 600 s, which
        /// divides the 86400 s day, so it passes the SynchronizationTime checks.
        /// </summary>
        readonly TimeSpan DEFAULT_SYNC_TIME = TimeSpan.FromMinutes(10);
        private CycleQueue _CycleQueue;
        private bool _Synchronize;
        private TimeSpan _SyncTime;
        private BaseFrequency _FrequencyMode;
        /// <summary>
        /// Nominal cycles per group. The synchronized path collects one slot more (N+1), so the
        /// cycle straddling the next boundary can close the group.
        /// </summary>
        private int _NumberOfCyclesInGroup;
        /// <summary>
        /// True when a boundary was found to fall exactly after a group's last cycle. Synchronized
        /// groups then end at their last cycle's EndTime, and the slot counter restarts at 1
        /// instead of 0.
        /// </summary>
        private bool _ExactZeroMesured;

        private CycleBase _LastCycle;
        /// <summary>
        /// Offset from the start of the first aligned cycle to the boundary, computed from DateTime
        /// tick differences. It is added to raw cycle start times so the aligned group reports the
        /// boundary rather than the cycle start.
        /// </summary>
        private long _StartTimeDifference;
        /// <summary>
        /// Set by the public entry point before each pass; when true, partial groups are withheld
        /// and null is returned instead.
        /// </summary>
        private bool _IsFullGroupNeeded;

        private CycleGroup _SynchronizeCycleGroup;
        private CycleGroup _NotSynchronizeCycleGroup;
        /// <summary>
        /// Slots filled toward _NumberOfCyclesInGroup + 1 on the synchronized path; reset to 0 at
        /// the start of every non-synchronized pass.
        /// </summary>
        private int _CyclesInSynchronizeGroup;

        #endregion

        #region Constructors

        public CycleSelector(BaseFrequency FrequencyMode)
        {
            this._FrequencyMode = FrequencyMode;

            // Only 50 Hz and 60 Hz set a group size here; any other value leaves it at 0.
            if (_FrequencyMode == BaseFrequency.Freq50Hz)
            {
                _NumberOfCyclesInGroup = 10;
            }
            else if (_FrequencyMode == BaseFrequency.Freq60Hz)
            {
                _NumberOfCyclesInGroup = 12;
            }
            Initilazation();
        }

        #endregion

        #region methods

        /// <summary>
        /// Replaces the queue, which drops any queued cycles, and both groups. It also clears the
        /// mode flags and slot counter and restores the 10-minute sync time, while _LastCycle and
        /// _StartTimeDifference keep their values.
        /// </summary>
        private void Initilazation()
        {
            SynchronizationTime = DEFAULT_SYNC_TIME;
            _CycleQueue = new CycleQueue();
            _SynchronizeCycleGroup = new CycleGroup();
            _NotSynchronizeCycleGroup = new CycleGroup();
            _SynchronizeCycleGroup.IsSynchronize = true;
            _Synchronize = false;
            _ExactZeroMesured = false;
            _CyclesInSynchronizeGroup = 0;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Nothing is checked here; continuity is judged only when groups are built.
        /// </summary>
        public void AddCycle(CycleBase NewCycle)
        {
            _CycleQueue.Push(NewCycle);
        }

        /// <summary>
        /// Allows partial groups. When the queue runs dry or a gap appears, whatever has been
        /// collected is returned; null comes back only when nothing is available.
        /// </summary>
        public CycleGroup GetNextGroup()
        {
            _IsFullGroupNeeded = false;
            if (_Synchronize)
            {
                return GetNextSynchronizeGroup();
            }
            else
            {
                return GetNextNotSynchronizeGroup();
            }
        }

        /// <summary>
        /// Same dispatch, but returns null instead of a partial group, so the caller can push more
        /// cycles and try again.
        /// </summary>
        public CycleGroup GetNextFullGroup()
        {
            _IsFullGroupNeeded = true;
            if (_Synchronize)
            {
                return GetNextSynchronizeGroup();
            }
            else
            {
                return GetNextNotSynchronizeGroup();
            }
        }
        #endregion


        #region Properties
        public bool Synchronize
        {
            get { return _Synchronize; }
            set
            {
                _Synchronize = value;
            }
        }
        public BaseFrequency FrequencyMode
        {
            get
            {
                return _FrequencyMode;
            }
            set
            {
                // Setting the same frequency again does nothing. A real change maps 50 Hz to 10
                // and every other value to 12, then rebuilds all state.
                if (_FrequencyMode != value)
                {
                    _FrequencyMode = value;
                    if (_FrequencyMode == BaseFrequency.Freq50Hz)
                    {
                        _NumberOfCyclesInGroup = 10;
                    }
                    else
                    {
                        _NumberOfCyclesInGroup = 12;
                    }
                    // refresh to the new state
                    Initilazation();
                }
            }
        }

        public CycleQueue Queue
        {
            get { return _CycleQueue; }
        }


        public TimeSpan SynchronizationTime
        {
            get { return _SyncTime; }
            set
            {
                _SyncTime = value;
                double secondsInday = TimeSpan.FromDays(1).TotalSeconds;
                // Example: 10 minutes is 600 s, and 86400 % 600 = 0, so it is accepted. 7 minutes
                // is 420 s, and 86400 % 420 = 300, so it is rejected. A zero span makes the modulo
                // NaN, which is not 0, so the first check rejects it; 0.5 s divides the day but
                // fails the second check.
                if ((secondsInday % _SyncTime.TotalSeconds) != 0)
                {
                    throw new Exception("Sync Time Don't divide a day");
                }
                else if (_SyncTime.TotalSeconds < 1)
                {
                    throw new Exception("Sync Time Must be bigger than one second");
                }
            }
        }

        /// <summary>
        /// Predecessor against which IsFollowCycle tests the next queued cycle; both group paths
        /// update it as they pop cycles.
        /// </summary>
        public CycleBase LastCycle
        {
            get { return _LastCycle; }
            set { _LastCycle = value; }
        }
        #endregion

        #region Synchronization

        /// <summary>
        /// Clears only the group's contents; the slot counter, _Synchronize and _ExactZeroMesured
        /// keep their values.
        /// </summary>
        public void ResetSynchronizeGroup()
        {
            _SynchronizeCycleGroup.Clear();
            _SynchronizeCycleGroup.IsSynchronize = true;
        }


        /// <summary>
        /// Fills the aligned group slot by slot until _CyclesInSynchronizeGroup reaches N+1. The
        /// first cycle sets the start, shifted by _StartTimeDifference, and the last slot closes
        /// the group. A gap drops back to non-synchronized mode, and an empty queue yields a
        /// partial group or null.
        /// </summary>
        private CycleGroup GetNextSynchronizeGroup()
        {
            CycleBase _CycleFromQueue = null;
            CycleGroup NewGroup = null;

            while (_CyclesInSynchronizeGroup < (_NumberOfCyclesInGroup + 1))
            {
                if (!_CycleQueue.IsEmpty)
                {
                    _CycleFromQueue = _CycleQueue.Top();
                    // The first cycle of an empty group is taken without a continuity check.
                    if ((_SynchronizeCycleGroup.Count == 0) || (IsFollowCycle(_LastCycle, _CycleFromQueue)))
                    {
                        _SynchronizeCycleGroup.Add(_CycleFromQueue);
                        _CyclesInSynchronizeGroup++;
                        if (_SynchronizeCycleGroup.Count == 1)
                        {
                            // Moves the reported start forward by the offset measured to the
                            // boundary, so the group starts on the boundary itself.
                            _SynchronizeCycleGroup.StartTime = _CycleFromQueue.StartTime + _StartTimeDifference;
                            _CycleQueue.Pop();
                            _LastCycle = _CycleFromQueue;
                        }
                        else if (_CyclesInSynchronizeGroup == (_NumberOfCyclesInGroup + 1))
                        {
                            // With an exact boundary, the closing cycle belongs wholly to this
                            // group, so it is popped and its end is used.
                            if (_ExactZeroMesured)
                            {
                                _SynchronizeCycleGroup.EndTime = _CycleFromQueue.EndTime;
                                _CycleQueue.Pop();
                                _LastCycle = _CycleFromQueue;
                            }
                            else
                            {
                                // Otherwise the closing cycle straddles the boundary. It is not
                                // popped and _LastCycle is not moved, so it is read again as the
                                // first cycle of the next group. The end is pulled back from its
                                // EndTime by Duration minus the offset.
                                long Duration = _CycleFromQueue.Duration - _StartTimeDifference;
                                _SynchronizeCycleGroup.EndTime = _CycleFromQueue.EndTime - Duration;
                            }
                        }
                        else
                        {
                            _CycleQueue.Pop();
                            _LastCycle = _CycleFromQueue;
                        }
                    }
                    else
                    {
                        //Synchronization fail! return to not Synchronization Mode
                        _Synchronize = false;
                        // With nothing collected yet, the same call continues on the
                        // non-synchronized path, where the non-consecutive cycle, still queued,
                        // starts the group.
                        if (_SynchronizeCycleGroup.Count == 0)
                        {
                            return GetNextNotSynchronizeGroup();
                        }
                        // A gap with cycles collected closes the group at the last collected
                        // cycle; the cycle that failed the check stays in the queue.
                        _SynchronizeCycleGroup.EndTime = _SynchronizeCycleGroup[_SynchronizeCycleGroup.Count - 1].EndTime;

                        NewGroup = (CycleGroup)_SynchronizeCycleGroup.Clone();
                        _SynchronizeCycleGroup.Clear();
                        _SynchronizeCycleGroup.IsSynchronize = true;
                        // The group is cleared before this check, so in full-group mode the
                        // collected cycles are dropped.
                        if (_IsFullGroupNeeded)
                        {
                            return null;
                        }
                        return NewGroup;
                    }
                }
                else //Queue is empty
                {
                    // The clone is returned, but the group is not cleared, so the next call keeps
                    // filling the same group.
                    if ((_SynchronizeCycleGroup.Count > 0) && (!_IsFullGroupNeeded))
                    {
                        _SynchronizeCycleGroup.EndTime = _SynchronizeCycleGroup[_SynchronizeCycleGroup.Count - 1].EndTime;

                        NewGroup = (CycleGroup)_SynchronizeCycleGroup.Clone();
                        _SynchronizeCycleGroup.IsSynchronize = true;
                        return NewGroup;
                    }
                    return null;
                }
            }
            NewGroup = (CycleGroup)_SynchronizeCycleGroup.Clone();
            _SynchronizeCycleGroup.Clear();
            _SynchronizeCycleGroup.IsSynchronize = true;

            // After an exact boundary, the counter starts at 1, so the next group takes N cycles.
            // Otherwise it starts at 0 and takes N+1, the last of which is shared with the group
            // after it.
            if (!_ExactZeroMesured)
            {
                _CyclesInSynchronizeGroup = 0;
            }
            else
            {
                _CyclesInSynchronizeGroup = 1;
            }

            // The finished group can itself contain a boundary; if so, the aligned group is seeded
            // again from it.
            int firstSynchronizeCycle = CheckSynchronizationForGroup(NewGroup);
            if (firstSynchronizeCycle != -1)
            {
                InitializeSychronizeGroup(NewGroup, firstSynchronizeCycle);
            }
            NewGroup.IsFull = true;
            return NewGroup;
        }

        #endregion

        #region NotSynchronization


        /// <summary>
        /// Collects up to N consecutive cycles. A gap discards the cycle that broke the run, and
        /// the partial group is either returned or, in full-group mode, dropped. Each returned
        /// group is checked for a boundary, which can switch the selector to the synchronized path
        /// for the next call.
        /// </summary>
        private CycleGroup GetNextNotSynchronizeGroup()
        {
            CycleBase _CycleFromQueue = null;
            CycleGroup NewGroup = null;
            _CyclesInSynchronizeGroup = 0;
            while (_NotSynchronizeCycleGroup.Count < _NumberOfCyclesInGroup)
            {
                if (!_CycleQueue.IsEmpty)
                {
                    _CycleFromQueue = _CycleQueue.Top();
                    if ((_NotSynchronizeCycleGroup.Count == 0) || (IsFollowCycle(_LastCycle, _CycleFromQueue)))
                    {
                        _NotSynchronizeCycleGroup.Add(_CycleFromQueue);
                        _CycleQueue.Pop();
                        _LastCycle = _CycleFromQueue;
                    }
                    else
                    {
                        //Discard the last Cycle...
                        _CycleQueue.Pop();
                        // The discarded cycle still becomes _LastCycle, so the next queued cycle
                        // is judged against it.
                        _LastCycle = _CycleFromQueue;
                        if ((_NotSynchronizeCycleGroup.Count > 0) && (!_IsFullGroupNeeded))
                        {
                            _NotSynchronizeCycleGroup.StartTime = _NotSynchronizeCycleGroup[0].StartTime;
                            _NotSynchronizeCycleGroup.EndTime = _NotSynchronizeCycleGroup[_NotSynchronizeCycleGroup.Count - 1].EndTime;

                            // Cycles from the boundary index onward are copied into the aligned
                            // group, so they appear both in the returned group and in the next
                            // synchronized group.
                            int firstSynchronizeCycle = CheckSynchronizationForGroup(_NotSynchronizeCycleGroup);
                            if (firstSynchronizeCycle != -1)
                            {
                                InitializeSychronizeGroup(_NotSynchronizeCycleGroup, firstSynchronizeCycle);
                            }
                            NewGroup = (CycleGroup)_NotSynchronizeCycleGroup.Clone();
                            _NotSynchronizeCycleGroup.Clear();
                            return NewGroup;
                        }
                        // In full-group mode, the collected cycles are thrown away along with the
                        // gap cycle.
                        _NotSynchronizeCycleGroup.Clear();
                        return null;
                    }
                }
                else
                {
                    if ((_NotSynchronizeCycleGroup.Count > 0) && (!_IsFullGroupNeeded))
                    {
                        _NotSynchronizeCycleGroup.StartTime = _NotSynchronizeCycleGroup[0].StartTime;
                        _NotSynchronizeCycleGroup.EndTime = _NotSynchronizeCycleGroup[_NotSynchronizeCycleGroup.Count - 1].EndTime;

                        // The returned index is not used here, although the call can still update
                        // _StartTimeDifference. Unless _Synchronize is already set, the collected
                        // cycles stay in place, so a later call can extend them to a full group;
                        // the returned clone is a snapshot.
                        CheckSynchronizationForGroup(_NotSynchronizeCycleGroup);
                        NewGroup = (CycleGroup)_NotSynchronizeCycleGroup.Clone();
                        if (_Synchronize)
                        {
                            _NotSynchronizeCycleGroup.Clear();
                        }
                        //NewGroup.Count will certainly be smaller then (_NumberOfCyclesInGroup+1)
                        return NewGroup;
                    }
                    return null;
                }
            }

            _NotSynchronizeCycleGroup.StartTime = _NotSynchronizeCycleGroup[0].StartTime;
            _NotSynchronizeCycleGroup.EndTime = _NotSynchronizeCycleGroup[_NotSynchronizeCycleGroup.Count - 1].EndTime;
            // Only this path marks a non-synchronized group as full; partial groups keep the
            // flag's existing value.
            _NotSynchronizeCycleGroup.IsFull = true;
            int firstSynchronizeCycle1 = CheckSynchronizationForGroup(_NotSynchronizeCycleGroup);
            if (firstSynchronizeCycle1 != -1)
            {
                InitializeSychronizeGroup(_NotSynchronizeCycleGroup, firstSynchronizeCycle1);
            }
            NewGroup = (CycleGroup)_NotSynchronizeCycleGroup.Clone();
            _NotSynchronizeCycleGroup.Clear();
            return NewGroup;
        }



        #endregion

        #region IsFollowCycle


        /// <summary>
        /// Example: previous EndTime 1000 and next StartTime 1100 give 100, so the cycles are
        /// consecutive. A start of 1300 gives 300, so they are not. A start of 900, an overlap,
        /// gives 100 after the sign flip and counts as consecutive.
        /// </summary>
        private bool IsFollowCycle(CycleBase Cycle1, CycleBase Cycle2)
        {
            long difference = (Cycle2.StartTime - Cycle1.EndTime);
            if (difference < 0)
            {
                difference *= -1;
            }

            bool res = difference < MAX_CYCLES_DISTANCE_IN_TICKS;
            return res;
        }


        #endregion

        #region CheckSynchronize

        /// <summary>
        /// Returns the index of the cycle at which a SynchronizationTime boundary falls inside the
        /// group, or -1, and sets _StartTimeDifference as a side effect. The first non-zero
        /// TimeSpan component is used, checked in the order minutes, hours, seconds. These are
        /// components, not totals, so 1 hour takes the hour branch, and 90 minutes takes the minute
        /// branch with 30.
        /// </summary>
        private int CheckSynchronizationForGroup(CycleGroup Group)
        {
            int FirstSynchronizeCycle = -1;

            if (this._SyncTime.Minutes != 0)
            {
                DateTime startTime = Group.StartTimeDT;
                DateTime endTime = Group.EndTimeDT;
                // Example with 10 minutes: a group from 12:09:59.9 to 12:10:00.1 has minutes 9 and
                // 10, and 10 % 10 = 0, so the boundary is 12:10:00.
                if ((startTime.Minute != endTime.Minute) && ((endTime.Minute % _SyncTime.Minutes) == 0))
                {
                    DateTime syncDate = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, 0);
                    // The loop does not stop at a match, so the last cycle whose own start and end
                    // minutes differ is the one picked.
                    for (int i = 0; i < Group.Count; i++)
                    {
                        CycleBase cycle = ((CycleGroup)Group).CycleList[i];
                        if (cycle.StartTimeDT.Minute != cycle.EndTimeDT.Minute)
                        {
                            FirstSynchronizeCycle = i;
                        }
                    }
                    if (FirstSynchronizeCycle != -1)
                    {
                        if (FirstSynchronizeCycle < Group.Count)
                        {
                            // DateTime ticks are 100 ns, so a cycle starting at 12:09:59.990 gives
                            // an offset of 10 ms, or 100000 ticks.
                            _StartTimeDifference = (syncDate - Group[FirstSynchronizeCycle].StartTimeDT).Ticks;
                        }
                        else
                        { _StartTimeDifference = 0; }

                        return FirstSynchronizeCycle;
                    }
                    // When no single cycle straddles the minute, the scan moves to the first cycle
                    // starting in the boundary minute and returns its position with no offset.
                    // InitializeSychronizeGroup treats a position equal to Count as a boundary
                    // exactly at the group's end.
                    int i2 = 0;
                    for (; ((Group.CycleList[i2].StartTimeDT.Minute != syncDate.Minute) && (i2 < Group.CycleList.Count)); i2++) ;
                    {
                        FirstSynchronizeCycle = i2;
                        _StartTimeDifference = 0;
                        return FirstSynchronizeCycle;
                    }
                }
                else
                {
                    // No crossing inside the group: outside synchronized mode, a group starting
                    // exactly on a boundary, such as 12:20:00.000 with 10 minutes, is aligned from
                    // its first cycle.
                    if ((_Synchronize == false) && ((startTime.Minute % _SyncTime.Minutes) == 0) && (startTime.Second == 0) && (startTime.Millisecond == 0))
                    {
                        FirstSynchronizeCycle = 0;
                        _StartTimeDifference = 0;
                    }
                }
            }
            else if (this._SyncTime.Hours != 0)
            {
                DateTime startTime = Group.StartTimeDT;
                DateTime endTime = Group.EndTimeDT;
                // Same scheme on the hour component, with the boundary truncated to the full hour.
                if ((startTime.Hour != endTime.Hour) && ((endTime.Hour % _SyncTime.Hours) == 0))
                {
                    DateTime syncDate = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, 0, 0);
                    for (int i = 0; i < Group.Count; i++)
                    {
                        CycleBase cycle = ((CycleGroup)Group).CycleList[i];
                        if (cycle.StartTimeDT.Hour != cycle.EndTimeDT.Hour)
                        {
                            FirstSynchronizeCycle = i;
                        }
                    }
                    if (FirstSynchronizeCycle != -1)
                    {
                        if (FirstSynchronizeCycle < Group.Count)
                        {
                            _StartTimeDifference = (syncDate - Group[FirstSynchronizeCycle].StartTimeDT).Ticks;
                        }
                        else
                        { _StartTimeDifference = 0; }
                        return FirstSynchronizeCycle;
                    }
                    int i2 = 0;
                    for (; ((Group.CycleList[i2].StartTimeDT.Minute != syncDate.Minute) && (i2 < Group.CycleList.Count)); i2++) ;
                    {
                        FirstSynchronizeCycle = i2;
                        _StartTimeDifference = 0;
                        return FirstSynchronizeCycle;
                    }
                }
                else
                {
                    if ((_Synchronize == false) && ((startTime.Hour % _SyncTime.Hours) == 0) && (startTime.Minute == 0) && (startTime.Second == 0) && (startTime.Millisecond == 0))
                    {
                        FirstSynchronizeCycle = 0;
                        _StartTimeDifference = 0;
                    }
                }
            }
            else
                if (this._SyncTime.Seconds != 0) //Test Mode
                {
                    DateTime startTime = Group.StartTimeDT;
                    DateTime endTime = Group.EndTimeDT;
                    if ((startTime.Second != endTime.Second) && ((endTime.Second % _SyncTime.Seconds) == 0))
                    {
                        DateTime syncDate = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, endTime.Second);
                        for (int i = 0; i < Group.Count; i++)
                        {
                            CycleBase cycle = ((CycleGroup)Group).CycleList[i];
                            if (cycle.StartTimeDT.Second != cycle.EndTimeDT.Second)
                            {
                                FirstSynchronizeCycle = i;
                            }
                        }
                        if (FirstSynchronizeCycle != -1)
                        {
                            if (FirstSynchronizeCycle < Group.Count)
                            {
                                _StartTimeDifference = (syncDate - Group[FirstSynchronizeCycle].StartTimeDT).Ticks;
                            }
                            else
                            { _StartTimeDifference = 0; }
                            return FirstSynchronizeCycle;
                        }
                        int i2 = 0;
                        for (; ((Group.CycleList[i2].StartTimeDT.Minute != syncDate.Minute) && (i2 < Group.CycleList.Count)); i2++) ;
                        {
                            FirstSynchronizeCycle = i2;
                            _StartTimeDifference = 0;
                            return FirstSynchronizeCycle;
                        }
                    }
                    else
                    {
                        if ((_Synchronize == false) && ((startTime.Second % _SyncTime.Seconds) == 0) && (startTime.Millisecond == 0))
                        {
                            FirstSynchronizeCycle = 0;
                            _StartTimeDifference = 0;
                        }
                    }
                }

            // -1 means no alignment was found, and callers then leave the mode unchanged.
            return FirstSynchronizeCycle;
        }

        private void InitializeSychronizeGroup(CycleGroup Group, int FirstSynchronizeCycle)
        {
            // Boundary exactly at the group's end: nothing is copied, and the next aligned group
            // starts empty with the counter at 1.
            if (FirstSynchronizeCycle == Group.Count)
            {
                _ExactZeroMesured = true;
                _Synchronize = true;
                _CyclesInSynchronizeGroup = 1;
                _SynchronizeCycleGroup.IsStartAt10Min = true;
                return;
            }

            _ExactZeroMesured = false;

            for (int i = FirstSynchronizeCycle; i < Group.Count; i++)
            {
                _SynchronizeCycleGroup.Add(Group[i]);
            }

            _CyclesInSynchronizeGroup = _SynchronizeCycleGroup.Count;
            _SynchronizeCycleGroup.StartTime = _SynchronizeCycleGroup[0].StartTime + _StartTimeDifference;
            _SynchronizeCycleGroup.IsSynchronize = true;
            _SynchronizeCycleGroup.IsStartAt10Min = true;
            _Synchronize = true;
            // A queued cycle with the same start as the group's last cycle is popped into
            // _LastCycle, so the synchronized path does not collect it a second time.
            if ((!_CycleQueue.IsEmpty) && (FirstSynchronizeCycle != 0) && (_CycleQueue.Top().StartTime == Group[Group.Count - 1].StartTime))
            {
                _LastCycle = _CycleQueue.Top();
                _CycleQueue.Pop();
            }
            if (FirstSynchronizeCycle == 0)
            {
                // When aligning from the first cycle, the end is set to the last copied cycle's
                // start plus the offset.
                _SynchronizeCycleGroup.EndTime = _SynchronizeCycleGroup[_SynchronizeCycleGroup.Count - 1].StartTime + _StartTimeDifference;
            }
        }

        #endregion
        public long StartTimeDifference
        {
            get
            {
                return _StartTimeDifference;
            }
            set
            {
                _StartTimeDifference = value;
            }
        }
        /// <summary>
        /// Returns 0 outside synchronized mode.
        /// </summary>
        public long SyncGroupStartTime
        {
            get
            {
                if (this._Synchronize)
                {
                    return _SynchronizeCycleGroup.StartTime;
                }
                return 0;
            }
        }
    }
}
