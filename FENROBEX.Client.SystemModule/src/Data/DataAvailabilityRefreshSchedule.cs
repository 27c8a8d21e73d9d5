/*
 * Limits how often component availability data is refreshed. Each tracked component waits in an
 * active map until its interval passes or it is marked as forced, and at most three refreshes are
 * granted until Reset sets the counter back to zero. A granted component moves to a waiting map
 * with a new timestamp. Once the active map is empty, the waiting map takes its place, so every
 * component is refreshed once before any is refreshed again. UpdateScheduledComponents matches
 * both maps to the current component list, and RestartRequired forces all tracked components on
 * the next check. A separate cache stores one double per component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.SystemModule.Data
{
    public class DataAvailabilityRefreshSchedule
    {
        private const int MAX_COUNT = 3; //only 3 times are alloved
        /// <summary>
        /// Active map from a component to the time it entered the map and a forced flag; a refresh
        /// can only be granted to components in this map.
        /// </summary>
        private Dictionary<Guid, Tuple<DateTime, bool>> _scheduleMap = new Dictionary<Guid, Tuple<DateTime, bool>>();
        private Dictionary<Guid, double> _scheduleCache = new Dictionary<Guid, double>();
        /// <summary>
        /// Holds components already refreshed in this round, with the time of the grant and an
        /// unforced flag, until the two maps swap.
        /// </summary>
        private Dictionary<Guid, Tuple<DateTime, bool>> _scheduleWaitMap = new Dictionary<Guid, Tuple<DateTime, bool>>();
        
        
        /// <summary>
        /// Counts refreshes granted since the last Reset; grants stop once it reaches MAX_COUNT.
        /// </summary>
        public int Count { get; set; }
        public bool RestartRequired { get; internal set; }
        public bool ShouldBeRefreshed(Guid comp)
        {
            Tuple<DateTime, bool> scheduledDate;
            var currentTime = DateTime.Now;
            //read the refresh time from setting 
            double refreshMinuts = 1;
            refreshMinuts = FENROBEXClientWorkspace.Instance.GetAvailabilityRefreshTime();

            if (RestartRequired)
            {
                try
                {
                    // Looping over snapshots lets each loop overwrite entries of the dictionary it
                    // walks.
                    foreach (var item in _scheduleWaitMap.ToList())
                    {
                        _scheduleWaitMap[item.Key] = new Tuple<DateTime, bool>(item.Value.Item1, true);
                    }
                    foreach (var item in _scheduleMap.ToList())
                    {
                        _scheduleMap[item.Key] = new Tuple<DateTime, bool>(item.Value.Item1, true);
                    }
                }
                catch (Exception exc)
                {
                    UILoggerUtils.LogException(exc);
                }
                finally
                {
                    // Cleared in finally, so a failure while marking entries does not force them
                    // again on every later call.
                    RestartRequired = false;
                }
            }

            if (_scheduleMap.TryGetValue(comp, out scheduledDate))
            {
                // With a one-minute interval, an unforced entry that is 30 seconds old gets false
                // and one that is 61 seconds old gets true, as long as Count is below three.
                if (((currentTime - scheduledDate.Item1).TotalMinutes >= refreshMinuts) || scheduledDate.Item2)
                {
                    if (Count < MAX_COUNT)
                    {
                        _scheduleMap.Remove(comp);
                        _scheduleWaitMap[comp] = new Tuple<DateTime, bool>(currentTime, false);
                        Count++;
                        if (_scheduleMap.Count == 0)
                        {
                            _scheduleMap = _scheduleWaitMap;
                            _scheduleWaitMap = new Dictionary<Guid, Tuple<DateTime, bool>>();
                        }
                        return true;
                    }

                    return false;
                }
                return false;
            }
            return false;
        }

        public void Reset()
        {
            Count = 0;
        }
        public void UpdateScheduledComponents(IEnumerable<Guid> comps)
        {
            // Except returns distinct items, so duplicate Guids in comps collapse into one. Only
            // components in neither map are added, and they go in forced, so they are due at once.
            List<Guid> remainingComps = comps.ToList().Except(_scheduleMap.Keys).ToList().Except(_scheduleWaitMap.Keys).ToList();
            RemoveUnusedComps(comps, _scheduleMap);
            RemoveUnusedComps(comps, _scheduleWaitMap);
            //now get time
            var time = DateTime.Now;
            foreach (var component in remainingComps)
            {
                _scheduleMap[component] = new Tuple<DateTime, bool>(time,true );  
            }
        }

        private void RemoveUnusedComps(IEnumerable<Guid> newComps, Dictionary<Guid, Tuple<DateTime,bool>> oldComps)
        {
            var validComps = new HashSet<Guid>(oldComps.Keys);
            foreach (var comp in newComps)
            {
                validComps.Remove(comp);
            }
            foreach (var invalidComp in validComps)
            {
                oldComps.Remove(invalidComp);
            }
        }

        public void Clear()
        {
            _scheduleMap.Clear();
            _scheduleWaitMap.Clear();
        }

        public DataAvailabilityRefreshSchedule()
        {
        }

        internal void UpdateCache(Guid componentID, double val)
        {
            _scheduleCache[componentID] = val;
        }

        internal double GetValueFromCache(Guid key)
        {
            // A missing key gives NaN instead of zero, so callers can tell that no value has been
            // cached.
            double value = double.NaN;
            if (!_scheduleCache.TryGetValue(key, out value))
            {
                value = double.NaN;
            }
            return value;
        }
    }
}
