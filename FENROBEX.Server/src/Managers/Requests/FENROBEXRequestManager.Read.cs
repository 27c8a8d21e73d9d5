/*
 * Answers read-style operation requests for the request manager. Each handler takes its inputs
 * from the request's configuration container, asks a singleton (the configuration manager, the
 * file fetcher or the component registry) for data, and wraps the result in an
 * OperationResponseRecord. Six handlers first check IsRunningServer on the target guid and, when
 * it is false, forward the unchanged request through SendOperationRequestToRemoteServer.
 * GetIconPerUnitType also checks it but answers UNIT_NOT_EXIST instead, and GetNotDownloadedFiles
 * and GetComponentGroups look up a registered component instead. In the main catch blocks an
 * ErrorException becomes a reply carrying its own ErrorStatus, any other exception becomes
 * UNEXPECTED, and both are written to the message log.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.File;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager
    {
        #region Get functions

        /// <summary>
        /// Takes the file names listed under NotDownloadedFiles in the request and asks the file
        /// fetcher which of them are not in the database for the given data source component. It
        /// replies with only those names, under the same parameter key. The whole lookup sits
        /// inside the try, so even objectGuid having no value (Nullable.Value throws) ends as an
        /// UNEXPECTED reply rather than an exception for the caller.
        /// </summary>
        private FENROBEXRecordBase GetNotDownloadedFiles(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            // Assigned on every path that reaches the final return; the unregistered-component
            // branch returns directly instead.
            FENROBEXRecordBase returnedValue;

            try
            {
                SolsaVel dataSourceUnit;
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out dataSourceUnit))
                {
                    ListValuesContainer<string> files;
                    operationConfiguration.TryGetConfigurationValue((StandardConfigurationEnum.NotDownloadedFiles), out files);
                    List<FileRecord> encryptedFilesList = new List<FileRecord>();
                    // Each name is wrapped in a FileRecord for the fetcher. Example: a request
                    // naming a, b and c where only b is already stored gives a reply listing a and
                    // c, in whatever order the fetcher returns them.
                    foreach (string item in files)
                    {
                        encryptedFilesList.Add(new FileRecord(item, false));
                    }
                    // The cast assumes the registered component is a FENROBEXPhysicalComponent;
                    // any other kind throws InvalidCastException, which the general catch reports
                    // as UNEXPECTED.
                    List<FileRecord> filesNotInDB = FENROBEXFileFetcherManager.Instance.GetFilesNotInDB((FENROBEXPhysicalComponent)dataSourceUnit, encryptedFilesList);
                    ListValuesContainer<string> notDownloadedFiles = new ListValuesContainer<string>();
                    foreach (FileRecord file in filesNotInDB)
                    {
                        // Only FullName is sent back, so the reply holds plain strings rather than
                        // FileRecord objects.
                        notDownloadedFiles.Add(file.FullName);
                    }
                    // A new container is built for the reply, so only the filtered names are
                    // returned, not the request's original list.
                    ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
                    parameters.AddParamWithValue((StandardConfigurationEnum.NotDownloadedFiles), notDownloadedFiles);
                    returnedValue = new OperationResponseRecord(objectGuid, operationType, parameters);
                }
                else
                {
                    // An unregistered component gets an ErrorRecord here. GetComponentGroups uses
                    // an OperationResponseRecord for the same status, so callers see two record
                    // types for this case.
                    return new ErrorRecord(objectGuid, FENROBEX.Data.Common.PQZStatus.COMPONENT_NOT_REGISTERED);
                }
            }
            catch (FENROBEX.Data.Exceptions.ErrorException e)
            {
                returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                returnedValue = new OperationResponseRecord(objectGuid,
                           operationType,
                           FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
            }
            return returnedValue;
        }
        /// <summary>
        /// Lists the unit groups defined for the unit indicator named in the request and returns
        /// them under STD_UNIT_GROUPS. It answers locally only when objectGuid names the running
        /// server.
        /// </summary>
        private FENROBEXRecordBase GetUnitGroups(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator]);
                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> unitGroups = new ListValuesContainer<string>(FENROBEXConfigurationManager.Instance.GetUnitGroups(configurationUnitIndicator));
                    ipv.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_GROUPS, unitGroups);
                    // The success reply is stamped GET_UNIT_GROUPS whatever operationType routed
                    // the call here, while the error replies below echo the incoming
                    // operationType.
                    returnedValue = new OperationResponseRecord(objectGuid, OperationType.GET_UNIT_GROUPS, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // When the guid is not the running server, the request goes out with its original
                // type and configuration, and whatever record comes back is returned.
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Same flow as GetUnitGroups, but it calls GetUnitMandatoryOnCreationGroups on the
        /// configuration manager. The result still goes under STD_UNIT_GROUPS, so both replies are
        /// read from the same key.
        /// </summary>
        private FENROBEXRecordBase GetUnitMandatoryOnCreationGroups(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator]);
                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> unitGroups = new ListValuesContainer<string>(FENROBEXConfigurationManager.Instance.GetUnitMandatoryOnCreationGroups(configurationUnitIndicator));
                    ipv.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_GROUPS, unitGroups);
                    // The success reply type is fixed to GetUnitMandatoryOnCreationGroups,
                    // independent of the incoming operationType.
                    returnedValue = new OperationResponseRecord(objectGuid, OperationType.GetUnitMandatoryOnCreationGroups, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Reads the unit indicator and a group name from the request and returns the
        /// configurations the configuration manager lists for that pair. The returned collection
        /// becomes the reply's parameter container itself rather than being nested under one key.
        /// </summary>
        private FENROBEXRecordBase GetUnitConfigurationsByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator]);
                    string unitGroup = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_UNIT_GROUP]);
                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroup(configurationUnitIndicator, unitGroup));
                    // The success reply type is fixed to GET_UNIT_CONFIGURATIONS_BY_GROUP, and
                    // IsWirteParameterDetailes is then set on it. Error replies below keep the
                    // record's default for that flag.
                    returnedValue = new OperationResponseRecord(objectGuid, OperationType.GET_UNIT_CONFIGURATIONS_BY_GROUP, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                    ((OperationResponseRecord)returnedValue).IsWirteParameterDetailes = true;
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Builds the list of header configuration names for one unit group. The header sources
        /// come from the component named by the ComponentGuid request value: its
        /// HeaderConfigurationsByUnitIndicator setting, or its UnitIndicator when that is
        /// unavailable. That value is split on '$' into several indicators, whose headers are
        /// concatenated.
        /// </summary>
        private FENROBEXRecordBase GetUnitHeaderByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = string.Empty;
                    string unitGroup = string.Empty;
                    string componentGuid;

                    // All three request values must be present. If any lookup fails, the method
                    // returns PARAMETER_NOT_VALID at once, without logging and before any
                    // component is touched. The || short-circuits, so later keys are not read once
                    // one is missing.
                    if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator], out configurationUnitIndicator) ||
                        !operationConfiguration.TryGetConfigurationValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_UNIT_GROUP], out unitGroup) ||
                        !operationConfiguration.TryGetConfigurationValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.ComponentGuid], out componentGuid))
                    {
                        return new OperationResponseRecord(objectGuid,
                            operationType,
                            FENROBEX.Data.Common.PQZStatus.PARAMETER_NOT_VALID);
                    }

                    //get unit header configurations 
                    List<String> headerNames = new List<string>();

                    // dynamic add of header configurations for edit window (e.g baudrate)
                    string additionalHeaders = string.Empty;
                    SolsaVel component;
                    // Guid.Parse throws FormatException for a malformed ComponentGuid, which the
                    // outer catch turns into UNEXPECTED. An unregistered component is not an error
                    // here: additionalHeaders stays empty and the reply is OK with an empty name
                    // list.
                    if (SolsaVelsManager.Instance.TryGetComponent(Guid.Parse(componentGuid), true, true, out component))
                    {
                        var parameters = component.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HeaderConfigurationsByUnitIndicator));
                        // Fallback rule: if the header setting's status is not OK, or its value
                        // prints as an empty string, the component's UnitIndicator value is used
                        // as the header source instead.
                        if (parameters.Status != FENROBEX.Data.Common.PQZStatus.OK || string.IsNullOrEmpty(parameters.ConfigurationValue.ToString()))
                        {
                            parameters = component.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitIndicator));
                        }

                        additionalHeaders = parameters.ConfigurationValue.ToString();
                    }


                    // Any exception from splitting or from the header lookups is swallowed here
                    // without logging. Headers already gathered from earlier indicators are kept,
                    // and the reply still goes out as OK, possibly with a partial or empty list.
                    try
                    {
                        // The literal "NoValue" is treated like an empty setting, so no headers
                        // are added.
                        if (!string.IsNullOrEmpty(additionalHeaders) && additionalHeaders != "NoValue")
                        {
                            // Example: a setting of "A$B" looks up group headers for A and then
                            // for B, appending B's names after A's. Repeated names are kept, since
                            // AddRange does no de-duplication.
                            foreach (string additionalGroup in additionalHeaders.Split('$'))
                            {
                                headerNames.AddRange(FENROBEXConfigurationManager.Instance.GetUnitHeadersByGroup(additionalGroup, unitGroup));
                            }
                        }
                    }
                    catch (Exception)
                    {


                    }

                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer();

                    // The names go under UnitHeaderConfigurationsNames as one string list, in the
                    // order built above.
                    ipv.AddParamWithValue(StandardConfigurationEnum.UnitHeaderConfigurationsNames, new ListValuesContainer<string>(headerNames));
                    // Unlike the group handlers, this success reply echoes the incoming
                    // operationType.
                    returnedValue = new OperationResponseRecord(objectGuid, operationType, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                    ((OperationResponseRecord)returnedValue).IsWirteParameterDetailes = true;
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid, operationType, FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Works like GetUnitConfigurationsByGroup, filtered by a third request value,
        /// UnitHeaderConfigurationName. All three values are read before the configuration manager
        /// is called, and its result becomes the reply's container.
        /// </summary>
        private FENROBEXRecordBase GetUnitConfigurationsByGroupAndHeader(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator]);
                    string unitGroup = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_UNIT_GROUP]);
                    string header = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitHeaderConfigurationName]);

                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroupAndHeader(configurationUnitIndicator, unitGroup, header));
                    // Echoes the incoming operationType, and the flag on the next line is set only
                    // on this success path.
                    returnedValue = new OperationResponseRecord(objectGuid, operationType, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                    ((OperationResponseRecord)returnedValue).IsWirteParameterDetailes = true;
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Reads the same indicator and group as GetUnitConfigurationsByGroup but calls
        /// GetUnitMandatoryOnCreationConfigurationsByGroup on the configuration manager.
        /// </summary>
        private FENROBEXRecordBase GetUnitMandatoryOnConfigurationConfigurationsByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UnitIndicator]);
                    string unitGroup = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_UNIT_GROUP]);
                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer(FENROBEXConfigurationManager.Instance.GetUnitMandatoryOnCreationConfigurationsByGroup(configurationUnitIndicator, unitGroup));
                    // The success reply type is fixed to
                    // GetUnitMandatoryOnCreationConfigurationsByGroup, independent of the incoming
                    // operationType.
                    returnedValue = new OperationResponseRecord(objectGuid, OperationType.GetUnitMandatoryOnCreationConfigurationsByGroup, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                    ((OperationResponseRecord)returnedValue).IsWirteParameterDetailes = true;
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(objectGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                returnedValue = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return returnedValue;
        }
        /// <summary>
        /// Returns the unit groups for a registered component. It takes the unit indicator from the
        /// component's own last configuration instead of from the request, and does no
        /// IsRunningServer check or forwarding.
        /// </summary>
        private FENROBEXRecordBase GetComponentGroups(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? componentGuid)
        {
            FENROBEXRecordBase returnedValue;
            SolsaVel component;
            // componentGuid must have a value. This lookup is outside the try, so an exception
            // here leaves the method instead of becoming an error reply.
            if (SolsaVelsManager.Instance.TryGetComponent(componentGuid.Value, true, true, out component))
            {
                try
                {
                    string configurationUnitIndicator = component.GetLastConfiguration<string>(StandardConfigurationEnum.UnitIndicator);
                    ListValuesContainer<string> unitGroups = new ListValuesContainer<string>(FENROBEXConfigurationManager.Instance.GetUnitGroups(configurationUnitIndicator));
                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer();
                    ipv.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_GROUPS, unitGroups);
                    returnedValue = new OperationResponseRecord(componentGuid, OperationType.GetComponentGroups, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(componentGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(componentGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // An unregistered component gets an OperationResponseRecord with
                // COMPONENT_NOT_REGISTERED, typed GetComponentGroups like the success reply.
                returnedValue = new OperationResponseRecord(componentGuid, OperationType.GetComponentGroups, FENROBEX.Data.Common.PQZStatus.COMPONENT_NOT_REGISTERED);
            }
            return returnedValue;
        }
        /// <summary>
        /// Returns the tree icon bytes for the unit type named in the request. Only the running
        /// server answers; any other guid gets an ErrorRecord with UNIT_NOT_EXIST, and the request
        /// is not forwarded.
        /// </summary>
        private FENROBEXRecordBase GetIconPerUnitType(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase returnedValue;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // Unlike the other handlers, the value is read by the enum key directly,
                    // without going through StandardConfigurationMapping.
                    string configurationUnitIndicator = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.UnitIndicator);
                    List<byte> iconArray = FENROBEXConfigurationManager.Instance.GetTreeIconByUnitType(configurationUnitIndicator);
                    ListValuesContainer<byte> icon = new ListValuesContainer<byte>();
                    // A null icon from the configuration manager yields an empty byte list and an
                    // OK reply, so an empty list rather than an error marks a unit type with no
                    // icon.
                    if (iconArray != null)
                    {
                        icon.AddRange(iconArray);
                    }

                    ConfigurationParameterAndValueContainer ipv = new ConfigurationParameterAndValueContainer();

                    ConfigurationParameterBase iconParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Icon);
                    // The value is built by hand with FENROBEXType.List_Byte so that the byte list is
                    // typed as such in the reply. The null last argument is passed as it stands.
                    ipv.Add(new ConfigurationParameterAndValue(iconParameter, new FENROBEX.Data.Common.Values.FENROBEXValue<ListValuesContainer<byte>>(icon, FENROBEX.Data.Configurations.Enums.FENROBEXType.ListByte), FENROBEX.Data.Common.PQZStatus.OK, null));
                    // The reply echoes the incoming operationType and carries the single Icon
                    // entry added above.
                    returnedValue = new OperationResponseRecord(serverGuid, operationType, FENROBEX.Data.Common.PQZStatus.OK, ipv);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException e)
                {
                    returnedValue = new OperationResponseRecord(serverGuid,
                            operationType,
                            e.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    returnedValue = new OperationResponseRecord(serverGuid,
                               operationType,
                               FENROBEX.Data.Common.PQZStatus.UNEXPECTED);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // A guid that is not the running server is reported as UNIT_NOT_EXIST rather than
                // sent to a remote server as the other handlers do.
                returnedValue = new ErrorRecord(serverGuid, FENROBEX.Data.Common.PQZStatus.UNIT_NOT_EXIST);
            }
            return returnedValue;
        }

        #endregion
    }
}
