using Common.Logging;
using Npgsql;
using FENROBEX.AddOn.HostView;
using FENROBEX.CommonTask;
using FENROBEX.Compression;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZIP;
using FENROBEX.Security;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Service;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Queues a recalculation of a local component's history and reports success at once. The
        /// work runs later on the thread pool, so the response only means the request was accepted
        /// and logged as an event, not that any data was recalculated.
        /// </summary>
        private FENROBEXRecordBase RecalculateData(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output = null;

            FENROBEX.Server.Components.FENROBEXLocalComponent comp;
            // objectGuid must have a value here: .Value is read before the try block, so a null
            // would propagate to the caller instead of becoming a response record.
            if (FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp) == true)
            {
                try
                {
                    PQZDateTime recalculateStartTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_START_TIME);
                    PQZDateTime recalculateEndTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_END_TIME);

                    // The three flags select which kinds of history are recalculated; they are
                    // passed to the history-calculation manager together with the whole
                    // configuration and are also used below to describe the request in the event.
                    bool isResolution1Recalc = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1);
                    bool isEventRecalc = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_EVENTS);
                    bool isComplianceRecalc = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_COMPLIANCE);

                    // The insert is not awaited, so it runs after this method may have returned,
                    // and an exception thrown inside it is not caught by the catch blocks below
                    // and does not change the response.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        FENROBEX.Server.Managers.HistoryCalc.FENROBEXHistoryCalcManager.Instance.InsertRecordForRecalculate(comp, recalculateStartTime.TicksTelroLor, recalculateEndTime.TicksTelroLor, isResolution1Recalc, isEventRecalc, isComplianceRecalc, operationConfiguration);
                    }
                    );

                    // Builds a comma-separated description for the event. For example, with
                    // resolution 1 and compliance set and events not set, the text becomes
                    // "parameters, compliance, " and then "parameters, compliance" once the
                    // trailing separator is cut.
                    string isRecalculateParametersInfo = string.Empty;
                    if (isResolution1Recalc == true)
                    {
                        isRecalculateParametersInfo += "parameters, ";
                    }
                    if (isEventRecalc == true)
                    {
                        isRecalculateParametersInfo += "events, ";
                    }
                    if (isComplianceRecalc == true)
                    {
                        isRecalculateParametersInfo += "compliance, ";
                    }
                    else
                    {
                        isRecalculateParametersInfo += "parameters, ";
                    }

                    // The compliance if/else always appends one entry, so the string is never
                    // empty here and removing its last two characters (the final ", ") cannot go
                    // out of range.
                    isRecalculateParametersInfo = isRecalculateParametersInfo.Remove(isRecalculateParametersInfo.Length - 2, 2);

                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    // The event stores the description and both times as text in this order,
                    // together with the user name resolved from the session, so the event log
                    // shows who asked for which range.
                    SystemEvent evt = new SystemEvent(objectGuid.Value, EventClass.DataFetcher_Recalculate, PQZDateTime.UtcNowTelroLor, new List<string>() { isRecalculateParametersInfo, recalculateStartTime.ToString(), recalculateEndTime.ToString() }, (byte)30, string.Empty, userName, "", "", EventStatusEnum.New);
                    FENROBEX.Server.Managers.Events.FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);

                    // Success uses the dedicated recalculate response type rather than echoing the
                    // request's operation type, while failures below echo operationType.
                    output = new OperationResponseRecord(objectGuid, OperationType.Recalculate_Operation_Successful_Response, null);
                }
                catch (ErrorException errorex)
                {
                    // An ErrorException carries its own status, which is returned to the caller
                    // unchanged and also logged.
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // No local component has this GUID, so the request is forwarded as received and
                // the remote server's answer is returned as is.
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Stops recalculation for a local component and clears what was queued for it. The order
        /// matters: the component is marked as not recalculating, any historical fetch is stopped,
        /// running history calculation is given a short time to finish, and only then is the old
        /// recalculation cleared and the stop flag reset.
        /// </summary>
        private FENROBEXRecordBase ClearRecalculateData(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output = null;
            FENROBEX.Server.Components.FENROBEXLocalComponent comp;
            if (FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp) == true)
            {
                try
                {
                    // Writing IS_RECALCULATING as false into the component's configuration,
                    // stamped with the current UTC time, is done before anything is stopped.
                    ConfigurationParameterAndValueContainer configsToDisableRecalcForComp = new ConfigurationParameterAndValueContainer();
                    configsToDisableRecalcForComp.AddParamWithValue(StandardConfigurationEnum.IS_RECALCULATING, false);
                    comp.SetConfigurations(configsToDisableRecalcForComp, PQZDateTime.UtcNowTelroLor, string.Empty);

                    bool isLicensed;
                    if (comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.SERIAL_NUMBER_IS_LICENSED, out isLicensed) == true)
                    {
                        ((FENROBEX.Server.Components.FENROBEXPhysicalComponent)comp).IsNeedToStopHistoricalDataFetch = true;
                        // Blocks until the fetch has stopped, so the refetch info flag below is
                        // only set once no fetch is running. The stop step only runs when the
                        // licence flag exists in the last configuration, whatever its value, and
                        // it assumes the local component is a FENROBEXPhysicalComponent. Any other type
                        // makes the cast throw, which gives InternalServerError.
                        FENROBEX.Server.Managers.DataFetcher.FENROBEXDataFetcherManager.Instance.StopFetchHistoricalData(((FENROBEX.Server.Components.FENROBEXPhysicalComponent)comp)).Wait();
                        ((FENROBEX.Server.Components.FENROBEXPhysicalComponent)comp).IsNeedToClearRefetchInfo = true;
                    }

                    int sleepCount;
                    // Waits while the component still reports historical calculation, checking
                    // once a second. sleepCount runs 0, 1, 2, 3, so at most four sleeps (about
                    // four seconds) happen; after that the method goes on even if the calculation
                    // is still running.
                    for (sleepCount = 0; comp.IsComponentCalcHistorical && sleepCount <= 3; sleepCount++)
                    {
                        Thread.Sleep(1000);
                    }

                    // Clearing happens only after the fetch has been stopped and the wait above
                    // has ended, so no new fetch is started for this component between those
                    // steps.
                    FENROBEX.Server.Managers.HistoryCalc.FENROBEXHistoryCalcManager.Instance.ClearOldRecalculate(comp);

                    // The stop request is lifted after the clear so later fetches can run again;
                    // if any step above throws, this line is skipped and the flag stays as it was.
                    comp.IsNeedToStopHistoricalDataFetch = false;

                    output = new OperationResponseRecord(objectGuid, OperationType.Recalculate_Clear_Operation_Successful_Response, null);
                }
                catch (ErrorException errorex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Returns, as XML in the TAG_MAP configuration of the response, the tags and values the
        /// session may see. Admin sessions get the full tag map; other sessions get a map built
        /// from the permission rules for the requested level.
        /// </summary>
        private FENROBEXRecordBase GetTagsAndValuesFromPermission(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    // READER is used unless the request carries PERMISSION_LEVEL_TO_GET, whose
                    // byte is cast directly to PermissionLevel.
                    PermissionLevel level = PermissionLevel.READER;
                    byte permmissionLevelToSend;
                    if (operationConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.PERMISSION_LEVEL_TO_GET, out permmissionLevelToSend) == true)
                    {
                        level = (PermissionLevel)permmissionLevelToSend;
                    }

                    string tagsXML = string.Empty;
                    // For an admin session the requested level is not used; the tag map manager
                    // builds the XML for the session itself.
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID) == true)
                    {
                        tagsXML = FENROBEXTagManager.Instance.GetTagMapXML(sessionID);
                    }
                    else
                    {
                        //user is logged to qs + limit of levels this user can see
                        Dictionary<ConfigurationParameterBase, List<BaseValue>> tagsInXMLFormat = FENROBEXSecurityManager.Instance.GetRulsOfPermission(sessionID, level);

                        // Each permission rule becomes one tag entry: the parameter as key, and as
                        // value the allowed value list paired with a NoValue of that parameter's
                        // type.
                        TagMap map = new TagMap();

                        foreach (KeyValuePair<ConfigurationParameterBase, List<BaseValue>> kvp in tagsInXMLFormat)
                        {
                            ConfigurationValuesAndComponents valueOfPermConfig = new ConfigurationValuesAndComponents(kvp.Value, new NoValue(kvp.Key.ParameterType));
                            map.AddTagConfiguration(kvp.Key, valueOfPermConfig);
                        }

                        tagsXML = map.GetXMLString();
                    }

                    // The response carries only the XML string; an empty or rule-less result still
                    // returns OK with whatever XML the map produced.
                    ConfigurationParameterAndValueContainer returnConfigurations = new ConfigurationParameterAndValueContainer();
                    returnConfigurations.AddParamWithValue(StandardConfigurationEnum.TAG_MAP, tagsXML);

                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, returnConfigurations);
                }
                catch (ErrorException errorex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Checks that the server can write into the folder given in FETCH_PQ_CONFIG_FOLDER_PATH by
        /// creating and deleting a temporary file there. A folder that did not exist is created for
        /// the test and removed again afterwards.
        /// </summary>
        private FENROBEXRecordBase ValidateWritePermissionPath(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    ConfigurationParameterAndValueContainer returnConfigurations = new ConfigurationParameterAndValueContainer();

                    string path = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.FETCH_PQ_CONFIG_FOLDER_PATH);

                    try
                    {
                        bool wasNotExist = false;

                        try
                        {
                            // Both calls only validate: the Uri constructor needs an absolute path
                            // such as "C:\\data", so a relative path like "data" throws, and
                            // GetFullPath rejects malformed paths. Neither result is kept.
                            Uri pathFormat = new Uri(path);
                            Path.GetFullPath(path);
                        }
                        catch (Exception ex)
                        {
                            // The inner catches below only handle access and IO errors, so this
                            // ErrorException reaches the outer catch, which logs it and returns
                            // Invalid_Path.
                            throw new ErrorException(PQZStatus.Invalid_Path, "");
                        }

                        // wasNotExist records that the folder is created only for this test, so it
                        // can be deleted again once the write has succeeded.
                        if (!Directory.Exists(path))
                        {
                            wasNotExist = true;
                            Directory.CreateDirectory(path);
                        }

                        // A new GUID as file name makes a clash with an existing file in the
                        // target folder unlikely.
                        string tempFilePath = Path.Combine(path, Guid.NewGuid() + ".txt");

                        // The empty using block disposes the stream straight away, releasing the
                        // file handle so the delete that follows can succeed.
                        using (File.Create(tempFilePath))
                        {
                        }

                        File.Delete(tempFilePath);

                        // Directory.Delete without the recursive flag only removes an empty
                        // folder, which it is again once the temporary file has been deleted.
                        if (wasNotExist == true)
                        {
                            Directory.Delete(path);
                        }
                    }
                    catch (UnauthorizedAccessException unauthex)
                    {
                        // These two early returns bypass the outer catches, so access and IO
                        // failures are answered without a log entry; an access failure returns the
                        // empty configuration container, an IO failure returns null.
                        return new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_Write_On_Target_Location_Permission, returnConfigurations);
                    }
                    catch (IOException ioex)
                    {
                        return new OperationResponseRecord(objectGuid, operationType, PQZStatus.Invalid_Path, null);
                    }

                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, returnConfigurations);
                }
                catch (ErrorException errorex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Reads float history of the requested parameters for a sync interval from a local
        /// component and packs it into a BaseDataRecord. On success or no data it returns that
        /// record directly; errors become an OperationResponseRecord like in the other handlers.
        /// </summary>
        private FENROBEXRecordBase GetHistoricalDataOfSyncInterval(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output = null;

            FENROBEX.Server.Components.FENROBEXLocalComponent comp;
            if (FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.TryGetLocalComponent((Guid)objectGuid, out comp) == true)
            {
                try
                {
                    // The sync range is read from the same start and end configuration keys that
                    // RecalculateData uses.
                    PQZDateTime syncStartTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_START_TIME);
                    PQZDateTime syncEndTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_END_TIME);

                    string parameters = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.SYNC_PARAMETERS_RESOLUTIONS);

                    bool isCalculatedFromHourResolution;
                    // IS_SYNC_CALCULATE_FROM_HOUR_RESOLUTION is optional and defaults to false
                    // when the request does not carry it.
                    if (operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.IS_SYNC_CALCULATE_FROM_HOUR_RESOLUTION, out isCalculatedFromHourResolution) == false)
                    {
                        isCalculatedFromHourResolution = false;
                    }

                    Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<float>> historicalData = comp.GetHistoricalDataOfSyncInterval<float>(parameters, syncStartTime.TicksTelroLor, syncEndTime.TicksTelroLor, isCalculatedFromHourResolution);
                    
                    // An empty result is not an error: it returns No_Data_Available with both
                    // times set to PQZDateTime.MinValue.
                    if (historicalData.Count > 0)
                    {
                        // The record's time range and timestamp list are all taken from the first
                        // dictionary entry: the first start time and the last end time of that
                        // entry. The time lists of other entries are not read, and an empty list
                        // in the first entry would throw and end as InternalServerError.
                        long minStartTime = historicalData.First().Value.StartTimeList.First();
                        long maxEndTime = historicalData.First().Value.EndTimeList.Last();

                        PQZDateTime data_startTime = new PQZDateTime(minStartTime);
                        PQZDateTime data_endTime = new PQZDateTime(maxEndTime);

                        List<long> paramStartTimes = historicalData.First().Value.StartTimeList;
                        List<long> paramEndTimes = historicalData.First().Value.EndTimeList;

                        // One PQZDateTime is produced for each start time of the first entry, and
                        // that list is passed to the record as the timestamps of all parameters.
                        int fenrobexTimeStampLengthInRecord = paramStartTimes.Count;

                        List<PQZDateTime> allStartTimesToReturn = new List<PQZDateTime>();
                        for (int j = 0; j < fenrobexTimeStampLengthInRecord; j++)
                        {
                            allStartTimesToReturn.Add(new PQZDateTime(paramStartTimes[j]));
                        }

                        MeasurementParameterAndValuesContainer parameterAndValuesContainer = new MeasurementParameterAndValuesContainer();
                        foreach (KeyValuePair<MeasurementParameterBase, ParameterDataAndTimeRange<float>> param in historicalData)
                        {
                            List<BaseValue> valueOfParam = new List<BaseValue>();

                            MeasurementParameterBase currentParam = param.Key;
                            StandardMeasurementParameter stdParam = currentParam as StandardMeasurementParameter;

                            // Standard parameters in groups G61000_6_1 to G61000_6_3 are sent as
                            // UINT1 bytes, so each float is cast to byte and its fraction is
                            // dropped, for example 3.7f becomes 3; all other parameters keep their
                            // float value as REAL4.
                            if (stdParam != null && (stdParam.Group == FENROBEX.Data.Measurements.Enums.Group.G61000_6_1 ||
                                                     stdParam.Group == FENROBEX.Data.Measurements.Enums.Group.G61000_6_2 ||
                                                     stdParam.Group == FENROBEX.Data.Measurements.Enums.Group.G61000_6_3))
                            {
                                for (int j = 0; j < param.Value.HistoricalDataList.Count; j++)
                                {
                                    valueOfParam.Add(new BaseDataValue<byte>((byte)param.Value.HistoricalDataList[j], FENROBEXType.UINT1));
                                }
                            }
                            else
                            {
                                for (int j = 0; j < param.Value.HistoricalDataList.Count; j++)
                                {
                                    valueOfParam.Add(new BaseDataValue<float>(param.Value.HistoricalDataList[j], FENROBEXType.REAL4));
                                }
                            }
                            parameterAndValuesContainer.Add(currentParam, valueOfParam);
                        }
                        // The data range is passed twice, as both pairs of times the record takes,
                        // and the record gets a new GUID instead of objectGuid.
                        BaseDataRecord outPut = new BaseDataRecord(new Guid?(Guid.NewGuid()), PQZStatus.OK, data_startTime, data_endTime, data_startTime, data_endTime, allStartTimesToReturn, parameterAndValuesContainer);
                        return outPut;

                    }
                    else
                    {
                        BaseDataRecord outPut = new BaseDataRecord(new Guid?(Guid.NewGuid()), PQZStatus.No_Data_Available, PQZDateTime.MinValue, PQZDateTime.MinValue);
                        return outPut;
                    }
                }
                catch (ErrorException errorex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Creates a test database on this server with the type, address, admin credentials and
        /// options taken from the request, and reports OK once CreateDBForTest returns without
        /// throwing.
        /// </summary>
        private FENROBEXRecordBase CreateDBTest(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output = null;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    DataBaseType dataBaseType;
                    // The return value of TryParse is not checked, so a name that does not parse
                    // leaves dataBaseType at the enum's default value.
                    Enum.TryParse<DataBaseType>(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DATABASE_TYPE_NAME), out dataBaseType);

                    string databaseIP = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.SERIAL_NUMBER_DATABASEIP);
                    bool isEncryption = false;

                    // SERIAL_NUMBER_DB_ISENCRYPTED is optional; when it is absent the credentials
                    // are used as received.
                    operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.SERIAL_NUMBER_DB_ISENCRYPTED, out isEncryption);

                    string dataBaseAdminOperatorUserName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.SERIAL_NUMBER_DB_ADMIN_OPERATOR_USERNAME);
                    // If decryption throws, the exception is swallowed and the user name keeps the
                    // text from the request; the password below is handled the same way.
                    try
                    {
                        if (isEncryption == true)
                        {
                            dataBaseAdminOperatorUserName = FENROBEX.Security.Encryption.DecryptWithTripleDES(dataBaseAdminOperatorUserName);
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    string dataBaseAdminOperatorPassword = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.SERIAL_NUMBER_DB_ADMIN_OPERATOR_PASSWORD);
                    if (isEncryption == true)
                    {
                        try
                        {
                            dataBaseAdminOperatorPassword = FENROBEX.Security.Encryption.DecryptWithTripleDES(dataBaseAdminOperatorPassword);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // The task-scheduler and both force flags are optional; a missing key leaves
                    // each one false, since TryGetConfigurationValue sets its out argument even on
                    // failure.
                    bool taskSchedulerIsAdmin = false;

                    operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IN_CREATE_DB_TEST_SCRIPT_TASK_SCHEDULER_IS_ADMIN, out taskSchedulerIsAdmin);

                    bool forceCreateFailObjectsInTestAdmin;
                    operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.FORCE_CREATE_FAIL_OBJECTS, out forceCreateFailObjectsInTestAdmin);

                    bool forceCreateUpgradeScriptObjectsInTestAdmin;
                    operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.FORCE_CREATE_UPGRADE_SCRIPTS_OBJECTS, out forceCreateUpgradeScriptObjectsInTestAdmin);

                    // The database type, address, decrypted credentials and the three flags are
                    // passed on as they are; any ErrorException raised there supplies the response
                    // status.
                    FENROBEX.Server.Managers.DataBase.FENROBEXDataBaseManager.Instance.CreateDBForTest(dataBaseType, databaseIP, dataBaseAdminOperatorUserName, dataBaseAdminOperatorPassword, taskSchedulerIsAdmin, forceCreateFailObjectsInTestAdmin, forceCreateUpgradeScriptObjectsInTestAdmin);

                    output = new OperationResponseRecord(objectGuid, OperationType.Operation_Successful_Response, PQZStatus.OK, null);
                }
                catch (ErrorException errorex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                output = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return output;
        }

        /// <summary>
        /// Upgrades the database of the component named in the request. Unlike the other handlers
        /// it is always handled here and never forwarded, and objectGuid is only echoed in the
        /// response.
        /// </summary>
        private FENROBEXRecordBase UpgradeComponentDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase output = null;
            try
            {
                Guid inComponentGuid;
                // The result of TryParse is not checked, so a missing-format or malformed GUID
                // string leaves inComponentGuid as Guid.Empty, which is then passed to the upgrade
                // call.
                Guid.TryParse(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.OPERATION_UPGRADE_DB_COMPONENT_GUID), out inComponentGuid);

                // The session ID is passed along with the component GUID, and any ErrorException
                // thrown by the upgrade supplies the response status.
                FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.UpgradeComponentDB(inComponentGuid, sessionID);

                // Success uses the Upgrade_DB_Successful_Response type rather than echoing
                // operationType.
                output = new OperationResponseRecord(objectGuid, OperationType.Upgrade_DB_Successful_Response, PQZStatus.OK, null);
            }
            catch (ErrorException errorex)
            {
                output = new OperationResponseRecord(objectGuid, operationType, errorex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + errorex + ". Error Status : " + errorex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return output;
        }
    }
}
