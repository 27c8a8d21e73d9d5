/*
 * Handles admin requests that delete users and groups, and requests that list the parameters a
 * component supports or holds data for. Each handler returns a single response record instead of
 * throwing. The status comes from an ErrorException, from a general failure status or from
 * explicit checks. The removal handlers first check IsRunningServer and then an admin session, and
 * they process each entry separately so one bad entry does not stop the rest. The parameter
 * handlers look up the component through SolsaVelsManager. A local component is queried in-process
 * by a FromLocalComponent helper. Any other component is sent a one-record request through its
 * remote server, and the first record of the answer is returned as is.
 */
namespace FENROBEX.Server.Managers.Requests
{
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Exceptions;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Service;
    using FENROBEX.Server.Components;
    using FENROBEX.Server.Managers.Components;
    using FENROBEX.Server.Managers.Security;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Deletes each user whose GUID string is listed under UsersGuidsToRemove, on behalf of the
        /// given session. The checks run in order: server running, then admin session, then the
        /// removal itself. The first failing check decides the status, and in that case nothing is
        /// removed.
        /// </summary>
        private FENROBEXRecordBase RemoveUsers(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase retRecord;

            // When IsRunningServer is false, the answer is E_SERVER_DisabledByUser inside an
            // OperationResponseRecord. RemoveGroups answers the same case with an ErrorRecord
            // instead.
            if (IsRunningServer(objectGuid))
            {
                if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    // The outer handlers cover failures outside the per-entry loop, such as
                    // reading the list from the configuration. In that case no list of failed
                    // entries is returned.
                    try
                    {
                        ListValuesContainer<String> usersGuidsToBeRemoved = operationConfiguration.GetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.UsersGuidsToRemove]);

                        bool errorHappened = false;

                        ListValuesContainer<String> faildUsersToRemove = new ListValuesContainer<String>();

                        // Entries are handled one by one, so a bad entry is recorded and the loop
                        // moves on. Example: for ["<valid guid>", "abc"], the first user is
                        // removed, and "abc" fails to parse as a Guid and goes into the failed
                        // list.
                        foreach (String userGuidString in usersGuidsToBeRemoved)
                        {
                            try
                            {
                                Guid userGuid = new Guid(userGuidString);

                                // RemoveUser also receives the session ID. Any exception it throws
                                // marks only this entry as failed.
                                FENROBEXSecurityManager.Instance.RemoveUser(userGuid, sessionID);
                            }
                            catch
                            {
                                // The bare catch treats a parse error and any error from
                                // RemoveUser the same way. The original string, not a parsed Guid,
                                // is sent back so the caller can match it to what it sent.
                                faildUsersToRemove.Add(userGuidString);
                                errorHappened = true;
                            }
                        }

                        // The failed list is wrapped as a VSTRING value and is always built, but
                        // it is attached to the response only in the error branch below.
                        FENROBEXValue<ListValuesContainer<String>> faildUsersValue = new FENROBEXValue<ListValuesContainer<String>>(faildUsersToRemove, FENROBEXType.VSTRING);

                        // The response parameter holds the failed GUID strings exactly as they
                        // were sent.
                        ConfigurationParameterAndValue responseUserNotFoundParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.UsernamesOfFaildToremove, faildUsersValue);

                        ConfigurationParameterAndValueContainer usersRemoving = new ConfigurationParameterAndValueContainer();

                        usersRemoving.Add(responseUserNotFoundParam);

