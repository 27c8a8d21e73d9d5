/*
 * Keeps a per-component cache of the latest value and status for each measurement parameter that
 * clients ask about, so most reads are answered from memory instead of a call to the component. A
 * batch read registers unseen parameters, fetches those at once from the component, and stamps the
 * request time on every parameter it lists. A one-shot refresh timer then polls the component for
 * all tracked parameters, writes the results into the cache and reschedules itself. A second
 * one-shot timer drops entries that have gone unrequested and blanks data that has stopped
 * arriving. _deleteLock serializes the batch read, both timer callbacks and Dispose, and Dispose
 * sets the cache to null, which all of them check first.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.InstantData;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace FENROBEX.Server.Managers.InstantData
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public class ComponentInstantData : IDisposable
    {
        /// <summary>
        /// Set while a refresh poll is running, so a second RefreshData entry skips the poll
        /// instead of running it twice.
        /// </summary>
        private bool _isRefreshDataNow;
        /// <summary>
        /// One-shot timer: its period is Infinite, so each RefreshData run schedules the next one
        /// with Change, 5 s after a successful poll or 1 min after a failed one.
        /// </summary>
        private System.Threading.Timer _refreshDataTimer;
        /// <summary>
        /// Cache keyed by parameter. Dispose sets it to null, and the batch read and both timer
        /// callbacks check for that before using it.
        /// </summary>
        private Dictionary<MeasurementParameterBase, RegularDataParameter> _parameters;
        /// <summary>
        /// Guards the dictionary contents and the RegularDataParameter fields. Where both locks are
        /// taken, _deleteLock is always entered first.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim _parametersLock;
        private SolsaVel _component;
        /// <summary>
        /// One-shot timer for RemoveNotNeededParameters, rescheduled at the end of each run.
        /// </summary>
        private System.Threading.Timer _checkParametetersUpdateTimer;
        /// <summary>
        /// Outcome of the last fetch from the component, written by both RefreshData and
        /// HandleNewParameters. While it is not OK, RefreshData waits a minute before polling
        /// again.
        /// </summary>
        private PQZStatus _connectionStatus;
        /// <summary>
        /// Timer intervals are in milliseconds: 5000 between successful polls, and 60000 after a
        /// failed poll and between cleanup runs.
        /// </summary>
        private readonly long PERIODIC_TIME_TO_REFRESH = (long)PQZTimeSpan.FromSeconds(5).TotalMilliseconds;
        private readonly long PERIODIC_TIME_TO_TRY_TO_CONNECT = (long)PQZTimeSpan.FromMinutes(1).TotalMilliseconds;
        /// <summary>
        /// The removal ages are in TicksTelroLor units, the same units as LastTimeRequested and
        /// LastTimeArrived, which they are compared with. A parameter is dropped after one minute
        /// without a request, and its value is blanked after ten seconds without new data.
        /// </summary>
        private readonly long PERIODIC_TIME_TO_REMOVE_PARAMETER = PQZTimeSpan.FromMinutes(1).TicksTelroLor;
        private readonly long PERIODIC_TIME_TO_REMOVE_PARAMETER_DATA = PQZTimeSpan.FromSeconds(10).TicksTelroLor;
        private readonly long PERIODIC_TIME_TO_CHECK_LAST_UPDATE = (long)PQZTimeSpan.FromMinutes(1).TotalMilliseconds;
        /// <summary>
        /// Serializes the batch read, both timer callbacks and Dispose, so Dispose cannot null the
        /// cache while one of them is running.
        /// </summary>
        private object _deleteLock = new object();

        public ComponentInstantData(SolsaVel component)
        {
            try
            {
                // The first poll runs 5 s after construction. With no parameters registered yet,
                // it only reschedules itself at the 5 s interval.
                _refreshDataTimer = new System.Threading.Timer(RefreshData, null, PERIODIC_TIME_TO_REFRESH, System.Threading.Timeout.Infinite);
                _isRefreshDataNow = false;
                _parameters = new Dictionary<MeasurementParameterBase, RegularDataParameter>();
                _parametersLock = new System.Threading.ReaderWriterLockSlim();
                _component = component;
                // Cleanup first runs one minute after construction.
                _checkParametetersUpdateTimer = new System.Threading.Timer(RemoveNotNeededParameters, null, PERIODIC_TIME_TO_CHECK_LAST_UPDATE, System.Threading.Timeout.Infinite);
                _connectionStatus = PQZStatus.OK;
            }
            catch { }
        }

        /// <summary>
        /// Get instance data for the certan parameter from measured or quick
        /// </summary>
        /// <param name="parameter">The certin parameter</param>
        /// <returns></returns>
        public MeasurementParameterAndValue GetParameterInstanceData(MeasurementParameterBase parameter)
        {
            RegularDataParameter regularParameter;
            // This lookup runs without _deleteLock or a read lock. A parameter not yet tracked
            // gets a fresh RegularDataParameter that is used only for this call and is not stored
            // in _parameters.
            if (!_parameters.TryGetValue(parameter, out regularParameter))
            {
                _parametersLock.EnterWriteLock();
                try
                {
                    regularParameter = new RegularDataParameter(parameter);
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }
            }
            PQZStatus errorStatus = PQZStatus.OK;
            BaseValue val;
            // An entry with no values reports ClientOffline with a NoValue. Otherwise the first
            // stored value is returned with the entry's own status.
            if (regularParameter.Values.Count == 0)
            {
                errorStatus = PQZStatus.ClientOffline;
                val = new NoValue(regularParameter.GetType()) ;
            }
            else
            {
                val = regularParameter.Values.First();
                errorStatus = regularParameter.Status;
            }
            // Stamping the request time keeps a tracked entry from being dropped by
            // RemoveNotNeededParameters.
            regularParameter.LastTimeRequested = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            return new MeasurementParameterAndValue(parameter, val, errorStatus);
        }

        /// <summary>
        /// Returns cached values for known parameters and fetches newly seen ones straight from the
        /// component, so the result can mix cached and freshly fetched entries. An empty parameter
        /// list gives an empty container.
        /// </summary>
        public MeasurementParameterAndValueContainer GetParametersInstanceData(IEnumerable<MeasurementParameterBase> parameters)
        {
            MeasurementParameterAndValueContainer parametersInstanceData = new MeasurementParameterAndValueContainer();
            lock (_deleteLock)
            {
                // After Dispose the cache is null, and an empty container is returned.
                if (_parameters == null)
                    return parametersInstanceData;
                List<MeasurementParameterBase> newParameters = new List<MeasurementParameterBase>();
                _parametersLock.EnterWriteLock();
                try
                {
                    foreach (MeasurementParameterBase parameter in parameters)
                    {
                        RegularDataParameter regularParameter;
                        if (!_parameters.TryGetValue(parameter, out regularParameter))
                        {
                            // New parameters are added to the cache before the fetch, so later
                            // RefreshData runs include them in their poll.
                            regularParameter = new RegularDataParameter(parameter);
                            _parameters.Add(parameter, regularParameter);
                            newParameters.Add(parameter);
                        }
                        else
                        {

                            // A known entry with no stored value yet is left out of the result
                            // rather than reported as offline.
                            if (regularParameter.Values.Count > 0)
                            {
                                MeasurementParameterAndValue measurementParameterAndValue =
                                    new MeasurementParameterAndValue(parameter, regularParameter.Values.First(), regularParameter.Status);
                                parametersInstanceData.Add(measurementParameterAndValue);
                            }
                        }
                        // Every listed parameter, new or known, has its request time refreshed.
                        regularParameter.LastTimeRequested = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                    }
                    // The component call happens while both locks are held, so the timer callbacks
                    // and other batch reads wait until it returns.
                    if (newParameters.Count > 0)                    
                    {
                        MeasurementParameterAndValueContainer newParametersInstanceData = HandleNewParameters(newParameters);
                        parametersInstanceData.AddRange(newParametersInstanceData);
                    }
                }
                finally { _parametersLock.ExitWriteLock(); }
            }
            return parametersInstanceData;
        }

        /// <summary>
        /// Fetches values for parameters that were just registered. The response goes only to the
        /// caller and is not written into the cache; RefreshData fills the cache on its next poll.
        /// </summary>
        private MeasurementParameterAndValueContainer HandleNewParameters(List<MeasurementParameterBase> newParameters)
        {
            MeasurementParameterAndValueContainer newParametersInstanceData = null;
            try
            {
                newParametersInstanceData = _component.GetInstanceData(newParameters,false);
                _connectionStatus = PQZStatus.OK;
            }
            catch(NoIPDefinedException)
            {
                _connectionStatus = PQZStatus.FENROBEXServer_InternalClientFetchingDataError;
            }
            catch
            {
                _connectionStatus = PQZStatus.FENROBEXServer_InternalClientFetchingDataError;
            }
            // On any failure, each new parameter is reported with a null value and ClientOffline,
            // whichever exception was caught.
            if (_connectionStatus != PQZStatus.OK)
            {
                newParametersInstanceData = new MeasurementParameterAndValueContainer();
                foreach (MeasurementParameterBase parameter in newParameters)
                {
                    MeasurementParameterAndValue pValue = new MeasurementParameterAndValue(parameter, null, PQZStatus.ClientOffline);
                    newParametersInstanceData.Add(pValue);
                }
            }
            return newParametersInstanceData;
        }

        /// <summary>
        /// Timer callback that polls the component for every tracked parameter in a single call,
        /// writes the results into the cache and schedules its own next run.
        /// </summary>
        private void RefreshData(object state)
        {
            lock (_deleteLock)
            {
                if (_parameters == null)
                    return;
                if (!_isRefreshDataNow)
                {
                    _isRefreshDataNow = true;

                    MeasurementParameterAndValueContainer parametersInstanceData = null;
                    // The keys are copied into a list, so the component call gets a snapshot
                    // rather than the live dictionary.
                    List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>(_parameters.Keys);

                    if (_parameters.Count > 0)
                    {
                        try
                        {
                            parametersInstanceData = _component.GetInstanceData(parameters, false);
                            _connectionStatus = PQZStatus.OK;
                        }
                        catch (NoIPDefinedException)
                        {
                            _connectionStatus = PQZStatus.FENROBEXServer_InternalClientFetchingDataError;
                        }
                        catch (Exception ex)
                        {
                            // An ErrorException carries its own status, and that status is kept.
                            // Any other exception maps to the internal fetching error.
                            if (ex is FENROBEX.Data.Exceptions.ErrorException)
                            {
                                FENROBEX.Data.Exceptions.ErrorException err = ex as FENROBEX.Data.Exceptions.ErrorException;
                                _connectionStatus = err.ErrorStatus;
                            }
                            else
                            {
                                _connectionStatus = PQZStatus.FENROBEXServer_InternalClientFetchingDataError;
                            }
                        }
                        if (_connectionStatus == PQZStatus.OK && parametersInstanceData != null)
                        {
                            _parametersLock.EnterWriteLock();
                            try
                            {
                                foreach (MeasurementParameterAndValue measurementParameterAndValue in parametersInstanceData)
                                {
                                    RegularDataParameter regularParameter;
                                    // Results for parameters removed in the meantime are ignored.
                                    if (_parameters.TryGetValue(measurementParameterAndValue.MeasurementParameter, out regularParameter))
                                    {
                                        // The value list is replaced so it holds only the newest
                                        // value. A NoValue result is forced to ClientOffline,
                                        // whatever status came with it.
                                        regularParameter.Values.Clear();
                                        regularParameter.Values.Add(measurementParameterAndValue.MeasurementValue);
                                        regularParameter.Status = measurementParameterAndValue.Status;
                                        if (measurementParameterAndValue.MeasurementValue is NoValue)
                                            regularParameter.Status = PQZStatus.ClientOffline;
                                        regularParameter.LastTimeArrived = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                                    }
                                }
                            }
                            finally { _parametersLock.ExitWriteLock(); }
                        }
                    }
                    _isRefreshDataNow = false;
                    // On failure, every entry is stamped with the failure status and keeps its
                    // last value, so GetParametersInstanceData returns that stale value with the
                    // error status. The next poll waits a minute.
                    if (_connectionStatus != PQZStatus.OK)
                    {
                        _parametersLock.EnterWriteLock();
                        try
                        {
                            foreach (var kvp in _parameters)
                            {
                                kvp.Value.Status = _connectionStatus;
                            }
                        }
                        finally { _parametersLock.ExitWriteLock(); }
                        if (_refreshDataTimer != null)
                            _refreshDataTimer.Change(PERIODIC_TIME_TO_TRY_TO_CONNECT, System.Threading.Timeout.Infinite);
                    }
                    else
                        _refreshDataTimer.Change(PERIODIC_TIME_TO_REFRESH, System.Threading.Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Example: an entry last requested 61 s ago is removed. An entry requested 5 s ago whose
        /// data arrived 12 s ago stays, but its value list now holds a single NoValue.
        /// </summary>
        private void RemoveNotNeededParameters(object state)
        {
            lock (_deleteLock)
            {
                if (_parameters == null)
                    return;
                // Keys are collected first and removed in a second pass, because a Dictionary
                // cannot be modified while it is being enumerated.
                List<MeasurementParameterBase> keysToRemove = new List<MeasurementParameterBase>();
                //find parameters that hadn't being requested in last PERIODIC_TIME
                _parametersLock.EnterReadLock();
                try
                {
                    foreach (RegularDataParameter parameter in _parameters.Values)
                    {
                        if (PQZDateTime.UtcNowTelroLor.TicksTelroLor - parameter.LastTimeRequested >= PERIODIC_TIME_TO_REMOVE_PARAMETER)
                        {
                            keysToRemove.Add(parameter.Parameter);
                        }

                        // After this the list holds one NoValue, so GetParametersInstanceData
                        // still reports the entry, with its last status.
                        if (PQZDateTime.UtcNowTelroLor.TicksTelroLor - parameter.LastTimeArrived >= PERIODIC_TIME_TO_REMOVE_PARAMETER_DATA)
                        {
                            parameter.Values.Clear();
                            parameter.Values.Add(new NoValue(parameter.GetType()));
                        }
                    }
                }
                finally { _parametersLock.ExitReadLock(); }
                //remove not needed parameters
                _parametersLock.EnterWriteLock();
                try
                {
                    foreach (MeasurementParameterBase parameter in keysToRemove)
                    {
                        _parameters.Remove(parameter);
                    }
                }
                finally { _parametersLock.ExitWriteLock(); }
                // With nothing left to poll, the status is reset to OK, so the refresh timer goes
                // back to the 5 s interval.
                if (_parameters.Count == 0)
                    _connectionStatus = PQZStatus.OK;

                _checkParametetersUpdateTimer.Change(PERIODIC_TIME_TO_CHECK_LAST_UPDATE, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs under _deleteLock, so no batch read or timer callback is partway through.
        /// Afterwards the null _parameters makes any late callback or batch read return at once.
        /// </summary>
        public void Dispose()
        {
            lock (_deleteLock)
            {
                _checkParametetersUpdateTimer.Dispose();
                _parameters = null;
                _checkParametetersUpdateTimer = null;
                _refreshDataTimer.Dispose();
                _refreshDataTimer = null;
            }
        }
    }
}
