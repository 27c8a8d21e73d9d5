/*
 * Serves request records on the request manager. A PQZ file record is acknowledged at once, and
 * its data handling and file-saved event run on a background task. Instance configuration gets and
 * sets go to the running server, a component or a remote server, and failures come back as an
 * ErrorRecord. Base configuration over a time range is fetched along similar routes. Every
 * configuration entry point checks SolsaVelsManager's ServerDAL before anything else, and all
 * state lives in the singleton managers that the methods call.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.Components;
using static FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Private PQZ

        /// <summary>
        /// Returns at once, without waiting for the data to be stored. A PQZFileRecord carrying
        /// only the ObjectID acts as the acknowledgement, and the real work runs on a background
        /// task. If no physical component matches the ObjectID, nothing is started and an
        /// ObjectNotFound ErrorRecord is returned.
        /// </summary>
        private FENROBEXRecordBase HandlePQZFileRecord(PQZFileRecord pqzRec)
        {
            FENROBEXPhysicalComponent physicalComp = SolsaVelsManager.Instance.GetPhysicalComponent(pqzRec.ObjectID.Value);
            if (physicalComp != null)
            {
                // Evaluated on the calling thread before the task starts, so the background work
                // uses the component state as it was when the request arrived.
                bool calculateTime = FENROBEXFileProcessManager.Instance.DoCalculateTime(physicalComp);
                // The container given to HandleData holds just this one record.
                var recordsData = new FENROBEXRecordsContainer();
                recordsData.AddRecord(pqzRec);
                // The name is built once and shared by the data handling and the event resources,
                // so both refer to the same file.
                string fileName = BuildFileNasmeFromRecord(pqzRec);
                var fileProcess = new FilePathAndProcessAttempts(fileName);


                // The process object is marked FileSaved here, before HandleData receives it.
                fileProcess.Status = FileProcessStatus.FileSaved;

                // StartNew is given an async lambda, so its task completes at the first await, and
                // nothing here waits on either task. The file-saved event is raised only after
                // HandleData finishes. Exceptions from either step stay on the background task and
                // never reach this method's caller.
                Task.Factory.StartNew(async () =>
                {
                    // The final true argument and calculateTime are passed straight through to the
                    // data manager. The object ID is the same one that was used to look up the
                    // component.
                    await FENROBEXDataManager.Instance.HandleData(recordsData, fileProcess, pqzRec.ObjectID.Value, calculateTime, true);

                    ConfigurationParameterAndValueContainer eventResources = new ConfigurationParameterAndValueContainer();
                    //add the name of the file
                    FENROBEXValue<ListValuesContainer<string>> file = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { fileName }, FENROBEXType.VSTRING);
                    // The file name is stored as a one-entry string list under
                    // EventEventResources, typed VSTRING.
                    eventResources.Add(StandardConfigurationEnum.EventEventResources, file);

                    // The event is tied to the component's CompGuid rather than the record's
                    // ObjectID. Its timestamp is taken when the event is built, after HandleData
                    // has finished.
                    SystemEvent configurationEvent = new SystemEvent(physicalComp.CompGuid, EventClass.FileSaved,
                        PQZDateTime.UtcNowTelroLor, eventResources, (byte)EventSeverity.Info, string.Empty);

                    // Raising and storing the event are both left to the event manager.
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(configurationEvent);
                });

                // Builds a new record from the ObjectID alone, so none of the incoming chunks are
                // echoed back.
                return new PQZFileRecord(pqzRec.ObjectID);
            }
            // Reached only when no physical component matched the ObjectID.
            return new ErrorRecord(pqzRec.ObjectID, PQZStatus.ObjectNotFound);
        }

        /// <summary>
        /// takes the relevan properties from the record and build a string from it
        /// </summary>
        /// <param name="pqzRec"></param>
        /// <returns></returns>
        private string BuildFileNasmeFromRecord(PQZFileRecord pqzRec)
        {
            // Six characters from a new Guid make every call unique, even for identical chunks.
            // For example, a Guid string starting 3fa85f64 gives the prefix F2_3fa85f_.
            string fileName = "F2_" + Guid.NewGuid().ToString().Substring(0, 6) + "_";
            // When there are no chunks, the name is just the prefix and random part, ending in an
            // underscore.
            if (pqzRec.Chunks.Count > 0)
            {
                // Only the first chunk counts, so the start time and duration in the name describe
                // that chunk alone.
                ChunkData firstChunk = pqzRec.Chunks.First();
                // Produces yyyyMMdd_HHmmss_fffnnn_D_1, where the year is unpadded and the
                // millisecond and Nanosecond values are padded to three digits each. D is the
                // whole number of seconds in DurationTS, truncated by the int cast, so a duration
                // of 90.7 seconds gives 90.
                fileName += firstChunk.StartTime.Year.ToString()
                          + firstChunk.StartTime.Month.ToString("d2")
                          + firstChunk.StartTime.Day.ToString("d2") + "_"
                          + firstChunk.StartTime.Hour.ToString("d2")
                          + firstChunk.StartTime.Minute.ToString("d2")
                          + firstChunk.StartTime.Second.ToString("d2") + "_"
                          + firstChunk.StartTime.Millisecond.ToString("d3")
                          + firstChunk.StartTime.Nanosecond.ToString("d3")
                          + "_" + ((int)firstChunk.DurationTS.TotalSeconds).ToString() + "_1";
            }

            return fileName;
        }

        #endregion Private PQZ

        #region Private Configuration

        /// <summary>
        /// Resolves the target in order: the running server, then a known component, then a known
        /// remote server. If none matches, the result is ObjectIsNotActive. An empty configuration
        /// set means all parameters. The outcome is either an InstantConfigurationRecord or an
        /// ErrorRecord; an ErrorException keeps its status, and any other exception becomes
        /// GenericError.
        /// </summary>
        private FENROBEXRecordBase GetInstanceConfiguration(Guid? objectGuid, HashSet<ConfigurationParameterBase> configuration, Guid sessionID)
        {
            // If server does not exist.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                // This check sits outside the try block, so it returns its own record instead of
                // going through the catch handlers.
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            FENROBEXRecordBase response = null;

            try
            {
                ConfigurationParameterAndValueContainer configurationContainer = null;

                // If this is server.
                if (IsRunningServer(objectGuid) == true)
                {
                    // A running server is answered from the local configuration manager and
                    // licence manager, with no permission check in this method.
                    configurationContainer = GetInstanceConfigurationFromLocalServer(configuration, sessionID);
                }
                else
                {
                    // If component exists in system.
                    SolsaVel component;
                    // objectGuid.Value is read only once the running-server test has failed.
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out component) == true)
                    {
                        configurationContainer = GetInstanceConfigurationFromComponent(component, sessionID, configuration);
                    }
                    else
                    {
                        FENROBEXRemoteServer remoteServer;
                        if (SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer) == true)
                        {
                            // A remote server must report itself connected first, and its non-OK
                            // status is returned unchanged.
                            PQZStatus remoteConnectionStatus = IsRemoteServerConnected(remoteServer);
                            if (remoteConnectionStatus == PQZStatus.OK)
                            {
                                // Item2 carries the outcome. An ErrorRecord sent back by the
                                // remote server surfaces here with the remote's own status.
                                Tuple<ConfigurationParameterAndValueContainer, PQZStatus> result = GetInstanceConfigurationFromRemoteServer(remoteServer, configuration);
                                if (result.Item2 == PQZStatus.OK)
                                {
                                    configurationContainer = result.Item1;
                                }
                                else
                                {
                                    response = new ErrorRecord(objectGuid, result.Item2);
                                    return response;
                                }
                            }
                            else
                            {
                                response = new ErrorRecord(objectGuid, remoteConnectionStatus);
                                return response;
                            }
                        }
                        else
                        {
                            // The object is neither local nor a registered remote server.
                            response = new ErrorRecord(objectGuid, PQZStatus.ObjectIsNotActive);
                            return response;
                        }
                    }
                }

                // configurationContainer comes from one of three branches: the local server, a
                // component or a remote server.
                response = new InstantConfigurationRecord(objectGuid, configurationContainer);
            }
            catch (ErrorException ex)
            {
                // An ErrorException from the component helper, such as the database-connection
                // case, keeps its specific status here.
                response = new ErrorRecord(objectGuid, ex.ErrorStatus);
            }
            catch (Exception)
            {
                response = new ErrorRecord(objectGuid, PQZStatus.GenericError);
            }

            return response;
        }

        /// <summary>
        /// An empty set returns everything the component holds. For each requested parameter, a
        /// null result or any exception other than OpenConnectionException simply leaves that
        /// parameter out, so the result can have fewer entries than were asked for. A failed
        /// database connection instead aborts the whole request.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetInstanceConfigurationFromComponent(SolsaVel component, Guid sessionID, HashSet<ConfigurationParameterBase> configuration)
        {
            ConfigurationParameterAndValueContainer configurationContainer = null;

            // If should get all configuration of component.
            if (configuration.Count == 0)
            {
                configurationContainer = component.GetAllConfiguration();
            }
            else
            {
                configurationContainer = new ConfigurationParameterAndValueContainer();

                // For all configurations that needed.
                foreach (ConfigurationParameterBase conf in configuration)
                {
                    try
                    {
                        // The session ID is passed through so the component can answer per
                        // session.
                        ConfigurationParameterAndValue confParamAndValue = component.GetLastConfiguration(conf, sessionID);
                        if (confParamAndValue != null)
                        {
                            configurationContainer.Add(confParamAndValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This is the only exception type that escapes the loop. It is rethrown as
                        // ErrorException so the caller can report ErrorInOpenConnectionToDB
                        // instead of GenericError.
                        if (ex is OpenConnectionException)
                        {
                            throw new ErrorException(PQZStatus.ErrorInOpenConnectionToDB, ex.Message);
                        }
                    }
                }
            }

            return configurationContainer;
        }

        /// <summary>
        /// Each requested parameter is tried three ways, in a fixed order. First come values
        /// computed at request time, then event configuration from the event detection manager,
        /// then the last stored value. Null results are left out. Nothing is caught here, so any
        /// failure reaches the catch blocks in GetInstanceConfiguration.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetInstanceConfigurationFromLocalServer(HashSet<ConfigurationParameterBase> configuration, Guid sessionID)
        {
            ConfigurationParameterAndValueContainer configurationContainer = null;

            // If should get all configuration of server.
            if (configuration.Count == 0)
            {
                configurationContainer = FENROBEXConfigurationManager.Instance.GetAllConfiguration();
            }
            else
            {
                configurationContainer = new ConfigurationParameterAndValueContainer();

                // For all configurations that needed.
                foreach (ConfigurationParameterBase conf in configuration)
                {
                    ConfigurationParameterAndValue confParamAndValue = null;
                    // When this returns true the out value is already filled in, so the empty
                    // branch skips the other two lookups and goes straight to the null check.
                    if (TryGetSpecialConfigurationServer(conf, sessionID, out confParamAndValue) == true)
                    {
                    }
                    else if (conf is FENROBEX.Data.Configurations.EventConfiguration)
                    {
                        // Event configurations are answered by the event detection manager, not by
                        // the configuration store.
                        confParamAndValue = FENROBEXEventDetectionManager.Instance.GetEventConfiguration((FENROBEX.Data.Configurations.EventConfiguration)conf);

                    }
                    else
                        confParamAndValue = FENROBEXConfigurationManager.Instance.GetLastConfiguration(conf);

                    // A lookup that found nothing is dropped instead of being added as an empty
                    // entry.
                    if (confParamAndValue != null)
                    {
                        configurationContainer.Add(confParamAndValue);
                    }
                }
            }

            return configurationContainer;
        }

        /// <summary>
        /// Server parameters whose value is computed at request time rather than stored in the
        /// server database: the task trigger types the licence allows (asked by the export wizard)
        /// and the licence details and update flag kept by the licence manager. Any other parameter
        /// returns false and is read from the stored configuration.
        /// </summary>
        private bool TryGetSpecialConfigurationServer(ConfigurationParameterBase conf, Guid sessionID, out ConfigurationParameterAndValue value)
        {
            // The out value stays null whenever false is returned, so the caller's later lookup
            // can overwrite it.
            value = null;
            // Only a StandardConfiguration can be special; every other parameter type goes to the
            // normal lookups.
            StandardConfiguration config = conf as StandardConfiguration;
            if (config == null)
            {
                return false;
            }

            FENROBEXLicenseManager licenseManager = FENROBEXLicenseManager.Instance;
            switch (config.ParameterEnum)
            {
                case StandardConfigurationEnum.TaskTriggerTypeOptions:
                    // The licence manager builds the whole parameter-and-value entry for this
                    // case. Every later case wraps a single licence value in a FENROBEXValue typed
                    // with config.ParameterType, with status OK.
                    value = licenseManager.GetTaskTriggerTypesSupportedByLicense(config);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_IS_UPDATE_LICENSE_NEEDED:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(licenseManager.IsLicenseUpdateNeeded(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_TYPE:
                    // The licence type is cast to byte before it is wrapped.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)licenseManager.GetLicenseType(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_EXPIRED_DATE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(licenseManager.GetLicenseExpiredDate(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_MAINTENANCE_EXPIRED_DATE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(licenseManager.GetLicenseMaintenanceExpiredDate(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_MAINTENANCE_FILE_EXPIRED_DATE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(licenseManager.GetLicenseFileMaintenanceExpiredDate(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_ISSUED_TO:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(licenseManager.GetCustomerNameFromLicense(), config.ParameterType), PQZStatus.OK);
                    return true;

                case StandardConfigurationEnum.STD_LICENSE_SERVER_LICENSE_FILE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(licenseManager.GetLicenseFileString(), config.ParameterType), PQZStatus.OK);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Sends a one-record GetInstantConfigurationRecord under the remote server's own session
        /// and reads record 0 of the reply. An ErrorRecord yields its status, any other unexpected
        /// record type yields InvalidParameters, and a configuration record yields its container
        /// with OK. Exceptions from Request are not caught here.
        /// </summary>
        private Tuple<ConfigurationParameterAndValueContainer, PQZStatus> GetInstanceConfigurationFromRemoteServer(FENROBEXRemoteServer remoteServer, HashSet<ConfigurationParameterBase> configuration)
        {
            var request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
            var getInstanceConfigurationRequest = new GetInstantConfigurationRecord(remoteServer.ServerGuid, configuration);
            request.AddRecord(getInstanceConfigurationRequest);
            FENROBEXResponse response = remoteServer.Request(request);

            FENROBEXRecordBase responseRecord = response.GetRecord(0);

            // Checked first, so a remote error keeps its own status instead of being reported as
            // InvalidParameters.
            if (responseRecord is ErrorRecord)
            {
                return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, ((ErrorRecord)responseRecord).Status);
            }

            // Reads record 0 a second time, now as the expected type; the as cast gives null for
            // any other type.
            InstantConfigurationRecord instantConfigRecord = response.GetRecord(0) as InstantConfigurationRecord;
            if (instantConfigRecord == null)
            {
                return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.InvalidParameters);
            }

            return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(instantConfigRecord.Configuration, PQZStatus.OK);
        }

        /// <summary>
        /// Permission rules differ by target. The running server and remote servers need a session
        /// opened by an admin. A component needs a successful permission lookup, plus either
        /// FullPermission on that component or an Admin user type. Anything else gets AccessDenied.
        /// An unknown object gets ObjectDoesNotExist, whereas the get path reports
        /// ObjectIsNotActive.
        /// </summary>
        private FENROBEXRecordBase SetInstanceConfiguration(Guid? objectGuid, ConfigurationParameterAndValueContainer parameterValues, Guid sessionID, string userName)
        {
            // If server does not exist.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            FENROBEXRecordBase response = null;

            try
            {
                ConfigurationParameterAndValueContainer resultParamAndValues = null;

                // If this is server.
                if (IsRunningServer(objectGuid) == true)
                {
                    // If user is admin- all changes are permitted.
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID) == true)
                    {
                        bool resetServer = false;
                        // The configuration manager decides whether the change needs a host reset
                        // and reports it through resetServer.
                        resultParamAndValues = SetInstanceConfigurationForLocalServer(parameterValues, sessionID, userName, out resetServer);
                        if (resetServer)
                        {
                            // The reset runs on a background task after a 1000 ms sleep, so this
                            // method builds and returns its record without waiting for it.
                            Task.Run(() => { System.Threading.Thread.Sleep(1000); _manager.FireResetHostService(); });
                        }
                    }
                    else
                    {
                        response = new ErrorRecord(objectGuid, PQZStatus.AccessDenied);
                        return response;
                    }
                }
                else
                {
                    // If component exists in system.
                    SolsaVel localComponent;
                    // Finding the component comes before the permission lookup, so an unknown
                    // component never reaches the security checks.
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out localComponent) == true)
                    {
                        // Get permission level of user.
                        PermissionLevel permissionLevel;
                        // A failed lookup is treated the same as too low a level: AccessDenied.
                        if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID, objectGuid.Value, out permissionLevel) == true)
                        {
                            if (string.IsNullOrEmpty(userName))
                            {
                                // An empty user name is filled in from the session, so the change
                                // is still attributed to someone.
                                userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                            }

                            Session openSession = FENROBEXSecurityManager.Instance.GetSession(sessionID);

                            // If user permission for this component is full or it's admin.
                            if (permissionLevel == PermissionLevel.FullPermission || openSession.UserType == SecurityLevelType.Admin)
                            {
                                //read if the file is locked:
                                localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.FileLock);

                                // Runs only after both the lookup and the level or admin check
                                // have passed.
                                resultParamAndValues = SetInstanceConfigurationForComponent(localComponent, parameterValues, userName);
                            }
                            else
                            {
                                response = new ErrorRecord(objectGuid, PQZStatus.AccessDenied);
                                return response;
                            }
                        }
                        else
                        {
                            response = new ErrorRecord(objectGuid, PQZStatus.AccessDenied);
                            return response;
                        }
                    }
                    else
                    {
                        FENROBEXRemoteServer remoteServer;
                        if (SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer) == true)
                        {
                            if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID) == true)
                            {
                                PQZStatus remoteConnectionStatus = IsRemoteServerConnected(remoteServer);
                                if (remoteConnectionStatus == PQZStatus.OK)
                                {
                                    // The connection is checked only after the admin check has
                                    // passed.
                                    resultParamAndValues = SetInstanceConfigurationForRemoteServer(remoteServer, parameterValues, sessionID, userName);
                                }
                                else
                                {
                                    response = new ErrorRecord(objectGuid, remoteConnectionStatus);
                                    return response;
                                }
                            }
                            else
                            {
                                response = new ErrorRecord(objectGuid, PQZStatus.AccessDenied);
                                return response;
                            }
                        }
                        else
                        {
                            response = new ErrorRecord(objectGuid, PQZStatus.ObjectDoesNotExist);
                            return response;
                        }

                    }
                }

                // resultParamAndValues holds the per-parameter results returned by whichever
                // target was written.
                response = new InstantConfigurationRecord(objectGuid, resultParamAndValues);
            }
            catch (ErrorException ex)
            {
                response = new ErrorRecord(objectGuid, ex.ErrorStatus);
            }
            catch (Exception)
            {
                response = new ErrorRecord(objectGuid, PQZStatus.GenericError);
            }

            return response;
        }

        /// <summary>
        /// Each value gets its own Timestamp if it has one; otherwise it takes a single time
        /// captured before the loop. The component's result for every entry is collected in input
        /// order, whatever status the component gives it. generatedBy defaults to an empty string.
        /// </summary>
        private ConfigurationParameterAndValueContainer SetInstanceConfigurationForComponent(SolsaVel component, ConfigurationParameterAndValueContainer parameterValues, string generatedBy = "")
        {
            // Create a new dictionary for adding the configurations.


            var configurationContainer = new ConfigurationParameterAndValueContainer();
            // Taken once, so all unstamped values in a single call share exactly the same
            // timestamp.
            PQZDateTime time = PQZDateTime.UtcNowTelroLor;
            //set configuration
            foreach (ConfigurationParameterAndValue configurationParamAndValue in parameterValues.GetAllConfigurationsParameterAndValues())
            {
                PQZDateTime dateTime;
                if (configurationParamAndValue.Timestamp != null)
                    dateTime = new PQZDateTime(configurationParamAndValue.Timestamp.Value);
                else
                    dateTime = time;

                ConfigurationParameterAndValue confParamAndValueResult;
                // Returns the component's view of the outcome, which is what the caller sends
                // back.
                confParamAndValueResult = component.SetConfiguration(configurationParamAndValue, dateTime, generatedBy: generatedBy);

                configurationContainer.Add(confParamAndValueResult);
            }

            return configurationContainer;
        }

        /// <summary>
        /// Both the stored values and the reset decision come from the configuration manager.
        /// </summary>
        private ConfigurationParameterAndValueContainer SetInstanceConfigurationForLocalServer(ConfigurationParameterAndValueContainer parameterValues, Guid sessionID, string userName, out bool resetServer)
        {
            // The session ID and user name are passed through unchanged.
            return FENROBEXConfigurationManager.Instance.SetInstanceConfiguration(parameterValues, sessionID, userName, out resetServer);
        }

        /// <summary>
        /// Forwards the change to the remote server under its own session, with the local user name
        /// attached to the record. For each entry the remote reports as OK, it raises a local
        /// configuration-change event against the remote server's Guid. The remote's result
        /// container is returned as is.
        /// </summary>
        private ConfigurationParameterAndValueContainer SetInstanceConfigurationForRemoteServer(FENROBEXRemoteServer remoteServer, ConfigurationParameterAndValueContainer parameterValues, Guid sessionID, string userName)
        {
            // An empty user name is resolved from the local session, so the remote sees who made
            // the change.
            if (string.IsNullOrEmpty(userName))
            {
                userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
            }

            var request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
            var setInstanceConfigurationRequest = new SetInstantConfigurationRecord(remoteServer.ServerGuid, parameterValues);
            request.AddRecord(setInstanceConfigurationRequest);
            setInstanceConfigurationRequest.UserName = userName;

            // Any reply record that is not an InstantConfigurationRecord makes this cast throw,
            // and SetInstanceConfiguration's catch turns that into GenericError.
            var configurations = (InstantConfigurationRecord)remoteServer.Request(request).GetRecord(0);

            foreach (ConfigurationParameterAndValue configurationParamAndValue in configurations.Configuration)
            {
                // Only entries the remote accepted produce an event; other entries are returned
                // without one.
                if (configurationParamAndValue.Status == PQZStatus.OK)
                {
                    //CRET UI LOG EVENT
                    List<string> eventResources = new List<string>();
                    // The event resources are the parameter and the value, in that order, as
                    // strings.
                    eventResources.Add(configurationParamAndValue.ConfigurationParameter.ToString());
                    eventResources.Add(configurationParamAndValue.ConfigurationValue.ToString());
                    SystemEvent systemUIEvent = new SystemEvent(remoteServer.ServerGuid, EventClass.ConfigurationChangePQScanChangeConfiguration, PQZDateTime.UtcNowTelroLor,
                       eventResources, (byte)EventSeverity.Info, string.Empty);
                    // The full parameter-and-value entry is also attached to the event.
                    systemUIEvent.AddConfiguration(configurationParamAndValue);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemUIEvent);
                }

            }

            // The remote's container is returned, not the one that was sent, so statuses set
            // remotely reach the caller.
            return configurations.Configuration;
        }
        #endregion Private Configuration

        #region Private BaseConfiguration

        /// <summary>
        /// Returns configuration history between startTime and endTime, trying in order: the
        /// running server, a local component, a remote component, then a remote server. If none
        /// matches, the result is ComponentNameDoesNotExists. Remote replies are passed back
        /// unchanged, even when they are error records. There is only a generic catch, so an
        /// ErrorException also becomes GenericError here.
        /// </summary>
        private FENROBEXRecordBase GetBaseConfiguration(Guid? objectGuid, List<ConfigurationParameterBase> configuration, bool isAllConfigurationsNeeded, PQZDateTime startTime, PQZDateTime endTime)
        {
            // If server does not exist.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            FENROBEXRecordBase response = null;

            try
            {
                Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> configurationDictionary = null;

                // If this is server.
                if (IsRunningServer(objectGuid) == true)
                {
                    // isAllConfigurationsNeeded is not passed on for the local server.
                    configurationDictionary = GetBaseConfigurationFromLocalServer(configuration, startTime, endTime);
                    // Local results are keyed by time and wrapped together with the requested
                    // range.
                    response = new BaseConfigurationRecord(objectGuid.Value, startTime, endTime, configurationDictionary);
                }
                else
                {
                    // If component exists in system.
                    SolsaVel component;
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out component) == true)
                    {
                        if (component is FENROBEXLocalComponent)
                        {
                            configurationDictionary = GetBaseConfigurationFromLocalComponent((FENROBEXLocalComponent)component, configuration, isAllConfigurationsNeeded, startTime, endTime);
                            response = new BaseConfigurationRecord(objectGuid.Value, startTime, endTime, configurationDictionary);
                        }
                        else
                        {
                            // Anything that is not a FENROBEXLocalComponent is handled as a remote
                            // component and answered by its remote server.
                            response = GetBaseConfigurationFromRemoteComponent(component as FENROBEXRemoteComponent, configuration, isAllConfigurationsNeeded, startTime, endTime);
                        }
                    }
                    else
                    {
                        FENROBEXRemoteServer remoteServer;
                        if (SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer) == true)
                        {
                            // Remote-server requests always pass false for the all-configurations
                            // flag, as GetBaseConfigurationFromRemoteServer shows.
                            response = GetBaseConfigurationFromRemoteServer(remoteServer, configuration, startTime, endTime);
                        }
                        else
                        {
                            response = new ErrorRecord(objectGuid, PQZStatus.ComponentNameDoesNotExists);
                        }
                    }
                }
            }
            catch (Exception)
            {
                response = new ErrorRecord(objectGuid, PQZStatus.GenericError);
            }

            return response;
        }

        private Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> GetBaseConfigurationFromLocalServer(List<ConfigurationParameterBase> configuration, PQZDateTime startTime, PQZDateTime endTime)
        {
            return FENROBEXConfigurationManager.Instance.GetBaseConfiguration(configuration, startTime, endTime);
        }

        /// <summary>
        /// Fetches only the listed parameters within the range when the list is non-empty and the
        /// flag is off. Otherwise it fetches every parameter up to endTime and ignores startTime.
        /// The per-parameter value lists are then regrouped into a dictionary keyed by time.
        /// </summary>
        private Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> GetBaseConfigurationFromLocalComponent(FENROBEXLocalComponent localComp, List<ConfigurationParameterBase> configuration, bool isAllConfigurationNeeded,
                                                                                                                  PQZDateTime startTime, PQZDateTime endTime)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> configurationDictionary;

            // A non-empty list is ignored when isAllConfigurationNeeded is true.
            if (configuration.Count > 0 && !isAllConfigurationNeeded)
            {
                configurationDictionary = localComp.GetConfigurationByTime(configuration, startTime.TicksTelroLor, endTime.TicksTelroLor);
            }
            else
            {
                configurationDictionary = localComp.GetAllConfigurationUntillTimeStamp(endTime.TicksTelroLor);
            }

            return ConfigurationParametersUtils.ConvertParamAndValuesToTimeAndParams(configurationDictionary);
        }

        private FENROBEXRecordBase GetBaseConfigurationFromRemoteComponent(FENROBEXRemoteComponent remoteComp, List<ConfigurationParameterBase> configuration, bool isAllConfigurationsNeeded, PQZDateTime startTime,
                                                                      PQZDateTime endTime)
        {
            // The component's Guid, the range, the parameter list and the flag are forwarded. The
            // request is built with the parameterless FENROBEXRequest constructor, so the remote
            // server's session ID is not set on it here.
            var getConfigRec = new GetBaseConfigurationRecord(new Guid?(remoteComp.CompGuid), startTime, endTime, configuration, isAllConfigurationsNeeded, false);
            var request = new FENROBEXRequest();
            request.AddRecord(getConfigRec);
            FENROBEXResponse response = remoteComp.RemoteServer.Request(request);
            // Record 0 of the reply is returned as it stands, whether it holds configuration or an
            // error.
            return response.GetRecord(0);
        }

        private FENROBEXRecordBase GetBaseConfigurationFromRemoteServer(FENROBEXRemoteServer remoteServer, List<ConfigurationParameterBase> configuration, PQZDateTime startTime, PQZDateTime endTime)
        {
            // The all-configurations flag is fixed at false, so this path asks only for the listed
            // parameters.
            var getConfigRec = new GetBaseConfigurationRecord(remoteServer.ServerGuid, startTime, endTime, configuration, false, false);
            var request = new FENROBEXRequest();
            request.AddRecord(getConfigRec);
            FENROBEXResponse response = remoteServer.Request(request);
            // As with the remote component, the remote server's first reply record is passed
            // straight back to the caller.
            return response.GetRecord(0);
        }
        #endregion Private BaseConfiguration


    }
}
