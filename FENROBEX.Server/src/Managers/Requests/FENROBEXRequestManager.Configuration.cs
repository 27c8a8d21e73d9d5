/*
 * Handles the configuration and tag operations of the request manager. Each method follows one
 * shape: when IsRunningServer accepts the given guid, the work is done here through the singleton
 * configuration, tag, security and event managers and an OperationResponseRecord is built;
 * otherwise the unchanged request is passed to SendOperationRequestToRemoteServer for that guid.
 * In the local path, an ErrorException becomes a response carrying its own status, any other
 * exception becomes InternalServerError, and both are logged as errors. Methods given a session ID
 * resolve it to a user name before calling into the managers.
 */
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tag;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Refreshes one device's configuration from its component, where the device is named by
        /// the UnitID value inside the request rather than by objectGuid. There are three outcomes:
        /// forward to another server because objectGuid is not local, forward to the server that
        /// owns the device, or update it locally.
        /// </summary>
        private FENROBEXRecordBase UpdateUnitConfigurationFromComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            // When this check fails, the whole container is forwarded to objectGuid and UnitID is
            // never read on this server.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string unitIdValue = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.UnitID);

                    // A missing or badly formed UnitID makes this constructor throw a
                    // non-ErrorException, so the request ends as InternalServerError rather than a
                    // specific status.
                    Guid deviceGuid = new Guid(unitIdValue);

                    FENROBEXRemoteComponent remoteComponent;
                    // A device registered as a remote component belongs to another server, so the
                    // request goes to remoteComponent.ServerGuid, not to objectGuid, even though
                    // objectGuid passed the local check.
                    if (SolsaVelsManager.Instance.TryGetRemoteComponent(deviceGuid, out remoteComponent))
                    {
                        response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, remoteComponent.ServerGuid);
                    }
                    else
                    {
                        // The success response carries an empty container; callers get only the OK
                        // status and no configuration values.
                        ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                        FENROBEXConfigurationManager.Instance.UpdateDeviceConfigurationFromComponent(deviceGuid);
                        response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, responseConfigurationValues);
                    }
                }
                catch (ErrorException ex)
                {
                    // The status from ErrorException is passed through to the caller unchanged.
                    // This catch must stay before the general Exception catch, because C# rejects
                    // a more specific catch placed after a general one.
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other failure, including format and null errors from parsing, is
                    // reported as InternalServerError and the exception text goes only to the log.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }

        #region CustomTags

        /// <summary>
        /// Registers each parameter in the request as a custom parameter and then as a tag, and
        /// replies with OK and an empty container.
        /// </summary>
        private FENROBEXRecordBase CreateTagConfigurations(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    IEnumerable<ConfigurationParameterBase> customConfigurations = operationConfiguration.GetAllConfigurationsParameter();

                    // The whole set goes through AddOrUpdateCustomParameters before any single
                    // AddTag call. RemoveCustomTagCofigurtation undoes these steps in reverse
                    // order.
                    FENROBEXConfigurationManager.Instance.AddOrUpdateCustomParameters(customConfigurations);

                    foreach (ConfigurationParameterBase configurationParameter in customConfigurations)
                    {
                        // If AddTag throws partway through the loop, this method does not undo the
                        // parameters already stored or the tags already added; the caller still
                        // receives an error status.
                        FENROBEXConfigurationManager.Instance.AddTag(configurationParameter);
                    }
                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        /// <summary>
        /// Mirrors CreateTagConfigurations: each tag is removed first, and only after the loop are
        /// the custom parameters removed as a group.
        /// </summary>
        private FENROBEXRecordBase RemoveCustomTagCofigurtation(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    IEnumerable<ConfigurationParameterBase> customConfigurations = operationConfiguration.GetAllConfigurationsParameter();

                    foreach (ConfigurationParameterBase configurationParameter in customConfigurations)
                    {
                        FENROBEXConfigurationManager.Instance.RemoveTag(configurationParameter);
                    }

                    // This runs only after every RemoveTag call has returned. A throw in the loop
                    // therefore leaves all the custom parameters in place, along with any tags not
                    // yet reached.
                    FENROBEXConfigurationManager.Instance.RemoveCustomParameters(customConfigurations);
                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        #endregion

        #region CustomConfigurations

        /// <summary>
        /// Updates custom parameter values on behalf of the user who owns the session.
        /// </summary>
        private FENROBEXRecordBase UpdateCustomConfigurations(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid, Guid sessionID)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // The user name is looked up before any parameter is touched and is handed to
                    // UpdateCustomParameters together with the new values.
                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    IEnumerable<ConfigurationParameterBase> customConfigurations = operationConfiguration.GetAllConfigurationsParameter();

                    FENROBEXConfigurationManager.Instance.UpdateCustomParameters(customConfigurations, userName);

                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                    // The success response always reports OperationType.UpdateCustomParameters,
                    // whatever operationType was passed in. The error responses below echo the
                    // caller's operationType instead.
                    response = new OperationResponseRecord(serverGuid, OperationType.UpdateCustomParameters, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        /// <summary>
        /// Removes custom parameters only and takes no session, unlike UpdateCustomConfigurations.
        /// </summary>
        private FENROBEXRecordBase RemoveCustomConfigurations(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    IEnumerable<ConfigurationParameterBase> customConfigurations = operationConfiguration.GetAllConfigurationsParameter();

                    // No RemoveTag calls are made here, so any tags created for these parameters
                    // by CreateTagConfigurations are left alone.
                    FENROBEXConfigurationManager.Instance.RemoveCustomParameters(customConfigurations);
                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                    // As in UpdateCustomConfigurations, success reports the fixed type
                    // OperationType.RemoveCustomParameter, while the failure paths report the
                    // caller's operationType.
                    response = new OperationResponseRecord(serverGuid, OperationType.RemoveCustomParameter, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        #endregion

        #region Action

        /// <summary>
        /// Adds each parameter in the request as a tag through the tag manager, attributed to the
        /// session's user.
        /// </summary>
        private FENROBEXRecordBase AddTags(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid, Guid sessionID)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string username = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    IEnumerable<ConfigurationParameterBase> configurations = operationConfiguration.GetAllConfigurationsParameter();
                    foreach (ConfigurationParameterBase config in configurations)
                    {
                        // Each parameter is passed with the user name and true. A throw partway
                        // through leaves the tags already added and returns an error.
                        FENROBEXTagManager.Instance.AddTag(config, username, true);
                    }
                    // Success reports OperationType.AddComponentTag and carries no configuration
                    // container, unlike the custom-configuration methods, which send an empty
                    // container.
                    response = new OperationResponseRecord(serverGuid, OperationType.AddComponentTag, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        /// <summary>
        /// Removes tags listed as XML inside the request and then raises a system event describing
        /// the deletion.
        /// </summary>
        private FENROBEXRecordBase RemoveTags(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid, Guid sessionID)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // Unlike AddTags, the tags to remove are not the container's own parameters.
                    // They come from the string value stored under AddOrEditTagCommand.
                    string listParameters = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.AddOrEditTagCommand);
                    // The XML is parsed into a list before the user name is resolved, so malformed
                    // XML fails the request before any tag is removed.
                    List<ConfigurationParameterBase> configurationList = PQZxmlReader.ReadConfigurationList(listParameters, false).ToList();
                    string username = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    foreach (ConfigurationParameterBase config in configurationList)
                    {
                        FENROBEXTagManager.Instance.RemoveTag(config, username, true);
                    }
                    // The event is built only after every RemoveTag call has succeeded, so no
                    // event is raised when a removal throws. It uses Guid.Empty, carries the
                    // original request container and has the text "Delete tag(s): ".
                    SystemEvent systemEvent = new SystemEvent(Guid.Empty, EventClass.PQSoftEvent, PQZDateTime.UtcNowTelroLor, operationConfiguration, 1, "", "", "", "Delete tag(s): ", EventStatusEnum.NoStatus);
                    // The flag must be set before RaiseAndStoreEvent is called, because the event
                    // is handed over right after.
                    systemEvent.StoreEventToDB = false;
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                    // On success the response carries OperationType.RemoveFENROBEXTag and no
                    // configuration values.
                    response = new OperationResponseRecord(serverGuid, OperationType.RemoveFENROBEXTag, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        #endregion Action

        #region Advanced Actions

        /// <summary>
        /// Returns the default value of each requested standard configuration for one unit type. It
        /// needs both the STD_UNIT_TYPE string and the UnitWizardConfigurationValues list of names.
        /// </summary>
        private FENROBEXRecordBase GetConfigurationsDefaultValuesByUnitType(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();

                    string unitTypeValue;
                    ListValuesContainer<String> configurationEnumValues;
                    // If either value is missing, the loop is skipped and the reply is OK with an
                    // empty container, not an error.
                    if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_UNIT_TYPE, out unitTypeValue) && operationConfiguration.TryGetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.UnitWizardConfigurationValues, out configurationEnumValues))
                    {
                        foreach (var item in configurationEnumValues)
                        {
                            StandardConfigurationEnum enumItem;
                            // Each list entry is parsed as a StandardConfigurationEnum name, and
                            // entries that fail to parse are skipped. For example, the list
                            // ["UnitID", "NoSuchName"] yields a lookup for UnitID only.
                            // Enum.TryParse is case-sensitive here and also accepts numeric
                            // strings.
                            if (Enum.TryParse(item.ToString(), out enumItem))
                            {
                                ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(enumItem);

                                ConfigurationParameterAndValue configurationDefaultValue = FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(parameterBase, unitTypeValue);
                                // Parameters without a default for this unit type are left out, so
                                // the reply may hold fewer entries than were requested.
                                if (configurationDefaultValue != null)
                                {
                                    responseConfigurationValues.Add(configurationDefaultValue);
                                }
                            }
                        }
                    }
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        /// <summary>
        /// Collects, for each requested parameter, the values that components hold for it. All of
        /// them are returned as a single XML string.
        /// </summary>
        private FENROBEXRecordBase GetConfigurationsComponentsValues(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer responseConfigurationValues = new ConfigurationParameterAndValueContainer();
                    List<ConfigurationParameterBase> customParameters = operationConfiguration.GetAllConfigurationsParameter();
                    Dictionary<ConfigurationParameterBase, List<BaseValue>> returnConfigValues = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
                    foreach (ConfigurationParameterBase parameter in customParameters)
                    {
                        List<BaseValue> values = FENROBEXTagManager.Instance.GetConfigurationValuesOfComponents(parameter);
                        // Dictionary.Add throws if two requested parameters are equal as keys, and
                        // that is reported as InternalServerError.
                        returnConfigValues.Add(parameter, values);
                    }
                    // The map of parameter to value list is serialized into one XML string and
                    // stored under UnitConfigurationValues, so a successful reply has exactly one
                    // entry whatever the number of parameters. The caller has to parse that XML to
                    // read the values.
                    string xml = PQZxmlWriter.WriteConfigurationAndValues(returnConfigValues, false);
                    ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.UnitConfigurationValues, new FENROBEXValue<string>(xml, FENROBEXType.STRING));

                    responseConfigurationValues.Add(paramValue);
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, responseConfigurationValues);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.InternalServerError);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarded requests return whatever the remote server answers, and the local
                // catch blocks play no part in that path.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            return response;
        }

        #endregion Advanced Actions
    }
}
