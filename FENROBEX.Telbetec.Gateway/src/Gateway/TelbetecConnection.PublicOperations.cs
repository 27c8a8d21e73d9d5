/*
 * Implements the public device operations of the connection to a G3 unit over a serial port:
 * writing and reading configurations, reading measurements, fetching events, managing components,
 * scanning a port and starting real-time polling. Most public calls first check _isConnectionLost.
 * They then run one device exchange inside the policy from GetTimeoutPolicyAsync, block on it with
 * Wait, and clear the flag once the exchange returns. Each configuration write goes through
 * SetOneConfiguration: build a request by value type, send it, check the CRC, then read the value
 * back to confirm it. Component bookkeeping shares per-serial dictionaries under
 * _eventsComponentsLock, and port access is serialized on LockerRequestResponse.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Telbetec.Gateway.Models;
using FENROBEX.Telbetec.Geteway.Configurations;
using FENROBEX.Telbetec.Geteway.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TelroLor;
using FENROBEX.Data.Configurations;
using System.Collections.Concurrent;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using System.Data;
using System.Threading.Tasks.Dataflow;
using Polly;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using Polly.Registry;
using FENROBEX.Data.Common.Extensions;
using FENROBEX.Data.Measurements.StandardParameter;
using Volatile = System.Threading.Volatile;
using FENROBEX.Data.Measurements.Utils;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        #region Public Methods

        /// <summary>
        /// Write to the device all the configuration values in the configuraitons object.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box code</param>
        /// <param name="configurations">The configurations and values.</param>
        /// <param name="compID">The Id of the updated component.</param>
        /// <param name="status">The operation status.</param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer SetConfigurationsValues(TelbetecBox boxCodeAndSerialProduct, ConfigurationParameterAndValueContainer configurations, Guid compID, out PQZStatus status)
        {
            // A lost connection ends the call at once with a null container and a failure status.
            // Nothing is sent to the device. GetParametersValues and GetRequestedEvents use the
            // same status value for this case.
            if (_isConnectionLost)
            {
                status = PQZStatus.FAILED_SET_CONFIGURATION_VALUES_CONNECTION_TO_THE_BOX_IS_LOST;
                return null;
            }

            // Collects what SetOneConfiguration records for each entry. Successful writes go in as
            // given, and rejected ones go in with a failure status. Configurations with no device
            // mapping never appear here.
            var configuraitonsValues = new ConfigurationParameterAndValueContainer();

            // Must run before the loop. It edits the caller's container in place, replacing the
            // combined operation-mode entry with the two entries the device actually has, so those
            // two are what the loop writes.
            CheckForControlOperationModeSet(configurations);

            foreach (var configAndVal in configurations.GetAllConfigurationsParameterAndValues())
            {
                // Each configuration gets its own policy execution, and Wait blocks until that
                // write has finished. The delegate never awaits, so the write runs synchronously.
                // An exception from SetOneConfiguration, such as a CRC failure or an unsupported
                // type, surfaces from Wait and stops the loop, and configurations written before
                // it stay written.
                this.GetTimeoutPolicyAsync()
                    .ExecuteAsync(async () =>
                    {
                        this.SetOneConfiguration(boxCodeAndSerialProduct, configAndVal, compID, configuraitonsValues);
                        // Reached only when SetOneConfiguration returns without throwing.
                        this._isConnectionLost = false;

                    }).Wait();
            }

            // Reports no error even when individual entries were recorded with a failure status.
            // Per-configuration outcomes travel in the returned container, not in this status.
            status = PQZStatus.FENROBEX_NO_ERROR;
            return configuraitonsValues;
        }
        /// <summary>
        /// Expands G3_CONTROL_OPERATION_MODE_SET into a G3_CompensationMode value and a
        /// G3_VOLTAGE_CONTROL_ENABLE value, as (compensation, enable): 0→(0,0), 1→(1,0), 2→(2,1),
        /// 3→(0,1), 4→(1,1). For example, mode 2 becomes compensation mode 2 with voltage control
        /// enabled. A container without the combined entry is left untouched.
        /// </summary>
        private static void CheckForControlOperationModeSet(ConfigurationParameterAndValueContainer configurations)
        {
            var g3_control_operation = new CustomConfiguration("G3_CONTROL_OPERATION_MODE_SET",
                FENROBEXType.UINT2);
            if (configurations.Contains(g3_control_operation))
            {
                FENROBEXValue<ushort> control_operation_mode_set = null;
                ConfigurationParameterAndValue currentValue;
                // The Boolean result is not checked; the Contains test just above is what
                // guarantees currentValue is filled.
                configurations.TryGetConfigurationParameterandValue(g3_control_operation, out currentValue);
                FENROBEXValue<ushort> compensation_mode = null;
                FENROBEXValue<ushort> voltage_control_enable = null;
                // The combined entry is removed before its value is inspected. A value that is not
                // a FENROBEXValue<ushort>, or is outside 0–4, is therefore dropped without any
                // replacement being added.
                configurations.Remove(g3_control_operation);


                control_operation_mode_set = currentValue.ConfigurationValue as FENROBEXValue<ushort>;
                if (control_operation_mode_set != null)
                {
                    switch (control_operation_mode_set.Value)
                    {
                        case 0:
                            compensation_mode = new FENROBEXValue<ushort>(0, FENROBEXType.UINT2);
                            voltage_control_enable = new FENROBEXValue<ushort>(0, FENROBEXType.UINT2);
                            break;
                        case 1:
                            compensation_mode = new FENROBEXValue<ushort>(1, FENROBEXType.UINT2);
                            voltage_control_enable = new FENROBEXValue<ushort>(0, FENROBEXType.UINT2);
                            break;
                        case 2:
                            compensation_mode = new FENROBEXValue<ushort>(2, FENROBEXType.UINT2);
                            voltage_control_enable = new FENROBEXValue<ushort>(1, FENROBEXType.UINT2);
                            break;
                        case 3:
                            compensation_mode = new FENROBEXValue<ushort>(0, FENROBEXType.UINT2);
                            voltage_control_enable = new FENROBEXValue<ushort>(1, FENROBEXType.UINT2);
                            break;
                        case 4:
                            compensation_mode = new FENROBEXValue<ushort>(1, FENROBEXType.UINT2);
                            voltage_control_enable = new FENROBEXValue<ushort>(1, FENROBEXType.UINT2);
                            break;
                        default:
                            break;
                    }

                    // Cases 0–4 always set both values together, so this only filters out the
                    // default case, where both stay null.
                    if (compensation_mode != null && voltage_control_enable != null)
                    {
                        var compensationModeParameter = new ConfigurationParameterAndValue(new CustomConfiguration("G3_CompensationMode",
                 FENROBEXType.UINT2, new ConfigurationParameterDetails()), compensation_mode);

                        var voltageControlEnableParameter = new ConfigurationParameterAndValue(new CustomConfiguration("G3_VOLTAGE_CONTROL_ENABLE",
                 FENROBEXType.UINT2, new ConfigurationParameterDetails()), voltage_control_enable);

                        // The two derived entries are appended to the same container, so the
                        // caller's loop picks them up like any other configuration.
                        configurations.Add(compensationModeParameter);
                        configurations.Add(voltageControlEnableParameter);
                    }
                }
            }
        }
        /// <summary>
        /// Get data of the specified parameters.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box code</param>
        /// <param name="parameters">The measurements parameters whose value is needed.</param>
        /// <param name="status">The operation status</param>
        /// <returns></returns>
        public Dictionary<MeasurementParameterBase, BaseValue> GetParametersValues(TelbetecBox boxCodeAndSerialProduct, IEnumerable<MeasurementParameterBase> parameters, out PQZStatus status)
        {
            // Same lost-connection shortcut as SetConfigurationsValues: the result is null and the
            // status names the set-configuration failure.
            if (_isConnectionLost)
            {
                status = PQZStatus.FAILED_SET_CONFIGURATION_VALUES_CONNECTION_TO_THE_BOX_IS_LOST;
                return null;
            }

            // measurementValues accumulates results across all batches. measurementParameters is
            // the current batch, with null values until GetDataFromDevice fills them in. The
            // values are read back from that same dictionary after the call.
            Dictionary<MeasurementParameterBase, BaseValue> measurementValues = new Dictionary<MeasurementParameterBase, BaseValue>();
            var measurementParameters = new Dictionary<MeasurementParameterBase, BaseValue>(); 
            status = PQZStatus.FENROBEX_NO_ERROR;

            #region Get Parameters value
            foreach (MeasurementParameterBase parameter in parameters)
            {
                string parameterCode;
                // If it's harmonic parameter then create the base parameter to find in the mapping.
                if (parameter is StandardMeasurementParameter && ((StandardMeasurementParameter)parameter).IsHarmonicParameter)
                {
                    // A harmonic parameter is looked up through a clone with harmonic -1, giving
                    // the base code the mapping holds. The batch key stays the original parameter,
                    // so every harmonic order is a separate entry with its own value.
                    parameterCode = (parameter.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                }
                else
                {
                    parameterCode = parameter.BuidCodeFromParameter();
                }

                // Parameters whose code is not mapped are skipped silently and are simply absent
                // from the result, rather than causing an error. A parameter already in the
                // current batch is not added twice.
                if (_deviceMapping.ContainsKey(parameterCode) && !measurementParameters.ContainsKey(parameter))
                {
                    measurementParameters.Add(parameter, null);
                }

                // The batch is cleared after every flush, so this fires exactly when the batch
                // reaches MAX_NUM_OF_PAPAMS_IN_REQUEST. If that constant were 10, 25 mapped
                // parameters would give two flushes of 10 inside the loop and a final read of 5
                // after it.
                if (measurementParameters.Count != 0 && (measurementParameters.Count % MAX_NUM_OF_PAPAMS_IN_REQUEST) == 0)
                {
                    // One failed batch discards everything read so far. The caller gets null
                    // rather than a partial dictionary.
                    if (!GetDataFromDevice(boxCodeAndSerialProduct, measurementParameters))
                    {
                        status = PQZStatus.FAILED_GET_PARAMETERS_VALUES_READ_REQUEST_RETURNED_W_ERROR;
                        return null;
                    }

                    foreach (var measVal in measurementParameters)
                    {
                        // A parameter that appears in two batches is read twice but only its
                        // first value is kept.
                        if (!measurementValues.Keys.Contains(measVal.Key))
                        {
                            measurementValues.Add(measVal.Key, measVal.Value);
                        }
                    }
                    measurementParameters.Clear();
                }
            }

            // Reads the leftover batch that never reached the request size. Skipped when the last
            // flush emptied it or when nothing was mapped.
            if (measurementParameters.Keys.Count > 0)
            {
                if (!GetDataFromDevice(boxCodeAndSerialProduct, measurementParameters))
                {
                    status = PQZStatus.FAILED_GET_PARAMETERS_VALUES_READ_REQUEST_RETURNED_W_ERROR;
                    return null;
                }

                foreach (var measVal in measurementParameters)
                {
                    if (!measurementValues.Keys.Contains(measVal.Key))
                    {
                        measurementValues.Add(measVal.Key, measVal.Value);
                    }
                }
            }

            #endregion
            // Holds only parameters the device mapping knows. Callers should expect missing keys
            // for unsupported parameters, not null values.
            return measurementValues;
        }

        /// <summary>
        /// Derives the lookup code exactly as GetParametersValues does, including the harmonic -1
        /// clone. A true result therefore means that method will put the parameter into a read
        /// request.
        /// </summary>
        public Boolean IsSupportedParameter(MeasurementParameterBase param)
        {
            String paramCode;

            // If it's harmonic parameter then create the base parameter to find in the mapping.
            if (param is StandardMeasurementParameter && ((StandardMeasurementParameter)param).IsHarmonicParameter)
            {
                paramCode = (param.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
            }
            else
            {
                paramCode = param.BuidCodeFromParameter();
            }

            return _deviceMapping.ContainsKey(paramCode);
        }

        /// <summary>
        /// Get the requested events from the device.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box to request events from.</param>
        /// <param name="startTime">The minimum time of an event.</param>
        /// <param name="endTime">The maximum time of an event.</param>
        /// <param name="compID">The Id of the updated component.</param>
        /// <param name="maxLimitOfEvents">Maximum of events to retrive.</param>
        /// <param name="eventsRange">An EventsRange that will contain the events.</param>
        /// <returns>The operation status</returns>
        public PQZStatus GetRequestedEvents(TelbetecBox boxCodeAndSerialProduct, Int64 startTime, Int64 endTime, Guid compID, UInt32 maxLimitOfEvents, EventsRange eventsRange)
        {
            // A lost connection returns the failure status without touching eventsRange.
            if (_isConnectionLost)
            {
                return PQZStatus.FAILED_SET_CONFIGURATION_VALUES_CONNECTION_TO_THE_BOX_IS_LOST;
            }

            try
            {
                // Starts as the failure value and is replaced by whatever TryGetRequestEvents
                // returns inside the policy delegate.
                PQZStatus status = PQZStatus.FAILED_TO_GET_REQUESTED_EVENTS_FROM_DEVICE;

                this.GetTimeoutPolicyAsync()
                .ExecuteAsync(async () =>
                {
                    status = this.TryGetRequestEvents(boxCodeAndSerialProduct, startTime, endTime, compID, maxLimitOfEvents, eventsRange);
                    this._isConnectionLost = false;
                }).Wait();

                return status;
            }
            catch (TimeoutException timeout)
            {
                // A timeout leaves eventsRange emptied, with null events and a zero filtered-out
                // count, and is rethrown to the caller. Any other exception also empties the range
                // but is turned into the failure status.
                eventsRange.EventsInRange = null;
                eventsRange.NumberOfEventsFilteredOut = 0;
                throw timeout;
            }
            catch (Exception)
            {
                eventsRange.EventsInRange = null;
                eventsRange.NumberOfEventsFilteredOut = 0;
                return PQZStatus.FAILED_TO_GET_REQUESTED_EVENTS_FROM_DEVICE;
            }
        }

        /// <summary>
        /// Stop all the components reading events.
        /// </summary>
        public void StopAllComponentsReadEvents()
        {
            // Holding the same lock as AddComponent and DeleteComponent keeps ComponentsList from
            // changing while it is enumerated. Each listed component gets its stop flag set.
            lock (_eventsComponentsLock)
            {
                foreach (Guid componentId in this.ComponentsList)
                {
                    _stopReadEvents[componentId] = true;
                }
            }
        }

        /// <summary>
        /// Stop component read events.
        /// </summary>
        /// <param name="compID">The Id of the updated component.</param>
        public void StopReadEvents(Guid compID)
        {
            lock (_eventsComponentsLock)
            {
                // Taken under _eventsComponentsLock, like every other write to _stopReadEvents in
                // this code.
                _stopReadEvents[compID] = true;
            }
        }

        /// <summary>
        /// Keyed by the two-byte box code read as an unsigned short. A unit with no entry comes
        /// back as not silent, because TryGetValue leaves the out value at false.
        /// </summary>
        public Boolean IsUnitSilent(TelbetecBox box)
        {
            Boolean silent;
            _silentUnits.TryGetValue(Converters.ConvertByteArrToUShort(box.Code), out silent);

            return silent;
        }

        /// <summary>
        /// Add a component.
        /// </summary>
        public void AddComponent(Guid compID, ushort boxCodeUshort, String serialNum)
        {
            // Registers the component, maps the serial to its set of component ids, and records
            // the box code. It builds the device info once per serial, then marks the serial as
            // synchronized. The whole body sits inside _eventsComponentsLock, so other component
            // calls wait while the device exchange runs. Any exception, a timeout included, is
            // swallowed, which can leave the component listed with only part of its state set.
            Byte[] boxCode;
            lock (_eventsComponentsLock)
            {
                try
                {
                    this.ComponentsList.Add(compID);
                    this._stopReadEvents[compID] = false;
                    // The per-serial set is a HashSet, so registering the same component id twice
                    // keeps a single entry there.
                    if (!this._serialNumToListCompID.TryGetValue(serialNum, out var lst))
                    {
                        lst = new HashSet<Guid>();
                        this._serialNumToListCompID[serialNum] = lst;
                    }
                    lst.Add(compID);

                    // Boxcode as byte array 2B.
                    boxCode = Converters.ConvertUint16ToByteArray(boxCodeUshort);

                    // The device query runs inside the timeout policy. Wait blocks while the
                    // component lock is still held.
                    this.GetTimeoutPolicyAsync()
                        .ExecuteAsync(async () =>
                        {
                            this._serialToBoxCode[serialNum] = boxCode;
                            // Device info already cached, for example by ScanSpecificPort, is
                            // reused instead of querying the unit again. A null result from
                            // BuildG3DeviceInfo is not stored, so the next AddComponent for that
                            // serial tries again.
                            if (!this.SerialToG3InfoDevices.ContainsKey(serialNum))
                            {
                                var g3Info = this.BuildG3DeviceInfo(new TelbetecBox() { Code = boxCode, Serial = serialNum });
                                if (g3Info != null)
                                {
                                    this.SerialToG3InfoDevices[serialNum] = g3Info;
                                }

                            }
                            // These flags are set only if BuildG3DeviceInfo returned without
                            // throwing. A throw skips them, and the empty catch below hides it.
                            this._serialToIsConnectionSync[serialNum] = true;
                            this.IsExistsSyncDevice = true;
                            _isConnectionLost = false;
                        }).Wait();

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Delete a component.
        /// </summary>
        public void DeleteComponent(Guid compID, String serialNum)
        {
            // The component's stop flag is set to true rather than removed, so any reader still
            // checking it sees a stop request. SerialToG3InfoDevices is not cleared, so the device
            // info stays cached after the last component goes.
            lock (_eventsComponentsLock)
            {
                this.ComponentsList.Remove(compID);
                this._lastEventInfoCollection.Remove(compID);
                this._stopReadEvents[compID] = true;
                //Remove component from dict.
                if (this._serialNumToListCompID.TryGetValue(serialNum, out var lst))
                {
                    lst.Remove(compID);

                    // Only when the last component of a serial is removed are that serial's
                    // baud-rate sync and sync-check operations stopped and its box code and sync
                    // state forgotten.
                    if (lst.Count == 0)
                    {
                        this._syncBaudrateOperation.Stop(serialNum);
                        this._checkSyncOfDevice.Stop(serialNum);
                        this._serialNumToListCompID.Remove(serialNum);
                        this._serialToBoxCode.Remove(serialNum);
                        this._serialToIsConnectionSync.Remove(serialNum);
                    }
                }
            }

            // The port is closed under the request/response lock, so an exchange in progress
            // finishes first. This happens on every delete, whether or not other serials still
            // have components. The 250 ms pause is taken while the lock is held, which delays the
            // next exchange as well.
            lock (this.LockerRequestResponse)
            {
                this._serialPort.Close();
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Stop all operations of all devices.
        /// </summary>
        public void StopAllDevicesOperations()
        {
            // The parameterless Stop calls are used here, unlike the per-serial calls in
            // DeleteComponent. The port is closed without taking LockerRequestResponse.
            this._syncBaudrateOperation.Stop();
            this._checkSyncOfDevice.Stop();
            this._serialPort.Close();
        }

        /// <summary>
        /// Scan specific port
        /// </summary>
        public HashSet<G3DeviceInfo> ScanSpecificPort(String port)
        {
            // The result starts with every device already in SerialToG3InfoDevices, not only those
            // found on this port, and the new ones are added on top.
            HashSet<G3DeviceInfo> devices = new HashSet<G3DeviceInfo>(this.SerialToG3InfoDevices.Values);
            // Baud rates are tried in list order, and the scan stops at the first rate at which
            // any device answers.
            foreach (Int32 baudrate in this.LIST_OF_BAUDRATE)
            {
                lock (this.LockerRequestResponse)
                {
                    try
                    {
                        // Each baud rate replaces _serialPort with a new port opened on the given
                        // port name. This happens under LockerRequestResponse so no exchange runs
                        // against a half-built port.
                        this._serialPort = GetNewSerialPort(port, baudrate);

                        var lstDev = this.ScanDevices();
                        // Whether anything answered is taken before known devices are filtered
                        // out. A rate at which only already-known units respond still ends the
                        // scan.
                        bool isAnyDeviceAnswered = lstDev.Count > 0;
                        lstDev.RemoveWhere(u => this.SerialToG3InfoDevices.ContainsKey(u.SerialNumber));

                        foreach (G3DeviceInfo dev in lstDev)
                        {
                            if (!this.SerialToG3InfoDevices.ContainsKey(dev.SerialNumber))
                            {
                                // Newly found devices are cached as well, so a later AddComponent
                                // for that serial skips BuildG3DeviceInfo.
                                devices.Add(dev);
                                this.SerialToG3InfoDevices[dev.SerialNumber] = dev;
                            }
                        }

                        // Known devices in the result do not stop the scan; only a device that
                        // answered at this rate does.
                        if (isAnyDeviceAnswered)
                        {
                            // After a successful rate, the port is closed and the method waits one
                            // second before returning. If no rate gets an answer, the port from
                            // the last attempt is left as it is.
                            if (this._serialPort.IsOpen)
                            {
                                this._serialPort.Close();
                                Thread.Sleep(1000);
                            }
                            break;
                        }
                    }
                    catch
                    {
                        // Any exception at one rate just moves on to the next rate in
                        // LIST_OF_BAUDRATE.
                        continue;
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// The three summary builders are cleared outside the lock. The prepared requests and the
        /// expected value count are cleared under LockerRequestResponse, the lock that guards
        /// device exchanges.
        /// </summary>
        public void ResetRTCollections()
        {
            this._realTimeDataSummaryBuilderCycleParam.Clear();
            this._realTimeDataSummaryBuilder1SecParam.Clear();
            this._realTimeDataSummaryBuilder1SecAndCycleParam.Clear();
            lock (this.LockerRequestResponse)
            {
                this._realTimeRequestCycleAnd1Sec = null;
                this._realTimeRequestCycle = null;
                this._realTimeRequest1Sec = null;
                this._realTimeNumOfValuesExpectedCycleAnd1Sec = 0;
            }
        }
        /// <summary>
        /// Init the real time proccess.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box that the device is connected to.</param>
        /// <param name="parameters1Sec">Parameters for 1sec query</param>
        /// <param name="parametersCycle">Parameters for cycle query</param>
        public void InitRealTimeProccess(TelbetecBox boxCodeAndSerialProduct, HashSet<MeasurementParameterBase> parameters1Sec, HashSet<MeasurementParameterBase> parametersCycle, CancellationToken realTimeToken)
        {
            // With both sets empty, no request is built and no task is started.
            if (parameters1Sec.Count == 0  && parametersCycle.Count == 0)
            {
                return;
            }

            // Requests are built before the tasks start. GetRealTimeDataAsync then picks its
            // polling loop from _realTimeMode.
            this.CreateRequestForRealTimeParameters(boxCodeAndSerialProduct.Code, parameters1Sec, parametersCycle);
            if (!realTimeToken.IsCancellationRequested)
            {
                // An unbounded BufferBlock links the producer and the consumer, and EnsureOrdered
                // keeps responses in arrival order. Cancelling realTimeToken completes the block,
                // which ends the consumer loop.
                var buffer = new BufferBlock<Tuple<Int64, Byte[], RealTimeModeG3Enum>>(new DataflowBlockOptions()
                {
                    CancellationToken = realTimeToken,
                    EnsureOrdered = true,
                });
                // Both tasks are fire-and-forget, so this method returns at once. A token already
                // cancelled when Task.Run is called keeps the task from starting.
                Task.Run(async () =>
                {
                    await this.GetRealTimeDataAsync(boxCodeAndSerialProduct, buffer);
                }, realTimeToken);

                Task.Run(async () =>
                {
                    await ProcessRealTimeBufferAsync(buffer);
                }, realTimeToken);
            }
        }

        /// <summary>
        /// Real time data.
        /// </summary>
        /// <param name="box">The box that the device connected to.</param>
        private async Task GetRealTimeDataAsync(TelbetecBox box, ITargetBlock<Tuple<Int64, Byte[], RealTimeModeG3Enum>> buffer)
        {
            // The box code is converted once here and handed to the polling loop. A mode outside
            // the three handled cases starts no loop, so the consumer just waits until the token
            // completes the buffer.
            UInt16 boxCode = Converters.ConvertByteArrToUShort(box.Code);
            switch (this._realTimeMode)
            {
                case RealTimeModeG3Enum.CycleAnd1sec:
                    await GetRealTimeDataCycleAnd1SecMode(box.Serial, boxCode, buffer);
                    break;
                case RealTimeModeG3Enum.CycleOnly:
                    await GetRealTimeDataCycleMode(box.Serial, boxCode, buffer);
                    break;
                case RealTimeModeG3Enum.OneSecOnly:
                    await GetRealTimeData1SecMode(box.Serial, boxCode, buffer);
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Consumes responses in order for the whole real-time session. counter and prevValues1Sec
        /// live for that session and are passed by ref to the one-second handlers, so their changes
        /// carry over from one response to the next. Cycle-only responses do not use them.
        /// </summary>
        private async Task ProcessRealTimeBufferAsync(ISourceBlock<Tuple<Int64, Byte[], RealTimeModeG3Enum>> buffer)
        {
            int counter = 1;
            Dictionary<MeasurementParameterBase, float> prevValues1Sec = new Dictionary<MeasurementParameterBase, float>();

            // Ends when the block completes, which cancellation of the token causes, or when
            // OutputAvailableAsync reports no more data.
            while (!buffer.Completion.IsCompleted && await buffer.OutputAvailableAsync())
            {
                Tuple<Int64, Byte[], RealTimeModeG3Enum> resp = await buffer.ReceiveAsync();
                try
                {
                    var time = new PQZDateTime(resp.Item1);
                    // If response is valid.
                    if (ValidateCRC(resp.Item2))
                    {
                        switch (resp.Item3)
                        {
                            case RealTimeModeG3Enum.CycleAnd1sec:
                                this.InsertToBufferResponseRealTime1SecAndCycle(resp, ref counter, ref prevValues1Sec);
                                break;
                            case RealTimeModeG3Enum.CycleOnly:
                                this.InsertToBufferResponseRealTimeCycleOnly(resp);
                                break;
                            case RealTimeModeG3Enum.OneSecOnly:
                                this.InsertToBufferResponseRealTime1SecOnly(resp, ref counter, ref prevValues1Sec);
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Get LCD graphic data.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box that the unit in.</param>
        /// <returns></returns>
        public Byte[] GetLCDGraphicData(TelbetecBox boxCodeAndSerialProduct)
        {
            // Stays null unless TryGetLCDGraphicData returns a value. There is no lost-connection
            // check before the exchange.
            Byte[] result = null;
            this.GetTimeoutPolicyAsync()
                .ExecuteAsync(async () =>
                {
                    result = TryGetLCDGraphicData(boxCodeAndSerialProduct);
                    this._isConnectionLost = false;
                }).Wait();
            return result;
        }

        /// <summary>
        /// Send keyboard special command.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box that the unit in.</param>
        /// <param name="button">The button to press.</param>
        public bool SendKeybordCommand(TelbetecBox boxCodeAndSerialProduct, Byte button)
        {
            bool result = false;
            // The result is whatever TrySendKeybordCommand returns inside the policy. An exception
            // from it surfaces from Wait instead.
            this.GetTimeoutPolicyAsync()
                .ExecuteAsync(async () =>
                {
                    result = TrySendKeybordCommand(boxCodeAndSerialProduct, button);
                    this._isConnectionLost = false;
                }).Wait();

            return result;
        }

        /// <summary>
        /// Builds a 27×128 image at one bit per pixel. Each row is padded to a four-byte stride, 27
        /// bits rounded up to 32, so a full image takes 128 × 4 = 512 bytes. The bytes are copied
        /// to Scan0 as they are, so data must already be laid out in that row stride.
        /// </summary>
        private Bitmap CopyDataToBitmap(byte[] data)
        {
            //Here create the Bitmap to the know height, width and format
            Bitmap bmp = new Bitmap(27, 128, PixelFormat.Format1bppIndexed);

            //Create a BitmapData and Lock all pixels to be written 
            BitmapData bmpData = bmp.LockBits(
                                 new Rectangle(0, 0, bmp.Width, bmp.Height),
                                 ImageLockMode.WriteOnly, bmp.PixelFormat);

            //Copy the data from the byte array into BitmapData.Scan0
            Marshal.Copy(data, 0, bmpData.Scan0, data.Length);

            //Unlock the pixels
            bmp.UnlockBits(bmpData);

            //Return the bitmap 
            return bmp;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Get all device configurations values.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box reads configurations.</param>
        private void GetAllDeviceConfigurationsValues(TelbetecBox boxCodeAndSerialProduct, Guid compId, ConfigurationParameterAndValueContainer result)
        {
            // Reads every configuration the device defines except those whose code starts with one
            // of the special prefixes. If building that filtered list throws, it falls back to
            // reading all of them.
            List<ConfigurationParameterBase> allConfigs;

            try
            {
                allConfigs = DeviceConfigurations.Instance.ConfigsDictionary.Values.Where(conf => !DeviceConfigurations.Instance.SpecialConfigs.Any(special => conf.ParameterCode.StartsWith(special))).ToList();
            }
            catch
            {
                allConfigs = DeviceConfigurations.Instance.ConfigsDictionary.Values.ToList();
            }

            // The list is split with ChunkBy(100), giving one read request per chunk. An exception
            // from any chunk propagates, and values from earlier chunks stay in result.
            var configsLists = allConfigs.ChunkBy(100);
            foreach (List<ConfigurationParameterBase> validatedConfigurations in configsLists)
            {
                this.GetConfigurations(boxCodeAndSerialProduct, validatedConfigurations, compId, result);
            }
        }

        /// <summary>
        /// Get configurations.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The box reads configurations.</param>
        /// <param name="validatedConfigurations">The validated configurations to read</param>
        private void GetConfigurations(TelbetecBox boxCodeAndSerialProduct, List<ConfigurationParameterBase> validatedConfigurations, Guid compID, ConfigurationParameterAndValueContainer configuraitonsValues)
        {
            // The expected length is two bytes per value plus 6, for example 10 values give 26
            // bytes. CalcNumOfExpectedValues counts values rather than parameters, so a parameter
            // that spans several values adds two bytes for each one.
            Byte[] request = this.CreateReadRequestFromConfigurations(boxCodeAndSerialProduct, validatedConfigurations);
            Int32 expectedResponseSize = this.CalcNumOfExpectedValues(validatedConfigurations);
            expectedResponseSize *= 2;
            expectedResponseSize += 6;

            Byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, request, true, expectedResponseSize);
            if (!ValidateCRC(response))
            {
                // Unlike ValidateSetConfigValue, a bad CRC here throws instead of returning a
                // flag.
                throw new Exception("Fail to validate CRC");
            }

            var responseValues = this.CreateReadResponseValues(validatedConfigurations, compID, response);
            configuraitonsValues.AddRange(responseValues);
        }

        /// <summary>
        /// Set one configuration parameter and value to the device.
        /// </summary>
        /// <param name="boxCodeAndSerialProduct">The device's box.</param>
        /// <param name="configAndVal">The parameter to set and its value.</param>
        /// <param name="compID">The updated component id.</param>
        /// <param name="configurationsValues">An output of ConfigurationParameterAndValueContainer that will contains teh parameter and value.</param>
        private void SetOneConfiguration(TelbetecBox boxCodeAndSerialProduct, ConfigurationParameterAndValue configAndVal, Guid compID, ConfigurationParameterAndValueContainer configurationsValues)
        {
            // Performs the full round trip for one configuration. It reads the installed group
            // count from the device first, then rejects bad values before anything is sent. Next
            // it temporarily converts a power factor, writes, checks the CRC, and reads the value
            // back. Finally it notifies listeners through SendParamChanged.
            TelbetecParameter deviceConfigTelbetec;

            //If needed to set value to a configurations, then create one and maybe insert to the configuration container.
            if (!_deviceMapping.TryGetValue(configAndVal.ConfigurationParameter.ToString(), out deviceConfigTelbetec))
            {
                return;
            }

            // This extra read runs for every configuration, not only for step counts. A CRC
            // failure here throws before any write is sent.
            Int32 numberOfGroups = GetNumberOfGroups(boxCodeAndSerialProduct, compID);

            Boolean changedPF = false;
            BaseValue origValue = configAndVal.ConfigurationValue;

            //If we trying to set more caps to device than it has.
            if (configAndVal.ConfigurationParameter.ParameterCode.Equals("G3_MANUAL_CONNECTED_STEPS") && (configAndVal.ConfigurationValue as FENROBEXValue<UInt16>).Value > numberOfGroups)
            {
                configurationsValues.Add(configAndVal.ConfigurationParameter, configAndVal.ConfigurationValue, PQZStatus.FAILED_SET_CONFIGURATION_VALUES_WRONG_NUMBER_OF_CAPS);
                return;
            }

            Byte[] writeRequest;
            // Power-factor targets are encoded through ConvertPfToUshort. The caller's entry
            // temporarily holds the converted UINT2 value so the request builder encodes it, and
            // it is restored after the send.
            if (configAndVal.ConfigurationParameter.ParameterCode.StartsWith("G3_TARGET_POWER_FACTOR"))
            {
                UInt16 convertPF = Converters.ConvertPfToUshort(origValue);
                if (convertPF > MAX_PF_VALUE || convertPF < 0)
                {
                    configurationsValues.Add(configAndVal.ConfigurationParameter, configAndVal.ConfigurationValue, PQZStatus.FAILED_SET_CONFIGURATION_VALUES_WRONG_NUMBER_OF_CAPS);
                    return;
                }
                changedPF = true;
                configAndVal.ConfigurationValue = new FENROBEXValue<UInt16>(convertPF, FENROBEXType.UINT2);
            }

            // The request encoding follows the device-side type from the mapping, not the type of
            // the supplied value. Any other type throws NotSupportedException, which propagates
            // out of SetConfigurationsValues.
            switch (deviceConfigTelbetec.ParameterValueType)
            {
                case TelbetecParameterTypeEnum.DSP_FLOAT:
                    CreateWriteDSPFloatRequestFromConfiguration(boxCodeAndSerialProduct.Code, deviceConfigTelbetec.Address, configAndVal, out writeRequest);
                    break;
                case TelbetecParameterTypeEnum.G3_DATE_TIME:
                    CreateWriteDateTimeRequestFromConf(boxCodeAndSerialProduct.Code, deviceConfigTelbetec.Address, configAndVal, compID, out writeRequest);
                    break;
                case TelbetecParameterTypeEnum.WORD:
                    CreateWriteByteRequestFromConf(boxCodeAndSerialProduct.Code, deviceConfigTelbetec.Address, configAndVal, out writeRequest);
                    break;
                default:
                    throw new NotSupportedException("Telbetec parameter type not supported to set to device");
            }

            // A write is acknowledged with a fixed six-byte response.
            Byte[] response = SendAndWaitResponse(boxCodeAndSerialProduct.Serial, writeRequest, true, 6);

            if (changedPF)
            {
                // Restored before the readback, so ValidateSetConfigValue compares the device
                // against the original, unconverted value, and the caller's entry keeps what it
                // supplied.
                configAndVal.ConfigurationValue = origValue;
            }


            if (!ValidateCRC(response))
            {
                throw new Exception("Failed to validate CRC");
            }

            // The readback check and the acknowledgement check are independent. A mismatch records
            // a failure entry, and a positive writing status adds configAndVal itself, so both can
            // be added for the same configuration.
            if (!ValidateSetConfigValue(boxCodeAndSerialProduct, configAndVal, compID))
            {
                configurationsValues.Add(configAndVal.ConfigurationParameter, configAndVal.ConfigurationValue, PQZStatus.FAILED_SET_CONFIGURATION_VALUES_WRONG_NUMBER_OF_CAPS);
            }

            if (GetWritingStatus(response))
            {
                configurationsValues.Add(configAndVal);
            }

            // Listeners are notified after any write whose acknowledgement passed the CRC check,
            // whatever the readback result was.
            this.SendParamChanged(boxCodeAndSerialProduct);
        }
   
        /// <summary>
        /// Reads the configuration back and compares it with BaseValue.Equals. For a manual step
        /// count, the operation mode and total connected caps are read in the same request, but
        /// only the requested value is compared. A bad CRC yields false instead of an exception.
        /// </summary>
        private Boolean ValidateSetConfigValue(TelbetecBox box, ConfigurationParameterAndValue requestedConfig, Guid compId)
        {
            List<ConfigurationParameterBase> lstToRead = new List<ConfigurationParameterBase>();
            if (requestedConfig.ConfigurationParameter.ParameterCode.Equals("G3_MANUAL_CONNECTED_STEPS"))
            {
                lstToRead.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Operation_mode"]);
                lstToRead.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_TOTAL_CONNECTED_CAPS"]);
            }
            lstToRead.Add(requestedConfig.ConfigurationParameter);
            var request = this.CreateReadRequestFromConfigurations(box, lstToRead);
            var expectedValueCount = this.CalcNumOfExpectedValues(lstToRead);
            // Same sizing rule as elsewhere. Reading three single-value parameters, as for a step
            // count, expects 3 × 2 + 6 = 12 bytes.
            int responseSize = expectedValueCount * 2 + 6;
            var response = SendAndWaitResponse(box.Serial, request, true, responseSize);

            if (!ValidateCRC(response))
            {
                return false;
            }

            var valIntheDevice = this.CreateReadResponseValues(lstToRead, compId, response);
            // Looks the value up in the readback results by the same parameter object that was
            // requested.
            return valIntheDevice.GetConfigurationValue(requestedConfig.ConfigurationParameter).ConfigurationValue.Equals(requestedConfig.ConfigurationValue);
        }

        /// <summary>
        /// Get number of installed groups.
        /// </summary>
        private Int32 GetNumberOfGroups(TelbetecBox box, Guid compId)
        {
            //Get number of groups installed
            ConfigurationParameterAndValue param = new ConfigurationParameterAndValue(DeviceConfigurations.Instance.ConfigsDictionary["G3_GroupsInstalled"]);
            // One-parameter read of G3_GroupsInstalled. If it counts as one value, the expected
            // response is 1 × 2 + 6 = 8 bytes.
            var toRead = new List<ConfigurationParameterBase>() { param.ConfigurationParameter };
            Byte[] request = this.CreateReadRequestFromConfigurations(box, toRead);
            Int32 expectedResponseSize = this.CalcNumOfExpectedValues(toRead);
            expectedResponseSize *= 2;
            expectedResponseSize += 6;

            Byte[] response = SendAndWaitResponse(box.Serial, request, true, expectedResponseSize);
            if (!ValidateCRC(response))
            {
                throw new Exception("Couldn't get the number of installed groups from the device.");
            }

            // The value is read as an unsigned 16-bit value and widened to Int32 for the
            // step-count comparison in SetOneConfiguration.
            return (this.CreateReadResponseValues(toRead, compId, response).GetConfigurationValue(param.ConfigurationParameter).ConfigurationValue as FENROBEXValue<UInt16>).Value;
        }
        #endregion
    }
}
