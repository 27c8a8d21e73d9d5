using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Modbus.Models;
using FENROBEX.PQZBinary;

namespace FENROBEX.FastModbusGateway
{
    /// <summary>
    /// One Modbus device (an IP, or a serial port name) shared by the components the gateway opened on it.
    /// Reads go through one ModbusProxy under one lock; the last value read for each parameter is kept.
    /// The real-time process polls the requested parameters every FetchRate seconds of the component and
    /// sends each pass to the host as an instant data burst.
    /// </summary>
    public class FastModbusConnection
    {
        private readonly object _requestResponseLock = new object();
        private readonly ConcurrentDictionary<Guid, Guid> _connectionToComponent = new ConcurrentDictionary<Guid, Guid>();
        private readonly ConcurrentDictionary<Guid, ComponentInfo> _components = new ConcurrentDictionary<Guid, ComponentInfo>();
        private readonly ConcurrentDictionary<Guid, bool> _pausedComponents = new ConcurrentDictionary<Guid, bool>();
        private readonly ConcurrentDictionary<MeasurementParameterBase, FetchParameter> _lastFetched = new ConcurrentDictionary<MeasurementParameterBase, FetchParameter>();

        private ModbusProxy _proxy;
        private ModbusMapping _mapping;
        private Func<byte[], byte[]> _hostBinaryRequestDelegate;
        private bool _isHighByteFirst;
        private bool _isHighWordFirst;
        private CancellationTokenSource _realTimeTokenSource;

        public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback { get; set; }
        public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback { get; set; }
        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback { get; set; }
        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback { get; set; }

        /// <summary>
        /// The calculation bases the device's map offers.
        /// </summary>
        public HashSet<CalculationBase> OptionalCalcBase => _mapping.OptionalCalcBase;

        public void Init(IModbusConnection modbusConnection, ModbusMapping mapping, Func<byte[], byte[]> hostBinaryRequestDelegate,
            DeviceConfigurationFromHost configuration, List<MeasurementParameterBase> parameters, List<Tuple<int, int>> ranges,
            Guid connectionID, Dictionary<string, ModbusMapping> deviceMappings)
        {
            _proxy = new ModbusProxy(modbusConnection, configuration.IsDegreesForAngleParam, configuration.NumBitsFC4, configuration.NumBitsFC3);
            _mapping = mapping;
            _hostBinaryRequestDelegate = hostBinaryRequestDelegate;
            _isHighByteFirst = configuration.IsHighByteFirst;
            _isHighWordFirst = configuration.IsHighWordFirst;
            AddComponent(configuration.ComponentID, connectionID, configuration, parameters);
        }

        #region components

        public void AddComponent(Guid componentID, Guid connectionID, DeviceConfigurationFromHost configuration, List<MeasurementParameterBase> parameters)
        {
            _connectionToComponent[connectionID] = componentID;
            _components[componentID] = new ComponentInfo(configuration.TimeBetweenFetchData, parameters, configuration.ModbusMapName);
            _pausedComponents.TryRemove(componentID, out _);
        }

        public bool TryGetCompIDByConnectionID(Guid connectionID, out Guid componentID)
        {
            return _connectionToComponent.TryGetValue(connectionID, out componentID);
        }

        public void RemoveComponentByConnectionID(Guid connectionID)
        {
            if (_connectionToComponent.TryRemove(connectionID, out Guid componentID) && !_connectionToComponent.Values.Contains(componentID))
            {
                _components.TryRemove(componentID, out _);
                _pausedComponents.TryRemove(componentID, out _);
            }
        }

        /// <summary>
        /// A paused component keeps its connection but is left out of the real-time passes until it is added again.
        /// </summary>
        public void PauseComponentByConnectionID(Guid connectionID)
        {
            if (_connectionToComponent.TryGetValue(connectionID, out Guid componentID))
            {
                _pausedComponents[componentID] = true;
            }
        }

        public bool IsEmpty()
        {
            return _connectionToComponent.IsEmpty;
        }

        /// <summary>
        /// Tells the host whether the component is fetching data (an operation record the host reads as the
        /// component's fetching status).
        /// </summary>
        public void UpdateFetchingDataStatus(Guid componentID, FetchingDataStatusEnum fetchingStatus, FileFetcherStatusEnum dataFetchingStatus)
        {
            if (_hostBinaryRequestDelegate == null)
                return;
            ConfigurationParameterAndValueContainer dataContainer = new ConfigurationParameterAndValueContainer();
            dataContainer.Add(StandardConfigurationEnum.STD_FETCHING_DATA_STATUS, new FENROBEXValue<byte>((byte)fetchingStatus, FENROBEXType.UINT1));
            dataContainer.Add(StandardConfigurationEnum.DataFetchingStatus, new FENROBEXValue<byte>((byte)dataFetchingStatus, FENROBEXType.UINT1));
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(new OperationRequestRecord(componentID, OperationType.FetchingDataStatus, dataContainer));
            _hostBinaryRequestDelegate(PQZBinaryWriter.WriteMessage(request));
        }

