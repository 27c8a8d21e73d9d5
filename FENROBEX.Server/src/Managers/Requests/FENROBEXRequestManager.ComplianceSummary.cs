/*
 * Answers compliance requests for one component. Each handler first resolves the component from
 * objectGuid through SolsaVelsManager.Instance. If the component is not hosted locally, the
 * unchanged request is forwarded with SendOperationRequestToRemoteServer. For a local component,
 * the handler reads its parameters from the operation configuration and asks
 * FENROBEXComplianceManager.Instance to compute the results. It then packs the returned strings
 * and task metadata into a new ConfigurationParameterAndValueContainer inside an
 * OperationResponseRecord. Exceptions are turned into status-only responses instead of
 * propagating, so the caller always receives a record.
 */
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.PowerQuality;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using System.Diagnostics.Eventing.Reader;
using FENROBEX.Service;
using FENROBEX.Server.Managers.Compliance;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Computes one compliance string for a measure point and returns it with the task's client
        /// info and event class list. The requested range may first be replaced by a synchronized
        /// range chosen by the compliance manager. objectGuid must carry a value, because .Value is
        /// read before anything else.
        /// </summary>
        private FENROBEXRecordBase RunComplianceOnComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase resultRecord = null;
            FENROBEXLocalComponent localComponent = null;
            // A false result sends the whole request to the remote server in the else branch at
            // the end, rather than producing an error status here.
            bool isValidComponent = SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out localComponent);

            if (isValidComponent)
            {
                try
                {
                    // The event class passed to the compliance manager is fixed at 1 and is not
                    // read from the request.
                    uint eventClassId = 1;
                    // voltageRange and minimalVoltage start at zero and are only overwritten by
                    // the optional TryGetConfigurationValue reads below.
                    double voltageRange = 0.0;
                    byte minimalVoltage = 0;

                    // Start time, end time, task name and measure point are read with
                    // GetConfigurationValue, unlike the optional parameters below. Any exception
                    // raised while reading them is caught by the handlers at the end of the try
                    // block.
                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Start_Time);
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.End_Time);
                    string taskName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.Compliance_Task_Name);
                    uint mesurmentPoint = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.Measure_Point_ID);
                    // isUseMinimalVoltage depends only on whether a voltage range was supplied,
                    // not on its value. Whether minimalVoltage was supplied is never checked.
                    bool isUseMinimalVoltage = operationConfiguration.TryGetConfigurationValue<double>(StandardConfigurationEnum.Compliance_ParameterForFull_VoltageRange, out voltageRange);
                    operationConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.Compliance_ParameterForFull_MinimalVoltage, out minimalVoltage);
                    bool extendSearch;
                    // When the request carries no Extend_Search value, searching is extended by
                    // default.
                    if (!operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.Extend_Search, out extendSearch))
                        extendSearch = true;

                    // The cast uses as, so a stored configuration of another type becomes null and
                    // is passed on as null.
                    ConfigurationParameterAndValue lastConfiguration = localComponent.GetLastConfiguration(StandardConfigurationEnum.Compliance_Task_Text_Data) as ConfigurationParameterAndValue;
                    ComplianceData complianceData = null;
                    TimeSpan syncTime;
                    PQZDateTime syncStartTime;
                    PQZDateTime syncEndTime;
                    // If syncing is needed, the manager supplies complianceData together with a
                    // new start and end that replace the requested range. Otherwise complianceData
                    // is the one returned by this check, and the requested range is used
                    // unchanged.
                    if (FENROBEXComplianceManager.Instance.IsSyncComplianceRequaired(localComponent, taskName, startTime.TicksTelroLor, endTime.TicksTelroLor, extendSearch, out complianceData))
                    {
                        FENROBEXComplianceManager.Instance.GetComplianceDataAndSyncTimeRange(localComponent, taskName, startTime.TicksTelroLor, endTime.TicksTelroLor, out complianceData, out syncTime, out syncStartTime, out syncEndTime);
                    }
                    else
                    {
                        syncStartTime = startTime;
                        syncEndTime = endTime;
                    }

                    Dictionary<uint, uint> feederToNetworkMapping;
                    uint networkId;
                    // The feeder-to-network mapping is sampled over the last second of the
                    // effective range, so the network in force at its end is the one that counts.
                    // For example, an effective end of 12:00:00 gives a mapping window from
                    // 11:59:59 to 12:00:00.
                    PQZDateTime mappingStartTime = syncEndTime - PQZTimeSpan.FromSeconds(1d);
                    localComponent.GetElectricalMappingFeederToNetwork(mappingStartTime.TicksTelroLor, syncEndTime.TicksTelroLor, out feederToNetworkMapping);
                    // A measure point missing from the mapping, or mapped to network 0, ends the
                    // request here with COMPLIANCE_MEASURE_POINT_WITHOUT_NETWORK and no payload.
                    // Nothing is logged on this early return.
                    if (!feederToNetworkMapping.TryGetValue(mesurmentPoint, out networkId) || networkId == 0)
                    {
                        resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMPLIANCE_MEASURE_POINT_WITHOUT_NETWORK, null);
                        return resultRecord;
                    }

                    // The effective range, the resolved network and the voltage options are all
                    // handed over as read. lastConfiguration may be null when the component has no
                    // matching stored configuration.
                    string complianceResult = FENROBEXComplianceManager.Instance.GetComplianceInExactTimeForMsrPoint(localComponent, taskName, syncStartTime.TicksTelroLor, syncEndTime.TicksTelroLor, eventClassId, networkId, mesurmentPoint, isUseMinimalVoltage, voltageRange, minimalVoltage, lastConfiguration);

                    string perClient;
                    Version clientVersion;
                    // The task's PER info and client version are looked up by task name.
                    // clientVersion.ToString() is called on the result below.
                    FENROBEXComplianceManager.Instance.GetTaskData(taskName, out perClient, out clientVersion);

                    // The single result is wrapped in a list so that it travels as a VSTRING list
                    // under Compliance_Return_Standard_Summary. This is the same key the summary
                    // handlers use for their result lists.
                    List<string> complianceResults = new List<string>();
                    complianceResults.Add(complianceResult);

                    // The response container is built up in a fixed order: the summary, the PER
                    // info, the client version, and then the event class mapping.
                    ConfigurationParameterAndValueContainer complianceConfiguration = new ConfigurationParameterAndValueContainer();
                    FENROBEXValue<ListValuesContainer<string>> complianceSummary = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(complianceResults), FENROBEXType.VSTRING);
                    ConfigurationParameterAndValue complianceConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Summary, complianceSummary);
                    complianceConfiguration.Add(complianceConf);

                    FENROBEXValue<string> perClientFENROBEXValue = new FENROBEXValue<string>(perClient, FENROBEXType.STRING);
                    complianceConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Client_PER_Info, perClientFENROBEXValue);
                    complianceConfiguration.Add(complianceConf);

                    FENROBEXValue<string> clientVersionString = new FENROBEXValue<string>(clientVersion.ToString(), FENROBEXType.STRING);
                    complianceConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Client_Version_Info, clientVersionString);
                    complianceConfiguration.Add(complianceConf);

                    // The event IDs come from whichever complianceData the sync check or the sync
                    // step produced, and are sent as a VUINT4 list.
                    FENROBEXValue<ListValuesContainer<uint>> complianceEventClass = new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(complianceData.EventsIDForCompliance), FENROBEXType.VUINT4);
                    complianceConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Event_Class_Mapping, complianceEventClass);
                    complianceConfiguration.Add(complianceConf);

                    // On success the record type is fixed to ComplianceOnComponentOperationMethod,
                    // while the error paths below echo the incoming operationType.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.ComplianceOnComponentOperationMethod, complianceConfiguration);
                }
                catch (ErrorException err)
                {
                    // The ErrorException's own status is returned to the caller, with no payload.
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, err.ErrorStatus, null);
                    // The too-long binary investigation status is recorded only through the
                    // compliance manager's event writer. Every other ErrorException status is
                    // written to the message log as an error, together with the exception text.
                    if (err.ErrorStatus == PQZStatus.COMPLIANCE_TOO_LONG_CALCULATION_TIME_DUE_BINARY_INVESTIGATION)
                        FENROBEXComplianceManager.WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(localComponent, err);
                    else
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + err + ". Error Status : " + err.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other exception is reported to the caller as GENERAL_ERROR, and its full
                    // text is written to the log.
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
                resultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);

            // resultRecord is always assigned before this point: by the success path, a catch
            // block, or the remote forward.
            return resultRecord;
        }

        /// <summary>
        /// Returns the transient and steady compliance result lists for one measure point over
        /// exactly the requested range. There is no sync step and no Extend_Search handling.
        /// objectGuid must carry a value, because .Value is read first.
        /// </summary>
        private FENROBEXRecordBase GetComplianceSummary(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase resultRecord = null;
            FENROBEXLocalComponent localComponent = null;
            bool isValidComponent = SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out localComponent);

            if (isValidComponent)
            {
                try
                {
                    // The event class is again fixed at 1.
                    uint eventClassId = 1;

                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Start_Time);
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.End_Time);
                    string taskName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.Compliance_Task_Name);
                    uint mesurmentPoint = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.Measure_Point_ID);
                    // Compliance_Decode_Investigation is read with GetConfigurationValue, like the
                    // other parameters here. It changes both the calculation and which lists the
                    // response carries.
                    bool decodeInvestigationTables = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.Compliance_Decode_Investigation);

                    Dictionary<uint, uint> feederToNetworkMapping;
                    uint networkId;
                    // This uses the same one-second mapping window as above, but anchored to the
                    // requested end time, since nothing adjusts the range here.
                    PQZDateTime mappingStartTime = endTime - PQZTimeSpan.FromSeconds(1d);
                    localComponent.GetElectricalMappingFeederToNetwork(mappingStartTime.TicksTelroLor, endTime.TicksTelroLor, out feederToNetworkMapping);
                    // A measure point without a non-zero network returns
                    // COMPLIANCE_MEASURE_POINT_WITHOUT_NETWORK before any compliance calculation
                    // runs.
                    if (!feederToNetworkMapping.TryGetValue(mesurmentPoint, out networkId) || networkId == 0)
                    {
                        resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMPLIANCE_MEASURE_POINT_WITHOUT_NETWORK, null);
                        return resultRecord;
                    }

                    List<string> forTransientResult;
                    List<string> forSteadyResult;
                    // The manager fills two separate lists: one for transient results and one for
                    // steady results.
                    FENROBEXComplianceManager.Instance.GetComplianceInTimeRangeForMsrPoint(localComponent, taskName, startTime.TicksTelroLor, endTime.TicksTelroLor, eventClassId, networkId, mesurmentPoint, decodeInvestigationTables, out forTransientResult, out forSteadyResult);

                    string perClient;
                    Version clientVersion;
                    FENROBEXComplianceManager.Instance.GetTaskData(taskName, out perClient, out clientVersion);

                    ConfigurationParameterAndValueContainer complianceSummaryConfiguration = new ConfigurationParameterAndValueContainer();
                    // The transient list is placed in the response under
                    // Compliance_Return_Transient_Summary on every successful call.
                    FENROBEXValue<ListValuesContainer<string>> complianceSummary = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(forTransientResult), FENROBEXType.VSTRING);
                    ConfigurationParameterAndValue complianceSummaryConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Transient_Summary, complianceSummary);
                    complianceSummaryConfiguration.Add(complianceSummaryConf);

                    // When investigation tables are decoded, the steady list is left out entirely
                    // and the client receives only the transient summary. Otherwise the steady
                    // list goes under Compliance_Return_Standard_Summary.
                    if (!decodeInvestigationTables)
                    {
                        FENROBEXValue<ListValuesContainer<string>> complianceSteadySummary = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(forSteadyResult), FENROBEXType.VSTRING);
                        ConfigurationParameterAndValue complianceSteadySummaryConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Summary, complianceSteadySummary);
                        complianceSummaryConfiguration.Add(complianceSteadySummaryConf);
                    }

                    FENROBEXValue<string> perClientFENROBEXValue = new FENROBEXValue<string>(perClient, FENROBEXType.STRING);
                    // The variable clientVersionFENROBEXValue first holds the
                    // Compliance_Client_PER_Info entry. It is then reused for the
                    // Compliance_Client_Version_Info entry.
                    ConfigurationParameterAndValue clientVersionFENROBEXValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Client_PER_Info, perClientFENROBEXValue);
                    complianceSummaryConfiguration.Add(clientVersionFENROBEXValue);

                    FENROBEXValue<string> clientVersionString = new FENROBEXValue<string>(clientVersion.ToString(), FENROBEXType.STRING);
                    clientVersionFENROBEXValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Client_Version_Info, clientVersionString);
                    complianceSummaryConfiguration.Add(clientVersionFENROBEXValue);

                    // No status is passed here, unlike the full-summary handlers, and the record
                    // type is fixed to ComplianceSummaryOnComponentOperationMethod.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.ComplianceSummaryOnComponentOperationMethod, complianceSummaryConfiguration);
                }
                catch (ErrorException err)
                {
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, err.ErrorStatus, null);
                    // Error handling matches the first handler: the status is echoed back, and the
                    // too-long investigation case goes to the event writer instead of the log.
                    if (err.ErrorStatus == PQZStatus.COMPLIANCE_TOO_LONG_CALCULATION_TIME_DUE_BINARY_INVESTIGATION)
                        FENROBEXComplianceManager.WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(localComponent, err);
                    else
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + err + ". Error Status : " + err.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
                resultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);

            return resultRecord;
        }

        /// <summary>
        /// Builds a full compliance summary for a measure point over the requested range. It
        /// accepts optional invalid ranges and a byte-stream flag. The calculation's status is
        /// returned in the response even when it is not OK, but results are attached only for OK or
        /// COMPLIANCE_EXTENDED_RANGE_IN_LOCAL_SERVER.
        /// </summary>
        private FENROBEXRecordBase GetComplianceFullSummary(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase resultRecord = null;
            FENROBEXLocalComponent localComponent = null;
            bool isValidComponent = SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out localComponent);

            if (isValidComponent)
            {
                try
                {
                    // The event class is fixed at 1, as in the other handlers.
                    uint eventClassId = 1;

                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Start_Time);
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.End_Time);
                    bool extendSearch;
                    // When the request carries no Extend_Search value, searching is extended by
                    // default.
                    if (!operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.Extend_Search, out extendSearch))
                        extendSearch = true;

                    ListValuesContainer<long> invalidStartTimesFENROBEX;
                    ListValuesContainer<long> invalidEndTimesFENROBEX;
                    List<TimeRangeInTicks> invalidRanges = null;
                    // Invalid ranges are built only when both the start list and the end list are
                    // present and have the same count. They are paired by index: starts [100, 500]
                    // with ends [200, 600] give the ranges 100 to 200 and 500 to 600.
                    if (operationConfiguration.TryGetConfigurationValue<ListValuesContainer<long>>(StandardConfigurationEnum.Compliance_Invalid_Start_Time, out invalidStartTimesFENROBEX) &&
                        operationConfiguration.TryGetConfigurationValue<ListValuesContainer<long>>(StandardConfigurationEnum.Compliance_Invalid_End_Time, out invalidEndTimesFENROBEX))
                    {
                        // If the counts differ, or either list is missing, invalidRanges stays
                        // null and is passed on as null, not as an empty list.
                        if (invalidStartTimesFENROBEX.Count == invalidEndTimesFENROBEX.Count)
                        {
                            invalidRanges = new List<TimeRangeInTicks>();
                            for (int i = 0; i < invalidStartTimesFENROBEX.Count; i++)
                            {
                                invalidRanges.Add(new TimeRangeInTicks(invalidStartTimesFENROBEX[i], invalidEndTimesFENROBEX[i]));
                            }
                        }
                    }
                    // The last stored Compliance_Task_Text_Data configuration, or null, is handed
                    // to the full-summary calculation.
                    ConfigurationParameterAndValue lastConfiguration = localComponent.GetLastConfiguration(StandardConfigurationEnum.Compliance_Task_Text_Data) as ConfigurationParameterAndValue;

                    bool byteStreamTask = false;
                    // Is_Byte_Stream_Task is optional and its presence is not checked. Its value
                    // is passed straight to the calculation.
                    operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.Is_Byte_Stream_Task, out byteStreamTask);
                    string taskName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.Compliance_Task_Name);
                    uint mesurmentPoint = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.Measure_Point_ID);

                    List<string> complianceInTimeRangeForMsrPointContainer;
                    // For this calculation the manager reports its outcome as a returned status.
                    // The result list is only read below when that status allows it.
                    PQZStatus status = FENROBEXComplianceManager.Instance.GetFullSummaryComplianceInTimeRangeForMsrPoint(localComponent, taskName, startTime.TicksTelroLor, endTime.TicksTelroLor, extendSearch, byteStreamTask, eventClassId, mesurmentPoint, out complianceInTimeRangeForMsrPointContainer, invalidRanges, lastConfiguration);

                    // The task data and the XML additional info are looked up by task name,
                    // independently of the calculation's outcome.
                    ComplianceData complianceData = FENROBEXComplianceManager.Instance.GetComplianceData(taskName);
                    string xmlData = FENROBEXComplianceManager.Instance.GetComplianceAdditionalInfo(taskName, true);

                    ConfigurationParameterAndValueContainer complianceStandardSummaryConfiguration = new ConfigurationParameterAndValueContainer();

                    // Only these two statuses add any payload. Any other status produces a
                    // response that carries that status and an empty container.
                    if (status == PQZStatus.OK || status == PQZStatus.COMPLIANCE_EXTENDED_RANGE_IN_LOCAL_SERVER)
                    {
                        FENROBEXValue<ListValuesContainer<string>> complianceSummary = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(complianceInTimeRangeForMsrPointContainer), FENROBEXType.VSTRING);
                        ConfigurationParameterAndValue complianceSummaryConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Summary, complianceSummary);
                        complianceStandardSummaryConfiguration.Add(complianceSummaryConf);

                        // The event class mapping is added only when task data was found for the
                        // task name.
                        if (complianceData != null)
                        {
                            FENROBEXValue<ListValuesContainer<uint>> complianceEventClass = new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(complianceData.EventsIDForCompliance), FENROBEXType.VUINT4);
                            ConfigurationParameterAndValue complianceEventClassConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Event_Class_Mapping, complianceEventClass);
                            complianceStandardSummaryConfiguration.Add(complianceEventClassConf);
                        }

                        // The XML additional info is sent under
                        // Compliance_Return_Standard_Client_Name_Version.
                        FENROBEXValue<string> clientNameVersion = new FENROBEXValue<string>(xmlData, FENROBEXType.STRING);
                        ConfigurationParameterAndValue clientNameVersionConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Client_Name_Version, clientNameVersion);
                        complianceStandardSummaryConfiguration.Add(clientNameVersionConf);

                        // The value stored under Compliance_Return_Standard_Client_Type is derived
                        // from the task's event IDs. PowerQualityEngine builds the compliance
                        // event mapping, and EventsMappingUtility renders it as a string.
                        FENROBEXValue<string> perClientFENROBEXValue = new FENROBEXValue<string>(EventsMappingUtility.GetEventClassToConfsString(PowerQualityEngine.GetComplianceEventMapping(complianceData.EventsIDForCompliance), true), FENROBEXType.STRING);
                        ConfigurationParameterAndValue clientVersionFENROBEXValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Client_Type, perClientFENROBEXValue);
                        complianceStandardSummaryConfiguration.Add(clientVersionFENROBEXValue);
                    }
                    // Unlike the first two handlers, this record carries the status from the
                    // calculation, so clients can tell a plain OK from an extended range.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.ComplianceFullSummaryOnComponentOperationMethod, status, complianceStandardSummaryConfiguration);
                }
                catch (ErrorException err)
                {
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, err.ErrorStatus, null);
                    // Error handling matches the other handlers: the status is echoed back, and
                    // the too-long investigation case goes to the event writer instead of the log.
                    if (err.ErrorStatus == PQZStatus.COMPLIANCE_TOO_LONG_CALCULATION_TIME_DUE_BINARY_INVESTIGATION)
                        FENROBEXComplianceManager.WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(localComponent, err);
                    else
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + err + ". Error Status : " + err.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
                resultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);

            // This information message is logged on every path, including remote forwarding and
            // errors.
            WriteMessageLog("Return compliance", EventLogEntryType.Information);
            return resultRecord;
        }

        /// <summary>
        /// Builds a full compliance summary from a compliance task carried in the request itself,
        /// rather than one looked up by name. It works on the component at objectGuid together with
        /// a second local component identified by Compliance_Source_ID.
        /// </summary>
        private FENROBEXRecordBase GetPriredorComplianceFullSummary(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase resultRecord = null;
            Guid targetComponentGuid = Guid.Empty;
            // The TryParse result is ignored. An unparsable Compliance_Source_ID leaves
            // targetComponentGuid as Guid.Empty, and that value still goes to the lookup.
            Guid.TryParse(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.Compliance_Source_ID), out targetComponentGuid);
            FENROBEXLocalComponent localComponent = null;
            FENROBEXLocalComponent targetLocalComponent = null;
            bool isValidComponent = SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out localComponent);
            // Both components must be local. If either lookup fails, the whole request is
            // forwarded to the remote server.
            isValidComponent = isValidComponent && SolsaVelsManager.Instance.TryGetLocalComponent(targetComponentGuid, out targetLocalComponent);

            if (isValidComponent)
            {
                try
                {
                    uint eventClassId = 1;
                    // Investigation tables are never decoded on this path.
                    bool decodeInvestigationTables = false;

                    // The task is parsed from the Compliance_Task string in the request. The XML
                    // additional info below is derived from this parsed task, not from any stored
                    // task data.
                    ComplianceData complianceData = PowerQualityUtility.ParseComplianceString(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.Compliance_Task));
                    PQZDateTime reqStartTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Start_Time);
                    PQZDateTime reqEndTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.End_Time);
                    // A separate valid range is read alongside the requested range, and both are
                    // passed to the calculation as ticks.
                    PQZDateTime validStartTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Compliance_Valid_Start_Time);
                    PQZDateTime validEndTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Compliance_Valid_End_Time);
                    uint mesurmentPoint = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.Measure_Point_ID);
                    // A second measure point ID is read from Compliance_Source_Measure_Point_ID
                    // and passed alongside mesurmentPoint.
                    uint sourceMesurmentPoint = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.Compliance_Source_Measure_Point_ID);

                    // lastConfiguration is taken from the component at objectGuid, not from the
                    // target component.
                    ConfigurationParameterAndValue lastConfiguration = localComponent.GetLastConfiguration(StandardConfigurationEnum.Compliance_Task_Text_Data) as ConfigurationParameterAndValue;

                    List<string> complianceInTimeRangeForMsrPointContainer;
                    // As in GetComplianceFullSummary, the outcome is a returned status. The result
                    // list is only read when that status allows it.
                    PQZStatus status = FENROBEXComplianceManager.Instance.GetPriredorFullSummaryComplianceInTimeRangeForMsrPoint(localComponent, targetLocalComponent, complianceData, reqStartTime.TicksTelroLor, reqEndTime.TicksTelroLor, validStartTime.TicksTelroLor, validEndTime.TicksTelroLor, decodeInvestigationTables, eventClassId, mesurmentPoint, sourceMesurmentPoint, out complianceInTimeRangeForMsrPointContainer, lastConfiguration); 
                    string xmlData = ComplianceAdditionalConfUtility.GetXMLComplianceString(complianceData.AdditionalReportInfo, true);

                    ConfigurationParameterAndValueContainer complianceSummaryConfiguration = new ConfigurationParameterAndValueContainer();

                    // Results are attached only for OK or
                    // COMPLIANCE_EXTENDED_RANGE_IN_LOCAL_SERVER.
                    if (status == PQZStatus.OK || status == PQZStatus.COMPLIANCE_EXTENDED_RANGE_IN_LOCAL_SERVER)
                    {
                        FENROBEXValue<ListValuesContainer<string>> complianceSummary = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(complianceInTimeRangeForMsrPointContainer), FENROBEXType.VSTRING);
                        ConfigurationParameterAndValue complianceSummaryConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Summary, complianceSummary);
                        complianceSummaryConfiguration.Add(complianceSummaryConf);
                    }

                    // The client name and version XML is added for every status, unlike in
                    // GetComplianceFullSummary, where it is added only on success.
                    FENROBEXValue<string> clientNameVersion = new FENROBEXValue<string>(xmlData, FENROBEXType.STRING);
                    ConfigurationParameterAndValue clientNameVersionConf = new ConfigurationParameterAndValue(StandardConfigurationEnum.Compliance_Return_Standard_Client_Name_Version, clientNameVersion);
                    complianceSummaryConfiguration.Add(clientNameVersionConf);
                    
                    // The record type is fixed to the Priredor operation, and it carries the
                    // status returned by the calculation.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.GetPriredorComplianceFullSummaryOnComponentOperationMethod, status, complianceSummaryConfiguration);
                }
                catch (ErrorException err)
                {
                    // Error handling matches the other handlers: the status is echoed back, and
                    // the too-long investigation case goes to the event writer instead of the log.
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, err.ErrorStatus, null);
                    if (err.ErrorStatus == PQZStatus.COMPLIANCE_TOO_LONG_CALCULATION_TIME_DUE_BINARY_INVESTIGATION)
                        FENROBEXComplianceManager.WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(localComponent, err);
                    else
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + err + ". Error Status : " + err.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other exception becomes GENERAL_ERROR with no payload, and its full text
                    // is logged.
                    resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
                resultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);

            // This information message is logged on every path, including remote forwarding and
            // errors.
            WriteMessageLog("Return compliance", EventLogEntryType.Information);
            return resultRecord;
        }
    }
}
