using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.InstantData;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FENROBEX.Server.Managers.RealTimeData
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Real time data of one component. The gateway pushes samples (UpdateParametersData); every
    /// client session polls the parameters it watches and gets the samples that arrived since its
    /// last poll, with their time stamps. A spectrum session gets the latest value of each
    /// parameter instead. The base class drops parameters that no session asked for lately.
    /// </summary>
    public class ComponentRealTimeData : BaseComponentInstantData
    {
        private Dictionary<Guid, RealTimeDataPerClient> _clients;

        public ComponentRealTimeData(SolsaVel component)
            : base(component)
        {
            _parameters = new Dictionary<MeasurementParameterBase, RegularDataParameter>();
            _parametersLock = new ReaderWriterLockSlim();
            _clients = new Dictionary<Guid, RealTimeDataPerClient>();
        }

        public SolsaVel Component
        {
            get { return _component; }
            set { _component = value; }
        }

        /// <summary>
        /// Registers the session's parameters and returns what arrived for them since its last
        /// poll. The status is the connection status while the gateway reports a failure.
        /// </summary>
        public void GetParametersRealTimeData(Guid sessionID, IEnumerable<MeasurementParameterBase> parameters, bool isSpectrumType,
                                              out MeasurementParameterAndValuesContainer parameterContainer,
                                              out List<PQZDateTime> timestampList,
                                              out PQZStatus status)
        {
            parameterContainer = new MeasurementParameterAndValuesContainer();
            timestampList = new List<PQZDateTime>();

            lock (_deleteLock)
            {
                if (_parameters == null)
                {
                    status = PQZStatus.ObjectIsNotActive;
                    return;
                }

                _parametersLock.EnterWriteLock();
                try
                {
                    RealTimeDataPerClient client;
                    if (!_clients.TryGetValue(sessionID, out client))
                    {
                        client = new RealTimeDataPerClient();
                        _clients.Add(sessionID, client);
                    }

                    long now = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                    var requestedParameters = new HashSet<MeasurementParameterBase>(parameters);
                    // A parameter the session no longer asks for is not kept for it.
                    foreach (var notRequested in client.Parameters.Keys.Where(p => !requestedParameters.Contains(p)).ToList())
                    {
                        client.Parameters.Remove(notRequested);
                    }

                    foreach (MeasurementParameterBase parameter in requestedParameters)
                    {
                        RegularDataParameter componentParameter;
                        if (!_parameters.TryGetValue(parameter, out componentParameter))
                        {
                            componentParameter = new RegularDataParameter(parameter);
                            _parameters.Add(parameter, componentParameter);
                        }
                        componentParameter.LastTimeRequested = now;

                        DataParameterBase clientParameter;
                        if (!client.Parameters.TryGetValue(parameter, out clientParameter))
                        {
                            clientParameter = isSpectrumType ? (DataParameterBase)new SpectrumDataParameter(parameter) : new RegularDataParameter(parameter);
                            client.Parameters.Add(parameter, clientParameter);
                        }
                        clientParameter.LastTimeRequested = now;

                        parameterContainer.Add(parameter, clientParameter.GetCopyValuesList(), clientParameter.Status);
                        // Samples go to the session once; the spectrum value stays the latest one.
                        clientParameter.Clear();
                    }

                    if (isSpectrumType)
                    {
                        timestampList.Add(client.SpectrumTime);
                    }
                    else if (client.NeedToUpdateTimeList)
                    {
                        timestampList.AddRange(client.Times);
                        client.Times.Clear();
                        client.NeedToUpdateTimeList = false;
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }

                status = (_connectionStatus == PQZStatus.Default) ? PQZStatus.OK : _connectionStatus;
            }
        }

        /// <summary>
        /// Adds samples pushed by the gateway to every session that watches their parameters. A
        /// watched parameter without samples in this update is padded, so each parameter of a
        /// session keeps one value per time stamp.
        /// </summary>
        public void UpdateParametersData(MeasurementParameterAndValuesContainer dataContainer, List<PQZDateTime> timeList)
        {
            lock (_deleteLock)
            {
                if (_parameters == null || dataContainer == null || timeList == null || timeList.Count == 0)
                {
                    return;
                }

                _parametersLock.EnterWriteLock();
                try
                {
                    _connectionStatus = PQZStatus.OK;

                    foreach (var componentParameter in _parameters.Values)
                    {
                        MeasurementParameterAndValues newValues;
                        if (dataContainer.TryGetValue(componentParameter.Parameter, out newValues) && newValues.MeasurementValues != null)
                        {
                            // The component keeps only the latest samples of each parameter.
                            componentParameter.Clear();
                            componentParameter.UpdateValues(newValues.MeasurementValues, newValues.MeasurementValues.Count, newValues.MeasurementValues.Count, true);
                        }
                    }

                    foreach (var client in _clients.Values)
                    {
                        client.Times.AddRange(timeList);
                        client.SpectrumTime = timeList.Last();
                        client.NeedToUpdateTimeList = true;

                        // Parameters the base class dropped (not asked for lately) are dropped for
                        // the session too.
                        foreach (var droppedParameter in client.Parameters.Keys.Where(p => !_parameters.ContainsKey(p)).ToList())
                        {
                            client.Parameters.Remove(droppedParameter);
                        }

                        foreach (var clientParameter in client.Parameters.Values)
                        {
                            MeasurementParameterAndValues newValues;
                            bool hasNewValues = dataContainer.TryGetValue(clientParameter.Parameter, out newValues) && newValues.MeasurementValues != null;
                            List<BaseValue> values = hasNewValues ? newValues.MeasurementValues : new List<BaseValue>();
                            clientParameter.UpdateValues(values, values.Count, client.Times.Count, hasNewValues);
                        }
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// The gateway reported a failure: every parameter takes its status until data arrives.
        /// </summary>
        public void SetConnectionStatus(PQZStatus status)
        {
            lock (_deleteLock)
            {
                _connectionStatus = status;
                if (_parameters == null)
                {
                    return;
                }

                _parametersLock.EnterWriteLock();
                try
                {
                    foreach (var componentParameter in _parameters.Values)
                    {
                        componentParameter.Status = status;
                    }
                    foreach (var client in _clients.Values)
                    {
                        foreach (var clientParameter in client.Parameters.Values)
                        {
                            clientParameter.Status = status;
                        }
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Ends a session. With isRemoveNotUsedParameters the parameters that no other session
        /// watches are dropped at once instead of by the base class's timer.
        /// </summary>
        public void StopRealTimeSession(Guid sessionID, bool isRemoveNotUsedParameters)
        {
            lock (_deleteLock)
            {
                if (_parameters == null)
                {
                    return;
                }

                _parametersLock.EnterWriteLock();
                try
                {
                    RealTimeDataPerClient client;
                    if (!_clients.TryGetValue(sessionID, out client))
                    {
                        return;
                    }
                    _clients.Remove(sessionID);

                    if (isRemoveNotUsedParameters)
                    {
                        foreach (var parameter in client.Parameters.Keys)
                        {
                            if (!_clients.Values.Any(c => c.Parameters.ContainsKey(parameter)))
                            {
                                _parameters.Remove(parameter);
                            }
                        }
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Keeps the watched parameters alive (their request time is renewed) while the component's
        /// gateway is being rebuilt.
        /// </summary>
        public void ActiveAgainTheRealTimeRequests()
        {
            lock (_deleteLock)
            {
                if (_parameters == null)
                {
                    return;
                }

                _parametersLock.EnterWriteLock();
                try
                {
                    long now = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                    foreach (var componentParameter in _parameters.Values)
                    {
                        componentParameter.LastTimeRequested = now;
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            lock (_deleteLock)
            {
                _clients.Clear();
            }
        }
    }
}
