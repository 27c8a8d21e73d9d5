/*
 * Handlers for component parameter operations. They report which measurement parameters a
 * component has SCADA-calculated, auto-fetched or holding data, apply new fetching methods to
 * parameters, rebuild calculated parameters and move compressed data files to the incoming folder.
 * Most of them look up the component by GUID through SolsaVelsManager and handle a local physical
 * component in process. Other components get the request forwarded to their remote server as a
 * single-record FENROBEXRequest, and the first record of the reply is returned as is.
 * ErrorException and other exceptions become an OperationResponseRecord carrying the error status
 * or PQZStatus.Unknown, and are also written to the message log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
    {

        #region Functions

        /// <summary>
        /// Returns the codes of the measurement parameters that are computed only on the SCADA
        /// side, as one VSTRING list under FENROBEXArrangementOfMeasurementParameter. If the GUID
        /// is not a local physical component, the original request is passed to
        /// SendOperationRequestToRemoteServer instead.
        /// </summary>
        private FENROBEXRecordBase GetAllReportParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase output;
            FENROBEXPhysicalComponent physicalComponent;

            // The cast of objectGuid to Guid comes before the try block, so a null objectGuid
            // throws InvalidOperationException out of this method instead of becoming an error
            // response.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)objectGuid, out physicalComponent))
            {
                try
                {
                    // Parameters are grouped by the PQZIPFetch method. Only fetchParameterDic is
                    // read below, and its FetchParametersInfo keys carry the sync case used to
                    // filter the groups.
                    FetchingMethodEnum fetchingMethod = FetchingMethodEnum.PQZIPFetch;

                    Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> measurementParameterDic;
                    Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchParameterDic;
                    Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> instantParameterDic;
                    physicalComponent.GetMeasuerementParams(fetchingMethod, out measurementParameterDic, out fetchParameterDic, out instantParameterDic);

                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> measurementParametersThatScadaCalculateList = new ListValuesContainer<string>();
                    // Only groups whose key has SyncCase equal to SyncInScadaOnly add to the list.
                    // If no group matches, an empty list is still sent, so the response always
                    // holds this entry.
                    foreach (KeyValuePair<FetchParametersInfo, HashSet<MeasurementParameterBase>> measurementGroup in fetchParameterDic)
                    {
                        if (measurementGroup.Key.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            foreach (MeasurementParameterBase parameter in measurementGroup.Value)
                            {
                                // Each parameter is sent as the string code built by
                                // BuidCodeFromParameter, not as the object itself. A HashSet in
                                // one group removes duplicates, but a parameter in two matching
                                // groups appears twice.
                                measurementParametersThatScadaCalculateList.Add(parameter.BuidCodeFromParameter());
                            }
                        }
                    }

                    configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEXArrangementOfMeasurementParameter,
                                                                                                   new FENROBEXValue<ListValuesContainer<string>>(measurementParametersThatScadaCalculateList, FENROBEXType.VSTRING)));

                    // On success the reply uses ResponseUpdateSuccessfully instead of echoing the
                    // request's operation type. The catch blocks below echo operationType together
                    // with the error status.
                    output = new OperationResponseRecord(objectGuid, OperationType.ResponseUpdateSuccessfully, configurationParameterAndValueContainer);
                }
                catch (ErrorException x)
                {
                    // An ErrorException keeps its own ErrorStatus in the response. The generic
                    // catch below maps any other exception to PQZStatus.Unknown. Both write to the
                    // message log.
                    output = new OperationResponseRecord(objectGuid, operationType, x.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x + ". Error Status : " + x.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception x)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Unknown, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x, EventLogEntryType.Error);
                }
            }
            else // if it's a remote physical component, send request to remote server
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return output;
        }

        /// <summary>
        /// Lists every measurement parameter the local physical component fetches with
        /// FetchingMethodEnum.Automatic. It also returns the component's stream-conversion string.
        /// Remote components are handled through SendOperationRequestToRemoteServer.
        /// </summary>
        private FENROBEXRecordBase GetAllAutoFetchParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase output;

            FENROBEXPhysicalComponent physicalComponent;
            // As in GetAllReportParameters, the GUID cast is outside the try, so a null objectGuid
            // throws instead of producing a response.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)objectGuid, out physicalComponent))
            {
                try
                {
                    string streamConvertToString;
                    // GetAllMeasurementParameters returns the parameter set and sets
                    // streamConvertToString through its out parameter. Both are placed in the
                    // response.
                    HashSet<MeasurementParameterBase> autoFetchParatable = physicalComponent.GetAllMeasurementParameters(FetchingMethodEnum.Automatic, out streamConvertToString);
                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> measurementParametersFetchedList = new ListValuesContainer<string>();

                    foreach (MeasurementParameterBase measurementParam in autoFetchParatable)
                    {
                        measurementParametersFetchedList.Add(measurementParam.BuidCodeFromParameter());
                    }

                    configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEXArrangementOfMeasurementParameter,
                                                                                                   new FENROBEXValue<ListValuesContainer<string>>(measurementParametersFetchedList, FENROBEXType.VSTRING)));
                    // Unlike the data-available variant below, this entry is added
                    // unconditionally, even when streamConvertToString is null or empty.
                    configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.StreamConvertToString,
                                                                                                   new FENROBEXValue<string>(streamConvertToString, FENROBEXType.STRING)));

                    output = new OperationResponseRecord(objectGuid, OperationType.ResponseUpdateSuccessfully, configurationParameterAndValueContainer);
                }
                catch (ErrorException x)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, x.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x + ". Error Status : " + x.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception x)
                {
                    output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Unknown, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x, EventLogEntryType.Error);
                }
            }
            else // if it's a remote physical component, send request to remote server
            {
                output = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return output;
        }

        /// <summary>
        /// Builds the reply describing which parameters of a local component already have data. It
        /// calls the component directly, with no lookup, no remote forwarding and no exception
        /// handling, so any failure in GetAllMeasurementParametersThatHaveData reaches the caller.
        /// </summary>
        private FENROBEXRecordBase GetAllParametersThatHaveDataFromLocalComponent(FENROBEXLocalComponent localComp, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            List<string> measurementParametersThatHaveData;
            string streamConvertToString;
            localComp.GetAllMeasurementParametersThatHaveData(out measurementParametersThatHaveData, out streamConvertToString);

            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // Each entry is optional. A null list leaves out the parameter arrangement, and a null
            // or empty stream string leaves out StreamConvertToString. If both are missing, the
            // response carries an empty container.
            if (measurementParametersThatHaveData != null)
            {
                ListValuesContainer<string> measurementParametersIHaveDataList = new ListValuesContainer<string>();
                measurementParametersIHaveDataList.AddRange(measurementParametersThatHaveData.ToList());

                configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEXArrangementOfMeasurementParameter,
                                                                                                new FENROBEXValue<ListValuesContainer<string>>(measurementParametersIHaveDataList, FENROBEXType.VSTRING)));
            }

            if (!string.IsNullOrEmpty(streamConvertToString))
            {
                configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.StreamConvertToString, new FENROBEXValue<string>(streamConvertToString, FENROBEXType.STRING), null));
            }

            // The response is tagged UpdateComponentParameterWithParameterThatFetched, the same
            // operation type that UpdateComponentParametersThatCalculateToParameterThatAutoFetch
            // forwards to remote servers.
            return new OperationResponseRecord(new Guid?(localComp.CompGuid), OperationType.UpdateComponentParameterWithParameterThatFetched, configurationParameterAndValueContainer);
        }

        /// <summary>
        /// Applies new fetching methods to a component's measurement parameters and raises one
        /// ParametersFetchingChanged event per affected group. It then refreshes the component's
        /// calculation and fetch state. sessionID is only used to resolve the user name recorded on
        /// the events.
        /// </summary>
        private FENROBEXRecordBase UpdateComponentParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase output;

            try
            {
                SolsaVel component;
                // Inside the try block, a null objectGuid throws on the cast and ends in the
                // generic catch with PQZStatus.Unknown. A GUID that is not found gives an
                // ErrorRecord with ComponentDoesntExists.
                if(SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid,true,true, out component))
                {
                    FENROBEXLocalComponent localComp = component as FENROBEXLocalComponent;
                    if (localComp != null)
                    {
                        // The parameters arrive as one string under MeasurementParametersOfUnit,
                        // which ParameterOfUnitUtils.ReadParameterOfUnits turns into
                        // ParameterOfUnit objects. The container created next stays empty and is
                        // returned that way in the success response.
                        List<ParameterOfUnit> measurementParameters = ParameterOfUnitUtils.ReadParameterOfUnits(operationConfiguration.GetConfigurationValue<string>(
                                                                                                                    StandardConfigurationEnum.MeasurementParametersOfUnit));
                        ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();

                        Dictionary<Group, string> changedGroups = new Dictionary<Group, string>();
                        foreach (var parameter in measurementParameters)
                        {
                            // The fetch method is applied before the name is parsed, so it takes
                            // effect even when the name parsing below fails.
                            localComp.UpdateDataFetchMethod(parameter);

                            var parameterName = parameter.ParameterName;
                            try
                            {
                                // Names of the form STD_<group>_... have the group at index 1, and
                                // MULTI_STD_<group>_... at index 2. For example "STD_G_X" splits
                                // into "STD", "G" and "X", and "G" is tried as a Group value. A
                                // MULTI_STD name does not start with "STD", so the branch order
                                // does not matter.
                                string[] splits = parameterName.Split('_');
                                if (parameterName.StartsWith("STD"))
                                {
                                    Group group;
                                    // Enum.TryParse is case-sensitive here and also accepts
                                    // numeric text. A segment that matches no Group value adds no
                                    // event.
                                    if (Enum.TryParse(splits[1], out group))
                                    {
                                        // Keyed by group, so several parameters in one group
                                        // produce a single event. That event carries the fetching
                                        // method of the last parameter seen in the list.
                                        changedGroups[group] = parameter.FetchingMethod.ToString();
                                    }
                                }
                                else if (parameterName.StartsWith("MULTI_STD"))
                                {
                                    Group group;
                                    if (Enum.TryParse(splits[2], out group))
                                    {
                                        changedGroups[group] = parameter.FetchingMethod.ToString();
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }

                        // The user name is looked up once from the session and written on every
                        // event raised below.
                        var username = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                        foreach (KeyValuePair<Group, string> changedGroup in changedGroups)
                        {
                            // The event payload is a two-item string list: the group name, then
                            // the fetching method name.
                            SystemEvent eventObj = new SystemEvent(localComp.CompGuid, FENROBEX.Data.Events.Enums.EventClass.ParametersFetchingChanged, PQZDateTime.UtcNowTelroLor, new List<string>() { changedGroup.Key.ToString(), changedGroup.Value }, 30,
                                                                   string.Empty, username, "", "");
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventObj);
                        }

                        // The remaining refresh steps only apply to physical components. A local
                        // component of another kind skips straight to
                        // UpdateParameterAndCalcToFetchType.
                        FENROBEXPhysicalComponent pcIalComp = localComp as FENROBEXPhysicalComponent;
                        if (pcIalComp != null)
                        {
                            // A file list refresh is only requested when a gateway exists, it
                            // reports enabled and the stored IsReportEnable configuration is true.
                            // The cast assumes that configuration holds a FENROBEXValue<bool>; any
                            // other type throws and falls into the generic catch.
                            if (pcIalComp.DeviceGateway != null && 
                                pcIalComp.DeviceGateway.GetReportStatus() == ReportEnum.ReportEnabled 
                                && (bool)(((FENROBEXValue<bool>)pcIalComp.GetLastConfiguration(StandardConfigurationEnum.IsReportEnable).ConfigurationValue).Value))
                            {
                                // The refresh request is sent asynchronously with an empty
                                // configuration, so the response below does not wait for the file
                                // list.
                                pcIalComp.DeviceGateway.OperationRequestAsync(OperationType.RequestDataFileListFromUnitAccordingToReportList, new ConfigurationParameterAndValueContainer());
                            }

                            // This runs after all fetch methods have been updated, so the
                            // server-calculation flag and the data fetcher's parameter-update flag
                            // see the new settings.
                            pcIalComp.UpdateIsServerNeedsToCalculate();
                            FENROBEXDataFetcherManager.Instance.TurnOnPrmsUpdateFlag(pcIalComp);
                        }
                        // This call is made last for every local component, physical or not, after
                        // all the per-parameter updates.
                        localComp.UpdateParameterAndCalcToFetchType();
                        output = new OperationResponseRecord(new Guid?(localComp.CompGuid), OperationType.ResponseConfigurationUpdateSuccessfully, configurationParameterAndValueContainer);
                    }
                    else
                    {
                        // Any component that is not local is treated as remote. The remote
                        // server's first reply record is returned directly, bypassing output, and
                        // an exception from the remote call is caught by the handlers below.
                        FENROBEXRemoteComponent remoteComp = component as FENROBEXRemoteComponent;
                        OperationRequestRecord record = new OperationRequestRecord(new Guid?(remoteComp.CompGuid), operationType, operationConfiguration);
                        FENROBEXRequest request = new FENROBEXRequest();
                        request.AddRecord(record);
                        return remoteComp.RemoteServer.Request(request, null).GetRecord(0);
                    }
                }
                else
                    output = new ErrorRecord(objectGuid, PQZStatus.ComponentDoesntExists);
            }
            catch (ErrorException x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, x.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x + ". Error Status : " + x.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Unknown, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x, System.Diagnostics.EventLogEntryType.Error);
            }

            return output;
        }

        /// <summary>
        /// Asks a local physical component to rebuild the parameters that are calculated from
        /// parameters fetching data. It returns an empty success container and does not change the
        /// per-parameter fetch methods.
        /// </summary>
        private FENROBEXRecordBase UpdateComponentParametersThatCalculateToParameterThatAutoFetch(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase output;

            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out component))
                {
                    FENROBEXPhysicalComponent pcIalComp = component as FENROBEXPhysicalComponent;
                    if (pcIalComp != null)
                    {
                        pcIalComp.UpdateParametertsThatCalculateToParameterThatFetchData();
                        ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();

                        output = new OperationResponseRecord(new Guid?(pcIalComp.CompGuid), OperationType.ResponseConfigurationUpdateSuccessfully, configurationParameterAndValueContainer);
                    }
                    else
                    {
                        // A remote component gets a request fixed to
                        // UpdateComponentParameterWithParameterThatFetched, not the incoming
                        // operationType. A component that is neither a local physical nor a remote
                        // one is answered with InvalidSetConfigurationValue.
                        FENROBEXRemoteComponent remoteComp = component as FENROBEXRemoteComponent;
                        if (remoteComp != null)
                        {
                            OperationRequestRecord record = new OperationRequestRecord(new Guid?(remoteComp.CompGuid),
                                                                                       OperationType.UpdateComponentParameterWithParameterThatFetched,
                                                                                       operationConfiguration);
                            FENROBEXRequest request = new FENROBEXRequest();
                            request.AddRecord(record);
                            return remoteComp.RemoteServer.Request(request, null).GetRecord(0);
                        }
                        output = new ErrorRecord(objectGuid, PQZStatus.InvalidSetConfigurationValue);
                    }
                }
                else
                    output = new ErrorRecord(objectGuid, PQZStatus.ComponentDoesntExists);
            }
            catch (ErrorException x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, x.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x + ". Error Status : " + x.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Unknown, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x, System.Diagnostics.EventLogEntryType.Error);
            }

            return output;
        }

        /// <summary>
        /// Moves a physical component's compressed data files into the incoming folder. The file
        /// types are taken from ListOfFileCompressedTypePriority in the request, and push
        /// components need a compatible communication protocol first.
        /// </summary>
        private FENROBEXRecordBase TransferFilesToIncoming(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase output;
            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out component))
                {
                    FENROBEXPhysicalComponent pcIalComp = component as FENROBEXPhysicalComponent;
                    if (pcIalComp != null)
                    {
                        // The list is read before the push check. If the configuration has no such
                        // value, the exception from GetConfigurationValue is turned into an error
                        // response by the catch blocks.
                        ListValuesContainer<byte> listByte =
                            operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(
                                StandardConfigurationEnum.ListOfFileCompressedTypePriority);
                        byte[] compressedTypes;

                        // Only push components are checked. A non-push component transfers files
                        // whatever CommunicationProtocol says.
                        if (pcIalComp.IsPushComponent())
                        {
                            var supportPush = true;
                            supportPush = CheckCompatibilityWithPush(operationConfiguration, supportPush);

                            if (!supportPush)
                            {
                                // An incompatible push component gets an ErrorRecord and no files
                                // are transferred.
                                return new ErrorRecord(objectGuid, PQZStatus.InvalidSetConfigurationValue);
                            }
                        }

                        // The byte list keeps the order of ListOfFileCompressedTypePriority, so
                        // the array passed on keeps the priority order.
                        compressedTypes = listByte.ToList().ToArray();
                        pcIalComp.TransferCompressedFilesToIncomingFolder(compressedTypes);

                        // The transfer is synchronous here, so this finished-transfer response is
                        // built only after TransferCompressedFilesToIncomingFolder returns.
                        output = new OperationResponseRecord((Guid ?)objectGuid, OperationType.ResponseFinishedDataFileTransferToIncomingFolder,
                                                                PQZStatus.OK, null);
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComp = component as FENROBEXRemoteComponent;
                        if (remoteComp != null)
                        {
                            OperationRequestRecord record = new OperationRequestRecord(new Guid?(remoteComp.CompGuid),
                                                                                       operationType,
                                                                                       operationConfiguration);
                            FENROBEXRequest request = new FENROBEXRequest();
                            request.AddRecord(record);
                            return remoteComp.RemoteServer.Request(request, null).GetRecord(0);
                        }
                        output = new ErrorRecord(objectGuid, PQZStatus.InvalidSetConfigurationValue);
                    }
                }
                else
                    output = new ErrorRecord(objectGuid, PQZStatus.NoSuchFileDirectory);
            }
            catch (ErrorException x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, x.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x + ". Error Status : " + x.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception x)
            {
                output = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Unknown, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + x, System.Diagnostics.EventLogEntryType.Error);
            }

            return output;
        }

        /// <summary>
        /// Returns the supportPush value passed in only if the configuration has a byte
        /// CommunicationProtocol equal to SolidCapVersionOne, and false otherwise.
        /// TransferFilesToIncoming passes true, so a missing protocol or any other protocol value
        /// gives false.
        /// </summary>
        private static bool CheckCompatibilityWithPush(ConfigurationParameterAndValueContainer operationConfiguration, bool supportPush)
        {
            byte pullType;
            // TryGetConfigurationValue<byte> reports failure instead of throwing, so a missing
            // protocol entry is a normal false result and not an exception.
            if (!operationConfiguration.TryGetConfigurationValue<byte>(
                                                StandardConfigurationEnum
                                                    .CommunicationProtocol,
                                                out pullType))
            {
                supportPush = false;
            }
            else
            {
                if (pullType != (byte)CommunicationProtocolType.SolidCapVersionOne)
                {
                    supportPush = false;
                }
            }

            return supportPush;
        }

        #endregion
    }
}
