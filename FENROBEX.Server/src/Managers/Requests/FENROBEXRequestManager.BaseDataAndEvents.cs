/*
 * Answers base-data, real-time, statistics, instant-data and event requests for the request
 * manager. Each handler resolves the target object's Guid through SolsaVelsManager and serves it
 * locally when the object is a local or physical component, or is this running server. Otherwise
 * it wraps the incoming record in a new FENROBEXRequest to the component's remote server and
 * returns that reply's first record. Query spans are checked against per-session limits in
 * FENROBEXSecurityManager before data is fetched. Failures become ErrorRecord replies: an
 * ErrorException keeps its own status, and other exceptions mostly become GENERAL_ERROR. Push
 * events use a ping, follow and termination exchange backed by FENROBEXPushEventManager.
 */
#region Using Directive
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.InstantData;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Managers.RealTimeData;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Common;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Common.Exceptions;
#endregion

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// Collects every configuration value that parses as a Guid. Values that don't parse are
        /// skipped silently, so a bad entry gives a shorter list rather than an error. Each value
        /// is cast with "as" to FENROBEXValue&lt;string&gt;; a value of another type gives null and
        /// throws on .Value.
        /// </summary>
        private static List<Guid> GetServersKeysFromConfiguration(ConfigurationParameterAndValueContainer operationConfiguration)
        {
            List<Guid> ret = new List<Guid>();
            foreach (var configurationParameterAndValue in operationConfiguration.GetAllConfigurationsParameterAndValues())
            {
                Guid stringToGuidValue;
                if (Guid.TryParse((configurationParameterAndValue.ConfigurationValue as FENROBEXValue<string>).Value, out stringToGuidValue))
                {
                    ret.Add(stringToGuidValue);
                }
            }
            return ret;
        }

        public IEnumerable<string> userGuidSTR { get; set; }
        /// <summary>
        /// Builds an instant-data reply for one object from the currently active component's
        /// values, and returns an error record instead of throwing in every path shown here.
        /// </summary>
        private FENROBEXRecordBase GetInstanceData(Guid? objectGuid, IEnumerable<MeasurementParameterBase> parameters)
        {
            // Without a server data layer no lookup is attempted, and the reply is whatever
            // CreateServerDoesNotExistRecord builds for this object.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            FENROBEXRecordBase record = null;
            try
            {
                SolsaVel activeComponent;
                MeasurementParameterAndValueContainer instantData = null;
                // A null objectGuid throws on .Value inside the try. The general catch below then
                // answers No_Such_Object with a null object id.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value,true,true , out activeComponent))
                {
                    // The parameter list goes to FENROBEXInstantDataManager as given, so the
                    // caller's choice of parameters decides which values the InstantDataRecord
                    // carries.
                    instantData = GetInstanceDataFromComponent(activeComponent, parameters);
                    record = new InstantDataRecord(objectGuid, instantData);
                }
                else
                {
                    record = new ErrorRecord(new Guid?(objectGuid.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (NoIPDefinedException)
	        {
                // Here the error record carries a freshly generated Guid, not objectGuid, so the
                // reply cannot be matched to the requested object by its id.
                record = new ErrorRecord(Guid.NewGuid(), PQZStatus.GENERAL_ERROR);
	        }
            catch (Exception)
            {
                // Any other failure, including one inside the instant-data manager, is reported as
                // No_Such_Object rather than GENERAL_ERROR.
                record = new ErrorRecord(objectGuid, PQZStatus.No_Such_Object);
            }
            return record;
        }

        /// <summary>
        /// Single pass-through to the instant-data manager singleton. It holds no state of its own.
        /// </summary>
        private MeasurementParameterAndValueContainer GetInstanceDataFromComponent(SolsaVel component, IEnumerable<MeasurementParameterBase> parameters)
        {
            return FENROBEXInstantDataManager.Instance.GetComponentInstantData(component, parameters);
        }


        /// <summary>
        /// Answers a GetBaseDataRecord from the data composer when the component is local, or by
        /// forwarding the same record to the owning remote server. The object must resolve before
        /// the period check runs, so an unknown object gives No_Such_Object even when its period is
        /// too long.
        /// </summary>
        private async Task<FENROBEXRecordBase> HandleBaseDataAsync(GetBaseDataRecord baseDataRecord)
        {
            FENROBEXRecordBase record = null;
            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent(baseDataRecord.ObjectID.Value, true, true, out component))
                {
                    // The as-cast gives null for any non-local component, and that null picks the
                    // remote branch below.
                    FENROBEXLocalComponent localComponent = component as FENROBEXLocalComponent;
                    // The record's SessionID is what the security manager uses to look up the
                    // caller's allowed query period.
                    Guid userGuid = baseDataRecord.SessionID;
                    // The allowed period is checked per session, on EndTime - StartTime taken
                    // directly from the record. The statistics handler instead subtracts
                    // TicksTelroLor values, so the two checks may measure the span
                    // differently.
                    if (!FENROBEXSecurityManager.Instance.IsQueryPeriodAllowed(userGuid, baseDataRecord.EndTime - baseDataRecord.StartTime))
                    {
                        // This returns from inside the try, so neither catch runs. The reply names
                        // the requested object.
                        return new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), PQZStatus.Query_Period_Error);
                    }
                    // A component that is not a FENROBEXLocalComponent is treated as remote. Any other
                    // kind makes remoteComponent null, and the NullReferenceException ends as
                    // General_Error.
                    if (localComponent != null)
                    {
                        // GetDataAsync returns a tuple and only Item1 is used as the reply.
                        // ConfigureAwait(false) lets the rest of this method run without returning
                        // to the caller's context.
                        record = (await DataComposerManager.Instance.GetDataAsync(baseDataRecord, false, true, false).ConfigureAwait(false)).Item1;
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComponent = component as FENROBEXRemoteComponent;
                        // Each forward gets a new request Guid and uses the remote server's own
                        // SessionID, not the caller's session.
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComponent.RemoteServer.SessionID);
                        request.AddRecord(baseDataRecord);
                        // The remote reply's record at index 0 is returned unchanged, so an error
                        // record produced remotely reaches the client as is.
                        record = (remoteComponent.RemoteServer.Request(request)).GetRecord(0);
                    }
                }
                else
                {
                    record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (ErrorException e)
            {
                // An ErrorException's status is copied into the reply, so specific statuses
                // survive this handler.
                record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), e.ErrorStatus);
            }
            catch (Exception)
            {
                // Every other exception, including a null remote component, collapses into
                // GENERAL_ERROR for the requested object.
                record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Synchronous variant. Unlike the async one it does not check the query period, and it
        /// tests for FENROBEXPhysicalComponent rather than FENROBEXLocalComponent.
        /// </summary>
        private FENROBEXRecordBase HandleBaseData(GetBaseDataRecord baseDataRecord)
        {
            FENROBEXRecordBase record = null;
            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent(baseDataRecord.ObjectID.Value,true, true, out component))
                {
                    if (component is FENROBEXPhysicalComponent)
                    {
                        // .Result blocks this thread until the composer finishes. If GetDataAsync
                        // reports an ErrorException through its task, .Result wraps it in
                        // AggregateException, and it lands in the general catch as GENERAL_ERROR.
                        record = DataComposerManager.Instance.GetDataAsync(baseDataRecord, false, true, false).Result.Item1;
                    }
                    else
                    {
                        // Anything that is not a FENROBEXPhysicalComponent is taken to be remote,
                        // whatever its actual type.
                        FENROBEXRemoteComponent remoteComponent = component as FENROBEXRemoteComponent;
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComponent.RemoteServer.SessionID);
                        request.AddRecord(baseDataRecord);
                        record = (remoteComponent.RemoteServer.Request(request)).GetRecord(0);
                    }
                }
                else
                {
                    record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (ErrorException e)
            {
                record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), e.ErrorStatus);
            }
            catch (Exception)
            {
                record = new ErrorRecord(new Guid?(baseDataRecord.ObjectID.Value), PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Feeds values from a SetBaseDataRecord into the real-time value store of a physical
        /// component, or forwards the record to a remote server. It mirrors HandleSetBaseDataRecord
        /// except for which manager receives the values.
        /// </summary>
        private FENROBEXRecordBase HandleRealTimeData(SetBaseDataRecord setBaseDataRecord)
        {
            FENROBEXRecordBase record = null;
            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent(setBaseDataRecord.ObjectID.Value,true, true, out component))
                {
                    FENROBEXPhysicalComponent physicalComponent = component as FENROBEXPhysicalComponent;
                    if (physicalComponent != null)
                    {
                        // With zero timestamps nothing is updated, yet the reply below still
                        // reports OK with the record's start and end times.
                        if (setBaseDataRecord.DataTimeStamps.Count > 0)
                        {
                            FENROBEXRecordsContainer recordsContainer = new FENROBEXRecordsContainer();
                            recordsContainer.AddRecord(setBaseDataRecord);
                            // The real-time manager receives the measurement container and the
                            // timestamp list straight from the incoming record.
                            FENROBEXRealTimeDataManager.Instance.UpdateRealTimeValues(physicalComponent, setBaseDataRecord.MeasurementContainer,
                                 setBaseDataRecord.DataTimeStamps);
                        }
                        // The OK reply is keyed by the physical component's CompGuid and echoes
                        // the incoming time range rather than anything the update computed.
                        record = new BaseDataRecord(new Guid?(physicalComponent.CompGuid), PQZStatus.OK, setBaseDataRecord.StartTime, setBaseDataRecord.EndTime);
                    }
                    else
                    {
                        
                        FENROBEXRemoteComponent remoteComponent = component as FENROBEXRemoteComponent;
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComponent.RemoteServer.SessionID);
                        request.AddRecord(setBaseDataRecord);
                        record = (remoteComponent.RemoteServer.Request(request)).GetRecord(0);
                    }
                }
                else
                {
                    record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (ErrorException e)
            {
                record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), e.ErrorStatus);
            }
            catch (Exception)
            {
                record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Stores incoming base data for a physical component through FENROBEXDataManager, or
        /// forwards the record to the component's remote server. The reply shape matches
        /// HandleRealTimeData.
        /// </summary>
        private FENROBEXRecordBase HandleSetBaseDataRecord(SetBaseDataRecord setBaseDataRecord)
        {
            FENROBEXRecordBase record = null;
            try
            {
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent(setBaseDataRecord.ObjectID.Value,true, true, out component))
                {
                    FENROBEXPhysicalComponent physicalComponent = component as FENROBEXPhysicalComponent;
                    if (physicalComponent != null)
                    {
                        // An empty timestamp list skips storage but still yields an OK reply. For
                        // example, a record with no timestamps comes back as BaseDataRecord OK and
                        // its times unchanged.
                        if (setBaseDataRecord.DataTimeStamps.Count > 0)
                        {
                            FENROBEXRecordsContainer recordsContainer = new FENROBEXRecordsContainer();
                            recordsContainer.AddRecord(setBaseDataRecord);
                            // The data manager receives a container holding only this record, the
                            // component's CompGuid and a new Guid for every call. The last
                            // argument is passed as null.
                            FENROBEXDataManager.Instance.HandleData(recordsContainer, physicalComponent.CompGuid, Guid.NewGuid(), null);
                        }
                        record = new BaseDataRecord(new Guid?(physicalComponent.CompGuid), PQZStatus.OK, setBaseDataRecord.StartTime, setBaseDataRecord.EndTime);
                    }
                    else
                    {

                        FENROBEXRemoteComponent remoteComponent = component as FENROBEXRemoteComponent;
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComponent.RemoteServer.SessionID);
                        request.AddRecord(setBaseDataRecord);
                        record = (remoteComponent.RemoteServer.Request(request)).GetRecord(0);
                    }
                }
                else
                {
                    record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (ErrorException e)
            {
                record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), e.ErrorStatus);
            }
            catch (Exception)
            {
                record = new ErrorRecord(new Guid?(setBaseDataRecord.ObjectID.Value), PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Answers a GetStatisticsRecord from the data composer for physical components, or by
        /// forwarding it to a remote server.
        /// </summary>
        private async Task<FENROBEXRecordBase> HandleStatisticDataAsync(GetStatisticsRecord statisticDataRecord)
        {
            FENROBEXRecordBase record = null;
            try
            {
                Guid userGuid = statisticDataRecord.SessionID;
                // Unlike the base-data handler, the period is checked before the object is looked
                // up, so an over-long span returns Query_Period_Error even for an unknown object.
                if (!FENROBEXSecurityManager.Instance.IsQueryPeriodAllowed(userGuid,
                    statisticDataRecord.EndTime.TicksTelroLor - statisticDataRecord.StartTime.TicksTelroLor))
                {
                    return new ErrorRecord(new Guid?(statisticDataRecord.ObjectID.Value), PQZStatus.Query_Period_Error);
                }
                SolsaVel component;
                if (SolsaVelsManager.Instance.TryGetComponent(statisticDataRecord.ObjectID.Value,true, true, out component))
                {
                    if (component is FENROBEXPhysicalComponent)
                    {
                        // This await has no ConfigureAwait(false), so the remainder resumes on the
                        // captured context when there is one. The boolean argument is passed
                        // unchanged.
                        record = await DataComposerManager.Instance.GetStatisticDataAsync(statisticDataRecord, true);
                    }
                    else
                    {
                        FENROBEXRemoteComponent remoteComponent = component as FENROBEXRemoteComponent;
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComponent.RemoteServer.SessionID);
                        request.AddRecord(statisticDataRecord);
                        record = (remoteComponent.RemoteServer.Request(request)).GetRecord(0);
                    }
                }
                else
                {
                    record = new ErrorRecord(new Guid?(statisticDataRecord.ObjectID.Value), PQZStatus.No_Such_Object);
                }
            }
            catch (ErrorException e)
            {
                record = new ErrorRecord(new Guid?(statisticDataRecord.ObjectID.Value), e.ErrorStatus);
            }
            catch (Exception)
            {
                record = new ErrorRecord(new Guid?(statisticDataRecord.ObjectID.Value), PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Reads events for a local server, a component or a remote server over a time span and
        /// wraps them in an EventsRecord. The DAL check and the period check run before the try, so
        /// their early replies never go through the catch blocks.
        /// </summary>
        private FENROBEXRecordBase HandleEventRequest(Guid? objectGuid, long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter,
               uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, Guid sessionID, string userName)
        {
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            // The span is endTime minus startTime in whatever long units the caller used. For
            // example, start 1000 and end 4000 are checked as 3000.
            if (!FENROBEXSecurityManager.Instance.IsQueryPeriodAllowed(sessionID, endTime - startTime))
            {
                // objectGuid must have a value here. This line sits outside the try, so a null id
                // is not turned into an ErrorRecord.
                return new ErrorRecord(new Guid?(objectGuid.Value), PQZStatus.Query_Period_Error);
            }

            // A missing userName is filled in from the session only for ClientUser sessions. For
            // other user types it stays null or empty.
            if (string.IsNullOrEmpty(userName))
            {
                Session session = FENROBEXSecurityManager.Instance.GetSession(sessionID);
                if (session.UserType == SecurityLevelType.ClientUser)
                {
                    userName = session.UserName;
                }
            }
            FENROBEXRecordBase record = null;
            try
            {
                EventsContainer result = null;
                uint numberOfEntireEvents;
                // The lookup order is fixed: this running server first, then a component, then a
                // remote server. The first match decides where the events come from.
                if (IsRunningServer(objectGuid))
                {
                    result = GetEventsFromLocalServer(startTime, endTime, filter, maxNumOfEvents, limitType,  out numberOfEntireEvents, userName);
                }
                else
                {
                    SolsaVel component;
                    // This lookup passes false as its second argument, where every other handler
                    // here passes true.
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, false,true, out component))
                    {
                        result = GetEventsFromComponent(component, startTime, endTime, requestType, filter, maxNumOfEvents,limitType, separationType,true,  out numberOfEntireEvents, userName);
                    }
                    else
                    {
                        FENROBEXRemoteServer remoteServer;
                        if (SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer))
                        {
                            // The remote server receives the already-resolved userName, so the
                            // ClientUser substitution above also applies to remote queries.
                            result = GetEventsFromRemoteServer(remoteServer, startTime, endTime, requestType, filter, maxNumOfEvents, limitType,
                                separationType, userName,out  numberOfEntireEvents);
                        }
                        else
                        {
                            // No source matched, so this returns from inside the try with
                            // No_Such_Object and no events.
                            record = new ErrorRecord(objectGuid, PQZStatus.No_Such_Object);
                            return record;
                        }
                    }
                }
                // The reply carries both the returned container and the numberOfEntireEvents count
                // reported by the source, along with the request type and time range as given.
                record = new EventsRecord(objectGuid, PQZStatus.OK, startTime, endTime, requestType, numberOfEntireEvents, result);
            }
            catch (ErrorException e)
            {
                record = new ErrorRecord(objectGuid, e.ErrorStatus);
            }
            catch (Exception)
            {
                record = new ErrorRecord(objectGuid, PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Queries the server's own data layer and passes the event descriptions held by
        /// FENROBEXEventDetectionManager, so results are described with the detection manager's
        /// current definitions.
        /// </summary>
        private EventsContainer GetEventsFromLocalServer(long startTime, long endTime, FiltersGroupContainer filter, uint maxNumOfEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            return SolsaVelsManager.Instance.ServerDAL.GetEvents(startTime, endTime, filter, maxNumOfEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, userName);
        }

        /// <summary>
        /// Reads events from a component and maps a database connection failure onto a status the
        /// client can read.
        /// </summary>
        private EventsContainer GetEventsFromComponent(SolsaVel component, long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter,
            uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, bool isTimeShiftRelevant, out uint numberOfEntireEvents, string userName = "")
        {
            try
            {
                return component.GetEvents(startTime, endTime, requestType, filter, maxNumOfEvents, limitType, separationType, isTimeShiftRelevant, out numberOfEntireEvents, userName);
            }
            catch (Exception e)
            {
                // An OpenConnectionException is rethrown as ErrorException with
                // Data_Base_Connection. HandleEventRequest's ErrorException catch then puts that
                // status into the reply.
                if (e is FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent.OpenConnectionException)
                {
                    throw new ErrorException(PQZStatus.Data_Base_Connection, e.Message);
                }
                // Other exceptions go up unchanged and end as GENERAL_ERROR in HandleEventRequest.
                throw e;
            }
        }

        /// <summary>
        /// Asks the remote server for events directly, passing userName ahead of the out count to
        /// match that method's parameter order.
        /// </summary>
        private EventsContainer GetEventsFromRemoteServer(FENROBEXRemoteServer remoteServer, long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter,
            uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, string userName, out uint numberOfEntireEvents)
        {
            return remoteServer.GetEvents(startTime, endTime, requestType, filter, maxNumOfEvents, limitType, separationType, userName, out numberOfEntireEvents);
        }

        /// <summary>
        /// Stores client-supplied events against one component after stamping every event with that
        /// component's id.
        /// </summary>
        private async Task<FENROBEXRecordBase> HandleSetEvents(Guid? objectGuid, EventsContainer events)
        {
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            SolsaVel component;
            if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out component))
            {
                // Every event's ObjectID is overwritten with objectGuid, so whatever ids the
                // client sent are replaced before insertion.
                foreach (EventBase eventBase in events)
                {
                    eventBase.ObjectID = objectGuid.Value;
                }
                // The container is passed by ref, so the component may hand back a different
                // container in events.
                component.InsertEventContainer(ref events);
            }


            // When no component matches, nothing is inserted and the reply is still OK.
            return new EventsRecord(objectGuid, PQZStatus.OK);
        }

        /// <summary>
        /// Routes a push-event command for this running server to the push-event session methods
        /// below, or forwards it to the remote server that owns objectGuid. Here sessionID is a
        /// uint push session number, not a Guid user session.
        /// </summary>
        public FENROBEXRecordBase HandlePushEventRequest(Guid? objectGuid, long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter,
            uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, uint sessionID, PushEventCommand command)
        {
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            FENROBEXRecordBase record = null;
            try
            {
                // Only the running server handles push sessions itself. Any other id is treated as
                // a remote server.
                if (IsRunningServer(objectGuid))
                {
                    switch (command)
                    {
                        case PushEventCommand.Ping:
                            // Ping opens a push session. Its reply carries the new session number,
                            // which the client sends back with later Follow and Termination
                            // commands.
                            record = InitiatePushEventSessionID(objectGuid);
                            break;
                        case PushEventCommand.Follow:
                            record = PushEventRequest(objectGuid, startTime, endTime, requestType, filter, maxNumOfEvents, limitType, separationType, sessionID);
                            break;
                        case PushEventCommand.Termination:
                            record = TerminatePushEventSession(objectGuid, sessionID);
                            break;
                        default:
                            // Any command other than Ping, Follow or Termination gets
                            // Undefined_Command instead of an exception.
                            record = new ErrorRecord(objectGuid, PQZStatus.Undefined_Command);
                            break;
                    }
                }
                else
                {
                    FENROBEXRemoteServer remoteServer;
                    // The bool result of this lookup is ignored, and the null test on remoteServer
                    // decides instead. When no remote server is found, record stays null and is
                    // returned.
                    SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer);
                    if (remoteServer != null)
                    {
                        // A disconnected remote server answers with its connection status as the
                        // error, without sending a request.
                        PQZStatus connectionStatus = IsRemoteServerConnected(remoteServer);
                        if (connectionStatus == PQZStatus.OK)
                        {
                            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                            // The forwarded record repeats every parameter, including the uint
                            // push session number and the original command, so the remote server
                            // runs the same routing.
                            GetPushEventsRecord pushEventRecordRequest = new GetPushEventsRecord(objectGuid, startTime,
                                endTime, requestType, maxNumOfEvents, limitType, separationType, filter, sessionID, command);
                            request.AddRecord(pushEventRecordRequest);
                            record = (remoteServer.Request(request)).GetRecord(0);
                        }
                        else
                        {
                            record = new ErrorRecord(objectGuid, connectionStatus);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                // Unlike the other handlers, any exception is logged to the event log as an error,
                // and even an ErrorException's status is replaced by GENERAL_ERROR.
                WriteMessageLog(
                    "Push event request error : " + exception,
                    System.Diagnostics.EventLogEntryType.Error);
                record = new ErrorRecord(objectGuid, PQZStatus.GENERAL_ERROR);
            }
            return record;
        }

        /// <summary>
        /// Asks the push-event manager for a new session number and answers with PingReply.
        /// </summary>
        private PushEventsRecord InitiatePushEventSessionID(Guid? objectGuid)
        {
            uint sessionID = FENROBEXPushEventManager.Instance.CreateNewSessionID();
            return new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, PushEventCommand.PingReply);
        }

        private PushEventsRecord TerminatePushEventSession(Guid? objectGuid, uint sessionID)
        {
            // The manager closes the session, and the reply echoes the same session number with
            // TerminationReply.
            FENROBEXPushEventManager.Instance.TerminateSession(sessionID);
            return new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, PushEventCommand.TerminationReply);
        }

        /// <summary>
        /// Turns the push-event manager's answer for one Follow into a reply record. The status is
        /// OK in every handled case, and the command inside the reply tells the client what
        /// happened.
        /// </summary>
        private PushEventsRecord PushEventRequest(Guid? objectGuid, long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter,
            uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, uint sessionID)
        {
            EventsContainer lastEvents;
            // The manager's reply command decides the reply's shape. lastEvents is read only in
            // the FollowReply case.
            PushEventCommand refusedCommand = FENROBEXPushEventManager.Instance.RequestPushEvent(sessionID, requestType, filter, maxNumOfEvents, limitType, separationType,
                true, out lastEvents);
            PushEventsRecord retRecord;
            switch (refusedCommand)
            {
                case PushEventCommand.FollowReply:
                    // Only FollowReply carries events, together with the requested time range,
                    // request type and maximum count.
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, startTime, endTime, requestType, maxNumOfEvents, lastEvents, sessionID, refusedCommand);
                    break;
                case PushEventCommand.SuspendReply:
                    // Suspend, the three refusal replies and TerminationReply all produce the same
                    // minimal record: session number and command, with no events.
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, refusedCommand);
                    break;
                case PushEventCommand.RefusedDueToMaxReachedErrorReply:
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, refusedCommand);
                    break;
                case PushEventCommand.RefusedDueLicenseErrorReply:
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, refusedCommand);
                    break;
                case PushEventCommand.RefusedDueClientBelongsToDifferentGroupErrorReply:
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, refusedCommand);
                    break;
                case PushEventCommand.TerminationReply:
                    retRecord = new PushEventsRecord(objectGuid, PQZStatus.OK, sessionID, refusedCommand);
                    break;
                default:
                    // An unexpected reply command throws. HandlePushEventRequest catches it, logs
                    // it and answers GENERAL_ERROR.
                    throw new NotSupportedException("Not supported command : " + refusedCommand.ToString());
            }
            return retRecord;
        }
    }
}