                        // The status reports only whether any entry failed. If some entries
                        // failed, E_USERNameNotFound is returned together with the failed list,
                        // even though earlier entries in the same request were already removed and
                        // stay removed. An empty input list gives OK.
                        if(!errorHappened)
                        {
                            // The success response uses the fixed REMOVE_USERS type, while the
                            // catch branches use the operationType argument.
                            retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_USERS, PQZStatus.OK);
                        }
                        else
                        {
                            retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_USERS, PQZStatus.E_USERNameNotFound, usersRemoving);
                        }
                    }
                    catch (ErrorException e)
                    {
                        // An ErrorException supplies its own status, which becomes the response
                        // status. The exception and its status are also written to the event log
                        // as an error.
                        retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                    }
                    catch (Exception e)
                    {
                        // Any other exception maps to F_GENERAL_EXCEPTION and is logged without a
                        // status.
                        retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);
                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
                else
                {
                    // Sessions not opened by an admin get E_LackOfPrivilagesForUserType, and
                    // RemoveUser is never called.
                    retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_USERS, PQZStatus.E_LackOfPrivilagesForUserType);
                }
            }
            else
            {
                retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_USERS, PQZStatus.E_SERVER_DisabledByUser);
            }

            return retRecord;
        }

        /// <summary>
        /// Deletes each group listed under GroupsGuidsToRemove, with the same per-entry handling as
        /// RemoveUsers. Entries that fail to parse or to be removed are collected, and any failure
        /// gives E_GroupGuidNotFound with the list under GroupsGuidsOfFaildToRemove. Groups removed
        /// before a failing entry stay removed, and an empty list gives OK.
        /// </summary>
        private FENROBEXRecordBase RemoveGroups(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase retRecord;

            if (IsRunningServer(objectGuid))
            {
                if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    try
                    {
                        ListValuesContainer<String> groupsGuidsToBeRemoved = operationConfiguration.GetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.GroupsGuidsToRemove]);

                        bool errorHappened = false;

                        ListValuesContainer<String> faildGroupsToRemove = new ListValuesContainer<String>();

                        foreach (String groupGuidString in groupsGuidsToBeRemoved)
                        {
                            try
                            {
                                Guid groupGuid = new Guid(groupGuidString);

                                FENROBEXSecurityManager.Instance.RemoveGroup(groupGuid, sessionID);
                            }
                            catch
                            {
                                // As with users, a parse error and a removal error are not told
                                // apart; both only add the original string to the failed list.
                                faildGroupsToRemove.Add(groupGuidString);
                                errorHappened = true;
                            }
                        }

                        FENROBEXValue<ListValuesContainer<String>> responseUsersValue = new FENROBEXValue<ListValuesContainer<String>>(faildGroupsToRemove, FENROBEXType.VSTRING);

                        ConfigurationParameterAndValue responseUserNotFoundParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.GroupsGuidsOfFaildToRemove, responseUsersValue);

                        ConfigurationParameterAndValueContainer allUsersGroups = new ConfigurationParameterAndValueContainer();

                        allUsersGroups.Add(responseUserNotFoundParam);

                        if (!errorHappened)
                        {
                            retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_GROUPS, PQZStatus.OK);
                        }
                        else
                        {
                            retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_GROUPS, PQZStatus.E_GroupGuidNotFound, allUsersGroups);
                        }
                    }
                    catch (ErrorException e)
                    {
                        retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                    }
                    catch (Exception e)
                    {
                        retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);

                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
                else
                {
                    retRecord = new OperationResponseRecord(objectGuid, OperationType.REMOVE_GROUPS, PQZStatus.E_LackOfPrivilagesForUserType);
                }
            }
            else
            {
                // Unlike the other branches, this returns an ErrorRecord directly rather than an
                // OperationResponseRecord, so callers get a different record type when the server
                // is not running.
                return new ErrorRecord(objectGuid, PQZStatus.E_SERVER_DisabledByUser);
            }

            return retRecord;
        }

        /// <summary>
        /// Returns the parameters a component supports within the time window given in the request.
        /// The component is looked up by objectGuid. Local components are queried through
        /// GetAllSupportedParametersFromLocalComponent, and all others are forwarded.
        /// </summary>
        private FENROBEXRecordBase GetAllSupportedParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase retRecord;

            try
            {
                SolsaVel allCompParameters;
                // objectGuid must have a value, because .Value on a null Guid? throws
                // InvalidOperationException, which the general handler below turns into
                // F_GENERAL_EXCEPTION. The two true flags are passed to TryGetComponent unchanged.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out allCompParameters))
                {
                    FENROBEXLocalComponent localComp;

                    // A successful cast to FENROBEXLocalComponent selects the in-process path;
                    // every other component type takes the remote branch.
                    if ((localComp = (allCompParameters as FENROBEXLocalComponent)) != null)
                    {
                        retRecord = this.GetAllSupportedParametersFromLocalComponent(localComp, operationType, operationConfiguration);
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComp = allCompParameters as FENROBEXRemoteComponent;
                        // The forwarded record is addressed to the remote component's CompGuid and
                        // carries the caller's configuration unchanged, so the remote server reads
                        // the same start and end times.
                        OperationRequestRecord record = new OperationRequestRecord(remoteComp.CompGuid, OperationType.GET_ALL_SUPPORTED_PARAMETERS, operationConfiguration);
                        FENROBEXRequest request = new FENROBEXRequest();
                        request.AddRecord(record);

                        // Because this returns from inside the try, a failing remote call is still
                        // caught below. A successful answer is passed back as its first record,
                        // without any local processing.
                        return remoteComp.RemoteServer.Request(request).GetRecord(0);
                    }
                }
                else
                {
                    // An unknown component id gives an ErrorRecord with
                    // E_SERVER_ComponentIdNotExist, not an OperationResponseRecord.
                    retRecord = new ErrorRecord(objectGuid, PQZStatus.E_SERVER_ComponentIdNotExist);
                }
            }
            catch (ErrorException e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);
                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
            }

            return retRecord;
        }

        /// <summary>
        /// Reads the start and end times and adjusts them by the device offset. It then asks the
        /// component for its supported parameters in that window and packs the three outputs into
        /// one response record.
        /// </summary>
        private FENROBEXRecordBase GetAllSupportedParametersFromLocalComponent(FENROBEXLocalComponent localComp, OperationType operationType, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            // Both times are required here. Whatever GetConfigurationValue does when a key is
            // missing reaches the caller's exception handlers.
            PQZDateTime startDateTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.GetSupportedParametersStartDateTime);
            PQZDateTime endDateTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.GetSupportedParametersEndDateTime);

            // The device offset is applied only when the last stored configuration has status OK
            // and holds a long value. In any other case the requested window is passed through
            // unchanged.
            var externalOffset = localComp.GetLastConfiguration(StandardConfigurationEnum.ExternalDevicesOffset);
            if(externalOffset != null && externalOffset.Status == PQZStatus.OK && externalOffset.ConfigurationValue != null)
            {
                FENROBEXValue<long> externalOffsetValue = externalOffset.ConfigurationValue as FENROBEXValue<long>;

                if(externalOffsetValue != null)
                {
                    long timeOffsetInTicks = externalOffsetValue.Value;
                    // The window is shifted by subtracting a span built from the negated offset.
                    // Example: an offset of 600 ticks subtracts a span of -600 ticks from both
                    // ends, so the window keeps its width and only its position moves.
                    startDateTime = startDateTime - new PQZTimeSpan(-timeOffsetInTicks);
                    endDateTime = endDateTime - new PQZTimeSpan(-timeOffsetInTicks);
                }
            }

            HashSet<String> superGroup;
            String measurementParametersXML, eventsXML;

            // The times are passed as TicksTelroLor values. The component fills three outputs, and
            // each is checked for null or empty below before use.
            localComp.GetAllSupportedParameters(startDateTime.TicksTelroLor,
                                                endDateTime.TicksTelroLor,
                                                out superGroup,
                                                out measurementParametersXML,
                                                out eventsXML);

            ConfigurationParameterAndValueContainer supportParametersContainer = new ConfigurationParameterAndValueContainer();

            // A null superGroup leaves SupergroupParametersNames out of the response rather than
            // sending an empty list. The set is copied into a list, so the list order follows the
            // set's enumeration order.
            if (superGroup != null)
            {
                ListValuesContainer<String> listGroups = new ListValuesContainer<String>();
                listGroups.AddRange(superGroup.ToList());
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.SupergroupParametersNames, new FENROBEXValue<ListValuesContainer<String>>(listGroups, FENROBEX.Data.Configurations.Enums.FENROBEXType.VSTRING)));
            }

            // Null or empty XML strings are skipped, so the caller must treat a missing key as
            // nothing reported.
            if (!String.IsNullOrEmpty(measurementParametersXML))
            {
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.GetAllSupportedParametersXmlResponseKey, new FENROBEXValue<String>(measurementParametersXML, FENROBEXType.STRING)));
            }

            if (!String.IsNullOrEmpty(eventsXML))
            {
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.GetAllSupportedEventsParametersXmlResponseKey, new FENROBEXValue<String>(eventsXML, FENROBEXType.STRING)));
            }

            // The response is addressed to the component's CompGuid rather than to the objectGuid
            // argument.
            FENROBEXRecordBase retRecord = new OperationResponseRecord(localComp.CompGuid, operationType, supportParametersContainer);

            return retRecord;
        }

        /// <summary>
        /// Uses the same lookup and forwarding as GetAllSupportedParameters, but without a time
        /// window. isRealTime is handed to the local helper, and the forwarded request keeps the
        /// caller's operationType instead of a fixed one.
        /// </summary>
        private FENROBEXRecordBase GetAllInstantSupportedParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, bool isRealTime)
        {
            FENROBEXRecordBase retRecord;

            try
            {
                SolsaVel allCompParameters;
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out allCompParameters))
                {
                    FENROBEXLocalComponent localComp;

                    if ((localComp = (allCompParameters as FENROBEXLocalComponent)) != null)
                    {
                        retRecord = this.GetAllInstantSupportedParametersFromLocalComponent(localComp, operationConfiguration, isRealTime, operationType);
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComp = allCompParameters as FENROBEXRemoteComponent;
                        OperationRequestRecord record = new OperationRequestRecord(remoteComp.CompGuid, operationType, operationConfiguration);
                        FENROBEXRequest request = new FENROBEXRequest();
                        request.AddRecord(record);

                        return remoteComp.RemoteServer.Request(request).GetRecord(0);
                    }
                }
                else
                {
                    retRecord = new ErrorRecord(objectGuid, PQZStatus.E_SERVER_ComponentIdNotExist);
                }
            }
            catch (ErrorException e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);
                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
            }

            return retRecord;
        }

        /// <summary>
        /// Asks the component for its instant electrical parameters. The response uses the same
        /// three optional keys, with the same skip rules, as the time-window variant.
        /// </summary>
        private FENROBEXRecordBase GetAllInstantSupportedParametersFromLocalComponent(FENROBEXLocalComponent localComp, ConfigurationParameterAndValueContainer operationConfiguration, bool isRealTimeOperation, OperationType operationType)
        {
            HashSet<String> superGroup;
            String measurementParametersXML, eventsParametersXML;

            localComp.GetAllInstantElectricalParameters(isRealTimeOperation,
                                                        out superGroup,
                                                        out measurementParametersXML,
                                                        out eventsParametersXML);

            ConfigurationParameterAndValueContainer supportParametersContainer = new ConfigurationParameterAndValueContainer();

            if (superGroup != null)
            {
                ListValuesContainer<String> listGroups = new ListValuesContainer<String>();
                listGroups.AddRange(superGroup.ToList());
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.SupergroupParametersNames, new FENROBEXValue<ListValuesContainer<String>>(listGroups, FENROBEX.Data.Configurations.Enums.FENROBEXType.VSTRING)));
            }

            if (!String.IsNullOrEmpty(measurementParametersXML))
            {
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.GetAllSupportedParametersXmlResponseKey, new FENROBEXValue<String>(measurementParametersXML, FENROBEXType.STRING)));
            }

            if (!String.IsNullOrEmpty(eventsParametersXML))
            {
                supportParametersContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.GetAllSupportedEventsParametersXmlResponseKey, new FENROBEXValue<String>(eventsParametersXML, FENROBEXType.STRING)));
            }

            FENROBEXRecordBase retRecord = new OperationResponseRecord(localComp.CompGuid, operationType, supportParametersContainer);

            return retRecord;
        }

        /// <summary>
        /// Reports the parameters that hold data, using the same lookup pattern. The forwarded
        /// request always uses GetAllParametersWithData whatever operationType was passed, while
        /// error responses use operationType.
        /// </summary>
        private FENROBEXRecordBase GetAlldParametersThatHaveData(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase retRecord;

            try
            {
                SolsaVel allCompParameters;
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out allCompParameters))
                {
                    FENROBEXLocalComponent localComp;

                    if ((localComp = (allCompParameters as FENROBEXLocalComponent)) != null)
                    {
                        // The local helper receives only the component and the configuration;
                        // operationType is not passed on.
                        retRecord = this.GetAllParametersThatHaveDataFromLocalComponent(localComp, operationConfiguration);
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComp = allCompParameters as FENROBEXRemoteComponent;
                        OperationRequestRecord record = new OperationRequestRecord(remoteComp.CompGuid, OperationType.GetAllParametersWithData, operationConfiguration);
                        FENROBEXRequest request = new FENROBEXRequest();
                        request.AddRecord(record);

                        return remoteComp.RemoteServer.Request(request).GetRecord(0);
                    }
                }
                else
                {
                    retRecord = new ErrorRecord(objectGuid, PQZStatus.E_SERVER_ComponentIdNotExist);
                }
            }
            catch (ErrorException e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);
                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
            }

            return retRecord;
        }

        /// <summary>
        /// Collects the custom measurement parameters of every physical component within the
        /// requested window and returns them as one XML string. When IsRunningServer is false, the
        /// whole request goes to SendOperationRequestToRemoteServer and no local work is done.
        /// </summary>
        private FENROBEXRecordBase GetAllCustomParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase retRecord;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    PQZDateTime startDateTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.GetSupportedParametersStartDateTime);
                    PQZDateTime endDateTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.GetSupportedParametersEndDateTime);
                    HashSet<FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter> totalCustomParameters = new HashSet<FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter>();
                    // Each component returns XML, which is parsed back into objects so results
                    // from several components can be merged. The HashSet drops entries that are
                    // equal under the type's equality, so a parameter reported by two components
                    // appears once.
                    foreach (FENROBEXPhysicalComponent physComp in SolsaVelsManager.Instance.GetPhysicalComponents(false))
                    {
                        foreach (FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter param in FENROBEX.PQZxml.PQZxmlReader.ReadCustomMeasurmentsParameters(physComp.GetAllCustomParameters(startDateTime.TicksTelroLor, endDateTime.TicksTelroLor)))
                        {
                            totalCustomParameters.Add(param);
                        }
                    }

                    // The merged set is written back as one XML document. HashSet order is not
                    // guaranteed, so parameters may come out in a different order than the
                    // components reported them.
                    String customParametersXML = FENROBEX.PQZxml.PQZxmlWriter.WriteCustomMeasurmentsParameters(totalCustomParameters.ToList(), false);

                    ConfigurationParameterAndValueContainer customParameter = new ConfigurationParameterAndValueContainer();
                    // Even with no physical components, the response still carries this key,
                    // holding whatever the writer produces for an empty list.
                    customParameter.AddParamWithValue<String>(StandardConfigurationEnum.GetCustomParametersXmlResponseKey, customParametersXML);
                    retRecord = new OperationResponseRecord(objectGuid, operationType, customParameter);
                }
                catch (ErrorException e)
                {
                    retRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);

                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    retRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.F_GENERAL_EXCEPTION);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // The remote path skips the local exception handlers here, so its failure handling
                // is whatever SendOperationRequestToRemoteServer provides.
                retRecord = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return retRecord;
        }
    }
}
