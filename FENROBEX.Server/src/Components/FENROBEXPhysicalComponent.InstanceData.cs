/*
 * Reads instantaneous measurement values for a physical component through its DeviceGateway, and
 * registers or stops the gateway's real-time parameter stream. Requested parameters are first
 * translated into gateway parameters by CheckPrmsInGatewayMap or ConvertNetwrokFeederToChannel.
 * The gateway is then queried, and the results are mapped back onto the parameters the caller
 * asked for, with phasors rebuilt from separate amplitude and angle results. Values are then
 * multiplied by a PT, CT or V-to-I ratio chosen by group and phase, and finally passed to
 * UpdateDataOfIOPArameters for the last ten seconds. FetchingDataStatus is shared state: a
 * successful read sets it to Connected, and a failure while Connected raises one communication
 * event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Linq;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Managers.RealTimeData;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Security;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Sends the converted parameter list to the gateway under the current real-time session.
        /// Both ref mappings are filled in by CheckPrmsInGatewayMap, and the caller uses them to
        /// map gateway results back to the parameters it asked for. On any failure a communication
        /// event is raised only while FetchingDataStatus is still Connected, and the exception is always
        /// rethrown.
        /// </summary>
        public override void UpdateRealTimeDataParameters(List<MeasurementParameterBase> parameters, ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping, ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals, bool isEnableOpenConnectinPQZ)
        {
            try
            {

                // The gateway check sits inside the try, so a missing gateway also goes through
                // the catch below and can raise the communication event.
                if (DeviceGateway == null)
                {
                    throw new Exception("Device gateway not exists!");
                }

                HashSet<MeasurementParameterBase> allParametersAfterConvert;
                HashSet<MeasurementParameterBase> convertedParamsToOriginalSet;
                // True is passed here, while the list read passes false. The parameters actually
                // sent come back in allParametersAfterConvert and may differ from the requested
                // list.
                CheckPrmsInGatewayMap(parameters, true, out allParametersAfterConvert, ref convertedParamsToOriginals, out convertedParamsToOriginalSet, ref phasorAndAmpParamTpOriginalMapping);

                // The request carries two keys: the parameter list as a VSTRING value and the
                // session ID as a string.
                ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();

                ListValuesContainer<string> parametersValues = new ListValuesContainer<string>();

                foreach (MeasurementParameterBase parameter in allParametersAfterConvert)
                {
                    // Each gateway parameter is sent as the code string built from it, not as the
                    // object itself.
                    parametersValues.Add(parameter.BuidCodeFromParameter());
                }

                FENROBEXValue<ListValuesContainer<string>> listOfStringValue = new FENROBEXValue<ListValuesContainer<string>>(parametersValues, FENROBEXType.VSTRING);
                config.Add(StandardConfigurationEnum.ParameterList, listOfStringValue);

                config.Add(StandardConfigurationEnum.Session, new FENROBEXValue<string>(RealTimeSessionID.ToString(), FENROBEXType.STRING));
                // Retrying the connection is the default. For a PQZ gateway it is turned off
                // unless the caller passes isEnableOpenConnectinPQZ as true.
                bool tryConnectionIfFails = true;
                if (this.DeviceGateway.IsPQZGateway() && !isEnableOpenConnectinPQZ)
                    tryConnectionIfFails = false;

                // IEC 61850 gateways get no add request, so for them the method only fills the two
                // ref mappings and returns.
                if (!this.DeviceGateway.IsIEC61850Gateway())
                    DeviceGateway.OperationRequest(OperationType.AddParametersRequest, config, tryConnectionIfFails, true);

            }
            catch (Exception ex)
            {
                // The event is raised only on the change from Connected, so repeated failures while
                // already failing do not flood the event store. This method never sets the status
                // itself.
                if (FetchingDataStatus == FetchingDataStatusEnum.Connected)
                {
                    // The event has Fatal severity and GeneratedBy set to SystemAndUsers. The
                    // event in the list read leaves that field empty.
                    SystemEvent systemEvent = new SystemEvent(CompGuid, EventClass.Communication, TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { ex.Message }, (byte)EventSeverity.Fatal, string.Empty, GeneratedByEnum.SystemAndUsers.ToString(), "", "", EventStatusEnum.Done);

                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                }
                // The full exception text is logged, then the bare throw rethrows the original
                // exception with its stack trace.
                WriteLog(ex.ToString(), System.Diagnostics.EventLogEntryType.Information);
                throw;
            }
        }

        /// <summary>
        /// Asks the gateway to stop the real-time stream by sending StopGetRealTimeData set to
        /// true, with the retry flag false. Unlike the other methods, it has no gateway null check
        /// and no catch.
        /// </summary>
        public override void StopRealTimeParameters()
        {
            ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
            config.Add(StandardConfigurationEnum.StopGetRealTimeData, new FENROBEXValue<bool>(true, FENROBEXType.BOOL));

            DeviceGateway.OperationRequest(OperationType.StopRealTimeParameters, config, false, true);
        }

        public override MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter)
        {
            MeasurementParameterAndValue answer = null;

            // This check is outside the try, so a missing gateway throws without a log entry and
            // without changing FetchingDataStatus.
            if (DeviceGateway == null)
            {
                throw new Exception("Device gateway not exists!");
            }

            try
            {
                // A non-feeder parameter reaches the conversion as null. A null result means the
                // parameter is read as given.
                MeasurementParameterBase parameterAfterConvert = ConvertNetwrokFeederToChannel(parameter as NetworkFeederMeasurementParameter);
                if (parameterAfterConvert == null)
                {
                    answer = DeviceGateway.GetInstanceData(parameter);
                }
                else
                {
                    answer = DeviceGateway.GetInstanceData(parameterAfterConvert);
                    // The value read for the channel is rewrapped under the caller's network
                    // feeder parameter, so the result is keyed by what was asked.
                    answer = new MeasurementParameterAndValue(parameter, answer.MeasurementValue, answer.Status);
                }

                // Status is set as soon as the gateway answers and before scaling. Any later error
                // in this method still reaches the catch, which resets it to FailedToFetch.
                FetchingDataStatus = FetchingDataStatusEnum.Connected;

                bool isPTExists, isCTExists, isVToIExists, isPtPhaseExists, isCtPhaseExists, isVToIPhaseExists, isPtFaultExists, isCtFaultExists;
                double pt, ct, vtoi, ptPhase, ctPhase, vtoiPhase, ptFault, ctFault;

                // Each flag says whether that ratio is configured, and the double with the
                // matching name holds its value.
                GetPTAndCTAndVtoIRatio(out isPTExists, out isCTExists, out isVToIExists, out isPtPhaseExists, out isCtPhaseExists, out isVToIPhaseExists,
                               out isPtFaultExists, out isCtFaultExists,
                               out pt, out ct, out vtoi, out ptPhase, out ctPhase, out vtoiPhase, out ptFault, out ctFault);

                if (isCTExists || isPTExists || isVToIExists || isPtPhaseExists || isPtFaultExists || isCtFaultExists)
                {
                    var networkFeeder = parameter as NetworkFeederMeasurementParameter;
                    // The phase decides which ratio applies. A network feeder carries its own
                    // phase, and a channel takes it from its TagConfig byte. Anything else stays
                    // None.
                    PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
                    if (networkFeeder != null)
                    {
                        phase = networkFeeder.Phase;
                    }
                    else
                    {
                        ChannelMeasurementParameter chParam = parameter as ChannelMeasurementParameter;
                        if (chParam != null)
                        {
                            // Errors while reading or casting the tag are swallowed, so the value
                            // is still scaled, just with phase None.
                            try
                            {
                                var tag = this.GetLastConfiguration(new ChannelConfiguration(StandardConfigurationEnum.TagConfig, FENROBEXType.UINT1, chParam.ChannelNumber));
                                if (tag != null)
                                {
                                    // The stored byte is cast through int to TagConfigEnum and
                                    // then converted to a phase.
                                    phase = FENROBEX.Data.Measurements.Utils.TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)(int)((tag.ConfigurationValue as FENROBEXValue<byte>).Value));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    StandardMeasurementParameter stdParameter = parameter as StandardMeasurementParameter;
                    double ratio;
                    // The helper picks the ratio for this group and phase and returns false when
                    // none applies, in which case the value is returned unscaled.
                    if (GetRatioOfPTCTToMultDataAccordingToGroup(stdParameter.Group, phase, isPTExists, isCTExists, isVToIExists, isPtPhaseExists, isCtPhaseExists, isVToIPhaseExists, isPtFaultExists, isCtFaultExists, pt, ct, vtoi, ptPhase, ctPhase, vtoiPhase, ptFault, ctFault, out ratio))
                    {
                        // A ratio of exactly 1 would leave the value unchanged, so no new value
                        // object is built.
                        if (ratio != 1)
                        {
                            // For these groups the value is a two-item float list, and only the
                            // first item is multiplied. For example, [2.5, 30] with a ratio of 100
                            // becomes [250, 30].
                            if (stdParameter.Group == Group.Phasor || stdParameter.Group == Group.Scope || stdParameter.Group == Group.EventScope)
                            {
                                BaseDataValue<ListValuesContainer<float>> listValue = answer.MeasurementValue as BaseDataValue<ListValuesContainer<float>>;
                                ListValuesContainer<float> resvalList = new ListValuesContainer<float>(new List<float>());

                                float angValue = listValue.Value[0];
                                resvalList.Add(angValue * (float)ratio);
                                resvalList.Add(listValue.Value[1]);

                                DataValueStatus status1 = listValue.Status;
                                // The list's own status goes on the new value, and the answer's
                                // status goes on the returned pair.
                                answer = new MeasurementParameterAndValue(parameter,
                                    new BaseDataValue<ListValuesContainer<float>>(resvalList,
                                        FENROBEXType.VREAL4, status1), answer.Status);
                            }
                            else
                            {
                                // Other groups hold a single float. With a ratio of 100, a value
                                // of 1.2 becomes 120.
                                var v = (answer.MeasurementValue as FENROBEXValue<float>).Value * (float)ratio;
                                answer = new MeasurementParameterAndValue(parameter, new FENROBEXValue<float>(v, FENROBEXType.REAL4), answer.Status);
                            }
                        }
                    }
                }
                // The window is given in ticks, from ten seconds before now up to now. Answer is
                // passed by ref and may be replaced.
                UpdateDataOfIOPArameters(TelroLor.PQZDateTime.UtcNowTelroLor.TicksTelroLor - TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, TelroLor.PQZDateTime.UtcNowTelroLor.TicksTelroLor, ref answer);
                return answer;
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), System.Diagnostics.EventLogEntryType.Information);
                // Unlike the list read, this single read marks the status FailedToFetch itself
                // before rethrowing.
                FetchingDataStatus = FetchingDataStatusEnum.FailedToFetch;
                throw;
            }

        }

        /// <summary>
        /// Reads many parameters in one gateway call. It returns their values, the rebuilt phasors,
        /// and an entry with Removed status for each parameter in the last out set of
        /// CheckPrmsInGatewayMap.
        /// </summary>
        public override MeasurementParameterAndValueContainer GetInstanceData(List<MeasurementParameterBase> parameters, bool updateFetchDataStatus = true)
        {
            try
            {
                if (DeviceGateway == null)
                {
                    throw new Exception("Device gateway not exists!");
                }

                HashSet<MeasurementParameterBase> allParametersAfterConvert;
                Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginalsSet;
                HashSet<MeasurementParameterBase> convertedParamsToOriginalSet;
                Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping;
                allParametersAfterConvert = new HashSet<MeasurementParameterBase>();
                convertedParamsToOriginalsSet = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
                phasorAndAmpParamTpOriginalMapping = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();

                // False here, unlike the real-time registration. The two dictionaries created
                // above are filled by ref with the converted-to-original map and the
                // amplitude/angle-to-original map.
                CheckPrmsInGatewayMap(parameters, false, out allParametersAfterConvert, ref convertedParamsToOriginalsSet, out convertedParamsToOriginalSet, ref phasorAndAmpParamTpOriginalMapping);

                // Only converted parameters are sent, so the results are at first keyed by gateway
                // parameters, not by what the caller asked for.
                MeasurementParameterAndValueContainer answer = DeviceGateway.GetInstanceData(allParametersAfterConvert);

                MeasurementParameterAndValue tmp = null;
                foreach (var originalsSet in convertedParamsToOriginalsSet)
                {
                    // A converted parameter with no gateway result is skipped, so its originals
                    // get no entry in this step.
                    if (answer.TryGetValue(originalsSet.Key, out tmp))
                    {
                        foreach (MeasurementParameterBase originalParam in originalsSet.Value)
                        {
                            // Every original gets the same value with status OK, whatever status
                            // the gateway entry had.
                            MeasurementParameterAndValue paramAndValue = new MeasurementParameterAndValue(originalParam, tmp.MeasurementValue, PQZStatus.OK);
                            // The gateway entry is dropped only when the caller did not request it
                            // directly. If it was requested too, both it and its originals stay in
                            // the answer.
                            if (!parameters.Contains(originalsSet.Key))
                            {
                                answer.Remove(originalsSet.Key);
                            }
                            answer.Add(paramAndValue);
                        }
                    }
                }

                // One time value is passed for every result in this call, so all parts of a phasor
                // carry the same time.
                TelroLor.PQZDateTime time = new TelroLor.PQZDateTime();
                // Partial amplitude and angle data for each original lives in this dictionary
                // across the loop, so a phasor's parts can arrive in any order.
                var currentphasorChartData = new Dictionary<MeasurementParameterBase, DataForPhasorChart>();
                var phasorValues = new List<Tuple<MeasurementParameterAndValue, TelroLor.PQZDateTime>>();

                foreach (var paramAndValue in answer.GetAllMeasurementsParameterAndValues())
                {
                    UnionDataForPhasorChart(paramAndValue, time, currentphasorChartData, phasorAndAmpParamTpOriginalMapping, ref phasorValues);
                }

                foreach (var phasorValue in phasorValues)
                {
                    // Completed phasors are added after the loop with status OK, not from inside
                    // the enumeration of answer.
                    MeasurementParameterAndValue phasor = new MeasurementParameterAndValue(phasorValue.Item1.MeasurementParameter, phasorValue.Item1.MeasurementValue, PQZStatus.OK);
                    answer.Add(phasor);
                }

                bool isPTExists, isCTExists, isVToIExists, isPtPhaseExists, isCtPhaseExists, isVToIPhaseExists, isPtFaultExists, isCtFaultExists;
                double pt, ct, vtoi, ptPhase, ctPhase, vtoiPhase, ptFault, ctFault;

                GetPTAndCTAndVtoIRatio(out isPTExists, out isCTExists, out isVToIExists, out isPtPhaseExists, out isCtPhaseExists, out isVToIPhaseExists,
                               out isPtFaultExists, out isCtFaultExists,
                               out pt, out ct, out vtoi, out ptPhase, out ctPhase, out vtoiPhase, out ptFault, out ctFault);

                if (isCTExists || isPTExists || isVToIExists || isPtPhaseExists || isPtFaultExists || isCtFaultExists)
                {
                    var paramas = new MeasurementParameterAndValueContainer(answer);//for avoid change answer when iterating
                    foreach (var measuredParamAndVal in paramas.GetAllMeasurementsParameterAndValues())
                    {
                        // Phase is found the same way as in the single read: from the feeder, from
                        // the channel's TagConfig, or else None.
                        var networkFeeder = measuredParamAndVal.MeasurementParameter as NetworkFeederMeasurementParameter;
                        PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
                        if (networkFeeder != null)
                        {
                            phase = networkFeeder.Phase;
                        }
                        else
                        {
                            ChannelMeasurementParameter chParam = measuredParamAndVal.MeasurementParameter as ChannelMeasurementParameter;
                            if (chParam != null)
                            {
                                // Tag lookup errors are swallowed, and the phase stays None for
                                // this entry.
                                try
                                {
                                    var tag = this.GetLastConfiguration(new ChannelConfiguration(StandardConfigurationEnum.TagConfig, FENROBEXType.UINT1, chParam.ChannelNumber));
                                    if (tag != null)
                                    {
                                        phase = FENROBEX.Data.Measurements.Utils.TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)(int)((tag.ConfigurationValue as FENROBEXValue<byte>).Value));
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        StandardMeasurementParameter stdParameter = measuredParamAndVal.MeasurementParameter as StandardMeasurementParameter;
                        double ratio;
                        // The ratio rule and worked cases are the same as in the single read.
                        // Results overwrite the entry in answer through its indexer and keep the
                        // entry's own status.
                        if (GetRatioOfPTCTToMultDataAccordingToGroup(stdParameter.Group, phase, isPTExists, isCTExists, isVToIExists, isPtPhaseExists, isCtPhaseExists, isVToIPhaseExists, isPtFaultExists, isCtFaultExists, pt, ct, vtoi, ptPhase, ctPhase, vtoiPhase, ptFault, ctFault, out ratio))
                        {
                            if (ratio != 1)
                            {
                                if (stdParameter.Group == Group.Phasor || stdParameter.Group == Group.Scope || stdParameter.Group == Group.EventScope)
                                {
                                    BaseDataValue<ListValuesContainer<float>> listValue = measuredParamAndVal.MeasurementValue as BaseDataValue<ListValuesContainer<float>>;
                                    ListValuesContainer<float> resvalList = new ListValuesContainer<float>(new List<float>());

                                    float angValue = listValue.Value[0];
                                    resvalList.Add(angValue * (float)ratio);
                                    resvalList.Add(listValue.Value[1]);

                                    DataValueStatus status1 = listValue.Status;
                                    answer[measuredParamAndVal.MeasurementParameter] = new MeasurementParameterAndValue(measuredParamAndVal.MeasurementParameter,
                                        new BaseDataValue<ListValuesContainer<float>>(resvalList,
                                            FENROBEXType.VREAL4, status1), measuredParamAndVal.Status);
                                }
                                else
                                {
                                    var v = (measuredParamAndVal.MeasurementValue as FENROBEXValue<float>).Value * (float)ratio;
                                    answer[measuredParamAndVal.MeasurementParameter] = new MeasurementParameterAndValue(measuredParamAndVal.MeasurementParameter, new FENROBEXValue<float>(v, FENROBEXType.REAL4), measuredParamAndVal.Status);
                                }
                            }
                        }
                    }
                }

                // The IO update runs after scaling, over the last ten seconds in ticks, and may
                // replace answer.
                UpdateDataOfIOPArameters(TelroLor.PQZDateTime.UtcNowTelroLor.TicksTelroLor - TelroLor.PQZTimeSpan.FromSeconds(10).TicksTelroLor, TelroLor.PQZDateTime.UtcNowTelroLor.TicksTelroLor, ref answer);

                // These parameters are added with status Removed and no value. They are added
                // after scaling and the IO update, so neither step touches them.
                foreach (var parameter in convertedParamsToOriginalSet)
                {
                    MeasurementParameterAndValue paramAndValue = new MeasurementParameterAndValue(parameter, PQZStatus.Removed);
                    answer.Add(paramAndValue);
                }

                // Only the first entry's status is checked. If the gateway failed to read the
                // device there, a reconnect is attempted and the answer is still returned.
                if (answer.GetAllMeasurementsParameterAndValues().Count() > 0)
                {
                    if (answer.GetAllMeasurementsParameterAndValues().First().Status == PQZStatus.GatewayFailedToReadFromDevice)
                    {
                        DeviceGateway.TryOpenConnection();
                    }
                }

                // Callers that pass false leave FetchingDataStatus unchanged on success, and on
                // failure the connections are not marked failed.
                if (updateFetchDataStatus)
                {
                    FetchingDataStatus = FetchingDataStatusEnum.Connected;
                }

                return answer;
            }
            catch (Exception ex)
            {
                // The event is raised only on the change from Connected. The status is not set to failed
                // here; instead the data fetcher manager marks the connections as failed.
                if (FetchingDataStatus == FetchingDataStatusEnum.Connected)
                {
                    SystemEvent systemEvent = new SystemEvent(CompGuid, EventClass.Communication, TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { ex.Message }, (byte)EventSeverity.Fatal, string.Empty, "", "", "", EventStatusEnum.Done);

                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                }
                if (updateFetchDataStatus)
                {
                    FENROBEXDataFetcherManager.UpdateConnectionsStatusToFailed(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Feeds one result into the phasor being built for each original parameter it maps to.
        /// When a phasor has all its parts, it is emitted into phasorValues and its entry is
        /// cleared. Results with no mapping are ignored.
        /// </summary>
        private void UnionDataForPhasorChart(MeasurementParameterAndValue paramAndValue, TelroLor.PQZDateTime time, Dictionary<MeasurementParameterBase, DataForPhasorChart> phasorChartData, Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping, ref List<Tuple<MeasurementParameterAndValue, TelroLor.PQZDateTime>> phasorValues)
        {
            HashSet<MeasurementParameterBase> originalParams;
            if (phasorAndAmpParamTpOriginalMapping.TryGetValue(paramAndValue.MeasurementParameter, out originalParams))
            {
                foreach (MeasurementParameterBase originalParam in originalParams)
                {
                    DataForPhasorChart phasorData;
                    // An entry is created the first time any part is seen for an original.
                    if (!phasorChartData.TryGetValue(originalParam, out phasorData))
                    {
                        phasorData = new DataForPhasorChart();
                        phasorChartData[originalParam] = phasorData;
                    }

                    var standLastRset = paramAndValue.MeasurementParameter as StandardMeasurementParameter;
                    // A non-standard parameter ends the whole method, not just this original, and
                    // leaves the new empty entry in the dictionary.
                    if (standLastRset == null)
                    {
                        return;
                    }
                    // Angle results set the angle. Harmonic and interharmonic list results also
                    // set the angle and, on phase L1, the V1 phase. Any other group sets the
                    // amplitude. Values that are not a single float are ignored.
                    if (standLastRset.Group == Group.Angle)
                    {
                        var obj = paramAndValue.MeasurementValue as FENROBEXValue<float>;
                        if (obj != null)
                            phasorData.UpdtaeAngValue(time, obj.Value);
                    }
                    else if (standLastRset.Group == Group.HarmnicsList || standLastRset.Group == Group.InterHarmnicsList)
                    {
                        var param = (paramAndValue.MeasurementParameter as NetworkFeederMeasurementParameter);
                        var obj = paramAndValue.MeasurementValue as FENROBEXValue<float>;
                        if (obj != null)
                        {
                            phasorData.UpdtaeAngValue(time, obj.Value);

                            if (param.Phase == PhaseMeasurementEnum.L1)
                                phasorData.UpdateV1Phase(time, obj.Value);
                        }
                    }
                    else
                    {
                        var obj = paramAndValue.MeasurementValue as FENROBEXValue<float>;
                        if (obj != null)
                            phasorData.UpdtaeAmpValue(time, obj.Value);
                    }

                    // Whether a phasor is full is decided inside DataForPhasorChart, and the time
                    // stored with the emitted phasor comes from phasorData.Time.
                    if (phasorData.IsFull)
                    {
                        BaseValue value = phasorData.GetPhasorAmpAngValue();
                        MeasurementParameterAndValue phasorValue = new MeasurementParameterAndValue(originalParam, value, PQZStatus.OK);
                        phasorValues.Add(new Tuple<MeasurementParameterAndValue, TelroLor.PQZDateTime>(phasorValue, phasorData.Time));
                        // Removing the entry means a later part for the same original starts a new
                        // phasor instead of overwriting the finished one.
                        phasorChartData.Remove(originalParam);
                    }
                }
            }
        }

    }
}
