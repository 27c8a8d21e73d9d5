/*
 * Checks each incoming request record and routes it to a handler, returning either the handler's
 * response record or an ErrorRecord whose status says why the request stopped. HandleRequestAsync
 * and HandleRequest run nearly the same checks in a fixed order: server running state, license, a
 * login shortcut, session lookup, read-only user limits and operation-mode limits. A record that
 * passes all of them is sent on by its runtime type to one of the class's handler methods.
 * HandleRequest waits on asynchronous handlers with .Result, and it also accepts
 * InstantConfigurationRecord and PQZFileRecord. The remaining helpers forward an operation to a
 * connected remote server and turn that server's connection state into a status.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using FENROBEX.Server.Managers.License;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using static FENROBEX.Server.Managers.Requests.FENROBEXRequestManager;

using System.ComponentModel;
using System.ServiceProcess;


using System.Dynamic;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;

using FENROBEX.Data;
using StandardConfigurationEnum = FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum;
using Polly;
using Timer = System.Timers.Timer;
using System.ComponentModel.Design;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Each check either returns an ErrorRecord at once or lets the record through to the next
        /// one, so the first failing check decides the status. Every ErrorRecord carries the
        /// request's ObjectID so the caller can match it to the record it sent. Asynchronous
        /// handlers are awaited here rather than blocked on.
        /// </summary>
        async Task<FENROBEXRecordBase> HandleRequestAsync(FENROBEXRecordBase requestRecord)
        {
            // Running and OperationMood both let processing continue. Any other manager status
            // ends the request with FatalError before the license is checked.
            if (_manager.Status != RunningStatus.Running && _manager.Status != RunningStatus.OperationMood)
                return new ErrorRecord(requestRecord.ObjectID, PQZStatus.FatalError);
            // res is kept because it is read again below: NoNeedForLicenseRequested also skips the
            // session lookup.
            LicenseResult res = FENROBEXLicenseManager.Instance.ValidateRecord(requestRecord);
            if (res != LicenseResult.LicenseOK && res != LicenseResult.NoNeedForLicenseRequested)
            {
                // Four failing results have their own statuses. A result that is neither LicenseOK
                // nor NoNeedForLicenseRequested nor one of these four matches no case, and
                // processing continues to the next checks.
                switch (res)
                {
                    case LicenseResult.LicenseInvalid:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.LICENSE_INVALID);
                    case LicenseResult.LicenseExpired:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.LICENSE_EXPIRED);
                    case LicenseResult.LicenseNoMaintanence:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.ServerIsNotUpdatedOnSchedule);
                    case LicenseResult.LicenseNotPermitted:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.NotPermitted);
                }
            }
            
            // Login is answered before any session lookup, because a client that is logging in has
            // no session yet. It also comes before the operation-mode check, so login still works
            // in OperationMood.
            if (requestRecord is OperationRequestRecord && ((OperationRequestRecord)requestRecord).OperationType == FENROBEX.Data.RecordsContainer.OperationType.ClientLogIn)
            {
                OperationRequestRecord operSess = requestRecord as OperationRequestRecord;
                return HandleOpenSession(operSess.OperationConfiguration, FENROBEX.Data.RecordsContainer.OperationType.ClientLogIn, requestRecord.ObjectID, string.Empty);
            }
            // This check sits after the login branch and before the session check. In
            // OperationMood a ServicesActivationSet request must still pass the session check
            // below, while every other record is refused without reading the session.
            if(_manager.Status == RunningStatus.OperationMood)
            {
                //only allow server services in operation mood.
                if (!(requestRecord is OperationRequestRecord && ((OperationRequestRecord)requestRecord).OperationType == FENROBEX.Data.RecordsContainer.OperationType.ServicesActivationSet))
                    return new ErrorRecord(requestRecord.ObjectID, PQZStatus.ServerIsInOperationMode);
            }

            // session stays null when the license manager reports that no license is needed, and
            // the read-only check below then does not apply.
            Session session = null;
            
            if (res != LicenseResult.NoNeedForLicenseRequested)
            {
                // The session is looked up by the record's SessionID. A null result means no live
                // session exists under that id.
                session = FENROBEXSecurityManager.Instance.GetSession(requestRecord.SessionID);
                if (session == null)
                {
                    ErrorRecord err = null;
                    // The separate status ClientConnectedToLocalServer, together with a logged
                    // warning, is used only when this is a local-machine server and the license
                    // does not support session management. Every other missing session is reported
                    // as SessionExpiredOrUnauthorized.
                    if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer == true && !FENROBEXLicenseManager.Instance.SupportSessionManagement())
                    {
                        WriteMessageLog("Another client logged to local server", EventLogEntryType.Warning);
                        err = new ErrorRecord(requestRecord.ObjectID, PQZStatus.ClientConnectedToLocalServer);
                    }
                    else
                    {
                        err = new ErrorRecord(requestRecord.ObjectID, PQZStatus.SessionExpiredOrUnauthorized);
                    }
                    
                    return err;
                }

                // The timestamp is refreshed as soon as the session is found, before the read-only
                // and dispatch steps. A request that a later check rejects still updates it.
                session.UpdateLastRequestTimeStamp();
            }
            

            if (session != null && session.UserType == SecurityLevelType.ReadOnly)
            {
                // && binds tighter than ||, so the test reads: (neither GetInstantData nor
                // OperationRequest) or (an OperationRequest other than ClientLogOut). A read-only
                // user can therefore only fetch instant data or log out. For example, a
                // SetInstantConfiguration record matches the first part and gets UserNotPermitted,
                // while a ClientLogOut request matches neither part and passes. The cast in the
                // second part runs only after RecordType is known to be OperationRequest.
                if ((requestRecord.RecordType != RecordType.GetInstantData) &&
                    (requestRecord.RecordType != RecordType.OperationRequest) ||
                    ((requestRecord.RecordType == RecordType.OperationRequest) && ((OperationRequestRecord)requestRecord).OperationType != FENROBEX.Data.RecordsContainer.OperationType.ClientLogOut)
                    )
                {
                    return new ErrorRecord(requestRecord.ObjectID, PQZStatus.UserNotPermitted);
                }
            }

            if (requestRecord.ObjectID.HasValue)
            {
                FENROBEXPhysicalComponent comp;
                // && short-circuits, so comp is read only when TryGetPhysicalComponent found it. A
                // component that is found and marked IsInBlackList answers ComponentNotResponding
                // without reaching any handler. An unknown id simply goes on.
                if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)requestRecord.ObjectID, out comp) && comp.IsInBlackList)
                    return new ErrorRecord((Guid)requestRecord.ObjectID, PQZStatus.ComponentNotResponding);
            }

            // The if/else chain takes the first branch whose is test matches. A record that
            // matched several of these types would go to the earliest one, so the order of
            // GetBaseConfigurationRecord before BaseConfigurationRecord, and of
            // GetPushEventsRecord before GetEventsRecord, decides such cases.
            if (requestRecord is GetInstantConfigurationRecord)
            {
                GetInstantConfigurationRecord rec = requestRecord as GetInstantConfigurationRecord;
                return GetInstanceConfiguration(rec.ObjectID, rec.RequestedParameters, requestRecord.SessionID);
            }
            else if (requestRecord is SetInstantConfigurationRecord)
            {
                SetInstantConfigurationRecord rec = requestRecord as SetInstantConfigurationRecord;
                return SetInstanceConfiguration(rec.ObjectID, rec.ConfigurationParameters, requestRecord.SessionID, requestRecord.UserName);
            }
            else if (requestRecord is GetBaseConfigurationRecord)
            {
                GetBaseConfigurationRecord rec = requestRecord as GetBaseConfigurationRecord;
                return GetBaseConfiguration(rec.ObjectID, rec.Parameters, rec.IsAllConfigurationNeeded, rec.StartTime, rec.EndTime);
            }
            else if (requestRecord is BaseConfigurationRecord)
            {
                BaseConfigurationRecord rec = requestRecord as BaseConfigurationRecord;
                return SetBaseConfiguration(rec.ObjectID, rec.StartTime, rec.EndTime, rec.TimeToConfigurationContainerDictionary, requestRecord.SessionID);
            }
            else if (requestRecord is GetInstantDataRecord)
            {
                GetInstantDataRecord rec = requestRecord as GetInstantDataRecord;
                return  GetInstanceData(rec.ObjectID, rec.Parameters);
            }
            else if (requestRecord is OperationRequestRecord)
            {
                OperationRequestRecord rec = requestRecord as OperationRequestRecord;
                // The whole Session object, not only its id, is handed to the operation handler,
                // and the call is awaited.
                return await HandleOperationRequest(rec.OperationType, rec.OperationConfiguration, session, rec.ObjectID);
            }
            else if (requestRecord is GetPushEventsRecord)
            {
                GetPushEventsRecord rec = requestRecord as GetPushEventsRecord;
                return HandlePushEventRequest(rec.ObjectID, rec.StartTime, rec.EndTime, rec.EventRequestType, rec.Filters, rec.MaxAllowedEvents, rec.LimitType, rec.SeparationType, rec.PushSessionID,rec.Command);

            }
            else if (requestRecord is GetEventsRecord)
            {
                GetEventsRecord rec = requestRecord as GetEventsRecord;
                return HandleEventRequest(rec.ObjectID, rec.StartTime, rec.EndTime, rec.EventRequestType, rec.Filters, rec.MaxAllowedEvents, rec.LimitType, rec.SeparationType, requestRecord.SessionID, requestRecord.UserName);
            }
            else if (requestRecord is EventsRecord)
            {
                EventsRecord rec = requestRecord as EventsRecord;
                return await HandleSetEvents(rec.ObjectID, rec.GetEventsContainer());
            }
            else if (requestRecord is ObjectsRequestRecord)
            {
                ObjectsRequestRecord rec = requestRecord as ObjectsRequestRecord;
                return HandleObjectsRequest(rec.ObjectsType, rec.FilterType, rec.ObjectsFilterConfiguration, rec.RequestedConfigurationsForFilteredObjects, session.SessionID, rec.ObjectID);
            }
            else if(requestRecord is GetBasePQZRecord)
            {
                GetBasePQZRecord rec = requestRecord as GetBasePQZRecord;
                return GetHandlePQZBase(rec.ObjectID,rec.StartTime,rec.EndTime);
            }
            else if (requestRecord is GetBaseDataRecord)
            {
                GetBaseDataRecord rec = requestRecord as GetBaseDataRecord;
                // ConfigureAwait(false) lets the rest of this branch resume on a thread-pool
                // thread instead of the captured synchronization context. It applies only to this
                // await; the other awaits resume on the captured context.
                return await HandleBaseDataAsync(rec).ConfigureAwait(false);
            }
            else if (requestRecord is GetStatisticsRecord)
            {
                GetStatisticsRecord rec = requestRecord as GetStatisticsRecord;
                return await HandleStatisticDataAsync(rec);
                
            }
            else if (requestRecord is SetBaseDataRecord)
            {
                SetBaseDataRecord rec = requestRecord as SetBaseDataRecord;
                return HandleSetBaseDataRecord(rec);
            }

            // A record of a type not listed above ends here with NoChange rather than an
            // exception.
            return new ErrorRecord(requestRecord.ObjectID,PQZStatus.NoChange);
           
        }

        /// <summary>
        /// This is the blocking counterpart of HandleRequestAsync. It runs the read-only check
        /// before the operation-mode check and has no blacklisted-component check. It waits on
        /// asynchronous handlers with .Result, so the calling thread is held until each one
        /// completes.
        /// </summary>
        private FENROBEXRecordBase HandleRequest(FENROBEXRecordBase requestRecord)
        {
            if (_manager.Status != RunningStatus.Running && _manager.Status != RunningStatus.OperationMood)
                return new ErrorRecord(requestRecord.ObjectID, PQZStatus.FatalError);
            LicenseResult res = FENROBEXLicenseManager.Instance.ValidateRecord(requestRecord);
            if (res != LicenseResult.LicenseOK && res != LicenseResult.NoNeedForLicenseRequested)
            {
                // Only three failing results are mapped here. LicenseNoMaintanence, which
                // HandleRequestAsync maps to ServerIsNotUpdatedOnSchedule, matches no case in this
                // method, and the request continues to the next checks.
                switch (res)
                {
                    case LicenseResult.LicenseInvalid:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.LICENSE_INVALID);
                    case LicenseResult.LicenseExpired:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.LICENSE_EXPIRED);
                    case LicenseResult.LicenseNotPermitted:
                        return new ErrorRecord(requestRecord.ObjectID, PQZStatus.NotPermitted);
                }
            }

            // Login is answered before the session, read-only and operation-mode checks, so a
            // client with no session can still open one in any running state.
            if (requestRecord is OperationRequestRecord && ((OperationRequestRecord)requestRecord).OperationType == FENROBEX.Data.RecordsContainer.OperationType.ClientLogIn)
            {
                OperationRequestRecord operSess = requestRecord as OperationRequestRecord;
                return HandleOpenSession(operSess.OperationConfiguration, FENROBEX.Data.RecordsContainer.OperationType.ClientLogIn, requestRecord.ObjectID, string.Empty);
            }
           
            Session session = null;

            // As in HandleRequestAsync, a record that needs no license is handled without a
            // session, and session remains null.
            if (res != LicenseResult.NoNeedForLicenseRequested)
            {
                session = FENROBEXSecurityManager.Instance.GetSession(requestRecord.SessionID);
                if (session == null)
                {
                    ErrorRecord err = null;
                    if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer == true && !FENROBEXLicenseManager.Instance.SupportSessionManagement())
                    {
                        WriteMessageLog("Another client logged to local server", EventLogEntryType.Warning);
                        err = new ErrorRecord(requestRecord.ObjectID, PQZStatus.ClientConnectedToLocalServer);
                    }
                    else
                    {
                        err = new ErrorRecord(requestRecord.ObjectID, PQZStatus.SessionExpiredOrUnauthorized);
                    }

                    return err;
                }

                session.UpdateLastRequestTimeStamp();
            }


            if (session != null && session.UserType == SecurityLevelType.ReadOnly)
            {
                // The first clause rejects every type outside the five listed, and the later
                // clauses narrow three of them. A read-only user may send ClientLogOut, a
                // GetInstantConfiguration asking for exactly one parameter whose ParameterEnum is
                // UserType, and GetInstantData, GetPQZFile or GetPushEvents that name an ObjectID.
                // For example, a GetInstantConfiguration for [UserType] makes all four clauses
                // false and passes. Asking for two parameters makes Count != 1 true and returns
                // UserNotPermitted.
                if ((requestRecord.RecordType != RecordType.GetInstantConfiguration) &&
                    (requestRecord.RecordType != RecordType.OperationRequest) &&
                    (requestRecord.RecordType != RecordType.GetInstantData) &&
                    (requestRecord.RecordType != RecordType.GetPQZFile) &&
                    (requestRecord.RecordType != RecordType.GetPushEvents) ||
                    ((requestRecord.RecordType == RecordType.OperationRequest) && ((OperationRequestRecord)requestRecord).OperationType != FENROBEX.Data.RecordsContainer.OperationType.ClientLogOut) ||
                    ((requestRecord.RecordType == RecordType.GetInstantConfiguration) && (((GetInstantConfigurationRecord)requestRecord).RequestedParameters.Count != 1 || (((StandardConfiguration)((GetInstantConfigurationRecord)requestRecord).RequestedParameters.First()).ParameterEnum != StandardConfigurationEnum.UserType))) ||
                    ((requestRecord.RecordType == RecordType.GetPQZFile || requestRecord.RecordType == RecordType.GetInstantData || requestRecord.RecordType == RecordType.GetPushEvents) && !requestRecord.ObjectID.HasValue)

                    )
                {
                    return new ErrorRecord(requestRecord.ObjectID, PQZStatus.UserNotPermitted);
                }
            }
            // In this method the operation-mode check follows the read-only check. In
            // OperationMood, a read-only user's ServicesActivationSet is therefore refused with
            // UserNotPermitted, while other users' non-service records get
            // ServerIsInOperationMode.
            if (_manager.Status == RunningStatus.OperationMood)
            {
                //only allow server services in operation mood.
                if (!(requestRecord is OperationRequestRecord && ((OperationRequestRecord)requestRecord).OperationType == FENROBEX.Data.RecordsContainer.OperationType.ServicesActivationSet))
                    return new ErrorRecord(requestRecord.ObjectID, PQZStatus.ServerIsInOperationMode);
            }

            if (requestRecord is GetInstantConfigurationRecord)
            {
                GetInstantConfigurationRecord rec = requestRecord as GetInstantConfigurationRecord;
                return GetInstanceConfiguration(rec.ObjectID, rec.RequestedParameters, requestRecord.SessionID);
            }
            else if (requestRecord is SetInstantConfigurationRecord || requestRecord is InstantConfigurationRecord)
            {
                // The branch accepts two record types. The as casts are tried in order and the is
                // test guarantees that one of them succeeds. A SetInstantConfigurationRecord
                // supplies ConfigurationParameters, while an InstantConfigurationRecord supplies
                // its Configuration to the same setter.
                SetInstantConfigurationRecord rec = requestRecord as SetInstantConfigurationRecord;
                if (rec != null)
                { 
                    return SetInstanceConfiguration(rec.ObjectID, rec.ConfigurationParameters, requestRecord.SessionID, requestRecord.UserName);
                }
                InstantConfigurationRecord rec2 = requestRecord as InstantConfigurationRecord;
                if (rec2 != null)
                {
                    return SetInstanceConfiguration(rec2.ObjectID, rec2.Configuration, requestRecord.SessionID, requestRecord.UserName);
                }
            }
            else if (requestRecord is GetBaseConfigurationRecord)
            {
                GetBaseConfigurationRecord rec = requestRecord as GetBaseConfigurationRecord;
                return GetBaseConfiguration(rec.ObjectID, rec.Parameters, rec.IsAllConfigurationNeeded, rec.StartTime, rec.EndTime);
            }
            else if (requestRecord is BaseConfigurationRecord)
            {
                BaseConfigurationRecord rec = requestRecord as BaseConfigurationRecord;
                return SetBaseConfiguration(rec.ObjectID, rec.StartTime, rec.EndTime, rec.TimeToConfigurationContainerDictionary, requestRecord.SessionID);
            }
            else if (requestRecord is GetInstantDataRecord)
            {
                GetInstantDataRecord rec = requestRecord as GetInstantDataRecord;
                return GetInstanceData(rec.ObjectID, rec.Parameters);
            }
            else if (requestRecord is OperationRequestRecord)
            {
                OperationRequestRecord rec = requestRecord as OperationRequestRecord;
                // .Result blocks until the operation task finishes. An exception thrown inside it
                // surfaces wrapped in an AggregateException, and the same holds for the other
                // .Result calls below.
                return HandleOperationRequest(rec.OperationType, rec.OperationConfiguration, session, rec.ObjectID).Result;
            }
            else if (requestRecord is GetPushEventsRecord)
            {
                GetPushEventsRecord rec = requestRecord as GetPushEventsRecord;
                return HandlePushEventRequest(rec.ObjectID, rec.StartTime, rec.EndTime, rec.EventRequestType, rec.Filters, rec.MaxAllowedEvents, rec.LimitType, rec.SeparationType, rec.PushSessionID, rec.Command);
            }
            else if (requestRecord is GetEventsRecord)
            {
                GetEventsRecord rec = requestRecord as GetEventsRecord;
                return HandleEventRequest(rec.ObjectID, rec.StartTime, rec.EndTime, rec.EventRequestType, rec.Filters, rec.MaxAllowedEvents, rec.LimitType, rec.SeparationType, requestRecord.SessionID, requestRecord.UserName);
            }
            else if (requestRecord is EventsRecord)
            {
                EventsRecord rec = requestRecord as EventsRecord;
                return HandleSetEvents(rec.ObjectID, rec.GetEventsContainer()).Result;
            }
            else if (requestRecord is ObjectsRequestRecord)
            {
                ObjectsRequestRecord rec = requestRecord as ObjectsRequestRecord;
                return HandleObjectsRequest(rec.ObjectsType, rec.FilterType, rec.ObjectsFilterConfiguration, rec.RequestedConfigurationsForFilteredObjects, session.SessionID, rec.ObjectID);
            }
            else if (requestRecord is GetBasePQZRecord)
            {
                GetBasePQZRecord rec = requestRecord as GetBasePQZRecord;
                return GetHandlePQZBase(rec.ObjectID, rec.StartTime, rec.EndTime);

            }
            else if (requestRecord is GetBaseDataRecord)
            {
                GetBaseDataRecord rec = requestRecord as GetBaseDataRecord;
                return HandleBaseDataAsync(rec).Result;
            }
            else if (requestRecord is GetStatisticsRecord)
            {
                GetStatisticsRecord rec = requestRecord as GetStatisticsRecord;
                return HandleStatisticDataAsync(rec).Result;

            }
            else if (requestRecord is SetBaseDataRecord)
            {
                SetBaseDataRecord rec = requestRecord as SetBaseDataRecord;
                // When both bounds equal PQZDateTime.MinValue the record carries no time range and
                // goes to HandleRealTimeData. If either bound is set, for example StartTime given
                // and EndTime left at MinValue, it goes to HandleSetBaseDataRecord.
                // HandleRequestAsync sends every SetBaseDataRecord to HandleSetBaseDataRecord.
                if (rec.StartTime == PQZDateTime.MinValue &&
                    rec.EndTime == PQZDateTime.MinValue)
                {
                    // demand to set some data , which maybe is the "real time data"
                    return HandleRealTimeData(rec);
                }
                else 
                {                   
                    return HandleSetBaseDataRecord(rec);
                }
            }
            else if (requestRecord is PQZFileRecord)
            {                    
                // Only this method has a branch for PQZFileRecord; HandleRequestAsync has none.
                PQZFileRecord rec = requestRecord as PQZFileRecord;
                return HandlePQZFileRecord(rec);
            }

            return new ErrorRecord(requestRecord.ObjectID, PQZStatus.NoChange);

        }

        /// <summary>
        /// A null or Guid.Empty id is taken to mean this server and returns true. Any other id
        /// returns true only when it equals the configured ServerGuid. For example, null gives
        /// true, and a remote server's Guid gives false.
        /// </summary>
        private static bool IsRunningServer(Guid? objectGuid)
        {
            if (objectGuid != null && objectGuid != Guid.Empty)
            {
                return (objectGuid == FENROBEXGlobalConfigurations.Instance.ServerGuid);
            }
            return true;
        }

        /// <summary>
        /// This status is the same one IsRemoteServerConnected gives for a server whose state is
        /// Down.
        /// </summary>
        private static FENROBEXRecordBase CreateServerDoesNotExistRecord(Guid? objectID)
        {
            return new ErrorRecord(objectID, PQZStatus.ServerGUIDNotExist);
        }

        /// <summary>
        /// Forwards one operation to the remote server that owns objectGuid and returns that
        /// server's first response record. objectGuid must have a value, because .Value on a null
        /// Guid? throws InvalidOperationException.
        /// </summary>
        private FENROBEXRecordBase SendOperationRequestToRemoteServer(FENROBEX.Data.RecordsContainer.OperationType operType, ConfigurationParameterAndValueContainer operationConfiguration, Guid? objectGuid)
        {
            FENROBEXRecordBase res = null;
            //check if the object guid is server guid
            Guid serverId = objectGuid.Value;
            FENROBEXRemoteComponent physComponent;
            if (SolsaVelsManager.Instance.TryGetRemoteComponent(objectGuid.Value, out physComponent))
            {
                serverId = physComponent.ServerGuid;
            }

            FENROBEXRemoteServer remoteServer;
            // An id that resolves to no remote server gives ComponentNotFound, whether it was
            // unknown as a component or as a server.
            if (!SolsaVelsManager.Instance.TryGetRemoteServer(serverId, out remoteServer))
            {
                return new ErrorRecord(objectGuid, PQZStatus.ComponentNotFound);
            }

            // Only a Connected server yields OK. Any other state becomes an ErrorRecord through
            // IsRemoteServerConnected, and nothing is sent.
            PQZStatus status = IsRemoteServerConnected(remoteServer);
            if (status == PQZStatus.OK)
            {
                // Each forwarded request gets a new Guid and carries remoteServer.SessionID. The
                // operation record keeps the original objectGuid, not serverId.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                OperationRequestRecord req = new OperationRequestRecord(objectGuid, operType, operationConfiguration);
                request.AddRecord(req);
                FENROBEXResponse response = remoteServer.Request(request);
                // Only record 0 is read, which matches the single record added above.
                res = response.GetRecord(0);
                // After a SyncComponents operation answered with OK, the remote server's component
                // list is refreshed. Any other response, including a failed sync, is returned
                // unchanged without a refresh.
                if (res is OperationResponseRecord && req.OperationType == FENROBEX.Data.RecordsContainer.OperationType.SyncComponents)
                {
                    OperationResponseRecord opresp = res as OperationResponseRecord;
                    if (opresp != null && opresp.OperationType == FENROBEX.Data.RecordsContainer.OperationType.SyncComponents && opresp.Status == PQZStatus.OK)
                    {
                        remoteServer.RefreshRemoteComponentsList();
                    }
                }
            }
            else
            {
                res = new ErrorRecord(objectGuid, status);
            }

            return res;
        }

        /// <summary>
        /// Maps the remote server's state to a status: Connected gives OK, Disconnected gives
        /// ServerNotResponding, closed gives NotPermitted and Down gives ServerGUIDNotExist. Any
        /// other state gives UnknownError.
        /// </summary>
        private PQZStatus IsRemoteServerConnected(FENROBEXRemoteServer remoteServer)
        {
            if (remoteServer.Status == ServerStatus.Connected)
                return PQZStatus.OK;
            if (remoteServer.Status == ServerStatus.Disconnected)
                return PQZStatus.ServerNotResponding;
            if (remoteServer.Status == ServerStatus.closed)
                return PQZStatus.NotPermitted;
            if (remoteServer.Status == ServerStatus.Down)
                return PQZStatus.ServerGUIDNotExist;
            return PQZStatus.UnknownError;

        }
    }
}