        public void CloseConnection()
        {
            StopRealTimeProcess();
            _proxy?.Disconnect();
        }

        #endregion

        #region data and configurations

        public bool GetModbusParameterFromMapping(ref Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndPQZParams, MeasurementParameterBase param)
        {
            ModbusParameter modbusParam;
            if (!_mapping.TryGetValue(param.BuidCodeFromParameter(), out modbusParam))
                return false;
            HashSet<MeasurementParameterBase> paramsPQZ;
            if (!modbusAndPQZParams.TryGetValue(modbusParam, out paramsPQZ))
            {
                paramsPQZ = new HashSet<MeasurementParameterBase>();
                modbusAndPQZParams.Add(modbusParam, paramsPQZ);
            }
            paramsPQZ.Add(param);
            return true;
        }

        /// <summary>
        /// Reads the parameters the device's map holds (the others are left out) and keeps each value as the
        /// parameter's last fetched one.
        /// </summary>
        public Dictionary<MeasurementParameterBase, BaseValue> GetInstantData(Guid? objectID, IEnumerable<MeasurementParameterBase> parameters)
        {
            Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndPQZParams = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
            foreach (MeasurementParameterBase param in parameters)
            {
                GetModbusParameterFromMapping(ref modbusAndPQZParams, param);
            }
            Dictionary<MeasurementParameterBase, BaseValue> values;
            lock (_requestResponseLock)
            {
                values = _proxy.GetParametersValues(modbusAndPQZParams, _isHighByteFirst, _isHighWordFirst);
            }
            DateTime now = DateTime.UtcNow;
            foreach (KeyValuePair<MeasurementParameterBase, BaseValue> value in values)
            {
                _lastFetched[value.Key] = new FetchParameter(value.Value) { lastFetchedTime = now };
            }
            return values;
        }

        public ConfigurationParameterAndValueContainer GetConfigurationsValues(IEnumerable<ConfigurationParameterBase> configurations)
        {
            ConfigurationParameterAndValueContainer response = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationParameterBase conf in configurations)
            {
                ModbusParameter modbusParam;
                if (_mapping.TryGetValue(conf.ToString(), out modbusParam))
                {
                    BaseValue val;
                    lock (_requestResponseLock)
                    {
                        val = _proxy.GetConfigurationValue(modbusParam, conf.ParameterType, _isHighByteFirst, _isHighWordFirst);
                    }
                    if (val != null)
                    {
                        response.Add(conf, val);
                    }
                }
            }
            return response;
        }

        #endregion

        #region real time

        /// <summary>
        /// Starts (or restarts) polling the requested parameters for the component; each pass goes to the host
        /// through the burst callback of the component's connection, a failed pass as an error record.
        /// </summary>
        public void InitRealTimeProcess(HashSet<MeasurementParameterBase> requestedParameters, Guid componentID)
        {
            StopRealTimeProcess();
            if (requestedParameters.Count == 0)
                return;
            ComponentInfo component;
            double fetchRateInSeconds = _components.TryGetValue(componentID, out component) && component.FetchRate > 0 ? component.FetchRate : 1;
            Guid connectionID = _connectionToComponent.FirstOrDefault(c => c.Value == componentID).Key;
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            _realTimeTokenSource = tokenSource;
            Task.Run(async () =>
            {
                while (!tokenSource.IsCancellationRequested)
                {
                    if (!_pausedComponents.ContainsKey(componentID))
                    {
                        SendRealTimePass(connectionID, componentID, requestedParameters);
                    }
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(fetchRateInSeconds), tokenSource.Token);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            });
        }

        public void StopRealTimeProcess()
        {
            _realTimeTokenSource?.Cancel();
            _realTimeTokenSource = null;
        }

        private void SendRealTimePass(Guid connectionID, Guid componentID, IEnumerable<MeasurementParameterBase> parameters)
        {
            FENROBEXResponse response = new FENROBEXResponse(Guid.NewGuid());
            OperationStatus status;
            Exception error = null;
            try
            {
                long timestamp = TelroLor.PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                MeasurementParameterAndValueContainer container = new MeasurementParameterAndValueContainer();
                foreach (KeyValuePair<MeasurementParameterBase, BaseValue> value in GetInstantData(componentID, parameters))
                {
                    container.Add(value.Key, value.Value, PQZStatus.OK, null, timestamp);
                }
                response.AddRecord(new InstantDataRecord(componentID, container));
                status = new OperationStatus("", StatusCode.Success);
            }
            catch (Exception e)
            {
                response.AddRecord(new ErrorRecord(componentID, PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT));
                status = new OperationStatus(e.Message, StatusCode.Failure);
                error = e;
            }
            BinaryBurstCallback?.Invoke(connectionID, PQZBinaryWriter.WriteMessage(response, null), status, error);
        }

        #endregion
    }
}
