/*
 * Tracks, for one server URL, which measurement parameters each component is subscribed to.
 * Writers add, remove or replace parameter sets. Readers get copies, so they can enumerate them
 * after the lock is released. An entry for a component is removed once its set becomes empty,
 * which keeps IsEmpty meaning that nothing is subscribed.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    /// <summary>
    /// Maps each component of one server to its subscribed parameters. Access is guarded by _lock.
    /// </summary>
    public class ServerRTContainer
    {


        public ServerRTContainer(string url)
        {

            _componentParamsMap = new Dictionary<Guid, HashSet<MeasurementParameterBase>>();
            URL = url;
            this.AlreadyUpdatedComponents = new HashSet<Guid>();
        }

        public bool IsEmpty()
        {

            bool bResult = false;
            lock (_lock)
            {
                bResult = _componentParamsMap.Count == 0;
            }

            return bResult;
        }

        public HashSet<Guid> AlreadyUpdatedComponents { get; set; }
        private object _lock = new object();
        private Dictionary<Guid, HashSet<MeasurementParameterBase>> _componentParamsMap;

        public string URL { get; private set; }



        public void AddParameter(Guid component, MeasurementParameterBase param)
        {

            try
            {
                lock (_lock)
                {
                    HashSet<MeasurementParameterBase> paraSet;
                    // The set for a component is created on its first parameter.
                    if (!_componentParamsMap.TryGetValue(component, out paraSet))
                    {
                        paraSet = new HashSet<MeasurementParameterBase>();
                        _componentParamsMap[component] = paraSet;
                    }

                    if (!paraSet.Contains(param))
                    {
                        paraSet.Add(param);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void RemoveParameter(Guid component, MeasurementParameterBase param)
        {

            try
            {
                lock (_lock)
                {
                    HashSet<MeasurementParameterBase> paraSet;
                    if (_componentParamsMap.TryGetValue(component, out paraSet))
                    {

                        if (paraSet.Contains(param))
                        {
                            paraSet.Remove(param);
                        }
                        // Removing the empty entry keeps components without parameters out of
                        // GetParametersPerComponent and IsEmpty.
                        if (paraSet.Count == 0)
                        {
                            _componentParamsMap.Remove(component);
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }


        public Dictionary<Guid, IEnumerable<MeasurementParameterBase>> GetParametersPerComponent()
        {
            var returnDict = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();
            lock (_lock)
            {
                foreach (var paramArr in _componentParamsMap)
                {
                    // Each set is copied into a new list while the lock is held, so later changes
                    // do not reach the returned dictionary.
                    returnDict[paramArr.Key] = new List<MeasurementParameterBase>(paramArr.Value);
                }
            }

            return returnDict;

        }


        public IEnumerable<MeasurementParameterBase> GetParametersOfComponent(Guid component)
        {

            HashSet<MeasurementParameterBase> paramArry = null;
            lock (_lock)
            {
                if (_componentParamsMap.TryGetValue(component, out paramArry))
                {
                    return new List<MeasurementParameterBase>(paramArry);
                }
            }
            // An unknown component gives an empty list, not null.
            return new List<MeasurementParameterBase>();
        }

        public void RemoveComponent(Guid component)
        {
            try
            {


                lock (_lock)
                {
                    _componentParamsMap.Remove(component);
                }

            }
            catch (Exception)
            {
            }
        }

        public bool IsParameterExist(Guid guid, MeasurementParameterBase p)
        {
            HashSet<MeasurementParameterBase> paraSet = null;
            lock (_lock)
            {
                if (_componentParamsMap.TryGetValue(guid, out paraSet))
                {

                    return paraSet.Contains(p);
                }
            }

            return false;
        }



        /// <summary>
        /// Replaces a component's parameter set and returns what is no longer subscribed. For
        /// example, old {A,B,C} and new {B,D} return {A,C}. A null prms removes the component and
        /// returns its whole old set. A component with no previous set returns null.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> ResetParameters(Guid componentID, HashSet<MeasurementParameterBase> prms)
        {

            HashSet<MeasurementParameterBase> paraSet = null;
            IEnumerable<MeasurementParameterBase> genericUnsubscribes = null;
            lock (_lock)
            {
                _componentParamsMap.TryGetValue(componentID, out paraSet);
                if (prms == null)
                {
                    _componentParamsMap.Remove(componentID);
                }
                else
                {

                    // The caller's set is stored as is, so later changes the caller makes to it
                    // show up here.
                    _componentParamsMap[componentID] = prms;
                }
            }

            if (paraSet != null)
            {
                if (prms != null)
                {
                    // The difference is lazy and is evaluated only when the caller enumerates it.
                    genericUnsubscribes = paraSet.Except(prms);
                }
                else
                {
                    genericUnsubscribes = paraSet;
                }
            }

            return genericUnsubscribes;
        }

        /// <summary>
        /// Keeps only the components in keys, done under _lock.
        /// </summary>
        public void ResetComponents(IEnumerable<Guid> keys)
        {
            try
            {

                lock (_lock)
                {
                    // ToList takes a snapshot of the keys to delete first, because removing
                    // entries while enumerating the dictionary's keys would throw. Unlike the
                    // other removals, a failure here is logged.
                    foreach (var toDelete in _componentParamsMap.Keys.Except(keys).ToList())
                    {
                        _componentParamsMap.Remove(toDelete);
                    }
                }



            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Returns the removed set itself, or null if the component had no entry.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> DeleteAllParameters(Guid componentID)
        {
            HashSet<MeasurementParameterBase> paramSet;
            lock (_lock)
            {
                _componentParamsMap.TryGetValue(componentID, out paramSet);
                _componentParamsMap.Remove(componentID);


            }
            return paramSet;
        }
    }
}
