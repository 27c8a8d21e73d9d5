/*
 * Runs the server's handlers for event subscriptions, map providers and user and group accounts,
 * turning a ConfigurationParameterAndValueContainer of request parameters into an
 * OperationResponseRecord, or in one case an ErrorRecord. Every handler first asks IsRunningServer
 * whether the target Guid refers to this server. Local work goes to FENROBEXPushDataManager, to
 * SolsaVelsManager's ServerDAL or to FENROBEXSecurityManager. For any other target, map provider
 * requests are relayed with SendOperationRequestToRemoteServer, and the rest answer
 * ServerRemoteConnectionFailed. Inside the try blocks, an ErrorException contributes its own
 * ErrorStatus, any other exception becomes ServerException, and both are logged through
 * WriteMessageLog; the account handlers also require an admin session.
 */
using Common.Logging;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Map;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.PushData;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using System;
using System.Diagnostics;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager: FENROBEXService
    {
        #region "Monitor Requests"

        /// <summary>
        /// Builds an EventsSubscriber from the request's key, waveform flag, only-new flag and
        /// event class, and registers it with the push data manager. The result is OK as soon as
        /// SubscribeToEvent returns without throwing; this method does not check whether the key
        /// was already subscribed.
        /// </summary>
        private FENROBEXRecordBase SubscribeOnEvents(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            // Every branch below assigns this before the return, so the null start value is never
            // returned.
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // new Guid(string) throws on a null or malformed string, for example "abc".
                    // Neither exception is an ErrorException, so the second catch answers
                    // ServerException and logs the text.
                    Guid eventSubscriberKey = new Guid(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EventsSubscriberKey));

                    // Stays Guid.Empty when the TryGet lookup returns false, and the subscriber is
                    // then built with an empty Guid. The lookup reads the EventsSubscriberKey
                    // parameter, the same parameter that supplied eventSubscriberKey.
                    Guid subscriberHvMonitorGuid = Guid.Empty;
                    string hvMonitorGuid;
                    if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventsSubscriberKey, out hvMonitorGuid))
                        subscriberHvMonitorGuid = new Guid(hvMonitorGuid);

                    // Each of these flags is read with GetConfigurationValue, and whatever it
                    // raises goes to the two catch blocks below.
                    bool onlyNewEvents = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.OnlyNewEvents);
                    bool withWaveForm = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.WithWaveForms);
                    // The int is cast to EventClass without any range check here, so any integer
                    // the client sends passes through unchanged to the subscriber.
                    EventClass eventClassToAdd = (EventClass)operationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.EventClass);

                    EventsSubscriber evtSubscriber = new EventsSubscriber(subscriberHvMonitorGuid, withWaveForm, onlyNewEvents, eventClassToAdd);
                    // Subscriptions are kept by FENROBEXPushDataManager under eventSubscriberKey.
                    // Unsubscribing must send the same key and matching subscriber values.
                    FENROBEXPushDataManager.Instance.SubscribeToEvent(eventSubscriberKey, evtSubscriber);

                    // On success the record carries the constant SUBSCRIBE_ON_EVENTS, while both
                    // catch branches echo the incoming operationType; the two agree whenever the
                    // dispatcher routes only that operation here.
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.SUBSCRIBE_ON_EVENTS, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    // Passing ex.ErrorStatus keeps the specific failure code for the client
                    // instead of collapsing it to ServerException.
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Subscriptions are not relayed to other servers: a request aimed anywhere but
                // this running server gets ServerRemoteConnectionFailed straight away.
                responseRecord = new OperationResponseRecord(serverGuid, OperationType.SUBSCRIBE_ON_EVENTS, PQZStatus.ServerRemoteConnectionFailed);
            }
            #endregion

            return responseRecord;
        }

        /// <summary>
        /// Reads the five request parameters exactly as SubscribeOnEvents does and hands them, with
        /// the key, to UnsubscribeToEvent. A parameter set built for subscribing can therefore be
        /// resent unchanged to unsubscribe.
        /// </summary>
        private FENROBEXRecordBase UnsubscribeOnEvents(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // A malformed or null key string throws here and ends as ServerException,
                    // before the push data manager is touched.
                    Guid eventSubscriberKey = new Guid(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EventsSubscriberKey));
                    Guid subscriberHvMonitorGuid = Guid.Empty;

                    string hvMonitorGuid;
                    if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventsSubscriberKey, out hvMonitorGuid))
                        subscriberHvMonitorGuid = new Guid(hvMonitorGuid);

                    bool onlyNewEvents = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.OnlyNewEvents);
                    bool withWaveForm = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.WithWaveForms);
                    // Unchecked enum cast, as in SubscribeOnEvents.
                    EventClass eventClassToAdd = (EventClass)operationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.EventClass);

                    EventsSubscriber evtSubscriber = new EventsSubscriber(subscriberHvMonitorGuid,withWaveForm, onlyNewEvents, eventClassToAdd);

                    // The subscriber passed here is a new instance. Any match against the stored
                    // entry depends on how FENROBEXPushDataManager compares subscribers.
                    FENROBEXPushDataManager.Instance.UnsubscribeToEvent(eventSubscriberKey, evtSubscriber);

                    // OK only means UnsubscribeToEvent returned without throwing; this method
                    // receives no indication of whether an entry was removed.
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.UNSUBSCRIBE_ON_EVENTS, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // As with subscribing, no relay is attempted for a target other than this running
                // server.
                responseRecord = new OperationResponseRecord(serverGuid, OperationType.UNSUBSCRIBE_ON_EVENTS, PQZStatus.ServerRemoteConnectionFailed);
            }
            #endregion

            return responseRecord;
        }
        #endregion "Monitor Requests"

        #region "Map Provider"

        /// <summary>
        /// Creates a MapProvider from the request's name, virtual-server flag and licence, and
        /// inserts it through the server data access layer. For a target other than this server,
        /// the whole request is relayed and the remote reply is returned as this method's result.
        /// </summary>
        private FENROBEXRecordBase AddMapProvider(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string providerName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.MapProviderName);
                    bool serverProvider = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.VirtualServerMapProvider);
                    // The licence is read under STD_MAP_PROVIDER_LICENSE, the key that
                    // GetMapProviderLicense uses for its reply, so a stored licence goes in and
                    // comes back under one key.
                    string license = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_MAP_PROVIDER_LICENSE);

                    MapProvider mapProvider = new MapProvider(providerName, serverProvider, license);
                    // Failures inside InsertMapProvider arrive here as exceptions: an
                    // ErrorException keeps its own status, and anything else becomes
                    // ServerException.
                    SolsaVelsManager.Instance.ServerDAL.InsertMapProvider(mapProvider);
                    // OK is built only after the insert returns, so a throwing insert never
                    // reports success.
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.ADD_MAP_PROVIDER, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // The relay passes the original operationType and the unmodified parameter
                // container, so the remote server runs the same handler on the same input.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            #endregion

            return responseRecord;
        }

        /// <summary>
        /// Local requests are answered here, and requests for other servers are relayed like the
        /// other map provider operations.
        /// </summary>
        private FENROBEXRecordBase RemoveMapProvider(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string providerName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.MapProviderName);
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.REMOVE_MAP_PROVIDER, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // The reply of the server named by serverGuid becomes this method's result without
                // further change.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            #endregion

            return responseRecord;
        }

        /// <summary>
        /// Reads the same three parameters as AddMapProvider and passes a complete MapProvider to
        /// the data layer's UpdateMapProvider. Each field is read with GetConfigurationValue, so
        /// the request has to carry the name, the flag and the licence together, not only the value
        /// being changed.
        /// </summary>
        private FENROBEXRecordBase UpdateMapProvider(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string providerName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.MapProviderName);
                    bool serverProvider = operationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.VirtualServerMapProvider);
                    string license = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_MAP_PROVIDER_LICENSE);

                    MapProvider mapProvider = new MapProvider(providerName, serverProvider, license);
                    // The name inside mapProvider is the only provider identifier handed to the
                    // update call.
                    SolsaVelsManager.Instance.ServerDAL.UpdateMapProvider(mapProvider);
                    // Success uses the constant UPDATE_MAP_PROVIDER; the catch branches echo
                    // operationType, as elsewhere in this class.
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.UPDATE_MAP_PROVIDER, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Remote targets are relayed with the unchanged request.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            #endregion

            return responseRecord;
        }

        /// <summary>
        /// Looks up one provider by name and returns its licence inside a parameter container on
        /// the response record. A client reads the licence from that container rather than from the
        /// status.
        /// </summary>
        private FENROBEXRecordBase GetMapProviderLicense(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string providerName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.MapProviderName);
                    // If GetMapProvider yields null for an unknown name, reading License throws a
                    // NullReferenceException, which the general catch reports as ServerException.
                    string mapLicense = SolsaVelsManager.Instance.ServerDAL.GetMapProvider(providerName).License;
                    // The licence is wrapped as a String-typed FENROBEXValue, so the client reads
                    // it back with GetConfigurationValue<string> under MapProviderLicense.
                    ConfigurationParameterAndValue mapLicenseConfig = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_MAP_PROVIDER_LICENSE, new FENROBEXValue<string>(mapLicense, FENROBEXType.STRING));
                    // The reply container holds exactly one entry, the licence, so the client
                    // needs no other keys to read it.
                    ConfigurationParameterAndValueContainer confParamAndValCont = new ConfigurationParameterAndValueContainer();
                    confParamAndValCont.Add(mapLicenseConfig);

                    // This is the only map provider handler whose success record carries a data
                    // container as well as a status.
                    responseRecord = new OperationResponseRecord(serverGuid, OperationType.GET_MAP_PROVIDER_LICENSE, PQZStatus.OK, confParamAndValCont);
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(serverGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Relayed like the other map provider requests; the remote server's container, if
                // any, comes back unchanged.
                responseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }
            #endregion

            return responseRecord;
        }
        #endregion "Map Provider"
        


        #region "Account"

        /// <summary>
        /// Método responsável por inserir um novo usuário na base de dados.
        /// </summary>
        /// <param name="operationConfiguration">Parâmetros de operação para o Servidor</param>
        /// <param name="operationType">Operação requerida</param>
        /// <param name="objectGuid">Guid do object em que o request será solicitado.</param>
        /// <returns>Resultado com a informação da Operação</returns>
        private FENROBEXRecordBase AddUser(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid,Guid sessionID)
        {
            // sessionID names the caller's session. Only a session opened by an admin may add a
            // user; any other session gets InvalidSessionForUserAction, and the security manager's
            // AddUser is never called.
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The admin check sits inside the try, so an exception from
                    // IsSessionOpenedByAdmin is turned into a status here instead of leaving the
                    // method.
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        // The Guid returned for the new user is sent back under RequestID as a
                        // string in the default 36-character hyphenated form, such as
                        // xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, so the client has to parse it back
                        // into a Guid.
                        Guid returnObjectGuid = FENROBEXSecurityManager.Instance.AddUser(operationConfiguration,sessionID);
                        ConfigurationParameterAndValueContainer opConfig = new ConfigurationParameterAndValueContainer();
                        opConfig.AddParamWithValue<string>(StandardConfigurationEnum.RequestID, returnObjectGuid.ToString());
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.AddUser, PQZStatus.OK, opConfig);
                    }
                    else
                    {
                        // Returned without logging, because a non-admin session is an expected
                        // outcome rather than an exception.
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.AddUser, PQZStatus.InvalidSessionForUserAction);
                    }
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Returns at once instead of going through responseRecord. The request is not
                // relayed, so account changes happen only on the running server.
                return new OperationResponseRecord(objectGuid, OperationType.AddUser, PQZStatus.ServerRemoteConnectionFailed); ;
            }
            #endregion
            return responseRecord;
        }

        /// <summary>
        /// Método responsável por inserir um novo grupo na base de dados.
        /// </summary>
        /// <param name="operationConfiguration">Parâmetros de operação para o Servidor</param>
        /// <param name="operationType">Operação requerida</param>
        /// <param name="objectGuid">Guid do object em que o request será solicitado.</param>
        /// <returns>Resultado com a informação da Operação</returns>
        private FENROBEXRecordBase AddGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            // Same flow as AddUser: an admin check, a call to the security manager, and the new
            // group's Guid returned under RequestID.
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        Guid returnObjectGuid = FENROBEXSecurityManager.Instance.AddGroup(operationConfiguration,sessionID);
                        ConfigurationParameterAndValueContainer opConfig = new ConfigurationParameterAndValueContainer();
                        // The returned string uses the same RequestID key as AddUser, so a client
                        // can read either result the same way.
                        opConfig.AddParamWithValue<string>(StandardConfigurationEnum.RequestID, returnObjectGuid.ToString());
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.AddGroup, PQZStatus.OK, opConfig);
                    }
                    else
                    {
                        // A non-admin session is refused with InvalidSessionForUserAction, and the
                        // security manager's AddGroup is never reached.
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.AddGroup, PQZStatus.InvalidSessionForUserAction);
                    }
                }
                catch (ErrorException ex)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ServerException);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Unlike the other account handlers, a non-local target here gets an ErrorRecord
                // rather than an OperationResponseRecord. Callers that inspect the record type
                // will see a different type for this case.
                return new ErrorRecord(objectGuid,PQZStatus.ServerRemoteConnectionFailed);
            }
            #endregion
            return responseRecord;
        }



        /// <summary>
        /// Método responsável por atualizar um usuário na base de dados.
        /// </summary>
        /// <param name="operationConfiguration">Parâmetros de operação para o Servidor</param>
        /// <param name="operationType">Operação requerida</param>
        /// <param name="objectGuid">Guid do object em que o request será solicitado.</param>
        /// <returns>Resultado com a informação da Operação</returns>
        private FENROBEXRecordBase UpdateUser(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid,Guid sessionID)
        {
            // Updating a user requires an admin session; on success the reply carries an empty
            // container and the OK status.
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(objectGuid))
            {
                // In this method the admin check sits outside the try. An exception thrown by
                // IsSessionOpenedByAdmin leaves UpdateUser instead of becoming a ServerException
                // record.
                if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    try
                    {
                        // All user values come from operationConfiguration; this method does not
                        // read or check any of them itself.
                        FENROBEXSecurityManager.Instance.UpdateUser(operationConfiguration,sessionID);
                        ConfigurationParameterAndValueContainer opConfig = new ConfigurationParameterAndValueContainer();
                        // The container is created empty, so the success reply carries only the
                        // status, with no data to read.
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.UPDATE_USER, PQZStatus.OK, opConfig);
                    }
                    catch (ErrorException ex)
                    {
                        responseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                    }
                    catch (Exception ex)
                    {
                        responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ServerException);
                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                    }
                }
                else
                {
                    // The refusal uses the constant UPDATE_USER rather than the incoming
                    // operationType.
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.UPDATE_USER, PQZStatus.InvalidSessionForUserAction); ;
                }
            }
            else
            {
                // Not relayed: a target other than this running server gets
                // ServerRemoteConnectionFailed.
                return new OperationResponseRecord(objectGuid, OperationType.UPDATE_USER, PQZStatus.ServerRemoteConnectionFailed); ;
            }
            #endregion
            return responseRecord;
        }

        /// <summary>
        /// Método responsável por atualizar um grupo na base de dados.
        /// </summary>
        /// <param name="operationConfiguration">Parâmetros de operação para o Servidor</param>
        /// <param name="operationType">Operação requerida</param>
        /// <param name="objectGuid">Guid do object em que o request será solicitado.</param>
        /// <returns>Resultado com a informação da Operação</returns>
        private FENROBEXRecordBase UpdateGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid,Guid sessionID)
        {
            // Same structure as UpdateUser, with the group update delegated to the security
            // manager.
            FENROBEXRecordBase responseRecord = null;

            #region "Server Requests"
            if (IsRunningServer(objectGuid))
            {
                // As in UpdateUser, the admin check is outside the try, so its exceptions reach
                // this method's caller unconverted.
                if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    try
                    {
                        FENROBEXSecurityManager.Instance.UpdateGroup(operationConfiguration,sessionID);
                        ConfigurationParameterAndValueContainer opConfig = new ConfigurationParameterAndValueContainer();
                        // An empty container again, so OK is the only information a successful
                        // group update returns.
                        responseRecord = new OperationResponseRecord(objectGuid, OperationType.UPDATE_GROUP, PQZStatus.OK, opConfig);
                    }
                    catch (ErrorException ex)
                    {
                        responseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                    }
                    catch (Exception ex)
                    {
                        responseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ServerException);
                        base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                    }
                }
                else
                {
                    // The refusal carries UPDATE_GROUP whatever operationType was passed in.
                    responseRecord = new OperationResponseRecord(objectGuid, OperationType.UPDATE_GROUP, PQZStatus.InvalidSessionForUserAction); ;
                }
            }
            else
            {
                // Returned directly without a relay, matching the other account handlers except
                // AddGroup.
                return new OperationResponseRecord(objectGuid, OperationType.UPDATE_GROUP, PQZStatus.ServerRemoteConnectionFailed); ;
            }
            #endregion
            // Reached only after the local branch; every path through it has assigned
            // responseRecord.
            return responseRecord;
        }

        #endregion "Account"
    }
}
