/*
 * Handles compliance and event-definition operation requests for the request manager, turning a
 * container of request parameters into one response record. Six of the eight handlers first decide
 * whether the target is served here, either by looking the object GUID up as a physical or local
 * component or by asking IsRunningServer; if not, they forward the unchanged request to a remote
 * server. Served requests read their inputs from the configuration, call the compliance or
 * event-detection manager singleton, and usually wrap the result as one typed parameter.
 * Exceptions raised inside the try blocks become error-status response records and are logged. The
 * two event-definition handlers also require an admin session and raise a stored system event on
 * success.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using Common.Logging;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using TelroLor;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.PowerQuality;

#endregion



namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Returns the definition text of a named compliance method for a physical component, or
        /// relays the request when the component is not held by this server. objectGuid must carry
        /// a value: the cast below sits outside the try block, so a null GUID throws
        /// InvalidOperationException to the caller instead of producing an error record.
        /// </summary>
        private FENROBEXRecordBase GetComplianceDefinition(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // Every branch below assigns this, so the single return at the end always sends a
            // built record.
            FENROBEXRecordBase responseRecord = null;
            // Filled by the lookup below; only used as a locality test here, since the definition
            // depends on the method name alone.
            FENROBEXPhysicalComponent requiredComponent;
            // check if requried component (objectGuid) is local, then do the job, else redirect it to the remote server.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)objectGuid, out requiredComponent))
            {
                try
                {
                    //// grab information from the operation configuration.
                    string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                    // The definition comes from the compliance manager by method name; the
                    // component plays no part in the text returned.
                    string complianceDefinition = FENROBEXComplianceManager.Instance.GetComplianceDefinition(complianceMethod);
                    // prepare operation configuration
                    ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                    // The definition is sent back as a STRING-typed value so the caller can read
                    // it with the same typed accessor used for requests.
                    FENROBEXValue<string> complianceDefinitionType = new FENROBEXValue<string>(complianceDefinition, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                    // The response carries exactly one parameter, keyed
                    // COMPLIANCE_DEFINITIONDETAIL, which the client reads back from the reply
                    // configuration.
                    ConfigurationParameterAndValue responseConfParamAndValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPLIANCE_DEFINITIONDETAIL, complianceDefinitionType);
                    // If the compliance manager throws, this point is never reached and one of the
                    // catch blocks below builds the reply instead.
                    responseConfiguration.Add(responseConfParamAndValue);
                    // create response record
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.COMPLIANCE_DEFINITION_RESPONSE, responseConfiguration);
                }
                catch (ErrorException ee)
                {
                    // An ErrorException carries its own status, which is passed straight to the
                    // client; the reply keeps the request's operation type and has no
                    // configuration.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                    // The log line includes the full exception text and the status name, so the
                    // status reported to the client can be matched to its cause.
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                     EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    // Any other exception collapses to the generic StatusOperationException, so
                    // the client cannot tell the underlying cause apart; only the log keeps it.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // The original operation type and configuration are forwarded untouched, and
                // whatever the remote server answers is returned as is.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }

        /// <summary>
        /// Returns the parameter-description map for a compliance method. There is no object GUID
        /// and no locality check, so the request is always answered by this server and every reply
        /// carries a null object GUID.
        /// </summary>
        private FENROBEXRecordBase GetCompliancePrmDescMap(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID)
        {
            FENROBEXRecordBase responseRecord = null;
            try
            {
                //// grab information from the operation configuration.
                string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                // The map is produced by the compliance manager as a single string keyed only by
                // method name.
                string compliancePrmDescMap = FENROBEXComplianceManager.Instance.GetCompliancePrmsDescMap(complianceMethod);
                // prepare operation configuration
                ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                // Although the variable name mentions a definition type, it holds the description
                // map, wrapped as a STRING value.
                FENROBEXValue<string> complianceDefinitionType = new FENROBEXValue<string>(compliancePrmDescMap, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                // The map is stored under COMPLIANCE_DEFINITIONPRM_DESC_MAP, and the reply type is
                // COMPLIANCE_DEFINITIONPRM_DESC_RESPONSE rather than the request's type.
                ConfigurationParameterAndValue responseConfParamAndValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPLIANCE_DEFINITIONPRM_DESC_MAP, complianceDefinitionType);
                responseConfiguration.Add(responseConfParamAndValue);
                // create response record
                responseRecord = new OperationResponseRecord(null, OperationType.COMPLIANCE_DEFINITIONPRM_DESC_RESPONSE, responseConfiguration);
            }
            catch (ErrorException ee)
            {
                // Error replies here also use a null object GUID, matching the success path.
                responseRecord = new OperationResponseRecord(null, operationType, ee.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                 EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                // Unexpected failures are reported with the generic operation-exception status and
                // logged with the full exception.
                responseRecord = new OperationResponseRecord(null, operationType, PQZStatus.StatusOperationException, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }
            return responseRecord;
        }

        /// <summary>
        /// Returns the general compliance configuration and event IDs of a local component for one
        /// compliance method. Unlike the definition lookups, this needs a local component, which is
        /// handed to the compliance manager.
        /// </summary>
        private FENROBEXRecordBase GetComplianceConfigurationsAndEventsID(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;
            // Typed as a local component because the compliance manager's call below needs one,
            // unlike the physical-component lookups elsewhere in this file.
            FENROBEXLocalComponent requiredComponent;
            // check if requried component (objectGuid) is local, then do the job, else redirect it to the remote server.
            if (SolsaVelsManager.Instance.TryGetLocalComponent((Guid)objectGuid, out requiredComponent))
            {
                try
                {
                    //// grab information from the operation configuration.
                    string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                    // The compliance manager builds the whole response configuration itself, so
                    // this handler adds no parameters of its own.
                    ConfigurationParameterAndValueContainer responseConfiguration = FENROBEXComplianceManager.Instance.GetComplianceGeneralConfigurationsAndEventsID(requiredComponent, complianceMethod);
                    // A successful reply is typed
                    // GET_COMPLIANCE_GENERAL_CONFIGURATION_AND_ID_RESPONSE; error replies keep the
                    // request's type instead.
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.GET_COMPLIANCE_GENERAL_CONFIGURATION_AND_ID_RESPONSE, responseConfiguration);
                }
                catch (ErrorException ee)
                {
                    // The ErrorException status is returned unchanged so the client sees the
                    // manager's specific failure reason.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                     EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // When the component is not local, the request goes to the remote server with the
                // same operation type and configuration.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }

        /// <summary>
        /// Returns the compliance evaluation period of a physical component for a compliance
        /// method, as a PQZTIME value holding ticks.
        /// </summary>
        private FENROBEXRecordBase GetComplianceEvaluationPeriod(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;
            FENROBEXPhysicalComponent requiredComponent;
            // check if requried component (objectGuid) is local, then do the job, else redirect it to the remote server.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)objectGuid, out requiredComponent))
            {
                try
                {
                    //// grab information from the operation configuration.
                    string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                    // The period is computed per component and method, so two components can
                    // report different periods for the same method.
                    long complianceEvalPeriodTicks = FENROBEXComplianceManager.Instance.GetComplianceEvaluationPeriod(requiredComponent, complianceMethod);
                    // prepare operation configuration
                    ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                    // The tick count is tagged PQZTIME so the receiver treats the long as a time
                    // value rather than a plain number.
                    FENROBEXValue<long> complianceEvalPeriodTicksParam = new FENROBEXValue<long>(complianceEvalPeriodTicks, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);
                    // Stored under COMPLIANCE_TIME_RANGE, which is the only parameter in the
                    // reply.
                    ConfigurationParameterAndValue responseConfParamAndValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPLIANCE_TIME_RANGE, complianceEvalPeriodTicksParam);
                    responseConfiguration.Add(responseConfParamAndValue);
                    // create response record
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.GET_COMPLIANCE_EVALUATIONPERIOD_RESPONSE, responseConfiguration);
                }
                catch (ErrorException ee)
                {
                    // A manager ErrorException becomes the reply status; nothing is put into the
                    // reply configuration.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                     EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // Non-local components are handled by the remote server, and its reply is returned
                // directly.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }
        /// <summary>
        /// Recalculates compliance for a local component over a requested period and stores the
        /// results in the database. It needs STARTING_PERIOD, ENDING_PERIOD, COMPLIANCE_METHODNAME
        /// and FEEDER_ID in the request, and resolves the feeder's network before calculating.
        /// </summary>
        private FENROBEXRecordBase RecalcComplianceAndSaveToDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;
            FENROBEXLocalComponent requiredComponent;
            // check if requried component (objectGuid) is local, then do the job, else redirect it to the remote server.
            if (SolsaVelsManager.Instance.TryGetLocalComponent((Guid)objectGuid, out requiredComponent))
            {
                try
                {
                    uint submittedBy = 1; // The id of the admin user.
                    //// grab information from the operation configuration.
                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STARTING_PERIOD);
                    // endTime is used both as the end of the recalculation and as the point where
                    // the feeder-to-network mapping is read.
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.ENDING_PERIOD);
                    string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                    // The feeder ID selects which entry of the network mapping is used and is also
                    // passed on to the calculation.
                    uint feederID = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.FEEDER_ID);

                    uint networkID;
                    Dictionary<uint, uint> networkMapping;
                    // The mapping is read over a one-second window ending at endTime; for an end
                    // of 12:00:00 the window is 11:59:59 to 12:00:00, so the feeder's network at
                    // the end of the period is used.
                    requiredComponent.GetElectricalMappingFeederToNetwork((endTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, endTime.TicksTelroLor, out networkMapping);
                    // A missing feeder entry and a network ID of 0 are both rejected, so
                    // calculation runs only when the feeder maps to a non-zero network.
                    if(!networkMapping.TryGetValue(feederID, out networkID) || networkID == 0)
                    {
                        // This early return happens inside the try block without logging, so the
                        // client gets the network-ID status and no message is written.
                        responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusNetworkIDIsInvalidForElectricalFlowEstimation, null);
                        return responseRecord;
                    }

                    //// all nessesary times will be calculated and complaince values and data will be stored in DB.
                    FENROBEXComplianceManager.Instance.CalculateAndStoreCompliancesInTimeRange(requiredComponent, true, complianceMethod, startTime.TicksTelroLor, endTime.TicksTelroLor, submittedBy, networkID, feederID);
                    // A successful recalculation replies with an empty configuration; the results
                    // are in the database, not in the reply.
                    ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.RECALC_COMPLIANCE_AND_STORE_RESPONSE, responseConfiguration);
                }
                catch (ErrorException ee)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);

                    // This one status is reported through the compliance manager's own event
                    // writer instead of the message log; the client still receives the same status
                    // in the reply built above.
                    if (ee.ErrorStatus == PQZStatus.StatusCalculate2MinutesEvaluationDurationMoreThan2Hours)
                        FENROBEXComplianceManager.WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(requiredComponent, ee);
                    else
                    {
                        // Every other ErrorException status is logged as an error, as in the other
                        // handlers.
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                  EventLogEntryType.Error);
                    }
                }
                catch (Exception e)
                {
                    // Unexpected exceptions during mapping or calculation give the generic status;
                    // stores finished before the failure are not undone here.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // Recalculation for a non-local component is delegated to the remote server that
                // holds it.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }
        /// <summary>
        /// Returns the chapters and codes of a compliance method as an XML string. Like the
        /// description-map lookup, it never forwards the request, but it echoes objectGuid in every
        /// reply.
        /// </summary>
        private FENROBEXRecordBase GetComplianceChaptersCode(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;
            try
            {
                //// grab information from the operation configuration.
                string complianceMethod = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_METHODNAME);
                // The compliance manager supplies the chapter codes, and the power-quality utility
                // turns them into one XML string before they are sent.
                string chaptersCodes = PowerQualityUtility.GetXMLCompliancesAndChaptersCode(FENROBEXComplianceManager.Instance.GetComplianceChaptersCodes(complianceMethod), true);
                // prepare operation configuration
                ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                FENROBEXValue<string> chaptersCodesValue = new FENROBEXValue<string>(chaptersCodes, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                // The XML is sent under COMPLIANCE_CHAPTERS_AND_CODES, and a successful reply is
                // typed COMPLIANCE_CHAPTERS_AND_CODES_REPLY.
                ConfigurationParameterAndValue responseConfParamAndValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPLIANCE_CHAPTERS_AND_CODES, chaptersCodesValue);
                responseConfiguration.Add(responseConfParamAndValue);
                // create response record
                responseRecord = new OperationResponseRecord(objectGuid, OperationType.COMPLIANCE_CHAPTERS_AND_CODES_REPLY, responseConfiguration);
            }
            catch (ErrorException ee)
            {
                // Conversion or lookup failures that raise ErrorException report their own status;
                // others fall to the generic handler below.
                responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                 EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }
            return responseRecord;
        }

        #region Asynchronous Operations

        /// <summary>
        /// Adds a new event definition through the event-detection manager and returns its new ID.
        /// Only admin sessions may do this, and the check runs before routing, so a non-admin
        /// request is refused here even when it would otherwise be forwarded.
        /// </summary>
        private FENROBEXRecordBase AddNewEvent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            // Refusals use an ErrorRecord rather than an OperationResponseRecord, so callers must
            // handle both record types.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                return new ErrorRecord(objectGuid, PQZStatus.StatusOperationEventChangeWithNoAdminAccount);

            // When this server is not the running one for the object, the request is forwarded
            // instead of being added locally.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The event definition text is taken from COMPLIANCE_EVENT_DEFINITION; the
                    // whole configuration is passed on as well for the manager's other settings.
                    string eventDefinition = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_EVENT_DEFINITION);

                    // The manager assigns the ID; it is the only value returned to the client.
                    uint newEventID = FENROBEXEventDetectionManager.Instance.AddNewEvent(eventDefinition, operationConfiguration);

                    ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                    responseConfiguration.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_NEW_EVENT_ID, newEventID);
                    // Unlike the compliance lookups, the success reply reuses the request's
                    // operation type.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, responseConfiguration);

                    // The system event is raised only when the response status is OK; if
                    // adding the definition throws, no system event is written.
                    if ((responseRecord is OperationResponseRecord) && ((OperationResponseRecord)responseRecord).Status == PQZStatus.OK)
                    {
                        SystemEvent item = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.COMPLIANCE, PQZDateTime.UtcNowTelroLor, (byte)30, $"Created new event definition: ID {newEventID}", "admin", "", "", EventStatusEnum.NOT_READY);
                        // This call is inside the try block, so if raising or storing the event
                        // throws, the reply becomes an error record even though the definition was
                        // already added.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(item);
                    }
                }
                catch (ErrorException ee)
                {
                    // ErrorException from the manager or event raising is turned into a status
                    // reply and logged.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                     EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarding happens only after the admin check passed on this server.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }
        /// <summary>
        /// Adds a new aggregated event definition. It follows the same admin check, routing, reply
        /// and system-event steps as AddNewEvent, differing only in the event-detection manager
        /// call used.
        /// </summary>
        private FENROBEXRecordBase AddNewAggEvent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            // Non-admin sessions get an ErrorRecord with the event-change status, whatever server
            // holds the object.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                return new ErrorRecord(objectGuid, PQZStatus.StatusOperationEventChangeWithNoAdminAccount);

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string eventDefinition = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_EVENT_DEFINITION);

                    // The aggregated variant of the manager call returns the new definition ID the
                    // same way.
                    uint newEventID = FENROBEXEventDetectionManager.Instance.AddNewAggEvent(eventDefinition, operationConfiguration);

                    ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                    // The new ID goes back under COMPLIANCE_NEW_EVENT_ID, the same key AddNewEvent
                    // uses, so clients read both replies alike.
                    responseConfiguration.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_NEW_EVENT_ID, newEventID);
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, responseConfiguration);

                    if ((responseRecord is OperationResponseRecord) && ((OperationResponseRecord)responseRecord).Status == PQZStatus.OK)
                    {
                        // Same system event as in AddNewEvent: fixed "admin" user, current UTC
                        // time, and raised only after an OK response.
                        SystemEvent item = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.COMPLIANCE, PQZDateTime.UtcNowTelroLor, (byte)30, $"Created new event definition: ID {newEventID}", "admin", "", "", EventStatusEnum.NOT_READY);
                        // As in AddNewEvent, a failure while raising the event replaces the OK
                        // reply with an error reply.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(item);
                    }
                }
                catch (ErrorException ee)
                {
                    // The manager's ErrorException status is returned with no reply configuration.
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ee.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ee + ". Error Status : " + ee.ErrorStatus.ToString(),
                                     EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.StatusOperationException, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                // Requests for objects not served here go to the remote server unchanged.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecord;
        }
        #endregion
    }
}
